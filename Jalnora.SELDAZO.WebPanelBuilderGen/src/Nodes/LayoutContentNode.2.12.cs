/*
 * Keeps a layout content node's children in step with the dynamic layout definition it refers to,
 * and checks that both use the same relation. Each lookup reaches the layout's root node through
 * DynamicLayout, the owning web panel and that panel's FormDesignerPart root.
 * OnDynamicLayoutChanged runs the variable, action, textblock and section updates only when the
 * layout root's version number has moved, then reorders the children and stores the new version.
 * Action and textblock slots are matched to layout entries by InternalName: missing ones are added
 * and ones no longer in the layout are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Core.UI.Framework.Content;
using Artech.Core.UI.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
		InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.TransparentOHTML, ControlVisibilityType_Enum.Html_Visible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Html_Visible, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Validation fails when this form's root relation differs from the relation of the
			// layout definition's root.
			WebFormNode rel = this.FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode layoutDef = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (rel.Relation != layoutDef.Relation)
			{
				// The message receives the layout's relation first and this form's relation
				// second.
				output.Add(new OutputError(String.Format(Constants.DynamicLayoutRelationMisconfiguredValidation, layoutDef.Relation, rel.Relation)));
				return false;
			}
			return true;
		}
        public void OnDynamicLayoutChanged()
        {
            LayoutDefinitionRootNode layoutsRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// Comparing against the stored version skips the whole update when the layout
			// structure hasn't changed since the last sync.
			if (layoutsRootNode.NodeVersionNumber != LastDynamicLayoutStructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode layoutElements = layoutsRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
	            UpdateVariableSlotsInLayout(layoutElements);
	            UpdateActionSlotsInLayout(layoutElements);
	            UpdateTextblockSlotsInLayout(layoutElements);
	            UpdateAttributesSectionsInLayout(layoutElements);
	            UpdateActionsSectionsInLayout(layoutElements);
	            // Reordering comes after the updates so that nodes added by them are placed too.
	            ReorderContentNodes(layoutElements);
	            // The version is stored only after every update step has run, so the next call
	            // with the same layout does nothing.
	            LastDynamicLayoutStructureVersionNumber = layoutsRootNode.NodeVersionNumber;
			}
		}
		//Move added nodes to the end. This is necessary because the Invisible table MUST
		//come last in the DOM. Existing nodes will not be reordered, in order to respect their potential 
		//absolute positioning. 
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Only children implementing IDynamicLayoutContentNode are moved; other children keep
			// their positions ahead of them.
			List<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode n in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				nodes.Add(n);
			}
			//Remove and add them at the end
			this.Children.RemoveAll(nodes);
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				// Nodes are re-added in the layout's order, matched by InternalName. For example,
				// with layout entries A, B and content nodes B, A, X, the children end as other
				// nodes, then A, B, X.
				BaseDesignerNode contentNode = nodes.FirstOrDefault(o => o.PropertiesObject.GetPropertyValue<string>("InternalName") == layoutDefinitionNode.PropertiesObject.GetPropertyValue<string>("InternalName"));
				if (contentNode != null)
					this.Children.Add(contentNode);
			}
			// Content nodes with no matching layout entry are appended last, keeping their
			// relative order.
			this.Children.AddRange(nodes.Where(n => !this.Children.Contains(n)));
		}
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Variable slots are updated only when the parent supplies a base KB object; that
			// object is cast to IStructureInference.
			KBObject sdt = GetBaseKBObjectFromParent();
			if(sdt != null)
			{			
				IStructureInference inferrer = (IStructureInference)sdt;
				List<AbstractAttribute> atts = inferrer.GetCandidateAttributes();
				// With no candidate attributes, neither updates nor removals of variable nodes
				// take place.
				if (atts != null && atts.Count > 0)
				{
					List<AbstractAttribute> numericKeyAttributes;
					AbstractAttribute lastLoadedSupportedAttribute;
					AbstractAttribute attributeWithCloseCaption;
					// The three out values pick out specific attributes that
					// UpdateVariableContents uses when filling the slots.
					inferrer.GetSignificantAttributes(out numericKeyAttributes, out lastLoadedSupportedAttribute, out attributeWithCloseCaption);
					UpdateVariableContents(atts, layoutElements, numericKeyAttributes, lastLoadedSupportedAttribute, attributeWithCloseCaption);
					// Invalid variable nodes are removed only after the contents have been updated
					// against the layout.
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}
		internal object GetFreeStyleGridItemRootControlName()
		{
			LayoutDefinitionRootNode layoutsRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// The control name is resolved by the layout root, with this node passed as the grid
			// item.
			return layoutsRootNode.GetFreeStyleGridControlName(this);
		}
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			LayoutDefinitionRootNode layoutsRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			return layoutsRootNode.GetFreeStyleGridItemRootClasses();
		}
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			//Add new
			foreach (LayoutDefinitionActionNode action in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// A new action node is created only when no existing DynamicLayoutActionNode has
				// the same InternalName, so repeated calls don't create duplicates.
				if (!this.Children.Any(adnfield => adnfield is DynamicLayoutActionNode && adnfield.As<DynamicLayoutActionNode>().InternalName == action.InternalName))
				{
					DynamicLayoutActionNode actionNode = new DynamicLayoutActionNode(this, FormDesignerPart);
					actionNode.PropertiesObject.SetPropertyValue<string>("InternalName", action.InternalName);
					actionNode.PropertiesObject.SetPropertyValue<string>("ActionDefinition", action.ActionDefinition);
					this.Add(actionNode);
				}
			}
			//Remove old
			List<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
			// Stale nodes are collected first and removed after the loop, so Children isn't
			// changed while it is being enumerated.
			foreach (DynamicLayoutActionNode actionNode in this.GetChildrenByType<DynamicLayoutActionNode>())
			{
				//Check if is in the layout
				if (System.Linq.Enumerable.Count(from x in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>() where x.InternalName == actionNode.InternalName select x) == 0)
				{
					nodes.Add(actionNode);
				}
			}
			this.Children.RemoveAll(nodes);
		}
		//Añade nuevas actions a los slots o valores nuevos a los slots que ya existían
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			//Add new
			foreach (LayoutDefinitionTextblockNode action in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (!this.Children.Any(adnfield => adnfield is TextBlockNode && adnfield.As<TextBlockNode>().InternalName == action.InternalName))
				{
					TextBlockNode actionNode = new TextBlockNode(this, FormDesignerPart);
					actionNode.PropertiesObject.SetPropertyValue<string>("InternalName", action.InternalName);
					// TextBlockDefinition is set to the layout textblock's InternalName.
					actionNode.PropertiesObject.SetPropertyValue<string>("TextBlockDefinition", action.InternalName);
					this.Add(actionNode);
				}
			}
			//Remove old
			List<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
			foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
			{
				//Check if is in the layout
				if (System.Linq.Enumerable.Count(from x in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>() where x.InternalName == txt.InternalName select x) == 0)
				{
					nodes.Add(txt);
				}
			}
			this.Children.RemoveAll(nodes);
		}
	}
}
