/*
 * Keeps a layout-content node in a panel designer in step with a referenced layout panel, and
 * turns that panel's form and event code into output bound to this node. When the layout reference
 * changes, the node reads the layout definition's UI elements. It adds or drops child nodes for
 * variable, action and textblock slots, and for attributes and actions sections, then reorders the
 * slot children to follow the definition. At generation time GetDetailLayout or GetGridLayout
 * serialize the referenced panel and pick the layout for the target platform and orientation. They
 * then rewrite control names, variable names and click events through the maps that
 * GetControlsAndVariablesTransformationMap builds. Those same maps, plus a method-name map, are
 * applied by regex to the event code that GetMethod and GetStandardMethodSource return. The parent
 * decides the data source: under a grid, the grid's transaction, data provider or SDT is used
 * instead of this node's own properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares a method-scoped variable whose name pattern is the node's internal name plus
    /// "_SDT". GetVariables and BasedOnSDTVariableName refer to it by the id "SDTVariable".
    /// </summary>
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    [VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.ScopedMethod, "{InternalName}_SDT", true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {

        /// <summary>
        /// Shows the referenced layout's name in the tree; for example, a layout named Header gives
        /// "Content (Header)". With no layout set, the plain internal name is shown.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                    return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";

                return this.InternalName;
            }
        }

        /// <summary>
        /// Reference to the panel whose layout definition drives this node's children, declared as
        /// a required reference. Validate resyncs the children when a non-null value is validated
        /// for it.
        /// </summary>
        [BaseDesignerNodeUIValidator]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Required)]
        public KBObjectReference DynamicLayout
        {
            get { return base.GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { this.SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// Variable source used when the data source resolves to a transaction or to nothing.
        /// IsVisibleProperty always hides it.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { this.SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// This node's own data sources, consulted by GetBaseKBObjectFromParent only when the
        /// parent is not a BaseGridNode, in the order BaseTrn, DataProvider, BasedOnSDT.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BaseTrn
        {
            get { return base.GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { this.SetPropertyValue("BaseTrn", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Besides acting as a data source, a non-null value makes GetVariables declare the
        /// SDTVariable variable typed on this SDT.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [NodePropertyDefinition]
        public KBObjectReference BasedOnSDT
        {
            get { return base.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { this.SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// The three data-source properties are hidden when the parent is a LayoutGridNode.
        /// DefaultSource is never shown, and every other property is always shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "BaseTrn" ||
               propertyName == "DataProvider" ||
               propertyName == "BasedOnSDT")
                return !(this.Parent is LayoutGridNode);

            else if (propertyName == "DefaultSource")
                return false;

            return true;
        }

        /// <summary>
        /// Resyncs using the current property value; DynamicLayout must be set, because the private
        /// overload dereferences the reference without a check.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(DynamicLayout);
        }

        /// <summary>
        /// Add-or-drop passes for variable, action and textblock slots run first, then the
        /// attributes and actions section nodes are appended. ReorderContentNodes runs last, so
        /// every child exists before it is sorted to match the definition.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            // Loads the referenced panel and takes the UI elements child of its form root. The
            // cast throws if that root is not a LayoutDefinitionRootNode.
            LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();

            UpdateVariableSlotsInLayout(layoutElements);

            UpdateActionSlotsInLayout(layoutElements);

            UpdateTextblockSlotsInLayout(layoutElements);

            UpdateAttributesSectionsInLayout(layoutElements);

            UpdateActionsSectionsInLayout(layoutElements);

            ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Takes out every IDynamicLayoutContentNode child and re-adds them in the order of the
        /// definition's children, matching each LayoutSlotName to a definition's InternalName.
        /// Non-content children keep their places ahead of the re-added ones. For example,
        /// definitions A, B with content children B, A come back as A, B. A content node whose slot
        /// matches no definition is not re-added. When two nodes share a slot, only the first is
        /// kept.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();

            foreach (var node in this.Children)
            {
                if (node is IDynamicLayoutContentNode)
                    nodesToRemove.Add(node);
            }

            this.Children.RemoveAll(nodesToRemove);

            foreach (var layoutDefinitionNode in layoutElements.Children)
                this.Children.Add(nodesToRemove.FirstOrDefault(n => ((IDynamicLayoutContentNode)n).LayoutSlotName == layoutDefinitionNode.InternalName));
        }

        /// <summary>
        /// Candidate attributes come from the structure inferred for the resolved base object. With
        /// no base object the list stays empty, the key, description and image attributes stay
        /// null, and unfilled slots still get new variable nodes.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null, datt = null, iatt = null;
            KBObject parentBaseObject = null;
            if ((parentBaseObject = GetBaseKBObjectFromParent()) != null)
                candidateAttributes = ((IStructureInference)ObjectStructureHelper.GetStructureInference(parentBaseObject)).GetCandidateAttributes();

            // Both a null result from GetCandidateAttributes and an empty list skip the search,
            // leaving pkAtt, datt and iatt null.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
                GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);

            // Filling runs before pruning, so each defined slot gains at most one node and nodes
            // whose slot has vanished are dropped afterwards.
            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Adds a LayoutActionNode for each action definition that has none, then removes action
        /// nodes whose slot name matches no direct child definition of the UI elements node.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {

            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // The double negation means: skip when some child is already a LayoutActionNode
                // bound to this slot. Repeated resyncs therefore keep the existing node instead of
                // adding a second one.
                if (!this.Children.All(tv => !(tv is LayoutActionNode && ((LayoutActionNode)tv).LayoutSlotName == actionDefinition.InternalName)))
                    continue;

                var newLayoutAction = new LayoutActionNode(this, FormDesignerPart);
                newLayoutAction.LayoutSlotName = actionDefinition.InternalName;
                // Copies the definition's properties into the new node before it is attached.
                newLayoutAction.InferPropertiesFromLayout(actionDefinition);
                AddNewChild(newLayoutAction);
            }

            List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();

            foreach (LayoutActionNode action in this.GetChildrenByType<LayoutActionNode>())
            {
                if (actionDefinitions.Where(v => action.LayoutSlotName == v.InternalName).IsEmpty())
                    nodesToRemove.Add(action);

            }

            // Nodes are collected during the loop and removed in one call afterwards, so the
            // children are not changed while they are being enumerated.
            this.Children.RemoveAll(nodesToRemove);
        }

        /// <summary>
        /// Runs the same add-then-prune cycle as the action slots, for textblocks. Each new node
        /// proposes the slot name as its internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (!this.Children.All(layoutNode => !(layoutNode is TextBlockNode && ((TextBlockNode)layoutNode).LayoutSlotName == txtDef.InternalName)))
                    continue;

                var txt = new TextBlockNode(this, FormDesignerPart);
                txt.LayoutSlotName = txtDef.InternalName;
                txt.CandidateInternalName = txtDef.InternalName;
                AddNewChild(txt);
            }

            List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> txtDefs = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();

            foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
            {
                if (txtDefs.Where(v => txt.LayoutSlotName == v.InternalName).IsEmpty())
                    nodesToRemove.Add(txt);
            }

            this.Children.RemoveAll(nodesToRemove);
        }

        /// <summary>
        /// For each attributes definition, a new AttributesNode is appended and filled with one
        /// child per attribute chosen by ExtractAttributesToInclude. The kind of child depends on
        /// the resolved variable source.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            DynamicLayoutVariableSourceEnum layoutVariableSource;
            foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode attsNode = new AttributesNode(this, FormDesignerPart);
                attsNode.CandidateInternalName = attsNodes.InternalName;
                attsNode.LayoutSlotName = attsNodes.InternalName;
                AddNewChild(attsNode);

                // The base object is resolved again for each definition. When none is set, the
                // section node is added with no children.
                KBObject parentBaseObject = GetBaseKBObjectFromParent();

                if (parentBaseObject != null)
                {
                    List<AbstractAttribute> candidateAttributes = ((IStructureInference)ObjectStructureHelper.GetStructureInference(parentBaseObject)).GetCandidateAttributes();

                    foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAttributes, attsNodes))
                    {
                        // A Variable source adds a VariableNode based on the attribute. An
                        // Attribute source adds an AttributeNode referencing it. An SDT source
                        // adds an SDTVariableNode bound to the field of the same name. Any other
                        // value adds no child for that attribute.
                        layoutVariableSource = GetLayoutVariableSourceFromDataSource();
                        switch (layoutVariableSource)
                        {
                            case DynamicLayoutVariableSourceEnum.Variable:
                                var varNode1 = new VariableNode(attsNode, FormDesignerPart);
                                varNode1.CandidateInternalName = att.CandidateInternalName;
                                varNode1.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                varNode1.Visible = att.VisibleDefault;
                                attsNode.AddNewChild(varNode1);
                                break;
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                var newAttNode = new AttributeNode(attsNode, FormDesignerPart);
                                newAttNode.CandidateInternalName = att.CandidateInternalName;
                                newAttNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                newAttNode.Visible = att.VisibleDefault;
                                attsNode.AddNewChild(newAttNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                var varNode2 = new SDTVariableNode(attsNode, FormDesignerPart);
                                varNode2.CandidateInternalName = att.CandidateInternalName;
                                varNode2.Field = att.Name;
                                varNode2.Visible = att.VisibleDefault;
                                attsNode.AddNewChild(varNode2);
                                break;
                        }
                    }
                }
            }

            // Drops attributes nodes whose slot is no longer defined, after all new sections are
            // in place.
            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// Compares each AttributesNode's LayoutSlotName with the InternalName of the direct child
        /// definitions. A node with no match, including one whose slot name is null, is removed.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionAttributesNode> attsDefNodes = layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();

            foreach (AttributesNode attNode in this.GetChildrenByType<AttributesNode>())
            {
                if (attsDefNodes.Where(att => att.InternalName == attNode.LayoutSlotName).IsEmpty())
                    nodesToRemove.Add(attNode);
            }

            this.Children.RemoveAll(nodesToRemove);
        }

        /// <summary>
        /// Appends one ActionsNode per actions definition and uses the definition's name for both
        /// its candidate name and its slot. Actions sections are never pruned here.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            ActionsNode actions;

            foreach (LayoutDefinitionActionsNode actionsDef in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                actions = new ActionsNode(this, FormDesignerPart);
                actions.CandidateInternalName = actionsDef.InternalName;
                actions.LayoutSlotName = actionsDef.InternalName;

                AddNewChild(actions);
            }
        }

        /// <summary>
        /// Picks which candidates fill an attributes section, based on the definition's import
        /// setting. All takes every candidate. Unused takes those not already bound by a slot
        /// variable. None, or any other value, takes nothing.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> retVal;
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    retVal = candidateAtts;

                    break;
                case AttributeImportInferenceEnum.Unused:

                    // Collects the keys bound to LayoutVariableNode children, either directly
                    // through Attribute or through a BasedOn of attribute type. For example, if
                    // slot variables already use CustomerId and CustomerName, Unused returns only
                    // the other candidates.
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode varNode in this.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (varNode.Attribute != null)
                            usedAttsKeys.Add(varNode.Attribute.EntityKey);

                        if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                            usedAttsKeys.Add(varNode.BasedOn.ObjKey);
                    }

                    // The filter is deferred and runs when the caller enumerates the result,
                    // checking against the keys collected above.
                    retVal = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));

                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    retVal = Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Under a BaseGridNode parent, tries the grid's BaseTrn, DataProvider, then GridSDT.
        /// Otherwise it tries this node's BaseTrn, DataProvider, then BasedOnSDT. The first
        /// non-null reference wins, and null is returned when none is set, including a grid with
        /// all three empty.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            if (this.Parent is BaseGridNode)
            {
                var grid = this.Parent as BaseGridNode;
                if (grid.BaseTrn != null)
                    return grid.BaseTrn.GetKBObject(FormDesignerPart.Model);
                else if (grid.DataProvider != null)
                    return grid.DataProvider.GetKBObject(FormDesignerPart.Model);
                else if (grid.GridSDT != null)
                    return grid.GridSDT.GetKBObject(FormDesignerPart.Model);
            }
            else if (BaseTrn != null)
                return BaseTrn.GetKBObject(FormDesignerPart.Model);
            else if (DataProvider != null)
                return DataProvider.GetKBObject(FormDesignerPart.Model);
            else if (BasedOnSDT != null)
                return BasedOnSDT.GetKBObject(FormDesignerPart.Model);

            return null;
        }

        /// <summary>
        /// Maps the resolved object's type to a data-source kind, and no object counts as
        /// Transaction. Any type other than the four listed raises SDPanelDesignerException naming
        /// the object.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject parentBaseObject = GetBaseKBObjectFromParent();

            if (parentBaseObject == null)
                return Datasource_Enum.Transaction;
            else if (parentBaseObject is DataProvider)
                return Datasource_Enum.DataProvider;
            else if (parentBaseObject is Transaction)
                return Datasource_Enum.Transaction;
            else if (parentBaseObject is Procedure)
                return Datasource_Enum.Procedure;
            else if (parentBaseObject is SDT)
                return Datasource_Enum.SDT;
            else
                throw new SDPanelDesignerException(String.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, parentBaseObject.Name));
        }

        /// <summary>
        /// Removes slot variable nodes whose slot name matches no variable definition among the
        /// direct children. A node with a null or empty slot name matches no definition that has a
        /// non-empty name, so it is removed too.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> nodesToRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionVariableNode> varDefs = layoutElements.Children.OfType<LayoutDefinitionVariableNode>();

            foreach (LayoutVariableNode varNode in this.GetChildrenByType<LayoutVariableNode>())
            {
                BaseDesignerNode var = varNode;
                if (!(varDefs.Any(v => ((LayoutDefinitionVariableNode)v).InternalName == varNode.LayoutSlotName)))
                    nodesToRemove.Add(var);
            }

            this.Children.RemoveAll(nodesToRemove);
        }

        /// <summary>
        /// Creates a LayoutVariableNode for each variable definition that no child fills yet. Its
        /// source comes from the data source, and its other properties are inferred from the key,
        /// description and image attributes and the candidate list.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // True only when no child is a LayoutVariableNode bound to this slot, so an
                // existing node is kept rather than replaced.
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode varNode = new LayoutVariableNode(this, base.FormDesignerPart);
                    varNode.LayoutSlotName = varDefinition.InternalName;
                    varNode.Source = GetLayoutVariableSourceFromDataSource();
                    varNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    this.AddNewChild(varNode);
                }
            }
        }

        /// <summary>
        /// DataProvider and Procedure sources give Variable, and SDT gives SDT. Transaction, which
        /// is also the result when no object is resolved, defers to DefaultSource. An unsupported
        /// source object throws from GetSelectedSource.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum layoutVariableSource;
            switch (GetSelectedSource())
            {
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.Procedure:
                    layoutVariableSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    layoutVariableSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                case Datasource_Enum.Transaction:
                default:
                    layoutVariableSource = this.DefaultSource;
                    break;
            }
            return layoutVariableSource;
        }

        /// <summary>
        /// Finds the key, description and image attributes. When several candidates carry the
        /// description or image flag, the last one in list order wins.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;

            if (candidateAttributes.Count((att) => { return att.IsPrimaryKey; }) == 1) //Si tiene mas de una PK no tiene sentido definir un campo para la misma.
                pkAtt = candidateAttributes.First((att) => { return att.IsPrimaryKey; });

            foreach (var att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;
                if (att.IsImageAttribute)
                    iatt = att;
            }
        }

        /// <summary>
        /// Serializes the referenced panel and takes the user region of the layout that fits the
        /// target. It then applies the grid rewrites to that subtree in place and returns its XML
        /// text.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject dynamicLayout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode layoutDefinitionRoot = ((LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement);
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(dynamicLayout, layoutDefinitionRoot, layoutRoot);
            ApplyGridTransformations(node, layoutDefinitionRoot, layoutRoot, s);

            return node.OuterXml;
        }

        /// <summary>
        /// The name maps are built first. The grid element then takes the parent grid's control
        /// name, default action and SDT collection, and its custom properties get variable names
        /// replaced. After that, auxiliary variables, content children and the name maps are
        /// applied, in that order. A BaseGridNode parent is required, because grid is dereferenced.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            var modifiedNodes = new List<XmlNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            var gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);

            // Stops generation with an exception naming the layout and its grid control when the
            // definition's grid XPath finds nothing in the region.
            if (gridNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

            var grid = this.Parent as BaseGridNode;

            // Only a scroll height of exactly "100%" is copied to the region's height; any other
            // value leaves the region unchanged.
            if (grid.ScrollHeight == "100%")
                SDLayoutHelper.SetProperty(node, "height", grid.ScrollHeight);

            gridNode.Attributes["controlName"].Value = grid.GetControlNameFromId("Grid");

            if (grid.ShouldGenerateDefaultAction())
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", grid.GetEventNameFromId("DefaultAction"));

            // Only SDT grids get a collection property, which is taken from the parent grid.
            if (grid.GridType == GridType_Enum.SDTGrid)
                SDLayoutHelper.SetProperty(gridNode, "collection", grid.GetSDTCollection());

            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customPropertiesString = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                foreach (KeyValuePair<string, string> kvp in variableNameMap)
                {
                    // Custom properties are stored as escaped text, so each variable name is
                    // replaced in its raw form and again with "&" written as "&amp;". For example,
                    // "&Qty" matches both "&Qty" and "&amp;Qty".
                    customPropertiesString = customPropertiesString.Replace(kvp.Key, kvp.Value);
                    customPropertiesString = customPropertiesString.Replace(kvp.Key.Replace("&", "&amp;"), kvp.Value.Replace("&", "&amp;"));
                }

                gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customPropertiesString;
            }

            // The grid element joins modifiedNodes, which is passed on to the auxiliary-variable
            // and child rewrites.
            modifiedNodes.Add(gridNode);

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

            // Name mapping runs last, over the whole document, after all element-specific
            // rewrites.
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Detail-form counterpart of GetGridLayout: it picks the same region and applies the
        /// detail rewrites instead.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject dynamicLayout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode layoutDefinitionRoot = ((LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement);
            XmlNode node = GetDynamicLayoutFormUserRegionRoot(dynamicLayout, layoutDefinitionRoot, layoutRoot);
            ApplyDetailTransformations(node, layoutDefinitionRoot, layoutRoot, s);

            return node.OuterXml;
        }

        /// <summary>
        /// Follows the same sequence as the grid variant without the grid-element steps, so no grid
        /// parent is needed.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            var modifiedNodes = new List<XmlNode>();

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Every element whose controlName equals a map key gets the mapped name. Then each
        /// onClickEvent that names a layout event is pointed at this node's event name for that
        /// method. Both XPaths start with "//", so they search the whole owning document rather
        /// than only the given node.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> kvp in controlNameMap)
            {
                foreach (XmlNode currentNodeToApplyTransformation in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", kvp.Key)))
                    SDLayoutHelper.SetProperty(currentNodeToApplyTransformation, "controlName", kvp.Value);
            }


            foreach (var eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode currentNodeToApplyTransformation in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
                    SDLayoutHelper.SetProperty(currentNodeToApplyTransformation, "onClickEvent", ((BaseDesignerNode)this).GetEventNameFromId(eventNode.MethodName));
            }
        }

        /// <summary>
        /// For each auxiliary variable of the layout, data elements bound to "&amp;Name" are
        /// rebound to this node's generated name and added to modifiedNodes. For example,
        /// "&amp;Count" becomes "&amp;" plus GetVariableNameFromId("Count").
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (var varGen in GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode datasnew in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", varGen.Name)))
                {
                    datasnew.Attributes["attribute"].Value = "&" + ((BaseDesignerNode)this).GetVariableNameFromId(varGen.Name);
                    modifiedNodes.Add(datasnew);
                }
            }
        }

        /// <summary>
        /// Each content child rewrites its own slot in the subtree, in Children order, which
        /// ReorderContentNodes keeps in definition order.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (IDynamicLayoutContentNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
                child.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
        }

        /// <summary>
        /// Always yields the detail form, whatever the parent is.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Maps event names used inside the layout's code to names in the generated panel. Standard
        /// events that the parent also defines map to the parent's event names. Each dynamic method
        /// maps the layout event's "Event" name to this node's event name for that method. A
        /// repeated key makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> nameMap = new Dictionary<string, string>();

            IDictionary<string, MethodDefAttribute> currentEvents = Parent.GetMethodDefinitionDictionary();
            IDictionary<string, MethodDefAttribute> eventsSpecifiedInLayout = layoutRootNode.GetMethodDefinitionDictionary();

            foreach (MethodDefAttribute eventInLayout in eventsSpecifiedInLayout.Values)
            {
                if (currentEvents.ContainsKey(eventInLayout.InternalId))
                    nameMap.Add(layoutRootNode.GetEventNameFromId(eventInLayout.InternalId), Parent.GetEventNameFromId(eventInLayout.InternalId));
            }

            foreach (MethodDefAttribute method in GetDynamicMethods())
            {
                LayoutDefinitionEventNode layoutEventNode = layoutRootNode.GetLayoutDefinitionEventNode(method.InternalId);

                nameMap.Add(layoutEventNode.GetEventNameFromId("Event"), GetEventNameFromId(method.InternalId));
            }

            return nameMap;
        }

        /// <summary>
        /// Fills both maps for the current layout: the grid control under a grid, each content
        /// child's own controls and variables, and each auxiliary variable as "&amp;Name" to this
        /// node's generated name. Last, every other named control in the panel gets a prefixed
        /// name.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            var dynamicLayout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
            LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)(dynamicLayout).Parts.Get<FormDesignerPart>().RootElement;

            // The layout's grid control maps to the parent grid's control name.
            if (Parent is BaseGridNode)
                controlNameMap.Add(layoutDefinitionRoot.GetControlNameFromId("Grid"), Parent.GetControlNameFromId("Grid"));

            var layout = layoutDefinitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var c in this.Children.Where(n => n is IDynamicLayoutContentNode))
                (c as IDynamicLayoutContentNode).AddControlsToTransformationMap(layout, controlNameMap, variableNameMap);

            foreach (Variable var in GetAuxiliarVariables(layoutDefinitionRoot))
            {
                // The indexer overwrites any entry a child already added for the same variable, so
                // auxiliary-variable names take precedence.
                variableNameMap["&" + var.Name] = "&" + ((BaseDesignerNode)this).GetVariableNameFromId(var.Name);
            }


            //Agregar a la tranformación los controles/eventos que existen de la región dinámica que no se chocan con los 
            //eventos/controles genrados a partir de los diseñadores
            foreach (XmlNode controlNode in GetDynamicLayoutFrom(dynamicLayout).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                // Entries already set by the grid or by children keep their values. Other controls
                // get a prefix: the grid's internal name under a grid, otherwise this node's. For
                // example, Button1 in a node named Content1 maps to Content1_Button1.
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                    controlNameMap[controlNode.Attributes["controlName"].Value] = (Parent is BaseGridNode ? ((BaseDesignerNode)this.Parent).InternalName : this.InternalName) + "_" + controlNode.Attributes["controlName"].Value;
            }
        }

        /// <summary>
        /// Changing the layout is offered only outside grids; opening the layout is always offered.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(this.Parent is BaseGridNode))
                yield return new CommandChangeLayout();

            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// No child types are offered for manual adding; children come only from the layout resync.
        /// </summary>
        protected override IEnumerable<System.Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<System.Type>();
        }

        /// <summary>
        /// Builds one method per layout event node, keeping its name, type and visibility. Its
        /// generated event name pattern is resolved through the control and variable maps.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> retVal = new BaseCollection<MethodDefAttribute>();

            LayoutDefinitionUIElementsNode layoutUIElements = this.GetLayoutDefinitionUIElements();

            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutUIElements.FormDesignerPart.RootElement;


            KBObject o = layoutUIElements.FormDesignerPart.KBObject;
            XmlDocument doc = new XmlDocument();
            XmlElement elem = doc.CreateElement("detail");

            ((SDPanel)o).PatternPart.PanelElement.ToXml(elem, SerializationFormat.Full);
            doc.AppendChild(elem);


            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);


            foreach (LayoutDefinitionEventNode layoutEventNode in ((LayoutDefinitionRootNode)layoutRootNode).GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute method = new MethodDefAttribute(layoutEventNode.MethodName,
                                                        layoutEventNode.MethodType,
                                                        layoutEventNode.MethodVisibilityTypeEnum,
                                                        layoutEventNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
                retVal.Add(method);
            }

            return retVal;
        }

        /// <summary>
        /// Finds the layout event whose method name equals the method's internal id and returns its
        /// user code with names remapped. The result is null when that code is null.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string layoutMethodName = method.InternalId;
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode layoutEventNode = (layoutElements.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(layoutMethodName);


            return GetMappedSource(layoutEventNode.GetUserDefinedEventSource(), layoutElements);
        }

        /// <summary>
        /// Applies the same remapping to a standard event's code taken from the layout root.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            var layoutElements = GetLayoutDefinitionUIElements();
            var rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            return GetMappedSource(rootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
        }

        /// <summary>
        /// Renames in three passes: words between non-word characters through the control map,
        /// &amp;-variables through the variable map, then quoted Do targets through the method map.
        /// A null source returns null without building any map.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            LayoutDefinitionRootNode rootNode;

            if (layoutSource != null)
            {
                rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

                Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
                Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
                GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

                // A word must have a non-word character on each side to match. For example, in "
                // Button1.Visible" the group Button1 is passed to the evaluator with the control
                // map.
                layoutSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"\W(\w+)\W", new Common.ControlMatchEvaluator(controlNameMap).Evaluator);
                // Matches & followed by a letter and then letters, digits or underscores, with an
                // optional trailing non-word character, as in "&Qty)".
                layoutSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new Common.ControlMatchEvaluator(variableNameMap).Evaluator);


                Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap(rootNode);

                // Matches Do, whitespace, then a quoted run. Because .+ is greedy, the run extends
                // to the last quote on that line, as in Do 'Refresh'.
                layoutSource = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new Common.ControlMatchEvaluator(methodNameMap).Evaluator);

                layoutSource = RemoveUnneededSlots(layoutSource);

                return layoutSource;
            }

            return null;
        }

        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Produces one method-scoped definition per auxiliary variable, named with this node's
        /// internal name, "_", and the variable's name. For example, Total gives Content1_Total in
        /// a node named Content1.
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variables = new List<VariableDefAttribute>();

            foreach (Variable varHandlebars in GetAuxiliarVariables(((LayoutDefinitionRootNode)((SDPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)))
                variables.Add(new VariableDefAttribute(varHandlebars.Name, VariableVisibilityType_Enum.ScopedMethod, "{InternalName}_" + varHandlebars.Name, false));

            return variables;
        }

        /// <summary>
        /// Yields clones of the auxiliary variables into the given part under their own names, then
        /// the SDTVariable variable when BasedOnSDT is set.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (Variable var in LayoutContentNode.GetAuxiliarVariables(((LayoutDefinitionRootNode)(((SDPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement))))
                yield return new FormVariable(var.Clone(varPart), var.Name);

            //Declaración de SDT
            if (this.BasedOnSDT != null)
            {
                KBObject sdt = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                Variable var = new Variable(varPart);
                var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.INTERNAL));
                yield return new FormVariable(var, "SDTVariable");
            }
        }

        /// <summary>
        /// Generated name of the variable that the class attribute declares under the id
        /// SDTVariable.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Only variable nodes with no layout slot may be deleted; slot-bound nodes and all other
        /// children are kept.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return child is LayoutVariableNode && string.IsNullOrEmpty(((LayoutVariableNode)child).LayoutSlotName);
        }

        /// <summary>
        /// Uses the same lookup as the resync, so DynamicLayout must be set.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return (((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>());
        }

        /// <summary>
        /// Serializes the panel's pattern element into a new document under a "detail" root. The
        /// argument must be an SDPanel.
        /// </summary>
        private static System.Xml.XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel sdPanel = layout as SDPanel;
            var doc = new XmlDocument();
            var elem = (XmlElement)doc.CreateElement("detail");
            sdPanel.PatternPart.PanelElement.ToXml(elem, SerializationFormat.Full);
            doc.AppendChild(elem);
            return doc;
        }

        /// <summary>
        /// Starts from the first layout element. Each later candidate that matches replaces it, so
        /// the last match wins, and a Platform or Orientation missing on either side counts as a
        /// match. For example, a target of X/Portrait with layouts none/none, X/Landscape,
        /// X/Portrait ends on the third; the first also matches but is replaced.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, XmlNode layoutRoot)
        {
            string platform = layoutRoot.Attributes["Platform"] != null ? layoutRoot.Attributes["Platform"].Value : null;
            string orientation = layoutRoot.Attributes["Orientation"] != null ? layoutRoot.Attributes["Orientation"].Value : null;
            XmlDocument layoutDoc = GetDynamicLayoutFrom(layout);
            XmlNode node = layoutDoc.SelectSingleNode("//layout");

            foreach (XmlNode possibleNode in layoutDoc.SelectNodes("//layout"))
            {
                string possiblePlatform = possibleNode.Attributes["Platform"] != null ? possibleNode.Attributes["Platform"].Value : null;
                string possibleorientation = possibleNode.Attributes["Orientation"] != null ? possibleNode.Attributes["Orientation"].Value : null;
                bool match = true;

                if (platform != null && possiblePlatform != null)
                    match = possiblePlatform == platform;

                if (orientation != null && possibleorientation != null)
                    match = match && possibleorientation == orientation;

                if (match)
                    node = possibleNode;
            }

            return (XmlNode)node.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Returns the layout panel's variables that are not standard and not among those the
        /// layout root last generated. The filter is deferred and reads the variables when the
        /// result is enumerated.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            var layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();

            return ((SDPanel)((LayoutDefinitionRootNode)layoutRootNode).FormDesignerPart.KBObject).GetPart().Variables.Where(var =>
                !layoutGeneratedVariables.Contains(var.Name) &&
                !var.IsStandard);
        }

        public bool Validate(string propName, object value)
        {
            // Setting a non-null layout reference resyncs the children straight away, and the value
            // is always accepted.
            if (propName == "DynamicLayout" && value as KBObjectReference != null)
                this.OnDynamicLayoutChanged(value as KBObjectReference);

            return true;
        }

        public override int GetHelpPageId()
        {
            return 20896;
        }
    }
}
