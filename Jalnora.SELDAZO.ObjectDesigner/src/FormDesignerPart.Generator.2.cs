/*
 * Writes a designer tree back into an SD panel and keeps track of which generated variables,
 * events and controls are new, kept or dropped since the last save. OnSaveSDPanel regenerates
 * variables, then builds the layout while control names are being collected, then regenerates
 * events using the kept and deleted variables and controls. It wraps variables, events, rules and
 * layout in one detail XML element and loads that into the panel's pattern instance.
 * StartCollectControls, BeforeReturnGetControlNameFromId and EndCollectControls share the control
 * fields and must run in that order around GenerateLayout. Source renders the node tree as
 * indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;

using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, System.Xml.XPath.IXPathNavigable, IOptionalPart, ISource
	{

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref System.Collections.Generic.List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out System.Collections.Generic.List<string> lastEvents)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;
			BaseCollection<CodeFragment> code;
			SDPanel panel;
			VariablesPart variablesPart;
			string layout;
			StringBuilder events;
			string variablesDef;
			string conditions;
			StringBuilder detail;
			XmlDocument doc;
			OutputMessages messages;
			IGxDocument document;

			panel = designerPart.KBObject as SDPanel;
			// Variables are generated first because the kept and deleted variable sets are inputs
			// to GenerateEvents below.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			variablesPart = panel.Variables;
			// Read before event generation; GenerateEvents takes this list by ref and the caller
			// receives the updated list.
			lastEvents = ((BaseDesignerRootNode)designerPart.RootElement).LastGeneratedEvents();

			// Must come before GenerateLayout so that BeforeReturnGetControlNameFromId has
			// collections to fill. EndCollectControls must follow it so that unmatched previous
			// controls reach _deleteControls before GenerateEvents reads it.
			designerPart.StartCollectControls();
			layout = ((ISDRootLayoutGenerator)designerPart.RootElement).GenerateLayout();
			designerPart.EndCollectControls();

			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(designerPart.KBObject).Source, sameVariables, deleteVariables, designerPart._sameControls, designerPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out code);

			// The callback sees only public methods that carry a DefAttribute, and whatever it
			// leaves in args.Code replaces the method body.
			if (designerPart._userMethodCustomization != null)
			{
				foreach (CodeFragment fragment in code)
				{
					MethodCode method = fragment as MethodCode;
					if (method == null || method.DefAttribute == null)
						continue;
					if (method.DefAttribute.Visibility != MethodVisibilityType_Enum.Public)
						continue;

					UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Code, method.MethodNode, method.DefAttribute);
					designerPart._userMethodCustomization.Invoke(part, args);
					method.Code = args.Code;
				}
			}

			events = new StringBuilder();
			foreach (CodeFragment fragment in code)
			{
				events.AppendLine(fragment.ToString());
			}

			variablesDef = VariableTransformation.ToXml<KMString>(variablesPart);
			// Conditions are always written as an empty attribute here.
			conditions = "";

			// The attribute values are escaped, but the layout is appended unescaped as child XML.
			// LoadXml will throw if the layout is not well-formed.
			detail = new StringBuilder();
			detail.Append("<detail variables=\"");
			detail.Append(SecurityElement.Escape(variablesDef));
			detail.Append("\" events=\"");
			detail.Append(SecurityElement.Escape(events.ToString().Trim()));
			detail.Append("\" conditions=\"");
			detail.Append(SecurityElement.Escape(conditions));
			detail.Append("\" rules=\"");
			detail.Append(SecurityElement.Escape(panel.Parts.Get<VirtualRulesPart>().Source));
			detail.Append("\">");
			detail.Append(layout);
			detail.Append("</detail>");

			doc = new XmlDocument();
			doc.LoadXml(detail.ToString());
			panel.PatternPart.Instance.LoadFrom(doc.DocumentElement, SerializationFormat.Complete);
			designerPart.KBObject.SetDirty();

			// If the panel is open in the editor, only the first layout part found is reloaded so
			// that it shows the new pattern content.
			if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(panel, out document))
			{
				foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
				{
					if (documentPart.Part is VirtualLayoutPart)
					{
						documentPart.Reload(true);
						break;
					}
				}
			}

			messages = new OutputMessages();
			// On failure the working control collections are cleared and the messages travel with
			// the exception. _lastControls keeps the list assigned in EndCollectControls.
			if (!designerPart.KBObject.Validate(messages))
			{
				designerPart.ReleaseCollectControls();
				throw new ValidationException(string.Format(Resources.ErrorSavingObject, designerPart.KBObject.Name), messages);
			}
		}
	
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(System.Collections.Generic.List<string> lastVariables, System.Collections.Generic.List<string> lastEvents)
		{
			// The lists stored on the root here are the ones read back as the previous state at
			// the start of the next save.
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
				node.UpdatePropertiesUsedInGenerator();

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(this._lastControls);
		}
		

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_sameControls = null;
			_deleteControls = null;
			_newControls = null;
			_newLastControls = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;

			// Names still left in _lastControls were never matched during layout, because matched
			// names are removed as they are found, so they count as deletions. Example: last {a,
			// b}, and layout reports a renamed to a2 plus a new c. Then same is {a: a2}, new is
			// {c}, delete is {b}, and the new last list is {a2, c}.
			_deleteControls.AddRange(_lastControls);

			_lastControls = _newLastControls;
		}

		public string Source
		{
			get
			{
				// The tree is walked depth-first in pre-order with an explicit stack. At level 1 a
				// node line reads "-->Name;" and its properties are indented 3 spaces. At level 2
				// the line is indented 3 spaces and the properties 6 spaces. The root's name is
				// not printed, and its properties are not indented.
				const int tabSize = 3;

				StringBuilder source = new StringBuilder();
				Stack<(int Level, BaseDesignerNode Node)> nodesStack = new Stack<(int Level, BaseDesignerNode Node)>();
				(int Level, BaseDesignerNode Node) nodeCurrent;

				string prefix;
				string prefixParent;
				string prefixArrow;

				if(this._RootNode != null)
					nodesStack.Push((0, (BaseDesignerNode)this._RootNode));
				
				while (nodesStack.Count > 0)
				{
					nodeCurrent = nodesStack.Pop();

					if (nodeCurrent.Level > 0)
					{
						prefixParent = new string(' ', (nodeCurrent.Level - 1) * tabSize);
						prefixArrow = new string('-', tabSize - 1);
						source.AppendLine(prefixParent + prefixArrow + ">" + nodeCurrent.Node.Name + ";");
					}

					prefix = new string(' ', nodeCurrent.Level * tabSize);

					foreach (Property property in nodeCurrent.Node.Properties.Properties)
					{
						string propName;
						string propValue;

						// Default values and names listed in InternalProperties are left out of
						// the text.
						if (property.IsDefault)
							continue;

						if (InternalProperties.Contains(property.Name))
							continue;

						propName = nodeCurrent.Node.Properties.GetPropertyDescriptor(property.Name).DisplayName;
						propValue = nodeCurrent.Node.Properties.GetPropertyValueString(property.Name);

						source.AppendLine(prefix + propName + " = " + propValue + ";");
					}

					// Children are pushed in reverse so that the first child is popped, and
					// printed, first.
					foreach (BaseDesignerNode node in ((IEnumerable<BaseDesignerNode>)nodeCurrent.Node.Children()).Reverse())
						nodesStack.Push((nodeCurrent.Level + 1, node));
				}

				return source.ToString();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_sameControls = new System.Collections.Generic.Dictionary<string, string>();
			_deleteControls = new BaseCollection<string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newControls = new BaseCollection<string>();
			_newLastControls = new System.Collections.Generic.List<string>();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Calls outside the Start/End window are ignored, and so are controls whose Impact is
			// None.
			if (!this.RuningFormGenerator)
				return;

			if ((controlDefAtt.Impact) == ControlDefAttribute.ControlImpactType_Enum.None)
				return;

			// Removing the matched name means a second control reporting the same old name is
			// counted as new.
			if (_lastControls.Contains(oldName))
			{
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			else
			{
				_newControls.Add(newName);
			}
			_newLastControls.Add(newName);
		}

		private bool RuningFormGenerator => this._insideWebFormGenerator;



	}
}
