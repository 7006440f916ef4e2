/*
 * Keeps a designer node's children in step with the slots of a referenced layout panel, and turns
 * that panel into generated layout XML, event source and variables for the panel that holds the
 * node. OnDynamicLayoutChanged reads the UI elements of the panel named by DynamicLayout. It adds
 * slot nodes for variables, actions, textblocks, attribute sections and action sections, drops
 * variable, action and textblock nodes whose slot is gone, and then reorders the slot children to
 * follow the layout. Candidate attributes come from a base object: the parent grid's source under
 * a BaseGridNode, otherwise this node's own properties. At generation time
 * GetControlsAndVariablesTransformationMap builds old-to-new name maps, which the XML
 * transformations and GetMappedSource's rewriting of event code both apply. The update and
 * generation paths dereference DynamicLayout without a null check, so it must be set before they
 * run.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Layout", ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.SCOPED_BY_CALLER, "{InternalName}_SDT", true)]

    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        /// <summary>
        /// Shows the referenced layout's name, for example "Content (OrderCard)" for a layout named
        /// OrderCard. It falls back to InternalName while DynamicLayout is null, so it is the one
        /// member here that works before a layout is chosen.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return (DynamicLayout != null) ? "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")" : InternalName;
            }
        }

        #region Properties

        /// <summary>
        /// The SDPanel whose layout definition drives this node's slots and all generated output.
        /// It is marked read-only for property editors, and every path except InternalCaption
        /// dereferences it without a null check.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.DirectReferenceToPart)]
        public KBObjectReference DynamicLayout { get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); } set { SetPropertyValue("DynamicLayout", value); } }

        /// <summary>
        /// Slot source used when the base object is a transaction or no base object is found (see
        /// GetLayoutVariableSourceFromDataSource). IsVisibleProperty hides it in every case.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        public DynamicLayoutVariableSourceEnum DefaultSource { get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); } set { SetPropertyValue("DefaultSource", value); } }

        /// <summary>
        /// First of this node's three alternative base objects. GetBaseKBObjectFromParent tries
        /// BaseTrn, then DataProvider, then BasedOnSDT, and uses the first that is set. All three
        /// are ignored when the parent is a BaseGridNode, and hidden when the parent is a
        /// LayoutGridNode.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn { get { return GetPropertyValue<KBObjectReference>("BaseTrn"); } set { SetPropertyValue("BaseTrn", value); } }
        
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider { get { return GetPropertyValue<KBObjectReference>("DataProvider"); } set { SetPropertyValue("DataProvider", value); } }

        /// <summary>
        /// Besides serving as a base object, a non-null value makes GetVariables also emit the
        /// SDTVariable typed by this SDT.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT { get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); } set { SetPropertyValue("BasedOnSDT", value); } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Any property not named in the switch stays visible. The three base-object properties
            // are hidden only under a LayoutGridNode parent and otherwise fall through to true.
            switch (propertyName)
            {
                case "BaseTrn":
                case "BasedOnSDT":
                case "DataProvider":
                    if (Parent is LayoutGridNode) return false;
                    break;

                case "DefaultSource":
                    return false;
            }

            return true;
        }      

        #endregion

        #region Dynamic Layout Changed
        /// <summary>
        /// Re-syncs the children with the layout's UI elements. Variable, action and textblock
        /// slots are added where missing and pruned where their slot is gone. Attribute and action
        /// sections are appended as new nodes on every call, without looking for existing ones.
        /// Variable slots are touched only when a base object with candidate attributes exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDynamicLayoutChanged()
        {
            LayoutDefinitionUIElementsNode layoutElements;

            // The cast requires the panel's FormDesignerPart root to be a
            // LayoutDefinitionRootNode, or it throws InvalidCastException.
            layoutElements = ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);
            // Runs last, so the nodes appended by the steps above are moved into the layout's
            // element order instead of staying at the end.
            ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Takes every IDynamicLayoutContentNode out of Children and appends them again in the
        /// order of the layout's elements. Children that are not slot nodes stay where they were,
        /// ahead of the re-added slots. A slot whose LayoutSlotName matches no element is not put
        /// back, so it leaves Children. Example: elements Title, Name, Save and slots Save, Name,
        /// Old give Name then Save, with Old dropped and Title skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> dynamicLayoutCandidates;

            //First, backup the nodes
            IEnumerator<BaseDesignerNode> enumerator = (from n in Children where n is IDynamicLayoutContentNode select n).GetEnumerator();

            dynamicLayoutCandidates = new List<BaseDesignerNode>();

            while (enumerator.MoveNext())
            {
                BaseDesignerNode dynamicNode = enumerator.Current;

                if (dynamicNode is IDynamicLayoutContentNode)
                    dynamicLayoutCandidates.Add(dynamicNode);
            }

            // The removed nodes survive only in dynamicLayoutCandidates. Removing first is what
            // lets Add place them in the new order.
            Children.RemoveAll(dynamicLayoutCandidates);
            // The layout's element order becomes the new order of the slot children.
            enumerator = layoutElements.Children.GetEnumerator();

            while (enumerator.MoveNext())
            {
                BaseDesignerNode layoutDefinitionNode = enumerator.Current;
                // Every template element adds one entry when a slot node has a matching
                // LayoutSlotName; elements with no matching node are skipped.
                BaseDesignerNode matchingNode = dynamicLayoutCandidates.FirstOrDefault(n => ((IDynamicLayoutContentNode)n).LayoutSlotName == layoutDefinitionNode.InternalName);

                if (matchingNode != null)
                    Children.Add(matchingNode);
            }
        }

        /// <summary>
        /// Runs only when a base object is found and it yields at least one candidate attribute.
        /// Otherwise no variable slot is added or pruned, even if the layout no longer has a slot's
        /// variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject baseKBObject = GetBaseKBObjectFromParent();

            if (baseKBObject != null)
            {
                List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();

                if (candidateAttributes != null && candidateAttributes.Count > 0)
                {
                    AbstractAttribute pkAtt;
                    AbstractAttribute datt;
                    AbstractAttribute iatt;

                    // The single primary key, description and image attributes are passed to
                    // InferPropertiesFromDatasource for every new variable slot.
                    GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);

                    UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

                    // Pruning comes after adding, so a slot created in this pass always has a
                    // matching layout variable and is kept.
                    RemoveInvalidVariableNodes(layoutElements);
                }
            }
        }

        /// <summary>
        /// Two passes. The first creates a LayoutActionNode for each layout action whose name no
        /// existing action node carries as LayoutSlotName, and copies properties from the
        /// definition. The second collects action nodes whose slot name no layout action has and
        /// removes them after the walk. Matched nodes are left as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            IEnumerable<LayoutDefinitionActionNode> actions;
            List<BaseDesignerNode> layoutActions;

            //Add actions that are in the layout file but have no node yet.
            using (IEnumerator<LayoutDefinitionActionNode> enumerator = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    LayoutDefinitionActionNode actionDefinition = enumerator.Current;

                    // All is true on an empty Children, so on a first sync every layout action
                    // gets a node.
                    if (Children.All(tv => !(tv is LayoutActionNode) || ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
                    {
                        LayoutActionNode action;

                        action = new LayoutActionNode(this, FormDesignerPart);
                        action.LayoutSlotName = actionDefinition.InternalName;
                        // Properties are inferred from the definition only when the node is
                        // created. A slot that already exists keeps its current values on later
                        // syncs.
                        action.InferPropertiesFromLayout(actionDefinition);

                        this.AddNewChild(action);
                    }
                }
            }

            layoutActions = new List<BaseDesignerNode>();

            // The query is deferred, so each Count below walks layoutElements.Children again. Cost
            // grows with the number of actions times the number of action nodes.
            actions = from v in layoutElements.Children where v is LayoutDefinitionActionNode select v as LayoutDefinitionActionNode;

            //Delete actions that do not have match.
            using (IEnumerator<LayoutActionNode> enumerator = base.GetChildrenByType<LayoutActionNode>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    LayoutActionNode var = enumerator.Current;

                    if (actions.Count(v => v.InternalName == var.LayoutSlotName) == 0)
                        layoutActions.Add(var);
                }
            }

            // Removal waits until enumeration is done, so Children is not changed while
            // GetChildrenByType is still being walked.
            Children.RemoveAll(layoutActions);
        }

        /// <summary>
        /// Same add-then-prune pattern as the action slots, for textblocks. A new TextBlockNode
        /// gets the element's name as both slot name and candidate internal name, and no property
        /// inference from the definition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            IEnumerable<LayoutDefinitionTextblockNode> actions;
            List<BaseDesignerNode> layoutActions;

            //Add textblocks that are in the layout file but have no node yet.
            using (IEnumerator<LayoutDefinitionTextblockNode> enumerator = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    LayoutDefinitionTextblockNode txt = enumerator.Current;

                    if (Children.All(layoutNode => !(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != txt.InternalName))
                    {
                        TextBlockNode action;

                        action = new TextBlockNode(this, FormDesignerPart);
                        action.LayoutSlotName = txt.InternalName;
                        action.CandidateInternalName = txt.InternalName;
                        this.AddNewChild(action);
                    }
                }
            }

            layoutActions = new List<BaseDesignerNode>();

            actions = from v in layoutElements.Children where v is LayoutDefinitionTextblockNode select v as LayoutDefinitionTextblockNode;

            //Delete textblocks that do not have match.
            using (IEnumerator<TextBlockNode> enumerator = base.GetChildrenByType<TextBlockNode>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TextBlockNode var = enumerator.Current;

                    if (actions.Count(v => v.InternalName == var.LayoutSlotName) == 0)
                        layoutActions.Add(var);
                }
            }

            Children.RemoveAll(layoutActions);
        }


        /// <summary>
        /// Appends, for each attributes section in the layout, a new AttributesNode named after the
        /// section. It fills that node with one child per attribute chosen by
        /// ExtractAttributesToInclude. The child kind follows the data source: AttributeNode for
        /// Attribute, VariableNode for Variable, SDTVariableNode for SDT. With no base object, no
        /// section nodes are added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject structuredKBObject = GetBaseKBObjectFromParent();

            if (structuredKBObject != null)
            {
                List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(structuredKBObject).GetCandidateAttributes();

                using (IEnumerator<LayoutDefinitionAttributesNode> enumerator = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        LayoutDefinitionAttributesNode attsNodes = enumerator.Current;

                        // A fresh section node is appended on every call, whether or not a node
                        // for this section already exists.
                        AttributesNode attsNode = new AttributesNode(this, FormDesignerPart);
                        attsNode.CandidateInternalName = attsNodes.InternalName;
                        attsNode.LayoutSlotName = attsNodes.InternalName;

                        this.AddNewChild(attsNode);

                        // Under the Unused rule, the used keys come from this node's
                        // LayoutVariableNode children, so the attributes already placed in
                        // variable slots are left out of the section.
                        foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAttributes, attsNodes))
                        {
                            // Evaluated once per attribute. Each call resolves the base object
                            // again and throws SDPanelDesignerException when that object is none
                            // of the supported kinds. A source value outside the three cases adds
                            // no child for the attribute.
                            switch (GetLayoutVariableSourceFromDataSource())
                            {
                                case DynamicLayoutVariableSourceEnum.Attribute:
                                    AttributeNode attNode = new AttributeNode(attsNode, FormDesignerPart);
                                    attNode.CandidateInternalName = att.CandidateInternalName;
                                    // Attribute and Variable children refer to the attribute by
                                    // its object key, whereas the SDT child at the SDT case refers
                                    // to the field by the attribute's Name.
                                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                    attNode.Visible = att.VisibleDefault;
                                    attsNode.AddNewChild(attNode);
                                    break;

                                case DynamicLayoutVariableSourceEnum.Variable:
                                    VariableNode var = new VariableNode(attsNode, FormDesignerPart);
                                    var.CandidateInternalName = att.CandidateInternalName;
                                    var.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                    var.Visible = att.VisibleDefault;
                                    attsNode.AddNewChild(var);
                                    break;

                                case DynamicLayoutVariableSourceEnum.SDT:
                                    SDTVariableNode sdtVar = new SDTVariableNode(attsNode, FormDesignerPart);
                                    sdtVar.CandidateInternalName = att.CandidateInternalName;
                                    sdtVar.Field = att.Name;
                                    sdtVar.Visible = att.VisibleDefault;
                                    attsNode.AddNewChild(sdtVar);
                                    break;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Appends one empty ActionsNode per actions section of the layout, with candidate name and
        /// slot name both set to the section's InternalName. Like attribute sections, these are
        /// added on every call without a check for existing ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            using (IEnumerator<LayoutDefinitionActionsNode> enumerator = layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    LayoutDefinitionActionsNode actNodes = enumerator.Current;
                    ActionsNode actsNode = new ActionsNode(this, FormDesignerPart);
                    actsNode.CandidateInternalName = actNodes.InternalName;
                    actsNode.LayoutSlotName = actNodes.InternalName;
                    AddNewChild(actsNode);
                }
            }
        }

        #endregion

        #region Utility Methods
        /// <summary>
        /// Chooses the candidate attributes for one attributes section by its
        /// AttributeImportInference. All returns the whole list. Unused drops attributes already
        /// bound to a variable slot. None and any other value return an empty sequence. Example:
        /// candidates Id, Name and Photo with a slot bound to attribute Name give Id and Photo
        /// under Unused.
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
                    {
                        //filter atts out that already are on slots.
                        BaseCollection<EntityKey> usedAttsKeys;

                        usedAttsKeys = new BaseCollection<EntityKey>();

                        // A slot counts as using an attribute either through its direct Attribute
                        // reference or through a BasedOn that points to an attribute, so both keys
                        // go into usedAttsKeys.
                        using (IEnumerator<LayoutVariableNode> enumerator = base.GetChildrenByType<LayoutVariableNode>().GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                LayoutVariableNode varNode = enumerator.Current;

                                if (varNode.Attribute != null)
                                    usedAttsKeys.Add(varNode.Attribute.EntityKey);

                                if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                                    usedAttsKeys.Add(varNode.BasedOn.ObjKey);
                            }
                        }

                        // Deferred query. usedAttsKeys is read when the caller enumerates the
                        // result, which happens right away in UpdateAttributesSectionsInLayout's
                        // foreach.
                        atts = from att in candidateAtts where !usedAttsKeys.Contains(att.BasedOn.ObjKey) select att;
                    }
                    break;

                case AttributeImportInferenceEnum.None:
                default:
                    atts = Enumerable.Empty<AbstractAttribute>();
                    break;
            }

            return atts;
        }

        /// <summary>
        /// Resolves the object whose structure supplies the candidate attributes. Under a
        /// BaseGridNode parent only the grid's BaseTrn, DataProvider and GridSDT are tried, in that
        /// order, and this node's properties are ignored. Elsewhere this node's BaseTrn,
        /// DataProvider and BasedOnSDT are tried in the same order. Null means none is set: the
        /// update methods then skip inference, and GetSelectedSource treats it as a transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public KBObject GetBaseKBObjectFromParent()
        {
            //If get from grid
            BaseGridNode gridParent;

            gridParent = Parent as BaseGridNode;

            if (gridParent != null)
            {
                if (gridParent.BaseTrn != null)
                    return gridParent.BaseTrn.GetKBObject(FormDesignerPart.Model);

                if (gridParent.DataProvider != null)
                    return gridParent.DataProvider.GetKBObject(FormDesignerPart.Model);

                if (gridParent.GridSDT != null)
                    return gridParent.GridSDT.GetKBObject(FormDesignerPart.Model);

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
        /// Maps the base object's kind to a Datasource_Enum. No base object counts as TRANSACTION.
        /// DataProvider, SDT, Transaction and Procedure each have a value. Any other kind throws
        /// SDPanelDesignerException carrying the object's name, and that exception reaches every
        /// caller of GetLayoutVariableSourceFromDataSource.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseKbObject;

            baseKbObject = GetBaseKBObjectFromParent();

            if (baseKbObject == null)
                return Datasource_Enum.TRANSACTION;

            if (baseKbObject is DataProvider)
                return Datasource_Enum.DATAPROVIDER;

            if (baseKbObject is SDT)
                return Datasource_Enum.SDT;

            if (baseKbObject is Transaction)
                return Datasource_Enum.TRANSACTION;

            if (baseKbObject is Procedure)
                return Datasource_Enum.PROCEDURE_RECORDS_COLLECTION;

            throw new SDPanelDesignerException(String.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKbObject.Name));
        }


        /// <summary>
        /// Collects each LayoutVariableNode whose LayoutSlotName matches no variable element in the
        /// layout, then removes them after the walk so Children is not changed during enumeration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> nodesToBeDeleted;

            IEnumerator<LayoutVariableNode> enumerator;

            enumerator = base.GetChildrenByType<LayoutVariableNode>().GetEnumerator();

            nodesToBeDeleted = new List<BaseDesignerNode>();

            while (enumerator.MoveNext())
            {
                LayoutVariableNode nodeToPotentiallyDelete = enumerator.Current;

                // The variable elements are filtered again for every node, so cost grows with the
                // number of nodes times the number of elements.
                if (layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().Where(v => v.InternalName == nodeToPotentiallyDelete.LayoutSlotName).Count() == 0)
                    nodesToBeDeleted.Add(nodeToPotentiallyDelete);
            }

            Children.RemoveAll(nodesToBeDeleted);
        }

        /// <summary>
        /// Adds a LayoutVariableNode for each layout variable that no existing variable slot
        /// claims. Source is assigned before InferPropertiesFromDatasource is called, with the key,
        /// description and image attributes and the slot's definition. Slots that already exist are
        /// not re-inferred.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            using (IEnumerator<LayoutDefinitionVariableNode> enumerator = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    LayoutDefinitionVariableNode varDefinition = enumerator.Current;

                    //If true, it means that the variable does not exists anymore
                    if (Children.All(tv => !(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
                    {
                        LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
                        var.LayoutSlotName = varDefinition.InternalName;
                        var.Source = GetLayoutVariableSourceFromDataSource();
                        var.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                        AddNewChild(var);
                    }
                }
            }
        }

        /// <summary>
        /// Data provider and procedure sources give Variable slots, and SDT gives SDT slots. A
        /// transaction, which also covers the case of no base object, falls back to DefaultSource.
        /// It can throw through GetSelectedSource.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum layoutVariableSourceEnum;

            switch (GetSelectedSource())
            {
                case Datasource_Enum.DATAPROVIDER:
                case Datasource_Enum.PROCEDURE_RECORDS_COLLECTION:
                    layoutVariableSourceEnum = DynamicLayoutVariableSourceEnum.Variable;
                    break;

                case Datasource_Enum.SDT:
                    layoutVariableSourceEnum = DynamicLayoutVariableSourceEnum.SDT;
                    break;

                case Datasource_Enum.TRANSACTION:
                default:
                    layoutVariableSourceEnum = DefaultSource;
                    break;
            }

            return layoutVariableSourceEnum;
        }

        #endregion

        /// <summary>
        /// pkAtt is set only when exactly one candidate is a primary key, so a compound key leaves
        /// it null. datt and iatt take the last description and image attribute in list order.
        /// Example: keys A and B give a null pkAtt, and description flags on C and then D give datt
        /// = D. All three stay null for an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;

            if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);

            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;

                if (att.IsImageAttribute)
                    iatt = att;
            }
        }

        #region Grid Layout
        /// <summary>
        /// Loads the referenced panel and takes the user region of the layout that best matches
        /// layoutRoot's platform and orientation. It applies the grid renaming and returns the
        /// region as XML text. The region belongs to a document built fresh by
        /// GetDynamicLayoutFrom, so the in-place edits do not change the panel object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject wc;
            LayoutDefinitionRootNode rootNode;
            XmlNode node;

            wc = DynamicLayout.GetKBObject(FormDesignerPart.Model);

            rootNode = (LayoutDefinitionRootNode)(wc).Parts.Get<FormDesignerPart>().RootElement;
            node = GetDynamicLayoutFormUserRegionRoot(wc, rootNode, layoutRoot);

            ApplyGridTransformations(node, rootNode, layoutRoot, s);

            return node.OuterXml;
        }

        /// <summary>
        /// Renames the grid control to the parent grid's name and sets defaultAction and the SDT
        /// collection when the grid calls for them. It rewrites variable names in the grid's custom
        /// properties, then runs the shared auxiliary-variable, child and control/event renaming.
        /// It needs a BaseGridNode parent and a grid element in node matching
        /// GridXpathSearchExpression, and throws SDPanelDesignerException when that element is
        /// missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {

            LayoutDefinitionUIElementsNode layoutNode;
            List<XmlNode> modifiedNodes;
            Dictionary<string, string> controlNameMap, variableNameMap;

            XmlNode gridNode;
            BaseGridNode gridParent;

            layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            modifiedNodes = new List<XmlNode>();

            controlNameMap = new Dictionary<string, string>();
            variableNameMap = new Dictionary<string, string>();

            // The maps are built from the panel before any XML is edited. The final renaming step
            // looks elements up by their old names, and the custom-property rewrite below needs
            // variableNameMap.
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);

            if (gridNode == null)
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

            gridParent = Parent as BaseGridNode;

            // The grid's controlName attribute must exist. controlNameMap also holds this
            // old-to-new grid pair, so the later renaming pass finds no element still carrying the
            // old grid name.
            gridNode.Attributes["controlName"].Value = gridParent.GetControlNameFromId("Grid");

            // defaultAction is set only when the parent grid asks for it, and then names the
            // parent's DefaultAction event.
            if (gridParent.ShouldGenerateDefaultAction())
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", gridParent.GetEventNameFromId("DefaultAction"));

            // For SDT grids the collection property is pointed at the parent's SDT collection, so
            // the grid is bound to the parent's data.
            if (gridParent.GridType == GridType_Enum.SDTGrid)
                SDLayoutHelper.SetProperty(gridNode, "collection", gridParent.GetSDTCollection());

            // The attribute is optional. When present, its whole value is treated as one string,
            // and every variable-map entry is applied to it in dictionary enumeration order.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties;

                customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                foreach (KeyValuePair<string, string> kp in variableNameMap)
                {
                    customProperties = customProperties.Replace(kp.Key, kp.Value);
                    // Custom properties may hold variable names in raw form or XML-escaped form,
                    // so each "&Var" is replaced both as written and as "&amp;Var". For example,
                    // "&Name" -> "&Grid1_Name" and "&amp;Name" -> "&amp;Grid1_Name".
                    customProperties = customProperties.Replace(kp.Key.Replace("&", "&amp;"), kp.Value.Replace("&", "&amp;"));
                }

                gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProperties;
            }

            // modifiedNodes records the edited elements. The auxiliary and child transformations
            // receive the same list and add to it.
            modifiedNodes.Add(gridNode);

            // Order: auxiliary variables first, then each slot child's own edits, then the
            // document-wide renaming of controls and events, which works from the maps built
            // before any edit.
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }
        #endregion

        #region Detail Layout
        /// <summary>
        /// Detail counterpart of GetGridLayout, with the same panel loading and layout selection
        /// but no grid-specific steps. GetLayout returns this form.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject wc;
            LayoutDefinitionRootNode rootNode;
            XmlNode node;

            wc = DynamicLayout.GetKBObject(FormDesignerPart.Model);

            rootNode = (LayoutDefinitionRootNode)(wc).Parts.Get<FormDesignerPart>().RootElement;
            node = GetDynamicLayoutFormUserRegionRoot(wc, rootNode, layoutRoot);

            ApplyDetailTransformations(node, rootNode, layoutRoot, s);

            return node.OuterXml;
        }
        #endregion


        #region Application of layout trasnformations

        #region Detail Layout
        /// <summary>
        /// Runs the shared steps of the grid path without touching a grid element, in the same
        /// order: auxiliary variables, slot children, then control and event renaming.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> variableNameMap;
            LayoutDefinitionUIElementsNode layoutNode;
            List<XmlNode> modifiedNodes;

            controlNameMap = new Dictionary<string, string>();
            variableNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            modifiedNodes = new List<XmlNode>();

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        #endregion


        /// <summary>
        /// Renames controls and click events across the document. Each element whose controlName
        /// equals a map key gets the mapped value. Each element whose onClickEvent equals a layout
        /// event's name gets this node's generated name for that event's MethodName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> kp in controlNameMap)
            {
                // An XPath beginning with "//" searches the whole owner document, not only the
                // descendants of node, so elements outside the chosen user region are renamed too.
                foreach (XmlNode node1 in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", kp.Key)))
                {
                    SDLayoutHelper.SetProperty(node1, "controlName", kp.Value);
                }
            }

            foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                // Event names are matched as GetLayoutEventName spells them, and the replacement
                // comes from this node's GetEventNameFromId, not from the parent's.
                foreach (XmlNode node1 in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(node1, "onClickEvent", GetEventNameFromId(eventNode.MethodName));
                }
            }
        }

        /// <summary>
        /// For each auxiliary variable of the layout panel, rewrites the attribute of the data
        /// elements below node from "&amp;Name" to "&amp;" plus this node's generated name for
        /// Name. Each rewritten element is added to modifiedNodes.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (Variable va in GetAuxiliarVariables(rootNode))
            {
                // ".//" keeps the search inside node's subtree, unlike the document-wide "//"
                // queries in AddNamespaceToControlNamesAndEvents.
                foreach (XmlNode datumVar in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", va.Name)))
                {
                    datumVar.Attributes["attribute"].Value = String.Format("&{0}", GetVariableNameFromId(va.Name));
                    modifiedNodes.Add(datumVar);
                }
            }
        }

        /// <summary>
        /// Each slot child applies its own transformation to the XML in Children order, all sharing
        /// layoutNode and the modifiedNodes list.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (IDynamicLayoutContentNode node1 in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                node1.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        #endregion

        #region ISDLayoutGenerator member

        /// <summary>
        /// The ISDLayoutGenerator entry always produces the detail form. The grid form is reached
        /// only through GetGridLayout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        #endregion

        #region Method Generation

        #region Traslation Utils
        /// <summary>
        /// Maps event names as written in the layout to the names generated for this panel. A
        /// layout method whose InternalId the parent also defines maps to the parent's event name.
        /// Each dynamic method of this node maps its layout event's "Event" name to this node's
        /// event name. Dictionary.Add throws ArgumentException if two entries produce the same
        /// layout name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> map;

            map = new Dictionary<string, string>();

            //Get the name map for events
            IDictionary<string, MethodDefAttribute> definedMethods;

            // The parent's method definitions decide which layout methods are bound to the
            // parent's own events rather than left unmapped.
            definedMethods = (Parent).GetMethodDefinitionDictionary();

            foreach (MethodDefAttribute metDef in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                if (definedMethods.ContainsKey(metDef.InternalId))
                    map.Add(layoutRootNode.GetEventNameFromId(metDef.InternalId), (Parent).GetEventNameFromId(metDef.InternalId));
            }

            foreach (MethodDefAttribute metDef in GetDynamicMethods())
            {
                LayoutDefinitionEventNode eventNodeOnLayoutDefinition;

                eventNodeOnLayoutDefinition = layoutRootNode.GetLayoutDefinitionEventNode(metDef.InternalId);

                // Every dynamic method needs an event node in the layout definition, because the
                // lookup result is dereferenced directly.
                map.Add(eventNodeOnLayoutDefinition.GetEventNameFromId("Event"), GetEventNameFromId(metDef.InternalId));
            }

            return map;
        }

        /// <summary>
        /// Fills two caller-owned maps from layout names to generated names. Later steps only fill
        /// gaps, so the order matters. The grid name comes first, then the entries each slot child
        /// adds, then auxiliary variables as "&amp;Name" to "&amp;" plus the generated name, and
        /// last every remaining non-empty controlName, prefixed with the parent's InternalName and
        /// "_". Example: parent Grid1 and an unclaimed control Title give Title to Grid1_Title.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionUIElementsNode layoutNode;
            SDPanel kbLayoutObject;
            LayoutDefinitionRootNode definitionRootNode;

            // The "as" cast gives null unless DynamicLayout refers to an SDPanel, and the next
            // line then dereferences it.
            kbLayoutObject = DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
            definitionRootNode = kbLayoutObject.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            if (Parent is BaseGridNode)
            {
                // Add throws if the key is already present. Every caller in this class passes
                // empty maps, so the grid pair is always the first entry.
                controlNameMap.Add(definitionRootNode.GetControlNameFromId("Grid"), Parent.GetControlNameFromId("Grid"));
            }

            layoutNode = definitionRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode childNode in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                childNode.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }

            foreach (Variable v in GetAuxiliarVariables(definitionRootNode))
            {
                // The indexer overwrites, so an auxiliary variable's entry replaces any entry a
                // slot child added for the same "&Name" key.
                variableNameMap[String.Format("&{0}", v.Name)] = String.Format("&{0}", GetVariableNameFromId(v.Name));
            }

            // Selects every element with a non-empty controlName in the whole serialized panel,
            // across all its layouts and not just the one chosen for a platform. Names already
            // mapped keep their earlier target.
            foreach (XmlNode controlNode in GetDynamicLayoutFrom(kbLayoutObject).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                    controlNameMap[controlNode.Attributes["controlName"].Value] = Parent.InternalName + "_" + controlNode.Attributes["controlName"].Value;
            }
        }
        #endregion

        #region IGetCommands member

        /// <summary>
        /// Offers exactly one command: open the layout under a BaseGridNode parent, and change the
        /// layout elsewhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.Parent is BaseGridNode)
                yield return new CommandOpenLayout();
            else
                yield return new CommandChangeLayout();
        }

        #endregion

        #region Supported Type

        /// <summary>
        /// Reports no supported child types. The children here are created by the layout update
        /// methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        #endregion

        #region IDynamicMethodsGenerator Members

        /// <summary>
        /// Builds one MethodDefAttribute per event node of the layout definition. Name, method type
        /// and visibility are copied, and the event name pattern is resolved through freshly built
        /// control and variable maps. The layout is resolved from DynamicLayout on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> dynamicMethods;

            dynamicMethods = new BaseCollection<MethodDefAttribute>();
            LayoutDefinitionUIElementsNode uiNode;

            uiNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode;
            rootNode = (LayoutDefinitionRootNode)uiNode.FormDesignerPart.RootElement;

            KBObject obj;
            obj = uiNode.FormDesignerPart.KBObject;

            XmlDocument doc = new XmlDocument();
            XmlElement node = doc.CreateElement("detail");
            (((SDPanel)obj).PatternPart).PanelElement.ToXml(node, SerializationFormat.Version15Compatible);
            doc.AppendChild(node);            

            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> variableNameMap;

            controlNameMap = new Dictionary<string, string>();
            variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            foreach (LayoutDefinitionEventNode eventDefinitionNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                var mda = new MethodDefAttribute(eventDefinitionNode.MethodName, eventDefinitionNode.MethodType, eventDefinitionNode.MethodVisibilityTypeEnum, eventDefinitionNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);

                dynamicMethods.Add(mda);
            }

            return dynamicMethods;
        }

        /// <summary>
        /// Finds the layout's event node by the method's InternalId and returns its user-written
        /// source rewritten by GetMappedSource. A null source gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            LayoutDefinitionUIElementsNode defNode;

            defNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode eventNodeOnLayoutDefinition;

            eventNodeOnLayoutDefinition = ((LayoutDefinitionRootNode)defNode.Parent).GetLayoutDefinitionEventNode(method.InternalId);
            return GetMappedSource(eventNodeOnLayoutDefinition.GetUserDefinedEventSource(), defNode);
        }

        /// <summary>
        /// Same mapping as GetMethod for a standard event looked up by id. It returns null when the
        /// layout has no source for that id, through GetMappedSource's null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode layoutUIElementsNode;

            layoutUIElementsNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode;

            rootNode = (LayoutDefinitionRootNode)layoutUIElementsNode.FormDesignerPart.RootElement;
            return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutUIElementsNode);
        }
        #endregion

        /// <summary>
        /// Rewrites layout event code into this panel's names in three regex passes. The first
        /// handles control names, the second &amp;variables, and the third the quoted subroutine
        /// name after Do. The control, variable and method maps are rebuilt on each call. A null
        /// source returns null before any map is built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> variableNameMap;
            Dictionary<string, string> methodNameMap;
            string source;

            if (layoutSource == null)
                return null;

            KBObject kbObj;
            LayoutDefinitionRootNode rootNode;

            kbObj = layoutElements.FormDesignerPart.KBObject;

            rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

            GetDynamicLayoutFrom(kbObj);

            controlNameMap = new Dictionary<string, string>();
            variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            methodNameMap = GetMethodNameTransformationMap(rootNode);

            // This pattern needs a non-word character on each side of a name, and those characters
            // are part of the match passed to the evaluator.
            source = Regex.Replace(layoutSource, @"\W(\w+)\W", new MatchEvaluator(new Jalnora.SELDAZO.Common.ControlMatchEvaluator(controlNameMap).Evaluator));
            // Matches "&" followed by a letter and then letters, digits or underscores, with one
            // optional following non-word character, so "&Total" and "&Total," are both seen.
            source = Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new MatchEvaluator(new Jalnora.SELDAZO.Common.ControlMatchEvaluator(variableNameMap).Evaluator));
            // Matches "Do", whitespace, then a quoted text. The greedy ".+" reaches the last quote
            // that can end the match, and only the quoted part is captured for the method-name
            // map.
            source = Regex.Replace(source, @"Do[\s\t]+([\'\""].+[\'\""])", new MatchEvaluator(new Jalnora.SELDAZO.Common.ControlMatchEvaluator(methodNameMap).Evaluator));

            source = RemoveUnneededSlots(source);

            return source;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }

        /// <summary>
        /// Dynamic methods from this node carry no parameter text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region Variable Generation
        /// <summary>
        /// Declares one caller-scoped variable per auxiliary layout variable. The doubled braces in
        /// the format string produce literal braces, so a layout variable Count gives the pattern
        /// "{InternalName}_Count".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> dynamicVariables;

            dynamicVariables = new List<VariableDefAttribute>();

            foreach (Variable layoutVar in GetAuxiliarVariables(((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement)))
            {
                dynamicVariables.Add(new VariableDefAttribute(layoutVar.Name, VariableVisibilityType_Enum.SCOPED_BY_CALLER, (String.Format("{{InternalName}}_{0}", layoutVar.Name)), false));
            }

            return dynamicVariables;
        }

        /// <summary>
        /// Iterator, so nothing is created until the result is enumerated. It yields a clone of
        /// each auxiliary layout variable into varPart, keyed by its layout name. When BasedOnSDT
        /// is set it then yields a new variable typed as that SDT under the id "SDTVariable",
        /// matching the class-level VariableDef.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            KBObject kbLayoutObject;

            kbLayoutObject = DynamicLayout.GetKBObject(FormDesignerPart.Model);

            foreach (Variable layoutVar in GetAuxiliarVariables(((LayoutDefinitionRootNode)kbLayoutObject.Parts.Get<FormDesignerPart>().RootElement)))
            {
                yield return new FormVariable(layoutVar.Clone(varPart), layoutVar.Name);
            }

            if (BasedOnSDT != null)
            {
                Variable v;

                v = new Variable(varPart);
                v.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(BasedOnSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT, Jalnora.Genexus.Common.eDBType.GX_SDT));

                yield return new FormVariable(v, "SDTVariable");
            }
        }
        #endregion

        #region SDT Var
        /// <summary>
        /// Generated name of the SDT variable declared by the class-level VariableDef.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string BasedOnSDTVariableName()
        {
            return (string)GetVariableNameFromId("SDTVariable");
        }
        #endregion

        #region ICanDeleteChildNode Members

        /// <summary>
        /// Only a variable slot with a null or empty LayoutSlotName may be deleted. Slots tied to a
        /// layout element, and every other child type, return false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return child is LayoutVariableNode && String.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Resolves DynamicLayout and walks to the UI elements node on every call. Nothing is
        /// cached, so each caller sees the panel's current state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// Serializes the panel's pattern element into a new XmlDocument under a "detail" root, so
        /// callers query and edit a copy. The argument must be an SDPanel: the "as" cast gives null
        /// otherwise, and PatternPart is dereferenced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel sdPanelLayout;
            XmlDocument doc;
            XmlElement node;

            sdPanelLayout = layout as SDPanel;
            doc = new XmlDocument();

            node = (XmlElement)doc.CreateElement("detail");
            sdPanelLayout.PatternPart.PanelElement.ToXml(node, SerializationFormat.Version15Compatible);
            doc.AppendChild(node);

            return doc;
        }

        /// <summary>
        /// Picks the layout element of the panel that fits layoutRoot's Platform and Orientation,
        /// and returns its user region via UserRegionXpathSearchExpression. The first layout is the
        /// default, and every compatible layout replaces the choice, so the last compatible one
        /// wins. A side missing an attribute counts as matching. Example: a request for P and
        /// Portrait against (P, Landscape), (none, Portrait), (P, Portrait) picks the third.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            XmlNode node;
            XmlNode rootLayoutNode;
            XmlDocument layoutDocument;
            string layoutOrientation;
            String layoutPlatform;
            IEnumerator enumerator;

            rootLayoutNode = (XmlNode)layoutRoot;
            // A missing attribute on the request leaves the value null, and the loop then ignores
            // that criterion for every layout.
            layoutPlatform = (rootLayoutNode.Attributes["Platform"] != null) ? (string)rootLayoutNode.Attributes["Platform"].Value : null;
            layoutOrientation = rootLayoutNode.Attributes["Orientation"] != null ? (string)rootLayoutNode.Attributes["Orientation"].Value : null;

            layoutDocument = GetDynamicLayoutFrom(layout);
            // Default choice: when no layout is compatible, the first one in document order is
            // used.
            node = layoutDocument.SelectSingleNode("//layout");
            enumerator = layoutDocument.SelectNodes("//layout").GetEnumerator();

            while (enumerator.MoveNext())
            {
                XmlNode n = (XmlNode)enumerator.Current;
                String platform = (n.Attributes["Platform"] != null) ? (string)n.Attributes["Platform"].Value : null;
                String orientation = (n.Attributes["Orientation"] != null) ? (string)n.Attributes["Orientation"].Value : null;

                bool found = true;

                // Platforms are compared only when both sides have one. Orientation is then
                // combined with the platform result, so both must agree when both are present.
                if (layoutPlatform != null && platform != null)
                    found = platform == layoutPlatform;

                if (layoutOrientation != null && orientation != null)
                    found = found && (orientation == layoutOrientation);

                if (found)
                    node = n;
            }

            return node.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Returns the panel's variables that are neither standard nor listed in the root's
        /// LastGeneratedVariables. The query is deferred and reads the variables each time it is
        /// enumerated. The argument must be a BaseDesignerRootNode whose part belongs to an
        /// SDPanel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            var layoutGeneratedVariables = (layoutRootNode as BaseDesignerRootNode).LastGeneratedVariables();

            return ((layoutRootNode as BaseDesignerRootNode).FormDesignerPart.KBObject as SDPanel).GetPart().Variables.Where(va => !layoutGeneratedVariables.Contains(va.Name) && !va.IsStandard);
        }
        #endregion

        #region IHelpIntegration
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20896;
        }
        #endregion
    }
}
