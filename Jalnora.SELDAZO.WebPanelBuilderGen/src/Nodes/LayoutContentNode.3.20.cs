/*
 * Rebuilds the children of a layout content node so they match a layout definition's UI elements:
 * textblocks, actions sections and attribute sections. Textblock and variable children are matched
 * against definitions by IdName: a missing textblock is added, and a textblock or variable with no
 * matching definition is removed. Attribute sections are filled with one variable node per
 * candidate attribute of the source object. That object and the data source kind are resolved the
 * same way, from a grid parent's settings when there is one, otherwise from this node's own
 * BaseTrn, DataProvider and BasedOnSDT in that order.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.UpdtLayoutUtils;
    using Artech.Udm.Framework;
    using LanviRa.Resources;

    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Container, ControlVisibilityType_Enum.DesignTime, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.DesignTime, "{InternalName}_SDT", true)]
    partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator,
        IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        /// <summary>
        /// Adds a TextBlockNode for each textblock definition that has no child with its IdName,
        /// then deletes every TextBlockNode child whose IdName matches no textblock definition
        /// among the layout elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> textBlocksToBeDeleted;
            foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                // True when some child already has this IdName, so that definition is skipped;
                // e.g. with children "Title" and "Grid", a definition "Title" is skipped and
                // "Footer" gets a new node.
                if (!Children.All(v => v.IdName != actionDefinition.IdName))
                    continue;

                var actionNode = new TextBlockNode(this, this.GetFormDesigner());
                actionNode.IdName = actionDefinition.IdName;
                actionNode.Caption = actionDefinition.Caption;

                this.InsertNodeWithButtons(actionNode);
            }

            // Deletions are collected first and removed in one call after the loop, so Children is
            // not changed while its textblocks are being enumerated.
            textBlocksToBeDeleted = new List<BaseDesignerNode>();
            // This query is lazy, so it is evaluated again for each textblock child in the loop
            // below.
            var textblockDefinitions = layoutElements.Elements.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
            foreach (var txt in GetChildrenByType<TextBlockNode>())
            {
                if (!textblockDefinitions.Where(v => v.IdName == txt.IdName).Any())
                    textBlocksToBeDeleted.Add(txt);
            }
            Children.RemoveAll(textBlocksToBeDeleted);
        }

        /// <summary>
        /// Creates one AttributesNode per attributes definition and fills it with variable nodes
        /// built from the attributes that the definition's import setting selects; nothing is
        /// created when no source object can be resolved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject sourceSDT = GetBaseKBObjectFromParent();
            if (sourceSDT == null)
                return;

            // Empty when the source object offers no structure inference.
            var candidateAtts = (sourceSDT as IStructureInference)?.GetCandidateAttributes() ?? new List<AbstractAttribute>();
            foreach (LayoutDefinitionAttributesNode attsNode in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode newSection = new AttributesNode(this, this.GetFormDesigner());
                newSection.IdName = attsNode.IdName;
                this.InsertNodeWithButtons(newSection);

                var atts = ExtractAttributesToInclude(candidateAtts, attsNode);

                // Read once per attributes definition; it decides which kind of variable node each
                // attribute becomes.
                DynamicLayoutVariableSourceEnum varSource = GetLayoutVariableSourceFromDataSource();

                foreach (var att in atts)
                {
                    LayoutVariableNode var = null;
                    switch (varSource)
                    {
                        case DynamicLayoutVariableSourceEnum.Variable:
                            var = new VariableNode(newSection, this.GetFormDesigner());
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            var = new SDTVariableNode(newSection, this.GetFormDesigner());
                            break;
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            var = new AttributeNode(newSection, this.GetFormDesigner());
                            break;
                        // For any other source value the attribute is skipped, so the section is
                        // still inserted but may stay empty.
                        default:
                            continue;
                    }

                    // Attribute nodes point straight at the attribute, while Variable and SDT
                    // nodes take it as their BasedOn reference.
                    if (varSource == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        (var as AttributeNode).Attribute = new KBObjectReference(att.EntityKey);
                    }
                    else
                    {
                        var.BasedOn = new BasedOnReference(att.EntityKey);
                    }

                    // The node is named after the attribute, which is also the name that
                    // RemoveInvalidVariableNodes matches against the variable definitions.
                    var.IdName = att.Name;

                    newSection.InsertNodeWithButtons(var);
                }
            }
        }

        /// <summary>
        /// Each call adds one new ActionsNode per actions definition; unlike the textblock pass, it
        /// does not look for an existing child with the same IdName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode actionsNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode actions = new ActionsNode(this, this.GetFormDesigner());
                actions.IdName = actionsNode.IdName;
                actions.Caption = actionsNode.Caption;

                this.InsertNodeWithButtons(actions);
            }
        }

        /// <summary>
        /// Chooses the attributes for one attributes definition: All returns the candidate list as
        /// is, Unused drops those already referenced by variable children, and None or any other
        /// value returns an empty sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> atts;
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    atts = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    // A key counts as used if a variable child references the attribute directly
                    // or is based on it.
                    var usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode varNode in GetChildrenByType<LayoutVariableNode>())
                    {
                        if(varNode.Attribute != null)
                            usedAttsKeys.Add(varNode.Attribute.EntityKey);

                        // Add attributes included in based on SDT.Att
                        if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                            usedAttsKeys.Add(varNode.BasedOn.ObjKey);
                    }
                    // Lazy filter that runs when the caller enumerates it; e.g. with candidates A,
                    // B and C and a child referencing B, it yields A and C.
                    atts = candidateAtts.Where(v => !usedAttsKeys.Any(k => k == v.EntityKey));
                    break;
                case AttributeImportInferenceEnum.None:
                default: 
                    // Nothing
                    atts = Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return atts;
        }

        /// <summary>
        /// With a grid parent, only the parent's settings are read and null is returned if none is
        /// set, with no fallback to this node's own properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private KBObject GetBaseKBObjectFromParent()
        {
            // Priority is transaction, then data provider, then SDT; e.g. if both BaseTrn and
            // DataProvider are set, the transaction is used.
            if (Parent is BaseGridNode)
            {
                var baseGridParent = Parent as BaseGridNode;
                if (!string.IsNullOrEmpty(baseGridParent.BaseTrn))
                    return KBObject.Get(this.KBModel, baseGridParent.BaseTrn.GetReferenceToKBObjectBeingNavigated(this.KBModel));
                else if (!string.IsNullOrEmpty(baseGridParent.DataProvider))
                    return KBObject.Get(this.KBModel, baseGridParent.DataProvider.GetReferenceToKBObjectBeingNavigated(this.KBModel));
                else if (baseGridParent.BasedOnSDT != null)
                    return KBObject.Get(this.KBModel, baseGridParent.BasedOnSDT.GetReference(this.KBModel));
                return null;
            }

            if (!string.IsNullOrEmpty(BaseTrn))
                return KBObject.Get(this.KBModel, BaseTrn.GetReferenceToKBObjectBeingNavigated(this.KBModel));
            if (!string.IsNullOrEmpty(DataProvider))
                return KBObject.Get(this.KBModel, DataProvider.GetReferenceToKBObjectBeingNavigated(this.KBModel));
            if (!string.IsNullOrEmpty(BasedOnSDT))
                return KBObject.Get(this.KBModel, BasedOnSDT.GetReferenceToKBObjectBeingNavigated(this.KBModel));
            return null;
        }

        /// <summary>
        /// Uses the same sources and priority as GetBaseKBObjectFromParent, but returns which kind
        /// of source was chosen instead of the object, and None when nothing is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Datasource_Enum GetSelectedSourceFromParent()
        {
            if (Parent is BaseGridNode)
            {
                var baseGridParent = Parent as BaseGridNode;
                if (!string.IsNullOrEmpty(baseGridParent.BaseTrn))
                    return Datasource_Enum.Transaction;
                else if (!string.IsNullOrEmpty(baseGridParent.DataProvider))
                    return Datasource_Enum.Procedure;
                else if (baseGridParent.BasedOnSDT != null)
                    return Datasource_Enum.SDT;
                // A grid parent with none of the three set gives None even if this node has its
                // own source.
                return Datasource_Enum.None;
            }
            if (!string.IsNullOrEmpty(BaseTrn))
                return Datasource_Enum.Transaction;
            if (!string.IsNullOrEmpty(DataProvider))
                return Datasource_Enum.Procedure;
            if (!string.IsNullOrEmpty(BasedOnSDT))
                return Datasource_Enum.SDT;
            return Datasource_Enum.None;
        }

        // This method is needed to delete nodes added because there is no a DynamicLayout element in the template
        // The designer adds the element at the end of the layout if it doesn't contain the element name suggested by the pattern.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Every LayoutVariableNode child is checked, whatever section it was created for, and
            // is kept only if some variable definition has the same IdName.
            var variablesToBeDeleted = new List<BaseDesignerNode>();
            var varDefinitions = layoutElements.Elements.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
            foreach (var var in GetChildrenByType<LayoutVariableNode>())
            {
                if (!varDefinitions.Where(v => v.IdName == var.IdName).Any())
                    variablesToBeDeleted.Add(var);
            }
            Children.RemoveAll(variablesToBeDeleted);
        }
    }
}
