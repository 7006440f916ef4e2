/*
 * Keeps a layout content node's children in step with the layout definition that its DynamicLayout
 * property points to. Each entry point resolves that definition the same way: it loads the
 * referenced object from the model of the form designer part, casts it to a web panel and takes
 * the root element of that panel's form designer part. OnDynamicLayoutChanged runs the updates
 * only when the definition's last validation version differs from the stored one. It updates
 * variable, action and text block slots and the attribute and action sections, then reorders the
 * content children and stores the new version. Validation separately rejects a definition whose
 * page type differs from the page's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.ExtensionMethods;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("InvisibleControlsSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SDTControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Undefined_To_Visible, "{InternalName}_InvisibleControlsSection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "{InternalName}_SDT", true)]
    internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator,
                                              IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        //Checks that the dynamic layout is intended for the type of the page it is applied to
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The root of the designer part is expected to be the web form whose page type is
            // compared below.
            WebFormNode thePage = this.FormDesignerPart.RootElement as WebFormNode;
            // Both direct casts throw InvalidCastException if the referenced object is not a web
            // panel or its root is not a layout definition root.
            Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode layout = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)((Jalnora.Genexus.Common.Objects.WebPanel)this.DynamicLayout.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;

            // A match returns true without adding any message.
            if (thePage.PageType == layout.PageTypeEnum)
                return true;

            // The message names the definition's page type first and the page's type second.
            output.Add(new OutputError(string.Format("The layout definition is intended for a page of the {0} type and it is being applied to the {1} page",
                                                     layout.PageTypeEnum, thePage.PageType)));
            return false;
        }

        #region OnDynamicLayoutChanged 

        /// <summary>
        /// Does nothing while the stored version equals the definition's current validation
        /// version, so repeated calls after one sync are cheap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDynamicLayoutChanged()
        {
            Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode layout = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)((Jalnora.Genexus.Common.Objects.WebPanel)this.DynamicLayout.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;

            if (layout.GetLastValidationVersionNumber() != this.LastDynamicLayoutStructureVersionNumber)
            {
                //It is necessary to find the reference to this layout definition (layout)
                //inside of the layout definition pointed by this Content Node 
                //in order to update the variables
                LayoutDefinitionUIElementsNode layoutElements = layout.GetChildByType<LayoutDefinitionUIElementsNode>();
                // The slot updates run before ReorderContentNodes so that nodes they add are
                // included in the reordering.
                UpdateVariableSlotsInLayout(layoutElements);
                UpdateActionSlotsInLayout(layoutElements);
                UpdateTextblockSlotsInLayout(layoutElements);
                UpdateAttributesSectionsInLayout(layoutElements);
                UpdateActionsSectionsInLayout(layoutElements);
                ReorderContentNodes(layoutElements);
                // The version is stored only after every step finishes, so if a step throws, the
                // next call runs the sync again.
                this.LastDynamicLayoutStructureVersionNumber = layout.GetLastValidationVersionNumber();
            }
        }

        //Delete all DynamicLayoutActionNodes (will be included again from the layout definition) because they can be sorted incorrectly
        //and we want to display them in the same order in the web panel as in the layout definition.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> LayoutNodes = new List<BaseDesignerNode>();
            // Only children implementing IDynamicLayoutContentNode are moved; other children keep
            // their places, and the moved ones end up after them.
            foreach (BaseDesignerNode n in this.Where(n => n is IDynamicLayoutContentNode))
            {
                LayoutNodes.Add(n);
            }

            // The matching children are collected first and removed afterwards, so the children
            // are not changed while being enumerated.
            this.RemoveAll(LayoutNodes);
            
            List<BaseDesignerNode> placedNodes = new List<BaseDesignerNode>();
            // Example: the template holds action A then action B, and the children are N (not a
            // content node), then child a (linked to A), then child b (linked to B), then child x
            // (unlinked). The result is N, a, b, x.
            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements)
            {
                // Each slot of the template is placed in template order by the first removed child
                // that points at it through its action or text block link. Template elements with
                // no matching child are skipped.
                BaseDesignerNode matchingNode = LayoutNodes.FirstOrDefault(v => v is IDynamicLayoutContentNode dynamicLayoutNode && (dynamicLayoutNode.LayoutDefinitionActionNode == layoutDefinitionNode || dynamicLayoutNode.LayoutDefinitionTextblockNode == layoutDefinitionNode));
                // FirstOrDefault places only one child per template element; a second child linked
                // to the same element is left for the append step below.
                if (matchingNode != null)
                {
                    this.Add(matchingNode);
                    placedNodes.Add(matchingNode);
                }
            }

            // Children not placed in template order are appended after the template-ordered ones.
            this.AddRange(LayoutNodes.Where(v => !placedNodes.Contains(v)));

        }

        /// <summary>
        /// Variable slots are updated only when a base object is found and it has at least one
        /// candidate attribute; otherwise the existing variable references are left untouched,
        /// including invalid ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject baseObj = GetBaseKBObjectFromParent();

            if (baseObj != null)
            {
                // A direct cast, so it throws if the base object does not implement
                // IStructureInference.
                IStructureInference structInference = (IStructureInference)baseObj;
                List<AbstractAttribute> candidateAttributes = structInference.GetCandidateAttributes();
                if (candidateAttributes != null && candidateAttributes.Count > 0)
                {
                    // The marking attributes, the count attribute and the image path attribute are
                    // inferred here and handed to UpdateVariableContents.
                    structInference.GetSignificantAttributes(out List<AbstractAttribute> markAttrs, out AbstractAttribute countAttr, out AbstractAttribute imagePathAttr);
                    //Update variable slots
                    UpdateVariableContents(candidateAttributes, layoutElements, markAttrs, countAttr, imagePathAttr);
                    //Delete variable references from the layout definition nodes in this dynamic layout node that are no longer valid
                    RemoveInvalidVariableNodes(layoutElements);
                }


            }
        }


        /// <summary>
        /// Resolves the referenced layout definition and passes it, together with this node, to
        /// GetProjectedFreeStyleGridItemRootControlName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal object GetFreeStyleGridItemRootControlName()
        {
            Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode layout = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)((Jalnora.Genexus.Common.Objects.WebPanel)this.DynamicLayout.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
            return GetProjectedFreeStyleGridItemRootControlName(layout, this);
        }

        /// <summary>
        /// Returns the free style grid item root classes that the referenced layout definition
        /// reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode layout = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)((Jalnora.Genexus.Common.Objects.WebPanel)this.DynamicLayout.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
            return (layout).GetFreeStyleGridItemRootClasses();
        }


        /// <summary>
        /// Adds an action child for each template action that no child links to yet. It then
        /// removes action children whose design-time id matches no action element directly under
        /// the template.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            var LayoutDefinitionActionNodesFromLayoutDefinition = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>();

            // This query is lazy, so each Count call below enumerates the template's children
            // again.
            var LayoutNodes = from v in layoutElements
                              where v is LayoutDefinitionActionNode
                              select v as LayoutDefinitionActionNode;

            List<BaseDesignerNode> LayoutNodesToBeRemoved = new List<BaseDesignerNode>();
            foreach (var actionDefinition in LayoutDefinitionActionNodesFromLayoutDefinition)
            {
                // The test is true when some action child already links to this definition, and
                // that definition is then skipped. Children that are not action nodes yield null
                // and never count as a link.
                if (!this.All(n => ((n as DynamicLayoutActionNode)?.LayoutDefinitionActionNode != actionDefinition)))
                {
                    continue;
                }
                DynamicLayoutActionNode node = new DynamicLayoutActionNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart);
                node.LayoutElementByGuid = actionDefinition;
                // The design-time id is copied from the definition because the removal pass below
                // keeps only children whose id matches an action element of the template.
                node.DesignTimeId = actionDefinition.DesignTimeId;
                this.Add(node);
            }


            foreach (var layoutContentNode in GetChildrenByType<DynamicLayoutActionNode>())
            {
                // Example: template actions have ids A and B, and the action children carry A, B
                // and C. Only the child with C has a count of zero, so only that child is removed.
                if (LayoutNodes.Count(n => n.GetGuid(DocumentUDM.Element.DESIGN_TIME_ID) == layoutContentNode.DesignTimeId) == 0)
                {
                    LayoutNodesToBeRemoved.Add(layoutContentNode);
                }
            }
            // Removal is deferred to this point so the children are not changed while being
            // enumerated.
            this.RemoveAll(LayoutNodesToBeRemoved);
        }




        /// <summary>
        /// Mirrors UpdateActionSlotsInLayout for text blocks: missing text block children are
        /// created with the definition's link and design-time id, and those whose id matches no
        /// text block element are removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            var layoutDefinitionTextblocks = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>();

            var layoutDefinitionTextblocksFromLayout = from v in layoutElements
                                                       where v is LayoutDefinitionTextblockNode
                                                       select v as LayoutDefinitionTextblockNode;

            List<BaseDesignerNode> NodesToBeRemoved = new List<BaseDesignerNode>();

            // Despite its name, actionDefinition holds a text block definition here.
            foreach (var actionDefinition in layoutDefinitionTextblocks)
            {
                // A definition is skipped when any TextBlockNode child already links to it;
                // children that are not text blocks never count as a link.
                if (!this.All(n => ((n as TextBlockNode)?.LayoutDefinitionTextblockNode != actionDefinition)))
                {
                    continue;
                }
                TextBlockNode node = new TextBlockNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart);
                node.LayoutElementByGuid = actionDefinition;
                // Copying the design-time id lets the removal pass below find this new child's
                // definition by id.
                node.DesignTimeId = actionDefinition.DesignTimeId;
                this.Add(node);
            }


            foreach (var layoutContentNode in GetChildrenByType<TextBlockNode>())
            {
                // Each child is compared against a fresh enumeration of the template's direct text
                // block elements, and a child whose id has no match is queued for removal.
                if (layoutDefinitionTextblocksFromLayout.Count(n => n.GetGuid(DocumentUDM.Element.DESIGN_TIME_ID) == layoutContentNode.DesignTimeId) == 0)
                {
                    NodesToBeRemoved.Add(layoutContentNode);
                }
            }

            // Queued children are removed only after the loop, so the children are not changed
            // while being enumerated.
            this.RemoveAll(NodesToBeRemoved);
        }
        
        #endregion
    }
}
