/*
 * Keeps a designer node in step with the layout of a referenced SDPanel and turns that layout into
 * this node's generated layout XML, events and variables. When the DynamicLayout value is
 * validated, the node rebuilds its children from the slots under the referenced panel's
 * LayoutDefinitionUIElementsNode. Variable, action and textblock slots are added or removed,
 * attributes and actions sections are added, and slot-bound children are put back in definition
 * order. Generation serializes the referenced panel to XML and picks the layout that matches the
 * target platform and orientation. Each slot child then transforms its part, and finally controls,
 * variables and events are renamed through maps built by GetControlsAndVariablesTransformationMap.
 * Event code taken from the layout is rewritten with the same maps by regular expressions.
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Attributes;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Controls;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Mapping;
using Jalnora.SELDAZO.SDPanelBuilderGen.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Parts.SDPanelDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.TransformationEngine;
using LanviRa.Resources;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Packages.WorkWithDevices.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.LayoutPropertyGridNodes;
using Artech.Architecture.BL.Framework.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Content node whose children come from another SDPanel's layout definition. The declared
    /// SDTVariable, whose name pattern is {InternalName}_SDT, is the variable that GetVariables
    /// types from BasedOnSDT and that BasedOnSDTVariableName resolves.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.OnlyInLayout, "{InternalName}_SDT", true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        #region override Functions

        public override string InternalCaption
        {
            get
            {
                // Shows the referenced panel's name when a layout is set; otherwise falls back to
                // the plain internal name.
                if (DynamicLayout != null)
                    return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
                return InternalName;
            }
        }

        /// <summary>
        /// The property-bag key must stay equal to the name tested in Validate, which starts the
        /// child synchronization when this value changes.
        /// </summary>
        [BaseDesignerNodeUIValidator]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Generation)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// Hidden in the grid by IsVisibleProperty; read by GetLayoutVariableSourceFromDataSource
        /// whenever the data source resolves to a transaction or to nothing.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }


        /// <summary>
        /// Only consulted by GetBaseKBObjectFromParent when the parent is not a grid; it takes
        /// precedence over DataProvider and BasedOnSDT.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }


        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }


        /// <summary>
        /// Besides acting as the last data-source fallback, a set value makes GetVariables emit the
        /// SDTVariable typed by this SDT.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// The string cases must match the property-bag keys of the properties above; a renamed key
        /// would fall through to the default and become visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BasedOnSDT":
                case "DataProvider":
                case "BaseTrn":
                    // Under a LayoutGridNode parent the three source references are hidden, since
                    // a grid parent's own references are used instead when inferring the source.
                    return !(this.Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
                default:
                    return true;

            };
        }
        #endregion

        #region OnDynamicLayoutChanged

        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(this.DynamicLayout);
        }

        /// <summary>
        /// Takes the reference as a parameter so Validate can pass the incoming value before it is
        /// read back from the property. The object must be a panel whose form root is a
        /// LayoutDefinitionRootNode, or the cast throws.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            if (layoutRef == null)
                return;
            LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
            // Variable slots are handled first, while the Unused import in the attributes step
            // later reads the LayoutVariableNode children this step left in place. Reordering runs
            // last so it also covers nodes added by the earlier steps.
            this.UpdateVariableSlotsInLayout(layoutElements);
            this.UpdateActionSlotsInLayout(layoutElements);
            this.UpdateTextblockSlotsInLayout(layoutElements);
            this.UpdateAttributesSectionsInLayout(layoutElements);
            this.UpdateActionsSectionsInLayout(layoutElements);
            this.ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Removes every slot-bound child and re-adds them in the order of the definition's
        /// children. For each definition only the first node with that slot name is re-added, so a
        /// second node for the same slot, or one with no matching definition, is not put back.
        /// Children that are not slot-bound stay in place.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> childrenToRemove = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode n in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                childrenToRemove.Add(n);
            }

            this.Children.RemoveAll(childrenToRemove);


            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                this.Children.Add(childrenToRemove.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
            }
        }

        #region UpdateInLayoutFunctions

        /// <summary>
        /// Passes the attributes and the chosen primary key, description and image attributes into
        /// UpdateVariableContents. When there is no base object, or it has no candidates, the three
        /// significant attributes stay null.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            //Is important to take this attributes here because we need the list in case
            //there are layout variable with specific SOURCE = Variable or SOURCE = SDT but
            //the context source is Varibles.
            //This can happen if the current source is attribute for instance
            AbstractAttribute pkAtt = null;
            AbstractAttribute datt = null;
            AbstractAttribute iatt = null;
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            KBObject baseKBObject = GetBaseKBObjectFromParent();
            if (baseKBObject != null)
            {
                candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();
                if (candidateAttributes != null && candidateAttributes.Count > 0)
                {
                    // Only called with a non-empty list; GetSignificantAttributes still returns
                    // nulls for any role it cannot fill.
                    GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
                }
            }
            this.UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
            this.RemoveInvalidVariableNodes(layoutElements);
        }

        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            //Add new Action Nodes
            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // All is true when no LayoutActionNode already holds this slot name, so existing
                // action nodes are kept and only missing slots get a new node.
                if (this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode actionNode = new LayoutActionNode(this, this.FormDesignerPart);
                    actionNode.LayoutSlotName = actionDefinition.InternalName;
                    actionNode.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild(actionNode);
                }
            }

            //Remove no longer needed Layout Action Nodes
            List<BaseDesignerNode> currentLayoutActionNodeList = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionActionNode> layoutLayoutActionNodeList =
                layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);
            foreach (LayoutActionNode var in this.GetChildrenByType<LayoutActionNode>())
            {
                // A node is stale when no action definition in the layout has an InternalName
                // equal to its LayoutSlotName.
                if (layoutLayoutActionNodeList.Where(v => v.InternalName == var.LayoutSlotName).Count() == 0)
                {
                    currentLayoutActionNodeList.Add(var);
                }
            }
            this.Children.RemoveAll(currentLayoutActionNodeList);
        }

        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            //Add new Text Nodes
            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                // Same presence test as for actions; the new node also takes the slot name as its
                // candidate internal name.
                if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
                {
                    TextBlockNode txt = new TextBlockNode(this, this.FormDesignerPart);
                    txt.LayoutSlotName = txtDef.InternalName;
                    txt.CandidateInternalName = txtDef.InternalName;
                    this.AddNewChild(txt);
                }
            }

            //Remove no longer needed Layout Text Nodes
            List<BaseDesignerNode> currentLayoutTextNodeList = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> layoutTextNodeList =
                layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
            foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
            {
                if (layoutTextNodeList.Where(v => v.InternalName == txt.LayoutSlotName).Count() == 0)
                {
                    currentLayoutTextNodeList.Add(txt);
                }
            }
            this.Children.RemoveAll(currentLayoutTextNodeList);
        }

        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Unlike the slot updates above, no existing node is looked up here; each call adds a
            // new AttributesNode for every attributes-section definition.
            foreach (LayoutDefinitionAttributesNode attsNode in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode currentAttNode = new AttributesNode(this, this.FormDesignerPart);
                currentAttNode.CandidateInternalName = attsNode.InternalName;
                currentAttNode.LayoutSlotName = attsNode.InternalName;
                this.AddNewChild(currentAttNode);

                // The base object and candidate list are fetched again for every section. When
                // there is no base object, the section node is added empty.
                KBObject baseKBObject = GetBaseKBObjectFromParent();
                if (baseKBObject != null)
                {
                    List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();
                    foreach (AbstractAttribute att in this.ExtractAttributesToInclude(candidateAttributes, attsNode))
                    {
                        VariableNode variable;
                        // The source is re-derived per attribute. Attribute creates an
                        // AttributeNode that references the attribute, Variable creates a
                        // VariableNode based on it, and SDT creates an SDTVariableNode bound by
                        // field name; any other value adds nothing.
                        switch (GetLayoutVariableSourceFromDataSource())
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:

                                AttributeNode attVar = new AttributeNode(currentAttNode, this.FormDesignerPart);
                                attVar.CandidateInternalName = att.CandidateInternalName;
                                attVar.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                attVar.Visible = att.VisibleDefault;
                                currentAttNode.AddNewChild(attVar);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:

                                variable = new VariableNode(currentAttNode, this.FormDesignerPart);
                                variable.CandidateInternalName = att.CandidateInternalName;
                                variable.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                variable.Visible = att.VisibleDefault;
                                currentAttNode.AddNewChild(variable);

                                break;


                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode sdtVar = new SDTVariableNode(currentAttNode, this.FormDesignerPart);
                                sdtVar.CandidateInternalName = att.CandidateInternalName;
                                sdtVar.Field = att.Name;
                                sdtVar.Visible = att.VisibleDefault;
                                currentAttNode.AddNewChild(sdtVar);
                                break;

                            default:
                                break;
                        }
                    }

                }
            }
            // Runs after all sections are added, so only nodes whose slot name no longer appears
            // among the attributes definitions are removed.
            this.RemoveInvalidAttributesNodes(layoutElements);
        }

        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> currentLayoutAttributesNodeList = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionAttributesNode> layoutAttributesNodeList =
                layoutElements.Children.Where(v => v is LayoutDefinitionAttributesNode).Select(v => v as LayoutDefinitionAttributesNode);
            foreach (AttributesNode var in this.GetChildrenByType<AttributesNode>())
            {
                if (layoutAttributesNodeList.Where(v => v.InternalName == var.LayoutSlotName).Count() == 0)
                {
                    currentLayoutAttributesNodeList.Add(var);
                }
            }
            this.Children.RemoveAll(currentLayoutAttributesNodeList);
        }
        /// <summary>
        /// Adds one ActionsNode per actions-section definition on every call, with no presence
        /// check and no later removal in this method.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode actionsNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode currentActionNode = new ActionsNode(this, this.FormDesignerPart);
                currentActionNode.CandidateInternalName = actionsNode.InternalName;
                currentActionNode.LayoutSlotName = actionsNode.InternalName;
                this.AddNewChild(currentActionNode);
            }
        }

        /// <summary>
        /// Chooses which candidates a section imports from its AttributeImportInference setting;
        /// None and any unknown value import nothing.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> attsToInclude;
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    attsToInclude = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    // Used keys come only from LayoutVariableNode children: their Attribute
                    // reference and, when BasedOn points at an attribute, that key. For example,
                    // with candidates A, B and C and one slot variable based on B, the section
                    // imports A and C.
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();

                    foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (var.Attribute != null)
                        {
                            usedAttsKeys.Add(var.Attribute.EntityKey);
                        }
                        if (var.BasedOn != null && var.BasedOn.BasedOn == BasedOnType.Attribute)
                        {
                            usedAttsKeys.Add(var.BasedOn.ObjKey);
                        }

                    }
                    // Where is lazy, so the filter runs when the caller enumerates the result,
                    // against the key set filled here.
                    attsToInclude = candidateAtts.Where(att => !usedAttsKeys.Contains((att.BasedOn as BasedOnReference).ObjKey));
                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    attsToInclude = Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return attsToInclude;
        }

        /// <summary>
        /// The order of preference is BaseTrn, then DataProvider, then the SDT, and the first one
        /// set wins. Under a grid parent only the grid's references are consulted, and null is
        /// returned if none is set, without falling back to this node's own properties.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            //If we have to infer variables we are going to do it with this order of preference:
            //grids...
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode parentGridNode = this.Parent as BaseGridNode;
                if (parentGridNode.BaseTrn != null)
                {
                    return parentGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                }
                if (parentGridNode.DataProvider != null)
                {
                    return parentGridNode.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                }
                if (parentGridNode.GridSDT != null)
                {
                    return parentGridNode.GridSDT.GetKBObject(this.FormDesignerPart.Model);
                }
                return null;
            }
            //And then detail sections
            if (this.BaseTrn != null)
            {
                return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
            }
            if (this.DataProvider != null)
            {
                return this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
            }
            if (this.BasedOnSDT != null)
            {
                return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
            }

            return null;

        }


        /// <summary>
        /// Maps the base object's kind to a data source. No base object counts as a transaction,
        /// and a procedure counts as Output.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseRef = GetBaseKBObjectFromParent();

            if (baseRef == null || baseRef is Transaction)
            {
                return Datasource_Enum.Transaction;
            }
            if (baseRef is DataProvider)
            {
                return Datasource_Enum.DataProvider;
            }
            if (baseRef is SDT)
            {
                return Datasource_Enum.SDT;
            }
            if (baseRef is Procedure)
            {
                return Datasource_Enum.Output;
            }
            // Reached for any other object kind, such as a grid reference to something that is not
            // a transaction, data provider, SDT or procedure.
            throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseRef.Name));
        }

        /// <summary>
        /// Mirrors the action and textblock cleanup: slot variables whose slot name is not among
        /// the variable definitions are collected, then removed together.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> currentLayoutVariableNodeList = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionVariableNode> layoutVariableNodeList =
                layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
            foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
            {
                if (layoutVariableNodeList.Where(v => v.InternalName == var.LayoutSlotName).Count() == 0)
                {
                    currentLayoutVariableNodeList.Add(var);
                }
            }
            this.Children.RemoveAll(currentLayoutVariableNodeList);
        }


        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes,
                                            LayoutDefinitionUIElementsNode layoutElements,
                                            AbstractAttribute pkAtt,
                                            AbstractAttribute datt,
                                            AbstractAttribute iatt)
        {


            //Create new Variable Nodes
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // Only slots with no LayoutVariableNode yet get a new node, so properties inferred
                // earlier for existing slots are not overwritten.
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode variable = new LayoutVariableNode(this, this.FormDesignerPart);
                    variable.LayoutSlotName = varDefinition.InternalName;
                    //Get source
                    variable.Source = GetLayoutVariableSourceFromDataSource();
                    //InfererProperties
                    variable.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    this.AddNewChild(variable);
                }

            }
        }

        /// <summary>
        /// A transaction source, including no base object at all, keeps DefaultSource; an SDT
        /// forces SDT; a data provider or procedure forces Variable. For example, with BaseTrn
        /// empty and DataProvider set, the result is Variable whatever DefaultSource holds.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum sourceType = this.DefaultSource;
            Datasource_Enum realSource = GetSelectedSource();
            switch (realSource)
            {
                case Datasource_Enum.Transaction:
                    sourceType = this.DefaultSource;
                    break;
                case Datasource_Enum.SDT:
                    sourceType = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.Output:
                    sourceType = DynamicLayoutVariableSourceEnum.Variable;
                    break;
            }
            return sourceType;
        }

        /// <summary>
        /// A primary key is chosen only when exactly one candidate is a key; with a composite key
        /// pkAtt stays null. For description and image, the last flagged attribute in list order
        /// wins.
        /// </summary>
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

        #endregion

        #endregion

        #region ISDLayoutGenerator

        /// <summary>
        /// Requires DynamicLayout to be set. The panel is serialized, the user region matching
        /// layoutRoot is taken, and the grid transformations are applied to it in place before it
        /// is returned as XML text.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement);
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model), definitionRoot, layoutRoot);

            ApplyGridTransformations(node, definitionRoot, layoutRoot, s);

            return (node.OuterXml);
        }

        /// <summary>
        /// Expects the parent to be a BaseGridNode; its grid settings are copied onto the grid
        /// element found in the region. The name maps are built before any node is changed, and the
        /// renaming by AddNamespaceToControlNamesAndEvents is done last.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (gridNode == null)
            {
                // The region must contain the grid the root's expression points to; otherwise
                // generation stops with the layout name and the expected grid control name.
                throw new SDPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
            }
            BaseGridNode grid = this.Parent as BaseGridNode;
            // A scroll height other than 100% is written as the height of the whole region node,
            // not of the grid element.
            if (grid.ScrollHeight != "100%")
            {
                SDLayoutHelper.SetProperty(node, "height", grid.ScrollHeight);
            }
            gridNode.Attributes["controlName"].Value = grid.GetControlNameFromId("Grid");
            if (grid.ShouldGenerateDefaultAction())
            {
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", grid.GetEventNameFromId("DefaultAction"));
            }
            if (grid.GridType == GridType_Enum.SDTGrid)
            {
                SDLayoutHelper.SetProperty(gridNode, "collection", grid.GetSDTCollection());
            }
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string propertyEvaluators = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Variable names are replaced in both raw and XML-escaped form, because the
                // property string may hold "&Var" or "&amp;Var". A name matches only when it is not
                // followed by another name character, so &A inside &AB is left alone.
                foreach (KeyValuePair<string, string> pair in variableNameMap)
                {
                    // The replacement is given through an evaluator, so characters such as $ in
                    // the new name are inserted literally rather than read as substitution syntax.
                    propertyEvaluators = System.Text.RegularExpressions.Regex.Replace(propertyEvaluators, System.Text.RegularExpressions.Regex.Escape(pair.Key) + @"(?![a-zA-Z_0-9])", m => pair.Value);
                    propertyEvaluators = System.Text.RegularExpressions.Regex.Replace(propertyEvaluators, System.Text.RegularExpressions.Regex.Escape(pair.Key.Replace("&", "&amp;")) + @"(?![a-zA-Z_0-9])", m => pair.Value.Replace("&", "&amp;"));
                }
                gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = propertyEvaluators;
            }
            modifiedNodes.Add(gridNode);

            this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            this.ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement);
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model), definitionRoot, layoutRoot);

            ApplyDetailTransformations(node, definitionRoot, layoutRoot, s);
            return (node.OuterXml);

        }

        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);


            //Apply Custom configurations
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            List<XmlNode> modifiedNodes = new List<XmlNode>();

            this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            this.ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

            this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        #region SDLayoutGenerator Helpers

        /// <summary>
        /// The XPath expressions start with //, so they search the whole serialized document that
        /// owns node, not only the selected region. Every element whose controlName equals a map
        /// key gets the mapped value.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode,
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            // Fix control name
            foreach (KeyValuePair<string, string> pair in controlNameMap)
            {
                foreach (XmlNode controlNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key)))
                {
                    SDLayoutHelper.SetProperty(controlNode, "controlName", pair.Value);
                }
            }

            // Map events to current namespace.
            foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                // Layout event calls are matched by the event name as the layout declares it and
                // rewritten to this node's event for the same method id.
                foreach (XmlNode eventActionCallNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(eventActionCallNode, "onClickEvent", this.GetEventNameFromId(eventNode.MethodName));
                }
            }
        }

        /// <summary>
        /// Unlike the renaming step, the search here is relative (.//), so only data bindings
        /// inside the region are rebound from the layout's variable to this node's variable. Each
        /// changed node is recorded in modifiedNodes.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (Variable v in GetAuxiliarVariables(rootNode))
            {
                // set right binding for variables
                foreach (XmlNode varNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", v.Name)))
                {
                    varNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(v.Name);
                    modifiedNodes.Add(varNode);
                }
            }
        }

        /// <summary>
        /// Each slot-bound child transforms its own slot, in the current order of the children, and
        /// shares the modifiedNodes list with the earlier steps.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            //For each slot we have in our model
            foreach (IDynamicLayoutContentNode layoutVariableNode in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                layoutVariableNode.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        #endregion

        #region old

        /// <summary>
        /// Always produces the detail form of the layout, even under a grid parent.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return (GetDetailLayout(s, layoutRoot));
        }

        /// <summary>
        /// Maps layout event names to the names used in this context. Methods the parent also
        /// defines map to the parent's events, and this node's dynamic methods map from their
        /// definition's Event name to this node's event. Dictionary.Add throws if the same layout
        /// event name is produced twice.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            //Methods
            Dictionary<string, string> methodMap = new Dictionary<string, string>();
            IDictionary<string, MethodDefAttribute> currentMethods = this.Parent.GetMethodDefinitionDictionary();
            foreach (MethodDefAttribute mdAtt in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                //update event placeholder to current event name in the
                //current context
                if (currentMethods.ContainsKey(mdAtt.InternalId))
                {
                    methodMap.Add(layoutRootNode.GetEventNameFromId(mdAtt.InternalId), this.Parent.GetEventNameFromId(mdAtt.InternalId));
                }
            }
            //Generate methods from Dynamic methods
            foreach (MethodDefAttribute dynamicMethod in this.GetDynamicMethods())
            {
                LayoutDefinitionEventNode eventDefinition = layoutRootNode.GetLayoutDefinitionEventNode(dynamicMethod.InternalId);
                methodMap.Add(eventDefinition.GetEventNameFromId("Event"), this.GetEventNameFromId(dynamicMethod.InternalId));
            }
            return methodMap;
        }

        /// <summary>
        /// Fills the two caller-supplied maps in a fixed order: grid first, then each slot child,
        /// then the auxiliary variables, then a default for every remaining control.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            SDPanel pattern = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
            LayoutDefinitionRootNode definitionRoot = pattern.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            if (this.Parent is BaseGridNode)
            {
                // Under a grid parent, the layout's grid control is renamed to the parent grid's
                // control.
                controlNameMap.Add(definitionRoot.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            }
            LayoutDefinitionUIElementsNode layoutNode = definitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
            //For each slot we have in our model
            foreach (IDynamicLayoutContentNode layoutVariableNode in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                layoutVariableNode.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }

            foreach (Variable var in GetAuxiliarVariables(definitionRoot))
            {
                // The indexer is used here, so an entry for the same variable added by a slot
                // child is overwritten with the prefixed name.
                variableNameMap["&" + var.Name] = "&" + GetVariableNameFromId(var.Name);
            }
            //Fill ControlNames with missing controls
            XmlDocument layout = GetDynamicLayoutFrom(pattern);
            // Every control with a non-empty name in the serialized panel that is still unmapped
            // gets a prefix: the grid's internal name under a grid, else this node's. For example,
            // control Title inside grid Grid1 becomes Grid1_Title.
            foreach (XmlNode control in layout.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(control.Attributes["controlName"].Value))
                {
                    controlNameMap[control.Attributes["controlName"].Value] = ((this.Parent is BaseGridNode) ? this.Parent.InternalName : this.InternalName) + "_" + control.Attributes["controlName"].Value;
                }
            }
        }
        #endregion

        #region IGetCommands

        /// <summary>
        /// Changing the layout is offered only outside a grid; opening it is always offered. As an
        /// iterator, the commands are produced only when enumerated.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(this.Parent is BaseGridNode))
            {
                yield return new CommandChangeLayout();
            }
            yield return new CommandOpenLayout();
        }

        #endregion

        #region IHaveSupportChildrenType method
        /// <summary>
        /// No child type is declared as supported; the children of this node are created by the
        /// layout synchronization above.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }
        #endregion

        #region IDynamicMethodsGenerator

        /// <summary>
        /// Produces one method definition per event node declared in the referenced layout. Its
        /// generated name pattern comes from the event node through the current control and
        /// variable maps.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
            //Search for events declared in layout

            LayoutDefinitionUIElementsNode layoutNode = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
            KBObject pattern = layoutNode.FormDesignerPart.KBObject;
            XmlDocument layout = new XmlDocument();
            XmlElement detail = layout.CreateElement("detail");
            (pattern as SDPanel).PatternPart.PanelElement.ToXml(detail, Packages.Patterns.Objects.SerializationFormat.Full);
            layout.AppendChild(detail);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute method = new MethodDefAttribute(eventNode.MethodName,
                                                                    eventNode.MethodType,
                                                                    eventNode.MethodVisibilityTypeEnum,
                                                                    eventNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap),
                                                                    false);
                methods.Add(method);
            }
            return methods;
        }

        /// <summary>
        /// Looks up the layout's event definition by the method's internal id and returns its
        /// user-written code rewritten for this context, or null if that code is null.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string sourceId = method.InternalId;
            LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode layoutSource = (layoutNode.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(sourceId);
            return GetMappedSource(layoutSource.GetUserDefinedEventSource(), layoutNode);

        }

        /// <summary>
        /// Same mapping as GetMethod, but the code comes from the layout root's standard event with
        /// this id.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            //Check eventType
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);

        }

        /// <summary>
        /// A null source returns null before any maps are built. Otherwise the control, variable
        /// and method maps are built fresh on each call, then applied in that order.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)
                return null;
            KBObject model = layoutElements.FormDesignerPart.KBObject;
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            GetDynamicLayoutFrom(model);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            Dictionary<string, string> methodsNameMap = GetMethodNameTransformationMap(rootNode);

            // \b(\w+)\b matches whole words without consuming the characters around them, so
            // adjacent names and a name at the start are all matched.
            string eventSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"\b(\w+)\b", new ControlMatchEvaluator(controlNameMap).Evaluator);

            // Variable tokens are & followed by a letter and further name characters, plus at most
            // one following non-word character, which is part of the match handed to the
            // evaluator.
            eventSource = System.Text.RegularExpressions.Regex.Replace(eventSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

            // Matches Do followed by whitespace and a name in single or double quotes. .+ is
            // greedy, so the group runs to the last quote on the same line.
            eventSource = System.Text.RegularExpressions.Regex.Replace(eventSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodsNameMap).Evaluator);

            eventSource = RemoveUnneededSlots(eventSource);
            return eventSource;
        }
        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }


        /// <summary>
        /// Returns null and does not keep user parameters, so layout events are generated without
        /// parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            //No parameter support
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion

        #region IDynamicVariablesGenerator

        /// <summary>
        /// One layout-only variable definition per auxiliary variable. The doubled braces in the
        /// format string give a literal placeholder, so variable Count yields the pattern
        /// {InternalName}_Count.
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variables = new List<VariableDefAttribute>();
            foreach (Variable var in GetAuxiliarVariables(((LayoutDefinitionRootNode)((this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement))))
            {
                variables.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.OnlyInLayout, string.Format("{{InternalName}}_{0}", var.Name), false));
            }

            return variables;
        }

        /// <summary>
        /// Yields a clone of each auxiliary variable in the target variables part, then the
        /// SDTVariable typed as the BasedOnSDT structure when that reference is set.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (Variable variable in LayoutContentNode.GetAuxiliarVariables((LayoutDefinitionRootNode)((this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)))
            {
                yield return new FormVariable(variable.Clone(varPart), variable.Name);
            }
            if (this.BasedOnSDT != null)
            {
                Variable sdtVar = new Variable(varPart);
                sdtVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT, eDBType.DATA_UDP));
                yield return new FormVariable(sdtVar, "SDTVariable");
            }
        }
        #endregion

        #region LayoutVariableNode Helper Fuctions

        /// <summary>
        /// Resolves the same id as the class-level SDTVariable definition and the variable emitted
        /// by GetVariables.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Only slot variables without a slot name may be deleted; children bound to a layout slot
        /// are kept, and other child kinds are refused.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return (child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName));
        }
        #endregion

        #region Common functions

        /// <summary>
        /// Requires DynamicLayout to be set and to point at a panel whose form root is a
        /// LayoutDefinitionRootNode.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement)).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// The argument must be an SDPanel. Its full panel element is serialized under a new detail
        /// root, so the document holds every layout of the panel.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel part = layout as SDPanel;
            XmlDocument document = new XmlDocument();
            XmlElement detailNode = document.CreateElement("detail");
            (part).PatternPart.PanelElement.ToXml(detailNode, Packages.Patterns.Objects.SerializationFormat.Full);
            document.AppendChild(detailNode);
            return document;
        }

        /// <summary>
        /// Gets the user region that matches the current Orientation and Platform Context
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            // Platform and Orientation of the target layout; a missing attribute means that
            // criterion is not checked.
            XmlNode layoutRootNode = (XmlNode)layoutRoot;
            string layoutPlatform = layoutRootNode.Attributes["Platform"] != null ? layoutRootNode.Attributes["Platform"].Value : null;
            string layoutOrientation = layoutRootNode.Attributes["Orientation"] != null ? layoutRootNode.Attributes["Orientation"].Value : null;
            bool isMatching;
            XmlDocument dynamicLayout = GetDynamicLayoutFrom(layout);
            // Starts from the first layout, so it is returned when nothing else matches.
            XmlNode selectedRoot = dynamicLayout.SelectSingleNode("//layout");
            foreach (XmlNode userRegionRoot in dynamicLayout.SelectNodes("//layout"))
            {
                string platform = userRegionRoot.Attributes["Platform"] != null ? userRegionRoot.Attributes["Platform"].Value : null;
                string orientation = userRegionRoot.Attributes["Orientation"] != null ? userRegionRoot.Attributes["Orientation"].Value : null;

                isMatching = true;
                // A layout matches when every criterion set on both sides is equal; a value
                // missing on either side matches anything. The last matching layout wins. For
                // example, with target platform P1 and layouts [none], [P1], [P2], the second is
                // chosen.
                if (layoutPlatform != null && platform != null)
                {
                    isMatching = isMatching && platform == layoutPlatform;
                }
                if (layoutOrientation != null && orientation != null)
                {
                    isMatching = isMatching && layoutOrientation == orientation;
                }
                if (isMatching)
                {
                    selectedRoot = userRegionRoot;
                }

            }
            // Returns the user region inside the chosen layout, located by the definition root's
            // expression.
            return selectedRoot.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);

        }

        /// <summary>
        /// Auxiliary variables are the layout panel's own variables, minus standard ones and those
        /// listed as last generated by the layout root. The filter is lazy and checks against that
        /// list.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            List<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();

            Func<Variable, Boolean> filterLayoutVariables = var =>
            {
                return !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard;
            };

            return ((((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel).GetPart().Variables.Where(filterLayoutVariables));
        }
        #endregion


        #endregion

        #region INodeUIValidator

        /// <summary>
        /// Never rejects a value. A new DynamicLayout triggers synchronization of the children from
        /// the incoming value, and any other property is accepted unchanged.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout")
            {
                OnDynamicLayoutChanged(value as KBObjectReference);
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
