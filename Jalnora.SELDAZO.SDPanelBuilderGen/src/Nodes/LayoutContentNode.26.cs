/*
 * Binds a designer region to a reusable layout stored in another SDPanel. It keeps the region's
 * children in step with that layout's slots, and turns the layout's XML and event code into output
 * named for this region. When DynamicLayout is set, Validate triggers a pass that reads the layout
 * definition's UI elements, adds and prunes the variable, action, textblock, attributes and
 * actions children, and then reorders them. At generation, GetGridLayout or GetDetailLayout
 * serializes the layout panel, picks the layout matching the target platform and orientation, lets
 * each content child rewrite its own controls, and then renames the remaining controls and click
 * events through maps from GetControlsAndVariablesTransformationMap. GetMethod and
 * GetStandardMethodSource rewrite the layout's event source through control, variable and method
 * maps built from the same data.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Linq;
    using System.Text;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using GarmeLin.WorkWithDevices.Objects;
    using LanviRa.Resources;
    using System.Collections.Generic;
    using Artech.Architecture.Common.Collections;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using System.Xml;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
    using GarmeLin.WorkWithDevices.Parts;
    using Artech.Common;
    using Artech.Genexus.Common.Parts;
    using System.Text.RegularExpressions;
    using Jalnora.SELDAZO.Common;
    using Artech.Udm.Framework;
    using Artech.Packages.Patterns.Objects;
    using Artech.Common.Collections;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    /// <summary>
    /// Declares an internal variable with id "SDTVariable", named from the node's internal name
    /// plus "_SDT". GetVariables yields it under that id only while BasedOnSDT is set, and
    /// BasedOnSDTVariableName resolves its final generated name.
    /// </summary>
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator,
        IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        /// <summary>
        /// Shows "Content (&lt;layout name&gt;)" once a layout is chosen, and otherwise falls back
        /// to the internal name.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                    return "Content (" + DynamicLayout.GetName(this.FormDesignerPart.Model) + ")";
                else
                    return this.InternalName;
            }
        }

        /// <summary>
        /// Reference to the SDPanel whose designer root is cast to LayoutDefinitionRootNode. The
        /// layout, generation, variable and method members resolve and cast it without a null
        /// check, so they expect it to be set.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.CreateReference)]
        [BaseDesignerNodeUIValidator]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { this.SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// IsVisibleProperty always hides this property. GetLayoutVariableSourceFromDataSource
        /// reads it only when the data source resolves to a transaction or to nothing at all.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { this.SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// GetBaseKBObjectFromParent reads this only when the parent is not a BaseGridNode, and it
        /// checks BaseTrn first, then DataProvider, then BasedOnSDT.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { this.SetPropertyValue("BaseTrn", value); }
        }

        /// <summary>
        /// Takes the second place in GetBaseKBObjectFromParent's order: it is used only when
        /// BaseTrn is empty and the parent is not a grid.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Besides being the last data source checked, this property makes GetVariables emit an
        /// SDT-typed variable for the node.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { this.SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// The three data-source properties are hidden when the parent is a LayoutGridNode, because
        /// the grid supplies the source there. DefaultSource is always hidden, and any other
        /// property is shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "BasedOnSDT" || propertyName == "BaseTrn" || propertyName == "DataProvider")
            {
                return !(this.Parent is LayoutGridNode);
            }

            if (propertyName == "DefaultSource")
                return false;

            return true;
        }

        /// <summary>
        /// Public entry point that runs the whole synchronization against the currently stored
        /// DynamicLayout.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(this.DynamicLayout);
        }

        /// <summary>
        /// Runs the synchronization steps in a fixed order. ReorderContentNodes runs last so that
        /// it also places the children the earlier steps have just added.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            LayoutDefinitionUIElementsNode layoutElements;
            //Initialize the Layout definition on this node to the Layout selected
            layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();

            //Updates the information on the variable slots
            UpdateVariableSlotsInLayout(layoutElements);

            //Updates the information on the actions slots
            UpdateActionSlotsInLayout(layoutElements);

            //Updates the information on the textblock slots
            UpdateTextblockSlotsInLayout(layoutElements);

            //Updates the information on the attributes sections
            UpdateAttributesSectionsInLayout(layoutElements);

            //Updates the information on the actions sections
            UpdateActionsSectionsInLayout(layoutElements);

            //Reorder dynamic content nodes
            ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Puts the slot-bound content children in the order of the definition's slots, and unbound
        /// ones after them. Children that are not IDynamicLayoutContentNode are left in place ahead
        /// of them. Example: slots A,B,C and children [nodeC, X, nodeA, nodeZ]. Removing the
        /// content nodes leaves [X], the slot loop appends nodeA and then nodeC, and the leftover
        /// nodeZ comes last, giving [X, nodeA, nodeC, nodeZ].
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> toLast = new List<BaseDesignerNode>();
            // Content nodes are first copied into toLast, so the Children list is changed only
            // after this scan is complete.
            foreach (BaseDesignerNode n in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                toLast.Add(n);
            }
            this.Children.RemoveAll(toLast);

            foreach (var layoutDefinitionNode in layoutElements.Children)
            {
                // FirstOrDefault yields null when no child is bound to this definition slot, and
                // that slot is then skipped.
                BaseDesignerNode bound = toLast.FirstOrDefault(i => (((IDynamicLayoutContentNode)i).LayoutSlotName == ((BaseDesignerNode)layoutDefinitionNode).InternalName));
                // When two children share a slot name, only the first one is placed here, and the
                // other ends up among the leftovers at the end.
                if (bound != null)
                {
                    this.Children.Add(bound);
                    toLast.Remove(bound);
                }
            }
            // Leftovers keep the relative order they had in toLast.
            foreach (BaseDesignerNode remaining in toLast)
            {
                this.Children.Add(remaining);
            }
        }

        /// <summary>
        /// Candidate attributes come from the structure inference of the base object. With no base
        /// object the list stays empty, and the primary key, description and image attributes stay
        /// null.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            //This method is responsible for the bulk of The "synchronization" process
            List<AbstractAttribute> attList = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null, datt = null, iatt = null;

            KBObject baseKBObject = GetBaseKBObjectFromParent();
            if (baseKBObject != null)
                attList = ((IStructureInference)ObjectStructureHelper.GetStructureInference(baseKBObject)).GetCandidateAttributes();

            // The significant attributes are looked up only when candidates exist, so an empty or
            // null list leaves all three outputs null.
            if (attList != null && attList.Count > 0)
                GetSignificantAttributes(attList, out pkAtt, out datt, out iatt);

            //Actualizes the data variablesSlots
            UpdateVariableContents(attList, layoutElements, pkAtt, datt, iatt);

            //REMOVE OBSOLETE VARIABLES
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Adds an action node for each action slot that has none and removes action nodes whose
        /// slot has gone. Nodes that already exist keep their properties, because
        /// InferPropertiesFromLayout runs only on new ones.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // All is true when no LayoutActionNode child carries this slot name, which
                // includes the case of no children at all.
                if (this.Children.All(tv => !(tv is LayoutActionNode) || ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode actionNode = new LayoutActionNode(this, (FormDesignerPart)FormDesignerPart);
                    actionNode.LayoutSlotName = actionDefinition.InternalName;
                    actionNode.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild(actionNode);
                }
            }

            List<BaseDesignerNode> toDelete = new List<BaseDesignerNode>();
            // This is a lazy query, so it is evaluated again for each child checked below.
            var layoutElementActionNodes = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);
            foreach (LayoutActionNode layoutChild in this.GetChildrenByType<LayoutActionNode>())
            {
                if (layoutElementActionNodes.Where(lavn => lavn.InternalName == layoutChild.LayoutSlotName).Count() == 0)
                {
                    toDelete.Add(layoutChild);
                }
            }
            this.Children.RemoveAll(toDelete);
        }

        /// <summary>
        /// Same add-then-prune pattern as the action slots, applied to TextBlockNode children. A
        /// new textblock takes the slot's name both as its slot binding and as its candidate
        /// internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            // The query is lazy and is only enumerated during the pruning loop below.
            var layoutElementTexts = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName))
                {
                    TextBlockNode txt = new TextBlockNode(this, (FormDesignerPart)FormDesignerPart);
                    txt.LayoutSlotName = txtDef.InternalName;
                    txt.CandidateInternalName = txtDef.InternalName;
                    this.AddNewChild(txt);
                }
            }

            // Deletions are collected and applied after the loop, so the scan finishes before the
            // children change.
            List<BaseDesignerNode> toDelete = new List<BaseDesignerNode>();
            foreach (TextBlockNode layoutChild in this.GetChildrenByType<TextBlockNode>())
            {
                if (layoutElementTexts.Where(lavn => lavn.InternalName == layoutChild.LayoutSlotName).Count() == 0)
                {
                    toDelete.Add(layoutChild);
                }
            }
            this.Children.RemoveAll(toDelete);
        }

        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            // A new AttributesNode is added for every attributes section that has none yet. Only
            // sections missing from the definition are pruned afterwards.
            foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                if (this.Children.Any(c => c is AttributesNode && ((AttributesNode)c).LayoutSlotName == attsNodes.InternalName))
                    continue;

                // The section's name serves as both the candidate internal name and the slot
                // binding, matching how the pruning step identifies sections.
                AttributesNode attributes = new AttributesNode(this, (FormDesignerPart)FormDesignerPart);
                attributes.CandidateInternalName = attsNodes.InternalName;
                attributes.LayoutSlotName = attsNodes.InternalName;
                this.AddNewChild(attributes);

                // Only sections created in this pass are filled with fields. A section that
                // already existed keeps its current children untouched.
                KBObject baseKBObject = GetBaseKBObjectFromParent();
                if (baseKBObject != null)
                {
                    List<AbstractAttribute> candidateAtts = ((IStructureInference)ObjectStructureHelper.GetStructureInference(baseKBObject)).GetCandidateAttributes();

                    AttributeNode attribute;
                    VariableNode variable;
                    SDTVariableNode sdtVariable;

                    // Each included attribute becomes a field whose node type depends on the data
                    // source. Attribute gives an AttributeNode that references the attribute,
                    // Variable gives a VariableNode based on it, and SDT gives an SDTVariableNode
                    // bound by field name. All three copy the attribute's default visibility.
                    foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAtts, attsNodes))
                    {
                        // The source is recomputed for every attribute. GetSelectedSource throws
                        // for a base object that is not a transaction, data provider, SDT or
                        // procedure.
                        DynamicLayoutVariableSourceEnum s = this.GetLayoutVariableSourceFromDataSource();
                        switch (s)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                attribute = new AttributeNode(attributes, (FormDesignerPart)FormDesignerPart);
                                attribute.CandidateInternalName = att.CandidateInternalName;
                                attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                attribute.Visible = att.VisibleDefault;
                                attributes.AddNewChild(attribute);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                variable = new VariableNode(attributes, (FormDesignerPart)FormDesignerPart);
                                variable.CandidateInternalName = att.CandidateInternalName;
                                variable.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                variable.Visible = att.VisibleDefault;
                                attributes.AddNewChild(variable);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                sdtVariable = new SDTVariableNode(attributes, (FormDesignerPart)FormDesignerPart);
                                sdtVariable.CandidateInternalName = att.CandidateInternalName;
                                sdtVariable.Field = att.Name;
                                sdtVariable.Visible = att.VisibleDefault;
                                attributes.AddNewChild(sdtVariable);
                                break;
                        }
                    }
                }
            }

            // Pruning runs after creation, so sections that were just added always survive,
            // because their slot names come from the definition.
            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// Removes AttributesNode children whose slot name no longer matches any attributes section
        /// in the definition, and applies the removals after the scan.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> toDelete = new List<BaseDesignerNode>();
            foreach (AttributesNode layoutChild in this.GetChildrenByType<AttributesNode>())
            {
                if (layoutElements.Children.Where(v => v is LayoutDefinitionAttributesNode).Select(v => v as LayoutDefinitionAttributesNode).Count(v => v.InternalName == layoutChild.LayoutSlotName) == 0)
                {
                    toDelete.Add(layoutChild);
                    continue;
                }
            }
            this.Children.RemoveAll(toDelete);
        }

        /// <summary>
        /// Action sections are created empty, unlike attributes sections, and are pruned with the
        /// same slot-name rule.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode actionsDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                if (this.Children.Any(c => c is ActionsNode && ((ActionsNode)c).LayoutSlotName == actionsDefinition.InternalName))
                    continue;

                ActionsNode actions = new ActionsNode(this, (FormDesignerPart)FormDesignerPart);
                actions.CandidateInternalName = actionsDefinition.InternalName;
                actions.LayoutSlotName = actionsDefinition.InternalName;
                this.AddNewChild(actions);
            }

            List<BaseDesignerNode> toDelete = new List<BaseDesignerNode>();
            foreach (ActionsNode layoutChild in this.GetChildrenByType<ActionsNode>())
            {
                if (layoutElements.Children.Where(v => v is LayoutDefinitionActionsNode).Select(v => v as LayoutDefinitionActionsNode).Count(v => v.InternalName == layoutChild.LayoutSlotName) == 0)
                {
                    toDelete.Add(layoutChild);
                }
            }
            this.Children.RemoveAll(toDelete);
        }

        /// <summary>
        /// Picks which candidates to import through the section's AttributeImportInference. All
        /// returns every candidate. Unused drops candidates already referenced by a
        /// LayoutVariableNode child, either directly through Attribute or through a BasedOn of type
        /// attribute. None and any other value return nothing. Example: with candidates A,B,C and
        /// one variable child whose Attribute is B, Unused yields A and C.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts,
            LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> result;

            AttributeImportInferenceEnum inference = attsNodes.AttributeImportInference;
            switch (inference)
            {
                case AttributeImportInferenceEnum.All:
                    result = candidateAtts;
                    break;

                case AttributeImportInferenceEnum.Unused:
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode varNode in GetChildrenByType<LayoutVariableNode>())
                    {
                        if (varNode.Attribute != null)
                        {
                            usedAttsKeys.Add(varNode.Attribute.EntityKey);
                        }

                        if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                        {
                            usedAttsKeys.Add(varNode.BasedOn.ObjKey);
                        }
                    }
                    // The Where is lazy, but usedAttsKeys is complete before the caller starts
                    // enumerating.
                    result = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                    break;

                case AttributeImportInferenceEnum.None:
                default:
                    result = Enumerable.Empty<AbstractAttribute>();
                    break;
            }

            return result;
        }

        /// <summary>
        /// Inside a grid, the grid's BaseTrn, DataProvider and GridSDT are tried in that order, and
        /// the node's own properties are ignored. Elsewhere the node's BaseTrn, DataProvider and
        /// BasedOnSDT are tried in that order. The result is null when none is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            BaseGridNode parentGrid;
            if (this.Parent is BaseGridNode)
            {
                parentGrid = this.Parent as BaseGridNode;
            }
            else
            {
                if (BaseTrn != null)
                    return BaseTrn.GetKBObject(FormDesignerPart.Model);

                if (DataProvider != null)
                    return DataProvider.GetKBObject(FormDesignerPart.Model);

                if (BasedOnSDT != null)
                    return BasedOnSDT.GetKBObject(FormDesignerPart.Model);
                return null;
            }

            //The parent is a grid
            if (parentGrid.BaseTrn != null)
                return parentGrid.BaseTrn.GetKBObject(FormDesignerPart.Model);

            if (parentGrid.DataProvider != null)
                return parentGrid.DataProvider.GetKBObject(FormDesignerPart.Model);

            if (parentGrid.GridSDT != null)
                return parentGrid.GridSDT.GetKBObject(FormDesignerPart.Model);

            return null;
        }

        /// <summary>
        /// Maps the base object's type to a data-source kind. A missing base object counts as
        /// Transaction, so an unbound node falls back to DefaultSource. Any other object type
        /// raises SDPanelDesignerException with the object's name.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseKBObject = GetBaseKBObjectFromParent();

            if (baseKBObject is Genexus.Common.Objects.DataProvider)
                return Datasource_Enum.DataProvider;

            if (baseKBObject is Transaction)
                return Datasource_Enum.Transaction;

            if (baseKBObject is SDT)
                return Datasource_Enum.SDT;

            if (baseKBObject is Procedure)
                return Datasource_Enum.Procedure;

            if (baseKBObject is null)
                return Datasource_Enum.Transaction;

            throw new SDPanelDesignerException(String.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKBObject.Name));
        }

        /// <summary>
        /// Removes LayoutVariableNode children whose slot name matches no variable slot in the
        /// definition, using the same collect-then-remove pattern as the other pruning steps.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> toDelete = new List<BaseDesignerNode>();
            foreach (LayoutVariableNode layoutChild in this.GetChildrenByType<LayoutVariableNode>())
            {
                if (layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode).Count(v => v.InternalName == layoutChild.LayoutSlotName) == 0)
                {
                    toDelete.Add(layoutChild);
                    continue;
                }
            }
            this.Children.RemoveAll(toDelete);
        }

        /// <summary>
        /// Creates a LayoutVariableNode only for variable slots that no child is bound to, so
        /// existing variable nodes keep their settings. Each new node gets its source first, and
        /// then its properties are inferred from the significant attributes, the candidates and the
        /// slot definition.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements,
            AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode layoutVar = new LayoutVariableNode(this, this.FormDesignerPart);
                    layoutVar.LayoutSlotName = varDefinition.InternalName;
                    layoutVar.Source = GetLayoutVariableSourceFromDataSource();
                    layoutVar.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    this.AddNewChild(layoutVar);
                }
            }
        }

        /// <summary>
        /// Transaction sources, and unbound nodes that GetSelectedSource reports as Transaction,
        /// defer to DefaultSource. Data providers and procedures always give variables, and SDTs
        /// give SDT fields.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            switch (this.GetSelectedSource())
            {
                case Datasource_Enum.Transaction:
                    return this.DefaultSource;
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.Procedure:
                    return DynamicLayoutVariableSourceEnum.Variable;
                case Datasource_Enum.SDT:
                    return DynamicLayoutVariableSourceEnum.SDT;
                default:
                    return this.DefaultSource;
            }
        }

        /// <summary>
        /// pkAtt is set only when exactly one candidate is a primary key. Example: keys {Id} give
        /// Id, and keys {Id, Line} give null. For description and image the last flagged candidate
        /// wins, and one attribute may fill both.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;

            //Only one PK
            if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
            {
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
            }

            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                {
                    datt = att;
                }
                if (att.IsImageAttribute)
                {
                    iatt = att;
                }
            }
        }

        /// <summary>
        /// Cuts the user region that matches the target out of the serialized layout, rewrites it
        /// in place for a grid row, and returns its outer XML.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(DynamicLayout.GetKBObject(this.FormDesignerPart.Model),
                (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement, layoutRoot);

            ApplyGridTransformations(node, (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement, layoutRoot, s);

            return node.OuterXml;
        }

        /// <summary>
        /// Expects Parent to be a BaseGridNode, because the parent is read as a grid without a
        /// check. Steps: build the name maps, find the grid element through the definition's XPath
        /// (throwing if absent), rebind it to the parent grid's control name and properties,
        /// rewrite variable references in its custom properties, then apply auxiliary-variable,
        /// child and namespace rewrites.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            XmlNode layoutGridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (layoutGridNode == null)
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

            BaseGridNode parentGrid = this.Parent as BaseGridNode;
            if (parentGrid.ScrollHeight != "100%")                                                        //You would only care about this if you where using a fixed height
            {
                // The height goes onto the user-region node itself, not onto the grid element.
                SDLayoutHelper.SetProperty(node, "height", parentGrid.ScrollHeight);
            }

            // The layout's grid control takes the parent grid's control name, so generated code
            // refers to the real grid.
            layoutGridNode.Attributes["controlName"].Value = parentGrid.GetControlNameFromId("Grid");

            if (parentGrid.ShouldGenerateDefaultAction())
                SDLayoutHelper.SetProperty(layoutGridNode, "defaultAction", parentGrid.GetEventNameFromId("DefaultAction"));

            // Only SDT grids get a collection property, taken from the parent grid.
            if (parentGrid.GridType == GridType_Enum.SDTGrid)
                SDLayoutHelper.SetProperty(layoutGridNode, "collection", parentGrid.GetSDTCollection());

            // For example, a map entry "&Item" → "&Row_Item" turns the custom property text
            // "&amp;Item" into "&amp;Row_Item" through the second replace.
            if (layoutGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                StringBuilder patternElementCustomProperties = new StringBuilder(layoutGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value);

                foreach (KeyValuePair<string, string> entry in variableNameMap)
                {
                    patternElementCustomProperties.Replace(entry.Key, entry.Value);
                    // The custom properties hold escaped XML text, so each variable is replaced
                    // both as written ("&Var") and in its entity form ("&amp;Var"). Without the
                    // second replace, references stored escaped would keep the layout's own names.
                    patternElementCustomProperties.Replace(entry.Key.Replace("&", "&amp;"), entry.Value.Replace("&", "&amp;"));
                }
                layoutGridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = patternElementCustomProperties.ToString();
            }

            // The grid element starts the modified-nodes list that is shared with the
            // auxiliary-variable and child steps that follow.
            modifiedNodes.Add(layoutGridNode);

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

            // Namespacing runs last and renames any control or click event that still carries a
            // layout name after the earlier steps.
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Same pipeline as GetGridLayout, except that the detail transformations skip all
        /// grid-specific rebinding.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(DynamicLayout.GetKBObject(this.FormDesignerPart.Model),
                (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement, layoutRoot);

            ApplyDetailTransformations(node, (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement, layoutRoot, s);

            return node.OuterXml;
        }

        /// <summary>
        /// Detail version of ApplyGridTransformations. The modified-nodes list starts empty, and
        /// there is no grid lookup, so the parent need not be a grid.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Renames every element whose controlName is a key in the map, and points every
        /// onClickEvent that holds a layout event name to this node's event for the same method. A
        /// leading "//" in XPath searches the whole owning document, not only the subtree under
        /// node.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap,
            Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> entry in controlNameMap)
            {
                foreach (XmlNode n in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", entry.Key)))
                {
                    SDLayoutHelper.SetProperty(n, "controlName", entry.Value);
                }
            }

            foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode n in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(n, "onClickEvent", this.GetEventNameFromId(eventNode.MethodName));
                }
            }
        }

        /// <summary>
        /// Redirects data elements under node that are bound to an auxiliary layout variable to
        /// this node's own copy. Example: variable Total turns attribute="&amp;Total" into "&amp;"
        /// plus the name GetVariableNameFromId returns for Total.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot,
            LayoutSize s)
        {
            foreach (Variable layoutVariable in LayoutContentNode.GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode n in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", layoutVariable.Name)))
                {
                    n.Attributes["attribute"].Value = "&" + GetVariableNameFromId(layoutVariable.Name);
                    modifiedNodes.Add(n);
                }
            }
        }

        /// <summary>
        /// Each slot-bound content child rewrites its own part of the XML, in the current child
        /// order.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode,
            List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (BaseDesignerNode child in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                ((IDynamicLayoutContentNode)child).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        /// <summary>
        /// Always produces the detail form of the layout. The grid form is reached only through
        /// GetGridLayout.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Maps layout event names to generated ones in two groups. Layout methods that the parent
        /// also defines map to the parent's event name, and each dynamic method maps the
        /// definition's "Event" name to this node's event. Dictionary.Add throws ArgumentException
        /// if two entries yield the same key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            IDictionary<string, MethodDefAttribute> availableMethodDefinitionsOnParent = this.Parent.GetMethodDefinitionDictionary();

            //We return the user defined methods plus the standard events
            foreach (MethodDefAttribute methodDef in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                if (availableMethodDefinitionsOnParent.ContainsKey(methodDef.InternalId))
                {
                    result.Add(layoutRootNode.GetEventNameFromId(methodDef.InternalId), this.Parent.GetEventNameFromId(methodDef.InternalId));
                }
            }

            //For each of the dynamic methods in this node
            foreach (MethodDefAttribute dynamicMethodDef in GetDynamicMethods())
            {
                // Replace <Layout Definition Action Name>_OnClick by <Content Item Name>_<Layout Definition Action Name>_OnClick
                LayoutDefinitionEventNode eventNode = layoutRootNode.GetLayoutDefinitionEventNode(dynamicMethodDef.InternalId);
                result.Add(eventNode.GetEventNameFromId("Event"), this.GetEventNameFromId(dynamicMethodDef.InternalId));
            }

            return result;
        }

        /*
         * This method takes care of making sure the source handled by the macro KBLayoutParserTransformation
         * matches with all the UDM properties on this level. 
         *  -What goes into the mapping MUST be callable (caso Button contro Action)
         *  -It should NOT be mixing nodes. For example, each grid region should be able to map its own controls without dependencies on the others.
         *          PASS          PASS          <--Namespaced nodes --- Namespacer "transformation maps" 
         *     <grid name="Grid">        <grid name="Grid2">   <--Layout --- Layout Transformation Map
         *          "Name"              "Name2"               <--Attribute --- Attribute Transformation Map
         *     </grid>                   </grid>
         */
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            // DynamicLayout must resolve to an SDPanel, because the result of the as-cast is
            // dereferenced on the next line.
            SDPanel layoutObj = ((KBObject)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)) as SDPanel;
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutObj.Parts.Get<FormDesignerPart>().RootElement;

            // The grid entry is added first, so the fallback loop at the end sees it as already
            // mapped and does not prefix it.
            if(this.Parent is BaseGridNode){
                controlNameMap.Add( layoutRootNode.GetControlNameFromId( "Grid" ),this.Parent.GetControlNameFromId( "Grid" ) );
            }

            LayoutDefinitionUIElementsNode layoutNode = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            //Element map
            foreach (BaseDesignerNode child in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                ((IDynamicLayoutContentNode)child).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }

            //Variable map
            foreach (Variable layoutVariable in LayoutContentNode.GetAuxiliarVariables(layoutRootNode))
            {
                // The indexer overwrites, so an auxiliary variable replaces any earlier entry for
                // the same "&name" key.
                variableNameMap["&" + layoutVariable.Name] = "&" + GetVariableNameFromId(layoutVariable.Name);
            }

            //Anything else not in the layout root itself.
            foreach (XmlNode propertyChild in GetDynamicLayoutFrom(layoutObj).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(propertyChild.Attributes["controlName"].Value))
                    controlNameMap[propertyChild.Attributes["controlName"].Value] = (this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName) + "_" + propertyChild.Attributes["controlName"].Value;
            }
        }

        /// <summary>
        /// Builds a new XmlDocument whose "detail" root holds the serialized panel element of the
        /// given SDPanel. The argument must be an SDPanel, since the cast result is dereferenced.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel layoutObj = layout as SDPanel;
            XmlDocument dynamicLayoutDocument = new XmlDocument();
            XmlElement rootElement = (XmlElement)dynamicLayoutDocument.CreateElement("detail");
            layoutObj.PatternPart.PanelElement.ToXml(rootElement, SerializationFormat.Xml);

            dynamicLayoutDocument.AppendChild(rootElement);
            return dynamicLayoutDocument;
        }


        /*
         * This method gets the form, the definition root node and a root node for the target structure
         * and returns the user region of the layout of the form that matches the platform and orientation of the target structure.
         */
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            // Picks a layout by comparing Platform and Orientation. An attribute missing on either
            // side counts as a match, the default is the first layout, and the last matching
            // layout wins. Example: a target of Platform P and Orientation Portrait against
            // layouts [P/Portrait, no attributes] matches both and returns the second. The user
            // region is then found through the definition's XPath.
            XmlNode targetRoot = (XmlNode)layoutRoot;
            string platform = targetRoot.Attributes["Platform"] != null ? targetRoot.Attributes["Platform"].Value : null;
            string formFactor = targetRoot.Attributes["Orientation"] != null ? targetRoot.Attributes["Orientation"].Value : null;

            XmlDocument dynamicLayoutDocument = GetDynamicLayoutFrom(layout);
            XmlNode result = dynamicLayoutDocument.SelectSingleNode("//layout");
            foreach (XmlNode node in dynamicLayoutDocument.SelectNodes("//layout"))
            {
                string p = node.Attributes["Platform"] != null ? node.Attributes["Platform"].Value : null;
                string f = node.Attributes["Orientation"] != null ? node.Attributes["Orientation"].Value : null;

                bool found = true;
                if (platform != null && p != null)
                {
                    found = (found && p == platform);
                }
                if (formFactor != null && f != null)
                {
                    found = (found && formFactor == f);
                }
                if (found)
                {
                    result = node;
                }
            }
            return result.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        /*
         * This method returns the variables that were used to create the SD Panel, the ones that are auxiliary
         */
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            // Auxiliary variables are those in the layout panel's variables part that are neither
            // standard nor in the root's last generated variable list. The Where is lazy and is
            // re-evaluated on each enumeration.
            List<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();

            return ((SDPanel)((KBObjectPart)((BaseDesignerNode)layoutRootNode).FormDesignerPart).KBObject).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        /// <summary>
        /// When DynamicLayout is edited, this runs the synchronization with the incoming value
        /// rather than the stored property, and it always accepts the value.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout" && value is KBObjectReference)
                OnDynamicLayoutChanged(value as KBObjectReference);

            return true;
        }

        public override int GetHelpPageId()
        {
            return 20896;
        }

        /// <summary>
        /// Changing the layout is offered only outside a grid, while opening the layout is always
        /// offered.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(this.Parent is BaseGridNode))
            {
                yield return new CommandChangeLayout();
            }

            yield return new CommandOpenLayout();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Yields one MethodDefAttribute per event node of the layout definition. Each carries the
        /// event's name, type and visibility, plus a generated name pattern built from the control
        /// and variable maps filled below.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> result = new BaseCollection<MethodDefAttribute>();

            LayoutDefinitionUIElementsNode childNodeInDynamicLayoutDefinition = this.GetLayoutDefinitionUIElements();

            LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)childNodeInDynamicLayoutDefinition.FormDesignerPart.RootElement;

            KBObject dynamicLayoutObject = childNodeInDynamicLayoutDefinition.FormDesignerPart.KBObject;

            //Build the node again
            XmlDocument dynamicLayoutDocument = new XmlDocument();
            XmlElement rootElement = (XmlElement)dynamicLayoutDocument.CreateElement("detail");
            ((SDPanel)dynamicLayoutObject).PatternPart.PanelElement.ToXml(rootElement, SerializationFormat.Xml);
            dynamicLayoutDocument.AppendChild(rootElement);

            Dictionary<string, string> _ = new Dictionary<string, string>();
            Dictionary<string, string> __ = new Dictionary<string, string>();

            // Both maps start empty and are filled here before any event pattern reads them.
            this.GetControlsAndVariablesTransformationMap(_, __);

            foreach (LayoutDefinitionEventNode eventNode in layoutNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute dynamicMethodDef = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum, eventNode.GetFinalGenerationEventNamePattern(_, __), false);
                result.Add(dynamicMethodDef);
            }
            return result;
        }

        /// <summary>
        /// Finds the definition event node by the method's InternalId through the UI-elements
        /// node's parent, which is taken to be the layout root. It then returns that event's user
        /// source rewritten for this node.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string definedEventName = method.InternalId;
            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode layoutDefinitionEventNode = ((LayoutDefinitionRootNode)layoutElements.Parent).GetLayoutDefinitionEventNode(definedEventName);

            string source = layoutDefinitionEventNode.GetUserDefinedEventSource();
            return this.GetMappedSource(source, layoutElements);
        }

        /// <summary>
        /// Does the same for standard events, looking up their source by id in the layout root. A
        /// null source passes through as null.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

            string standardSource = layoutNode.GetStandardEventNameSourceFromId(eventId);

            return this.GetMappedSource(standardSource, layoutElements);
        }

        /// <summary>
        /// Null input returns null. Otherwise three regex passes run: whole words through the
        /// control map, then "&amp;" names through the variable map, then quoted names after "Do"
        /// through the method map. Each match goes through a ControlMatchEvaluator built on the
        /// matching map. Example: with "Button1" mapped to "Content1_Button1", the word Button1 in
        /// the source becomes Content1_Button1 in the first pass.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)
                return null;

            KBObject layoutObject = layoutElements.FormDesignerPart.KBObject;
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

            XmlDocument dynamicLayoutDocument = GetDynamicLayoutFrom(layoutObject);

            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> variableNameMap;
            Dictionary<string, string> methodNameMap;

            controlNameMap = new Dictionary<string, string>();
            variableNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            methodNameMap = GetMethodNameTransformationMap(layoutRootNode);
            // The three rewrites run in a fixed order. Control names are matched as whole words
            // between word boundaries, including at the very start or end of the source.
            // Variables are then matched with their leading "&", and finally the
            // quoted subroutine names after "Do" are rewritten through the method map.
            string eventSource = Regex.Replace(layoutSource, @"\b(\w+)\b", new ControlMatchEvaluator(controlNameMap).Evaluator);
            // This pattern also takes one following non-word character, if there is one, into the
            // match.
            eventSource = Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            // Without the Singleline option, "." does not cross a newline, so the greedy ".+"
            // reaches at most the last quote on the same line.
            eventSource = Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            //Get rid of all slots that should be assigned but no action was assigned to them
            eventSource = RemoveUnneededSlots(eventSource);

            return eventSource;
        }

        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }

        /// <summary>
        /// No parameters are declared for the generated methods, and user parameters are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        /// <summary>
        /// Declares each auxiliary layout variable as internal, with the name pattern
        /// "{InternalName}_&lt;variable&gt;". The doubled braces in the format string yield literal
        /// braces, so "Total" becomes "{InternalName}_Total".
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            var resultado = new List<VariableDefAttribute>();

            LayoutDefinitionRootNode layoutRootNode = ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement);

            //Defines the auxiliary variables 
            foreach (Variable var in LayoutContentNode.GetAuxiliarVariables(layoutRootNode))
            {
                resultado.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Internal, string.Format("{{InternalName}}_{0}", var.Name), false));
            }

            return resultado;
        }

        /// <summary>
        /// An iterator: it clones each auxiliary variable into varPart under its layout name, and
        /// when BasedOnSDT is set it adds a variable typed as that SDT under the "SDTVariable" id
        /// from the class attribute.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutDefinitionRootNode layoutRootNode = ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement);

            foreach (Variable var in LayoutContentNode.GetAuxiliarVariables(layoutRootNode))
            {
                yield return new FormVariable((Genexus.Common.Variable)var.Clone(varPart), var.Name);
            }

            if (BasedOnSDT != null)
            {
                Genexus.Common.Variable variable = new Genexus.Common.Variable(varPart);
                SDT basedOnSDT = BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                // The SDT type is attached through the ATTCUSTOMTYPE property as a GX_SDT custom
                // type created from the referenced SDT.
                variable.SetPropertyValue("ATTCUSTOMTYPE", Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(basedOnSDT, eDBType.GX_SDT));
                yield return new FormVariable(variable, "SDTVariable");
            }
        }

        /// <summary>
        /// Resolves the generated name of the variable declared by the class-level VariableDef.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return (string)this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Only variable nodes with no slot binding may be deleted by hand. Every slot-bound child
        /// is added or removed by the synchronization instead.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }

        /// <summary>
        /// Resolves the UI-elements node of the chosen layout's definition root, which lists the
        /// slots that GetDynamicMethods, GetMethod and GetStandardMethodSource read.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            LayoutDefinitionUIElementsNode childNodeInDynamicLayoutDefinition = ((LayoutDefinitionRootNode)
                (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement)).GetChildByType<LayoutDefinitionUIElementsNode>();
            return childNodeInDynamicLayoutDefinition;
        }
    }
}
