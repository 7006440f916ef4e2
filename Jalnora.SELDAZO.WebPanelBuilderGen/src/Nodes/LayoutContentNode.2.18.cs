/*
 * Keeps a layout-content designer node's children in step with a dynamic layout definition stored
 * in another web panel's form. Validation rejects the node when that panel's main layout differs
 * from the current form's. OnDynamicLayoutChanged runs the update steps only when the definition
 * root's hash code differs from the stored one. Those steps add and remove variable, action and
 * textblock slots and sections, then reorder the content children to follow the definition's
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Common.Diagnostics;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Interop;
using  Jalnora.SELDAZO.Common.Language;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false,  "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType.Hidden, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType.Div, ControlVisibilityType.Hidden, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		#region Data
		
		/// <summary>
		/// Returns false and adds one error when the main layouts differ. The message receives the
		/// layout definition's value first and the form's value second.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode formNode = FormDesignerPart.RootElement as WebFormNode;
			
			// Loads the layout definition's root element through the DynamicLayout object
			// reference. The same lookup is repeated by the other methods below.
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			
			if (formNode.MainLayout != layoutRoot.MainLayout)
			{
				output.Add(new OutputError(string.Format (Properties.Resources.TileContentPage_MISMATCH_MAIN_LAYOUT,  layoutRoot.MainLayout, formNode.MainLayout)));
				return false;
			}
			return true;
		}
		
#endregion
		#region Dynamic Layout Update

		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			
			// The root's hash code serves as a change marker: while it equals the stored number,
			// nothing is rebuilt. It is saved only after every step has run.
			if(layoutNode.GetHashCode() != LastDynamicLayoutStructureVersionNumber)
			{

				LayoutDefinitionUIElementsNode layoutElements = layoutNode.GetChildByType<LayoutDefinitionUIElementsNode>();

				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);
				// Reordering comes last, so slots added by the steps above are placed in order
				// too.
				ReorderContentNodes(layoutElements);
				
				LastDynamicLayoutStructureVersionNumber = layoutNode.GetHashCode();
			}
		}

		/// <summary>
		/// Removes every IDynamicLayoutContentNode child and re-adds them in the definition's child
		/// order, matching on the string form of "Source". Other children keep their place ahead of
		/// them. Example: definition order B, A and content children A, B, C give B, A, then C
		/// appended at the end.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> dynamicLayoutContentChildren = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode n in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				dynamicLayoutContentChildren.Add(n);
			}
			Children.RemoveAll(dynamicLayoutContentChildren);

			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				Children.Add(dynamicLayoutContentChildren.FirstOrDefault(n => n.Properties.GetValue("Source").ToString() == layoutDefinitionNode.Properties.GetValue("Source").ToString()));
			}
			Children.AddRange(dynamicLayoutContentChildren.Where(n => 
			                                 	{
			                                 		IDynamicLayoutContentNode contentNode = n as IDynamicLayoutContentNode;
			                                 		// Appends only the content nodes not already
			                                 		// re-added by the loop above.
			                                 		return contentNode != null && !Children.Any(c => c == n);
			                                 	}));
		}
		
		#region Variables Update
		/// <summary>
		/// Does nothing unless the parent yields a base KB object with at least one candidate
		/// attribute. In that case removal of invalid variable nodes is skipped as well.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{			
			KBObject baseKBObj = GetBaseKBObjectFromParent();

			if (baseKBObj != null)
			{
				IStructureInference infer = (IStructureInference)baseKBObj;
				IList<AbstractAttribute> variables = infer.GetCandidateAttributes();
				if (variables != null && variables.Count > 0)
				{
					List<AbstractAttribute> holderAttributes = null;
					AbstractAttribute filterFieldAttribute = null;
					AbstractAttribute imageAttribute = null;
					// Passes the holder, filter-field and image attributes on to
					// UpdateVariableContents.
					infer.GetSignificantAttributes(out holderAttributes, out filterFieldAttribute, out imageAttribute);
					UpdateVariableContents(variables, layoutElements, holderAttributes, filterFieldAttribute, imageAttribute);
					
					// Runs after the update, so it checks against the refreshed slots.
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}
		#endregion
		
		#region Actions and Textblocks Slots Update
		internal object GetFreeStyleGridItemRootControlName()
		{
			LayoutDefinitionRootNode layoutDefiinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// Passes this node to the layout root, which builds the name.
			return layoutDefiinitionRootNode.GetFreeStyleGridItemRootControlName(this);
		}
		
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			LayoutDefinitionRootNode layoutDefiinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			return layoutDefiinitionRootNode.GetFreeStyleGridItemRootClasses();			
		}
		
		/// <summary>
		/// Adds an action node for each action definition whose InternalName no child has. The new
		/// node takes "Source" as its path and keeps a reference to its definition.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (this.Children.All(n => n.InternalName != actionDefinition.InternalName))
				{
					DynamicLayoutActionNode action = new DynamicLayoutActionNode(this, (FormDesignerPart)FormDesignerPart);
					action.BaseRelativePath = actionDefinition.Properties.GetValue("Source") as string;
					action.LayoutDefinition = actionDefinition;
					this.AddChild(action);
				}
			}
			// Stale nodes are collected first and removed afterwards, so the child list does not
			// change while it is being enumerated.
			List<BaseDesignerNode> actionToDeleteNodes = new List<BaseDesignerNode>();
			foreach (DynamicLayoutActionNode action in GetChildrenByType<DynamicLayoutActionNode>())
			{
				IEnumerable<LayoutDefinitionActionNode> nodes = from v in layoutElements.Children.Where(v => v is LayoutDefinitionActionNode) select v as LayoutDefinitionActionNode;
				// An action node is deleted when no action definition shares its InternalName.
				if (nodes.Where(v => v.InternalName == action.InternalName).Count() == 0)
				{
					actionToDeleteNodes.Add(action);
				}
			}
			Children.RemoveAll(actionToDeleteNodes);
		}
		
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// This query is lazy and is re-evaluated for each textblock in the deletion loop.
			IEnumerable<LayoutDefinitionTextblockNode> layoutTextBlocks = from v in layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode) select v as LayoutDefinitionTextblockNode;

			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				// The existence check compares against the definition's InternalName, while a new
				// textblock's InternalName is set from "Source".
				if (this.Children.All(n => n.InternalName != actionDefinition.InternalName))
				{
					TextBlockNode txt = new TextBlockNode(this, (FormDesignerPart)FormDesignerPart);
					txt.BaseRelativePath = actionDefinition.Properties.GetValue("Source") as string;
					txt.InternalName = actionDefinition.Properties.GetValue("Source") as string;
					this.AddChild(txt);
				}
			}
			List<BaseDesignerNode> txtToDeleteNodes = new List<BaseDesignerNode>();
			foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
			{
				// A textblock is deleted when no textblock definition has its InternalName.
				if (layoutTextBlocks.Where(v => v.InternalName == txt.InternalName).Count() == 0)
				{
					txtToDeleteNodes.Add(txt);
				}
			}
			Children.RemoveAll(txtToDeleteNodes);
		}
		#endregion
		#endregion
	}
}
