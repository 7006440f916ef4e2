/*
 * Regenerates an SD panel from the designer tree. Variables are generated first. Control names are
 * then collected while the layout is generated, and events are generated against the renamed or
 * removed controls and variables. The result is assembled into a detail XML element, passed to the
 * panel's pattern instance and validated. The control tracking is shared state across three steps:
 * StartCollectControls creates the sets, BeforeReturnGetControlNameFromId fills them during
 * GenerateLayout, and EndCollectControls settles the deletions. Source renders the node tree as
 * indented text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Resources;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
namespace Jalnora.SELDAZO.ObjectDesigner
{
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref System.Collections.Generic.List<string> lastVariables, out Jalnora.Common.Collections.BaseCollection<FormVariable> newVariables, out Jalnora.Common.Collections.BaseCollection<FormVariable> deleteVariables, out Jalnora.Common.Collections.BaseCollection<FormVariable> sameVariables, out Jalnora.Common.Collections.BaseCollection<MethodCode> newMethods, out Jalnora.Common.Collections.BaseCollection<MethodCode> deleteMethods, out Jalnora.Common.Collections.BaseCollection<ReplaceMethod> sameMethods, out System.Collections.Generic.List<string> lastEvents)
		{
			SDPanel sdPanel = ((FormDesignerPart)part).KBObject as SDPanel;
			// Fills the new, same and deleted variable lists and updates lastVariables by
			// reference so it reflects this run.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = sdPanel.Parts.Get<VariablesPart>();
			// Read before GenerateEvents, which receives it by reference.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();

			BaseCollection<CodeFragment> methods;
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out methods);

			// Only fragments that are MethodCode with a definition of User visibility reach the
			// handler. The UserMethods it returns are copied back before the fragments are turned
			// into text below.
			if (((FormDesignerPart)part).UserMethodCustomizationEvent != null)
			{
				foreach (CodeFragment item in methods)
				{
					MethodCode methodCode = item as MethodCode;
					if (methodCode == null || methodCode.MethodDef == null)
						continue;
					if (methodCode.MethodDef.VisibilityType != MethodVisibilityType_Enum.User)
						continue;
					UserMethodCustomizationArgs eventArgs = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Description, methodCode.RuleNode, methodCode.MethodDef);
					((FormDesignerPart)part).UserMethodCustomizationEvent.Invoke(part, eventArgs);
					methodCode.UserMethods = eventArgs.UserMethods;
				}
			}

			StringBuilder events = new StringBuilder();
			// Fragments are concatenated in the order GenerateEvents returned them, with no
			// separator added here.
			foreach (CodeFragment fragment in methods)
			{
				events.Append(fragment.ToString());
			}
			string variables = VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			// Each value goes through getEscapedString because it sits inside a double-quoted
			// attribute. The layout is appended unescaped as child content, so it must already be
			// well-formed XML for LoadXml to succeed.
			StringBuilder res = new StringBuilder();
			res.Append("<detail variables=\"");
			res.Append(getEscapedString(variables));
			res.Append("\" events=\"");
			res.Append(getEscapedString(events.ToString().Trim()));
			res.Append("\" conditions=\"");
			res.Append(getEscapedString(conditions));
			res.Append("\" rules=\"");
			res.Append(getEscapedString(sdPanel.Parts.Get<VirtualRulesPart>().ToString()));
			res.Append("\">");
			res.Append(layout);
			res.Append("</detail>");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(res.ToString());
			// The parsed detail element is applied to the SD panel's pattern instance as XML data.
			UpdateFromSD(sdPanel.PatternPart.Instance, doc.DocumentElement, SerializationFormat.XMLData);
			editRootLayout(((FormDesignerPart)part).KBObject);

			// If the panel is open in the UI, the first VirtualLayoutPart found in its document is
			// set to save automatically.
			if (IsUIAvailable())
			{
				IGxDocument document;
				if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
				{
					foreach (IGxDocumentPart docPart in document.GetDocumentParts())
					{
						if (docPart.Part is VirtualLayoutPart)
						{
							docPart.AutoSave = true;
							break;
						}
					}
				}
			}

			OutputMessages warningMessages = new OutputMessages();
			// Validation runs after the update. On failure the collected control sets are cleared
			// and a ValidationException carries the gathered messages.
			if (!((FormDesignerPart)part).KBObject.Validate(warningMessages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.InvalidSDPanel, ((FormDesignerPart)part).KBObject.Name), warningMessages);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Each node refreshes its generator properties before the root stores the lists that
			// the next run will compare against.
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			// By now _lastControls holds the names recorded during this run's layout, swapped in
			// by EndCollectControls.
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			// Clears the control sets from StartCollectControls, without touching _lastControls or
			// the generator flag.
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}
		/// <summary>
		/// At the end of the run of Collected controls.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			// Names still left in _lastControls were not seen during this run, because matched
			// ones were removed as they were found, so they count as deleted. For example,
			// previous {a, b} with a and c seen gives same a→a, new c, deleted b and a next
			// previous list of {a, c}.
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _insideWebFormGenerator;
			}
		}

		public string Source
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Iterative depth-first walk. Children are pushed in reverse so they pop in their
				// original order. Output has no line breaks: entries end with semicolons. With
				// tabChar 3, a node at depth 2 is written as three spaces, "--", ">" and its name.
				// Its properties are indented six spaces.
				int tabChar = 3;
				StringBuilder sb = new StringBuilder();
				Stack<(int tabCount, BaseDesignerNode item)> stack = new Stack<(int tabCount, BaseDesignerNode item)>();
				if (_RootNode != null)
				{
					stack.Push((0, (BaseDesignerNode)_RootNode));
				}
				while (stack.Count > 0)
				{
					(int tabCount, BaseDesignerNode item) current = stack.Pop();
					// The root node's name is not written; only its properties are.
					if (current.tabCount > 0)
					{
						string replicatedTabs = new string(' ', (current.tabCount - 1) * tabChar);
						string firstTab = new string('-', tabChar - 1);
						sb.Append(replicatedTabs + firstTab + ">" + current.item.Name + ";");
					}
					string currentTabs = new string(' ', current.tabCount * tabChar);
					foreach (Property property in ((PropertiesObject)current.item.Properties).Properties)
					{
						// Default-valued properties and names in InternalProperties are left out.
						if (property.IsDefault)
							continue;
						if (InternalProperties.Contains(property.Name))
							continue;
						string value = current.item.Properties.GetPropertyDescriptor(property.Name).DisplayName;
						string str = current.item.Properties.GetPropertyValueString(property.Name);
						sb.Append(currentTabs + value + " = " + str + ";");
					}
					// Only the popped copy changes, giving the depth that is pushed for its
					// children.
					current.tabCount++;
					foreach (BaseDesignerNode node in ((IEnumerable<BaseDesignerNode>)current.item.Children).Reverse())
					{
						stack.Push((current.tabCount, node));
					}
				}
				return sb.ToString();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			// Resets all tracking for a new run. The previous control names come from the root
			// element's stored list.
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Calls outside layout generation, and controls whose type is None, are ignored.
			if (!RuningFormGenerator)
				return;
			if (controlDefAtt.ControlType == ControlDefType.None)
				return;
			// A previous name that is found again is mapped to its new name and removed from the
			// pending list. Any other name is recorded as new.
			if (_lastControls.Contains(oldName))
			{
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			else
			{
				_newControls.Add(newName);
			}
			// Every recorded name, new or kept, becomes part of the next run's previous list.
			_newLastControls.Add(newName);
		}
	}
}
