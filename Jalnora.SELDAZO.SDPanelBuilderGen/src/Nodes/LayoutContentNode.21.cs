/*
 * Binds a panel region to a layout defined in another SDPanel, given by the DynamicLayout
 * property. It keeps this node's children in step with the slots that layout declares, and it
 * renames the layout's controls, variables and events when code is generated. When DynamicLayout
 * is validated, the slot updates run in a fixed order and then the content children are put in the
 * layout's slot order. For generation, the referenced panel is serialized to XML and the user
 * region matching the target platform and orientation is chosen. That region is then rewritten
 * through the maps built by GetControlsAndVariablesTransformationMap, and event source, dynamic
 * methods and auxiliary variables use the same maps so their names stay consistent with the XML.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Linq;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Artech.Packages.Patterns.Objects;
    using GarmeLin.WorkWithDevices.Objects;
    using Artech.Architecture.Common.Collections;
    using Artech.Genexus.Common;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Artech.Udm.Framework;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Parts;
    using LayoutSize = Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize;

    /// <summary>
    /// Declares a protected variable with id "SDTVariable" whose name follows "{InternalName}_SDT".
    /// GetVariables supplies its SDT type only when BasedOnSDT is set, and BasedOnSDTVariableName
    /// resolves its generated name. In this file, children are created by the slot update methods
    /// from the layout's definitions, and GetSupportChildsTypes lists no child types.
    /// </summary>
    [VariableDef("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ManagesChildrenSet = true, CaptionProperties = "DynamicLayout")]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        /// <summary>
        /// The SDPanel whose form designer root is a LayoutDefinitionRootNode holding the slot
        /// definitions. Layout generation, the variable queries, the method queries and the
        /// transformation maps all resolve this reference to its panel, so they need it to be set.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeUIValidator()]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Model)]
        public KBObjectReference DynamicLayout
        {
            get { return base.GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }

        public override string InternalCaption
        {
            get
            {
                // For a layout named "Card", the caption is "Content (Card)". With no layout
                // chosen, the caption falls back to InternalName.
                return (DynamicLayout != null) ? "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")" : InternalName;
            }
        }


        /// <summary>
        /// Read only by GetLayoutVariableSourceFromDataSource, when the base object is a
        /// Transaction or there is no base object. IsVisibleProperty always hides it from the
        /// property grid.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// First in precedence among this node's own data sources in GetBaseKBObjectFromParent. It
        /// is ignored when the parent is a BaseGridNode, because the grid's sources are read
        /// instead.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return base.GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }


        /// <summary>
        /// Second in precedence after BaseTrn when GetBaseKBObjectFromParent resolves the base
        /// object.
        /// </summary>
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference DataProvider
        {
            get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }


        /// <summary>
        /// Third in precedence after BaseTrn and DataProvider. When set, it also makes GetVariables
        /// emit the "SDTVariable" variable typed from this SDT.
        /// </summary>
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return base.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }
        #region INodeIsVisibleProperty Members
        /// <summary>
        /// The three data source properties are hidden when the parent is a LayoutGridNode.
        /// DefaultSource is always hidden, and every other property is shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "BasedOnSDT" || propertyName == "BaseTrn" || propertyName == "DataProvider")
                return !(Parent is LayoutGridNode);
            else if (propertyName == "DefaultSource")
                return false;
            else
                return true;
        }
        #endregion

        /// <summary>
        /// Update the enviroments before the user choose what to configure on this layout
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            // Uses the stored DynamicLayout value. Validate instead calls the private overload
            // with the incoming value, before that value is stored.
            OnDynamicLayoutChanged(DynamicLayout);
        }

        /// <summary>
        /// Each update adds the children missing for new slots and then drops the children whose
        /// slot is gone, so children for existing slots keep their user edits. ReorderContentNodes
        /// runs last so it sees the final set of children. The cast needs the referenced object's
        /// form designer root to be a LayoutDefinitionRootNode; any other root makes the cast
        /// throw.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();

            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);
            ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Takes every IDynamicLayoutContentNode child out and appends them again in the order of
        /// layoutElements.Children, matching each one by LayoutSlotName. Other children keep their
        /// relative order ahead of them. For example, with definitions [A, B] and children [nodeB,
        /// X, nodeA], the result is [X, nodeA, nodeB].
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> nodesToMoveToBottom = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode n in from n in Children where n is IDynamicLayoutContentNode select n)
            {
                nodesToMoveToBottom.Add(n);
            }
            Children.RemoveAll(nodesToMoveToBottom);

            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                // FirstOrDefault picks the first removed content node whose slot name equals this
                // definition's InternalName.
                Children.Add((from n in nodesToMoveToBottom where ((IDynamicLayoutContentNode)n).LayoutSlotName == layoutDefinitionNode.InternalName select n).FirstOrDefault());
            }
        }

        /// <summary>
        /// Candidate attributes come from the structure inference of the base object. With no base
        /// object, or no candidates, pkAtt, datt and iatt stay null and an empty list is passed on.
        /// New variable slots are filled before RemoveInvalidVariableNodes drops the variable nodes
        /// whose slot left the layout.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null, iatt = null, datt = null;
            KBObject baseObj = GetBaseKBObjectFromParent();
            if (baseObj != null)
            {
                candidateAttributes = ObjectStructureHelper.GetStructureInference(baseObj).GetCandidateAttributes();
            }

            // GetCandidateAttributes may hand back null, and GetSignificantAttributes is called
            // only when at least one candidate exists.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
            }
            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);


            RemoveInvalidVariableNodes(layoutElements);

        }

        /// <summary>
        /// First adds a LayoutActionNode for each action definition that has no bound child, then
        /// removes the action children whose LayoutSlotName matches no action definition in the
        /// layout.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // All(...) is true when no child is a LayoutActionNode bound to this definition's
                // name. Its negation therefore skips definitions that already have a node.
                if (!Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                    continue;

                LayoutActionNode slot = new LayoutActionNode(this, FormDesignerPart);
                slot.LayoutSlotName = actionDefinition.InternalName;
                // The new node takes its initial properties from the action definition before it
                // is added.
                slot.InferPropertiesFromLayout(actionDefinition);
                this.AddNewChild(slot);
            }
            List<BaseDesignerNode> nodesToMoveToBottom = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionActionNode> actionDefinitions = (from v in layoutElements.Children where v is LayoutDefinitionActionNode select v as LayoutDefinitionActionNode);
            foreach (LayoutActionNode slot in GetChildrenByType<LayoutActionNode>())
            {
                // actionDefinitions is a deferred query, so it is re-run against
                // layoutElements.Children for each slot. A zero count means the slot's definition
                // no longer exists.
                if ((from a in actionDefinitions where a.InternalName == slot.LayoutSlotName select a).Count() > 0)
                {
                    continue;
                }
                nodesToMoveToBottom.Add(slot);
            }
            this.Children.RemoveAll(nodesToMoveToBottom);
        }

        /// <summary>
        /// Follows the same add-then-remove pass as the action slots, for text blocks. Each new
        /// TextBlockNode takes the definition's InternalName both as its slot and as its candidate
        /// internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (!this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
                    continue;

                TextBlockNode textBlock = new TextBlockNode(this, FormDesignerPart);
                textBlock.LayoutSlotName = txtDef.InternalName;
                textBlock.CandidateInternalName = txtDef.InternalName;
                this.AddNewChild(textBlock);
            }
            List<BaseDesignerNode> nodesToMoveToBottom = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> textDefinitions = (from v in layoutElements.Children where v is LayoutDefinitionTextblockNode select v as LayoutDefinitionTextblockNode);
            foreach (TextBlockNode slot in GetChildrenByType<TextBlockNode>())
            {
                if ((from t in textDefinitions where t.InternalName == slot.LayoutSlotName select t).Count() > 0)
                {
                    continue;
                }
                nodesToMoveToBottom.Add(slot);
            }
            this.Children.RemoveAll(nodesToMoveToBottom);
        }

        /// <summary>
        /// Each unbound attributes section gets a new AttributesNode, filled with one child per
        /// attribute chosen by ExtractAttributesToInclude. The kind of each child follows
        /// GetLayoutVariableSourceFromDataSource. Sections whose definition is gone are removed
        /// afterwards.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {

            // Like the variable, action and text block slots, this loop skips a section that
            // already has an AttributesNode bound to its slot.
            foreach (LayoutDefinitionAttributesNode attributes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                if (!Children.All(tv => !(tv is AttributesNode) || (tv as AttributesNode).LayoutSlotName != attributes.InternalName))
                    continue;

                AttributesNode attsNode = new AttributesNode(this, FormDesignerPart);

                attsNode.CandidateInternalName = attributes.InternalName;
                attsNode.LayoutSlotName = attributes.InternalName;
                AddNewChild(attsNode);
                // The base object is resolved again for each new section. With no base object, the
                // section is added with no children.
                KBObject baseObj = GetBaseKBObjectFromParent();
                if (baseObj != null)
                {
                    List<AbstractAttribute> candidateAtts = ObjectStructureHelper.GetStructureInference(baseObj).GetCandidateAttributes();
                    foreach (var att in ExtractAttributesToInclude(candidateAtts, attributes))
                    {
                        // Variable children take the attribute's key as BasedOn, Attribute
                        // children reference the attribute itself, and SDT children take the field
                        // by name. All three copy VisibleDefault. A source value outside these
                        // three cases adds nothing.
                        DynamicLayoutVariableSourceEnum source = GetLayoutVariableSourceFromDataSource();
                        switch (source)
                        {
                            case DynamicLayoutVariableSourceEnum.Variable:
                                VariableNode varNode = new VariableNode(attsNode, FormDesignerPart);
                                varNode.CandidateInternalName = att.CandidateInternalName;
                                varNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                varNode.Visible = att.VisibleDefault;
                                attsNode.AddNewChild(varNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                AttributeNode name = new AttributeNode(attsNode, FormDesignerPart);
                                name.CandidateInternalName = att.CandidateInternalName;
                                name.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                name.Visible = att.VisibleDefault;
                                attsNode.AddNewChild(name);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode sdt = new SDTVariableNode(attsNode, FormDesignerPart);
                                sdt.CandidateInternalName = att.CandidateInternalName;
                                sdt.Field = att.Name;
                                sdt.Visible = att.VisibleDefault;
                                attsNode.AddNewChild(sdt);
                                break;
                        }
                    }
                }
            }
            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// Removes each AttributesNode child whose LayoutSlotName matches no attributes section in
        /// the layout definition.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> nodesToMoveToBottom = new List<BaseDesignerNode>();
            foreach (AttributesNode var in GetChildrenByType<AttributesNode>())
            {
                if (layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>().Where(v => v.InternalName == var.LayoutSlotName).Count() <= 0)
                {
                    nodesToMoveToBottom.Add(var);
                }
            }

            this.Children.RemoveAll(nodesToMoveToBottom);
        }

        /// <summary>
        /// Creates an ActionsNode for each actions section in the layout. The section's
        /// InternalName is used both as the node's candidate name and as its slot name.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionsNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode slot = new ActionsNode(this, FormDesignerPart);
                slot.CandidateInternalName = actionDefinition.InternalName;
                slot.LayoutSlotName = actionDefinition.InternalName;
                AddNewChild(slot);

            }
        }

        /// <summary>
        /// With All, every candidate is returned. With Unused, candidates are excluded when their
        /// key is already used by a LayoutVariableNode child, either as its Attribute or as an
        /// attribute-typed BasedOn. None and any other value give an empty sequence. For example,
        /// with candidates CustomerId and CustomerName and a variable slot based on CustomerName,
        /// only CustomerId is returned.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            switch (attsNodes.AttributeImportInference)
            {
                case Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.AttributeImportInferenceEnum.All:
                    return candidateAtts;
                case AttributeImportInferenceEnum.Unused:
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode layoutVarNode in GetChildrenByType<LayoutVariableNode>())
                    {
                        if (layoutVarNode.Attribute != null)
                            usedAttsKeys.Add(layoutVarNode.Attribute.EntityKey);
                        if (layoutVarNode.BasedOn != null && layoutVarNode.BasedOn.BasedOn == BasedOnType.Attribute)
                            usedAttsKeys.Add(layoutVarNode.BasedOn.ObjKey);
                    }
                    // The Where is deferred, so it runs when the caller enumerates it, after
                    // usedAttsKeys has been filled.
                    return candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                case AttributeImportInferenceEnum.None:
                default:
                    return Enumerable.Empty<AbstractAttribute>();
            }

        }

        #region Utils
        /// <summary>
        /// Under a BaseGridNode parent, the grid's BaseTrn, DataProvider and GridSDT are tried in
        /// that order, and this node's own properties are ignored. Otherwise this node's BaseTrn,
        /// DataProvider and BasedOnSDT are tried in that order. Returns null when none is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            if (Parent is BaseGridNode)
            {
                var grid = Parent as BaseGridNode;
                if (grid.BaseTrn != null)
                    return grid.BaseTrn.GetKBObject(FormDesignerPart.Model);
                else if (grid.DataProvider != null)
                    return grid.DataProvider.GetKBObject(FormDesignerPart.Model);
                else if (grid.GridSDT != null)
                    return grid.GridSDT.GetKBObject(FormDesignerPart.Model);
                // A grid parent with no source yields null without falling back to this node's
                // properties.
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
        /// Maps the base object's type to a data source. Any base object that is not a Transaction,
        /// DataProvider, SDT or Procedure throws an SDPanelDesignerException that carries the
        /// object's name.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseObj = GetBaseKBObjectFromParent();
            // No base object counts as Transaction, so DefaultSource then decides the variable
            // source.
            if (baseObj == null || baseObj is Transaction)
                return Datasource_Enum.Transaction;
            else if (baseObj is DataProvider)
                return Datasource_Enum.DataProvider;
            else if (baseObj is SDT)
                return Datasource_Enum.SDT;
            else if (baseObj is Procedure)
                return Datasource_Enum.None;
            else
                throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseObj.Name));
        }

        /// <summary>
        /// Removes each LayoutVariableNode child whose LayoutSlotName matches no variable
        /// definition in the layout.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> nodesToMoveToBottom = new List<BaseDesignerNode>();
            foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
            {
                if (layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>().Where(v => v.InternalName == var.LayoutSlotName).Count() <= 0)
                {
                    nodesToMoveToBottom.Add(var);
                }
            }

            Children.RemoveAll(nodesToMoveToBottom);
        }

        /// <summary>
        /// For each variable definition without a bound LayoutVariableNode, creates one with the
        /// source chosen from the data source. The new node infers its properties from the primary
        /// key, description and image attributes, the candidate list and the definition, and is
        /// then added.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (!Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                    continue;

                LayoutVariableNode variable = new LayoutVariableNode(this, FormDesignerPart);
                variable.LayoutSlotName = varDefinition.InternalName;
                variable.Source = GetLayoutVariableSourceFromDataSource();
                variable.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                AddNewChild(variable);
            }
        }

        /// <summary>
        /// Procedure (None) and DataProvider give Variable, and SDT gives SDT. Transaction,
        /// including the case with no base object, gives DefaultSource. This method can throw
        /// through GetSelectedSource.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum varSource;
            switch (GetSelectedSource())
            {
                case Datasource_Enum.None:
                    varSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.Transaction:
                    varSource = DefaultSource;
                    break;
                case Datasource_Enum.DataProvider:
                    varSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    varSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;

                default:
                    varSource = DefaultSource;
                    break;
            }

            return varSource;
        }

        /// <summary>
        /// pkAtt is set only when exactly one candidate is a primary key, so a composite key such
        /// as OrderId plus LineId leaves it null. For description and image, the last flagged
        /// candidate in list order wins.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;
            if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
            {
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
            }
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;
                if (att.IsImageAttribute)
                    iatt = att;
            }
        }
        #endregion

        #region ISDLayoutGenerator

        /// <summary>
        /// Needs a BaseGridNode parent, since ApplyGridTransformations reads grid settings from
        /// Parent. The returned string is the outer XML of the matching layout's user region after
        /// rewriting.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject uvp = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)uvp.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode layout = GetDynamicLayoutFormUserRegionRoot(uvp, definitionRoot, layoutRoot);
            ApplyGridTransformations(layout, definitionRoot, layoutRoot, s);
            return layout.OuterXml;
        }

        /// <summary>
        /// The maps are built before any rewrite. The grid element is located by the root's grid
        /// XPath, and a missing grid throws. Grid settings are then copied from the parent grid,
        /// and variable names in the custom properties are replaced. Auxiliary variables and the
        /// children are rewritten next, and control names and events are renamed last.
        /// modifiedNodes collects the elements already rewritten and is passed on to the children.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode uiElements = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (gridNode == null)
                throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

            BaseGridNode srcGrid = Parent as BaseGridNode;
            // Height is written only when the parent grid's ScrollHeight differs from "100%".
            if (srcGrid.ScrollHeight != "100%")
                SDLayoutHelper.SetProperty(node, "height", srcGrid.ScrollHeight);
            // The grid element takes the parent grid's control name directly. The layout's grid
            // name is also mapped to that same name by GetControlsAndVariablesTransformationMap.
            gridNode.Attributes["controlName"].Value = srcGrid.GetControlNameFromId("Grid");
            if (srcGrid.ShouldGenerateDefaultAction())
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", srcGrid.GetEventNameFromId("DefaultAction"));
            if (srcGrid.GridType == GridType_Enum.SDTGrid)
                SDLayoutHelper.SetProperty(gridNode, "collection", srcGrid.GetSDTCollection());

            // The attribute may be absent, in which case the custom properties are left untouched.
            XmlAttribute gridCustomProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
            if (gridCustomProperties != null)
            {
                string gridCustomPropertyValue = gridCustomProperties.Value;
                // Custom properties may hold variable names both raw and XML-escaped. For example
                // "&Name" is also replaced in its "&amp;Name" form.
                foreach (var map in variableNameMap)
                {
                    gridCustomPropertyValue = gridCustomPropertyValue.Replace(map.Key, map.Value);
                    gridCustomPropertyValue = gridCustomPropertyValue.Replace(map.Key.Replace("&", "&amp;"), map.Value.Replace("&", "&amp;"));
                }
                gridCustomProperties.Value = gridCustomPropertyValue;
            }
            modifiedNodes.Add(gridNode);
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, uiElements, modifiedNodes, layoutRoot, s);
            // Renaming runs last so the earlier steps and the children can still find controls
            // under their layout names.
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Works like GetGridLayout but skips the grid-specific steps, so it does not need a grid
        /// parent.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject uvp = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)uvp.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode layout = GetDynamicLayoutFormUserRegionRoot(uvp, definitionRoot, layoutRoot);
            ApplyDetailTransformations(layout, definitionRoot, layoutRoot, s);
            return layout.OuterXml;
        }

        /// <summary>
        /// Builds the same maps as the grid path and applies the auxiliary variable, children and
        /// renaming steps in the same order, without touching any grid element.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            LayoutDefinitionUIElementsNode uiElements = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, uiElements, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Both searches start with "//", so in XPath they cover the whole owner document, which is
        /// the serialized panel, and not only the subtree under node. Each mapped control name is
        /// replaced. Each onClickEvent that names a layout event is set to this node's generated
        /// event name for that event's MethodName.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> kp in controlNameMap)
            {
                foreach (XmlNode n in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", kp.Key)))
                {
                    SDLayoutHelper.SetProperty(n, "controlName", kp.Value);
                }
            }
            foreach (LayoutDefinitionEventNode nodeEvent in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode n in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", nodeEvent.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(n, "onClickEvent", GetEventNameFromId(nodeEvent.MethodName));
                }
            }
        }

        /// <summary>
        /// Each data element under node whose attribute is "&amp;Name" for an auxiliary variable is
        /// pointed at "&amp;" followed by this node's generated name for that variable. The element
        /// is then recorded in modifiedNodes.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode n in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", var.Name)))
                {
                    n.Attributes["attribute"].Value = "&" + GetVariableNameFromId(var.Name);
                    modifiedNodes.Add(n);
                }
            }
        }

        /// <summary>
        /// Each content child rewrites its own slot, in child order, which ReorderContentNodes
        /// keeps in layout slot order.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (IDynamicLayoutContentNode uiElement in from n in this.Children where n is IDynamicLayoutContentNode select n)
            {
                uiElement.ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        /// <summary>
        /// Get the complete dynamic layout after applying the user menu transformations.
        /// </summary>
        /// <returns>The layout</returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Always produces the detail form; the grid path is reached only through
            // GetGridLayout.
            return GetDetailLayout(s, layoutRoot);
        }
        #region IGetMethods

        /// <summary>
        /// Maps each layout event name to the parent's event name when the parent defines a method
        /// with the same InternalId. Each dynamic method maps its layout event node's "Event" name
        /// to this node's event name. Dictionary.Add throws on a duplicate layout event name.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            IDictionary<string, MethodDefAttribute> myEvents = Parent.GetMethodDefinitionDictionary();
            var attributeToCompare = layoutRootNode.GetMethodDefinitionDictionary().Values;
            foreach (var attribute in attributeToCompare)
            {
                if (myEvents.ContainsKey(attribute.InternalId))
                {
                    map.Add(layoutRootNode.GetEventNameFromId(attribute.InternalId),
                            Parent.GetEventNameFromId(attribute.InternalId));
                }
            }
            foreach (MethodDefAttribute constantEvents in GetDynamicMethods())
            {
                LayoutDefinitionEventNode eventNode = layoutRootNode.GetLayoutDefinitionEventNode(constantEvents.InternalId);
                map.Add(eventNode.GetEventNameFromId("Event"), GetEventNameFromId(constantEvents.InternalId));
            }
            return map;
        }
        #endregion
        #region IGetDynamicMethods

        /// <summary>
        /// Fills two maps supplied by the caller. The grid name is added with Add, which throws if
        /// the key is already present, so callers pass fresh dictionaries. Content children add
        /// their own entries, and auxiliary variables map "&amp;Name" to "&amp;" plus the generated
        /// name. Every remaining non-empty controlName in the panel XML that is still unmapped gets
        /// a prefix. For example, a node named Content1 maps an unmapped "btnSave" to
        /// "Content1_btnSave"; under a grid, the grid's InternalName is used as the prefix instead.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            SDPanel sdp = DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
            LayoutDefinitionRootNode defRootNode = sdp.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            if (this.Parent is BaseGridNode)
            {
                controlNameMap.Add(defRootNode.GetControlNameFromId("Grid"),
                                       Parent.GetControlNameFromId("Grid"));
            }
            LayoutDefinitionUIElementsNode layoutNode = defRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var dynamicElement in from n in this.Children where n is IDynamicLayoutContentNode select n)
            {
                (dynamicElement as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }
            foreach (Variable auxTransVar in GetAuxiliarVariables(defRootNode))
            {
                variableNameMap["&" + auxTransVar.Name] = "&" + GetVariableNameFromId(auxTransVar.Name);
            }

            XmlDocument patternDefinition = GetDynamicLayoutFrom(sdp);
            foreach (XmlNode additionalControl in patternDefinition.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                // Only missing keys are filled here, so names mapped by the children or the grid
                // take precedence over this default prefix.
                if (!controlNameMap.ContainsKey(additionalControl.Attributes["controlName"].Value))
                    controlNameMap[additionalControl.Attributes["controlName"].Value] =
                        ((Parent is BaseGridNode) ? Parent.InternalName : InternalName) + "_" + additionalControl.Attributes["controlName"].Value;
            }
        }
        #endregion

        #region IGetCommands

        /// <summary>
        /// Changing the layout is offered only outside a grid, while opening the layout is always
        /// offered.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(Parent is BaseGridNode))
                yield return new CommandChangeLayout();

            yield return new CommandOpenLayout();
        }
        #endregion

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        #region IDynamicMethodsGenerator Members

        /// <summary>
        /// Returns all the methods to be generated because of the user layout definition.
        /// </summary>
        /// <returns>All the routines and events to be generated.</returns>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            // Returns one MethodDefAttribute per event node of the layout root. Each one's final
            // event name pattern is computed from the control and variable maps built here.
            ICollection<MethodDefAttribute> ret = new BaseCollection<MethodDefAttribute>();

            LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
            KBObject layoutObject = layoutNode.FormDesignerPart.KBObject;

            XmlDocument layoutXml = new XmlDocument();
            XmlElement detail = layoutXml.CreateElement("detail");
            (layoutObject as SDPanel).PatternPart.PanelElement.ToXml(detail, SerializationFormat.KnowledgeBase);
            layoutXml.AppendChild(detail);

            Dictionary<string, string> controlMap = new Dictionary<string, string>();
            Dictionary<string, string> eventMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlMap, eventMap);
            foreach (var eventDef in rootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute ev = new MethodDefAttribute(eventDef.MethodName, eventDef.MethodType, eventDef.MethodVisibilityTypeEnum,
                                                               eventDef.GetFinalGenerationEventNamePattern(controlMap, eventMap), false);
                ret.Add(ev);
            }
            return ret;
        }

        /// <summary>
        /// Finds the layout event node with the method's InternalId and returns its user-defined
        /// source rewritten by GetMappedSource.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodId = method.InternalId;
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRoot = layoutElements.Parent as LayoutDefinitionRootNode;
            LayoutDefinitionEventNode eventLayout = layoutRoot.GetLayoutDefinitionEventNode(methodId);
            return GetMappedSource(eventLayout.GetUserDefinedEventSource(), layoutElements);
        }

        /// <summary>
        /// Takes the layout's standard event source for eventId and rewrites it the same way as
        /// GetMethod does.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            return GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId(eventId), layoutElements);
        }

        /// <summary>
        /// A null source returns null. Otherwise three regex passes run in order: controls, then
        /// variables, then called subroutine names. Each pass is handled by a ControlMatchEvaluator
        /// built from the matching map.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)
            {
                return null;
            }
            FormDesignerPart pattern = layoutElements.FormDesignerPart;
            KBObject patternObject = pattern.KBObject;
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)pattern.RootElement;
            string result = layoutSource;
            Dictionary<string, string> controlMap = null;
            Dictionary<string, string> variableMap = null;
            Dictionary<string, string> methodMap = null;

            XmlDocument layout = GetDynamicLayoutFrom(patternObject);
            controlMap = new Dictionary<string, string>();
            variableMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlMap, variableMap);
            methodMap = GetMethodNameTransformationMap(rootNode);
            // Matches a word with a non-word character on each side; in " btnSave.Visible" the
            // capture is "btnSave". The surrounding characters are part of each match.
            result = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"\W(\w+)\W", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(controlMap).Evaluator);
            // Matches "&" followed by a letter and then letters, digits or underscores, such as
            // "&Total_2", together with at most one trailing non-word character.
            result = System.Text.RegularExpressions.Regex.Replace(result, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(variableMap).Evaluator);
            // Matches "Do", whitespace, then text between an apostrophe or double quote (\x27 and
            // \x22) and the last such quote on the same line.
            result = System.Text.RegularExpressions.Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new Jalnora.SELDAZO.Common.ControlMatchEvaluator(methodMap).Evaluator);
            result = RemoveUnneededSlots(result);

            return result;
        }

        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }

        /// <summary>
        /// Get the parameters that the given method must have to use the dynamic layout.
        /// </summary>
        /// <param name="method">The method for which to search the parameters</param>
        /// <returns>The parameters to add to the method.</returns>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region IGetDynamicVariables

        /// <summary>
        /// Get all the variables that this node generates into the Variables part.
        /// </summary>
        /// <returns>All the variables created by this node.</returns>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            SDPanel panel = DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
            ICollection<VariableDefAttribute> ret = new List<VariableDefAttribute>();

            foreach (Variable var in GetAuxiliarVariables((LayoutDefinitionRootNode)(panel.Parts.Get<FormDesignerPart>().RootElement)))
            {
                // The doubled braces produce a literal "{InternalName}", so an auxiliary variable
                // "Total" gets the name pattern "{InternalName}_Total".
                ret.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Protected, string.Format("{{InternalName}}_{0}", var.Name), false));
            }

            return ret;
        }

        #endregion

        #region IGetVariables

        /// <summary>
        /// An iterator, so nothing is resolved until it is enumerated. Each auxiliary variable is
        /// cloned into varPart under its own name as the id.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            KBObject dynamicLayout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            foreach (Variable var in GetAuxiliarVariables(dynamicLayout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode))
            {
                yield return new FormVariable(var.Clone(varPart), var.Name);
            }
            // Creates the "SDTVariable" declared on the class, typed from the chosen SDT through
            // its custom type.
            if (BasedOnSDT != null)
            {
                Variable ret = new Variable(varPart);
                SDT vardef = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                ret.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(vardef, eDBType.UDT));
                yield return new FormVariable(ret, "SDTVariable");
            }
        }
        #endregion

        #region Others
        /// <summary>
        /// Get the SDT variable name for the dynamic layout
        /// </summary>
        /// <returns>The SDT variable name</returns>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Reports if the given child node can be deleted by the user.
        /// </summary>
        /// <param name="child">The node to check for deletion</param>
        /// <returns>True if can be deleted, false, otherwise.</returns>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            // Only LayoutVariableNode children with no slot name can be deleted; every other child
            // is protected from deletion.
            return child is LayoutVariableNode && string.IsNullOrEmpty(((LayoutVariableNode)child).LayoutSlotName);
        }

        /// <summary>
        /// Get the node that represents the layout definition.
        /// </summary>
        /// <returns>The ui elements node</returns>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            KBObject uvp = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)uvp.Parts.Get<FormDesignerPart>().RootElement;
            return definitionRoot.GetChildByType< LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// Gets the user region of the layout whose platform and orientation match the given layout root.
        /// </summary>
        /// <param name="layout">The dynamic layout panel</param>
        /// <param name="definitionRoot">The layout definition root node</param>
        /// <param name="layoutRoot">The layout being generated</param>
        /// <returns>The user region node</returns>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, XmlNode layoutRoot)
        {
            string patformIdToSearch = layoutRoot.Attributes["Platform"] == null ? null : layoutRoot.Attributes["Platform"].Value;
            string layoutOrientationToSearch = layoutRoot.Attributes["Orientation"] == null ? null : layoutRoot.Attributes["Orientation"].Value;
            XmlDocument dynamicLayout = GetDynamicLayoutFrom(layout);
            XmlNode child = dynamicLayout.SelectSingleNode("//layout");
            XmlNodeList childs = dynamicLayout.SelectNodes("//layout");

            foreach (XmlNode layoutChild in childs)
            {
                string name = layoutChild.Attributes["Platform"] == null ? null : layoutChild.Attributes["Platform"].Value;
                string orientation = layoutChild.Attributes["Orientation"] == null ? null : layoutChild.Attributes["Orientation"].Value;
                bool matched = true;
                if (patformIdToSearch != null && name != null)
                    matched = name == patformIdToSearch;
                if (layoutOrientationToSearch != null && orientation != null)
                    matched = matched && orientation == layoutOrientationToSearch;

                if (matched)
                {
                    child = layoutChild;
                }
            }

            // The definition root's user region XPath is evaluated relative to the chosen layout
            // element.
            return child.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Serializes the panel's pattern element into a fresh document under a "detail" root,
        /// giving XPath queries a single root to search from.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel layoutPanel = layout as SDPanel;
            XmlDocument ret = new XmlDocument();
            XmlElement root = ret.CreateElement("detail");
            layoutPanel.PatternPart.PanelElement.ToXml(root, SerializationFormat.KnowledgeBase);
            ret.AppendChild(root);

            return ret;
        }

        /// <summary>
        /// Takes the variables of the layout panel's part, excluding standard variables and those
        /// the layout root lists as last generated. The Where is deferred, so it runs when the
        /// result is enumerated.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            IEnumerable<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
            return ((((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel).GetPart())
                    .Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        /// <summary>
        /// When DynamicLayout receives a reference, the slots are rebuilt from the incoming value
        /// before it is stored. Any other property or value type skips the rebuild, and the value
        /// is always accepted.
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
        #endregion
        #endregion
    }
}
