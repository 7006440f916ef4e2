/*
 * Keeps this layout-content node in step with the web panel chosen as its dynamic layout. That
 * panel is reached through DynamicLayout and the current model, and is read either through its
 * form designer root or through its web form XML. When the layout's structure version changes,
 * OnDynamicLayoutChanged first adds or removes slot nodes, then reorders the children to follow
 * the layout's element order. Validation rejects a layout whose layout type differs from this
 * form's. Grid column counts are read from custom properties stored as nested XML on the layout's
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.PrivateNoEditable, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Keyword, ControlVisibilityType_Enum.PrivateNoEditable, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Loads the layout's web form XML and takes the first grid element. Its pattern attribute
		/// holds a second XML document, where the Property whose Name equals propName supplies the
		/// Value to parse.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string webFormContent = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(webFormContent);
				XmlNode objGrid = doc.SelectSingleNode("//grid");
				XmlAttribute patternAttribute = objGrid != null ? objGrid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;

				if (patternAttribute != null)
				{
					string lineContent = patternAttribute.Value;
					XmlDocument xDoc = new XmlDocument();
					xDoc.LoadXml(lineContent);
					XmlNode propNode = xDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
					if (propNode != null)
					{
						return int.Parse(propNode.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			// Returns 1 when there is no layout, no grid, no pattern attribute or no matching
			// property; a Value that is not an integer makes int.Parse throw instead.
			return 1;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode objWebForm = FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode objRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// On a mismatch the message gets the layout's type first and the form's type second,
			// and validation fails.
			if (objWebForm.LayoutType != objRootNode.LayoutType)
			{
				output.Add(new OutputError(string.Format(Jalnora.SELDAZO.ObjectDesigner.Properties.Messages.LAYOUT_CONTENT_DYNAMIC_LAYOUT_INVALID, objRootNode.LayoutType, objWebForm.LayoutType)));
				return false;
			}
			return true;
		}

		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode objLayoutDefinition = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			// The stored version number lets repeated notifications skip the work until the layout
			// structure actually changes.
			if (LastDynamicLayoutStructureVersionNumber != objLayoutDefinition.StructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode layoutElements = objLayoutDefinition.GetChildByType<LayoutDefinitionUIElementsNode>();

				// Slot nodes are created and deleted before ReorderContentNodes, so the reorder
				// sees the final set of children.
				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);
				ReorderContentNodes(layoutElements);

				// The version is recorded only after every update step has run.
				LastDynamicLayoutStructureVersionNumber = objLayoutDefinition.StructureVersionNumber;
			}
		}

		/// <summary>
		/// Takes out every IDynamicLayoutContentNode child and re-adds them in the order of the
		/// layout's elements, matching by Name. Other children stay in front of them.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> contentNodes = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode child in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				contentNodes.Add(child);
			}

			// For example, children [X, A, B] with layout elements [B, A] become [X, B, A].
			Children.RemoveAll(contentNodes);

			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				Children.Add(contentNodes.FirstOrDefault(c => c.Name == layoutDefinitionNode.Name));
			}

			//move excluded contents
			Children.AddRange(contentNodes.Where(c => !(c as IDynamicLayoutContentNode).UpdateSlots));
		}

		/// <summary>
		/// Works only when the parent gives a base object whose candidate attribute list is
		/// non-empty. Its Source is cast to IStructureInference.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObj = GetBaseKBObjectFromParent();
			if (baseObj != null)
			{
				IStructureInference structure = (IStructureInference)baseObj.Source;
				List<AbstractAttribute> attributes = structure.GetCandidateAttributes();
				if (attributes != null)
				{
					if (attributes.Count > 0)
					{
						// The significant attributes from the structure are passed on to
						// UpdateVariableContents before invalid variable nodes are removed.
						structure.GetSignificantAttributes(out List<AbstractAttribute> bcLike, out AbstractAttribute bcLikeTo, out AbstractAttribute bcTitleFor);
						UpdateVariableContents(attributes, layoutElements, bcLike, bcLikeTo, bcTitleFor);
						RemoveInvalidVariableNodes(layoutElements);
					}
				}
			}
		}

		internal object GetFreeStyleGridItemRootControlName()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetGridItemRootControlName(this);
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// Two passes, both keyed on ControlName: add nodes for layout actions that have none, then
		/// drop nodes whose action left the layout.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			//create missing nodes
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// True when no existing child is an action node with this definition's
				// ControlName.
				if (Children.All(n => !(n is DynamicLayoutActionNode actionNode) || actionNode.ControlName != actionDefinition.ControlName))
				{
					DynamicLayoutActionNode node = new DynamicLayoutActionNode(this, FormDesignerPart);
					node.ControlName = actionDefinition.ControlName;
					// ControlName is set explicitly and the remaining settings are copied from the
					// definition.
					node.CopyFrom(actionDefinition);
					this.Add(node);
				}
			}

			//delete nodes
			List<BaseDesignerNode> childrenToDelete = new List<BaseDesignerNode>();

			// This query is lazy, so it is run again for each child checked below.
			IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

			foreach (DynamicLayoutActionNode var in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (actionDefinitions.Where(i => i.ControlName == var.ControlName).Count() == 0)
				{
					childrenToDelete.Add(var);
				}
			}

			// Nodes to drop are first gathered into a list, then removed in one call.
			Children.RemoveAll(childrenToDelete);
		}
	}
}
