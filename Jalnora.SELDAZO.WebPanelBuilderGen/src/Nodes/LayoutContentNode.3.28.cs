/*
 * Keeps this layout content node's children in step with a layout definition's UI elements. It
 * adds and prunes textblock nodes, adds attributes and actions section nodes, and removes variable
 * nodes whose source key no longer matches a variable definition. Attribute sections draw their
 * candidate attributes from a KB object, which is found through the parent grid's references or
 * else through this node's own BaseTrn, DataProvider or BasedOnSDT, in that order.
 * ExtractAttributesToInclude filters those candidates by each section's inference mode.
 * GetSelectedSourceFromParent follows the same order to report which kind of data source applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.Group, ControlVisibilityType_Enum.RuntimeOnly, "{InternalName}_InvisibleControlsSection")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.RuntimeOnly, "{InternalName}_SDT")]

    partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator,
      IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, LayoutNodes.ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {

        #region Private Methods
        /// <summary>
        /// Works in two passes: first it adds a TextBlockNode for each textblock definition that no
        /// child textblock already uses as Source, then it removes child textblocks whose Source
        /// matches no definition. Removals are gathered in a list and applied after the loop, so
        /// the child collection is not changed while it is being enumerated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                // Children that are not TextBlockNodes satisfy the first test and are ignored.
                // With no textblock children, All is true, so every definition gets a new node.
                if (this.All(v => !(v is TextBlockNode) || ((TextBlockNode)v).Source != actionDefinition.Definition))
                {
                    TextBlockNode txtBlock = new TextBlockNode(this, YourDesignerPart);

                    txtBlock.Source = actionDefinition.Definition;
                    // The internal name is set to the definition too, so the node's name and its
                    // Source match.
                    txtBlock.InternalName = actionDefinition.Definition;
                    AddChild(txtBlock);
                }
            }

            // The query is deferred, so it is re-run for each textblock checked at the Count test
            // below.
            var toRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> attsNodes =
              from v in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>() select v;
            foreach (var txt in GetChildrenByType<TextBlockNode>())
            {
                // Count of zero means no definition matches this textblock. For example, a
                // textblock with Source "Title" is removed once the layout has no "Title"
                // textblock definition.
                if (attsNodes.Where(a => a.Definition == txt.Source).Count() == 0)
                {
                    toRemove.Add(txt);
                }
            }
            RemoveAll(toRemove);
        }
        /// <summary>
        /// Does nothing when no base object can be resolved. Otherwise it creates one
        /// AttributesNode per attributes section definition and fills it with one child per
        /// included attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject baseObject = GetBaseKBObjectFromParent();
            if (baseObject != null)
            {
                // The base object must implement IStructureInference, because the explicit cast
                // throws otherwise.
                List<AbstractAttribute> candidateAtts = ((IStructureInference)baseObject).GetCandidateAttributes();

                foreach (var attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
                {

                    AttributesNode attributesNode = new AttributesNode(this, YourDesignerPart);
                    attributesNode.Source = attsNodes.Source;
                    this.AddChild(attributesNode);

                    IEnumerable<AbstractAttribute> attsToInclude = ExtractAttributesToInclude(candidateAtts, attsNodes);
                    // The variable source is read once per section, so every attribute in a
                    // section becomes the same kind of node. Any value not handled below adds no
                    // children, which leaves the section node empty.
                    DynamicLayoutVariableSourceEnum source = GetLayoutVariableSourceFromDataSource();
                    foreach (AbstractAttribute att in attsToInclude)
                    {
                        switch (source)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                AttributeNode attribute = new AttributeNode(attributesNode, YourDesignerPart);
                                // The new node refers to the attribute by its entity key and takes
                                // the attribute's name.
                                attribute.Attribute = new KBObjectReference(att.EntityKey);
                                attribute.Name = att.Name;
                                attributesNode.AddChild(attribute);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                VariableNode var = new VariableNode(attributesNode, YourDesignerPart);
                                // The variable is based on the attribute's entity key and named
                                // after the attribute.
                                var.BasedOn = new Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference(att.EntityKey);
                                var.Name = att.Name;
                                attributesNode.AddChild(var);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode sdt = new SDTVariableNode(attributesNode, YourDesignerPart);
                                // The SDT variable's SourceSDT is a reference built from the same
                                // attribute entity key.
                                sdt.SourceSDT = new KBObjectReference(att.EntityKey);
                                sdt.Name = att.Name;
                                attributesNode.AddChild(sdt);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode actionsNode = new ActionsNode(this, YourDesignerPart);
                actionsNode.InternalName = actionDefinition.Source;
                actionsNode.Source = actionDefinition.Source;
                this.AddChild(actionsNode);
            }
        }
        /// <summary>
        /// All returns the candidate list as it is. Unused drops candidates already bound by a
        /// layout variable node of this node. None, and any other value, yield an empty sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> attsToInclude;

            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    attsToInclude = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    // Keys come from two places: a node's direct Attribute reference, and a
                    // BasedOn reference whose type is Attribute.
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode node in GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Attribute != null)
                        {
                            usedAttsKeys.Add(node.Attribute.EntityKey);
                        }
                        if (node.BasedOn != null && node.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                        {
                            usedAttsKeys.Add(node.BasedOn.ObjKey);
                        }
                    }
                    // The query is deferred and evaluated when the caller iterates it. For
                    // example, with candidates A, B and C, where B is used, the result is A and C.
                    attsToInclude = from attNode in candidateAtts
                                    where !usedAttsKeys.Contains(attNode.EntityKey)
                                    select attNode;
                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    attsToInclude = Enumerable.Empty<AbstractAttribute>();
                    break;
            }

            return attsToInclude;
        }

        /// <summary>
        /// When the parent is a BaseGridNode, only the grid's transaction, data provider and SDT
        /// references are tried, in that order. A grid with none of them yields null, and this
        /// node's own properties are not consulted. Otherwise the node's own BaseTrn, DataProvider
        /// and BasedOnSDT are tried in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private KBObject GetBaseKBObjectFromParent()
        {
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode baseGrid = this.Parent as BaseGridNode;
                if (baseGrid.TrnReference != null)
                {
                    // The object is looked up in this node's Model by entity key and cast to
                    // KBObject.
                    return (KBObject)Jalnora.Architecture.Common.Services.Services.KBObject.Get(Model, baseGrid.TrnReference.EntityKey);
                }
                else if (baseGrid.DataProviderReference != null)
                {
                    return (KBObject)Jalnora.Architecture.Common.Services.Services.KBObject.Get(Model, baseGrid.DataProviderReference.EntityKey);
                }
                else if (baseGrid.BasedOnSDTReference != null)
                {
                    return (KBObject)Jalnora.Architecture.Common.Services.Services.KBObject.Get(Model, baseGrid.BasedOnSDTReference.EntityKey);
                }
            }
            else if (BaseTrn != null)
            {
                return (KBObject)Jalnora.Architecture.Common.Services.Services.KBObject.Get(Model, BaseTrn.EntityKey);
            }
            else if (DataProvider != null)
            {
                return (KBObject)Jalnora.Architecture.Common.Services.Services.KBObject.Get(Model, DataProvider.EntityKey);
            }
            else if (BasedOnSDT != null)
            {
                return (KBObject)Jalnora.Architecture.Common.Services.Services.KBObject.Get(Model, BasedOnSDT.EntityKey);
            }
            return null;
        }
        /// <summary>
        /// Follows the same order as GetBaseKBObjectFromParent: a transaction reference maps to
        /// Transaction, a data provider to Procedure and an SDT to SDT. When nothing is set, it
        /// returns Transaction rather than signalling that no source was found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Datasource_Enum GetSelectedSourceFromParent()
        {
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode baseGrid = this.Parent as BaseGridNode;
                if (baseGrid.TrnReference != null)
                {
                    return Datasource_Enum.Transaction;
                }
                else if (baseGrid.DataProviderReference != null)
                {
                    return Datasource_Enum.Procedure;
                }
                else if (baseGrid.BasedOnSDTReference != null)
                {
                    return Datasource_Enum.SDT;
                }
            }
            else if (BaseTrn != null)
            {
                return Datasource_Enum.Transaction;
            }
            else if (DataProvider != null)
            {
                return Datasource_Enum.Procedure;
            }
            else if (BasedOnSDT != null)
            {
                return Datasource_Enum.SDT;
            }
            return Datasource_Enum.Transaction;
        }
        /// <summary>
        /// Removes layout variable nodes whose SourceKey matches no variable definition's
        /// Definition in the layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionVariableNode> attsNodes =
              from v in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>() select v;
            foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
            {
                // Nodes with a null or empty SourceKey are not tied to a layout definition, so
                // they are always kept.
                if (string.IsNullOrEmpty(var.SourceKey))
                {
                    continue;
                }
                if (attsNodes.Where(a => a.Definition == var.SourceKey).Count() == 0)
                {
                    toRemove.Add(var);
                }
            }
            // As with textblocks, removal waits until enumeration of the children has finished.
            RemoveAll(toRemove);
        }
        #endregion

    }
}
