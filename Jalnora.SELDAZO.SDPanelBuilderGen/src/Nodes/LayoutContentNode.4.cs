/*
 * Binds a dynamic layout, the SDPanel chosen in DynamicLayout, into a host panel or grid, and
 * keeps a set of child nodes in step with the slots that layout defines. When Validate sees a new
 * DynamicLayout, OnDynamicLayoutChanged reads the layout's UI-elements definition node. It then
 * adds, removes and reorders variable, action, textblock, attributes and actions children to
 * match, inferring their data from the transaction, data provider, SDT or procedure set on the
 * parent grid or on this node. At generation, GetGridLayout or GetDetailLayout serializes the
 * layout panel to XML, picks the layout scope for the host's platform and orientation, and
 * rewrites control names, variables and events to this node's own names. The same control,
 * variable and method name maps rewrite the layout's event code in GetMethod and
 * GetStandardMethodSource, and the layout's non-standard, non-generated variables are copied into
 * the host as auxiliary variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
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
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Linq.Expressions;
using LanviRa.Utils.GeneXus;
using Artech.Architecture.Common.Log;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The SDTVariable definition, named after the node's InternalName with an _SDT suffix, is the
	/// id under which GetVariables yields the SDT-typed variable and which BasedOnSDTVariableName
	/// resolves.
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, ManagesChildrenSet = true, CaptionProperties = "DynamicLayout")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator,
                                         IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator,
                                         INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
	    public override string InternalCaption
		{
			// Shows the chosen layout's name, e.g. "Content (MyLayout)" for a layout named
			// MyLayout, and falls back to InternalName while no layout is set.
			get { return DynamicLayout != null ? "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")" : InternalName; }
		}

        #region Properties
        /// <summary>
        /// The SDPanel used as layout; Validate reacts to a new value of this property by
        /// rebuilding the children from that panel's slot definitions.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = ReferenceType.Weak)]
        [BaseDesignerNodeUIValidator()]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { this.SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// Variable source used when the data source is a transaction or none is set;
        /// IsVisibleProperty always hides it from the property grid.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { this.SetPropertyValue("DefaultSource", value); }
        }
        
		/// <summary>
		/// BaseTrn, DataProvider and BasedOnSDT are the node's own data sources, read in that order
		/// by GetBaseKBObjectFromParent when the parent is not a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}
		
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}
		
		#endregion
		/// <summary>
		/// Hides the three data-source properties when the parent is a LayoutGridNode and always
		/// hides DefaultSource; every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "BaseTrn" || propertyName == "DataProvider" || propertyName == "BasedOnSDT")
				return !(this.Parent is LayoutGridNode);

			if (propertyName == "DefaultSource")
				return false;

			return true;
		}

		public void OnDynamicLayoutChanged()
		{
		    OnDynamicLayoutChanged(DynamicLayout);
		}

		/// <summary>
		/// The layout's designer root must be a LayoutDefinitionRootNode or the cast throws. Each
		/// slot kind is first added or removed, and only afterwards does ReorderContentNodes put
		/// the content nodes into the layout definition's order.
		/// </summary>
		private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);
            ReorderContentNodes(layoutElements);
		}
        /// <summary>
        /// Takes every IDynamicLayoutContentNode child out, then for each child of the layout
        /// definition in turn re-adds the node whose LayoutSlotName equals that definition's
        /// InternalName. A content node whose slot matches no definition is not re-added. For
        /// definitions Slot1, Slot2 and children for Slot2, Slot1, the result is Slot1, Slot2.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> contentNodes = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode node in Children.Where(n => n is IDynamicLayoutContentNode))
                contentNodes.Add(node);
            Children.RemoveAll(contentNodes);

            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
                Children.Add(contentNodes.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
        }
        /// <summary>
        /// Candidate attributes come from the structure inference of the base object. With no base
        /// object the list is empty and the key, description and image attributes stay null. New
        /// slot nodes are added before RemoveInvalidVariableNodes drops the variable nodes whose
        /// slot is gone.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<AbstractAttribute> candidateAttributes = null;
            AbstractAttribute pkAtt = null, datt = null, iatt = null;

            KBObject baseKBObject = this.GetBaseKBObjectFromParent();
            if (baseKBObject != null)
            {
                candidateAttributes = ((IStructureInference)ObjectStructureHelper.GetStructureInference(baseKBObject)).GetCandidateAttributes();
            }
            else
                candidateAttributes = new List<AbstractAttribute>();

            if (candidateAttributes != null && candidateAttributes.Count > 0)
                GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);

            UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

            RemoveInvalidVariableNodes(layoutElements);
        }
        /// <summary>
        /// For each action definition, a LayoutActionNode is created only if no action child
        /// already holds that slot name, so existing children are left as they are; action children
        /// whose slot is no longer defined are then removed.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {

            IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // All is true when no LayoutActionNode child carries this slot; children of other
                // types never block creation.
                if (this.Children.All(tv => ((tv is LayoutActionNode) ? ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName : true)))
                {
                    LayoutActionNode var = new LayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
                    var.LayoutSlotName = actionDefinition.InternalName;
                    var.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild(var);
                }
            }

            List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
            foreach (LayoutActionNode actionNode in this.GetChildrenByType<LayoutActionNode>())
            {
                if (actionDefinitions.Where(v => v.InternalName == actionNode.LayoutSlotName).IsEmpty())
                    toRemove.Add(actionNode);
            }
            this.Children.RemoveAll(toRemove);
        }
        /// <summary>
        /// Same add-then-remove pass as for actions, for textblock slots; a new TextBlockNode also
        /// takes the slot name as its candidate internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            IEnumerable<LayoutDefinitionTextblockNode> txtblockDefinitions = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();

            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {

                if (this.Children.All(layoutNode => ((layoutNode is TextBlockNode) ? ((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName : true)))
                {
                    TextBlockNode txt = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);
                    txt.LayoutSlotName = txtDef.InternalName;
                    txt.CandidateInternalName = txtDef.InternalName;
                    this.AddNewChild(txt);
                }
            }

            List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
            foreach (TextBlockNode txt in this.GetChildrenByType<TextBlockNode>())
            {
                if (txtblockDefinitions.Where(v => v.InternalName == txt.LayoutSlotName).IsEmpty())
                    toRemove.Add(txt);

            }
            this.Children.RemoveAll(toRemove);
        }
        /// <summary>
        /// Every attributes definition gets a new AttributesNode named after its slot, filled with
        /// the base object's attributes chosen by ExtractAttributesToInclude;
        /// RemoveInvalidAttributesNodes then drops attributes nodes whose slot is gone.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {

            foreach (LayoutDefinitionAttributesNode attribDefinition in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {

                AttributesNode var = new AttributesNode(this, (FormDesignerPart)this.FormDesignerPart);
                var.CandidateInternalName = attribDefinition.InternalName;
                var.LayoutSlotName = attribDefinition.InternalName;
                this.AddNewChild(var);
                // The base object and its candidates are read per definition, so with no base
                // object the section is added without any attribute children.
                KBObject baseKBObject = this.GetBaseKBObjectFromParent();
                if (baseKBObject != null)
                {
                    List<AbstractAttribute> allAtts = ((IStructureInference)ObjectStructureHelper.GetStructureInference(baseKBObject)).GetCandidateAttributes();

                    foreach (AbstractAttribute att in ExtractAttributesToInclude(allAtts, attribDefinition))
                    {

                        // The source is resolved per attribute; GetSelectedSource throws
                        // SDPanelDesignerException when the base object is not a data provider,
                        // SDT, transaction or procedure.
                        DynamicLayoutVariableSourceEnum src = GetLayoutVariableSourceFromDataSource();

                        // Attribute source binds the attribute itself, Variable source a variable
                        // based on it, and SDT source an SDT field of the attribute's name;
                        // visibility follows the attribute's VisibleDefault. A source value not
                        // listed adds nothing.
                        switch (src)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                AttributeNode attributeNode = new AttributeNode(var, (FormDesignerPart)this.FormDesignerPart);
                                attributeNode.CandidateInternalName = att.CandidateInternalName;
                                attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                attributeNode.Visible = att.VisibleDefault;
                                var.AddNewChild(attributeNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                VariableNode variableNode = new VariableNode(var, (FormDesignerPart)this.FormDesignerPart);
                                variableNode.CandidateInternalName = att.CandidateInternalName;
                                variableNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                variableNode.Visible = att.VisibleDefault;
                                var.AddNewChild(variableNode);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode sdtVariableNode = new SDTVariableNode(var, (FormDesignerPart)this.FormDesignerPart);
                                sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
                                sdtVariableNode.Field = att.Name;
                                sdtVariableNode.Visible = att.VisibleDefault;
                                var.AddNewChild(sdtVariableNode);
                                break;
                        }
                    }
                }
            }

            RemoveInvalidAttributesNodes(layoutElements);
        }
        /// <summary>
        /// Keeps only AttributesNode children whose LayoutSlotName matches the InternalName of some
        /// attributes definition.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {

            List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionAttributesNode> attsDefinitions = layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();
            foreach (AttributesNode node in this.GetChildrenByType<AttributesNode>())
            {
                if (attsDefinitions.Where(v => v.InternalName == node.LayoutSlotName).IsEmpty())
                    toRemove.Add(node);
            }
            this.Children.RemoveAll(toRemove);

        }
        /// <summary>
        /// Adds an ActionsNode for each actions definition, taking the definition's name as both
        /// candidate internal name and slot name.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {

            foreach (LayoutDefinitionActionsNode actionsDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {

                ActionsNode actionsNode = new ActionsNode(this, (FormDesignerPart)this.FormDesignerPart);
                actionsNode.CandidateInternalName = actionsDefinition.InternalName;
                actionsNode.LayoutSlotName = actionsDefinition.InternalName;
                this.AddNewChild(actionsNode);
            }
        }
        /// <summary>
        /// Chooses the candidates for an attributes section by its AttributeImportInference. All
        /// keeps every candidate; Unused drops those already bound by a LayoutVariableNode child of
        /// this node through Attribute or an attribute-based BasedOn; None or any other value
        /// yields nothing. For candidates A, B, C with a variable node bound to B, Unused yields A
        /// and C.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {
            IEnumerable<AbstractAttribute> candidateAttst;
            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:
                    candidateAttst = candidateAtts;
                    break;
                case AttributeImportInferenceEnum.Unused:
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (var.Attribute != null)
                            usedAttsKeys.Add(var.Attribute.EntityKey);

                        if (var.BasedOn is object && var.BasedOn.BasedOn == BasedOnType.Attribute)
                            usedAttsKeys.Add(var.BasedOn.ObjKey);
                    }

                    // The Where runs lazily, but usedAttsKeys is fully built before the result is
                    // returned.
                    candidateAttst = candidateAtts.Where(att => !(usedAttsKeys.Contains(att.BasedOn.ObjKey)));
                    break;
                case AttributeImportInferenceEnum.None:
                default:
                    candidateAttst = System.Linq.Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return candidateAttst;
        }
        /// <summary>
        /// Under a BaseGridNode, the grid's BaseTrn, DataProvider and GridSDT are tried in that
        /// order, and this node's own properties are not consulted. Otherwise this node's BaseTrn,
        /// DataProvider and BasedOnSDT are tried. The first set reference wins, e.g. with both
        /// BaseTrn and DataProvider set the transaction is used; null means none is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            if (this.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent as BaseGridNode;
                if (grid.BaseTrn != null)
                    return grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                if (grid.DataProvider != null)
                    return grid.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                if (grid.GridSDT != null)
                    return grid.GridSDT.GetKBObject(this.FormDesignerPart.Model);
            }
            else
            {
                if (this.BaseTrn != null)
                    return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
                if (this.DataProvider != null)
                    return this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                if (this.BasedOnSDT != null)
                    return this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
            }
            return null;
        }
        /// <summary>
        /// Maps the base object's type to a Datasource_Enum. No base object counts as
        /// BaseTransaction, and any object type other than the four checked throws.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject baseKBObject = this.GetBaseKBObjectFromParent();
            if (baseKBObject == null)
                return Datasource_Enum.BaseTransaction; //default source

            if (baseKBObject is DataProvider)
                return Datasource_Enum.DataProvider;
            if (baseKBObject is SDT)
                return Datasource_Enum.SDT;
            if (baseKBObject is Transaction)
                return Datasource_Enum.BaseTransaction;
            if (baseKBObject is Procedure)
                return Datasource_Enum.Procedure;
            throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKBObject.Name));

        }
        /// <summary>
        /// Removes LayoutVariableNode children whose slot name matches no variable definition in
        /// the layout.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {

            List<BaseDesignerNode> toRemove = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionVariableNode> varDefinitions = layoutElements.Children.OfType<LayoutDefinitionVariableNode>();
            foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
            {
                if (!varDefinitions.Any(v => v.InternalName == var.LayoutSlotName))
                    toRemove.Add(var);
            }
            this.Children.RemoveAll(toRemove);

        }
        /// <summary>
        /// Adds a LayoutVariableNode for each variable definition that has no node yet, and leaves
        /// existing nodes unchanged. A new node's Source comes from the data source, and
        /// InferPropertiesFromDatasource receives the key, description and image attributes along
        /// with all candidates.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {

            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {

                if (!this.Children.All(tv => ((tv is LayoutVariableNode) ? ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName : true)))
                    continue;

                LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
                var.LayoutSlotName = varDefinition.InternalName;
                var.Source = GetLayoutVariableSourceFromDataSource();
                var.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                this.AddNewChild(var);
            }

        }
        /// <summary>
        /// DataProvider and Procedure yield Variable and SDT yields SDT. A transaction, no base
        /// object (reported as BaseTransaction) or any other value falls back to the hidden
        /// DefaultSource property.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum src = DynamicLayoutVariableSourceEnum.Variable;
            Datasource_Enum selectedSource = GetSelectedSource();
            switch (selectedSource)
            {
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.Procedure:
                    src = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    src = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                case Datasource_Enum.BaseTransaction:
                    src = DefaultSource;
                    break;
                default:
                    src = DefaultSource;
                    break;
            }
            return src;
        }
        /// <summary>
        /// The key attribute is set only when exactly one candidate is a primary key, so a compound
        /// key leaves it null. For description and image the last matching candidate wins, e.g.
        /// with description attributes D1 then D2, datt ends as D2.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;
            if (candidateAttributes.Count(att => att.IsPrimaryKey) == 1)
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;
                if (att.IsImageAttribute)
                    iatt = att;
            }
        }
        /// <summary>
        /// Builds this content's markup inside a grid: the layout's user region for the host's
        /// platform and orientation, with the grid transformations applied, returned as outer XML.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)((KBPartCollection<KBObject, KBObjectPart>)layout.Parts).Get<FormDesignerPart>().RootElement;

            XmlNode layoutNode = GetDynamicLayoutFormUserRegionRoot(layout, definitionRoot, layoutRoot);
            ApplyGridTransformations(layoutNode, definitionRoot, layoutRoot, s);

            return layoutNode.OuterXml;
        }
        /// <summary>
        /// Throws SDPanelDesignerException when the layout region has no element matching
        /// GridXpathSearchExpression. The grid element takes the host grid's control name, default
        /// action and SDT collection. After that, auxiliary variables, content children and the
        /// remaining control names and click events are rewritten, in that order.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = ((BaseDesignerNode)rootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (gridNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.DynamicLayout.GetName(this.FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
            BaseGridNode grid = this.Parent as BaseGridNode;

            // A scroll height other than "100%" is written as height on the region root, not on
            // the grid element.
            if (grid.ScrollHeight != "100%")
                SDLayoutHelper.SetProperty(node, "height", grid.ScrollHeight);
            gridNode.Attributes["controlName"].Value = grid.GetControlNameFromId("Grid");
            if (grid.ShouldGenerateDefaultAction())
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", grid.GetEventNameFromId("DefaultAction"));
            if (grid.GridType == GridType_Enum.SDTGrid)
                SDLayoutHelper.SetProperty(gridNode, "collection", grid.GetSDTCollection());

            // Only variableNameMap entries are applied to the custom properties string, as plain
            // text replacements.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string xmlString = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> att in variableNameMap)
                {
                    xmlString = xmlString.Replace(att.Key, att.Value);
                    // The custom-properties attribute holds escaped markup, so each variable is
                    // replaced both raw and with "&" escaped as "&amp;". For example, "&Name" is
                    // also matched as "&amp;Name".
                    xmlString = xmlString.Replace(att.Key.Replace("&", "&amp;"), att.Value.Replace("&", "&amp;"));
                }
                gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = xmlString;
            }
            // The list gathers nodes already rewritten and is handed on to the auxiliary-variable
            // and child transformations.
            modifiedNodes.Add(gridNode);

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }
        /// <summary>
        /// Same as GetGridLayout but with the detail transformations, which leave out the
        /// grid-specific steps.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)((KBPartCollection<KBObject, KBObjectPart>)layout.Parts).Get<FormDesignerPart>().RootElement;

            XmlNode layoutNode = GetDynamicLayoutFormUserRegionRoot(layout, definitionRoot, layoutRoot);
            ApplyDetailTransformations(layoutNode, definitionRoot, layoutRoot, s);

            return layoutNode.OuterXml;
        }
        /// <summary>
        /// The name maps are built first, from the layout and children, and are applied last, after
        /// auxiliary variables and content children have rewritten their own nodes.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            LayoutDefinitionUIElementsNode layoutNode = ((BaseDesignerNode)rootNode).GetChildByType<LayoutDefinitionUIElementsNode>();

            List<XmlNode> modifiedNodes = new List<XmlNode>();
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Renames every element whose controlName equals a map key to the mapped name. It then
        /// points each element whose onClickEvent names a layout event at this node's event for
        /// that event's MethodName. Paths starting with // search the whole XmlDocument that owns
        /// node, not only its subtree.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> element in controlNameMap)
            {
                foreach (XmlNode xmlElement in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", element.Key)))
                    SDLayoutHelper.SetProperty(xmlElement, "controlName", element.Value);
            }
            foreach (LayoutDefinitionEventNode layoutEvent in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode xmlElement in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", layoutEvent.GetLayoutEventName())))
                    SDLayoutHelper.SetProperty(xmlElement, "onClickEvent", this.GetEventNameFromId(layoutEvent.MethodName));
            }
        }
        /// <summary>
        /// For each auxiliary variable Name, rewrites data elements below node whose attribute is
        /// "&amp;Name" to "&amp;" plus the host name this node gives that id, and records them as
        /// modified.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (Variable auxiliarVariable in GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode attNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", auxiliarVariable.Name)))
                {
                    attNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(auxiliarVariable.Name);
                    modifiedNodes.Add(attNode);
                }
            }
        }
        /// <summary>
        /// Each content child rewrites the markup of its own slot; the order follows Children,
        /// which ReorderContentNodes aligns with the layout definition.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (BaseDesignerNode layoutNodeContent in this.Children.Where(n => n is IDynamicLayoutContentNode))
                (layoutNodeContent as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
        }
        /// <summary>
        /// The ISDLayoutGenerator entry point always produces the detail form, never the grid form.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return this.GetDetailLayout(s, layoutRoot);
        }
        #region IMethodsGenerator Members
        /// <summary>
        /// Maps the layout's event names to the host's. First, for each standard method the layout
        /// root defines whose InternalId the parent also defines, the layout's event name maps to
        /// the parent's. Then, for each dynamic method, the layout event node's "Event" name maps
        /// to this node's event name. Dictionary.Add throws ArgumentException if two entries give
        /// the same key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> methodNameMap = new Dictionary<string, string>();
            IDictionary<string, MethodDefAttribute> standardMethods = this.Parent.GetMethodDefinitionDictionary();
            foreach (MethodDefAttribute pelretecStandardMethod in ((BaseDesignerNode)layoutRootNode).GetMethodDefinitionDictionary().Values)
            {
                if (standardMethods.ContainsKey(pelretecStandardMethod.InternalId))
                    methodNameMap.Add(((BaseDesignerNode)layoutRootNode).GetEventNameFromId(pelretecStandardMethod.InternalId), this.Parent.GetEventNameFromId(pelretecStandardMethod.InternalId));
            }

            foreach (MethodDefAttribute md in GetDynamicMethods())
            {
                LayoutDefinitionEventNode eventNode = layoutRootNode.GetLayoutDefinitionEventNode(md.InternalId);
                methodNameMap.Add(eventNode.GetEventNameFromId("Event"), this.GetEventNameFromId(md.InternalId));
            }

            return methodNameMap;
        }
        /// <summary>
        /// Fills both maps from the layout now set in DynamicLayout. Under a BaseGridNode the
        /// layout grid maps to the host grid; each content child adds its own entries; and
        /// "&amp;Name" maps to the host name of each auxiliary variable. Any other non-empty
        /// controlName still unmapped gets the grid's or this node's InternalName and an underscore
        /// as prefix, e.g. control Title under node Content1 becomes Content1_Title.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            SDPanel layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
            LayoutDefinitionRootNode definitionRoot = ((KBPartCollection<KBObject, KBObjectPart>)layout.Parts).Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            if (this.Parent is BaseGridNode)
                controlNameMap.Add(definitionRoot.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));

            LayoutDefinitionUIElementsNode layoutNode = definitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (BaseDesignerNode layoutNodeContent in this.Children.Where(n => n is IDynamicLayoutContentNode))
                (layoutNodeContent as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);

            foreach (Variable auxiliarVariable in GetAuxiliarVariables(definitionRoot))
                variableNameMap["&" + auxiliarVariable.Name] = "&" + this.GetVariableNameFromId(auxiliarVariable.Name);

            // The XPath covers every layout scope in the serialized panel, so controls of all
            // platforms and orientations are mapped, and entries already added by content children
            // are not overwritten.
            foreach(XmlNode controlNode in GetDynamicLayoutFrom(layout).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                    controlNameMap[controlNode.Attributes["controlName"].Value] = (this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName) + "_" + controlNode.Attributes["controlName"].Value;
            }
        }
        #endregion

        #region IGetCommands Members

        /// <summary>
        /// Changing the layout is offered only outside a grid; opening it is always offered.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(this.Parent is BaseGridNode))
                yield return new CommandChangeLayout();
            yield return new CommandOpenLayout();
        }

        #endregion

        #region BaseDesignerNode Members

		/// <summary>
		/// No child types are offered here; the children are created by the slot synchronization
		/// that OnDynamicLayoutChanged starts.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return System.Linq.Enumerable.Empty<System.Type>();
		}

		#endregion
        #region IDynamicMethodsGenerator Members
        /// <summary>
        /// Declares one method per event defined in the layout, with its generated name pattern
        /// resolved through the same control and variable maps used for the markup.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> returnMethods = new BaseCollection<MethodDefAttribute>();

            LayoutDefinitionUIElementsNode layoutUiElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRootNode = ((LayoutDefinitionRootNode)layoutUiElements.FormDesignerPart.RootElement);
            KBObject formKBObject = layoutUiElements.FormDesignerPart.KBObject;

            XmlDocument layoutDoc = new XmlDocument();
            XmlElement detailNode = layoutDoc.CreateElement("detail");
            ((formKBObject as SDPanel).PatternPart.PanelElement as PatternInstanceElement).ToXml(detailNode, SerializationFormat.Idx);
            layoutDoc.AppendChild(detailNode);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            foreach (LayoutDefinitionEventNode eventNode in layoutRootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute md = new MethodDefAttribute(eventNode.MethodName, eventNode.MethodType,
                                                               eventNode.MethodVisibilityTypeEnum,
                                                               eventNode.GetFinalGenerationEventNamePattern(
                                                                   controlNameMap, variableNameMap), false);
                returnMethods.Add(md);
            }
            return returnMethods;
        }

        /// <summary>
        /// Looks up the layout event node by the method's InternalId and returns its user-defined
        /// source rewritten to this node's names.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string sourceToGet = method.InternalId;
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode eventNode = (layoutElements.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(sourceToGet);
            return GetMappedSource(eventNode.GetUserDefinedEventSource(), layoutElements);
        }

        /// <summary>
        /// Same rewriting, applied to the layout root's source for the standard event with the
        /// given id.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            return GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId(eventId), layoutElements);
        }

        /// <summary>
        /// A null source stays null. Otherwise layout event code goes through three regex passes,
        /// each on the previous result: control names, then &amp;variables, then Do calls, each
        /// through ControlMatchEvaluator with the matching map. The maps are rebuilt from the
        /// current layout and children on every call.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)
                return null;

            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap(rootNode);

            // A match needs a non-word character on both sides of the word and takes both in, so
            // in "(Name)" group 1 is Name, while a word at the very start or end of the source has
            // no such neighbour.
            string replacedControls = System.Text.RegularExpressions.Regex.Replace(layoutSource, @"\W(\w+)\W", new System.Text.RegularExpressions.MatchEvaluator(new ControlMatchEvaluator(controlNameMap).Evaluator));
            // Matches a variable reference such as &Total, plus at most one non-word character
            // after it.
            string replacedAuxVars = System.Text.RegularExpressions.Regex.Replace(replacedControls, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new System.Text.RegularExpressions.MatchEvaluator(new ControlMatchEvaluator(variableNameMap).Evaluator));
            // Matches Do, whitespace and a name in single or double quotes; .+ is greedy, so the
            // group runs to the last quote on the line, e.g. Do 'Refresh' gives 'Refresh' with its
            // quotes.
            string replaced = System.Text.RegularExpressions.Regex.Replace(replacedAuxVars, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new System.Text.RegularExpressions.MatchEvaluator(new ControlMatchEvaluator(methodNameMap).Evaluator));


            return RemoveUnneededSlots(replaced);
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
		#endregion

		#region IDynamicVariablesGenerator members

		/// <summary>
		/// Declares one internal variable per auxiliary variable of the layout. The doubled braces
		/// give a literal pattern, so auxiliary variable Count yields "{InternalName}_Count".
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> ret = new List<VariableDefAttribute>();
            foreach (Variable part in GetAuxiliarVariables((LayoutDefinitionRootNode)(this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement)))
                ret.Add(new VariableDefAttribute(part.Name, VariableVisibilityType_Enum.Internal, string.Format("{{InternalName}}_{0}", part.Name), false));
            return ret;
		}

		/// <summary>
		/// Yields a clone of each auxiliary variable into varPart, with its own name as id. When
		/// BasedOnSDT is set, it also yields a variable typed as that SDT under the SDTVariable id
		/// declared on the class. As an iterator, it reads the layout only once enumeration starts.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
            foreach (Variable part in GetAuxiliarVariables((LayoutDefinitionRootNode)(this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement)))
                yield return new FormVariable((Variable)part.Clone(varPart), part.Name);

            if (this.BasedOnSDT != null)
            {
                Variable sdtVariableDummy = new Variable(varPart);
                SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                sdtVariableDummy.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_NONE));
                yield return new FormVariable(sdtVariableDummy, "SDTVariable");
            }
		}
		
		/// <summary>
		/// Host name for the SDTVariable id, as resolved by GetVariableNameFromId.
		/// </summary>
		internal string BasedOnSDTVariableName()
		{
		  return (string)this.GetVariableNameFromId("SDTVariable");
		}
		#endregion

        #region ICanDeleteChildNode Members

        /// <summary>
        /// Only variable nodes with no layout slot may be deleted; children bound to a slot are
        /// managed by the synchronization.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Reads the UI-elements node from the designer root of the layout set in DynamicLayout;
        /// that root must be a LayoutDefinitionRootNode or the cast throws.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            KBObject layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
            LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode)((KBPartCollection<KBObject, KBObjectPart>)layout.Parts).Get<FormDesignerPart>().RootElement;
            return definitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
        }
        /// <summary>
        /// Serializes the panel's pattern element in Idx format under a new "detail" root element;
        /// layout is expected to be an SDPanel.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel sdLayout = layout as SDPanel;
            XmlDocument layoutDoc = new XmlDocument();
            XmlElement detailNode = (XmlElement)layoutDoc.CreateElement("detail");
            sdLayout.PatternPart.PanelElement.ToXml(detailNode, SerializationFormat.Idx);
            layoutDoc.AppendChild(detailNode);
            return layoutDoc;
        }
        /// <summary>
        /// Picks the layout scope for the host's Platform and Orientation attributes, starting with
        /// the first layout element as default. A scope with both values equal, where missing
        /// equals only missing, is taken at once. Otherwise the last scope whose values are each
        /// equal or missing on either side wins. For host P1/Portrait, scopes [P1] then [P1,
        /// Portrait] end on the second; scopes [P2] then [P1] end on [P1].
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            XmlNode layoutRootNode = (XmlNode)layoutRoot;
            string platformName = (layoutRootNode.Attributes["Platform"] != null ? layoutRootNode.Attributes["Platform"].Value : null);
            string orientationName = (layoutRootNode.Attributes["Orientation"] != null ? layoutRootNode.Attributes["Orientation"].Value : null);

            XmlDocument layoutDoc = GetDynamicLayoutFrom(layout);

            XmlNode parent = layoutDoc.SelectSingleNode("//layout");
            foreach (XmlNode scope in layoutDoc.SelectNodes("//layout"))
            {
                string scopePlatformName = (scope.Attributes["Platform"] != null ? scope.Attributes["Platform"].Value : null);
                string scopeOrientationName = (scope.Attributes["Orientation"] != null ? scope.Attributes["Orientation"].Value : null);

                if (scopePlatformName == platformName && scopeOrientationName == orientationName)
                {
                    parent = scope;
                    break;
                }

                bool match = true;
                if (platformName != null && scopePlatformName != null)
                    match = (scopePlatformName == platformName);
                if (orientationName != null && scopeOrientationName != null)
                    match = match && (orientationName == scopeOrientationName);

                if (match)
                    parent = scope;
            }
            return parent.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }
        /// <summary>
        /// Auxiliary variables are the layout panel's variables that are neither standard nor
        /// listed in the layout root's LastGeneratedVariables.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
        {
            var layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
            return (((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel).GetPart().Variables.Where(variable => !(layoutGeneratedVariables.Contains(variable.Name)) && !(variable.IsStandard));
        }
        #endregion
        #region INodeUIValidator Members

        /// <summary>
        /// A new DynamicLayout triggers the rebuild from the value passed in rather than from the
        /// property. Validation itself never fails, whatever the property or value.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout" && value is KBObjectReference)
                this.OnDynamicLayoutChanged(value as KBObjectReference);

            return true;
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20896;
        }
    }
}
