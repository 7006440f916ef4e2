/*
 * Keeps this content node's children in step with a layout definition held in the form designer
 * part of the web panel that DynamicLayout refers to. OnDynamicLayoutChanged runs only when the
 * layout root's structure version differs from the stored one. It then syncs variable, action and
 * textblock slots and the sections, and finally reorders content children to follow the definition
 * order. Validation requires this form's master page to equal the layout's master page. Several
 * members reach the layout root through the same chain: DynamicLayout, then WebPanel, then
 * FormDesignerPart root.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Artech.Architecture.Common.Objects;
	using Artech.Common.Diagnostics;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent",
				typeof(LanviRa.Resources.Icons),
				InternalNameVisible=false,
				CaptionProperties="DynamicLayout", ManagesChildrenSet=true)]
	[ControlDef("InvisibleControlsSection", ControlType.Table, ControlVisibilityType.PrivateInContainer, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType.Private, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Succeeds only when both master pages are equal; otherwise one error naming the layout's
		/// master page and then this form's is added and false is returned.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
			// Both casts throw InvalidCastException if the referenced object is not a WebPanel or
			// its root is not a LayoutDefinitionRootNode.
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)base.FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (webFormNode.MasterPage == layoutRoot.MasterPage)
				return true;

			output.Add(new OutputError(string.Format(Messages.LayoutContentMasterPageMismatch, layoutRoot.MasterPage, webFormNode.MasterPage)));
			return false;
		}

		/// <summary>
		/// The version comparison makes repeated calls cheap. The stored number is written only
		/// after every update step has finished, so an exception midway leaves it unchanged and the
		/// next call reruns all steps.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)base.FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (layoutRoot.StructureVersionNumber != LastDynamicLayoutStructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode layoutElements = layoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
				// Slots are added and removed before ReorderContentNodes runs, so the reorder sees
				// the final set of content nodes.
				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);
				ReorderContentNodes(layoutElements);
				LastDynamicLayoutStructureVersionNumber = layoutRoot.StructureVersionNumber;
			}
		}

		/// <summary>
		/// Content children are removed and appended again after any non-content children. They
		/// follow the order of the layout element children, matched by SlotName with the first
		/// match per definition, and nodes with a null or empty slot name come last. Example:
		/// definitions A, B and content slots B, "", A give A, B, "". A node whose non-empty slot
		/// matches no definition is not re-added.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> contentNodes = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode node in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				contentNodes.Add(node);
			}
			Children.RemoveAll(contentNodes);

			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				BaseDesignerNode contentNode = contentNodes.FirstOrDefault(node => ((IDynamicLayoutContentNode)node).SlotName == layoutDefinitionNode.Name);
				if (contentNode != null)
					Children.Add(contentNode);
			}
			Children.AddRange(contentNodes.Where(node => string.IsNullOrEmpty((node as IDynamicLayoutContentNode).SlotName)));
		}

		/// <summary>
		/// Nothing changes when there is no base object or no candidate attributes. In those cases
		/// existing variable nodes are also left as they are, because removal only runs after
		/// contents are updated.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseObject = GetBaseKBObjectFromParent();
			if (baseObject != null)
			{
				// The cast throws if the returned object does not implement IStructureInference.
				IStructureInference structureInference = (IStructureInference)StructureInferenceHelper.GetStructureInference(baseObject);
				List<AbstractAttribute> candidateAttributes = structureInference.GetCandidateAttributes();
				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					List<AbstractAttribute> keyAttributes;
					AbstractAttribute descriptionAttribute;
					AbstractAttribute secondaryAttribute;
					structureInference.GetSignificantAttributes(out keyAttributes, out descriptionAttribute, out secondaryAttribute);
					UpdateVariableContents(candidateAttributes, layoutElements, keyAttributes, descriptionAttribute, secondaryAttribute);
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}

		/// <summary>
		/// This method and the next resolve the layout root and let it compute the free-style grid
		/// item's root control name and classes for this node.
		/// </summary>
		internal object GetFreeStyleGridItemRootControlName()
		{
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)base.FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement;
			return layoutRoot.GetFreeStyleGridItemRootControlName(this);
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			WebPanel webPanel = (WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)base.FormDesignerPart).Model);
			return ((LayoutDefinitionRootNode)webPanel.Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// Adds a DynamicLayoutActionNode for each action definition that has no child with a
		/// matching SlotName, initialized from that definition. It then drops action children whose
		/// slot no definition names.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (Children.All(node => !(node is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)node).SlotName != actionDefinition.Name))
				{
					DynamicLayoutActionNode actionNode = new DynamicLayoutActionNode(this, (FormDesignerPart)base.FormDesignerPart);
					actionNode.SlotName = actionDefinition.Name;
					actionNode.InitializeFromDefinition(actionDefinition);
					AddChild(actionNode);
				}
			}

			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children
				.Where(v => v is LayoutDefinitionActionNode)
				.Select(v => v as LayoutDefinitionActionNode);
			// Nodes to drop are gathered first and removed after the loop, so Children is not
			// changed while it is being iterated.
			foreach (DynamicLayoutActionNode actionNode in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (actionDefinitions.Where(definition => definition.Name == actionNode.SlotName).Count() == 0)
				{
					nodesToRemove.Add(actionNode);
				}
			}
			Children.RemoveAll(nodesToRemove);
		}

		/// <summary>
		/// Textblock slots are synced the same way as actions. Each new TextBlockNode takes the
		/// definition's name as both its slot name and its initial caption.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionTextblockNode textblockDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (Children.All(node => !(node is TextBlockNode) || ((TextBlockNode)node).SlotName != textblockDefinition.Name))
				{
					TextBlockNode textBlockNode = new TextBlockNode(this, (FormDesignerPart)base.FormDesignerPart);
					textBlockNode.SlotName = textblockDefinition.Name;
					textBlockNode.Caption = textblockDefinition.Name;
					AddChild(textBlockNode);
				}
			}

			List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> textblockDefinitions = layoutElements.Children
				.Where(v => v is LayoutDefinitionTextblockNode)
				.Select(v => v as LayoutDefinitionTextblockNode);
			// Removal is collected first and applied after the loop, so Children is not changed
			// while it is being iterated.
			foreach (TextBlockNode textBlockNode in GetChildrenByType<TextBlockNode>())
			{
				if (textblockDefinitions.Where(definition => definition.Name == textBlockNode.SlotName).Count() == 0)
				{
					nodesToRemove.Add(textBlockNode);
				}
			}
			Children.RemoveAll(nodesToRemove);
		}
	}
}
