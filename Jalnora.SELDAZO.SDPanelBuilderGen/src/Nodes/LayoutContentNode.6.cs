/*
 * Links a panel region to a separate layout panel referenced by DynamicLayout and keeps the
 * region's child slot nodes in step with that layout's definition. When DynamicLayout is set
 * through Validate, the node adds missing variable, action and textblock slots, adds attribute and
 * action sections, prunes slots the definition no longer has, and reorders the slots to follow the
 * definition. At generation time it serializes the layout panel to XML and picks the layout
 * variant that fits the requested platform and orientation. It then renames controls, variables
 * and events through maps built from its children and the layout's auxiliary variables, and
 * rewrites the layout's event source with the same maps. The data source used to infer attributes
 * comes from the parent grid when there is one, otherwise from this node's own properties.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Core.Helpers.BGServices;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Besides the node definition, the class declares a protected variable with id "SDTVariable"
    /// named from the "{InternalName}_SDT" pattern; GetVariables yields a variable under that id
    /// only when BasedOnSDT is set.
    /// </summary>
    [NodeDefinition("LayoutContent",
        false,
        "LanviRa.Resources.Icons, LayoutContent",
        typeof(LanviRa.Resources.Icons),
        CaptionProperties = "DynamicLayout",
        InternalNameVisible = false,
        ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected,
        "{InternalName}_SDT",
        true)]
    internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator,
        IMethodsGenerator, IVariablesGenerator, INodeUIValidator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
    {
        /// <summary>
        /// Shows "Content (name)" once a layout is chosen, resolving the name through the form
        /// designer model; without a layout it falls back to the internal name.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (DynamicLayout != null)
                {
                    return "Content (" +
                        DynamicLayout.GetName(FormDesignerPart.Model) + ")";
                }
                else
                {
                    return InternalName;
                }
            }
        }

        /// <summary>
        /// Points to the layout panel; most methods below resolve it and cast its form designer
        /// root to LayoutDefinitionRootNode without null checks, so it must be set before
        /// synchronization or generation runs.
        /// </summary>
        [BaseDesignerNodeUIValidator()]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Normal)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set { SetPropertyValue("DynamicLayout", value); }
        }

        /// <summary>
        /// Never shown to the user (IsVisibleProperty returns false for it); it is used as the slot
        /// variable source when the base object is a transaction or when there is no base object.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        public DynamicLayoutVariableSourceEnum DefaultSource
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
            set { SetPropertyValue("DefaultSource", value); }
        }

        /// <summary>
        /// Consulted by GetBaseKBObjectFromParent only when the parent is not a grid, and only if
        /// BaseTrn is null; the order BaseTrn, DataProvider, BasedOnSDT decides which reference
        /// wins.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// The three data source properties are hidden under a LayoutGridNode parent, where the
        /// grid supplies the source instead; DefaultSource is always hidden and every other
        /// property is visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DataProvider":
                case "BasedOnSDT":
                case "BaseTrn":
                    return !(Parent is LayoutGridNode);
                case "DefaultSource":
                    return false;
                default:
                    return true;
            }
        }

        public void OnDynamicLayoutChanged()
        {
            OnDynamicLayoutChanged(DynamicLayout);
        }

        /// <summary>
        /// Slots are created and pruned first and reordered last, so that newly added slots also
        /// take their place in definition order. The cast assumes the layout panel's root is a
        /// LayoutDefinitionRootNode.
        /// </summary>
        private void OnDynamicLayoutChanged(KBObjectReference layoutRef)
        {
            LayoutDefinitionUIElementsNode layoutElements =
                ((LayoutDefinitionRootNode)layoutRef.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
            UpdateVariableSlotsInLayout(layoutElements);
            UpdateActionSlotsInLayout(layoutElements);
            UpdateTextblockSlotsInLayout(layoutElements);
            UpdateAttributesSectionsInLayout(layoutElements);
            UpdateActionsSectionsInLayout(layoutElements);
            ReorderContentNodes(layoutElements);
        }

        /// <summary>
        /// Slot children are copied into a list before removal because Where is lazy and would be
        /// re-evaluated against the list being changed. They are then appended back one per
        /// definition child, matched by LayoutSlotName, so non-slot children keep their positions
        /// ahead of the slots. Example: definitions A, B and slot children B, A give slots A, B.
        /// </summary>
        private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            var slots = Children.Where(n => n is IDynamicLayoutContentNode);
            List<BaseDesignerNode> slotsCopy = new List<BaseDesignerNode>();
            foreach (BaseDesignerNode slot in slots)
            {
                slotsCopy.Add(slot);
            }
            Children.RemoveAll(slotsCopy);
            foreach (var layoutDefinitionNode in layoutElements.Children)
            {
                Children.Add(slotsCopy.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName));
            }
        }

        /// <summary>
        /// With no base object or no candidate attributes, the list stays empty and the significant
        /// attributes stay null, and new variable slots are created without them.
        /// </summary>
        private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            var candidateAtts = new List<AbstractAttribute>();
            AbstractAttribute pkAtt = null, datt = null, iatt = null;

            var baseKBObject = GetBaseKBObjectFromParent();
            if (baseKBObject != null)
            {
                candidateAtts = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();
                if (candidateAtts != null && candidateAtts.Count > 0)
                {
                    GetSignificantAttributes(candidateAtts, out pkAtt, out datt, out iatt);
                }
            }

            // Only slots missing for a definition are created here; existing slots keep their
            // properties.
            UpdateVariableContents(candidateAtts, layoutElements, pkAtt, datt, iatt);

            //Remove ExtraneousLayoutContents
            RemoveInvalidVariableNodes(layoutElements);
        }

        /// <summary>
        /// Adds a LayoutActionNode for each action definition that no action child is bound to yet,
        /// letting it infer its properties from the definition, then drops action children bound to
        /// a name the definition no longer has.
        /// </summary>
        private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
            {
                // True when no LayoutActionNode carries this slot name; children of other types
                // satisfy the predicate automatically.
                if (Children.All(tv => !(tv is LayoutActionNode) ||
                    ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
                {
                    LayoutActionNode var = new LayoutActionNode(this, FormDesignerPart);
                    var.LayoutSlotName = actionDefinition.InternalName;
                    var.InferPropertiesFromLayout(actionDefinition);
                    AddNewChild(var);
                }
            }
            //Remove ExtraneousLayoutActionNode
            var actionDefinitions = layoutElements.Children.OfType<LayoutDefinitionActionNode>();
            // Removal is deferred to a list so that the children are not changed while
            // GetChildrenByType is being enumerated.
            var vars = new List<BaseDesignerNode>();
            foreach (var var in GetChildrenByType<LayoutActionNode>())
            {
                if (actionDefinitions.Where(v => v.InternalName == var.LayoutSlotName).IsEmpty())
                {
                    vars.Add(var);
                }
            }

            Children.RemoveAll(vars);
        }

        /// <summary>
        /// Same add-then-prune cycle as the action slots; a new TextBlockNode takes the
        /// definition's name both as slot name and as candidate internal name.
        /// </summary>
        private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var txtDef in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
            {
                if (Children.All(layoutNode => !(layoutNode is TextBlockNode) ||
                    ((TextBlockNode)layoutNode).LayoutSlotName != txtDef.InternalName))
                {
                    TextBlockNode txt = new TextBlockNode(this, FormDesignerPart);
                    txt.LayoutSlotName = txtDef.InternalName;
                    txt.CandidateInternalName = txtDef.InternalName;
                    AddNewChild(txt);
                }
            }

            //Remove
            var txtDefinitions = layoutElements.Children.OfType<LayoutDefinitionTextblockNode>();
            var emptySections = new List<BaseDesignerNode>();
            foreach (var txt in GetChildrenByType<TextBlockNode>())
            {
                if (txtDefinitions.Where(v => v.InternalName == txt.LayoutSlotName).IsEmpty())
                {
                    emptySections.Add(txt);
                }
            }
            Children.RemoveAll(emptySections);
        }

        /// <summary>
        /// Unlike the slot methods, this adds a new AttributesNode for every attributes definition
        /// on each call without looking for an existing one, and fills it with one child per
        /// attribute chosen by ExtractAttributesToInclude.
        /// </summary>
        private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
            {
                AttributesNode attNode = new AttributesNode(this, FormDesignerPart);
                attNode.CandidateInternalName = attsNodes.InternalName;
                attNode.LayoutSlotName = attsNodes.InternalName;
                AddNewChild(attNode);

                // The base object is looked up again for each section; when there is none the
                // section stays empty.
                var baseKBObject = GetBaseKBObjectFromParent();

                if (baseKBObject != null)
                {
                    var candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();

                    foreach (var technicalAtt in ExtractAttributesToInclude(candidateAttributes, attsNodes))
                    {
                        // The child type follows the variable source: Attribute gives an
                        // AttributeNode referencing the attribute, Variable gives a VariableNode
                        // based on it, SDT gives an SDTVariableNode bound to the field by name.
                        // Any other value adds no child.
                        switch (GetLayoutVariableSourceFromDataSource())
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                AttributeNode attNodeChild = new AttributeNode(attNode, FormDesignerPart);
                                attNodeChild.CandidateInternalName = technicalAtt.CandidateInternalName;
                                attNodeChild.Attribute = new KBObjectReference(technicalAtt.BasedOn.ObjKey);
                                attNodeChild.Visible = technicalAtt.VisibleDefault;
                                attNode.AddNewChild(attNodeChild);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                VariableNode varNodeChild = new VariableNode(attNode, FormDesignerPart);
                                varNodeChild.CandidateInternalName = technicalAtt.CandidateInternalName;
                                varNodeChild.BasedOn = new Jalnora.SELDAZO.Common.Types.BasedOnReference(technicalAtt.BasedOn.ObjKey);
                                varNodeChild.Visible = technicalAtt.VisibleDefault;
                                attNode.AddNewChild(varNodeChild);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                SDTVariableNode sdtVarNode = new SDTVariableNode(attNode, FormDesignerPart);
                                sdtVarNode.CandidateInternalName = technicalAtt.CandidateInternalName;
                                sdtVarNode.Field = technicalAtt.Name;
                                sdtVarNode.Visible = technicalAtt.VisibleDefault;
                                attNode.AddNewChild(sdtVarNode);
                                break;
                        }
                    }
                }
            }
            // Pruning runs after the additions, so sections whose name has left the definition are
            // dropped in the same pass.
            RemoveInvalidAttributesNodes(layoutElements);
        }

        /// <summary>
        /// Removes each AttributesNode child whose LayoutSlotName matches no attributes definition
        /// in the layout.
        /// </summary>
        private void RemoveInvalidAttributesNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            var attDefinitionSections = (from node in layoutElements.Children
                                         where node is LayoutDefinitionAttributesNode
                                         select node);
            var emptySections = new List<BaseDesignerNode>();
            foreach (var att in GetChildrenByType<AttributesNode>())
            {
                if (attDefinitionSections.Where(v => v.InternalName == att.LayoutSlotName).IsEmpty())
                {
                    emptySections.Add(att);
                }
            }
            Children.RemoveAll(emptySections);
        }

        /// <summary>
        /// Adds one ActionsNode per actions definition on every call; unlike the other sections
        /// nothing here prunes ActionsNode children.
        /// </summary>
        private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
        {
            foreach (var layoutActionsInLayout in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
            {
                ActionsNode action = new ActionsNode(this, FormDesignerPart);
                action.CandidateInternalName = layoutActionsInLayout.InternalName;
                action.LayoutSlotName = layoutActionsInLayout.InternalName;
                AddNewChild(action);
            }
        }

        /// <summary>
        /// All returns every candidate, None or any other value returns nothing, and Unused drops
        /// candidates whose attribute is already bound by a LayoutVariableNode child, either
        /// directly or through an attribute-based BasedOn. Example: candidates A, B, C with a
        /// variable slot bound to B give A, C. The Unused query is lazy but reads usedAttsKeys only
        /// after it is filled.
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
                    ICollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();
                    foreach (var att in GetChildrenByType<LayoutVariableNode>())
                    {
                        if (att.Attribute != null)
                        {
                            usedAttsKeys.Add(att.Attribute.EntityKey);
                        }
                        if (att.BasedOn != null)
                        {
                            if (att.BasedOn.BasedOn == global::Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
                            {
                                usedAttsKeys.Add(att.BasedOn.ObjKey);
                            }
                        }
                    }
                    attsToInclude = from att in candidateAtts
                                    where !usedAttsKeys.Contains(att.BasedOn.ObjKey)
                                    select att;
                    break;

                case AttributeImportInferenceEnum.None:
                default:
                    attsToInclude = System.Linq.Enumerable.Empty<AbstractAttribute>();
                    break;
            }
            return attsToInclude;
        }

        /// <summary>
        /// Under a grid parent, the grid's BaseTrn, DataProvider and GridSDT are tried in that
        /// order and this node's own references are ignored; otherwise this node's BaseTrn,
        /// DataProvider and BasedOnSDT are tried. The first non-null reference is resolved; null is
        /// returned when none is set.
        /// </summary>
        public KBObject GetBaseKBObjectFromParent()
        {
            var grid = Parent as BaseGridNode;
            if (Parent is BaseGridNode)
            {
                if (grid.BaseTrn != null)
                {
                    return grid.BaseTrn.GetKBObject(FormDesignerPart.Model);
                }
                else if (grid.DataProvider != null)
                {
                    return grid.DataProvider.GetKBObject(FormDesignerPart.Model);
                }
                else if (grid.GridSDT != null)
                {
                    return grid.GridSDT.GetKBObject(FormDesignerPart.Model);
                }
            }
            else
            {
                if (BaseTrn != null)
                {
                    return BaseTrn.GetKBObject(FormDesignerPart.Model);
                }
                else if (DataProvider != null)
                {
                    return DataProvider.GetKBObject(FormDesignerPart.Model);
                }
                else if (BasedOnSDT != null)
                {
                    return BasedOnSDT.GetKBObject(FormDesignerPart.Model);
                }
            }
            return null;
        }

        /// <summary>
        /// Maps the base object's type onto a data source kind. A missing base object counts as
        /// Transaction, and any other object type raises SDPanelDesignerException naming the
        /// object.
        /// </summary>
        private Datasource_Enum GetSelectedSource()
        {
            var objRef = GetBaseKBObjectFromParent();
            if (objRef == null)
            {
                return Datasource_Enum.Transaction;
            }
            else if (objRef is Jalnora.Genexus.Common.Objects.Transaction)
            {
                return Datasource_Enum.Transaction;
            }
            else if (objRef is Jalnora.Genexus.Common.Objects.DataProvider)
            {
                return Datasource_Enum.DataProvider;
            }
            else if (objRef is Jalnora.Genexus.Common.Objects.SDT)
            {
                return Datasource_Enum.SDT;
            }
            else if (objRef is Jalnora.Genexus.Common.Objects.Procedure)
            {
                return Datasource_Enum.Procedure;
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, objRef.Name));
            }
        }

        /// <summary>
        /// Drops every LayoutVariableNode child whose slot name matches no variable definition in
        /// the layout.
        /// </summary>
        private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
        {
            var variables = new List<BaseDesignerNode>();
            foreach (var var in GetChildrenByType<LayoutVariableNode>())
            {
                var attDefinitionSections = from node in layoutElements.Children
                                            where node is LayoutDefinitionVariableNode
                                            select node;
                if (!attDefinitionSections.Any(v => v.InternalName == var.LayoutSlotName))
                {
                    variables.Add(var);
                }
            }
            Children.RemoveAll(variables);
        }

        /// <summary>
        /// Creates a LayoutVariableNode only for variable definitions that no child is bound to
        /// yet; the new slot gets its source from the data source kind and infers its properties
        /// from the key, description and image attributes and the candidate list.
        /// </summary>
        private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
        {
            foreach (var varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (Children.All(tv => !(tv is LayoutVariableNode) ||
                 ((LayoutVariableNode)tv).LayoutSlotName != varDefinition.InternalName))
                {
                    LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
                    var.LayoutSlotName = varDefinition.InternalName;
                    var.Source = GetLayoutVariableSourceFromDataSource();
                    var.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);
                    AddNewChild(var);
                }
            }
        }

        /// <summary>
        /// DataProvider and Procedure sources yield plain variables, SDT sources yield SDT fields,
        /// and transactions or anything else fall back to DefaultSource. Because a missing base
        /// object counts as Transaction, it also ends up with DefaultSource.
        /// </summary>
        private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
        {
            DynamicLayoutVariableSourceEnum varSource;
            Datasource_Enum source = GetSelectedSource();
            switch (source)
            {
                case Datasource_Enum.DataProvider:
                case Datasource_Enum.Procedure:
                    varSource = DynamicLayoutVariableSourceEnum.Variable;
                    break;
                case Datasource_Enum.SDT:
                    varSource = DynamicLayoutVariableSourceEnum.SDT;
                    break;
                case Datasource_Enum.Transaction:
                    varSource = DefaultSource;
                    break;
                default:
                    varSource = DefaultSource;
                    break;
            }
            return varSource;
        }

        /// <summary>
        /// The key attribute is set only when exactly one candidate is a primary key, so a key made
        /// of two attributes leaves it null. Description and image take the last matching attribute
        /// in list order. Example: candidates Id (key), Name (description), Title (description)
        /// give key Id and description Title.
        /// </summary>
        private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
        {
            pkAtt = null;
            datt = null;
            iatt = null;
            if (candidateAttributes.Count(att => att.IsPrimaryKey) == 1)
            {
                pkAtt = candidateAttributes.First(att => att.IsPrimaryKey);
            }
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (att.IsDescriptionAttribute)
                {
                    datt = att;
                }
                if (att.IsImageAttribute)
                {
                    iatt = att;
                }
            }
        }

        /// <summary>
        /// Resolves the layout panel, picks the layout variant matching layoutRoot, transforms its
        /// user region in place and returns that region's XML.
        /// </summary>
        internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var layout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            var layoutRootNode = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode layoutNode = GetDynamicLayoutFormUserRegionRoot(layout, layoutRootNode, layoutRoot);
            ApplyGridTransformations(layoutNode, layoutRootNode, layoutRoot, s);
            return layoutNode.OuterXml;
        }

        /// <summary>
        /// Builds the control and variable maps, adjusts the grid element, renames auxiliary
        /// variables, lets each slot transform its part of the XML, and renames controls and events
        /// last. The modifiedNodes list is shared across these steps.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            var detail = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            // The grid is located with the definition's own XPath; without it the layout cannot
            // serve a grid, and the error names the layout and the grid's control name.
            XmlNode gridNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
            }

            // The code below dereferences this cast unchecked, so it assumes the parent is a
            // BaseGridNode.
            BaseGridNode baseGridNode = Parent as BaseGridNode;

            // Only the exact value "100%" is copied onto the region root as its height.
            if (baseGridNode.ScrollHeight == "100%")
            {
                SDLayoutHelper.SetProperty(node, "height", baseGridNode.ScrollHeight);
            }

            //Modify grid self
            gridNode.Attributes["controlName"].Value = baseGridNode.GetControlNameFromId("Grid");

            if (baseGridNode.ShouldGenerateDefaultAction())
            {
                SDLayoutHelper.SetProperty(gridNode, "defaultAction", baseGridNode.GetEventNameFromId("DefaultAction"));
            }

            // For SDT grids the collection the grid iterates is taken from the parent grid.
            if (baseGridNode.GridType == GridType_Enum.SDTGrid)
            {
                SDLayoutHelper.SetProperty(gridNode, "collection", baseGridNode.GetSDTCollection());
            }

            //Map variables inside custom properties
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> mapPair in variableNameMap)
                {
                    customProperties = customProperties.Replace(mapPair.Key, mapPair.Value);
                    // Custom properties may carry variable names XML-escaped, so each mapping is
                    // applied both raw and with '&' written as "&amp;".
                    customProperties = customProperties.Replace(mapPair.Key.Replace("&", "&amp;"), mapPair.Value.Replace("&", "&amp;"));
                }
                gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = customProperties;
            }

            modifiedNodes.Add(gridNode);

            //Apply variables changes
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            ApplyChildrenTransformations(node, rootNode, detail, modifiedNodes, layoutRoot, s);

            //Map control names
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Each data element bound to "&amp;Name" for an auxiliary variable of the layout is
        /// rebound to this node's variable for that name and recorded as modified.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (var var in GetAuxiliarVariables(rootNode))
            {
                foreach (XmlNode changedNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", var.Name)))
                {
                    changedNode.Attributes["attribute"].Value = "&" + GetVariableNameFromId(var.Name);
                    modifiedNodes.Add(changedNode);
                }
            }
        }

        /// <summary>
        /// Each slot child transforms the XML in child order, which ReorderContentNodes aligns with
        /// the definition.
        /// </summary>
        private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, 
            LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            foreach (var slot in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                ((IDynamicLayoutContentNode)slot).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return GetDetailLayout(s, layoutRoot);
        }

        /// <summary>
        /// Same pipeline as GetGridLayout but with the detail transformations, which skip all grid
        /// handling.
        /// </summary>
        internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var layout = DynamicLayout.GetKBObject(FormDesignerPart.Model);
            var layoutRootNode = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
            XmlNode layoutNode = GetDynamicLayoutFormUserRegionRoot(layout, layoutRootNode, layoutRoot);
            ApplyDetailTransformations(layoutNode, layoutRootNode, layoutRoot, s);
            return layoutNode.OuterXml;
        }

        /// <summary>
        /// Uses the same step order as ApplyGridTransformations minus the grid element changes, so
        /// no grid is required in the layout.
        /// </summary>
        public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            var detail = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
            List<XmlNode> modifiedNodes = new List<XmlNode>();

            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);

            ApplyChildrenTransformations(node, rootNode, detail, modifiedNodes, layoutRoot, s);

            //Map control names
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }

        /// <summary>
        /// Paths starting with "//" search the whole owning document, not only the given node's
        /// subtree. Event targets are matched by the layout's event name and rewritten to this
        /// node's event name for the same method.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            foreach (KeyValuePair<string, string> mapPair in controlNameMap)
            {
                foreach (XmlNode changedNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", mapPair.Key)))
                {
                    SDLayoutHelper.SetProperty(changedNode, "controlName", mapPair.Value);
                }
            }

            //Map control events
            foreach (var eventNode in rootNode.GetLayoutDefinitionEventNodes())
            {
                foreach (var changedNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
                {
                    SDLayoutHelper.SetProperty(changedNode, "onClickEvent", GetEventNameFromId(eventNode.MethodName));
                }
            }
        }

        /// <summary>
        /// Layout methods whose id also exists on the parent map from the layout's event name to
        /// the parent's; each dynamic method maps the layout event's name to this node's event
        /// name. Dictionary.Add throws if two entries produce the same key.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            var panelMethods = this.Parent.GetMethodDefinitionDictionary();
            foreach (var methodDef in layoutRootNode.GetMethodDefinitionDictionary().Values)
            {
                if (panelMethods.ContainsKey(methodDef.InternalId))
                {
                    map.Add(layoutRootNode.GetEventNameFromId(methodDef.InternalId), this.Parent.GetEventNameFromId(methodDef.InternalId));
                }
            }
            foreach (var methodDef in GetDynamicMethods())
            {
                LayoutDefinitionEventNode eventNode = (LayoutDefinitionEventNode)layoutRootNode.GetLayoutDefinitionEventNode(methodDef.InternalId);
                map.Add(eventNode.GetEventNameFromId("Event"), GetEventNameFromId(methodDef.InternalId));
            }
            return map;
        }

        /// <summary>
        /// Fills the caller's dictionaries in a fixed order: the grid entry first, then entries
        /// from each slot child, then auxiliary variables (assigned by indexer, so they overwrite),
        /// and finally every remaining named control of the layout, prefixed. Example: control
        /// "Button1" under node "Content" with no grid parent maps to "Content_Button1".
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            SDPanel layoutSD = DynamicLayout.GetKBObject(FormDesignerPart.Model) as SDPanel;
            var layoutRootNode = layoutSD.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            //Add a default map for grid
            if (this.Parent is BaseGridNode)
            {
                controlNameMap.Add(layoutRootNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
            }

            var detail = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (var slot in Children.Where(n => n is IDynamicLayoutContentNode))
            {
                ((IDynamicLayoutContentNode)slot).AddControlsToTransformationMap(detail, controlNameMap, variableNameMap);
            }

            foreach (var auxVar in GetAuxiliarVariables(layoutRootNode))
            {
                variableNameMap["&" + auxVar.Name] = "&" + GetVariableNameFromId(auxVar.Name);
            }

            // Covers every element with a non-empty control name in every layout variant of the
            // serialized panel; names already mapped by slots or the grid keep their mapping.
            foreach (XmlNode controlNode in GetDynamicLayoutFrom(layoutSD).SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(controlNode.Attributes["controlName"].Value))
                {
                    controlNameMap[controlNode.Attributes["controlName"].Value] =
                        (this.Parent is BaseGridNode ? this.Parent.InternalName : this.InternalName)
                            + "_" + controlNode.Attributes["controlName"].Value;
                }
            }
        }

        /// <summary>
        /// Changing the layout is offered only outside a grid; opening it is always offered.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!(Parent is BaseGridNode))
            {
                yield return new CommandChangeLayout();
            }

            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// No child types are offered, so children come only from the layout synchronization
        /// methods.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return System.Linq.Enumerable.Empty<Type>();
        }

        #region IDynamicMethodsGenerator Members

        /// <summary>
        /// Produces one method definition per event node of the layout, with the generated event
        /// name pattern resolved through the control and variable maps of this node.
        /// </summary>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> toReturn = new BaseCollection<MethodDefAttribute>();

            var currentLayoutDefinitionUIElements = this.GetLayoutDefinitionUIElements();
            var layoutRootNode = (LayoutDefinitionRootNode)currentLayoutDefinitionUIElements.FormDesignerPart.RootElement;
            var panel = (SDPanel)currentLayoutDefinitionUIElements.FormDesignerPart.KBObject;

            //Create a copy of the dynamic layout
            XmlDocument doc = new XmlDocument();
            XmlElement detail = (XmlElement)doc.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.Impl);
            doc.AppendChild(detail);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            foreach (LayoutDefinitionEventNode layoutDefinitionEvent in layoutRootNode.GetLayoutDefinitionEventNodes())
            {
                MethodDefAttribute m = new MethodDefAttribute(
                    layoutDefinitionEvent.MethodName,
                    layoutDefinitionEvent.MethodType,
                    layoutDefinitionEvent.MethodVisibilityTypeEnum,
                    layoutDefinitionEvent.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap),
                    false
                );
                toReturn.Add(m);
            }
            return toReturn;
        }

        /// <summary>
        /// Finds the layout event with the method's id and returns its user-written source
        /// rewritten for this node.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            var layoutNode = GetLayoutDefinitionUIElements();
            LayoutDefinitionEventNode layoutDefinitionEvent = (LayoutDefinitionEventNode)(layoutNode.Parent as LayoutDefinitionRootNode).GetLayoutDefinitionEventNode(method.InternalId);
            return GetMappedSource(layoutDefinitionEvent.GetUserDefinedEventSource(), layoutNode);
        }

        /// <summary>
        /// Rewrites the layout's source for a standard event id; a null source stays null through
        /// GetMappedSource.
        /// </summary>
        public string GetStandardMethodSource(string eventId)
        {
            var layoutNode = GetLayoutDefinitionUIElements();
            var layoutRootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
            var sourceEvent = layoutRootNode.GetStandardEventNameSourceFromId(eventId);
            return GetMappedSource(sourceEvent, layoutNode);
        }

        /// <summary>
        /// Rewrites layout event code into code for this node: control-like words, then "&amp;"
        /// variables, then Do calls, each through the matching map and ControlMatchEvaluator. A
        /// null source returns null before any map is built.
        /// </summary>
        private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
        {
            LayoutDefinitionRootNode layoutRootNode;
            if (layoutSource == null)
            {
                return null;
            }
            else
            {
                layoutRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
            }

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

            Dictionary<string, string> methodMap = GetMethodNameTransformationMap(layoutRootNode);

            // The lookarounds require a non-word character on both sides, so a word at the very
            // start or end of the source is not matched. Example: in " Button1.Visible = 1" the
            // word Button1 is a candidate.
            string result = Regex.Replace(layoutSource, @"(?<=\W)(\w+)(?=\W)", new ControlMatchEvaluator(controlNameMap).Evaluator);

            //Replace all variables
            result = Regex.Replace(result, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

            // Matches Do, whitespace and a quoted method name; the greedy ".+" stops at the last
            // quote on the same line since "." does not cross newlines.
            result = Regex.Replace(result, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodMap).Evaluator);
            result = RemoveUnneededSlots(result);

            return result;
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

        #endregion IDynamicMethodsGenerator Members

        #region IDynamicVariablesGenerator Members

        /// <summary>
        /// Declares one protected variable per auxiliary variable of the layout, keyed by its name
        /// and named from the "{InternalName}_name" pattern; the doubled braces produce literal
        /// braces in string.Format.
        /// </summary>
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> vars = new List<VariableDefAttribute>();

            var layoutRootNode = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

            foreach(var variable in GetAuxiliarVariables(layoutRootNode))
            {
                vars.Add(new VariableDefAttribute(variable.Name, VariableVisibilityType_Enum.Protected,
                    string.Format("{{InternalName}}_{0}", variable.Name),
                    false));
            }

            return vars;
        }

        /// <summary>
        /// Auxiliary variables are the layout panel's variables that are neither standard nor among
        /// the ones the layout last generated.
        /// </summary>
        private static IEnumerable<Variable> GetAuxiliarVariables(LayoutDefinitionRootNode layoutRootNode)
        {
            var layoutGeneratedVariables = layoutRootNode.LastGeneratedVariables();
            return (layoutRootNode.FormDesignerPart.KBObject as SDPanel).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains((string)var.Name) && !var.IsStandard);
        }

        /// <summary>
        /// Clones each auxiliary variable into the given part under its own name as id, and, with
        /// BasedOnSDT set, adds a collection variable of that SDT under the "SDTVariable" id. The
        /// iterator runs lazily, when the caller enumerates it.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            var layoutRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

            foreach (var var in GetAuxiliarVariables(layoutRootNode))
            {
                yield return new FormVariable(var.Clone(varPart), var.Name);
            }

            if (BasedOnSDT != null)
            {
                Variable sdtVariable = new Variable(varPart);
                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT, Jalnora.Genexus.Common.eDBType.STRCOLLECTION));
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }
        }

        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Only LayoutVariableNode children with no slot name may be deleted; slot-bound children
        /// and every other child type are refused.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return ((child is LayoutVariableNode) && (string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName)));
        }
        #endregion IDynamicVariablesGenerator Members

        #region Public Utility methods

        internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
        {
            return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
        }
        #endregion

        #region Private Utility methods

        /// <summary>
        /// Serializes the layout panel's element into a new document under a "detail" root, so
        /// every call gives an independent copy that callers may change.
        /// </summary>
        private static XmlDocument GetDynamicLayoutFrom(object layout)
        {
            SDPanel layoutSD = layout as SDPanel;
            XmlDocument doc = new XmlDocument();
            XmlElement detail = (XmlElement)doc.CreateElement("detail");
            layoutSD.PatternPart.PanelElement.ToXml(detail, Jalnora.Packages.Patterns.Objects.SerializationFormat.Impl);
            doc.AppendChild(detail);
            return doc;
        }

        /// <summary>
        /// Reads the expected platform and orientation from layoutRoot, where a missing attribute
        /// counts as null. The first layout is the default, an exact match (null equal to null)
        /// ends the search, and otherwise the last compatible layout wins. A missing value on
        /// either side is compatible.
        /// </summary>
        private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
        {
            string expectedPlatform;
            if (((XmlNode)layoutRoot).Attributes["Platform"] != null)
            {
                expectedPlatform = ((XmlNode)layoutRoot).Attributes["Platform"].Value;
            }
            else
            {
                expectedPlatform = null;
            }

            string expectedOrientation;
            if (((XmlNode)layoutRoot).Attributes["Orientation"] != null)
            {
                expectedOrientation = ((XmlNode)layoutRoot).Attributes["Orientation"].Value;
            }
            else
            {
                expectedOrientation = null;
            }

            XmlDocument layoutDoc = GetDynamicLayoutFrom(layout);
            XmlNode rootNode = layoutDoc.SelectSingleNode("//layout");

            foreach (var layoutRootNode in layoutDoc.SelectNodes("//layout"))
            {
                var layoutRootNodeXmlElement = (XmlNode)layoutRootNode;

                string actualPlatform;
                if (layoutRootNodeXmlElement.Attributes["Platform"] != null)
                {
                    actualPlatform = layoutRootNodeXmlElement.Attributes["Platform"].Value;
                }
                else
                {
                    actualPlatform = null;
                }

                string actualOrientation;
                if (layoutRootNodeXmlElement.Attributes["Orientation"] != null)
                {
                    actualOrientation = layoutRootNodeXmlElement.Attributes["Orientation"].Value;
                }
                else
                {
                    actualOrientation = null;
                }

                //An exact match ends the search
                if (actualPlatform == expectedPlatform && actualOrientation == expectedOrientation)
                {
                    rootNode = layoutRootNodeXmlElement;
                    break;
                }

                // Example: expecting platform P1 with no orientation, layouts P2/Portrait,
                // P1/Portrait, P1/Landscape have no exact match, the last two are compatible, and
                // P1/Landscape is chosen.
                bool isCompatible = true;
                if (expectedPlatform != null && actualPlatform != null)
                {
                    isCompatible = actualPlatform == expectedPlatform;
                }
                if (expectedOrientation != null && actualOrientation != null)
                {
                    isCompatible = isCompatible && expectedOrientation == actualOrientation;
                }
                if (isCompatible)
                {
                    rootNode = layoutRootNodeXmlElement;
                }
            }

            // The user region inside the chosen layout is found with the definition's own XPath.
            return (XmlNode)rootNode.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
        }

        #endregion   Private Utility methods

        #region Validations
        /// <summary>
        /// Setting DynamicLayout to a reference resynchronizes the slots; the check always returns
        /// true, so no value is rejected.
        /// </summary>
        public bool Validate(string propName, object value)
        {
            if (propName == "DynamicLayout" && value is KBObjectReference)
                OnDynamicLayoutChanged(value as KBObjectReference);
            return true;
        }
        #endregion Validations

        public override int GetHelpPageId()
        {
            return 20896;
        }

    }

}
