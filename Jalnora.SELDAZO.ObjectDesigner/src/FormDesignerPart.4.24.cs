/*
 * Regenerates a mobile panel's pattern instance from the designer tree and tracks which generated
 * controls are new, kept or dropped between one generation and the next. OnSaveSDPanel drives the
 * flow. It generates the variables, brackets the control declarations between StartCollectControls
 * and EndCollectControls, then generates events from the kept and deleted variables and controls.
 * It then builds a detail XML, loads it into the pattern instance, and validates the object.
 * BeforeReturnGetControlNameFromId records control names only while that bracket is open, through
 * shared control fields. Source renders the node tree as indented text.
 */
using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Designer.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Service.Objects;
using Artech.Architecture.UI.Framework.Packaging;
using Artech.Architecture.Common.Events;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Collections;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Services;
using System.Linq.Expressions;
using System.Collections.Generic;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Architecture.Language.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Editors;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Properties;
using Artech.Architecture.Common;
using GarmeLin.WorkWithDevices.Services;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Parts;
using System.Runtime.CompilerServices;
using Artech.Common.Helpers;
using LanviRa.Utils.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using System.Runtime.InteropServices;
using Artech.Common.Helpers.Clr;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Language.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Common;
using Artech.Genexus.Common.Properties;
using Artech.Common.Helpers.Version;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// The part argument must be a FormDesignerPart whose KBObject is an SDPanel. lastVariables
		/// and lastEvents carry the previously generated names in, and the updated ones out,
		/// through the generators.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables
			, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods
			, out List<string> lastEvents)
		{
			IGxDocument document = null;
			BaseCollection<CodeFragment> methodNames;
			SDPanel sdPanel = ((FormDesignerPart)part).KBObject as SDPanel;
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			Jalnora.Genexus.Common.Parts.VariablesPart lastVariablesPart = (Jalnora.Genexus.Common.Parts.VariablesPart)sdPanel.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>();
			// The previous event names are read from the root before GenerateEvents, which
			// receives them by reference.
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();
			((FormDesignerPart)part).StartCollectControls();
			string str = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).MakeUserControlsDeclarations();
			((FormDesignerPart)part).EndCollectControls();
			// GenerateEvents needs the kept and deleted variables and controls so that it can
			// match existing event code against the regenerated items.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out methodNames);
			// Only MethodCode fragments with editor information and PUBLIC visibility go to the
			// customization handler, and the handler's FullText is written back into the fragment.
			if (((FormDesignerPart)part).dp != null)
			{
				using (IEnumerator<CodeFragment> e = methodNames.GetEnumerator())
				{
					while (e.MoveNext())
					{
						CodeFragment name = e.Current;
						if ((object)name is MethodCode)
						{
							MethodCode item = (MethodCode)(object)name;
							if (item.EditorInformation == null)
							{
								continue;
							}
							if (item.EditorInformation.Visibility != MethodVisibilityType_Enum.PUBLIC)
							{
								continue;
							}
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(item.MethodName, item.FullText, item.Node, item.EditorInformation);
							((FormDesignerPart)part).dp.Invoke(part, args);
							item.FullText = args.FullText;
						}
					}
				}
			}
			// Every fragment, customized or not, is joined one per line to form the events
			// attribute.
			StringBuilder builder1 = new StringBuilder();
			using (IEnumerator<CodeFragment> e = methodNames.GetEnumerator())
			{
				while (e.MoveNext())
				{
					builder1.AppendLine(((object)e.Current).ToString());
				}
			}
			string xml = VariableTransformation.ToXml<Jalnora.Common.Properties.KMString>(lastVariablesPart);
			string num = "";
			StringBuilder builder = new StringBuilder();
			// Attribute values go through SecurityElement.Escape so that quotes, ampersands and
			// angle brackets in code or XML cannot break the markup, and conditions is always
			// written empty.
			builder.Append("<detail variables=\"");
			builder.Append(SecurityElement.Escape(xml));
			builder.Append("\" events=\"");
			builder.Append(SecurityElement.Escape(builder1.ToString().Trim()));
			builder.Append("\" conditions=\"");
			builder.Append(SecurityElement.Escape(num));
			builder.Append("\" rules=\"");
			string rules = ((VirtualRulesPart)sdPanel.Parts.Get<VirtualRulesPart>()).ToXml();
			builder.Append(SecurityElement.Escape(rules));
			builder.Append("\">");
			// The control declarations are appended unescaped as element content, so they must be
			// well-formed XML or LoadXml throws.
			builder.Append(str);
			builder.Append("</detail>");
			XmlDocument myDoc = new XmlDocument();
			myDoc.LoadXml(builder.ToString());
			sdPanel.PatternPart.Instance.Deserialize(myDoc.DocumentElement, SerializationFormat.Full);
			((FormDesignerPart)part).KBObject.SetDirty();
			// If the panel is open in the UI, only the first virtual layout document part is
			// saved.
			if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
			{
				foreach (Jalnora.Architecture.UI.Framework.Objects.IGxDocumentPart docPart in document.GetDocumentParts())
				{
					if (docPart.Part is GarmeLin.WorkWithDevices.Parts.VirtualLayoutPart)
					{
						docPart.Save(true);
						break;
					}
				}
			}
			OutputMessages messages = new OutputMessages();
			// When validation fails, the control collections are cleared before the exception is
			// thrown.
			if (!((FormDesignerPart)part).KBObject.Validate(messages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(DesignerServices.GetObjectDesigner(part).CleanXSDMessages(((FormDesignerPart)part).KBObject), messages);
			}
		}

		/// <summary>
		/// Refreshes each node's generator properties and stores the lists on the root as the "last
		/// generated" baseline for the next save. The controls stored here are the ones
		/// EndCollectControls set after the most recent generation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_sameControls = null;
			_newControls = null;
			_deleteControls = null;
			_newLastControls = null;
		}

		/// <summary>
		/// Any name still in _lastControls was never matched during generation, so it is marked
		/// deleted, and the names collected in this run become the new baseline. For example, last
		/// [btnA, btnB] with btnA and txtC generated gives deleted [btnB] and last [btnA, txtC].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _insideWebFormGenerator; }
		}

		/// <summary>
		/// Walks the tree depth-first with an explicit stack, so a null root yields an empty
		/// string.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				const int space = 3;
				StringBuilder sb = new StringBuilder();
				Stack<ValueTuple<int, BaseDesignerNode>> nodesLevels = new Stack<ValueTuple<int, BaseDesignerNode>>();
				if (_RootNode != null)
				{
					nodesLevels.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));
				}
				while (nodesLevels.Count > 0)
				{
					ValueTuple<int, BaseDesignerNode> current = nodesLevels.Pop();
					// The root, at level 0, prints no header line. A node at level 2 prints 3
					// spaces, then "-->Name;", and its properties print indented by 6 spaces.
					if (current.Item1 > 0)
					{
						string details = new string(' ', (current.Item1 - 1) * space);
						string prefix = new string('-', space - 1);
						string nodeName = current.Item2.Name;
						sb.AppendLine(String.Concat(details, prefix, ">", nodeName, ";"));
					}
					string branch = new string(' ', current.Item1 * space);
					Jalnora.Common.Properties.PropertiesObject properties = current.Item2.Properties;
					foreach (Jalnora.Common.Properties.Property prop in properties.Properties)
					{
						// Only properties that differ from their default and are not listed in
						// InternalProperties are printed, using their display name.
						if (!prop.IsDefault && !InternalProperties.Contains(prop.Name))
						{
							string lhsKey = properties.GetPropertyDescriptor(prop.Name).DisplayName;
							string lhsValue = properties.GetPropertyValueString(prop.Name);
							sb.AppendLine(String.Concat(branch, lhsKey, " = ", lhsValue, ";"));
						}
					}
					// current is a local copy of the tuple, so this only computes the level for
					// the children.
					current.Item1 = current.Item1 + 1;
					// Children are pushed in reverse so that they pop in their original order.
					foreach (BaseDesignerNode child in Enumerable.Reverse<BaseDesignerNode>(current.Item2.Elements))
					{
						nodesLevels.Push(new ValueTuple<int, BaseDesignerNode>(current.Item1, child));
					}
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Must run before generation: it loads the previous control names from the root and raises
		/// the flag that BeforeReturnGetControlNameFromId checks.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_lastControls = RootElement.LastGeneratedControls();
			_insideWebFormGenerator = true;
			_newLastControls = new List<string>();
			_sameControls = new Dictionary<string, string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Calls made outside a generation are ignored, and controls marked NoGenerate are
			// never tracked.
			if (RuningFormGenerator)
			{
				if (controlDefAtt != ControlDefAttribute.NoGenerate)
				{
					// A control found in the previous list maps its old name to its new one and
					// leaves that list, so EndCollectControls does not delete it. A second call
					// with the same oldName is counted as new, because the name was already
					// removed.
					if (_lastControls.Contains(oldName))
					{
						_sameControls[oldName] = newName;
						_lastControls.Remove(oldName);
					}
					else
						_newControls.Add(newName);
					_newLastControls.Add(newName);
				}
			}
		}
	}
}
