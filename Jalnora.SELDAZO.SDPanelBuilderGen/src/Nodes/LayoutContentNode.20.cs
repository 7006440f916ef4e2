/*
 * Keeps a designer content node in step with a separately designed layout panel, then rewrites
 * that layout's form XML, event code and variables under this node's own names. When the
 * DynamicLayout reference changes, the node reads the panel's layout definition tree and adds or
 * removes child nodes so there is one per variable, action, textblock, attributes and actions
 * slot, ordered like the layout. The rewriting methods share one pattern:
 * GetControlsAndVariablesTransformationMap builds old-to-new name maps, the form XML or event
 * source is transformed slot by slot, and names are replaced last. Data attributes come from a
 * base transaction, data provider, SDT or procedure, found on the node itself or on a parent grid.
 */
#pragma warning disable 436
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;

using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Properties;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework.Model;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.DataProvider;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Artech.Architecture.Common.Exceptions;
using Artech.Common.Helpers.Validators;
using Jalnora.SELDAZO.ObjectDesigner.Generator.DynamicGrid;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ActionParameters.Callers;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text.RegularExpressions;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// A panel-level variable with id "SDTVariable" and name pattern "{InternalName}_SDT" is
    /// declared here; GetVariables yields the matching typed variable when BasedOnSDT is set. The
    /// node supplies its own commands, methods, variables, validation, property visibility, layout
    /// XML and delete rule through the interfaces listed below.
    /// </summary>
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Parent, "{InternalName}_SDT", true)]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        #region Base Tree Unit Overriden Methods
        /// <summary>
        /// Shows the referenced layout's name inside "Content (...)" once a layout is chosen, and
        /// falls back to the plain internal name while no layout is set.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                {
                    return "Content (" + DynamicLayout.GetName((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model) + ")";
                }
                return this.InternalName;
            }
        }
        #endregion



        #region Public Properties
        /// <summary>
        /// Reference to the panel whose designer tree defines the slots. Setting it through the
        /// property grid reaches Validate, which rebuilds the child nodes from the new layout.
        /// </summary>
        [BaseDesignerNodeUIValidator]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Hard)]
        public KBObjectReference DynamicLayout
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("DynamicLayout");
            }
            set
            {
                this.SetPropertyValue("DynamicLayout", value);
            }
        }

        /// <summary>
        /// Used only when the data source resolves to a transaction or to no base object at all;
        /// IsVisibleProperty always hides it.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource");
            }
            set
            {
                this.SetPropertyValue("DefaultSource", value);
            }
        }

        /// <summary>
        /// Checked first among the node's own sources in GetBaseKBObjectFromParent, before
        /// DataProvider and BasedOnSDT, and ignored when the parent is a grid.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("BaseTrn");
            }
            set
            {
                this.SetPropertyValue("BaseTrn", value);
            }
        }

        /// <summary>
        /// Second in priority after BaseTrn when this node, not a parent grid, chooses the data
        /// source.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("DataProvider");
            }
            set
            {
                this.SetPropertyValue("DataProvider", value);
            }
        }

        /// <summary>
        /// Last in the source priority. When set it also makes GetVariables emit a variable typed
        /// as this SDT.
        /// </summary>
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
            set
            {
                this.SetPropertyValue("BasedOnSDT", value);
            }
        }

        #endregion

       
        /// <summary>
        /// The three source properties are hidden under a LayoutGridNode, because a grid parent
        /// supplies the base object instead. DefaultSource is always hidden, and any other property
        /// name is shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DataProvider":
                case "BaseTrn":
                case "BasedOnSDT":
                    return !(this.Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
            }
            return true;
        }

        #region Methods
        /// <summary>
        /// Public entry point that resyncs the children against the stored DynamicLayout value.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(DynamicLayout);
        }

        /// <summary>
        /// Does nothing for a null reference, so clearing the layout leaves the existing children
        /// in place.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            if (layoutRef == null)
                return;
            // Assumes the referenced object is a panel whose designer root is a
            // LayoutDefinitionRootNode; another root type throws here.
            LayoutDefinitionUIElementsNode uiRoot = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
            //Controls are updated depending on the layout structure
            UpdateVariableSlotsInLayout(uiRoot);
            // Each slot kind is synced in turn. The variable and action passes create missing
            // nodes and drop orphans; the attributes and actions passes add fresh section nodes
            // for every definition.
            UpdateActionSlotsInLayout(uiRoot);
            UpdateTextblockSlotsInLayout(uiRoot);
            UpdateAttributesSectionsInLayout(uiRoot);
            UpdateActionsSectionsInLayout(uiRoot);
            //Auxiliary variables and regions are automatically obtained with the GetDynamicVariables() method.
            ReorderContentNodes(uiRoot);
        }

        /// <summary>
        /// Takes out every IDynamicLayoutContentNode child and adds them back in the order of the
        /// layout definition's children, matching each definition's InternalName against the node's
        /// LayoutSlotName. Children that are not content nodes stay where they were, ahead of the
        /// re-added ones. For example, with definitions [Title, Photo] and content children [Photo,
        /// Title], the result is [Title, Photo].
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> layoutAttributesNodes = new List<BaseDesignerNode>();
            var items = from n in this.Children where n is IDynamicLayoutContentNode select n;
            foreach (BaseDesignerNode contentNode in items)
            {
                layoutAttributesNodes.Add(contentNode);
            }
            Children.RemoveAll(layoutAttributesNodes);
            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                Children.Add(layoutAttributesNodes.FirstOrDefault<BaseDesignerNode>(
                    a => (a as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
            }
        }

        /// <summary>
        /// With no base object, or an empty candidate list, the key, description and image
        /// attributes stay null and new variable slots are inferred without them.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute pkAtt = null;
            Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute descAttrib = null;
            Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute imageAttrib = null;
            Jalnora.Architecture.Common.Objects.KBObject baseObject = GetBaseKBObjectFromParent();
            if (baseObject != null)
            {
                candidateAttributes = ObjectStructureHelper.GetStructureInference(baseObject).GetCandidateAttributes();
                if (candidateAttributes != null)
                {
                    if (candidateAttributes.Count > 0)
                    {
                        GetSignificantAttributes(candidateAttributes, out pkAtt, out descAttrib, out imageAttrib);
                    }
                }
            }
            // Missing slots are filled before orphans are removed, so a slot that was renamed in
            // the layout gets a new node and its old node is then dropped.
            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, descAttrib, imageAttrib);
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// The first loop creates a LayoutActionNode only for definitions that no existing action
        /// child already points to, so running it again adds no duplicates. The second loop
        /// collects action children whose slot name matches no action definition and removes them
        /// together after enumeration ends, since the children cannot be removed while they are
        /// being enumerated.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> layoutActionNodes;
            IEnumerable<LayoutDefinitionActionNode> layoutActionDefinitionNodes;
 
            using (var enumerator1 = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().GetEnumerator())
            {
                while (enumerator1.MoveNext())
                {
                    var actionDefinition = enumerator1.Current;
                    // All(...) is true when no LayoutActionNode child carries this slot name. The
                    // negation therefore skips definitions that already have a node.
                    if (!Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                        continue;
                    LayoutActionNode newActionNode = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
                    newActionNode.LayoutSlotName = actionDefinition.InternalName;
                    // New action nodes copy their initial properties from the definition; existing
                    // nodes keep whatever the user set.
                    newActionNode.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild(newActionNode);
                }
            }
            layoutActionNodes = new List<BaseDesignerNode>();
            // A deferred query, re-evaluated against the layout's children for each action node
            // checked below.
            layoutActionDefinitionNodes = from v in layoutElements.Children
                                          where v is Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionActionNode
                                          select v as Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionActionNode;
            using (var enumerator1 = GetChildrenByType<LayoutActionNode>().GetEnumerator())
            {
                while (enumerator1.MoveNext())
                {
                    var actionNode = enumerator1.Current;
                    if (layoutActionDefinitionNodes.Where(actionDefinition => actionDefinition.InternalName == actionNode.LayoutSlotName).Count() == 0)
                        layoutActionNodes.Add(actionNode);
                }
            }
            Children.RemoveAll(layoutActionNodes);
        }
        /// <summary>
        /// Same create-then-prune scheme as the action slots, applied to textblock definitions and
        /// TextBlockNode children. A new textblock also takes the slot name as its candidate
        /// internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> layoutActionNodes;
            IEnumerable<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionTextblockNode> layoutActionDefinitionNodes;

            using (var enumerator1 = layoutElements.GetChildrenByType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionTextblockNode>().GetEnumerator())
            {
                while (enumerator1.MoveNext())
                {
                    var textblockDefinition = enumerator1.Current;
                    if (!Children.All(tv => !(tv is TextBlockNode) || (tv as TextBlockNode).LayoutSlotName != textblockDefinition.InternalName))
                        continue;
                    TextBlockNode newActionNode = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);
                    newActionNode.LayoutSlotName = textblockDefinition.InternalName;
                    newActionNode.CandidateInternalName = textblockDefinition.InternalName;
                    this.AddNewChild(newActionNode);
                }
            }
            layoutActionNodes = new List<BaseDesignerNode>();
            layoutActionDefinitionNodes = from v in layoutElements.Children
                                          where v is Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionTextblockNode
                                          select v as Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionTextblockNode;
            using (var enumerator1 = GetChildrenByType<TextBlockNode>().GetEnumerator())
            {
                while (enumerator1.MoveNext())
                {
                    var textblockNode = enumerator1.Current;
                    if (layoutActionDefinitionNodes.Where(actionDefinition => actionDefinition.InternalName == textblockNode.LayoutSlotName).Count() == 0)
                        layoutActionNodes.Add(textblockNode);
                }
            }
            Children.RemoveAll(layoutActionNodes);
        }

        /// <summary>
        /// Adds one AttributesNode for every attributes definition found, without looking for an
        /// existing node with that slot, and fills it from the base object's candidate attributes
        /// filtered by the definition's import rule. The base object and the variable source are
        /// looked up again for each definition and each attribute.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            DynamicLayoutVariableSourceEnum layoutSource;
            AttributeNode attNode = null;
            VariableNode variableNode = null;
            SDTVariableNode sdtNode = null;
            using (IEnumerator<LayoutDefinitionAttributesNode> attributesNodesEnum = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>().GetEnumerator())
            {
                while (attributesNodesEnum.MoveNext())
                {
                    var attributesDefinition = attributesNodesEnum.Current;
                    AttributesNode attributesNode = new AttributesNode(this, (FormDesignerPart)this.FormDesignerPart);
                    attributesNode.CandidateInternalName = attributesDefinition.InternalName;
                    attributesNode.LayoutSlotName = attributesDefinition.InternalName;
                    this.AddNewChild(attributesNode);

                    KBObject baseObject = GetBaseKBObjectFromParent();
                    if (baseObject != null)
                    {
                        List<AbstractAttribute> attributes = ObjectStructureHelper.GetStructureInference(baseObject).GetCandidateAttributes();
                        foreach (AbstractAttribute abstractAttribute in ExtractAttributesToInclude(attributes, attributesDefinition))
                        {
                            // The source decides the child type. Attribute gives an AttributeNode
                            // bound to the attribute, Variable gives a VariableNode based on it,
                            // and SDT gives an SDTVariableNode that names the field. Each copies
                            // the attribute's default visibility. GetSelectedSource throws for an
                            // unsupported base object, so that exception surfaces here.
                            layoutSource = GetLayoutVariableSourceFromDataSource();
                            switch (layoutSource)
                            {
                                case DynamicLayoutVariableSourceEnum.Attribute:
                                    attNode = new AttributeNode(attributesNode, (FormDesignerPart)this.FormDesignerPart);
                                    attNode.CandidateInternalName = abstractAttribute.CandidateInternalName;
                                    attNode.Attribute = new KBObjectReference(abstractAttribute.BasedOn.ObjKey);
                                    attNode.Visible = abstractAttribute.VisibleDefault;
                                    attributesNode.AddNewChild(attNode);
                                    break;
                                case DynamicLayoutVariableSourceEnum.Variable:
                                    variableNode = new VariableNode(attributesNode, (FormDesignerPart)this.FormDesignerPart);
                                    variableNode.CandidateInternalName = abstractAttribute.CandidateInternalName;
                                    variableNode.BasedOn = new BasedOnReference(abstractAttribute.BasedOn.ObjKey);
                                    variableNode.Visible = abstractAttribute.VisibleDefault;
                                    attributesNode.AddNewChild((BaseDesignerNode)variableNode);
                                    break;
                                case DynamicLayoutVariableSourceEnum.SDT:
                                    sdtNode = new SDTVariableNode(attributesNode, (FormDesignerPart)this.FormDesignerPart);
                                    sdtNode.CandidateInternalName = abstractAttribute.CandidateInternalName;
                                    sdtNode.Field = abstractAttribute.Name;
                                    sdtNode.Visible = abstractAttribute.VisibleDefault;
                                    attributesNode.AddNewChild((BaseDesignerNode)sdtNode);
                                    break;
                            }
                        }
                    }
                }
            }
            // After the additions, AttributesNode children whose slot name matches no attributes
            // definition are removed.
            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// An AttributesNode is kept while at least one LayoutDefinitionAttributesNode has an
        /// InternalName equal to its LayoutSlotName. The rest are collected first and removed in
        /// one call after enumeration.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> removeNodes;

            var result = from v in layoutElements.Children
                         where v is LayoutDefinitionAttributesNode
                         select v as LayoutDefinitionAttributesNode;

            var children = GetChildrenByType<AttributesNode>();
            {
                removeNodes = new List<BaseDesignerNode>();
                using (var enumerator1 = children.GetEnumerator())
                {
                    while (enumerator1.MoveNext())
                    {
                        var @var = enumerator1.Current;
                        if (result.Count(tv => tv.InternalName == @var.LayoutSlotName) == 0)
                            removeNodes.Add(@var);
                    }
                }
                Children.RemoveAll(removeNodes);
            }
        }

        /// <summary>
        /// Creates one ActionsNode per actions definition, naming it and binding it to the slot by
        /// the definition's InternalName. Nothing here checks for an existing node or removes old
        /// ones.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            ActionsNode newActionsNode = null;
            using (var enumerator = layoutElements.GetChildrenByType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode l = enumerator.Current;
                    newActionsNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
                    newActionsNode.CandidateInternalName = l.InternalName;
                    newActionsNode.LayoutSlotName = l.InternalName;
                    this.AddNewChild(newActionsNode);
                }
            }
        }
        #endregion

        #region LayoutDefinitionAttributes
        /// <summary>
        /// Chooses which candidate attributes fill an attributes section. All returns the list
        /// unchanged. Unused drops attributes already bound to a LayoutVariableNode, either
        /// directly or through an attribute-based BasedOn. None and any other value give an empty
        /// sequence.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> atts = null;
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    {
                        atts = candidateAtts;
                        break;
                    }
                case AttributeImportInferenceEnum.Unused:
                    {
                        // Collected before the deferred Where below runs. For example, with
                        // candidates A, B and C and a variable slot bound to B, the Unused result
                        // is A and C.
                        BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();

                        foreach (LayoutVariableNode varNode in GetChildrenByType<LayoutVariableNode>())
                        {
                            if (varNode.Attribute != null)
                                usedAttsKeys.Add(varNode.Attribute.EntityKey);
                            if (varNode.BasedOn != null)
                                if (varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                                    usedAttsKeys.Add(varNode.BasedOn.ObjKey);
                        }
                        atts = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                        break;
                    }
                case AttributeImportInferenceEnum.None:
                default:
                    atts = Enumerable.Empty<AbstractAttribute>();
                    break;
            }

            return atts;
        }
        #endregion
        #region Util Methods
        /// <summary>
        /// Look for the base transaction/grid that is defined in some ancestor
        /// </summary>
        /// <returns></returns>
        public Jalnora.Architecture.Common.Objects.KBObject GetBaseKBObjectFromParent()
        {
            // Under a grid, only the grid's sources are consulted, in the order BaseTrn,
            // DataProvider, GridSDT. If the grid has none of them the result is null, and this
            // node's own properties are not used as a fallback.
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent as BaseGridNode;
                if (grid.BaseTrn != null)
                {
                    return grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                }
                else if (grid.DataProvider != null)
                {
                    return grid.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                }
                else if (grid.GridSDT != null)
                {
                    return grid.GridSDT.GetKBObject(this.FormDesignerPart.Model);
                }
            }
            else if (this.BaseTrn != null)
            {
                return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
            }
            else if (this.DataProvider != null)
            {
                return this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
            }
            else if (this.BasedOnSDT != null)
            {
                return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
            }

            return null;
        }

        /// <summary>
        /// Classifies the base object by runtime type. No base object counts as Transaction, a
        /// Procedure counts as BackendObject, and any other object type raises
        /// SDPanelDesignerException naming the object.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            Jalnora.Architecture.Common.Objects.KBObject baseObject = this.GetBaseKBObjectFromParent();
            if (baseObject == null)
                return Datasource_Enum.Transaction;
            if (baseObject is Jalnora.Genexus.Common.Objects.Transaction)
                return Datasource_Enum.Transaction;
            if (baseObject is Jalnora.Genexus.Common.Objects.DataProvider)
                return Datasource_Enum.DataProvider;
            if (baseObject is SDT)
                return Datasource_Enum.SDT;
            if (baseObject is Procedure)
                return Datasource_Enum.BackendObject;
            throw new SDPanelDesignerException(String.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseObject.Name));
        }

        /// <summary>
        /// Removes LayoutVariableNode children whose slot name matches no variable definition in
        /// the layout. Nodes with an empty slot name, which CanDeleteChild allows deleting, are
        /// removed here as well.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> removeList = null;
            IEnumerable<LayoutDefinitionVariableNode> variables = null;
            removeList = new List<BaseDesignerNode>();
            variables = from v in layoutElements.Children where v is Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode select v as Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode;
            using (var enumerator1 = GetChildrenByType<LayoutVariableNode>().GetEnumerator())
            {
                while (enumerator1.MoveNext())
                {
                    var variableNode = enumerator1.Current;
                    if (variables.Count(tv => tv.InternalName == variableNode.LayoutSlotName) == 0)
                        removeList.Add(variableNode);
                }
            }
            Children.RemoveAll(removeList);
        }

        /// <summary>
        /// For each variable definition without a LayoutVariableNode already bound to it, creates
        /// one and sets its source before inferring its properties. The key, description and image
        /// attributes and the candidate list are passed on for that inference.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute pkAtt, Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute datt, Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute iatt)
        {
            using (IEnumerator<LayoutDefinitionVariableNode> variablesDefinition = layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().GetEnumerator())
                while (variablesDefinition.MoveNext())
                {
                    var varDefinition = variablesDefinition.Current;
                    if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                    {
                        LayoutVariableNode newVariableNode = new LayoutVariableNode(this, base.FormDesignerPart);
                        newVariableNode.LayoutSlotName = varDefinition.InternalName;
                        newVariableNode.Source = GetLayoutVariableSourceFromDataSource();
                        newVariableNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                        base.AddNewChild(newVariableNode);
                    }
                }
        }

        /// <summary>
        /// Maps the data source to the kind of node a slot binds. Data providers and procedures
        /// become Variable, SDTs become SDT, and transactions, including the case with no base
        /// object, use DefaultSource.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum layoutSource;
            switch (this.GetSelectedSource())
            {
                case Datasource_Enum.BackendObject:
                case Datasource_Enum.DataProvider:
                    layoutSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    layoutSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                default:
                    layoutSource = DefaultSource;
                    break;
            }
            return layoutSource;
        }

        /// <summary>
        /// The key attribute is set only when exactly one candidate is a primary key, so a
        /// composite key leaves it null. For description and image, the last flagged candidate in
        /// list order is kept. For example, with description flags on the 2nd and 5th candidates,
        /// the 5th is returned.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute pkAtt, out Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute datt, out Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;
            if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);

            foreach (AbstractAttribute attribute in candidateAttributes)
            {
                if (attribute.IsDescriptionAttribute)
                    datt = attribute;
                if (attribute.IsImageAttribute)
                    iatt = attribute;
            }
        }

        #endregion

        #region GeXpertXmlGenerator
        /// <summary>
        /// Loads the referenced layout panel, picks the user region of the form that matches the
        /// target platform and orientation, applies the grid rewrites and returns that region's XML
        /// as text.
        /// </summary>
        internal string GetGridLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, global::System.Xml.XmlNode layoutRoot)
        {
            KBObject dynamicLayout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)dynamicLayout.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(dynamicLayout, rootNode, layoutRoot);
            this.ApplyGridTransformations(node, rootNode, layoutRoot, s);
            return node.OuterXml;
        }

        /// <summary>
        /// The name maps are built first, because the custom-properties rewrite and the final
        /// renaming both read them. The renaming pass runs last so the auxiliary-variable and child
        /// transformations still see the layout's original names.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            BaseGridNode grid;

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            // The header is located with the layout definition's own XPath. Without it there is
            // nothing to bind the grid to, so an exception names the layout and its grid control.
            XmlNode headerLayoutNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (headerLayoutNode == null)
            {
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
            }

            // From here on, the parent is expected to be a BaseGridNode, since its scroll height,
            // names, default action and SDT collection are read directly.
            grid = Parent as BaseGridNode;

            // A scroll height of exactly "100%" leaves the region's height property untouched; any
            // other value is written to it.
            if (grid.ScrollHeight != "100%")
            {
                SDLayoutHelper.SetProperty(node, "height", grid.ScrollHeight);
            }

            // The header's control name is changed here directly to the grid's own name, rather
            // than through the later map pass.
            headerLayoutNode.Attributes["controlName"].Value = grid.GetControlNameFromId("Grid");

            if (grid.ShouldGenerateDefaultAction())
            {
                SDLayoutHelper.SetProperty(headerLayoutNode, "defaultAction", grid.GetEventNameFromId("DefaultAction"));
            }

            if (grid.GridType == GridType_Enum.SDTGrid)
            {
                SDLayoutHelper.SetProperty(headerLayoutNode, "collection", grid.GetSDTCollection());
            }

            if (headerLayoutNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = headerLayoutNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> variable in variableNameMap)
                {
                    customProperties = customProperties.Replace(variable.Key, variable.Value);
                    // The custom properties may hold variable names both in plain form and
                    // XML-escaped, so each mapping is applied twice. For example, "&Count" is also
                    // replaced as "&amp;Count".
                    customProperties = customProperties.Replace(variable.Key.Replace("&", "&amp;"), variable.Value.Replace("&", "&amp;"));
                }
                headerLayoutNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProperties;
            }

            // The header is recorded as modified before the variable and child passes add their
            // own nodes to the same list.
            modifiedNodes.Add(headerLayoutNode);

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Same steps as GetGridLayout, but it applies the detail transformations, which have no
        /// header, grid or custom-properties handling.
        /// </summary>
        internal string GetDetailLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            KBObject dynamicLayout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)dynamicLayout.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(dynamicLayout, rootNode, layoutRoot);
            this.ApplyDetailTransformations(node, rootNode, layoutRoot, s);
            return node.OuterXml;
        }

        /// <summary>
        /// Shares the grid path's order: build maps, rewrite auxiliary variables, let each content
        /// child transform its slot, then rename controls and events.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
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
        /// Each mapped control name is written into every element that carries the old name. An
        /// XPath starting with "//" selects from the document root, so matches anywhere in the
        /// owning document are renamed, not only those under node. Click events named after a
        /// layout event node are then pointed at this node's event with the same method name.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> control in controlNameMap)
            {
                foreach (object obj in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", control.Key)))
                {
                    SDLayoutHelper.SetProperty(obj as XmlNode, "controlName", control.Value);
                }
            }

            foreach (LayoutDefinitionEventNode layoutNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (object obj in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", layoutNode.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(obj as XmlNode, "onClickEvent", this.GetEventNameFromId(layoutNode.MethodName));
                }
            }
        }

        /// <summary>
        /// Rewrites data elements under node whose attribute is "&amp;Name" for an auxiliary layout
        /// variable to this node's generated variable name, and records each rewritten element in
        /// modifiedNodes.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
        {
            foreach (Variable variable in GetAuxiliarVariables(rootNode))
            {
                foreach (object o in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", variable.Name)))
                {

                    (o as XmlNode).Attributes["attribute"].Value = String.Format("&{0}", GetVariableNameFromId(variable.Name));
                    modifiedNodes.Add(o as XmlNode);
                }
            }
        }

        /// <summary>
        /// Each content child rewrites its own slot in the form XML and shares modifiedNodes with
        /// the others, in current child order.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
        {
            var items = from n in this.Children where n is IDynamicLayoutContentNode select n;
            foreach (var contentNode in items)
            {
                (contentNode as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }
        /// <summary>
        /// Always produces the detail form; grid output is reached only through GetGridLayout.
        /// </summary>
        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Maps layout event names to this design's event names in two steps. Methods that the
        /// layout root and this node's parent both define map to the parent's event. Each dynamic
        /// method maps its layout event node's "Event" name to this node's event. Dictionary.Add
        /// throws if the same layout event name comes up twice.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> methodNameMap = new Dictionary<string, string>();
            IDictionary<string, MethodDefAttribute> parentDictionary = this.Parent.GetMethodDefinitionDictionary();
            foreach (MethodDefAttribute method in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                if (parentDictionary.ContainsKey(method.InternalId))
                {
                    methodNameMap.Add(layoutRootNode.GetEventNameFromId(method.InternalId), this.Parent.GetEventNameFromId(method.InternalId));
                }
            }

            foreach (MethodDefAttribute method in GetDynamicMethods())
            {
                LayoutDefinitionEventNode layoutEventNode = layoutRootNode.GetLayoutDefinitionEventNode(method.InternalId);
                methodNameMap.Add(layoutEventNode.GetEventNameFromId("Event"), this.GetEventNameFromId(method.InternalId));
            }

            return methodNameMap;
        }

        /// <summary>
        /// Fills the two maps that callers pass in. The grid control mapping comes first, then each
        /// content child's own entries, then every auxiliary variable as "&amp;Name" to "&amp;"
        /// plus its generated name. Last, any control name found in the serialized panel that is
        /// still unmapped gets a prefix. For example, control "Title" under a node named Content1
        /// with no grid parent becomes "Content1_Title"; under a grid it takes the grid's internal
        /// name as prefix.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            SDPanel dynamicLayoutPanel = DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
            LayoutDefinitionRootNode rootNode = dynamicLayoutPanel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            if (this.Parent is BaseGridNode)
            {
                // Add throws if the key already exists, so the maps passed in are expected to
                // start empty, as they do in every caller here.
                controlNameMap.Add(rootNode.GetControlNameFromId("Grid"),
                    this.Parent.GetControlNameFromId("Grid"));
            }

            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            var items = from n in this.Children where n is IDynamicLayoutContentNode select n;
            foreach (var contentNode in items)
            {
                (contentNode as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }

            foreach (Variable variable in GetAuxiliarVariables(rootNode))
            {
                variableNameMap[String.Format("&{0}", variable.Name)] = String.Format("&{0}", GetVariableNameFromId(variable.Name));
            }

            // The ContainsKey test lets entries added by the content children win over the generic
            // prefixed name.
            foreach (XmlNode controlNode in GetDynamicLayoutFrom(dynamicLayoutPanel).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                {
                    controlNameMap[controlNode.Attributes["controlName"].Value] = String.Format("{0}_{1}", this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName, controlNode.Attributes["controlName"].Value);
                }
            }

        }
        /// <summary>
        /// Changing the layout is offered only outside a grid; opening the layout is always
        /// offered.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(Parent is BaseGridNode))
            {
                yield return new CommandChangeLayout();
            }
            yield return new CommandOpenLayout();
        }
        #endregion
        /// <summary>
        /// No child types are offered for manual adding; children come only from the layout slots.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        #region IDynamicMethodsGenerator Members
        /// <summary>
        /// Emits one method definition for each event node in the layout root. Its name pattern is
        /// resolved through the same control and variable maps used for the form, so generated
        /// event names match the renamed controls.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();

            LayoutDefinitionUIElementsNode layoutNode = (LayoutDefinitionUIElementsNode)this.GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
            Jalnora.Architecture.Common.Objects.KBObject layoutObject = layoutNode.FormDesignerPart.KBObject;
            SDPanel layout = layoutObject as SDPanel;
            XmlDocument doc = new XmlDocument();
            XmlElement detail = doc.CreateElement("detail");
            layout.PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.GeneXus);
            doc.AppendChild(detail);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            foreach (LayoutDefinitionEventNode layoutNodeItem in rootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute method = new MethodDefAttribute(layoutNodeItem.MethodName, layoutNodeItem.MethodType,
                    layoutNodeItem.MethodVisibilityTypeEnum,
                    layoutNodeItem.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
                methods.Add(method);
            }

            return methods;
        }

        /// <summary>
        /// Looks up the layout event node by the method's internal id and maps its user-written
        /// source into this node's names.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodSource;
            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode methodEventNode = (layoutElements.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(method.InternalId);
            methodSource = methodEventNode.GetUserDefinedEventSource();
            return GetMappedSource(methodSource, layoutElements);
        }

        /// <summary>
        /// Same mapping as GetMethod, applied to the layout root's standard event source for the
        /// given id.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode root = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            string methodSource = root.GetStandardEventNameSourceFromId(eventId);
            return GetMappedSource(methodSource, layoutElements);
        }

        /// <summary>
        /// A null source gives null without building any maps.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)
                return null;
            Jalnora.Architecture.Common.Objects.KBObject gridLayout = layoutElements.FormDesignerPart.KBObject;
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            GetDynamicLayoutFrom(gridLayout);

            Dictionary<string, string> controlNameTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> methodNameTransformationMap;
            string methodSource = layoutSource;

            GetControlsAndVariablesTransformationMap(controlNameTransformationMap, variableNameTransformationMap);
            methodNameTransformationMap = GetMethodNameTransformationMap(rootNode);

            // The three passes run in order: control names first, then variables, then "Do '...'"
            // calls to subroutines. The first pattern matches whole words without consuming the
            // characters around them, so with "A B" both A and B are seen.
            methodSource = Regex.Replace(methodSource, "(?<!\\w)(\\w+)(?!\\w)", new MatchEvaluator(new ControlMatchEvaluator(controlNameTransformationMap).Evaluator));
            // Variable tokens are "&" followed by a letter and then letters, digits or
            // underscores, plus at most one following non-word character. The evaluator therefore
            // receives that trailing character along with the name.
            methodSource = Regex.Replace(methodSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableNameTransformationMap).Evaluator));
            // Matches "Do", whitespace and a quoted text. Because .+ is greedy and stops only at a
            // line end, the quoted text runs to the last quote on the line.
            methodSource = Regex.Replace(methodSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodNameTransformationMap).Evaluator));

            methodSource = RemoveUnneededSlots(methodSource);

            return methodSource;
        }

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
        /// Declares one parent-visible variable per auxiliary layout variable. The doubled braces
        /// leave a literal placeholder, so "Total" becomes "{InternalName}_Total".
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute> variables = new List<VariableDefAttribute>();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

            foreach (Variable variable in GetAuxiliarVariables(rootNode))
            {
                variables.Add(new VariableDefAttribute(variable.Name, VariableVisibilityType_Enum.Parent, String.Format("{{InternalName}}_{0}", variable.Name), false));
            }
            return variables;
        }

        /// <summary>
        /// Lazy iterator that clones each auxiliary variable into the target variables part, keyed
        /// by its layout name. When BasedOnSDT is set it adds a variable typed as that SDT, under
        /// the id the class-level attribute declares.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

            foreach (Jalnora.Genexus.Common.Variable variable in GetAuxiliarVariables(rootNode))
            {
                Variable newVariable = (variable.Clone(varPart) as Jalnora.Genexus.Common.Variable);
                yield return new FormVariable(newVariable, variable.Name);
            }
            if (this.BasedOnSDT != null)
            {
                Variable variableSDT = new Variable(varPart);
                SDT basedOnSDT = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                variableSDT.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(basedOnSDT, Jalnora.Genexus.Common.eDBType.GX_NONE));
                yield return new FormVariable(variableSDT, "SDTVariable");
            }
        }

        /// <summary>
        /// Resolves the generated name of the SDT variable through the same id used in
        /// GetVariables.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        #endregion
        /// <summary>
        /// Only a LayoutVariableNode without a slot name can be deleted; slot-bound variables and
        /// every other child type are refused.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            if (child is LayoutVariableNode)
                return string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);

            return false;
        }
        #region Layout Utility Methods

        /// <summary>
        /// Reads the stored DynamicLayout, so it requires a layout to be set and to have a
        /// LayoutDefinitionRootNode as its designer root.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            LayoutDefinitionUIElementsNode candidateLayout;
            candidateLayout = ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
            return candidateLayout;
        }

        /// <summary>
        /// Serializes the panel's pattern element under a new "detail" root in a fresh document on
        /// each call, so changes to the result never reach the panel.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            var panel = layout as SDPanel;
            XmlDocument doc = new XmlDocument();
            XmlElement detail = (XmlElement)doc.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.GeneXus);
            doc.AppendChild(detail);

            return doc;
        }

        /// <summary>
        /// The first layout element is the default. Every later element that matches replaces it,
        /// so the last match wins. A platform or orientation missing on either side counts as a
        /// match. For example, if Platform "P" is requested and the layouts are [P, Q, none], the
        /// third one is chosen.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            string platformName;
            string orientationType;
            XmlNode layoutRootNode = (XmlNode)layoutRoot;
            if (layoutRootNode.Attributes["Platform"] != null)
            {
                platformName = layoutRootNode.Attributes["Platform"].Value;
            }
            else
            {
                platformName = null;
            }
            if (layoutRootNode.Attributes["Orientation"] != null)
            {
                orientationType = layoutRootNode.Attributes["Orientation"].Value;
            }
            else
            {
                orientationType = null;
            }
            XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
            XmlNode result = layoutDocument.SelectSingleNode("//layout");

            foreach (XmlNode layoutItem in layoutDocument.SelectNodes("//layout"))
            {
                string formPlatformName = layoutItem.Attributes["Platform"] != null ? layoutItem.Attributes["Platform"].Value : null;
                string formOrientationType = layoutItem.Attributes["Orientation"] != null ? layoutItem.Attributes["Orientation"].Value : null;

                bool matches = true;
                if (platformName != null && formPlatformName != null)
                {
                    matches = formPlatformName == platformName;
                }
                if (orientationType != null && formOrientationType != null)
                {
                    matches = matches && orientationType == formOrientationType;
                }

                if (matches)
                {
                    result = layoutItem;
                }
            }
            // The region is selected with the layout definition's user-region XPath, relative to
            // the chosen layout element.
            return result.SelectSingleNode((definitionRoot as LayoutDefinitionRootNode).UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Auxiliary variables are the layout panel's own variables, excluding standard ones and
        /// those the layout root reports as last generated. The query is deferred and reads the
        /// panel each time it is enumerated.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            var generatedVariables = (layoutRootNode as BaseDesignerRootNode).LastGeneratedVariables();
            var panelVariables = (((layoutRootNode as BaseDesignerNode).FormDesignerPart.KBObject as SDPanel).GetPart()).Variables;
            var result = from v in panelVariables where !generatedVariables.Contains(v.Name) && !v.IsStandard select v;
            return result;
        }

        #endregion

        #region UI Validation 
        /// <summary>
        /// Only DynamicLayout triggers work: the incoming value, not the stored property, drives
        /// the slot update. Validation itself always passes.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout")
            {
                this.OnDynamicLayoutChanged(value as KBObjectReference);
            }
            return true;
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20896;
        }

    }
}
