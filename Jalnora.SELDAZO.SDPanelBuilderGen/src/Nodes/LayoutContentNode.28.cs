/*
 * Hosts the content of a separate layout panel inside a designer panel and keeps that content in
 * step with the layout. When the layout reference changes, OnDynamicLayoutChanged adds and removes
 * child slot nodes so they match the layout definition's UI elements, then puts them in the
 * layout's order. At generation time the layout panel is serialized to XML, and the layout block
 * that matches the target platform and orientation is chosen. Control names, variables and events
 * in that XML, and in the event source code, are then renamed through maps built by
 * GetControlsAndVariablesTransformationMap. The base data object, taken from the parent grid or
 * from this node's own properties, decides which kind of node each attribute becomes.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Helpers.Xml;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.SDT;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.IO;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using DT = Jalnora.SELDAZO.ObjectDesigner.Types;    
    using GarmeLin.WorkWithDevices.Objects;
    using Artech.Genexus.Common.Objects.Patterns;
    using Artech.Common.Framework.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Artech.Udm.Framework;
    using System.Text.RegularExpressions;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Artech.Common.Collections;
    using LanviRa.Resources;
    

    /// <summary>
    /// ManagesChildrenSet is set and GetSupportChildsTypes returns no types, so children come from
    /// syncing with the layout rather than being added freely. The private variable "SDTVariable"
    /// declared here is the one GetVariables yields when BasedOnSDT is set and that
    /// BasedOnSDTVariableName resolves.
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Layout", ManagesChildrenSet = true)]    
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private , "{InternalName}_SDT", true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        public override string InternalCaption
        {
            get
            {                
                // With a layout set, the caption shows the layout's name, e.g. a layout named Card
                // gives "Content (Card)". Without one it falls back to the internal name.
                return (DynamicLayout != null)? "Content (" + DynamicLayout.GetName(this.FormDesignerPart.Model) +  ")" : base.InternalName;
            }
        }

        /// <summary>
        /// Reference to the layout panel whose definition drives every slot update and generation
        /// step below. Most methods dereference it without a null check, so they need it to be set.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences=Udm.Framework.References.ReferenceType.Referenced)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// Only used by GetLayoutVariableSourceFromDataSource, and only when the base object is a
        /// transaction or absent. IsVisibleProperty always hides it.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// BaseTrn, DataProvider and BasedOnSDT are checked in that order by
        /// GetBaseKBObjectFromParent, and the first one that is set wins. They are ignored whenever
        /// the parent is a BaseGridNode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]       
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// The three data source properties are hidden when the parent is a LayoutGridNode, and
        /// DefaultSource is hidden in every case. Any other property stays visible. For example,
        /// "BaseTrn" under a LayoutGridNode returns false, while "DynamicLayout" returns true.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BasedOnSDT":
                case "BaseTrn":
                case "DataProvider":
                    return !(Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Rebuilds the child slots after DynamicLayout changes. The layout's UI elements node is
        /// read once and passed to each step.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            // Assumes the referenced object has a FormDesignerPart whose root is a
            // LayoutDefinitionRootNode. Otherwise the 'as' cast yields null and the chained call
            // fails.
            LayoutDefinitionUIElementsNode layoutElements = (DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();

            UpdateVariableSlotsInLayout(layoutElements);

            UpdateActionSlotsInLayout(layoutElements);

            UpdateTextblockSlotsInLayout(layoutElements);

            UpdateAttributesSectionsInLayout(layoutElements);

            UpdateActionsSectionsInLayout(layoutElements);

            // Runs last so that slots just added by the update steps are also placed in layout
            // order.
            ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Takes every IDynamicLayoutContentNode child out of Children and puts it back in the
        /// order of layoutElements.Children, matching on LayoutSlotName. Other children stay in
        /// place ahead of the re-added ones. If two slots share a name, only the first is re-added.
        /// A slot whose name matches no layout element is not re-added and so leaves the tree.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> oldNodesList = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode n in this.Children.Where(n => (n is IDynamicLayoutContentNode)))
            {
                oldNodesList.Add(n);
            }
            // Removing everything first and re-adding afterwards is what turns the layout's order
            // into the child order.
            this.Children.RemoveAll(oldNodesList);
            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                // If a layout element has no matching slot, nothing is added for it, so only
                // existing slots are placed in layout order.
                BaseDesignerNode contentSlot = oldNodesList.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName);
                if (contentSlot != null)
                    this.Children.Add(contentSlot);
            }
        }

        /// <summary>
        /// Adds missing variable slots and drops stale ones, using the base object's candidate
        /// attributes to infer properties. If there is no base object, or it yields no candidate
        /// attributes, nothing is added and stale variable slots are also left in place.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject baseKBObject = GetBaseKBObjectFromParent();
            if (baseKBObject != null)
            {
                List<AbstractAttribute> candidateAtts = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();
                if (candidateAtts != null && candidateAtts.Count > 0)
                {
                    AbstractAttribute pkAtt, datt, iatt;
                    GetSignificantAttributes(candidateAtts, out pkAtt, out datt, out iatt);
                    UpdateVariableContents(candidateAtts, layoutElements, pkAtt, datt, iatt);
                    // Removal runs after the additions. A slot added above always has a matching
                    // definition, so it is never removed here.
                    RemoveInvalidVariableNodes(layoutElements);
                }
            }
        }

        /// <summary>
        /// Two passes keep action slots and layout action definitions one to one by name. The first
        /// pass creates a LayoutActionNode for each definition that has no slot yet. The second
        /// pass deletes each slot whose LayoutSlotName no longer appears among the definitions.
        /// With definitions {A, B} and slots {B, C}, A is added and C is removed.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionNode actionDefinition in System.Linq.Enumerable.Select(
                System.Linq.Enumerable.Where(
                    layoutElements.Children, (BaseDesignerNode v) => v is LayoutDefinitionActionNode),  (BaseDesignerNode v) => v as LayoutDefinitionActionNode))
            {
                // True when no existing LayoutActionNode child already claims this definition's
                // name. Children of other types are skipped by the first operand.
                if (System.Linq.Enumerable.All(Children,  (BaseDesignerNode tv) => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode newActionSlot = new LayoutActionNode(this, this.FormDesignerPart);
                    newActionSlot.LayoutSlotName = actionDefinition.InternalName;
                    newActionSlot.InferPropertiesFromLayout(actionDefinition);
                    AddNewChild(newActionSlot);
                }
            }

            // Deletions are collected first and applied afterwards, so Children is not changed
            // while it is being enumerated.
            List<BaseDesignerNode> nodesToDelete = new List<BaseDesignerNode> ();
            foreach (LayoutActionNode var in base.GetChildrenByType<LayoutActionNode>())
            {
                if (System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(layoutElements.GetChildrenByType<LayoutDefinitionActionNode>(),   (LayoutDefinitionActionNode v) => var.LayoutSlotName == v.InternalName)) == 0)                
                    nodesToDelete.Add(var);
            }
            Children.RemoveAll(nodesToDelete);
        }

        /// <summary>
        /// Uses the same add-missing, remove-stale scheme as the action slots, applied to text
        /// block definitions and TextBlockNode children.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionTextblockNode actionDefinition in System.Linq.Enumerable.Select(
                System.Linq.Enumerable.Where(
                    layoutElements.Children, (BaseDesignerNode v) => v is LayoutDefinitionTextblockNode), (BaseDesignerNode v) => v as LayoutDefinitionTextblockNode))
            {
                if (System.Linq.Enumerable.All(Children, (BaseDesignerNode layoutNode) => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != actionDefinition.InternalName))
                {
                    TextBlockNode newTextBlockSlot = new TextBlockNode(this, this.FormDesignerPart);
                    newTextBlockSlot.LayoutSlotName = actionDefinition.InternalName;
                    // The new slot's candidate name is taken from the layout element's name, the
                    // same value as its slot name.
                    newTextBlockSlot.CandidateInternalName = actionDefinition.InternalName;
                    AddNewChild(newTextBlockSlot);
                }
            }

            List<BaseDesignerNode> nodesToDelete = new List<BaseDesignerNode>();
            foreach (TextBlockNode var in base.GetChildrenByType<TextBlockNode>())
            {
                if (System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>(), (LayoutDefinitionTextblockNode v) => var.LayoutSlotName == v.InternalName)) == 0)
                    nodesToDelete.Add(var);
            }
            Children.RemoveAll(nodesToDelete);
        }

        /// <summary>
        /// For each attributes definition in the layout, creates a new AttributesNode and fills it
        /// with one node per attribute chosen by ExtractAttributesToInclude. This step does not
        /// check for an existing section with the same slot name. If there is no base object, no
        /// sections are created at all.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            KBObject baseKBObject = GetBaseKBObjectFromParent();
            if (baseKBObject != null)
            {
                List<AbstractAttribute> candidateAtts = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();                    
                foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
                {
                    // The section is attached to this node before its own children are created
                    // under it.
                    AttributesNode newSection = new AttributesNode(this, FormDesignerPart);
                    newSection.CandidateInternalName = attsNodes.InternalName;
                    newSection.LayoutSlotName = attsNodes.InternalName;
                    AddNewChild(newSection);
                    foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAtts, attsNodes))
                    {
                        AttributeNode attNode;
                        VariableNode varSlot;
                        SDTVariableNode sDTVarSlot;
                        // The source depends only on the base object, so every attribute in a
                        // section gets the same node kind. Transaction sources use DefaultSource,
                        // procedure and data provider sources give variables, and SDT sources give
                        // SDT field nodes.
                        DynamicLayoutVariableSourceEnum dynamicLayoutVariableSourceEnum = GetLayoutVariableSourceFromDataSource();
                        switch(dynamicLayoutVariableSourceEnum)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                attNode = new AttributeNode(newSection, this.FormDesignerPart);
                                attNode.CandidateInternalName = att.CandidateInternalName;
                                attNode.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
                                attNode.Visible = att.VisibleDefault;
                                newSection.AddNewChild(attNode);
                            break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                varSlot = new VariableNode(newSection, this.FormDesignerPart);
                                varSlot.CandidateInternalName = att.CandidateInternalName;
                                varSlot.BasedOn = new DT.BasedOnReference(att.BasedOn.ObjKey);
                                varSlot.Visible = att.VisibleDefault;
                                newSection.AddNewChild(varSlot);
                            break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                sDTVarSlot = new SDTVariableNode(newSection, this.FormDesignerPart);
                                sDTVarSlot.CandidateInternalName = att.CandidateInternalName;
                                sDTVarSlot.Field = att.Name;
                                sDTVarSlot.Visible = att.VisibleDefault;
                                newSection.AddNewChild(sDTVarSlot);
                            break;
                            // An unmatched source value adds nothing for this attribute, though
                            // the section itself has already been added.
                            default:
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one ActionsNode per actions definition, named after it. No children are created and
        /// no existing sections are checked.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode actionsNode in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode newSection = new ActionsNode(this, FormDesignerPart);
                newSection.CandidateInternalName = actionsNode.InternalName;
                newSection.LayoutSlotName = actionsNode.InternalName;
                AddNewChild(newSection);
            }
        }

        /// <summary>
        /// Picks attributes according to the definition's AttributeImportInference setting. All
        /// returns every candidate. Unused drops candidates already used by a LayoutVariableNode
        /// child of this node, either through Attribute or through a PropertyPresentation-based
        /// BasedOn. None, or any other value, returns an empty sequence.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> attsToInclude = null;
            AttributeImportInferenceEnum attributeImportInferenceSetting = attsNodes.AttributeImportInference;
            switch (attributeImportInferenceSetting)
            {
                case AttributeImportInferenceEnum.All:
                    attsToInclude = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    // Collects the keys of attributes already shown, either directly or through a
                    // presentation-based reference.
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (var.Attribute != null)
                            usedAttsKeys.Add(var.Attribute.EntityKey);

                        if (var.BasedOn != null && var.BasedOn.BasedOn == BasedOnType.PropertyPresentation)
                            usedAttsKeys.Add(var.BasedOn.ObjKey);
                    }
                    // The Where is lazy and only runs when the caller enumerates the result. It
                    // captures usedAttsKeys as filled at this point.
                    attsToInclude = candidateAtts.Where(att => !(usedAttsKeys.Contains(att.BasedOn.ObjKey)));
                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    // An empty array rather than null, so the caller's foreach just does nothing.
                    attsToInclude = new AbstractAttribute[]{};
                    break;
            }
            return attsToInclude;
        }

        /// <summary>
        /// Resolves the data object behind this content. Under a BaseGridNode the grid's BaseTrn,
        /// DataProvider and GridSDT are used, in that order, and this node's own properties are not
        /// looked at. Otherwise this node's BaseTrn, DataProvider and BasedOnSDT are used, in that
        /// order. Returns null when none is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            // Under a grid parent, a null result from every grid property still returns null, with
            // no fallback to this node's own properties.
            BaseGridNode parentGrid = Parent as BaseGridNode;
            if (parentGrid != null)
            {
                if (parentGrid.BaseTrn != null)
                    return parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                else if (parentGrid.DataProvider != null)
                    return parentGrid.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                else if (parentGrid.GridSDT != null)
                    return parentGrid.GridSDT.GetKBObject(this.FormDesignerPart.Model);
            }
            else
            {
                // The first reference that is set decides the result. For example, with both
                // BaseTrn and BasedOnSDT set, the transaction is used.
                if (BaseTrn != null)
                    return BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                else if (DataProvider != null)
                    return DataProvider.GetKBObject(this.FormDesignerPart.Model);
                else if (BasedOnSDT != null)
                    return BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
            }
            
            return null;
        }

        /// <summary>
        /// Classifies the base object by its runtime type, checking Procedure, Transaction, SDT and
        /// DataProvider in that order. A null base object counts as Transaction. Any other object
        /// type throws an SDPanelDesignerException that names the object.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseKBObject = this.GetBaseKBObjectFromParent();
            if (baseKBObject is Genexus.Common.Objects.Procedure)
                return Datasource_Enum.Procedure;
            else if (baseKBObject is Transaction)
                return Datasource_Enum.Transaction;
            else if (baseKBObject is SDT)
                return Datasource_Enum.SDT;
            else if (baseKBObject is DataProvider)
                return Datasource_Enum.DataProvider;
            else if (baseKBObject == null)
                return Datasource_Enum.Transaction;
            else
                throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKBObject.Name));
        }

        /// <summary>
        /// Deletes each LayoutVariableNode child whose slot name has no
        /// LayoutDefinitionVariableNode of the same name. Deletions are gathered first and applied
        /// afterwards.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> nodesToDelete = new List<BaseDesignerNode>();
            foreach (LayoutVariableNode var in base.GetChildrenByType<LayoutVariableNode>())
            {
                if (System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>(), (LayoutDefinitionVariableNode v) => var.LayoutSlotName == v.InternalName)) == 0)
                    nodesToDelete.Add(var);

            }
            Children.RemoveAll(nodesToDelete);
        }

        /// <summary>
        /// Creates a LayoutVariableNode for each variable definition that has no slot yet. Existing
        /// slots are left as they are, so their settings are not recomputed.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // A child counts as a match only if it is a LayoutVariableNode with the same
                // LayoutSlotName. Children of other types never block the creation.
                if (System.Linq.Enumerable.All(Children, tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode newVarSlot = new LayoutVariableNode(this, this.FormDesignerPart);
                    newVarSlot.LayoutSlotName = varDefinition.InternalName;
                    newVarSlot.Source = GetLayoutVariableSourceFromDataSource();
                    newVarSlot.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    this.AddNewChild(newVarSlot);  
                }
            }
        }

        /// <summary>
        /// Maps the base object's kind to the source used for new nodes. Transaction keeps
        /// DefaultSource, Procedure and DataProvider become Variable, and SDT becomes SDT. Any
        /// exception thrown by GetSelectedSource propagates to the caller.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum ret = DefaultSource;
            switch (GetSelectedSource())
            {
                case Datasource_Enum.Transaction:
                    ret = DefaultSource;
                    break;
                case Datasource_Enum.Procedure:
                case Datasource_Enum.DataProvider:
                    ret = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    ret = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Finds the primary key, description and image attributes among the candidates. Each
        /// output starts as null.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;
            // The key attribute is kept only when exactly one candidate is a primary key. A
            // compound key of two attributes leaves pkAtt null.
            if (System.Linq.Enumerable.Count(System.Linq.Enumerable.Where(candidateAttributes, (AbstractAttribute att) => att.IsPrimaryKey)) == 1)
                 pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
            // When several candidates qualify, the last one wins. With description attributes X
            // then Y, datt ends up as Y. A single attribute can set both datt and iatt.
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;
                if (att.IsImageAttribute)
                    iatt = att;
            }
        }

        /// <summary>
        /// Produces the grid's layout XML. It picks the layout block matching layoutRoot, locates
        /// the user region inside it, transforms that region in place, and returns its outer XML.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject part = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = part.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            XmlNode gridNode = GetDynamicLayoutFormUserRegionRoot(part, definitionRoot, layoutRoot);
            ApplyGridTransformations(gridNode, definitionRoot, layoutRoot, s);
            return gridNode.OuterXml;
        }

        /// <summary>
        /// Rewrites a grid region in place. The rename maps are built first and the grid element is
        /// located. Then the grid's controlName is renamed and default action, collection and
        /// custom properties are set. After that come auxiliary variables, the children's own
        /// transformations, and finally the control and event renaming. Expects Parent to be a
        /// BaseGridNode.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> pairsToReplace = new Dictionary<string, string>();
            Dictionary<string, string> auxPairsToReplace = new Dictionary<string, string>();

            // Both maps are filled before any XML is touched. The grid's custom properties below
            // need the variable map.
            GetControlsAndVariablesTransformationMap(pairsToReplace, auxPairsToReplace);

            XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);

            // A layout used in a grid has to contain a grid matching GridXpathSearchExpression. If
            // it does not, the error names the layout and its grid control.
            if (gridNode == null)            
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

            BaseGridNode gridElement = this.Parent as BaseGridNode;
            // The grid element gets the parent grid's control name directly. This assumes the
            // element carries a controlName attribute.
            gridNode.Attributes["controlName"].Value = gridElement.GetControlNameFromId("Grid");

            if (gridElement.ShouldGenerateDefaultAction())
            {
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", gridElement.GetEventNameFromId("DefaultAction"));
            }

            if (gridElement.GridType == GridType_Enum.SDTGrid)
            {
                SDLayoutHelper.SetProperty(gridNode, "collection", gridElement.GetSDTCollection());
            }

            // Custom properties are plain text, so variables inside them are renamed by string
            // replacement rather than by XPath.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> p in auxPairsToReplace)
                {
                    customProperties = customProperties.Replace(p.Key, p.Value);
                    // Custom properties can hold variable names either raw or XML-escaped. Both
                    // forms are replaced so that an "&Var" stored as "&amp;Var" is renamed too.
                    customProperties = customProperties.Replace(p.Key.Replace("&", "&amp;"), p.Value.Replace("&", "&amp;"));
                }
                gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProperties;
            }

            modifiedNodes.Add(gridNode);

            // Auxiliary variables and child slots are transformed before the renaming step. Both
            // match the XML by the layout's original names.
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);                        
            // Runs last, so the lookups above still see the layout's own control and event names.
            AddNamespaceToControlNamesAndEvents(node, rootNode, pairsToReplace, auxPairsToReplace);
        }

        /// <summary>
        /// The detail counterpart of GetGridLayout. It does the same region selection but has no
        /// grid-specific steps.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {            
            KBObject part = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = part.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            XmlNode detailNode = GetDynamicLayoutFormUserRegionRoot(part, definitionRoot, layoutRoot);
            ApplyDetailTransformations(detailNode, definitionRoot, layoutRoot, s);
            return detailNode.OuterXml;
        }

        /// <summary>
        /// Applies the shared steps to a non-grid region: auxiliary variables, the children's
        /// transformations, then control and event renaming. The variable map is built but only
        /// passed on to the renaming step.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> pairsToReplace = new Dictionary<string, string>();
            Dictionary<string, string> auxPairsToReplace = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(pairsToReplace, auxPairsToReplace);            

            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);            
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);                        
            AddNamespaceToControlNamesAndEvents(node, rootNode, pairsToReplace, auxPairsToReplace);
        }

        /// <summary>
        /// Each content slot rewrites its own part of the XML. The order follows Children, which
        /// ReorderContentNodes aligns with the layout.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach ( BaseDesignerNode n in this.Children.Where(n => (n is IDynamicLayoutContentNode)))
            {
                (n as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        /// <summary>
        /// Repoints data bindings from each auxiliary variable of the layout to this node's own
        /// copy of it. The XPath is relative (.//), so only the given region's subtree is searched.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (Variable variable in GetAuxiliarVariables(rootNode))
            {
                // Matches data elements bound to "&Name". For a variable Count the query is
                // .//data[@attribute="&Count"], and the value becomes "&" plus this node's
                // variable name for the id Count.
                foreach (XmlNode subNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", variable.Name)))
                {
                    subNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(variable.Name);
                    modifiedNodes.Add(subNode);
                }
            }
        }

        /// <summary>
        /// Renames controls using the control map, and onClickEvent handlers from each layout
        /// event's name to this node's event name. Both queries start with //, so they match across
        /// the whole document that owns node, not only its subtree.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> pair in controlNameMap)
            {
                // Each key of the map is put into the XPath as is, so a key is matched only by
                // exact attribute equality.
                foreach (XmlNode subNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", pair.Key)))
                {
                    SDLayoutHelper.SetProperty(subNode,"controlName", pair.Value);
                }
            }
            // Event handlers are matched by the name the layout gives the event and replaced with
            // the name this node generates for the event's MethodName.
            foreach (LayoutDefinitionEventNode evtNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode subNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", evtNode.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(subNode, "onClickEvent", this.GetEventNameFromId(evtNode.MethodName));
                }
            }
        }

        /// <summary>
        /// Content outside a grid always uses the detail transformation path.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return this.GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Builds a map from event names in the layout to event names in the generated panel. The
        /// first part covers method ids defined both on the layout root and on this node's parent,
        /// mapping the layout's name to the parent's. The second part covers each dynamic method,
        /// mapping the layout event's "Event" name to this node's name. Dictionary.Add throws if
        /// two entries produce the same key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> eventNameMap = new Dictionary<string, string>();

            IDictionary<string, MethodDefAttribute> models = this.Parent.GetMethodDefinitionDictionary();
            // Only methods that the parent also defines get a mapping. Layout methods the parent
            // lacks keep their names.
            foreach (MethodDefAttribute els in (layoutRootNode as BaseDesignerNode).GetMethodDefinitionDictionary().Values)
            {
                if (models.ContainsKey(els.InternalId))
                {
                    eventNameMap.Add((layoutRootNode as BaseDesignerNode).GetEventNameFromId(els.InternalId), this.Parent.GetEventNameFromId(els.InternalId));
                }
            }

            // GetDynamicMethods builds one method per layout event node, so each of these ids
            // should resolve to an event node here.
            foreach (MethodDefAttribute att in this.GetDynamicMethods())
            {
                LayoutDefinitionEventNode defNode = layoutRootNode.GetLayoutDefinitionEventNode(att.InternalId);
                eventNameMap.Add(defNode.GetEventNameFromId("Event"), this.GetEventNameFromId(att.InternalId));
            }

            return eventNameMap;
        }

        /// <summary>
        /// Fills two maps. controlNameMap maps layout control names to generated names, and
        /// variableNameMap maps "&amp;" variable names to this node's variables. The order matters:
        /// the grid entry comes first, then each content slot adds its own entries, then auxiliary
        /// variables, and finally remaining controls get a prefix only if no entry exists yet. The
        /// grid entry uses Add, so the maps passed in must not already hold that key.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {            
            SDPanel pattern = DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;            
            LayoutDefinitionRootNode rootNode = pattern.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;            
            // Under a grid, the layout's grid control is mapped to the parent grid's control name.
            if (this.Parent is BaseGridNode)                
                controlNameMap.Add(rootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            
            foreach (BaseDesignerNode n in this.Children.Where(n => (n is IDynamicLayoutContentNode)))
            {
                (n as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);                                
            }
            
            // Indexer assignment overwrites any entry a slot added for the same variable name.
            foreach (Variable variable in GetAuxiliarVariables(rootNode))
            {
                variableNameMap["&" + variable.Name] = "&" + this.GetVariableNameFromId(variable.Name);
            }
            
            // Controls not yet mapped get the parent's internal name as a prefix. Control Title
            // under parent Grid1 becomes Grid1_Title. Elements with an empty controlName are
            // skipped by the XPath.
            foreach (XmlNode n in GetDynamicLayoutFrom(pattern).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(n.Attributes["controlName"].Value))
                    controlNameMap[n.Attributes["controlName"].Value] = this.Parent.InternalName + "_" + n.Attributes["controlName"].Value;
            }
        }

        /// <summary>
        /// Content inside a grid can only open its layout. Elsewhere the layout can also be
        /// changed.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(this.Parent is BaseGridNode))
                yield return new CommandChangeLayout();
            yield return new CommandOpenLayout();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Declares one method per event node of the layout. Each method's name pattern is computed
        /// from the same control and variable maps used to rewrite the XML, so method names match
        /// the renamed controls.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            BaseCollection<MethodDefAttribute> atts = new BaseCollection<MethodDefAttribute>();
            
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode) layoutElements.FormDesignerPart.RootElement;
            KBObject part = layoutElements.FormDesignerPart.KBObject;

            XmlDocument doc = new XmlDocument();
            XmlElement newRoot = doc.CreateElement("detail");
            (part as SDPanel).PatternPart.PanelElement.ToXml(newRoot, Jalnora.Packages.Patterns.Objects.SerializationFormat.PanelDefinition);
            doc.AppendChild(newRoot);

            Dictionary<string, string> pairsToReplace = new Dictionary<string, string>();
            Dictionary<string, string> auxPairsToReplace = new Dictionary<string, string>();

            this.GetControlsAndVariablesTransformationMap(pairsToReplace, auxPairsToReplace);
            
            // Each method keeps the event node's MethodName as its id. GetMethod later uses that
            // id to look the event up again.
            foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute attr = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType, eventNode.MethodVisibilityTypeEnum, eventNode.GetFinalGenerationEventNamePattern(pairsToReplace, auxPairsToReplace), false);
                atts.Add(attr);
            }

            return atts;
        }

        /// <summary>
        /// Returns the user-written source of the layout event behind the method, rewritten through
        /// GetMappedSource. The event node is found through the root above the UI elements node.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string internalId = method.InternalId;
            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode evtNode = ((layoutElements as BaseDesignerNode).Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(internalId);
            
            return GetMappedSource(evtNode.GetUserDefinedEventSource(), layoutElements);            
        } 

        /// <summary>
        /// Same rewrite for a standard event, whose source is looked up on the layout root by event
        /// id.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode layoutElements = this.GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
        }

        /// <summary>
        /// Rewrites layout event code so it refers to this node's controls, variables and events. A
        /// null source short-circuits to null before any maps are built. All three maps are rebuilt
        /// on every call.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)            
                return null;            
                        
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)(layoutElements as BaseDesignerNode).FormDesignerPart.RootElement;

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(dictionary, dictionary2);
            Dictionary<string, string> dictionary3 = new Dictionary<string, string>();
            dictionary3 = this.GetMethodNameTransformationMap(rootNode);

            // Control renames: each whole word, one not touching other word characters, is passed
            // to an evaluator built over the control map.
            layoutSource = Regex.Replace(layoutSource, "(?<!\\w)(\\w+)(?!\\w)", new MatchEvaluator(new ControlMatchEvaluator(dictionary).Evaluator));
            // Variable renames: each &-prefixed identifier, along with the one non-word character
            // after it if there is one, forms the match handed to the evaluator over the variable
            // map.
            layoutSource = Regex.Replace(layoutSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(dictionary2).Evaluator));
            // Event renames: the quoted name after "Do" and whitespace is the captured group given
            // to the evaluator over the method-name map. The greedy .+ runs to the last quote on
            // the line.
            layoutSource = Regex.Replace(layoutSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new MatchEvaluator(new ControlMatchEvaluator(dictionary3).Evaluator));
            
            layoutSource = RemoveUnneededSlots(layoutSource);

            return layoutSource;
        }

        private string RemoveUnneededSlots(string layoutSource)
        {
            return layoutSource;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }       
        
        /// <summary>
        /// Declares one private variable per auxiliary variable of the layout. The pattern keeps a
        /// literal placeholder: for a variable Count, "{{InternalName}}_{0}" formats to
        /// "{InternalName}_Count".
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            List<VariableDefAttribute> vars = new List<VariableDefAttribute>();
            foreach (Variable variable in GetAuxiliarVariables((DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)))
            {
                // Doubled braces escape string.Format, so "{InternalName}" survives into the
                // pattern. Only {0} is substituted.
                vars.Add(new VariableDefAttribute(variable.Name, VariableVisibilityType_Enum.Private, string.Format( "{{InternalName}}_{0}", variable.Name), false));
            }
            return vars;
        }

        /// <summary>
        /// Yields a copy of each auxiliary variable, keyed by its original name, then adds the SDT
        /// variable when BasedOnSDT is set. The iterator is lazy, so the layout is only resolved
        /// when the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            foreach (Variable variable in GetAuxiliarVariables((DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)))
            {
                Variable v = variable.Clone(varPart) as Variable;
                yield return new FormVariable(v, variable.Name);
            }
            // The SDT variable's custom type is created from the referenced SDT object. Its key
            // "SDTVariable" matches the VariableDef on the class.
            LayoutContentNode layoutContentNode = this;
            if (layoutContentNode.BasedOnSDT != null)
            {                
                Variable sdtVar = new Variable(varPart);                    
                Jalnora.Genexus.Common.Objects.SDT sdtType = layoutContentNode.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;                
                sdtVar.SetPropertyValue("ATTCUSTOMTYPE",
                Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdtType, eDBType.GX_SDT)
                    );                    
                yield return new FormVariable(sdtVar, "SDTVariable");                    
            }
        }

        /// <summary>
        /// Resolves the generated name of the SDT variable declared by the class-level VariableDef.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        #region ICanDeleteChildNode Members

        /// <summary>
        /// Only variable slots with no LayoutSlotName can be deleted. Slots tied to a layout
        /// element are recreated by the sync anyway, so deleting them is refused.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return ((child is LayoutVariableNode) && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName));
        }

        #endregion

        /// <summary>
        /// Resolves the UI elements node of the current layout. The hard cast throws if the
        /// layout's root is not a LayoutDefinitionRootNode.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// Serializes the layout panel into a new document under a "detail" root element. Each call
        /// builds a fresh document, so changes to it never reach the panel.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(KBObject layout)
        {
            SDPanel panel = layout as SDPanel;
            XmlDocument doc = new XmlDocument();
            XmlElement newRoot = doc.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(newRoot, Jalnora.Packages.Patterns.Objects.SerializationFormat.PanelDefinition);
            doc.AppendChild(newRoot);
            return doc;
        }

        /// <summary>
        /// Chooses the layout block for the target platform and orientation and returns its user
        /// region. It starts with the first layout block and then takes the last block that
        /// matches. A missing attribute on either side counts as a match.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(KBObject layout, LayoutDefinitionRootNode definitionRoot, XmlNode layoutRoot)
        {
            string platform = layoutRoot.Attributes["Platform"] != null ? layoutRoot.Attributes["Platform"].Value : null;
            string orientation = layoutRoot.Attributes["Orientation"] != null ? layoutRoot.Attributes["Orientation"].Value : null;

            XmlDocument layoutDocument = GetDynamicLayoutFrom(layout);
            // Fallback when no candidate matches. It stays null only if the document has no layout
            // element at all.
            XmlNode selectedLayout = layoutDocument.SelectSingleNode("//layout");
            foreach (XmlNode candidate in layoutDocument.SelectNodes("//layout"))
            {
                string candidatePlatform = candidate.Attributes["Platform"] != null ? candidate.Attributes["Platform"].Value : null;
                string candidateOrientation = candidate.Attributes["Orientation"] != null ? candidate.Attributes["Orientation"].Value : null;
                bool matches = true;
                // Example: the target has Platform P and no Orientation. Candidates are A
                // (Platform Q), B (Platform P) and C (no Platform). B and C both match, and C is
                // chosen because it comes last.
                if (platform != null && candidatePlatform != null)
                    matches = matches && candidatePlatform == platform;
                if (orientation != null && candidateOrientation != null)
                    matches = matches && orientation == candidateOrientation;
                if (matches)
                    selectedLayout = candidate;
            }
            // The region is found with the layout definition's own XPath, relative to the chosen
            // layout block.
            return selectedLayout.SelectSingleNode(definitionRoot.UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Auxiliary variables are the layout panel's variables that are neither standard nor among
        /// the names the layout last generated. They are the extra variables that this node copies
        /// and renames for itself.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(LayoutDefinitionRootNode layoutRootNode)
        {
            var layoutGeneratedVariables = layoutRootNode.LastGeneratedVariables();
            return (layoutRootNode.FormDesignerPart.KBObject as SDPanel).GetPart().Variables.Where(variable => !layoutGeneratedVariables.Contains(variable.Name) && !variable.IsStandard);
        }

        public override int GetHelpPageId()
        {
            return 20896;
        }
    }
}
