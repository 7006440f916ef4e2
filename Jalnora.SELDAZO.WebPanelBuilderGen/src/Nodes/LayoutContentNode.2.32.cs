/*
 * Builds the child nodes of a layout content node from a layout definition and the data source
 * behind it. The source object is taken from the parent grid when there is one, and from this
 * node's own properties otherwise. The lookup order is transaction, then data provider, then SDT.
 * That choice sets what kind of node each attribute becomes (attribute, variable or SDT variable).
 * Attribute sections, action sections and slot variables are created to match the definition's
 * children, and variable children whose slot no longer exists in the definition can be pruned.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [ControlDef("InvisibleControlsSection", ControlType_Enum.GroupBox, ControlVisibilityType_Enum.GenerationSettings, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.PropertyEnabled, "{InternalName}_SDT", true)]
    partial class LayoutContentNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
    {
        /// <summary>
        /// For each attributes definition, appends a new AttributesNode whose slot name is the
        /// definition's internal name. It then fills that node with one child per attribute chosen
        /// by ExtractAttributesToInclude. Nothing is added at all when no base object can be
        /// resolved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();
            if (baseKBObjectFromParent == null)
                return;
            // The resolved object must implement IStructureInference; otherwise this direct cast
            // throws an InvalidCastException.
            List<AbstractAttribute> candidateAtts = ((IStructureInference)baseKBObjectFromParent).GetCandidateAttributes();
            foreach (LayoutDefinitionAttributesNode current in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode attributesNode = new AttributesNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart);
                attributesNode.LayoutSlotName = current.InternalName;
                AddNewChild(attributesNode);
                // For the Unused mode this sequence is lazy, so the filter runs while the inner
                // loop enumerates it.
                IEnumerable<AbstractAttribute> enumerable = ExtractAttributesToInclude(candidateAtts, current);
                // Every attribute in the section gets the same kind of child, derived from the
                // data source of the parent or of this node.
                DynamicLayoutVariableSourceEnum layoutVariableSourceFromDataSource = GetLayoutVariableSourceFromDataSource();
                foreach (AbstractAttribute current2 in enumerable)
                {
                    // There is no default branch, so a source value other than these three adds
                    // nothing to the section.
                    switch (layoutVariableSourceFromDataSource)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            {
                                AttributeNode attributeNode = new AttributeNode(attributesNode, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart);
                                attributeNode.Attribute = new KBObjectReference(current2.BasedOn.ObjKey);
                                // The slot name is the attribute's name, so each child can be
                                // matched to its attribute by name in the layout.
                                attributeNode.LayoutSlotName = current2.BasedOn.Name;
                                attributesNode.AddNewChild(attributeNode);
                                break;
                            }
                        case DynamicLayoutVariableSourceEnum.Variable:
                            {
                                VariableNode variableNode = new VariableNode(attributesNode, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart);
                                variableNode.BasedOn = new BasedOnReference(current2.BasedOn.ObjKey);
                                variableNode.LayoutSlotName = current2.BasedOn.Name;
                                attributesNode.AddNewChild(variableNode);
                                break;
                            }
                        case DynamicLayoutVariableSourceEnum.SDT:
                            {
                                SDTVariableNode sDTVariableNode = new SDTVariableNode(attributesNode, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart);
                                sDTVariableNode.BasedAttributeOrSDT = current2.BasedOn;
                                sDTVariableNode.LayoutSlotName = current2.BasedOn.Name;
                                attributesNode.AddNewChild(sDTVariableNode);
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one empty ActionsNode per actions definition. Both its slot name and its internal
        /// name are copied from the definition.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode current in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode actionsNode = new ActionsNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)FormDesignerPart);
                actionsNode.LayoutSlotName = current.InternalName;
                actionsNode.InternalName = current.InternalName;
                AddNewChild(actionsNode);
            }
        }

        /// <summary>
        /// Chooses which candidate attributes go into an attributes section, based on the
        /// definition's import mode. All returns the candidate list itself. Unused drops attributes
        /// already referenced by this node's LayoutVariableNode children. None and any unknown
        /// value yield an empty sequence. For example, with candidates A, B and C, where a variable
        /// child references B, Unused yields A and C.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> ExtractAttributesToInclude(System.Collections.Generic.List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAtts, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode attsNodes)
        {
            System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> result = default;
            switch (attsNodes.AttributeImportInference)
            {
                case Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.AttributeImportInferenceEnum.All:
                    result = candidateAtts;
                    break;
                case Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.AttributeImportInferenceEnum.Unused:
                    {
                        // The used keys are gathered now, when the method is called. The Where
                        // below only captures this list, so it reflects the children present at
                        // this call.
                        System.Collections.Generic.List<Jalnora.Udm.Framework.EntityKey> usedAttsKeys = new Jalnora.Common.Collections.BaseCollection<Jalnora.Udm.Framework.EntityKey>();
                        foreach (LayoutVariableNode item in base.GetChildrenByType<LayoutVariableNode>())
                        {
                            // A child can reference an attribute directly through Attribute, or
                            // indirectly through a BasedOn of attribute type. Both count as used.
                            if (item.Attribute != null)
                            {
                                usedAttsKeys.Add(item.Attribute.EntityKey);
                            }
                            // The object cast makes this a plain reference null test, bypassing
                            // any == operator overload on the BasedOn type.
                            if ((object)item.BasedOn != null && item.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                            {
                                usedAttsKeys.Add(item.BasedOn.ObjKey);
                            }
                        }
                        // Keys are compared with List.Contains, so matching depends on EntityKey
                        // equality.
                        result = System.Linq.Enumerable.Where(candidateAtts, (Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute attribute) => !usedAttsKeys.Contains(attribute.BasedOn.ObjKey));
                        break;
                    }
                case Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.AttributeImportInferenceEnum.None:
                default:
                    result = System.Linq.Enumerable.Empty<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute>();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Resolves the knowledge base object that supplies attributes. When the parent is a grid,
        /// only the grid's sources are consulted, and this node's own properties are ignored even
        /// if the grid has none. The priority is transaction, then data provider, then SDT. Returns
        /// null when no source is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private KBObject GetBaseKBObjectFromParent()
        {
            if (Parent is BaseGridNode)
            {
                BaseGridNode baseGridNode = Parent as BaseGridNode;
                if (baseGridNode.BaseTrn != null)
                    return baseGridNode.BaseTrn.GetKBObject(FormDesignerPart.Model);
                if (baseGridNode.DataProvider != null)
                    return baseGridNode.DataProvider.GetKBObject(FormDesignerPart.Model);
                if (baseGridNode.BasedOnSDT != null)
                    return baseGridNode.BasedOnSDT.GetKBObject(FormDesignerPart.Model);
                return null;
            }
            if (BaseTrn != null)
                return BaseTrn.GetKBObject(FormDesignerPart.Model);
            if (DataProvider != null)
                return DataProvider.GetKBObject(FormDesignerPart.Model);
            if (BasedOnSDT != null)
                return BasedOnSDT.GetKBObject(FormDesignerPart.Model);
            return null;
        }

        /// <summary>
        /// Follows the same source order as GetBaseKBObjectFromParent, but falls back to
        /// Transaction when nothing is set. Callers therefore cannot tell "no source" from
        /// "transaction". Procedure is never returned here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum GetSelectedSourceFromParent()
        {
            if (Parent is BaseGridNode)
            {
                BaseGridNode baseGridNode = Parent as BaseGridNode;
                if (baseGridNode.BaseTrn != null)
                    return Datasource_Enum.Transaction;
                if (baseGridNode.DataProvider != null)
                    return Datasource_Enum.DataProvider;
                if (baseGridNode.BasedOnSDT != null)
                    return Datasource_Enum.SDT;
                return Datasource_Enum.Transaction;
            }
            if (BaseTrn != null)
                return Datasource_Enum.Transaction;
            if (DataProvider != null)
                return Datasource_Enum.DataProvider;
            if (BasedOnSDT != null)
                return Datasource_Enum.SDT;
            return Datasource_Enum.Transaction;
        }

        /// <summary>
        /// Removes LayoutVariableNode children whose slot name matches no variable definition in
        /// the layout. For example, with definition slots "Name" and "Date", a child with slot
        /// "Code" is removed. Children with an empty slot name are kept, such as the key nodes
        /// added by UpdateVariableContents.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveInvalidVariableNodes(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutElements)
        {
            System.Collections.Generic.List<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode> nodesToRemove = new System.Collections.Generic.List<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>();
            // This query is lazy, so it is re-run over layoutElements.Children for every Count
            // call below.
            System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode> nodes = layoutElements.Children.Where((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode v) => v is LayoutDefinitionVariableNode).Select((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode v) => v as LayoutDefinitionVariableNode);
            foreach (LayoutVariableNode item in GetChildrenByType<LayoutVariableNode>())
            {
                if (string.IsNullOrEmpty(item.LayoutSlotName))
                    continue;
                if (nodes.Count((LayoutDefinitionVariableNode n) => n.InternalName == item.LayoutSlotName) == 0)
                {
                    nodesToRemove.Add(item);
                }
            }
            // Removal is deferred until after the loop, so the children being enumerated are not
            // altered mid-iteration.
            Children.RemoveAll(nodesToRemove);
        }

        /// <summary>
        /// First adds a LayoutVariableNode for every variable definition slot that no child fills
        /// yet. Its properties are inferred from the key attributes, the two extra attributes and
        /// the candidates. Slots that already have a node are left untouched and are not inferred
        /// again. It then adds a slotless node for each primary key attribute that no variable
        /// child references through Attribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateVariableContents(System.Collections.Generic.List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutElements, System.Collections.Generic.List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> pkAtts, Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute datt, Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute iatt)
        {
            List<EntityKey> datasourceAttributes = new List<EntityKey>();
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // Children that are not LayoutVariableNode instances are ignored by this test, so
                // only existing variable nodes can claim a slot.
                if (base.Children.All((BaseDesignerNode v) => !(v is LayoutVariableNode) || (v as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode newNode = new LayoutVariableNode(this, base.FormDesignerPart);
                    newNode.LayoutSlotName = varDefinition.InternalName;
                    newNode.Source = GetLayoutVariableSourceFromDataSource();
                    newNode.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);
                    if ((object)newNode.BasedOn != null)
                    {
                        datasourceAttributes.Add(newNode.BasedOn.ObjKey);
                    }
                    AddNewChild(newNode);
                }
            }
            // This check runs after the slot loop. A key attribute that the inference step already
            // assigned to a slot node through Attribute gets no extra node.
            foreach (AbstractAttribute pk in pkAtts.Where((AbstractAttribute it) => base.Children.All((BaseDesignerNode v) => !(v is LayoutVariableNode) || (v as LayoutVariableNode).Attribute == null || !(v as LayoutVariableNode).Attribute.EntityKey.Equals(it.BasedOn.ObjKey))))
            {
                LayoutVariableNode newNode = new LayoutVariableNode(this, base.FormDesignerPart);
                newNode.Source = GetLayoutVariableSourceFromDataSource();
                newNode.BasedOn = pk.BasedOn;
                newNode.Attribute = new KBObjectReference(pk.BasedOn.ObjKey);
                // Key nodes have no slot name, which is why RemoveInvalidVariableNodes skips them.
                newNode.SelectedKey = true;
                AddNewChild(newNode);
            }
        }

        /// <summary>
        /// Maps the data source to a variable source. Transaction gives DefaultSource, SDT gives
        /// SDT, and DataProvider or Procedure gives Variable. Any other value keeps the initial
        /// DefaultSource. Because the lookup falls back to Transaction, a node with no source also
        /// gets DefaultSource.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum result = DefaultSource;
            switch (GetSelectedSourceFromParent())
            {
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction:
                    result = DefaultSource;
                    break;
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.SDT:
                    result = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.DataProvider:
                case Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Procedure:
                    result = DynamicLayoutVariableSourceEnum.Variable;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Produces the abstract web form by delegating to GetDetailAbstractWebForm with the same
        /// part.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            return GetDetailAbstractWebForm(webFormPart);
        }
    }
}
