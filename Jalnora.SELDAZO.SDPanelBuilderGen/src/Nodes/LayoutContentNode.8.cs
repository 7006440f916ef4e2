/*
 * Embeds a separately designed layout panel, chosen by the DynamicLayout reference, into a
 * designer tree, either as a grid's row content or as a detail region. When the reference changes,
 * the node rebuilds its children: one content node per variable, action and textblock slot, plus
 * attribute and action sections, each tied to a layout definition by LayoutSlotName. The children
 * are then reordered to match the layout. At generation time it serializes the layout panel to XML
 * and picks the layout for the requested platform and orientation. It renames controls, variables
 * and events through maps built from its children, and rewrites the layout's event source with the
 * same maps. It also supplies the layout's auxiliary variables as its own, plus an SDT variable
 * when BasedOnSDT is set.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Runner;
using GarmeLin.WorkWithDevices;
using GarmeLin.Common;
using Jalnora.SELDAZO.CodeParseHelper;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using GarmeLin.WorkWithDevices.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UdmHelpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Controls.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text.RegularExpressions;
using Artech.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The "SDTVariable" id declared here is the one GetVariables yields for BasedOnSDT and that
    /// BasedOnSDTVariableName resolves.
    /// </summary>
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    [NodeDefinition("LayoutContent", false,
                    "LanviRa.Resources.Icons, LayoutContent",
                    typeof(Icons),
                    InternalNameVisible = false,
                    CaptionProperties = "DynamicLayout", //This is how we change the caption
                    ManagesChildrenSet = true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        #region Caption
        /// <summary>
        /// Shows "Content (name)" while a layout is referenced, so the tree reflects the chosen
        /// layout, and falls back to InternalName otherwise.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                    return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
                else
                    return this.InternalName;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Layout-reading methods below (GetGridLayout, GetDetailLayout,
        /// GetLayoutDefinitionUIElements, the transformation maps and the variable generators) call
        /// GetKBObject on this reference without a null check, so they expect a layout to be set.
        /// The referenced panel's designer root is cast to LayoutDefinitionRootNode throughout.
        /// </summary>
        [NodePropertyDefinition(), BaseDesignerNodeUIValidator]
        [KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel), DeclareReferences = ReferenceType.Reconnect)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }
        /// <summary>
        /// Always hidden by IsVisibleProperty. It is read only by
        /// GetLayoutVariableSourceFromDataSource, when the base object is a transaction or none is
        /// set.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }
        /// <summary>
        /// Under a grid parent, GetBaseKBObjectFromParent ignores this and the next two references
        /// and reads the grid's own ones instead. Otherwise the first non-null of BaseTrn,
        /// DataProvider, BasedOnSDT wins.
        /// </summary>
        [NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("OnParentChange"), KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }
        [NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("OnParentChange"), KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }
        [NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("OnParentChange"), KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }
        #endregion

        /// <summary>
        /// The three source references are hidden only when the parent is a LayoutGridNode, and
        /// DefaultSource is hidden in every case. Every other property stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if(propertyName == "DataProvider" || propertyName == "BasedOnSDT" || propertyName == "BaseTrn")
                return !(this.Parent is LayoutGridNode);
            if (propertyName == "DefaultSource")
                return false;
            return true;
        }

        #region Node's Layout update on DynamicLayout Change
        /// <summary>
        /// Re-syncs the children with the layout already stored in DynamicLayout, unlike Validate,
        /// which passes the incoming value before it is stored.
        /// </summary>
        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(this.DynamicLayout);
        }

        /// <summary>
        /// Variable slots are synced before attribute sections on purpose: the "Unused" import
        /// inference in ExtractAttributesToInclude reads the LayoutVariableNode children to decide
        /// which attributes are taken. Reordering runs last so it sees every node the earlier steps
        /// added or kept.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            // The layout panel's designer root must be a LayoutDefinitionRootNode, or this cast
            // throws.
            LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);
            ReorderContentNodes(layoutElements);
        }

        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> contentNodes = new List<BaseDesignerNode>();

            // Content nodes are taken out and added back in the order of the layout's slot
            // definitions. Other children stay ahead of them. A slot with no matching content node
            // adds nothing. Of several nodes on one slot only the first is kept, which drops the
            // sections added again on each change, and nodes whose slot is gone are dropped.
            foreach (BaseDesignerNode node in (from n in this.Children where (n as IDynamicLayoutContentNode != null) select n))
                contentNodes.Add(node);

            //Since we cant clean the Children list
            this.Children.RemoveAll(contentNodes);

            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                BaseDesignerNode match = contentNodes.FirstOrDefault(x => (x as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName);
                if (match != null)
                    this.Children.Add(match);
            }
        }

        /// <summary>
        /// With no base object, candidateAttributes stays an empty list and the primary key,
        /// description and image attributes stay null, so new variable slots are inferred from
        /// nothing. GetSignificantAttributes runs only on a non-empty list.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null;
            AbstractAttribute datt = null;
            AbstractAttribute iatt = null;

            Jalnora.Architecture.Common.Objects.KBObject kbObject = GetBaseKBObjectFromParent();
            if (kbObject != null)
            {
                candidateAttributes = ObjectStructureHelper.GetStructureInference(kbObject).GetCandidateAttributes();

                if (candidateAttributes != null && candidateAttributes.Count > 0)
                    GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
            }

            // Adds nodes only for slots that have none yet; existing variable nodes keep their
            // settings.
            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

            // Pruning runs after adding, so a slot removed from the layout loses its node while a
            // renamed slot gets a fresh one.
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Same add-then-prune pattern as the variable slots: every action definition without a
        /// matching LayoutActionNode gets one, and action nodes whose slot no longer exists are
        /// removed.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> invalidNodes;

            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // All is true when no child is a LayoutActionNode on this slot, including when
                // there are no children at all.
                if (this.Children.All(tv => !(tv is LayoutActionNode) || ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode action = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
                    action.LayoutSlotName = actionDefinition.InternalName;
                    // Properties are inferred from the definition only when the node is created;
                    // existing action nodes are not re-inferred.
                    action.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild(action);
                }
            }

            invalidNodes = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
            // actionDefinitions is a lazy query, so it is re-run against the layout's children for
            // each action node checked.
            foreach (LayoutActionNode action in this.GetChildrenByType<LayoutActionNode>())
                if (actionDefinitions.Where(att => att.InternalName == action.LayoutSlotName).IsEmpty())
                    invalidNodes.Add(action);

            this.Children.RemoveAll(invalidNodes);
        }

        /// <summary>
        /// Syncs textblock slots by the same add-then-prune pattern. A new TextBlockNode takes the
        /// slot name as both its LayoutSlotName and its candidate internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (this.Children.All(layoutNode => (!(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName)))
                {
                    TextBlockNode txt = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);
                    txt.LayoutSlotName = txtDef.InternalName;
                    txt.CandidateInternalName = txtDef.InternalName;
                    this.AddNewChild(txt);
                }
            }

            List<BaseDesignerNode> invalidNodes = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> txtDefinitions = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();

            //Remove invalid text blocks
            foreach (TextBlockNode node in this.GetChildrenByType<TextBlockNode>())
                if (txtDefinitions.Where(v => v.InternalName == node.LayoutSlotName).IsEmpty())
                    invalidNodes.Add(node);

            this.Children.RemoveAll(invalidNodes);
        }

        /// <summary>
        /// Unlike the other slot kinds, a new AttributesNode is created for every attributes
        /// definition on each call, without checking for an existing one. It is filled with one
        /// child per attribute chosen by ExtractAttributesToInclude for that definition.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode attListDef in layoutElements.GetChildrenByType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode>())
            {
                AttributesNode attList = new AttributesNode(this, (FormDesignerPart)this.FormDesignerPart);
                attList.CandidateInternalName = attListDef.InternalName;
                attList.LayoutSlotName = attListDef.InternalName;
                this.AddNewChild(attList);

                // The base object is looked up again for each definition. With no base object the
                // section is added empty.
                Jalnora.Architecture.Common.Objects.KBObject kbObject = GetBaseKBObjectFromParent();
                if (kbObject != null)
                {
                    List<AbstractAttribute> candidateAtts = ObjectStructureHelper.GetStructureInference(kbObject).GetCandidateAttributes();
                    foreach (AbstractAttribute candidateAtt in ExtractAttributesToInclude(candidateAtts, attListDef))
                    {
                        // The child's kind follows the data source. Attribute adds an
                        // AttributeNode that references the attribute's key; Variable adds a
                        // VariableNode based on it; SDT adds an SDTVariableNode bound to the
                        // attribute's name as a field. Any other value adds nothing. The source is
                        // recomputed per attribute, and GetSelectedSource throws for an
                        // unsupported base object.
                        DynamicLayoutVariableSourceEnum atSource = GetLayoutVariableSourceFromDataSource();
                        switch (atSource)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                AttributeNode attNode = new AttributeNode(attList, (FormDesignerPart)this.FormDesignerPart);
                                attNode.CandidateInternalName = candidateAtt.CandidateInternalName;
                                attNode.Attribute = new KBObjectReference(candidateAtt.BasedOn.ObjKey);
                                attNode.Visible = candidateAtt.VisibleDefault;
                                attList.AddNewChild(attNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                VariableNode variableNode = new VariableNode(attList, (FormDesignerPart)this.FormDesignerPart);
                                variableNode.CandidateInternalName = candidateAtt.CandidateInternalName;
                                variableNode.BasedOn = new BasedOnReference(candidateAtt.BasedOn.ObjKey);
                                variableNode.Visible = candidateAtt.VisibleDefault;
                                attList.AddNewChild(variableNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode sdtvarNode = new SDTVariableNode(attList, (FormDesignerPart)this.FormDesignerPart);
                                sdtvarNode.CandidateInternalName = candidateAtt.CandidateInternalName;
                                sdtvarNode.Field = candidateAtt.Name;
                                sdtvarNode.Visible = candidateAtt.VisibleDefault;
                                attList.AddNewChild(sdtvarNode);
                                break;
                        }
                    }
                }
            }
            // Sections whose definition is gone are dropped here. Repeated sections on one slot
            // are left to ReorderContentNodes.
            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// Removes every AttributesNode whose LayoutSlotName matches no attributes definition in
        /// the layout.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> invalidNodes = new List<BaseDesignerNode>();
            IEnumerable<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode> attributeDefinitions = layoutElements.Children.OfType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode>();
            foreach (BaseDesignerNode node in this.GetChildrenByType<AttributesNode>())
            {
                if(attributeDefinitions.Where(att => att.InternalName == (node as AttributesNode).LayoutSlotName).IsEmpty())
                    invalidNodes.Add(node);
            }
            this.Children.RemoveAll(invalidNodes);
        }

        /// <summary>
        /// Adds one empty ActionsNode per actions definition on each call, named after the slot.
        /// Nodes on missing or repeated slots are left to ReorderContentNodes, which keeps one node
        /// per slot.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode actionsListDef in layoutElements.GetChildrenByType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode>())
            {
                ActionsNode actList = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
                actList.CandidateInternalName = actionsListDef.InternalName;
                actList.LayoutSlotName = actionsListDef.InternalName;
                this.AddNewChild(actList);
            }
        }

        /// <summary>
        /// Gets the list of attribute nodes that should be included in layout
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode attsNodes)
        {
            // All returns every candidate; None or any other value returns an empty sequence.
            // Unused drops attributes already referenced by a variable slot, either through its
            // Attribute or through a BasedOn of attribute type. For example, with candidates A, B,
            // C and a variable slot on B, Unused yields A and C.
            IEnumerable<AbstractAttribute> attributesToInclude;
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    attributesToInclude = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode titleNode in this.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (titleNode.Attribute != null)
                            usedAttsKeys.Add(titleNode.Attribute.EntityKey);
                        if (titleNode.BasedOn != null && (titleNode.BasedOn.BasedOn == BasedOnType.Attribute))
                            usedAttsKeys.Add(titleNode.BasedOn.ObjKey);
                    }
                    // The filter is lazy, but usedAttsKeys is fully built before the caller
                    // enumerates it.
                    attributesToInclude = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    attributesToInclude = System.Linq.Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return attributesToInclude;
        }

        /// <summary>
        /// Gets the Base object of Data Provider or Transaction or SD or Grid
        /// </summary>
        public Jalnora.Architecture.Common.Objects.KBObject GetBaseKBObjectFromParent()
        {
            // Under a grid, the grid's BaseTrn, then DataProvider, then GridSDT are tried;
            // otherwise this node's BaseTrn, DataProvider, then BasedOnSDT are tried. The first
            // set reference wins, and null is returned when none is set.
            if ((this.Parent is BaseGridNode))
            {
                BaseGridNode gridParent = this.Parent as BaseGridNode;
                if (gridParent.BaseTrn != null)
                    return gridParent.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                else
                    if (gridParent.DataProvider != null)
                        return gridParent.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                    else
                        if (gridParent.GridSDT != null)
                            return gridParent.GridSDT.GetKBObject(this.FormDesignerPart.Model);
            }
            else
            {
                if (this.BaseTrn != null)
                    return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                else
                    if (this.DataProvider != null)
                        return this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                    else
                        if (this.BasedOnSDT != null)
                            return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
            }

            return null;
        }

        /// <summary>
        /// Get the selected source type from the base object.
        /// </summary>
        private Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum GetSelectedSource()
        {
            // No base object counts as Transaction, so the source then falls back to
            // DefaultSource. Object kinds outside the four checked raise SDPanelDesignerException.
            Jalnora.Architecture.Common.Objects.KBObject source = GetBaseKBObjectFromParent();

            if (source == null)
                return Datasource_Enum.Transaction;

            if (source is Transaction)
                return Datasource_Enum.Transaction;

            if (source is Jalnora.Genexus.Common.Objects.DataProvider)
                return Datasource_Enum.DataProvider;

            if (source is SDT)
                return Datasource_Enum.SDT;

            if (source is Procedure)
                return Datasource_Enum.Procedure;
            
            throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, source.Name));
        }
        /// <summary>
        /// Remove invalid variables
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            // Removes each LayoutVariableNode whose LayoutSlotName matches the InternalName of no
            // variable definition in the layout.
            List<BaseDesignerNode> invalidNodes = new List<BaseDesignerNode>();
            IEnumerable<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode> variableDefinitions = layoutElements.Children.OfType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode>();
            foreach (BaseDesignerNode node in this.GetChildrenByType<LayoutVariableNode>())
            {
                if(!variableDefinitions.Any(v => v.InternalName == (node as LayoutVariableNode).LayoutSlotName))
                    invalidNodes.Add(node);
            }
            this.Children.RemoveAll(invalidNodes);
        }

        /// <summary>
        /// Setup the variable contents trying to infer variables from attributes
        /// </summary>
        /// <param name="pkAtt">Primary key attribute, when there is only one</param>
        /// <param name="datt">Attribute description</param>
        /// <param name="iatt">Attribute image</param>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            // The source is taken per new node from GetLayoutVariableSourceFromDataSource.
            // InferPropertiesFromDatasource gets the significant attributes and the full candidate
            // list so it can pick what the slot shows.
            foreach (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode>())
            {
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || ((tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName)))
                {
                    LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
                    var.LayoutSlotName = varDefinition.InternalName;
                    var.Source = this.GetLayoutVariableSourceFromDataSource();
                    var.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    this.AddNewChild(var);
                }
            }
        }

        /// <summary>
        /// Get the best alternative layoutVariableSource based on Source Selected and default source
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            // Transaction (and any unlisted value) uses DefaultSource. DataProvider and Procedure
            // force Variable, and SDT forces SDT. For example, a grid whose DataProvider is set
            // makes every new slot a variable.
            DynamicLayoutVariableSourceEnum layoutSource;
            switch (this.GetSelectedSource())
            {
                case Datasource_Enum.Transaction:
                    layoutSource = this.DefaultSource;
                    break;
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.Procedure:
                    layoutSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    layoutSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                default:
                    layoutSource = this.DefaultSource;
                    break;
            }
            return layoutSource;
        }

        /// <summary>
        /// Get the attributes which related variables will be setup
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            // pkAtt is set only when exactly one candidate is a primary key; with a two-attribute
            // key it stays null. For description and image, the last matching candidate in list
            // order wins.
            pkAtt = null;
            datt = null;
            iatt = null;
            if (candidateAttributes.Count(att => att.IsPrimaryKey) == 1)
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
            foreach(AbstractAttribute att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;

                if (att.IsImageAttribute)
                    iatt = att;
            }
        }
        #endregion

        #region Layout Transformation
        #region Grid
        /// <summary>
        /// Resolves the layout's definition root and takes the user region for the requested
        /// platform and orientation. It applies the grid rewrites and returns the region's outer
        /// XML. The region comes from a freshly serialized document, so the edits touch only that
        /// copy.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            object formDesignerPartModel = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((formDesignerPartModel as KBObject).Parts.Get<FormDesignerPart>().RootElement);

            XmlNode xmlDocumentApplyedGridTransformations = GetDynamicLayoutFormUserRegionRoot(formDesignerPartModel, layoutDefinitionRootNode, layoutRoot);
            ApplyGridTransformations(xmlDocumentApplyedGridTransformations, layoutDefinitionRootNode, layoutRoot, s);
            return xmlDocumentApplyedGridTransformations.OuterXml;
        }

        /// <summary>
        /// Steps run in a fixed order. The maps are built first; then the grid element and its
        /// properties are set; then auxiliary variables and child content are rewritten. Renaming
        /// by control name and event comes last because it selects elements by the layout's
        /// original control names.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode definitionElements = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> variableNameMap;

            controlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap = new Dictionary<string, string>());

            // The grid is located with the definition root's own XPath. A layout without a grid
            // stops generation with an SDPanelDesignerException naming the layout.
            XmlNode gridXMLRootNode = (XmlNode)node.SelectSingleNode((rootNode as LayoutDefinitionRootNode).GridXpathSearchExpression);
            if (gridXMLRootNode == null)
                throw new SDPanelDesignerException((string)string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));

            // Expects the parent to be a BaseGridNode; the properties below are read from it
            // without a null check.
            BaseGridNode gridNode = this.Parent as BaseGridNode;

            // The height goes on the region root, not the grid element, and only when the scroll
            // height differs from "100%".
            if (gridNode.ScrollHeight != "100%")
                SDLayoutHelper.SetProperty(node, "height", gridNode.ScrollHeight);

            // The grid element must already carry a controlName attribute; its value is replaced
            // with the grid node's own control name.
            gridXMLRootNode.Attributes["controlName"].Value = gridNode.GetControlNameFromId("Grid");

            if (gridNode.ShouldGenerateDefaultAction())
                SDLayoutHelper.SetProperty(gridXMLRootNode, "defaultAction", gridNode.GetEventNameFromId("DefaultAction"));

            if (gridNode.GridType == GridType_Enum.SDTGrid)
                SDLayoutHelper.SetProperty(gridXMLRootNode, "collection", gridNode.GetSDTCollection());

            if (gridXMLRootNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string patternCustomProperties = gridXMLRootNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // For a rename from "&Qty" to "&X", the raw pass turns "&Qty" into "&X". The
                // second pass turns "&amp;Qty" into "&amp;X".
                foreach (KeyValuePair<string, string> variablePair in variableNameMap)
                {
                    patternCustomProperties = patternCustomProperties.Replace(variablePair.Key, variablePair.Value);
                    // Each rename is applied twice, once raw and once with "&" written as "&amp;".
                    // The custom-properties text can hold variable references in either form. The
                    // raw pass runs first.
                    patternCustomProperties = patternCustomProperties.Replace(variablePair.Key.Replace("&", "&amp;"), variablePair.Value.Replace("&", "&amp;"));
                }
                gridXMLRootNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = patternCustomProperties;
            }

            // modifiedNodes collects the elements already rewritten and is handed to the
            // auxiliary-variable and child transformations.
            modifiedNodes.Add(gridXMLRootNode);

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, definitionElements, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);

        }
        #endregion
        #region Detail
        /// <summary>
        /// The detail counterpart of GetGridLayout: same region lookup and serialization, without
        /// the grid-specific rewrites.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            object formDesignerPartModel = DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((formDesignerPartModel as KBObject).Parts.Get<FormDesignerPart>().RootElement);

            XmlNode xmlDocumentApplyedDetailTransformations = GetDynamicLayoutFormUserRegionRoot(formDesignerPartModel, layoutDefinitionRootNode, layoutRoot);
            ApplyDetailTransformations(xmlDocumentApplyedDetailTransformations, layoutDefinitionRootNode, layoutRoot, s);
            return xmlDocumentApplyedDetailTransformations.OuterXml;
        }

        /// <summary>
        /// Runs the grid path's shared steps in the same order: maps, auxiliary variables, child
        /// content, then renaming.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot,LayoutSize s)
        {
            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> variableNameMap;
            LayoutDefinitionUIElementsNode definitionElements = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();

            GetControlsAndVariablesTransformationMap(controlNameMap = new Dictionary<string,string>(), variableNameMap = new Dictionary<string,string>());

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes ,layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, definitionElements, modifiedNodes ,layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        #region Common Methods
        /// <summary>
        /// Both XPath queries start with "//", so they match across the whole owner document, not
        /// only inside the region. Each controlName in the map is replaced by its mapped value.
        /// Each onClickEvent equal to a layout event's name is replaced by this node's event name
        /// for that event's MethodName.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> controlNamePair in controlNameMap)
            {
                foreach (XmlNode innerNode in node.SelectNodes(String.Format(@"//*[@controlName=""{0}""]", controlNamePair.Key)))
                {
                    SDLayoutHelper.SetProperty(innerNode, "controlName", controlNamePair.Value);
                }
            }

            foreach (LayoutDefinitionEventNode eventDefinition in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode innerNode in node.SelectNodes(String.Format(@"//*[@onClickEvent=""{0}""]", eventDefinition.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(innerNode, "onClickEvent", GetEventNameFromId(eventDefinition.MethodName));

                }
            }
        }

        /// <summary>
        /// The ".//" query stays inside the region. A data element bound to "&amp;Name" of an
        /// auxiliary variable is rebound to "&amp;" plus this node's variable name for it and
        /// recorded in modifiedNodes.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (Variable varDefinition in GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode innerNode in node.SelectNodes(String.Format(@".//data[@attribute=""&{0}""]", varDefinition.Name)))
                {
                    innerNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId(varDefinition.Name);
                    modifiedNodes.Add(innerNode);
                }
            }
        }

        /// <summary>
        /// Each content child rewrites its own slot in child order, which ReorderContentNodes keeps
        /// in the layout's slot order.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes,  XmlNode layoutRoot, LayoutSize s)
        {
            foreach (BaseDesignerNode nodeToTransform in (from n in this.Children where (n as IDynamicLayoutContentNode != null) select n))
            {
                (nodeToTransform as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        /// <summary>
        /// The layout generator entry point always takes the detail path.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Built from two sources. Layout events that the parent also defines (same InternalId) map
        /// the layout's event name to the parent's. Each dynamic method then maps the layout event
        /// node's "Event" name to this node's event name. Dictionary.Add throws if the two loops
        /// produce the same key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> transformation = new Dictionary<string, string>();
            IDictionary<string, MethodDefAttribute> detailMethodDictionary = Parent.GetMethodDefinitionDictionary();
            foreach (MethodDefAttribute method in (layoutRootNode as BaseDesignerNode).GetMethodDefinitionDictionary().Values)
            {
                if (detailMethodDictionary.ContainsKey(method.InternalId))
                    transformation.Add((layoutRootNode as BaseDesignerNode).GetEventNameFromId(method.InternalId), Parent.GetEventNameFromId(method.InternalId));
            }

            foreach (MethodDefAttribute method in GetDynamicMethods())
            {
                LayoutDefinitionEventNode layoutMethod = layoutRootNode.GetLayoutDefinitionEventNode(method.InternalId);
                transformation.Add(layoutMethod.GetEventNameFromId("Event"), this.GetEventNameFromId(method.InternalId));
            }

            return transformation;
        }

        /// <summary>
        /// Fills the two empty maps the caller passes in. A grid parent's grid name is mapped
        /// first, then each content child adds its entries, then auxiliary variables map
        /// "&amp;Name" to this node's name. Every other non-empty controlName found anywhere in the
        /// serialized panel gets an owner prefix unless already mapped. For example, "Title" in a
        /// node named Content1 outside a grid becomes "Content1_Title".
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            KBObject objRoot = (DynamicLayout.GetKBObject(FormDesignerPart.Model) as GarmeLin.WorkWithDevices.Objects.SDPanel);
            LayoutDefinitionRootNode rootNode = objRoot.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;


            // Under a grid, the layout's grid control is renamed to the parent grid's control
            // name, matching the controlName set on the grid element.
            if (this.Parent is BaseGridNode)
                controlNameMap.Add(rootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));

            LayoutDefinitionUIElementsNode definitionElements = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            //Exec a map generator for each of the nodes (the LayoutContentNodes are the children of this node)
            foreach (BaseDesignerNode nodeToMap in (from n in this.Children where (n as IDynamicLayoutContentNode != null) select n))
            {
                (nodeToMap as IDynamicLayoutContentNode).AddControlsToTransformationMap(definitionElements, controlNameMap, variableNameMap);
            }

            foreach (Variable newVar in GetAuxiliarVariables(rootNode))
            {
                // The indexer is used, so an auxiliary variable overwrites any entry a child added
                // for the same name.
                variableNameMap["&" + newVar.Name] = "&" + GetVariableNameFromId(newVar.Name);
            }

            // The query covers every layout in the panel, so controls are prefixed even in layouts
            // other than the one chosen for generation. Names already mapped by children or the
            // grid keep their mapping.
            foreach (XmlNode innerNode in  GetDynamicLayoutFrom(objRoot).SelectNodes(@"//*[@controlName][@controlName!=""""]"))
            {
                if (!controlNameMap.ContainsKey(innerNode.Attributes["controlName"].Value))
                {
                    controlNameMap[innerNode.Attributes["controlName"].Value] = String.Format("{0}_{1}", (this.Parent is BaseGridNode) ? this.Parent.InternalName : this.InternalName,  innerNode.Attributes["controlName"].Value);
                }
            }
        }

        #endregion

        #endregion
        #endregion
        #region Commands
        /// <summary>
        /// Yields a single command: change layout when inside a grid, open layout otherwise.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (Parent is BaseGridNode)
            {
                yield return new CommandChangeLayout();
            }
            else
            {
                yield return new CommandOpenLayout();
            }
        }
        #endregion
        #region ManageChildren
        /// <summary>
        /// Reports no supported child types; the children are created and removed only by the
        /// layout sync methods above.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return System.Linq.Enumerable.Empty<Type>();
        }
        #endregion
        #region Dynamic Generation Methods
        /// <summary>
        /// Produces one method per event node of the layout, keeping its name, type and visibility.
        /// The generated event name pattern is resolved through the same control and variable maps
        /// used for the XML.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> dynMethodsColl = new BaseCollection<MethodDefAttribute>();
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            KBObject objRoot = layoutElements.FormDesignerPart.KBObject;

            XmlDocument detailDocument = new XmlDocument();

            XmlElement detailPanelElement = detailDocument.CreateElement("detail");
            (objRoot as GarmeLin.WorkWithDevices.Objects.SDPanel).PatternPart.PanelElement.ToXml(detailPanelElement, SerializationFormat.PatternEdit);

            detailDocument.AppendChild(detailPanelElement);

            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> variableNameMap;

            GetControlsAndVariablesTransformationMap(controlNameMap = new Dictionary<string,string>(), variableNameMap = new Dictionary<string,string>());

            foreach (LayoutDefinitionEventNode layoutMethod in layoutRootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute meth = new MethodDefAttribute(layoutMethod.MethodName, layoutMethod.MethodType, layoutMethod.MethodVisibilityTypeEnum, layoutMethod.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
                dynMethodsColl.Add(meth);
            }

            return dynMethodsColl;
        }

        /// <summary>
        /// Looks up the layout event node by the method's InternalId and maps its user-written
        /// source. A null source stays null.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string eventMethodId = method.InternalId;

            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRootNode = layoutElements.Parent as LayoutDefinitionRootNode;
            LayoutDefinitionEventNode target = layoutRootNode.GetLayoutDefinitionEventNode(eventMethodId);
            
            return GetMappedSource(target.GetUserDefinedEventSource(), layoutElements);
        }

        /// <summary>
        /// Maps the layout's standard event source for the given id; a missing source yields null
        /// through GetMappedSource.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRootNode = layoutElements.FormDesignerPart.RootElement as LayoutDefinitionRootNode;

            return GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
        }

        /// <summary>
        /// Null input returns null before any map is built, since building the maps reads the
        /// layout and its children.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)
                return null;

            LayoutDefinitionRootNode rootNode = layoutElements.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
            
            Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();
            methodNameTransformationMap = GetMethodNameTransformationMap(rootNode);

            Dictionary<string, string> controlNameMap;
            Dictionary<string, string> variableNameMap;

            GetControlsAndVariablesTransformationMap(controlNameMap = new Dictionary<string,string>(), variableNameMap = new Dictionary<string,string>());

            // Control names are replaced first, then variables, then the targets of Do calls. The
            // control pattern matches whole words, including names at the start or end of the
            // source and names sharing a single delimiter. Changing the order lets a later map
            // rewrite text that an earlier map just produced.
            string finalSource = Regex.Replace(layoutSource, @"\b(\w+)\b", new ControlMatchEvaluator(controlNameMap).Evaluator);
            finalSource = Regex.Replace(finalSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            // Matches Do followed by whitespace and a quoted event name, and rewrites the quoted
            // part through the method-name map built above.
            finalSource = Regex.Replace(finalSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameTransformationMap).Evaluator);
            finalSource = RemoveUnneededSlots(finalSource);
            return finalSource;
        }

        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }

        /// <summary>
        /// Generated methods carry no parameter list of their own.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// User-edited parameters are never kept over the generated ones.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }         
        #endregion        

        #region IVariablesGenerator Members

        /// <summary>
        /// One private variable definition per auxiliary variable, named "{InternalName}_" plus the
        /// layout's variable name. It uses the same filter as GetVariables, so the definitions and
        /// the cloned variables line up by name.
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> dynVarColl = new List<VariableDefAttribute>();
            KBObject objLayout  = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            var layoutDefinitionRootNode = (LayoutDefinitionRootNode)((objLayout as KBObject).Parts.Get<FormDesignerPart>().RootElement);
            foreach (Variable var in GetAuxiliarVariables(layoutDefinitionRootNode))
            {
                dynVarColl.Add(new Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Private, String.Format("{{InternalName}}_{0}", var.Name), false));
            }
            return dynVarColl;
        }

        /// <summary>
        /// A lazy iterator. Each auxiliary variable is cloned into the target part and paired with
        /// its original name. When BasedOnSDT is set, a new variable typed as that SDT is yielded
        /// last under the "SDTVariable" id.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (Variable varToClone in GetAuxiliarVariables(this.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode))
            {
                Variable newVar = (Variable)varToClone.Clone(varPart);

                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(newVar, varToClone.Name);
            }

            // The SDT variable is produced only when a based-on SDT is set, independent of the
            // data source chosen for the slots.
            if (this.BasedOnSDT != (Jalnora.Architecture.Common.Objects.KBObjectReference)null)
            {
                Variable sdtVar = new Variable(varPart);
                SDT basedOnSDT = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;

                sdtVar.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(basedOnSDT, Jalnora.Genexus.Common.eDBType.GX_SDT));

                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(sdtVar, "SDTVariable");
            }
        }

        /// <summary>
        /// Resolves the generated name of the variable declared by the class's VariableDef for
        /// "SDTVariable".
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        #endregion

        #region ICanDeleteChildNode
        /// <summary>
        /// Only variable nodes without a slot name may be deleted; a node bound to a layout slot is
        /// kept. For example, a LayoutVariableNode with LayoutSlotName "" may be deleted.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return (child as LayoutVariableNode) != null && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Reads the UI elements node of the referenced layout; used by the dynamic method and
        /// event source methods.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)((DynamicLayout.GetKBObject(FormDesignerPart.Model) as KBObject).Parts.Get<FormDesignerPart>().RootElement)).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// Serializes the panel's pattern element into a new document under a "detail" root, so
        /// callers can query and edit it without affecting the panel.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement patterElement = doc.CreateElement("detail");
            (layout as GarmeLin.WorkWithDevices.Objects.SDPanel).PatternPart.PanelElement.ToXml(patterElement, SerializationFormat.PatternEdit);
            doc.AppendChild(patterElement);
            return doc;
        }
        /// <summary>
        /// This method iterates over all layouts and get the internalNode that has the orientation and device specified in the layout
        /// </summary>
        /// <param name="layout">layout KBObject</param>
        /// <param name="definitionRoot">definition root element needed to get the xpath expression</param>
        /// <param name="layoutRoot">layoutRoot node</param>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            // A missing Platform or Orientation attribute, on the request or on a layout, is read
            // as null. The first layout is the fallback when none fits.
            XmlNode layoutRootNode = (XmlNode)layoutRoot;
            string devPlatform = (layoutRootNode.Attributes["Platform"] != null) ? layoutRootNode.Attributes["Platform"].Value : null;
            string orientation = (layoutRootNode.Attributes["Orientation"] != null) ? layoutRootNode.Attributes["Orientation"].Value : null;
            XmlDocument doc2 = GetDynamicLayoutFrom(layout);
            XmlNode layoutNode = doc2.SelectSingleNode("//layout");
            foreach (XmlNode internalNode in (XmlNodeList)doc2.SelectNodes("//layout"))
            {
                string currentPlatform = (internalNode.Attributes["Platform"] != null) ? internalNode.Attributes["Platform"].Value : null;
                string currentOrientation = (internalNode.Attributes["Orientation"] != null) ? internalNode.Attributes["Orientation"].Value : null;

                // An exact match on both values, nulls included, ends the search at once.
                if (currentPlatform == devPlatform && currentOrientation == orientation)
                {
                    layoutNode = internalNode;
                    break;//Exact match, no need to iterate more
                }

                // Otherwise a value missing on either side does not rule a layout out, and the
                // last compatible layout wins. For example, a request for platform P with no
                // orientation against layouts P/Portrait and Q: P/Portrait is compatible, Q is
                // not, so P/Portrait is used.
                bool isCompatible = true;
                if (devPlatform != null && currentPlatform != null)
                    isCompatible = (currentPlatform == devPlatform);
                if (isCompatible && orientation != null && currentOrientation != null)
                    isCompatible = (currentOrientation == orientation);

                if (isCompatible)
                    layoutNode = internalNode;
            }
            // The user region is then taken from the chosen layout with the definition root's
            // XPath.
            return (XmlNode)((XmlNode)layoutNode).SelectSingleNode((string)(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression));
        }

        /// <summary>
        /// Gets all the auxiliar variables
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            //Avoid pattern variables whose names might conflict with the ones generated for the layout's variables
            var layoutGeneratedVariables = (layoutRootNode as BaseDesignerRootNode).LastGeneratedVariables();
            // Keeps the layout panel's non-standard variables. The Where is lazy and is re-run on
            // each enumeration by the maps, the transformations and both variable generators, so
            // all of them see the same set.
            return ((layoutRootNode as BaseDesignerNode).FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }
        #endregion

        #region NodeUIValidator
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout" && value != null)
            {
                // Validation is used as the change hook. It rebuilds the child slots from a new
                // non-null layout before the value is stored, and it always accepts the value.
                OnDynamicLayoutChanged(value as KBObjectReference);//Change the node's layout for the new one and update DefinitionNodes
            }

            return true;
        }
        #endregion
        #region Help
        public override int GetHelpPageId()
        {
            return 20896;
        }
        #endregion
    }
}
