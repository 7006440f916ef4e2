/*
 * Keeps a designer node's children in step with a layout definition stored in another web panel,
 * the one that the DynamicLayout property resolves to. Validation fails when that definition's
 * layout type differs from the layout type of the form that holds this node.
 * OnDynamicLayoutChanged rebuilds the children only when the definition's structure version number
 * has changed since the last rebuild. It then adds and removes slot nodes for each kind of
 * element, reorders the content nodes to match the definition, and records the new version. Two
 * helpers pass free-style grid item root queries on to the definition's root node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false,
		@"LanviRa.Resources.Icons, LayoutContent",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible=false, CaptionProperties="DynamicLayout",
        ManagesChildrenSet = true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.SectionGroup, ControlVisibilityType_Enum.VisibleAtDesignTime, "{InternalName}_InvisibleControlsSection", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{

		/// <summary>
		/// Adds one error and returns false when the layout types differ. The message is formatted
		/// with the definition's layout type first and the form's layout type second.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;

            // Resolves DynamicLayout through this designer model, casts the result to WebPanel and
            // takes the root of its FormDesignerPart; the same lookup is repeated in the methods
            // below.
            LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>()
                .RootElement;

			if (webFormNode.LayoutType != layoutDefinitionNode.LayoutType)
			{
				output.Add(new OutputError(string.Format(Properties.Messages.ErrorInvalidParentNodeForLayoutContent, layoutDefinitionNode.LayoutType, webFormNode.LayoutType)));
				return false;
			}
			return true;
		}


		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode webFormLayout = (LayoutDefinitionRootNode)((WebPanel) DynamicLayout.GetKBObject(this.FormDesignerPart.Model))
                .Parts.Get<FormDesignerPart>().RootElement;

            // When the version equals the last one recorded, the call does nothing. The version is
            // recorded only after every update step has finished, so if a step throws, the next
            // call tries the whole rebuild again.
            if (webFormLayout.DynamicLayoutStructureVersionNumber != LastDynamicLayoutStructureVersionNumber)
            {
                LayoutDefinitionUIElementsNode uiElementsNode = webFormLayout.GetChildByType<LayoutDefinitionUIElementsNode>();

                // Variables
                UpdateVariableSlotsInLayout(uiElementsNode);

                // Actions
                UpdateActionSlotsInLayout(uiElementsNode);
                
                // Textblock
                UpdateTextblockSlotsInLayout(uiElementsNode);

                // Image

                UpdateImageSlotsInLayout(uiElementsNode);

                // Content
                UpdateAttributesSectionsInLayout(uiElementsNode);

                UpdateActionsSectionsInLayout(uiElementsNode);

                // Dynamic
                ReorderContentNodes(uiElementsNode);

                LastDynamicLayoutStructureVersionNumber = webFormLayout.DynamicLayoutStructureVersionNumber;
            }

        }

        /// <summary>
        /// Takes out every IDynamicLayoutContentNode child and adds them back in the order of the
        /// definition's elements, matching on the Guid of each node's LayoutDefinitionNode. Nodes
        /// with no definition go last. Other children keep their places ahead of these. For
        /// example, with definitions [A, B] and content nodes [b, a, x] where x has no definition,
        /// the result is [..., a, b, x]. A node whose definition is set but matches no element is
        /// not added back.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> layoutContentNodesToRemove = new List<BaseDesignerNode>();

            // The matches are copied into a list before RemoveAll because Where is lazy, and
            // enumerating it while Children changes would fail.
            foreach (BaseDesignerNode layoutNode in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                layoutContentNodesToRemove.Add(layoutNode);
            }

            Children.RemoveAll(layoutContentNodesToRemove);

            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                Children.Add(layoutContentNodesToRemove.FirstOrDefault(c => (c as IDynamicLayoutContentNode).LayoutDefinitionNode?.Guid == layoutDefinitionNode.Guid));
            }

            Children.AddRange(layoutContentNodesToRemove.Where(c => (c as IDynamicLayoutContentNode).LayoutDefinitionNode == null));
        }

        /// <summary>
        /// Reads candidate attributes from the structure inference part of the parent's base KB
        /// object. Significant attributes are asked for only when there is at least one candidate.
        /// With no base object, empty lists and null controlling attributes are passed on.
        /// Candidates may be null at the update call if the part returns null.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> significantAttributes = new List<AbstractAttribute>();
            AbstractAttribute significantControllingAttribute = null;
            AbstractAttribute mappedControllingAttribute = null;

            // candidates
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();

            KBObject rootData = this.GetBaseKBObjectFromParent();
            if (rootData != null)
            {
                IStructureInference structureInference = (IStructureInference)rootData.Parts.Get<Jalnora.Genexus.Common.Parts.SDT.StructureInferencePart>();

                candidateAttributes = structureInference.GetCandidateAttributes();

                if (candidateAttributes != null && candidateAttributes.Count > 0)
                {
                    structureInference.GetSignificantAttributes(out significantAttributes, out significantControllingAttribute, out mappedControllingAttribute);
                }
            }

            UpdateVariableContents(candidateAttributes, layoutElements, significantAttributes, significantControllingAttribute, mappedControllingAttribute);
            // Invalid variable nodes are removed only after the contents have been updated.
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// The definition root computes the name and is given this node as context.
        /// </summary>
        internal object GetFreeStyleGridItemRootControlName()
        {
            LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>()
                .RootElement;

            return layoutDefinitionNode.GetFreeStyleGridItemRootControlName(this);
        }

        /// <summary>
        /// Unlike the name lookup, the classes come from the definition root without reference to
        /// this node.
        /// </summary>
        internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>()
                .RootElement;

            return layoutDefinitionNode.GetFreeStyleGridItemRootClasses();
        }

        /// <summary>
        /// Adds a DynamicLayoutActionNode for each action definition that no
        /// IDynamicLayoutActionNode child points to by Guid. It then removes each
        /// DynamicLayoutActionNode whose definition Guid no longer appears. Because matching is by
        /// Guid, renaming an action definition keeps its existing node.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionNode layoutActionDef in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                if (Children.All(child => !(child is IDynamicLayoutActionNode) || (child as IDynamicLayoutActionNode).LayoutDefinitionActionNode.Guid != layoutActionDef.Guid))
                {
                    DynamicLayoutActionNode layoutAction = new DynamicLayoutActionNode(this, FormDesignerPart);
                    layoutAction.InternalName = layoutActionDef.Name;
                    layoutAction.LayoutDefinitionActionNode = layoutActionDef;

                    Children.Add(layoutAction);
                }
            }

            // Removals are collected first and applied in one call, so Children is not changed
            // while it is being enumerated.
            List<BaseDesignerNode> actionsToRemove = new List<BaseDesignerNode>();

            IEnumerable<LayoutDefinitionActionNode> actionDefinitionNodes = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

            foreach (DynamicLayoutActionNode layoutActionNode in base.GetChildrenByType<DynamicLayoutActionNode>())
            {
                if (actionDefinitionNodes.Where(actionDef => actionDef.Guid == layoutActionNode.LayoutDefinitionActionNode.Guid).Count() == 0)
                {
                    actionsToRemove.Add(layoutActionNode);
                }
            }

            Children.RemoveAll(actionsToRemove);
        }

        /// <summary>
        /// Textblocks are matched by name rather than Guid. If the definition "Title" is renamed to
        /// "Header", the first loop adds a "Header" node and the second removes the "Title" node,
        /// so any state held by the old node is lost.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionTextblockNode layoutTextDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (Children.All(child => !(child is TextBlockNode) || child.InternalName != layoutTextDef.Name))
                {
                    TextBlockNode layoutTextblockNode = new TextBlockNode(this, this.FormDesignerPart);
                    layoutTextblockNode.InternalName = layoutTextDef.Name;
                    // The caption is set to the definition name only when the node is created;
                    // existing textblock nodes keep their captions.
                    layoutTextblockNode.Caption = layoutTextDef.Name;

                    Children.Add(layoutTextblockNode);
                }
            }

            List<BaseDesignerNode> textblockssToRemove = new List<BaseDesignerNode>();

            IEnumerable<LayoutDefinitionTextblockNode> textblockDefinitionNodes = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();

            foreach (TextBlockNode layoutTextBlockNode in base.GetChildrenByType<TextBlockNode>())
            {
                // A textblock node is kept while at least one textblock definition has the same
                // name as its internal name.
                if (textblockDefinitionNodes.Where(txtDef => txtDef.Name == layoutTextBlockNode.InternalName).Count() == 0)
                {
                    textblockssToRemove.Add(layoutTextBlockNode);
                }
            }

            Children.RemoveAll(textblockssToRemove);
        }
    }
}
