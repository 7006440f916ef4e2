/*
 * Embeds a layout panel, chosen through DynamicLayout, in the designer tree, either inside a grid
 * node or on its own. When the reference changes, Validate runs OnDynamicLayoutChanged, which
 * syncs this node's slot children (variables, actions, textblocks, attribute and action sections)
 * with the layout definition's UI elements and then reorders them. The data source that shapes
 * those children is read from the parent grid when there is one, and otherwise from this node's
 * BaseTrn, DataProvider or BasedOnSDT. At generation time GetGridLayout and GetDetailLayout
 * serialize the panel to XML, pick the layout matching the target platform and orientation, and
 * rewrite variable, control and event names. The rewrite uses the maps built by
 * GetControlsAndVariablesTransformationMap. The same maps turn the layout's event code and
 * auxiliary variables into methods and variables of this node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using Artech.Architecture.Common;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Util;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The declared SDT variable id "SDTVariable" is the one GetVariables yields when BasedOnSDT is
    /// set, and BasedOnSDTVariableName resolves its final name. ManagesChildrenSet fits
    /// GetSupportChildsTypes returning no types, so children arrive only through the slot sync.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, 
        CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected,
        "{InternalName}_SDT", true)]
    internal class LayoutContentNode :
        BaseDesignerNode,
        IGetCommands, IDynamicMethodsGenerator,
        IMethodsGenerator, IVariablesGenerator,
        INodeUIValidator, IDynamicVariablesGenerator,
        INodeIsVisibleProperty, ISDLayoutGenerator,
        ICanDeleteChildNode
    {
        #region Properties

        /// <summary>
        /// Shows the referenced layout's name when one is set, for example "Content (MyLayout)",
        /// and falls back to InternalName when DynamicLayout is null.
        /// </summary>
        public override string InternalCaption
        {
            get { return (DynamicLayout != null) ? "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")" : InternalName; }
        }

        /// <summary>
        /// Reference to the layout panel whose definition drives the slot children. Validate reacts
        /// to a new value of this property by rebuilding the slots before returning true.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeUIValidator]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Internal)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// Hidden in every case by IsVisibleProperty. GetLayoutVariableSourceFromDataSource uses it
        /// only when the data source is a transaction or when no source object is found.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// This node's own transaction source. GetBaseKBObjectFromParent reads it only when the
        /// parent is not a BaseGridNode, and it takes priority over DataProvider and BasedOnSDT.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        /// <summary>
        /// Second choice of data source, used when BaseTrn is null and the parent is not a grid.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Third choice of data source. When set, GetVariables also yields an extra variable typed
        /// on this SDT.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }    
        #endregion

        #region INodeIsVisibleProperty
        /// <summary>
        /// The three source properties are hidden under a LayoutGridNode parent, because the grid's
        /// own source is used there. DefaultSource is never shown, and every other property is
        /// visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "BaseTrn" || propertyName == "DataProvider" ||
                propertyName == "BasedOnSDT")
                return !(Parent is LayoutGridNode);
            if (propertyName == "DefaultSource")
                return false;
            
            return true;
        }
        #endregion

        #region GenerationRelatedStuff
        #region Layout Transformation Stuff

        #region Transformation
        /// <summary>
        /// Executes every layout detail transformation. Template method.
        /// </summary>
        public void OnDynamicLayoutChanged() { OnDynamicLayoutChanged(DynamicLayout); }
        /// <summary>
        /// Resolves the panel's form designer root and runs the slot updates in a fixed order.
        /// Reordering must come last so that nodes created by the earlier steps are placed in
        /// definition order as well.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            // The cast expects the panel's form designer root to be a LayoutDefinitionRootNode.
            // Its UI elements child lists the slots the layout declares.
            LayoutDefinitionUIElementsNode layoutElements =
                ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).
                               GetChildByType<LayoutDefinitionUIElementsNode>();

            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);
            // Rebuilds the child order after every add and remove above has finished.
            ReorderContentNodes(layoutElements);
        }
        /// <summary>
        /// Takes out every IDynamicLayoutContentNode child and puts back only those whose
        /// LayoutSlotName matches a definition child, in the definition's order. A dynamic child
        /// whose slot no longer exists is therefore left out.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Find dynamic layout nodes.
            List<BaseDesignerNode> dynamicNodes = new List<BaseDesignerNode>();
            // The nodes are copied into a list first, so that removing them does not change the
            // collection being enumerated.
            foreach (BaseDesignerNode n in Children.Where(n => n is IDynamicLayoutContentNode))
                dynamicNodes.Add(n);
            // And delete them.
            Children.RemoveAll(dynamicNodes);

            // Now, let's insert them again in proper order.
            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                // Skips definition children with no matching slot node, for example a definition
                // type that got no slot. If two nodes share a slot name, only the first is kept
                // and the rest are dropped.
                BaseDesignerNode slotNode = dynamicNodes.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName);
                // Non-dynamic children stay in Children, so the reinserted slot nodes end up after
                // them.
                if (slotNode != null)
                    Children.Add(slotNode);
            }
        }
        #endregion

        #region Slots
        /// <summary>
        /// Candidate attributes come from the structure inference of the base object. With no base
        /// object, the list stays empty and pkAtt, datt and iatt stay null, so new variable nodes
        /// are inferred from the definition alone.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null;
            AbstractAttribute datt = null;
            AbstractAttribute iatt = null;

            KBObject baseKB = GetBaseKBObjectFromParent();
            if (baseKB != null)
            {
                candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKB).GetCandidateAttributes();
                // The significant attributes are looked up only when there is at least one
                // candidate; otherwise the three stay null.
                if (candidateAttributes != null && candidateAttributes.Count > 0)
                    GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
            }

            // Creates nodes only for slots that have none yet, so variable nodes the user has
            // already edited are kept.
            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

            // Runs after creation. New nodes carry slot names taken from the current definition,
            // so they survive, and only nodes whose slot vanished are removed.
            RemoveInvalidVariableNodes(layoutElements);
        }
        /// <summary>
        /// Adds a LayoutActionNode for each action slot that lacks one, then removes action nodes
        /// whose slot no longer exists in the definition.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // True when no existing LayoutActionNode uses this slot name, including when there
                // are no action nodes at all.
                if (Children.All(v => !(v is LayoutActionNode) || (v as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode ana = new LayoutActionNode(this, (FormDesignerPart)FormDesignerPart);
                    ana.LayoutSlotName = actionDefinition.InternalName;
                    // New action nodes take their initial properties from the action definition.
                    ana.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild(ana);
                }
            }

            // Can't delete nodes in GetChildrenByType loop, as it throws an exception.
            List<BaseDesignerNode> deletingNodes = new List<BaseDesignerNode>();
            // This is a deferred query over the definition's direct children and is re-evaluated
            // for each node tested below.
            IEnumerable<LayoutDefinitionActionNode> layoutActions = layoutElements.Children.
                Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

            foreach (LayoutActionNode ln in base.GetChildrenByType<LayoutActionNode>())
            {
                // A node whose slot name matches no action definition, for example after the
                // layout dropped that action, is marked for removal.
                if (layoutActions.Count(v => v.InternalName == ln.LayoutSlotName) == 0)
                {
                    deletingNodes.Add(ln);
                }
            }

            Children.RemoveAll(deletingNodes);
        }
        /// <summary>
        /// Works like the action sync: it adds a TextBlockNode per missing textblock slot, naming
        /// it after the slot, and removes textblock nodes whose slot is gone.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
                {
                    TextBlockNode textBlockNode = new TextBlockNode(this, (FormDesignerPart)FormDesignerPart);
                    textBlockNode.LayoutSlotName = txtDef.InternalName;
                    textBlockNode.CandidateInternalName = txtDef.InternalName;
                    AddNewChild(textBlockNode);
                }
            }

            // Can't delete nodes in GetChildrenByType loop, as it throws an exception.
            List<BaseDesignerNode> deletingNodes = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> layoutTextblocks = layoutElements.Children.
                Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);

            foreach (TextBlockNode tn in base.GetChildrenByType<TextBlockNode>())
            {
                // All is true when no textblock definition carries this node's slot name, which
                // also holds when the layout has no textblocks.
                if (layoutTextblocks.All(layoutNode => layoutNode.InternalName != tn.LayoutSlotName))
                {

                    deletingNodes.Add(tn as TextBlockNode);
                }
            }

            Children.RemoveAll(deletingNodes);
        }
        /// <summary>
        /// Adds a new AttributesNode for each attributes section on every call, without checking
        /// for an existing one, and fills it with one child per included attribute. Sections whose
        /// slot vanished are removed at the end.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode attsContainerNode = new AttributesNode(this, (FormDesignerPart)FormDesignerPart);

                attsContainerNode.CandidateInternalName = attsNodes.InternalName;
                attsContainerNode.LayoutSlotName = attsNodes.InternalName;
                AddNewChild(attsContainerNode);

                // Now, get reference object from parent in order to add attribute nodes.
                KBObject baseKB = GetBaseKBObjectFromParent();
                if (baseKB != null)
                {
                    IStructureInference si = ObjectStructureHelper.GetStructureInference(baseKB);
                    List<AbstractAttribute> candidateAttributes = si.GetCandidateAttributes();

                    #region Import Mode processing
                    // The section's import mode decides which candidates are used: all of them,
                    // only those not yet bound, or none.
                    IEnumerable<AbstractAttribute> attsToInclude = ExtractAttributesToInclude(candidateAttributes, attsNodes);
                    #endregion

                    VariableNode vn = null;
                    AttributeNode atn = null;
                    SDTVariableNode sdtn = null;

                    foreach (AbstractAttribute att in attsToInclude)
                    {
                        // The source depends only on the base object and DefaultSource, so it has
                        // the same value for every attribute in the loop.
                        DynamicLayoutVariableSourceEnum vSource = GetLayoutVariableSourceFromDataSource();

                        // The kind of child follows the source. A transaction with DefaultSource
                        // Attribute gives AttributeNode children, a data provider gives
                        // VariableNode children based on the attribute key, and an SDT gives
                        // SDTVariableNode children whose Field is the attribute name.
                        switch (vSource)
                        {
                            case DynamicLayoutVariableSourceEnum.Variable:
                                vn = new VariableNode(attsContainerNode, (FormDesignerPart)FormDesignerPart);
                                vn.CandidateInternalName = att.CandidateInternalName;
                                vn.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                vn.Visible = att.VisibleDefault;
                                attsContainerNode.AddNewChild(vn);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                sdtn = new SDTVariableNode(attsContainerNode, (FormDesignerPart)FormDesignerPart);
                                sdtn.CandidateInternalName = att.CandidateInternalName;
                                sdtn.Field = att.Name;
                                sdtn.Visible = att.VisibleDefault;
                                attsContainerNode.AddNewChild(sdtn);
                                break;
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                atn = new AttributeNode(attsContainerNode, (FormDesignerPart)FormDesignerPart);
                                atn.CandidateInternalName = att.CandidateInternalName;
                                atn.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                atn.Visible = att.VisibleDefault;
                                attsContainerNode.AddNewChild(atn);
                                break;
                            // Any other source value adds no child for this attribute.
                            default:
                                break;
                        }
                    }
                }
            }
            // Runs after the sections are added, so it only drops AttributesNode children whose
            // slot name no definition section carries.
            RemoveInvalidAttributesNodes(layoutElements);
        }
        /// <summary>
        /// Marks AttributesNode children whose LayoutSlotName matches no attributes section in the
        /// definition, then removes them together after the loop.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Can't delete nodes in GetChildrenByType loop, as it throws an exception.
            List<BaseDesignerNode> deletingNodes;
            var attsSections = layoutElements.Children.Where(v => v is LayoutDefinitionAttributesNode).Select(v => v as LayoutDefinitionAttributesNode);
            {
                deletingNodes = new List<BaseDesignerNode>();
                foreach (AttributesNode an in base.GetChildrenByType<AttributesNode>())
                {
                    if (attsSections.Count(v => v.InternalName == an.LayoutSlotName) == 0)
                        deletingNodes.Add(an);
                }
            }
            Children.RemoveAll(deletingNodes);
        }
        /// <summary>
        /// Adds a fresh ActionsNode per actions section on every call, named after the section. No
        /// removal step runs here.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode actionsDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode actionsNode = new ActionsNode(this, (FormDesignerPart)FormDesignerPart);
                actionsNode.CandidateInternalName = actionsDefinition.InternalName;
                actionsNode.LayoutSlotName = actionsDefinition.InternalName;
                AddNewChild(actionsNode);
            }
        }
        #endregion


        /// <summary>
        /// Create candidate attributes to include according to Import Mode.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            // Example: with Unused, if a variable node is based on attribute A and the candidates
            // are A and B, only B is returned.
            IEnumerable<AbstractAttribute> attsToInclude;

            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    attsToInclude = candidateAtts;
                    break;
                // Collects the attribute keys already bound by LayoutVariableNode children, either
                // directly through Attribute or through a BasedOn reference of type attribute.
                case AttributeImportInferenceEnum.Unused:
                    {
                        // Identify reference atts already being used (by attributes or variables);
                        BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                        foreach (LayoutVariableNode varNode in base.GetChildrenByType<LayoutVariableNode>())
                        {
                            if (varNode.Attribute != null)
                                usedAttsKeys.Add(varNode.Attribute.EntityKey);
                            // For variables based on attribute, test is based on reference, not the var itself.
                            if (varNode.BasedOn != null &&
                                varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                                usedAttsKeys.Add(varNode.BasedOn.ObjKey);
                        }
                        // The query is deferred and runs when the caller enumerates it. By then
                        // usedAttsKeys has been fully filled above.
                        attsToInclude = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                        break;
                    }
                // Any import mode other than All or Unused gives an empty set, so the section node
                // gets no children.
                default: // None by default.
                    attsToInclude = Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return attsToInclude;
        }

        /// <summary>
        /// Under a grid the grid's source wins, checked as BaseTrn, then DataProvider, then
        /// GridSDT, and this node's own fields are ignored. Otherwise this node's BaseTrn,
        /// DataProvider and BasedOnSDT are tried in that order. Null means no source is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode gridNode = this.Parent as BaseGridNode;
                if (gridNode.BaseTrn != null)
                    return gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model as KBModel);
                else if (gridNode.DataProvider != null)
                    return gridNode.DataProvider.GetKBObject(FormDesignerPart.Model as KBModel);
                else if (gridNode.GridSDT != null)
                    return gridNode.GridSDT.GetKBObject(FormDesignerPart.Model as KBModel);
                else
                    return null;
            }
            else if (this.BaseTrn != null)
                return this.BaseTrn.GetKBObject(FormDesignerPart.Model as KBModel);
            else if (this.DataProvider != null)
                return this.DataProvider.GetKBObject(FormDesignerPart.Model as KBModel);
            else if (this.BasedOnSDT != null)
                return this.BasedOnSDT.GetKBObject(FormDesignerPart.Model as KBModel);
            else
                return null;
        }
        /// <summary>
        /// Classifies the base object. With no object it defaults to BasedOnTransaction, so
        /// DefaultSource then picks the variable source.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject kbobject = this.GetBaseKBObjectFromParent();
            if (kbobject == null)
                return Datasource_Enum.BasedOnTransaction;
            // A procedure counts as a procedure data provider. Any other object type raises
            // SDPanelDesignerException with the object's name.
            if (kbobject is Transaction)
                return Datasource_Enum.BasedOnTransaction;
            else if (kbobject is DataProvider)
                return Datasource_Enum.BasedOnStandaloneDataProvider;
            else if (kbobject is SDT)
                return Datasource_Enum.BasedOnSDT;
            else if (kbobject is Procedure)
                return Datasource_Enum.BasedOnProcedureDataprovider;
            else
                throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, kbobject.Name));
        }
        #region Aux functions
        /// <summary>
        /// Marks LayoutVariableNode children whose slot name matches no variable definition and
        /// removes them after the loop. Nodes with an empty slot name match nothing and are removed
        /// as well.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Can't delete nodes in GetChildrenByType loop, as it throws an exception.
            List<BaseDesignerNode> deletingNodes;
            var varSections = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
            {
                deletingNodes = new List<BaseDesignerNode>();
                foreach (LayoutVariableNode vn in base.GetChildrenByType<LayoutVariableNode>())
                {
                    if (varSections.Count(v => v.InternalName == vn.LayoutSlotName) == 0)
                        deletingNodes.Add(vn);
                }
            }
            Children.RemoveAll(deletingNodes);
        }
        /// Generates corresponding variable nodes.
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes,
            LayoutDefinitionUIElementsNode layoutElements,
            AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            // One pass over the definition's variable slots. Only slots without a matching
            // LayoutVariableNode get a new node.
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (Children.All(v => !(v is LayoutVariableNode) || (v as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode vn = new LayoutVariableNode(this, FormDesignerPart as FormDesignerPart);
                    vn.LayoutSlotName = varDefinition.InternalName;
                    // Source is fixed when the node is created, from the same mapping used for
                    // attribute sections.
                    vn.Source = GetLayoutVariableSourceFromDataSource();
                    // Inference gets the PK, description and image attributes plus all candidates,
                    // together with the slot definition.
                    vn.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    AddNewChild(vn);
                }
            }
        }

        /// <summary>
        /// Maps the data source to the kind of variable node to create. A transaction keeps
        /// DefaultSource, a standalone or procedure data provider gives Variable, and an SDT gives
        /// SDT.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum layoutVarSource = DefaultSource;
            Datasource_Enum kbobjectType = GetSelectedSource();
            switch (kbobjectType)
            {
                case Datasource_Enum.BasedOnTransaction:
                    layoutVarSource = DefaultSource;
                    break;
                case Datasource_Enum.BasedOnStandaloneDataProvider:
                case Datasource_Enum.BasedOnProcedureDataprovider:
                    layoutVarSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.BasedOnSDT:
                    layoutVarSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                default:
                    break;
            }
            return layoutVarSource;
        }

        /// <summary>
        /// Gets PK, Description and Image default attributes, to be used for grid and details inference.
        /// </summary>
        /// <param name="candidateAttributes"></param>
        /// <param name="pkAtt"></param>
        /// <param name="datt"></param>
        /// <param name="iatt"></param>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            // The out values start at null so that callers can tell when no attribute qualified.
            pkAtt = null;
            datt = null;
            iatt = null;

            // PK is set only when exactly one candidate is a primary key. A composite key of two
            // attributes leaves pkAtt null.
            if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);

            // When several candidates are marked as description or image, the last one in list
            // order is kept.
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;
                if (att.IsImageAttribute)
                    iatt = att;
            }
        }
        #endregion
        #endregion

        #region ISDLayoutGenerator Members
        /// <summary>
        /// Builds the grid's XML from the layout panel: it selects the user region for the target
        /// layout and rewrites names, then returns the region's outer XML.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObjectReference dynamicRef = (KBObjectReference)DynamicLayout;

            //Get the layout
            KBObject gridRegion = dynamicRef.GetKBObject(FormDesignerPart.Model as KBModel);
            LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)gridRegion.Parts.Get<FormDesignerPart>().RootElement;
            // Picks the layout that matches layoutRoot's platform and orientation and returns its
            // user region node.
            XmlNode gridLayoutRoot = GetDynamicLayoutFormUserRegionRoot(gridRegion, layoutDefinitionRoot, layoutRoot);

            //Apply the transformation to the user region node
            ApplyGridTransformations(gridLayoutRoot, layoutDefinitionRoot, layoutRoot, s);

            return gridLayoutRoot.OuterXml;
        }
        /// <summary>
        /// Order of steps: grid-specific settings, variable name rewriting in custom properties,
        /// auxiliary variables, child slot transformations, and finally the control and event
        /// renaming that applies the prefixes.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            // Both maps are filled before any XML is touched, so the custom-property replacement
            // and the final renaming use the same names.
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            // The region must contain the grid element located by the definition root's
            // expression. Otherwise an exception names the layout and the expected grid control.
            XmlNode gridUserRegUIElementNode = (XmlNode)node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (gridUserRegUIElementNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

            // This path expects the parent to be a BaseGridNode, since it reads the grid's height,
            // names and type.
            BaseGridNode gridNode = this.Parent as BaseGridNode;
            //  set height.
            if (gridNode.ScrollHeight != "100%")
            {
                // Example: a ScrollHeight of "300px" is written as the region's height, while
                // "100%" leaves the layout's value as it is.
                SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);
            }
            //  set control name.
            gridUserRegUIElementNode.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");

            #region Default action - Double clicking grid row
            // The grid element gets the grid's DefaultAction event only when the grid allows a
            // default action.
            if (gridNode.ShouldGenerateDefaultAction()) //if grid node permit it
            {
                SDLayoutHelper.SetProperty(gridUserRegUIElementNode, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));
            }
            #endregion
            //  set Collection.
            if (gridNode.GridType == GridType_Enum.SDTGrid)
            {
                // Only SDT grids get a collection property, taken from the grid's SDT collection.
                SDLayoutHelper.SetProperty(gridUserRegUIElementNode, "collection", gridNode.GetSDTCollection());
            }
            #region Process custom properties
            // Custom properties are stored as text, so variable names inside them are replaced as
            // strings. This covers both the raw form and the XML-escaped form, where "&" is
            // written as "&amp;".
            XmlNode customPropertiesNode = gridUserRegUIElementNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
            if (customPropertiesNode != null)
            {
                StringBuilder sb = new StringBuilder(customPropertiesNode.Value);
                foreach (KeyValuePair<string, string> variableEntry in variableNameMap)
                {
                    sb.Replace(variableEntry.Key, variableEntry.Value);
                    // Example: the key "&Name" is also replaced in its escaped form "&amp;Name".
                    sb.Replace(variableEntry.Key.Replace("&", "&amp;"), variableEntry.Value.Replace("&", "&amp;"));
                }

                customPropertiesNode.Value = sb.ToString();
            }
            #endregion
            // The grid element is recorded as already rewritten. The list is passed on to the
            // auxiliary-variable and child transformations.
            modifiedNodes.Add(gridUserRegUIElementNode);
            #region Apply variable name transformation
            // Renames data bindings of auxiliary variables before the child slot nodes transform
            // their own parts of the region.
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            #endregion
            #region Apply children transformations
            ApplyChildrenTransformations(node, rootNode, layoutNode,
                modifiedNodes, layoutRoot, s);
            #endregion
            #region Apply object reference name transformation
            // Runs last, so the controlName and onClickEvent values set earlier are also matched
            // by the maps.
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
            #endregion
        }

        /// <summary>
        /// Each controlName found in the map gets its mapped value. Each element whose onClickEvent
        /// equals a layout event name gets this node's event name for that method. Because the
        /// expressions start with "//", they match across the whole owning document, not only under
        /// node.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            //  set control names
            foreach (KeyValuePair<string, string> controlNameEntry in controlNameMap)
            {
                // Example: with the entry Button1 → Products_Button1, every element with
                // controlName="Button1" gets the new name.
                foreach (XmlNode n in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", controlNameEntry.Key)))
                {
                    SDLayoutHelper.SetProperty(n, "controlName", controlNameEntry.Value);
                }
            }
            
            //  set events.
            foreach (LayoutDefinitionEventNode eventDefinitionNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                // The layout's event name is replaced by GetEventNameFromId of the definition's
                // MethodName, which ties the click to this node's generated method.
                foreach (XmlNode n in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventDefinitionNode.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(n, "onClickEvent", GetEventNameFromId(eventDefinitionNode.MethodName));
                }
            }
        }

        /// <summary>
        /// For each auxiliary variable, data elements under node bound to "&amp;Name" are rebound
        /// to "&amp;" plus this node's name for that variable id and are added to modifiedNodes.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            IEnumerable<Variable> vars = GetAuxiliarVariables(rootNode);
            foreach (Variable var in vars)
            {
                //Apply the transformation
                foreach (XmlNode n in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", var.Name)))
                {
                    n.Attributes["attribute"].Value = "&" + GetVariableNameFromId(var.Name);
                    modifiedNodes.Add(n);
                }
            }
        }
        /// <summary>
        /// Each IDynamicLayoutContentNode child rewrites its own slot in the region, in the current
        /// child order.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {

            foreach (IDynamicLayoutContentNode childNode in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                childNode.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }
        /// <summary>
        /// Non-grid layouts use the detail path.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }
        /// <summary>
        /// Same flow as GetGridLayout but without the grid-specific steps.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObjectReference dynamicRef = (KBObjectReference)DynamicLayout;

            //Get the layout
            KBObject gridRegion = dynamicRef.GetKBObject(FormDesignerPart.Model as KBModel);
            LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)gridRegion.Parts.Get<FormDesignerPart>().RootElement;
            // The returned node belongs to a fresh document built from the panel, so the rewrites
            // below do not change the panel itself.
            XmlNode gridLayoutRoot = GetDynamicLayoutFormUserRegionRoot(gridRegion, layoutDefinitionRoot, layoutRoot);

            //Apply the transformation to the user region node
            ApplyDetailTransformations(gridLayoutRoot, layoutDefinitionRoot, layoutRoot, s);

            return gridLayoutRoot.OuterXml;
        }
        /// <summary>
        /// The same renaming as the grid path without the grid element, height, default action,
        /// collection or custom properties. The maps are built first, auxiliary variables are
        /// renamed next, then the children, then controls and events.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string,string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string,string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            List<XmlNode> modifiedNodes = new List<XmlNode>();

            //Apply the transformation to the variables
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot,s);
            //Apply the transformation to the controls
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }
        
        /// <summary>
        /// Serializes the panel's pattern element under a new "detail" root element. Each call
        /// gives an independent XmlDocument.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel gridRegion = layout as SDPanel;
            XmlDocument resultDoc = new XmlDocument();
            XmlElement detailXml = (XmlElement)resultDoc.CreateElement("detail");
            gridRegion.PatternPart.PanelElement.ToXml(detailXml, Packages.Patterns.Objects.SerializationFormat.Component);
            resultDoc.AppendChild(detailXml);
            return resultDoc;
        }

        /// <summary>
        /// Get the detail layout region from the given layout.
        /// </summary>
        /// <param name="layout">Dynamic layout passed by reference.</param>
        /// <returns>Root node</returns>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, LayoutDefinitionRootNode definitionRoot, XmlNode layoutRoot)
        {
            // A missing Platform or Orientation on the target root leaves that value null, and a
            // null value does not constrain the choice.
            string platform = layoutRoot.Attributes["Platform"] != null ? layoutRoot.Attributes["Platform"].Value : null;
            string orientation = layoutRoot.Attributes["Orientation"] != null ? layoutRoot.Attributes["Orientation"].Value : null;

            // The layout is serialized again here, so each call works on its own copy.
            XmlDocument doc = GetDynamicLayoutFrom(layout);
            // The first layout in document order is the fallback when no layout passes the checks
            // below.
            XmlNode resultNode = doc.SelectSingleNode("//layout");
            XmlNodeList list = doc.SelectNodes("//layout");

            // Each layout that passes overwrites resultNode, so the last matching layout wins.
            // Example: for a target with only Platform P, a later layout with no Platform
            // attribute beats an earlier one with Platform P.
            foreach (XmlNode node in list)
            {
                string strPlatform = node.Attributes["Platform"] != null ? node.Attributes["Platform"].Value : null;
                string strOrientation = node.Attributes["Orientation"] != null ? node.Attributes["Orientation"].Value : null;

                bool isValidLayout = true;
                if (platform != null && strPlatform != null)
                {
                    isValidLayout = isValidLayout && (strPlatform == platform);
                }

                if (orientation != null && strOrientation != null)
                {
                    isValidLayout = isValidLayout && (strOrientation == orientation);
                }

                if (isValidLayout)
                    resultNode = node;
            }

            // The chosen layout's user region, found by the definition root's expression, is what
            // gets rewritten and emitted.
            return (XmlNode)resultNode.SelectSingleNode(definitionRoot.UserRegionXpathSearchExpression);
        }
        /// <summary>
        /// Get auxiliar variables
        /// </summary>
        /// <param name="layoutRootNode">Layout root node</param>
        /// <returns>Auxiliar variables of the layout</returns>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            IEnumerable<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
            return (((layoutRootNode as BaseDesignerRootNode).FormDesignerPart.KBObject as SDPanel).GetPart()).Variables.Where(
                var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        /// <summary>
        /// Any change to DynamicLayout to a reference rebuilds the slot children. True is returned
        /// for every property and value.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout" && value is KBObjectReference)
            {
                OnDynamicLayoutChanged(value as KBObjectReference);
            }
            return true;
        }

        #region IAPI'S
        /// <summary>
        /// Gets all the methods contained in the root node, adds the Namespace prefix for each control and event method
        /// </summary>
        /// <returns></returns>
        public Dictionary<string,string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> returnDictionary = new Dictionary<string, string>();
            // Only methods whose InternalId the parent defines are mapped, so layout events the
            // parent lacks keep their names.
            IDictionary<string,MethodDefAttribute> validMethodNames = Parent.GetMethodDefinitionDictionary();

            //      Parse actions, and find out which ones are to be implemented
            foreach(MethodDefAttribute methodDef in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                if (validMethodNames.ContainsKey(methodDef.InternalId))
                {
                    returnDictionary.Add(layoutRootNode.GetEventNameFromId(methodDef.InternalId), Parent.GetEventNameFromId(methodDef.InternalId));
                }
            }


            // Add dynamic methods of this node
            foreach (MethodDefAttribute methodDef in GetDynamicMethods())
            {
                // The layout's event definition for this method supplies the name used inside the
                // layout's code.
                LayoutDefinitionEventNode node = layoutRootNode.GetLayoutDefinitionEventNode(methodDef.InternalId);
                returnDictionary.Add(node.GetEventNameFromId("Event"), 
                    this.GetEventNameFromId(methodDef.InternalId));
            }

            return returnDictionary;
        }
        
        /// <summary>
        /// Parses controls and variables and gets methos name and variables replacement
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string,string> controlNameMap, Dictionary<string,string> variableNameMap)
        {
            //  Get controls 
            SDPanel sdPanel  = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
            LayoutDefinitionRootNode layoutRootNode = sdPanel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            // For grids, first control is the grid:
            if (this.Parent is BaseGridNode)
            {
                // The grid control is mapped first, so the fallback below does not give it a
                // prefixed name.
                controlNameMap.Add(layoutRootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            }
            LayoutDefinitionUIElementsNode  layoutNode = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            // Each slot child adds the controls and variables it renders, mapping them to its own
            // generated names.
            foreach (IDynamicLayoutContentNode n in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                n.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }

            //  Get variables
            foreach(Variable varNode in GetAuxiliarVariables(layoutRootNode))
            {
                // The indexer overwrites any entry a child added for the same variable. Example:
                // "&Total" maps to "&" plus the name produced for id Total.
                variableNameMap["&" + varNode.Name] = "&" + GetVariableNameFromId(varNode.Name);
            }

            //Search for controls on the custom type method..
            foreach (XmlNode controlNode in GetDynamicLayoutFrom(sdPanel).
                SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                // Controls that no earlier step mapped get the grid's or this node's InternalName
                // as a prefix. Example: under a grid named Products, "Button1" becomes
                // "Products_Button1". Elements with an empty controlName are not selected.
                if (!(controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value)))
                {
                    controlNameMap[controlNode.Attributes["controlName"].Value] =
                        (this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName) + "_" + controlNode.Attributes["controlName"].Value;
                }
            }

        }
        #endregion
        #endregion
        #endregion
        #region IGetCommands
        /// <summary>
        /// Inside a grid only opening the layout is offered, because the grid's own layout takes
        /// over there.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Layout change is only offered outside grids.
            if (!(Parent is BaseGridNode))
            {
                yield return new CommandChangeLayout();
            }
            yield return new CommandOpenLayout();
        }
        #endregion

        #region GetSupportChildsTypes

        /// <summary>
        /// No child types can be added by the user, so children come only from the slot sync.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }
        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Produces one method definition per event the layout defines, copying its name, type and
        /// visibility. The final event name pattern is resolved through the control and variable
        /// maps.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {

            ICollection<MethodDefAttribute> result = new BaseCollection<MethodDefAttribute>();
            LayoutDefinitionUIElementsNode uiElementNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)uiElementNode.FormDesignerPart.RootElement;
            KBObject kbObject = uiElementNode.FormDesignerPart.KBObject;

            XmlDocument doc = new XmlDocument();
            XmlElement xmlDetail = doc.CreateElement("detail");
            (kbObject as SDPanel).PatternPart.PanelElement.ToXml(xmlDetail, Packages.Patterns.Objects.SerializationFormat.Component);
            doc.AppendChild(xmlDetail);


            //Get the transformation
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            // The maps are needed to turn each layout event's name pattern into the name used in
            // this node.
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            foreach (LayoutDefinitionEventNode eventDefinitionNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute mt = new MethodDefAttribute(eventDefinitionNode.MethodName, eventDefinitionNode.MethodType, eventDefinitionNode.MethodVisibilityTypeEnum,
                    eventDefinitionNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
                result.Add(mt);
            }
            return result;
        }
        /// <summary>
        /// Looks up the layout event definition by the method's InternalId and returns its
        /// user-written code, rewritten with the maps for this node.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string internalId = method.InternalId;
            LayoutDefinitionUIElementsNode n = GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode evntDefinition = (n.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(internalId) as LayoutDefinitionEventNode;

            return GetMappedSource(evntDefinition.GetUserDefinedEventSource(), n);
        }
        /// <summary>
        /// The layout root's standard event source for the given id, rewritten in the same way. A
        /// null source is returned as null.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode uielementsNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)(uielementsNode.FormDesignerPart as FormDesignerPart).RootElement;

            return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId),
                uielementsNode);
        }

        /// <summary>
        /// Converts the given source code with the layout into a valid source code for the current node using the 
        /// transformation maps build from the layout.
        /// </summary>
        /// <param name="layoutSource"></param>
        /// <param name="layoutElements"></param>
        /// <returns></returns>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            // Null source, for example an event with no code, gives null rather than an empty
            // string.
            if (layoutSource == null)
                return null; 
            
            KBObject kbobject = layoutElements.FormDesignerPart.KBObject;
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)(layoutElements.FormDesignerPart as FormDesignerPart).RootElement;

            GetDynamicLayoutFrom(kbobject);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            // All three maps are rebuilt on every call from the current children and layout, so
            // the source reflects the present slot setup.
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            // Three regex passes follow, each handing matches to a ControlMatchEvaluator built
            // over one map: whole words for controls, "&" identifiers plus at most one trailing
            // non-word character for variables, and quoted names after "Do" for methods.
            Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap(rootNode);

            // Controls
            layoutSource = Regex.Replace(layoutSource, @"\b(\w+)\b", new ControlMatchEvaluator(controlNameMap).Evaluator);

            // Attributes and variables 
            layoutSource = Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

            // Hardcoded and local delimited method names:
            layoutSource = Regex.Replace(layoutSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            // Runtime empty calls & events without attributes.
            layoutSource = RemoveUnneededSlots(layoutSource);

            return layoutSource;
        }

        // Used to call Runtime empty slots (such as load & refresh) & ignore events without attributes.
        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion

        #region IVariablesGenerator Members
        /// <summary>
        /// Declares one protected variable per auxiliary layout variable. The doubled braces keep a
        /// literal "{InternalName}", so Total gives the pattern "{InternalName}_Total".
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> result = new List<VariableDefAttribute>();
            foreach (Variable var in GetAuxiliarVariables(
                ((KBObjectReference)DynamicLayout).GetKBObject(FormDesignerPart.Model as KBModel).
                Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode))
            {
                result.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Protected, 
                    string.Format("{{InternalName}}_{0}", var.Name), false));
            }
            return result; 
        }
        /// <summary>
        /// Yields a clone of each auxiliary layout variable into varPart, and one SDT-typed
        /// variable when BasedOnSDT is set. Since this is an iterator, nothing runs until the
        /// caller enumerates it.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (Variable auxVar in GetAuxiliarVariables(
                ((KBObjectReference)DynamicLayout).GetKBObject(FormDesignerPart.Model as KBModel).
                Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode))
            {
                // Cloning into varPart lets the copy belong to the target variables part while
                // keeping the layout's definition.
                Variable var = auxVar.Clone(varPart);

                yield return new FormVariable(var, var.Name);
            }

            if (this.BasedOnSDT != null) 
            {
                Variable sdtVar = new Variable(varPart);
                SDT basedOnSDT = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model as KBModel) as SDT;
                // The variable's custom type is built from the referenced SDT. It is yielded under
                // the "SDTVariable" id that the class-level VariableDef declares.
                sdtVar.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(basedOnSDT, eDBType.GX_SDT));

                yield return new FormVariable(sdtVar, "SDTVariable");
            }
        }
        /// <summary>
        /// The final name of the SDT variable, resolved through its declared id.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        #endregion

        #region ICanDeleteChild Members

        /// <summary>
        /// Only variable nodes without a slot name may be deleted. Slot-bound children belong to
        /// the layout sync, which re-creates them.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }

        #endregion
        #region Helper functions

        #region IDynamicMethodsGenenerator Members

        public override int GetHelpPageId()
        {
            return 20896;
        }
        #endregion
        /// <summary>
        /// Resolves DynamicLayout to its panel and returns the UI elements child of that panel's
        /// layout definition root. Event and method lookups use it as their entry point.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            KBObjectReference dynamicRef = (KBObjectReference)DynamicLayout;
            //Get the layout
            KBObject gridRegion = dynamicRef.GetKBObject(FormDesignerPart.Model as KBModel);
            LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)((FormDesignerPart)gridRegion.Parts.Get<FormDesignerPart>()).RootElement;
            return layoutDefinitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
        }
        #endregion
    }
}
