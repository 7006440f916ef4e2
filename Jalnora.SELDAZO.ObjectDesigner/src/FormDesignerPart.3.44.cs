/*
 * Saves a designer tree into an SD panel and tracks which generated controls are new, kept or
 * dropped between saves. OnSaveSDPanel generates variables, gathers control names while the root
 * node builds layout XML, generates events, and lets an optional callback extend public methods.
 * It then wraps escaped variables, events, conditions and rules attributes around the layout in a
 * detail element, loads that into the panel's pattern instance and validates. Control tracking
 * runs from StartCollectControls, through BeforeReturnGetControlNameFromId, to EndCollectControls.
 * Source renders the node tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Xml;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Plugins;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents) 
		{
			SDPanel panel = ((FormDesignerPart)part).KBObject as SDPanel;
			// Variables come first because sameVariables and deleteVariables are inputs to
			// GenerateEvents further down.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart varsPart = (VariablesPart)panel.Variables;
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();
			((FormDesignerPart)part).StartCollectControls();
			// Layout generation must sit between StartCollectControls and EndCollectControls,
			// since BeforeReturnGetControlNameFromId records names only while the generator flag
			// is set.
			string layoutXml = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();
			BaseCollection<CodeFragment> newEvents;
			// This must follow EndCollectControls, because _deleteControls only holds the
			// unmatched previous controls once that call has run.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out newEvents);
			if (((FormDesignerPart)part)._userMethodCustomization != null)
			{
				// Only MethodCode fragments that have a method attribute with Public visibility
				// reach the callback; whatever code the callback adds through args is appended to
				// that method's body.
				foreach (CodeFragment codeFragment in newEvents)
				{
					MethodCode methodCode = codeFragment as MethodCode;
					if (methodCode == null)
						continue;
					MethodDefAttribute methodDefAttribute = methodCode.MethodAttribute;
					if (methodDefAttribute == null)
						continue;
					if (methodDefAttribute.Visibility != MethodVisibilityType_Enum.Public)
						continue;
					UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(methodCode.FullyQualifiedName(), methodCode.BodyCode(), methodCode.MethodNode, methodDefAttribute);
					((FormDesignerPart)part)._userMethodCustomization.Invoke(part, args);
					methodCode.AppendBodyPart(args.OutsourceCode());
				}
			}
			StringBuilder sbEvents = new StringBuilder();
			foreach (CodeFragment codeFragment in newEvents)
				sbEvents.Append(codeFragment.ToString());
			string varsXml = VariableTransformation.ToXml<KMString>(varsPart);
			// The conditions attribute is always written empty.
			string conditions = "";
			StringBuilder sb = new StringBuilder();
			sb.Append("<detail variables=\"");
			// Each value is escaped because it sits inside a double-quoted XML attribute, and a
			// raw quote or angle bracket would break LoadXml.
			sb.Append(SecurityElement.Escape(varsXml));
			sb.Append("\" events=\"");
			sb.Append(SecurityElement.Escape(FormatEventsCode(sbEvents.ToString())));
			sb.Append("\" conditions=\"");
			sb.Append(SecurityElement.Escape(conditions));
			sb.Append("\" rules=\"");
			sb.Append(SecurityElement.Escape(panel.Parts.Get<VirtualRulesPart>().Source));
			sb.Append("\">");
			sb.Append(layoutXml);
			sb.Append("</detail>");
			XmlDocument detailDocument = new XmlDocument();
			detailDocument.LoadXml(sb.ToString());
			panel.PatternPart.Instance.Deserialize(detailDocument.DocumentElement, SerializationFormat.Xml);
			((FormDesignerPart)part).KBObject.SetDirty();
			IGxDocument panelDocument;
			// If the panel is open in the editor, only the first layout document part is marked
			// dirty.
			if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(panel, out panelDocument))
			{
				foreach (IGxDocumentPart docPart in panelDocument.GetDocumentParts())
				{
					if (docPart.Part is VirtualLayoutPart)
					{
						docPart.Dirty = true;
						break;
					}
				}
			}
			OutputMessages output = new OutputMessages();
			// On failure the collection state is cleared before throwing; on success it is kept,
			// and UpdateInformationOfGeneratedItems can later store _lastControls as the new
			// baseline.
			if (!((FormDesignerPart)part).KBObject.Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(String.Format(Resources.ValidationFailed, ((FormDesignerPart)part).KBObject.Name), output);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents) 
		{
			// Each node refreshes its generator-related properties before the last generated names
			// are stored on the root.
			foreach(BaseDesignerNode node in this.GetNodesCollection(true))
				node.UpdatePropertiesUsedInGenerator();

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls() 
		{
			_newControls = null;
			_newLastControls = null;
			_sameControls = null;
			_deleteControls = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls() 
		{
			// Previous controls that were matched were already removed from _lastControls, so
			// whatever is left was not produced this run and is marked for deletion.
			_deleteControls.AddRange(_lastControls);
			// This run's names become the baseline that later control matching compares against.
			_lastControls = _newLastControls;
			_insideWebFormGenerator = false;
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _insideWebFormGenerator;
			}
		}

		/// <summary>
		/// Renders the tree depth-first in pre-order, listing only non-default, non-internal
		/// properties. Worked example: the root, at level 0, prints no caption and indents its
		/// properties by 0 spaces. A child at level 1 prints "--&gt;Caption;" and indents its
		/// properties by 3 spaces. A grandchild prints "   --&gt;Caption;" and indents by 6 spaces.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				const int indentationIncrement = 3;

				StringBuilder sb = new StringBuilder();
				Stack<ValueTuple<int, BaseDesignerNode>> stack = new Stack<ValueTuple<int, BaseDesignerNode>>();
				if (_RootNode != null)
					stack.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));

				while (stack.Count > 0)
				{
					ValueTuple<int, BaseDesignerNode> nodeInfo = stack.Pop();
					if (nodeInfo.Item1 > 0)
					{
						string levelIndent = new String(' ', (nodeInfo.Item1 - 1) * indentationIncrement);
						string dashes = new String('-', indentationIncrement - 1);
						sb.Append(String.Concat(levelIndent, dashes, ">", nodeInfo.Item2.Caption, ";"));
					}
					string indent = new String(' ', nodeInfo.Item1 * indentationIncrement);
					
					PropertiesObject nodeProperties = (PropertiesObject)nodeInfo.Item2.Properties;
					foreach (Property p in nodeProperties.Properties)
					{
						if (!p.IsDefault && !InternalProperties.Contains(p.Name))
						{
							string propertyDisplayName = nodeProperties.GetPropertyDescriptor(p.Name).DisplayName;
							string propertyValue = nodeProperties.GetPropertyValueString(p.Name);
							sb.Append(String.Concat(indent, propertyDisplayName, " = ", propertyValue, ";"));
						}
					}

					// nodeInfo is a local copy of the tuple, so this increment only sets the level
					// given to the children.
					nodeInfo.Item1++;
					// Children are pushed in reverse so that they pop off the stack in their
					// original order.
					foreach(BaseDesignerNode node in Enumerable.Reverse<BaseDesignerNode>(nodeInfo.Item2.Nodes()))
						stack.Push(new ValueTuple<int, BaseDesignerNode>(nodeInfo.Item1, node)); 
				}
				return sb.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The text is output only; assigning it always throws.
				throw new NotSupportedException();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (RuningFormGenerator)
			{
				// Controls with MinOccurs of 0 are never tracked, so they never appear in the new,
				// same or delete lists.
				if (controlDefAtt.MinOccurs == 0)
					return;

				// A match maps the old name to the new one and removes it from the previous list,
				// so EndCollectControls will not delete it.
				if (_lastControls.Contains(oldName))
				{
					_sameControls[oldName] = newName;
					_lastControls.Remove(oldName);
				}
				else
				{
					_newControls.Add(newName);
				}
				// Every tracked name, whether new or matched, goes into the next baseline.
				_newLastControls.Add(newName);
			}
		}
	}
}
