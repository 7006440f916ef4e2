/*
 * Turns an SDPanel's designer tree into the panel's saved content and tracks which generated
 * variables, events and controls are new, kept or removed. On save, variables are generated first.
 * The layout is then generated between StartCollectControls and EndCollectControls, while
 * BeforeReturnGetControlNameFromId sorts each reported control name; old names left unreported
 * become deleted. Events are generated against those kept and deleted sets, wrapped with variables
 * and rules into a detail element, and loaded into the pattern instance. Source renders the node
 * tree as indented text of non-default properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// The direct cast requires a FormDesignerPart, and sdPanel is null unless its KBObject
			// is an SDPanel.
			SDPanel sdPanel = ((FormDesignerPart)part).KBObject as SDPanel;
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = sdPanel.Parts.Get<VariablesPart>();
			// The previous event names are read before generation so that GenerateEvents can
			// compare against them through the ref argument.
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();
			((FormDesignerPart)part).StartCollectControls();
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();
			BaseCollection<CodeFragment> collection;
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out collection);
			// The optional dn handler sees only public MethodCode fragments that have a
			// definition, and each one takes whatever NewName the handler leaves in args.
			if (((FormDesignerPart)part).dn != null)
			{
				foreach (CodeFragment codeFragment in collection)
				{
					MethodCode methodCode = codeFragment as MethodCode;
					if (methodCode == null || methodCode.MethodDef == null)
					{
						continue;
					}
					if (methodCode.MethodDef.Visibility != MethodVisibilityType_Enum.Public)
					{
						continue;
					}
					UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.Signature, methodCode.CodeName, methodCode.MethodNode, methodCode.MethodDef);
					((FormDesignerPart)part).dn(part, args);
					methodCode.ReplaceName(args.NewName);
				}
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Fragments are joined in collection order with no separator, and the result is
			// trimmed when it is written.
			foreach (CodeFragment codeFragment in collection)
			{
				stringBuilder.Append(codeFragment.ToString());
			}
			string value = VariableTransformation.ToXml<KMString>(variablesPart);
			string value2 = "";
			StringBuilder stringBuilder2 = new StringBuilder();
			// Attribute values are escaped, but the layout is appended raw, so it must already be
			// well-formed XML or LoadXml throws.
			stringBuilder2.Append("<detail variables=\"");
			stringBuilder2.Append(SecurityElement.Escape(value));
			stringBuilder2.Append("\" events=\"");
			stringBuilder2.Append(SecurityElement.Escape(stringBuilder.ToString().Trim()));
			stringBuilder2.Append("\" conditions=\"");
			stringBuilder2.Append(SecurityElement.Escape(value2));
			stringBuilder2.Append("\" rules=\"");
			stringBuilder2.Append(SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));
			stringBuilder2.Append("\">");
			stringBuilder2.Append(layout);
			stringBuilder2.Append("</detail>");
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(stringBuilder2.ToString());
			sdPanel.PatternPart.Instance.Deserialize(xmlDocument.DocumentElement, SerializationFormat.Complete);
			((FormDesignerPart)part).KBObject.UpdateVirtualParts();
			IGxDocument document;
			// The first VirtualLayoutPart of the open document is reloaded, and only when a UI
			// exists and the panel is open.
			if (UIServices.IsUIAvailable && UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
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
			OutputMessages output = new OutputMessages();
			// On success the collecting collections stay assigned. On failure they are cleared
			// before the validation messages are thrown.
			if (((FormDesignerPart)part).KBObject.Validate(output))
			{
				return;
			}
			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(string.Format(Resources.SDPanelNotValid, ((FormDesignerPart)part).KBObject.Name), output);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Nodes refresh their generator properties, then the root stores this save's names so
			// the next save compares against them.
			foreach (BaseDesignerNode nodesCollection in GetNodesCollection(true))
			{
				nodesCollection.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			// _lastControls now holds the list built during the latest layout generation, because
			// EndCollectControls swapped it in.
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			// Matched names were removed during collection, so what remains was not reported this
			// time. For example, last {a,b} with only a reported leaves b deleted.
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _insideWebFormGenerator;
			}
		}

		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Each level indents three spaces. A level 2 node prints "   -->Name;" (one
				// indent, two dashes), and its properties follow at six spaces. The root prints no
				// header line.
				int num = 3;
				StringBuilder stringBuilder = new StringBuilder();
				Stack<(int level, BaseDesignerNode node)> stack = new Stack<(int level, BaseDesignerNode node)>();
				if (_RootNode != null)
				{
					stack.Push((0, (BaseDesignerNode)_RootNode));
				}
				// The explicit stack gives a depth-first walk without recursion.
				while (stack.Count > 0)
				{
					(int level, BaseDesignerNode node) tuple = stack.Pop();
					if (tuple.level > 0)
					{
						string text = new string(' ', (tuple.level - 1) * num);
						string text3 = new string('-', num - 1);
						stringBuilder.AppendLine(string.Concat(text, text3, ">", tuple.node.Name, ";"));
					}
					string text5 = new string(' ', tuple.level * num);
					PropertiesObject properties = tuple.node.Properties;
					foreach (Property property in properties.Properties)
					{
						// Default and internal properties are skipped, so only explicitly set,
						// user-visible values appear.
						if (property.IsDefault)
						{
							continue;
						}
						if (InternalProperties.Contains(property.Name))
						{
							continue;
						}
						string text6 = properties.GetPropertyDescriptor(property.Name).DisplayName;
						string text2 = properties.GetPropertyValueString(property.Name);
						stringBuilder.AppendLine(string.Concat(text5, text6, " = ", text2, ";"));
					}
					// This changes only the popped copy, and the new value serves as the
					// children's level.
					tuple.level++;
					// Children are pushed in reverse so that the first child pops first, keeping
					// them in their original order.
					foreach (BaseDesignerNode current in Enumerable.Reverse<BaseDesignerNode>(tuple.node.GetChildren()))
					{
						stack.Push((tuple.level, current));
					}
				}
				return stringBuilder.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			// The collection compares against the names the root stored after the previous save.
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Calls outside layout generation, or for controls whose type is None, are ignored.
			if (!RuningFormGenerator)
			{
				return;
			}
			if (controlDefAtt.Type == ControlDefType.None)
			{
				return;
			}
			// A known old name is mapped to its new name and removed, so a second report of the
			// same old name counts as new. Every recorded name goes into the next last list.
			if (!_lastControls.Contains(oldName))
			{
				_newControls.Add(newName);
			}
			else
			{
				_sameControls[oldName] = newName;
				_lastControls.Remove(oldName);
			}
			_newLastControls.Add(newName);
		}
	}
}
