/*
 * Keeps the content nodes of a layout-based web panel in step with the layout definition of the
 * web panel that DynamicLayout refers to. OnDynamicLayoutChanged compares the layout root's
 * structure version number with the one recorded at the last sync. Only when they differ does it
 * run the slot and section updates and then reorder content children to follow the definition's
 * element order. The action and text block updates add a child for any definition element that has
 * none, and remove children whose definition element is gone, matching by
 * RelatedLayoutDefinitionNode reference. Validation fails unless the form's root node is the
 * layout definition root itself.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.InCurrentLanguageGenerator_CSharp, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.FormItem, ControlVisibilityType_Enum.WhenGenerationReplaces__Always_, "{InternalName}_InvisibleControlsSection", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands,
		IDynamicMethodsGenerator,
		IMethodsGenerator,
		IVariablesGenerator,
		IDynamicVariablesGenerator,
		INodeIsVisibleProperty,
		IAbstractWebFormGenerator,
		LayoutNodes.ILayoutContent,
		ICanDeleteChildNode,
		INodeGetDefaultValue,
		IContentPageProperties
	{
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode componentBaseNode = FormDesignerPart.RootElement as WebFormNode;

			LayoutNodes.LayoutDefinitionRootNode layoutRootNode =
				((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().
				RootElement as
				LayoutNodes.LayoutDefinitionRootNode;

			// This is a reference comparison: the check passes only when this form's root is the
			// very root object resolved through DynamicLayout. If the form root is not a
			// WebFormNode, componentBaseNode is null and the check fails.
			if (componentBaseNode != layoutRootNode)
			{
				output.Add(new OutputError(string.Format(MessageResources.LayoutContentNode_InvalidParentNode, layoutRootNode, componentBaseNode)));
				return false;
			}

			return true;
		}

		public void OnDynamicLayoutChanged()
		{
			LayoutNodes.LayoutDefinitionRootNode layoutRootNode = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement
						as LayoutNodes.LayoutDefinitionRootNode;

			// The structure version number works as a change stamp, so all updates are skipped
			// when the layout structure has not changed since the last sync.
			if (LastDynamicLayoutStructureVersionNumber != layoutRootNode.StructureVersionNumber)
			{
				LayoutNodes.LayoutDefinitionUIElementsNode layoutElements = layoutRootNode.GetChildByType<LayoutNodes.LayoutDefinitionUIElementsNode>();

				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateImageSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);
				// Reordering runs after the updates so that children they added are placed too.
				ReorderContentNodes(layoutElements);

				// The version is recorded only after every update has run.
				LastDynamicLayoutStructureVersionNumber = layoutRootNode.StructureVersionNumber;
			}

		}

		private void ReorderContentNodes(LayoutNodes.LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodes = new List<BaseDesignerNode>();

			foreach (BaseDesignerNode node in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				nodes.Add(node);
			}

			// Content children are taken out and re-added below. Other children keep their
			// relative order and end up ahead of them.
			Children.RemoveAll(nodes);

			foreach (BaseDesignerNode node in layoutElements.Children)
			{
				BaseDesignerNode layoutDefinitionNode = node;
				// Adds one child per definition element, in the definition's order. It takes the
				// first content node linked to that element by reference, and FirstOrDefault
				// yields null when none is.
				Children.Add(nodes.FirstOrDefault(n => (n as IDynamicLayoutContentNode).RelatedLayoutDefinitionNode == layoutDefinitionNode));
			}

			// Content nodes whose related definition node satisfies Stores() are appended after
			// the ordered ones. Content nodes matched by neither step are not re-added.
			Children.AddRange(
				 nodes.Where(c => (c as IDynamicLayoutContentNode).RelatedLayoutDefinitionNode.Stores()));

		}

		private void UpdateVariableSlotsInLayout(LayoutNodes.LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> newVariables = new List<AbstractAttribute>();
			AbstractAttribute multimediaAttribute, blobAttribute;
			multimediaAttribute = blobAttribute = null;
			List<AbstractAttribute> candidates = new List<AbstractAttribute>();
			KBObject model = GetBaseKBObjectFromParent();

			if (model != null)
			{
				// The model itself is not an IStructureInference; the helper builds the inference
				// for its type.
				IStructureInference structureInference = ObjectStructureHelper.GetStructureInference(model);

				candidates = structureInference.GetCandidateAttributes();

				// Significant attributes are requested only when there are candidates. Otherwise,
				// and also when no base object is found, newVariables stays empty and the
				// multimedia and blob attributes stay null.
				if (candidates != null && candidates.Count > 0)
				{
					structureInference.GetSignificantAttributes(out newVariables, out multimediaAttribute, out blobAttribute);
				}
			}

			UpdateVariableContents(candidates, layoutElements, newVariables, multimediaAttribute, blobAttribute);

			// Remove free variable nodes used for specifying SDT types / variable names but not being associated with a model variable.                
			RemoveInvalidVariableNodes(layoutElements);
		}

		internal object GetFreeStyleGridItemRootControlName()
		{
			LayoutNodes.LayoutDefinitionRootNode layoutDefinitionRoot = ((WebPanel)(DynamicLayout.GetKBObject(FormDesignerPart.Model))).Parts.
				 Get<FormDesignerPart>().RootElement as LayoutNodes.LayoutDefinitionRootNode;
			return layoutDefinitionRoot.GetFreeStyleGridItemRootControlName(this);
		}
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutNodes.LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		private void UpdateActionSlotsInLayout(LayoutNodes.LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodesToRemoveFromLayoutContent = new List<BaseDesignerNode>();

			// This is a lazy query over layoutElements.Children, evaluated again on each use in
			// the removal loop, so it reflects the definitions at that point.
			IEnumerable<LayoutNodes.LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.Where(v => v is LayoutNodes.LayoutDefinitionActionNode).Select(v => v as LayoutNodes.LayoutDefinitionActionNode);
			foreach (LayoutNodes.LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutNodes.LayoutDefinitionActionNode>())
			{
				// A new action node is created only when no child action node is linked to this
				// definition by reference. For example, with definitions A and B and an existing
				// node linked to A, only a node for B is added.
				if (Children.All(n => !(n is DynamicLayoutActionNode) || (n as DynamicLayoutActionNode).RelatedLayoutDefinitionNode != actionDefinition))
				{
					DynamicLayoutActionNode actionNode = new DynamicLayoutActionNode(this, FormDesignerPart);
					// The action name is taken from the definition's InternalName.
					actionNode.ActionName = actionDefinition.InternalName;
					actionNode.RelatedLayoutDefinitionNode = actionDefinition;
					AddChild(actionNode);
				}
			}

			foreach (DynamicLayoutActionNode var in this.GetChildrenByType<DynamicLayoutActionNode>())
			{
				// Action nodes whose definition is no longer among layoutElements' children are
				// collected here and removed together after the loop. Nodes just added above
				// always find their definition and are kept.
				if (actionDefinitions.Where(v => v == var.RelatedLayoutDefinitionNode).Count() == 0)
					nodesToRemoveFromLayoutContent.Add(var);
			}

			Children.RemoveAll(nodesToRemoveFromLayoutContent);

		}

		private void UpdateTextblockSlotsInLayout(LayoutNodes.LayoutDefinitionUIElementsNode layoutElements)
		{
			{
				var textblockDefinitions = layoutElements.GetChildrenByType<LayoutNodes.LayoutDefinitionTextblockNode>();

				foreach (LayoutNodes.LayoutDefinitionTextblockNode txtDefinition in textblockDefinitions)
				{
					// A text block is matched by its related definition node, which new text
					// blocks are linked to here.
					if (Children.All(n => !(n is TextBlockNode) || (n as TextBlockNode).RelatedLayoutDefinitionNode != txtDefinition))
					{
						TextBlockNode txtNode = new TextBlockNode(this, FormDesignerPart);
						// Both InternalName and Caption start as the definition's InternalName.
						txtNode.InternalName = txtDefinition.InternalName;
						txtNode.Caption = txtDefinition.InternalName;
						txtNode.RelatedLayoutDefinitionNode = txtDefinition;
						AddChild(txtNode);
					}
				}

				List<BaseDesignerNode> nodesToRemoveFromLayoutContentNode = new List<BaseDesignerNode>();

				IEnumerable<LayoutNodes.LayoutDefinitionTextblockNode> txtDefinitions = layoutElements.Children.OfType<LayoutNodes.LayoutDefinitionTextblockNode>();
				var slottedTextBlocks = this.GetChildrenByType<TextBlockNode>();
				foreach (TextBlockNode slottedTextBlock in slottedTextBlocks)
				{
					// A text block whose related definition is not among layoutElements' children
					// is queued for removal. Removal happens after the loop so the children being
					// iterated are not changed mid-loop.
					if (Enumerable.Count(Enumerable.Where(txtDefinitions, txtDef => txtDef == slottedTextBlock.RelatedLayoutDefinitionNode)) == 0)
					{
						nodesToRemoveFromLayoutContentNode.Add(slottedTextBlock);
					}
				}

				Children.RemoveAll(nodesToRemoveFromLayoutContentNode);
			}
		}
	}
}
