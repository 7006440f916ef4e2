/*
 * Binds a panel region to a layout panel, referenced by DynamicLayout, and keeps one child node
 * per slot that the layout defines. When the reference changes, the node adds nodes for new
 * variable, action, text block, attributes and actions slots. It fills them from a data source
 * found on the parent grid or on its own BaseTrn, DataProvider or BasedOnSDT, drops stale ones and
 * reorders the rest to follow the layout. At generation time it serializes the layout panel to XML
 * and picks the layout for the requested platform and orientation. Each slot child rewrites that
 * XML, then controls, variables and events are renamed through maps rebuilt on every call. The
 * same maps rewrite the layout's event source code, and the node contributes the layout's
 * auxiliary variables plus an SDT variable.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Artech.Common.Collections;
using Artech.Common.Properties;

using Artech.Architecture.Common.Objects;

using LanviRa.Utils;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using ControlMatchEvaluator = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlMatchEvaluator;

using Artech.Packages.Patterns.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The class-level VariableDef declares the SDT variable under the id in VariablesId, named
    /// "{InternalName}_SDT". GetVariables supplies its type only when BasedOnSDT is set. The five
    /// ChildDefinition entries are the kinds of child that the layout update methods below create.
    /// </summary>
    [VariableDef(VariablesId.SDTVariable, VariableVisibilityType_Enum.ProtectedInBackend, "{InternalName}_SDT", true)]
    [ChildDefinition(typeof(LayoutVariableNode), true, true)]
    [ChildDefinition(typeof(LayoutActionNode), true, true)]
    [ChildDefinition(typeof(TextBlockNode), true, true)]
    [ChildDefinition(typeof(ActionsNode), true, true)]
    [ChildDefinition(typeof(AttributesNode), true, true)]
    [NodeDefinition("LayoutContent", false, "LayoutContent", InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
    public class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        #region Internals
        /// <summary>
        /// The constructor only wires parent and part. Slot children are created later, when
        /// OnDynamicLayoutChanged runs after DynamicLayout is set.
        /// </summary>
        public LayoutContentNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override string InternalCaption
        {
            get
            {
                // Without a layout the caption falls back to InternalName. With a layout named
                // Cards the caption reads "Content (Cards)".
                if (this.DynamicLayout == null)
                    return InternalName;
                return "Content (" + this.DynamicLayout.GetName(FormDesignerPart.Model) + ")";
            }
        }

        /// <summary>
        /// The referenced object must be an SDPanel whose designer root is a
        /// LayoutDefinitionRootNode. Every generation method casts it that way. Validate reacts to
        /// edits of this property by rebuilding the children.
        /// </summary>
        [BaseDesignerNodeUIValidator]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Artech.Udm.Framework.References.ReferenceType.ConditionalAPI)]
        [NodePropertyDefinition]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// This property is always hidden by IsVisibleProperty. It is read only when the data
        /// source resolves to a transaction or to nothing, as GetLayoutVariableSourceFromDataSource
        /// shows.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// Hidden under a LayoutGridNode. Under any BaseGridNode, GetBaseKBObjectFromParent reads
        /// the grid's source and ignores this value.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [NodePropertyDefinition]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [NodePropertyDefinition]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Dereferences BasedOnSDT without a check, so callers test BasedOnSDT for null first, as
        /// GetVariables does.
        /// </summary>
        public KBObject BasedOnSDTObject
        {
            get { return KBObject.Get(Model, BasedOnSDT.EntityKey); }
        }

        /// <summary>
        /// Answers the designer's visibility question per property. Data source properties are
        /// shown only outside a LayoutGridNode, DefaultSource never, and every other property
        /// always.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                case "DataProvider":
                case "BasedOnSDT":
                    return !(Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
            }
            return true;
        }

        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(this.DynamicLayout);
        }

        /// <summary>
        /// A null reference returns at once and leaves the children as they are. The update order
        /// matters. Variable slots are filled before attributes sections, because the Unused import
        /// mode excludes attributes that those variable nodes already use. Reordering runs last, so
        /// that it sees the final set of slot nodes.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            if (layoutRef == null)
                return;
            // The cast chain requires the referenced object's designer part root to be a
            // LayoutDefinitionRootNode. Any other root throws InvalidCastException.
            LayoutDefinitionUIElementsNode elems = ((LayoutDefinitionRootNode)layoutRef.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
            UpdateVariableSlotsInLayout(elems);
            UpdateActionSlotsInLayout(elems);
            UpdateTextblockSlotsInLayout(elems);
            UpdateAttributesSectionsInLayout(elems);
            UpdateActionsSectionsInLayout(elems);
            ReorderContentNodes(elems);
        }

        /// <summary>
        /// Takes out every IDynamicLayoutContentNode child, appends back the one whose
        /// LayoutSlotName matches each layout element in layout order, then appends the nodes with
        /// an empty slot name. Other children keep their places ahead of them. Example: layout
        /// elements A, B and children [slotB, manualM, slotA] become [slotA, slotB, manualM].
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> backup = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
            {
                backup.Add(child);
            }

            this.Children.RemoveAll(backup);
            foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
            {
                this.Children.Add(backup.FirstOrDefault(n => ((IDynamicLayoutContentNode)n).LayoutSlotName == layoutDefinitionNode.InternalName));
            }
            foreach (BaseDesignerNode manualNode in backup.Where(n => string.IsNullOrEmpty(((IDynamicLayoutContentNode)n).LayoutSlotName)))
            {
                this.Children.Add(manualNode);
            }
        }

        /// <summary>
        /// Gathers candidate attributes of the base object and its significant key, description and
        /// image attributes. It then adds variable nodes for new slots and removes those whose slot
        /// vanished.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            var candidateAttributes = new List<AbstractAttribute>();
            AbstractAttribute candidatePk = null,
                              candidateImage = null,
                              candidateDesc = null;
            // With no base object the empty list and three null attributes are still passed on, so
            // new slot nodes are created with nothing to infer from.
            KBObject kbo = this.GetBaseKBObjectFromParent();

            if (kbo != null)
            {
                candidateAttributes = ObjectStructureHelper.GetStructureInference(kbo).GetCandidateAttributes();
                if (candidateAttributes != null && candidateAttributes.Count > 0)
                {
                    GetSignificantAttributes(candidateAttributes, out candidatePk, out candidateDesc, out candidateImage);
                }
            }

            UpdateVariableContents(
                candidateAttributes, layoutElements, candidatePk, candidateDesc, candidateImage);

            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Adds a LayoutActionNode for each action definition that has no node yet. It then removes
        /// every LayoutActionNode whose LayoutSlotName names no action definition. Unlike
        /// RemoveInvalidVariableNodes, nodes with an empty slot name get no exception here.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            //Check layoutElements for new Actions
            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // True when no LayoutActionNode child already holds this slot name, including when
                // there are no children at all.
                if (this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode action = new LayoutActionNode(this, FormDesignerPart);
                    action.LayoutSlotName = actionDefinition.InternalName;
                    // The new node takes its initial settings from the action definition before it
                    // is attached.
                    action.InferPropertiesFromLayout(actionDefinition);
                    this.AddNewChild(action);
                }
            }

            //Check existing actions and delete removed LayoutSlots
            List<BaseDesignerNode> bck = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionActionNode> layoutActionDefinitions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
            foreach (LayoutActionNode var in GetChildrenByType<LayoutActionNode>())
            {
                if (layoutActionDefinitions.Where(v => v.InternalName == var.LayoutSlotName).IsEmpty())
                    bck.Add(var);
            }
            this.Children.RemoveAll(bck);
        }

        /// <summary>
        /// Follows the same add-then-prune pattern as the action slots. Each new text block takes
        /// the slot name as both its slot and its candidate internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            //Check layoutElements for new Texts
            foreach (LayoutDefinitionTextblockNode txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || (layoutNode as TextBlockNode).LayoutSlotName != txtDef.InternalName))
                {
                    TextBlockNode txt = new TextBlockNode(this, FormDesignerPart);
                    txt.LayoutSlotName = txtDef.InternalName;
                    txt.CandidateInternalName = txtDef.InternalName;
                    this.AddNewChild(txt);
                }
            }

            //Check existing texts and delete removed LayoutSlots
            List<BaseDesignerNode> bck = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionTextblockNode> layoutTxtDefinitions = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
            foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
            {
                if (layoutTxtDefinitions.Where(v => v.InternalName == txt.LayoutSlotName).IsEmpty())
                    bck.Add(txt);
            }
            this.Children.RemoveAll(bck);
        }

        /// <summary>
        /// For each attributes definition in the layout, this adds an AttributesNode named after
        /// it. It fills the node with one child per attribute chosen by ExtractAttributesToInclude,
        /// and the child kind comes from the data source. Sections whose definition no longer
        /// exists are removed at the end.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode attSection = new AttributesNode(this, FormDesignerPart);
                attSection.CandidateInternalName = attsNodes.InternalName;
                attSection.LayoutSlotName = attsNodes.InternalName;
                this.AddNewChild(attSection);
                List<AbstractAttribute> candidateAtts;
                // With no base object the section is still added, but it stays empty.
                KBObject kbo = this.GetBaseKBObjectFromParent();
                if (kbo != null)
                {
                    candidateAtts = ObjectStructureHelper.GetStructureInference(kbo).GetCandidateAttributes();
                    // In Unused mode this relies on the LayoutVariableNode children that
                    // UpdateVariableSlotsInLayout created earlier in OnDynamicLayoutChanged.
                    foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAtts, attsNodes))
                    {

                        // Evaluated once per attribute, and each call resolves the base object
                        // again through GetSelectedSource. A base object of an unsupported type
                        // throws here.
                        switch (GetLayoutVariableSourceFromDataSource())
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                AttributeNode a = new AttributeNode(attSection, FormDesignerPart);
                                a.CandidateInternalName = att.CandidateInternalName;
                                // Attribute children point at the attribute itself. Variable
                                // children are based on it, and SDT children bind to the SDT field
                                // of the same name.
                                a.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                                a.Visible = att.VisibleDefault;
                                attSection.AddNewChild(a);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                VariableNode v = new VariableNode(attSection, FormDesignerPart);
                                v.CandidateInternalName = att.CandidateInternalName;
                                v.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
                                v.Visible = att.VisibleDefault;
                                attSection.AddNewChild(v);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode sdt = new SDTVariableNode(attSection, FormDesignerPart);
                                sdt.CandidateInternalName = att.CandidateInternalName;
                                sdt.Field = att.Name;
                                sdt.Visible = att.VisibleDefault;
                                attSection.AddNewChild(sdt);
                                break;
                        }
                    }
                }
            }
            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// Removes every AttributesNode whose LayoutSlotName matches no attributes definition in
        /// the layout, including nodes with an empty slot name.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> bck = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionAttributesNode> layoutAttributesDefinitions = layoutElements.Children.OfType<LayoutDefinitionAttributesNode>();
            foreach (AttributesNode var in GetChildrenByType<AttributesNode>())
            {
                if (layoutAttributesDefinitions.Where(v => v.InternalName == var.LayoutSlotName).IsEmpty())
                    bck.Add(var);
            }
            this.Children.RemoveAll(bck);
        }

        /// <summary>
        /// Adds one ActionsNode per actions definition, and uses the definition's name as both its
        /// candidate internal name and its slot name.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var actNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode actSection = new ActionsNode(this, FormDesignerPart);
                actSection.CandidateInternalName = actNodes.InternalName;
                actSection.LayoutSlotName = actNodes.InternalName;
                this.AddNewChild(actSection);
            }
        }

        /// <summary>
        /// All returns the candidate list itself. Unused leaves out attributes already bound by a
        /// LayoutVariableNode, either through Attribute or through a BasedOn of attribute type.
        /// None and unknown values yield nothing. Example: candidates A, B, C, one node bound to A
        /// and one based on B, yields only C.
        /// </summary>
        private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
        {

            switch (attsNodes.AttributeImportInference)
            {
                case AttributeImportInferenceEnum.All:

                    return candidateAtts;
                case AttributeImportInferenceEnum.Unused:
                    BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (LayoutVariableNode aux in this.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (aux.Attribute != null)
                            usedAttsKeys.Add(aux.Attribute.EntityKey);

                        if (aux.BasedOn != null && aux.BasedOn.BasedOn == BasedOnType.Attribute)
                            usedAttsKeys.Add(aux.BasedOn.ObjKey);
                    }
                    // The key set is filled before this Where runs, so the lazy filter sees the
                    // used keys from the moment of this call.
                    return candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                case AttributeImportInferenceEnum.None:
                default:

                    return Enumerable.Empty<AbstractAttribute>();
            }

        }

        /// <summary>
        /// The first non-null reference wins, in the order transaction, data provider, then SDT.
        /// Under a BaseGridNode only the grid's own three properties count, and this node's
        /// properties are ignored even when set. Returns null when nothing is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            if (Parent is BaseGridNode)
            {
                var grid = Parent as BaseGridNode;

                if (grid.BaseTrn != null)
                    return grid.BaseTrn.GetKBObject(FormDesignerPart.Model);

                if (grid.DataProvider != null)
                    return grid.DataProvider.GetKBObject(FormDesignerPart.Model);

                if (grid.GridSDT != null)
                    return grid.GridSDT.GetKBObject(FormDesignerPart.Model);

                return null;
            }

            if (this.BaseTrn != null)
                return BaseTrn.GetKBObject(FormDesignerPart.Model);

            if (this.DataProvider != null)
                return DataProvider.GetKBObject(FormDesignerPart.Model);

            if (this.BasedOnSDT != null)
                return BasedOnSDT.GetKBObject(FormDesignerPart.Model);

            return null;
        }

        /// <summary>
        /// No base object counts as a transaction, so DefaultSource applies. A Transaction,
        /// DataProvider, SDT or Procedure maps to its own value, and any other object type throws
        /// SDPanelDesignerException with the object's name.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            KBObject kbo = GetBaseKBObjectFromParent();

            if (kbo == null || kbo is Transaction)
                return Datasource_Enum.Transaction;
            else if (kbo is DataProvider)
                return Datasource_Enum.DataProvider;
            else if (kbo is SDT)
                return Datasource_Enum.SDT;
            else if (kbo is Procedure)
                return Datasource_Enum.Procedure;

            throw new SDPanelDesignerException(
                    String.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, kbo.Name));
        }

        /// <summary>
        /// Only nodes bound to a slot are candidates for removal. Manual variable nodes with an
        /// empty LayoutSlotName always survive, and these are the only children CanDeleteChild lets
        /// the user delete.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            List<BaseDesignerNode> bck = new List<BaseDesignerNode>();
            IEnumerable<LayoutDefinitionVariableNode> layoutActionDefinitions = layoutElements.Children.OfType<LayoutDefinitionVariableNode>();
            foreach (LayoutVariableNode var in GetChildrenByType<LayoutVariableNode>())
            {
                if (!string.IsNullOrEmpty(var.LayoutSlotName) && !layoutActionDefinitions.Any(v => v.InternalName == var.LayoutSlotName))
                    bck.Add(var);
            }
            this.Children.RemoveAll(bck);
        }

        /// <summary>
        /// Creates a LayoutVariableNode only for variable slots that have no node yet. Existing
        /// nodes are left as they are, so their settings survive a layout change. The key,
        /// description and image attributes and the candidates go to InferPropertiesFromDatasource
        /// for the new node.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes,
            LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt,
            AbstractAttribute datt, AbstractAttribute iatt)
        {
            //Check layoutElements for new Variables
            foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode aux = new LayoutVariableNode(this, FormDesignerPart);
                    aux.LayoutSlotName = varDefinition.InternalName;
                    aux.Source = GetLayoutVariableSourceFromDataSource();
                    aux.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    this.AddNewChild(aux);
                }
            }
        }

        /// <summary>
        /// Transactions, and no source at all, use DefaultSource. Data providers and procedures
        /// force Variable, and SDTs force SDT. Example: with DefaultSource set to Attribute and a
        /// DataProvider as base object, the result is Variable.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum auxSource = this.DefaultSource;
            switch (GetSelectedSource())
            {
                case Datasource_Enum.Transaction:
                    auxSource = this.DefaultSource;
                    break;
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.Procedure:
                    auxSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    auxSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;
            }

            return auxSource;
        }

        /// <summary>
        /// A key attribute is picked only when exactly one candidate is a primary key, so a
        /// two-part key gives null. For description and image the last matching attribute in list
        /// order wins.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes,
                    out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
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
        #endregion

        #region Code Generation

        /// <summary>
        /// Builds the region XML for a grid. It resolves the layout panel, picks the user region of
        /// the layout for the requested platform and orientation, applies the grid transformations
        /// in place and returns the region's outer XML. The XML is a fresh document from
        /// GetDynamicLayoutFrom, so the panel itself is not edited.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject layout = this.DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;

            XmlNode userRegionRoot = GetDynamicLayoutFormUserRegionRoot(layout, rootNode, layoutRoot);
            ApplyGridTransformations(userRegionRoot, rootNode, layoutRoot, s);
            return userRegionRoot.OuterXml;
        }

        /// <summary>
        /// Builds the rename maps before touching any XML, because the final renaming step searches
        /// by the layout's original names. The parent must be a BaseGridNode, since parentNode is
        /// used without a null check. The grid node is renamed and configured from the parent grid,
        /// custom properties get variable renames, then auxiliary variables, slot children and
        /// finally all control names and events are rewritten.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            // If the region holds no node for the layout's grid expression, the error names both
            // the layout and its grid control.
            XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new SDPanelDesignerException(
                    String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid,
                        this.DynamicLayout.GetName(FormDesignerPart.Model),
                        rootNode.GetControlNameFromId("Grid")));
            }

            BaseGridNode parentNode = Parent as BaseGridNode;
            // The height goes on the region root rather than on the grid node, and only when the
            // parent's ScrollHeight differs from "100%".
            if (parentNode.ScrollHeight != "100%")
                node.SetProperty("height", parentNode.ScrollHeight);

            //Apply Transformations in gridNode
            gridNode.Attributes["controlName"].Value = parentNode.GetControlNameFromId("Grid");
            // The defaultAction property is set only when the parent grid asks for a default
            // action. The collection property is set only for SDT grids.
            if (parentNode.ShouldGenerateDefaultAction())
                gridNode.SetProperty("defaultAction", parentNode.GetEventNameFromId("DefaultAction"));
            if (parentNode.GridType == GridType_Enum.SDTGrid)
                gridNode.SetProperty("collection", parentNode.GetSDTCollection());

            gridNode.SetProperty("pullToRefresh", parentNode.PullToRefresh);
            gridNode.SetProperty("emptyDataSetBackgroundClass", parentNode.EmptyGridBackgroundClass);
            gridNode.SetProperty("emptyDataSetTextClass", parentNode.EmptyGridTextClass);
            gridNode.SetProperty("emptyDataSetText", parentNode.EmptyGridText);
            gridNode.SetProperty("emptyDataSetBackground", parentNode.EmptyGridBackground);

            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string value = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // The replacements are applied in map order. A key matches only when no other name
                // character follows it, so a key that is a prefix of another variable's name
                // leaves that longer name alone.
                foreach (var variableRename in variableNameMap)
                {
                    // Example: with "&Name" mapped to "&Ctx_Name", "&Name,&Names" becomes
                    // "&Ctx_Name,&Names". The evaluator returns the new name literally, so a "$"
                    // in it is not read as a substitution.
                    value = Regex.Replace(value, Regex.Escape(variableRename.Key) + "(?![a-zA-Z_0-9])", m => variableRename.Value);
                    // Custom properties may hold variable names either raw or XML-escaped. Both
                    // forms are replaced so that "&Var" and "&amp;Var" each map to the renamed
                    // variable.
                    value = Regex.Replace(value, Regex.Escape(variableRename.Key.Replace("&", "&amp;")) + "(?![a-zA-Z_0-9])", m => variableRename.Value.Replace("&", "&amp;"));
                }
                gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = value;
            }


            // The grid joins the list of nodes already rewritten, and the list is handed to every
            // later transformation step.
            modifiedNodes.Add(gridNode);

            //Apply transformation in auxiliar variables
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            //Apply transformation in inferredNodes
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

            // Runs last. It matches nodes by the layout's original control and event names, so
            // nodes renamed by the earlier steps no longer match it.
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Builds the region XML for a detail. It follows the same steps as GetGridLayout but uses
        /// the detail transformations, so no grid parent is required.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            KBObject layout = this.DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;

            XmlNode userRegionRoot = GetDynamicLayoutFormUserRegionRoot(layout, rootNode, layoutRoot);
            ApplyDetailTransformations(userRegionRoot, rootNode, layoutRoot, s);
            return userRegionRoot.OuterXml;
        }

        /// <summary>
        /// Runs the same steps as ApplyGridTransformations without the grid node handling. The maps
        /// are still built before any XML is changed.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();

            //Apply transformation in auxiliar variables
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            //Apply transforamtion in children (SD variables, TDUsercontrols, etc)
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);

            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// An XPath starting with "//" searches the whole document the region belongs to, not just
        /// the region. Each element whose controlName equals a map key gets the mapped name. Each
        /// onClickEvent that names a layout event is switched to this node's event name for that
        /// method.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (var controlTransformationId in controlNameMap)
            {
                foreach (XmlNode n in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", controlTransformationId.Key)))
                {
                    n.SetProperty("controlName", controlTransformationId.Value);
                }
            }
            foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (XmlNode n in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
                {
                    n.SetProperty("onClickEvent", GetEventNameFromId(eventNode.MethodName));
                }
            }
        }

        /// <summary>
        /// Rewrites data elements inside the region that bind an auxiliary variable. Example: for a
        /// variable Count, attribute "&amp;Count" becomes "&amp;" plus the name
        /// GetVariableNameFromId gives for Count. Each rewritten element is recorded in
        /// modifiedNodes.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode n in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", var.Name)))
                {
                    n.Attributes["attribute"].Value = "&" + GetVariableNameFromId(var.Name);
                    modifiedNodes.Add(n);
                }
            }
        }

        /// <summary>
        /// Each slot child transforms the region in child order. ReorderContentNodes keeps that
        /// order aligned with the layout.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (BaseDesignerNode child in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                ((IDynamicLayoutContentNode)child).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        /// <summary>
        /// This entry point always produces the detail form of the layout.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// First maps each layout method that the parent also defines, by InternalId, from the
        /// layout's event name to the parent's event name. Then it maps each layout event node's
        /// "Event" name to this node's event name for the same method. Dictionary.Add throws if two
        /// entries share a key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();

            var children = Parent.GetMethodDefinitionDictionary();

            foreach (MethodDefAttribute attribute in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                if (children.ContainsKey(attribute.InternalId))
                    map.Add(layoutRootNode.GetEventNameFromId(attribute.InternalId), Parent.GetEventNameFromId(attribute.InternalId));
            }

            foreach (MethodDefAttribute attribute in this.GetDynamicMethods())
            {
                // Dynamic methods are built from the layout's own event nodes in
                // GetDynamicMethods, so each InternalId has an event node here.
                LayoutDefinitionEventNode eventNode = layoutRootNode.GetLayoutDefinitionEventNode(attribute.InternalId);
                map.Add(eventNode.GetEventNameFromId("Event"), GetEventNameFromId(attribute.InternalId));
            }
            return map;
        }

        /// <summary>
        /// Fills the caller's maps, which must arrive empty because the grid entry uses Add. The
        /// grid name comes first, then the entries each slot child adds, then auxiliary variables,
        /// which overwrite any earlier key. Every remaining non-empty controlName in the panel gets
        /// a prefix. Example: control Button1 under a grid named Orders maps to "Orders_Button1".
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            // DynamicLayout must be set and must reference an SDPanel, or the next line
            // dereferences null.
            var layout = this.DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
            LayoutDefinitionRootNode rootNode = layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            if (Parent is BaseGridNode)
            {
                controlNameMap.Add(
                    rootNode.GetControlNameFromId("Grid"),
                    Parent.GetControlNameFromId("Grid"));
            }

            LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            var inferredChildren = from n in Children
                                   where n is IDynamicLayoutContentNode
                                   select n as IDynamicLayoutContentNode;

            foreach (IDynamicLayoutContentNode childrenNode in inferredChildren)
            {
                childrenNode.AddControlsToTransformationMap(layoutNode, controlNameMap, variableNameMap);
            }

            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                variableNameMap["&" + var.Name] = "&" + GetVariableNameFromId(var.Name);
            }

            SDPanel sdPanel = layout;
            XmlDocument dynamicLayoutFrom = GetDynamicLayoutFrom(sdPanel);
            // Covers elements with a non-empty controlName in every layout of the panel, not only
            // the chosen one. Names already mapped keep their earlier mapping.
            foreach (XmlNode node in dynamicLayoutFrom.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value] =
                        (Parent is BaseGridNode ? Parent.InternalName : InternalName) + "_" + node.Attributes["controlName"].Value;
                }
            }
        }

        /// <summary>
        /// No child types are offered through this override. Children come from the layout update
        /// methods above.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Enumerable.Empty<Type>();
        }

        /// <summary>
        /// Yields one method per event node of the layout, keeping its name, type and visibility.
        /// The generation name pattern is built with the current control and variable maps.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> list = new BaseCollection<MethodDefAttribute>();

            var layoutElements = GetLayoutDefinitionUIElements();
            var rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            KBObject layout = layoutElements.FormDesignerPart.KBObject;
            XmlDocument layoutXml = new XmlDocument();
            XmlElement root = layoutXml.CreateElement("detail");
            (layout as SDPanel).PatternPart.PanelElement.ToXml(root, SerializationFormat.Neutral);
            layoutXml.AppendChild(root);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            foreach (LayoutDefinitionEventNode ev in rootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute met = new MethodDefAttribute(ev.MethodName, ev.MethodType,
                    ev.MethodVisibilityTypeEnum, ev.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
                list.Add(met);
            }

            return list;
        }

        /// <summary>
        /// Looks up the layout's event node by the method's InternalId and returns its user-defined
        /// source rewritten with this node's names.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string id = method.InternalId;
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode eventNode = (layoutElements.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(id);
            return GetMappedSource(eventNode.GetUserDefinedEventSource(), layoutElements);
        }

        /// <summary>
        /// Fetches the layout's standard source for the event id and rewrites it the same way. A
        /// null source stays null.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            LayoutDefinitionUIElementsNode layoutElements = GetLayoutDefinitionUIElements();
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            var src = rootNode.GetStandardEventNameSourceFromId(eventId);
            return GetMappedSource(src, layoutElements);
        }

        /// <summary>
        /// Returns null for null input. Otherwise it rewrites the source in three regex passes:
        /// whole words through the control map, "&amp;" names through the variable map, then quoted
        /// targets of Do calls through the method map. Example: in Do 'Refresh' the pass captures
        /// the quoted 'Refresh' for lookup. The maps are rebuilt on every call.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            if (layoutSource == null)
                return null;

            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
            Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap(rootNode);

            //Change Control Name
            ControlMatchEvaluator controlMatchEvaluator = new ControlMatchEvaluator(controlNameMap);
            ControlMatchEvaluator variableMatchEvaluator = new ControlMatchEvaluator(variableNameMap);
            ControlMatchEvaluator eventMatchEvaluator = new ControlMatchEvaluator(methodNameMap);

            //Change Control Name
            string source = Regex.Replace(layoutSource, @"\b(\w+)\b",
                new MatchEvaluator(controlMatchEvaluator.Evaluator));
            //Change Variable Name
            source = Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?",
                new MatchEvaluator(variableMatchEvaluator.Evaluator));

            //Change Event's Do call
            source = Regex.Replace(source, @"Do[\s\t]+([\x27\x22].+[\x27\x22])",
                new MatchEvaluator(eventMatchEvaluator.Evaluator));

            source = RemoveUnneededSlots(source);

            return source;
        }

        private string RemoveUnneededSlots(string eventSource)
        {
            return eventSource;
        }

        /// <summary>
        /// Methods of this node get no generated parameters.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// User-defined parameters are not kept for these methods.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Declares one variable per auxiliary variable of the layout. String.Format turns doubled
        /// braces into literal ones, so a variable Total gets the pattern "{InternalName}_Total",
        /// with Total as its id.
        /// </summary>
        public IEnumerable<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> varDefs = new List<VariableDefAttribute>();

            LayoutDefinitionRootNode rootNode = DynamicLayout.GetKBObject(FormDesignerPart.Model)
                .Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                varDefs.Add(
                    new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.ProtectedInBackend,
                        String.Format("{{InternalName}}_{0}", var.Name), false));
            }
            return varDefs;
        }

        /// <summary>
        /// Runs lazily as an iterator. Each auxiliary variable is cloned into varPart under its own
        /// name. When BasedOnSDT is set, a new variable typed by that SDT is yielded under the
        /// SDTVariable id that the class-level VariableDef declares.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            foreach (Variable var in GetAuxiliarVariables(rootNode))
            {
                yield return new FormVariable(var.Clone(varPart), var.Name);
            }
            if (BasedOnSDT != null)
            {
                Variable sdtVariable = new Variable(varPart);
                // The custom type is built from the SDT object and its structure's database type,
                // so the variable takes the SDT as its type.
                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSDTObject, KBObjectUtils.StructureObject.GetDbType(BasedOnSDTObject, String.Empty)));
                yield return new FormVariable(sdtVariable, VariablesId.SDTVariable);
            }
        }

        /// <summary>
        /// Gives the generated name of the SDT variable declared at class level, through its shared
        /// id.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId(VariablesId.SDTVariable);
        }

        #endregion

        public static class EventSlotId
        {
            public const string GridHasRowSelection = "GridHasRowSelection";
            public const string GridHasGridAssociatedActions = "GridHasGridAssociatedActions";
        }

        /// <summary>
        /// Holds the single id that ties the class-level VariableDef, GetVariables and
        /// BasedOnSDTVariableName to the same SDT variable.
        /// </summary>
        internal static class VariablesId
        {
            public const string SDTVariable = "SDTVariable";
        }

        /// <summary>
        /// Only manual variable nodes, those with an empty LayoutSlotName, may be deleted.
        /// Slot-bound nodes and every other child kind follow the layout instead.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return (child is LayoutVariableNode) && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName);
        }

        /// <summary>
        /// Uses the same cast chain as OnDynamicLayoutChanged, so DynamicLayout must be set and
        /// must point to a layout panel.
        /// </summary>
        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// Serializes the panel's element tree, in neutral format, into a new document under a
        /// "detail" root. Callers can therefore edit the result freely. The object must be an
        /// SDPanel.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(KBObject layout)
        {
            SDPanel sdPanel = layout as SDPanel;
            XmlDocument layoutXML = new XmlDocument();
            XmlElement root = layoutXML.CreateElement("detail");
            sdPanel.PatternPart.PanelElement.ToXml(root, SerializationFormat.Neutral);
            layoutXML.AppendChild(root);
            return layoutXML;
        }

        /// <summary>
        /// Starts from the first layout. An exact platform and orientation match, where null equals
        /// null, is taken at once. Otherwise any layout whose values are equal or missing on either
        /// side replaces the pick, so the last compatible one wins. Example: for A/Portrait,
        /// layouts (none,none), (A,Landscape), (A,none) pick (A,none).
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(KBObject layout, LayoutDefinitionRootNode definitionRoot, XmlNode layoutRoot)
        {
            string platform = layoutRoot.Attributes["Platform"] == null ? null : layoutRoot.Attributes["Platform"].Value;
            string orientation = layoutRoot.Attributes["Orientation"] == null ? null : layoutRoot.Attributes["Orientation"].Value;

            XmlDocument layoutXML = GetDynamicLayoutFrom(layout);
            XmlNode layoutRootNode = layoutXML.SelectSingleNode("//layout");

            foreach (XmlNode n in layoutXML.SelectNodes("//layout"))
            {
                string otherPlatform = n.Attributes["Platform"] == null ? null : n.Attributes["Platform"].Value;
                string otherOrientation = n.Attributes["Orientation"] == null ? null : n.Attributes["Orientation"].Value;

                if (otherPlatform == platform && otherOrientation == orientation)
                {
                    layoutRootNode = n;
                    break;
                }

                bool consider = true;
                if (platform != null && otherPlatform != null)
                    consider = consider && otherPlatform == platform;
                if (orientation != null && otherOrientation != null)
                    consider = consider && otherOrientation == orientation;

                if (consider)
                    layoutRootNode = n;
            }

            // The user region is then located inside the chosen layout with the layout root's own
            // XPath expression.
            return layoutRootNode.SelectSingleNode(definitionRoot.UserRegionXpathSearchExpression);
        }

        /// <summary>
        /// Returns the layout panel's variables, leaving out standard ones and those listed as last
        /// generated by the layout. These variables are the ones copied and renamed for this node.
        /// The filter runs lazily when enumerated.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(LayoutDefinitionRootNode layoutRootNode)
        {
            var layoutGeneratedVariables = layoutRootNode.LastGeneratedVariables();
            return 
                (layoutRootNode.FormDesignerPart.KBObject as SDPanel).GetPart<VariablesPart>().Variables
                .Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        /// <summary>
        /// Acts on the incoming value before it is stored, rebuilding children from the new layout.
        /// A value that is not a KBObjectReference becomes null and changes nothing, and the method
        /// always accepts the value.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout")
            {
                OnDynamicLayoutChanged(value as KBObjectReference);
            }
            return true;
        }

        public override int GetHelpPageId()
        {
            return 20896;
        }
    }
}
