/*
 * Keeps this designer node's children in step with the UI elements declared by the web panel
 * chosen as its dynamic layout. When the layout changes and its structure version number differs
 * from the one last recorded, variable, action, textblock and section slots are created or
 * removed, the content nodes are reordered to follow the layout, and the new version number is
 * stored. Validation checks that the form's root definition matches the layout's root definition.
 * Two helpers pass free-style grid item root names and classes through to the layout root node.
 */
#region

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
using LanviRa.Resources;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_InvisibleControlsSection", true)]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), ManagesChildrenSet = true,
        InternalNameVisible = false, CaptionProperties = "DynamicLayout")]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator,
        IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue,
        IContentPageProperties
    {
        #region Event Handlers

        /// <summary>
        /// Resyncs the children with the chosen layout. It does nothing when no layout is chosen,
        /// when the layout has no UI elements node, or when the layout's structure version equals
        /// the last one recorded.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            if (DynamicLayout == null)
                return;

            // Reaches the layout's root node by resolving DynamicLayout to a KB object in this
            // model, casting that object to WebPanel and taking the root element of its
            // FormDesignerPart. The getters at the end of the file use the same path.
            var layoutDefinitionNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts
                .Get<FormDesignerPart>().RootElement;

            // The early return keeps repeated change notifications from rebuilding children when
            // the layout's structure is unchanged.
            if (layoutDefinitionNode == null || !(LastDynamicLayoutStructureVersionNumber != layoutDefinitionNode.StructureVersionNumber))
                return;

            var layoutElements = layoutDefinitionNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            if ((layoutElements == null))
                return;

            // Slots are created and removed before ReorderContentNodes runs, so new nodes are
            // placed in order too. The version number is stored only after every step has
            // finished.
            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);
            ReorderContentNodes(layoutElements);
            LastDynamicLayoutStructureVersionNumber = layoutDefinitionNode.StructureVersionNumber;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Fails validation, adding a master-page message with both definition ids, when the form
        /// root is not a WebFormNode or its DefinitionId differs from the dynamic layout root's
        /// DefinitionId.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            var dynamicLayoutNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts
                .Get<FormDesignerPart>().RootElement;
            var wfNode = FormDesignerPart.RootElement as WebFormNode;
            if ((wfNode == null) || (wfNode.DefinitionId != dynamicLayoutNode.DefinitionId))
            {
                AddInvalidMasterPageRelatedMessage(output, dynamicLayoutNode.DefinitionId, wfNode?.DefinitionId);

                return false;
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Takes every IDynamicLayoutContentNode child out of Children. It then re-adds, for each
        /// layout element in order, the first collected node equal to that element. Last, it
        /// appends the collected nodes whose IsDynamic is false or unavailable.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            var layoutElementsNodes = new List<BaseDesignerNode>();

            foreach (var contentNode in Children.Where(n => n is IDynamicLayoutContentNode))
                layoutElementsNodes.Add(contentNode);

            Children.RemoveAll(layoutElementsNodes);

            foreach (var layoutDefinitionNode in layoutElements.Children)
                Children.Add(layoutElementsNodes.FirstOrDefault(n => n == layoutDefinitionNode));

            Children.AddRange(layoutElementsNodes.Where(n => !(((n as IDynamicLayoutContentNode)?.IsDynamic) ?? false)));
        }

        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            var layoutsActions = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>();

            foreach (var actionDefinition in layoutsActions)
            {
                // Skips this action when any child DynamicLayoutActionNode already has the same
                // ActionId, so each layout action gets at most one node.
                if (!Children.All(n => (n as DynamicLayoutActionNode)?.ActionId != actionDefinition.ActionId))
                    continue;

                var dynamicContentActionNode = new DynamicLayoutActionNode(this, FormDesignerPart);

                dynamicContentActionNode.ActionId = actionDefinition.ActionId;

                dynamicContentActionNode.LayoutDefinitionNode = actionDefinition;

                // The new node is linked to its layout definition before HandleCreateNewChildNode
                // adds it under this node.
                HandleCreateNewChildNode(this, dynamicContentActionNode);
            }

            var dynamicCollectionToRemove = new List<BaseDesignerNode>();

            // Marks for removal every action node whose ActionId matches no action in the layout.
            // Removal happens after the loop so the child collection is not changed while it is
            // enumerated.
            foreach (var dynAction in GetChildrenByType<DynamicLayoutActionNode>())
                if (layoutsActions.Count(layoutAction => layoutAction.ActionId == dynAction.ActionId) == 0)
                    dynamicCollectionToRemove.Add(dynAction);

            Children.RemoveAll(dynamicCollectionToRemove);
        }

        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            var layoutTextblocks = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>();

            foreach (var textblockDefinitionNode in layoutTextblocks)
            {
                // New textblock nodes are matched by ActionId.
                if (!Children.All(n => (n as TextBlockNode)?.ActionId != textblockDefinitionNode.ActionId))
                    continue;

                var dynamicTextblockNode = new TextBlockNode(this, FormDesignerPart);

                dynamicTextblockNode.ActionId = textblockDefinitionNode.ActionId;

                dynamicTextblockNode.ActionId = textblockDefinitionNode.ActionId;

                HandleCreateNewChildNode(this, dynamicTextblockNode);
            }

            var dynamicCollectionToRemove = new List<BaseDesignerNode>();

            // A textblock node is kept only while some layout textblock has a DefinitionId equal
            // to that node's DesignerLinkNode.LinkId.
            foreach (var dynTextblock in GetChildrenByType<TextBlockNode>())
                if (layoutTextblocks.Count(layoutTextblock => layoutTextblock.DefinitionId == dynTextblock.DesignerLinkNode.LinkId) == 0)
                    dynamicCollectionToRemove.Add(dynTextblock);

            Children.RemoveAll(dynamicCollectionToRemove);
        }

        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Candidate attributes come from the structure inference of the base KB object found
            // through the parent.
            var kbObject = (KBObject)GetBaseKBObjectFromParent();
            IStructureInference structureInference = kbObject?.StructureInference();
            List<AbstractAttribute> attributes;

            // Leaves variable slots untouched when there is no inference, no candidate list, or an
            // empty one.
            if (structureInference == null || (attributes = structureInference.GetCandidateAttributes()) == null || attributes.Count <= 0)
                return;

            // Splits the significant attributes into those for input controls, output controls and
            // the grid. UpdateVariableContents uses all three sets. RemoveInvalidVariableNodes
            // then drops nodes the layout no longer backs.
            structureInference.GetSignificantAttributes(out var attributesInInputControls, out var attributesInOutputControls, out var attributesInGrid);

            UpdateVariableContents(attributes, layoutElements, attributesInInputControls, attributesInOutputControls, attributesInGrid);
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Returns the layout root's free-style grid item root control name for this node.
        /// </summary>
        internal object GetFreeStyleGridItemRootControlName()
        {
            return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts
                .Get<FormDesignerPart>().RootElement)
                .GetFreeStyleGridItemRootControlName(this);
        }

        /// <summary>
        /// Returns the layout root's free-style grid item root classes.
        /// </summary>
        internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts
                .Get<FormDesignerPart>().RootElement)
                .GetFreeStyleGridItemRootClasses();
        }
        #endregion
    }
}
