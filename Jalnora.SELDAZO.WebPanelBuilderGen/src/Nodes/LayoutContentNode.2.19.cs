/*
 * Keeps the children of a layout-content designer node in step with the dynamic layout it refers
 * to. OnDynamicLayoutChanged compares the layout's version number with the last one it recorded.
 * Only when they differ does it refresh variable, action and textblock slots, then attribute and
 * action sections, and finally reorder the content children to follow the layout's element order.
 * It records the new version last. Validation separately checks that the referenced layout
 * definition matches the content of the root web form. Each member reaches the layout's root node
 * through DynamicLayout.GetKBObject on the designer part's model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.Common.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.API.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UI.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Menu;
using Jalnora.SELDAZO.WebPanelBuilderGen.Menu.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Menu.Commands.Handlers;

using LanviRa.Resources;

using FormDesignerPart = Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
						InternalNameVisible=false,
						CaptionProperties="DynamicLayout",
						ManagesChildrenSet=true
					)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.CompletelyInvisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.CompletelyInvisible, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator,
										   IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent,
										   ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Fails validation with an error naming both values when the definition of the referenced
		/// layout is not the one set as the web form's content; otherwise passes.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode extendedObjectNode = FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode dynamicLayoutNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			if (dynamicLayoutNode.LayoutDefinition != extendedObjectNode.Content)
			{
				output.Add(new OutputError(string.Format(Messages.ERR_LayoutContentPointsToDifferentDynLayout, dynamicLayoutNode.LayoutDefinition, extendedObjectNode.Content)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// The version gate makes repeated calls without a structural change do nothing. The
		/// version is stored only after every update step has run, so if a step throws, the next
		/// call tries again.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode dynamicLayoutNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			if (dynamicLayoutNode.DynamicLayoutVersionNumber != LastDynamicLayoutStructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode layoutElementsNode = dynamicLayoutNode.GetChildByType<LayoutDefinitionUIElementsNode>();

				UpdateVariableSlotsInLayout(layoutElementsNode);
				UpdateActionSlotsInLayout(layoutElementsNode);
				UpdateTextblockSlotsInLayout(layoutElementsNode);
				UpdateAttributesSectionsInLayout(layoutElementsNode);
				UpdateActionsSectionsInLayout(layoutElementsNode);
				// Runs after the slot and section updates so that nodes they just added are placed
				// in order too.
				ReorderContentNodes(layoutElementsNode);

				LastDynamicLayoutStructureVersionNumber = dynamicLayoutNode.DynamicLayoutVersionNumber;
			}
		}

		/// <summary>
		/// Detaches every IDynamicLayoutContentNode child and appends them again in layout-element
		/// order, keeping other children in front. Unmatched ones go last in their old relative
		/// order. Example: children [A→e2, X (not content), B→e1, C→none] with layout [e1, e2]
		/// become [X, B, A, C].
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();

			foreach (BaseDesignerNode oldNode in this.Where(n => n is IDynamicLayoutContentNode))
			{
				toRemove.Add(oldNode);
			}

			this.RemoveAll(toRemove);

			foreach (BaseDesignerNode designerNode in layoutElements)
			{
				// FirstOrDefault takes only the first node referencing this element; a second node
				// referencing the same element stays in toRemove and ends up at the tail.
				BaseDesignerNode match = toRemove.FirstOrDefault(v => v is IDynamicLayoutContentNode && (v as IDynamicLayoutContentNode).ReferencedNode == designerNode);
				if (match != null)
				{
					this.Add(match);
					// Dropping the placed node keeps the final AddRange from adding it twice.
					toRemove.Remove(match);
				}
			}

			//Add remaining
			this.AddRange(toRemove);
		}

		/// <summary>
		/// Variable slots are left untouched, with none added or removed, unless the parent yields
		/// a base object and inference returns a non-empty candidate list.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject structure = GetBaseKBObjectFromParent();

			if (structure != null)
			{
				// The inference service is resolved from the DI context using the structure
				// object; the cast throws if the resolved service is not an IStructureInference.
				IStructureInference inference = (IStructureInference)this.DiContext.Resolve(structure);
				List<AbstractAttribute> attributes = inference.GetCandidateAttributes();

				if (attributes != null)
				{
					if (attributes.Count > 0)
					{
						List<AbstractAttribute> hierarchiedAttributes;
						AbstractAttribute generatedAttribute, autoNumberAttribute;
						inference.GetSignificantAttributes(out hierarchiedAttributes, out generatedAttribute, out autoNumberAttribute);

						//Add what is missing (and at last make sure content is ok)
						UpdateVariableContents(attributes, layoutElements, hierarchiedAttributes, generatedAttribute, autoNumberAttribute);

						//Add and remove just according to dynamic layout slots
						RemoveInvalidVariableNodes(layoutElements);
					}
				}
			}
		}

		/// <summary>
		/// Looks up the layout's root node on each call and passes this node so the root can build
		/// the name for it.
		/// </summary>
		internal object GetFreeStyleGridItemRootControlName()
		{
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)((KBObject)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			return rootNode.GetFreeStyleGridItemRootControlName(this);
		}
		
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)((KBObject)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			return rootNode.GetFreeStyleGridItemRootClasses();
		}

		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Adds a DynamicLayoutActionNode for each action definition that no existing action
			// child references. The All check is true only when no such reference exists, and
			// continue skips definitions that are already covered.
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (!this.All(d => !(d is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)d).ReferencedNode != actionDefinition))
					continue;

				var designerAction = new DynamicLayoutActionNode(this, (FormDesignerPart)FormDesignerPart);
				designerAction.Name = actionDefinition.Name;
				designerAction.InitializeReferencedNode(actionDefinition);

				AddChild(designerAction);
			}

			var toRemove = new List<BaseDesignerNode>();

			// This query is lazy, so it scans layoutElements again for each child tested below.
			IEnumerable<LayoutDefinitionActionNode> pureActions = layoutElements.Where(v => v is LayoutDefinitionActionNode)
												.Select(v => v as LayoutDefinitionActionNode);

			// Removes action children whose referenced definition is no longer among the layout's
			// action elements. Nodes are collected first and removed afterwards, so the child
			// collection is not changed while it is being enumerated.
			foreach (DynamicLayoutActionNode var in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (pureActions.Where(v => v == var.ReferencedNode).Count() == 0)
				{
					toRemove.Add(var);
				}
			}

			this.RemoveAll(toRemove);
		}

		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Mirrors the action pass: creates a TextBlockNode named after each textblock
			// definition that no existing TextBlockNode child references.
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (!this.All(d => !(d is TextBlockNode) || ((TextBlockNode)d).ReferencedNode != actionDefinition))
					continue;

				var var = new TextBlockNode((BaseDesignerNode)this, (FormDesignerPart)FormDesignerPart);
				var.Name = actionDefinition.Name;
				var.InternalName = actionDefinition.Name;

				AddChild(var);
			}

			var toRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> pureTextBlocks = layoutElements.Where(v => v is LayoutDefinitionTextblockNode)
												.Select(v => v as LayoutDefinitionTextblockNode);

			// Collects TextBlockNode children whose ReferencedNode matches none of the layout's
			// textblock elements, then removes them all at once.
			foreach (TextBlockNode var in GetChildrenByType<TextBlockNode>())
			{
				if (pureTextBlocks.Where(v => v == var.ReferencedNode).Count() == 0)
				{
					toRemove.Add(var);
				}
			}

			this.RemoveAll(toRemove);
		}
	}
}
