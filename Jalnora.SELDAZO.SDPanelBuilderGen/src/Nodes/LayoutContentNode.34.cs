/*
 * Binds a designer node to a layout panel referenced by DynamicLayout and fills that layout's
 * placeholder slots with concrete content. When the reference changes, OnDynamicLayoutChanged
 * syncs the children slot by slot (variables, actions, textblocks, attribute sections and action
 * sections) against the definition's UI elements. Defaults come from a base object taken from the
 * parent grid or from this node. At generation time the panel XML is copied, the user region for
 * the target platform and orientation is chosen, and placeholder control names, variables and
 * event ids are rewritten through maps from GetControlsAndVariablesTransformationMap. The same
 * maps drive the regex rewriting of event code in GetMappedSource.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using GarmeLin.WorkWithDevices.Objects;
using System;
using System.ComponentModel;
using System.Xml;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Packages.Patterns.Objects;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
// Layout element that serves as a class extender for layout containers that need code behind (forms/workwith for devices and user controls)
[NodeDefinition(
    "LayoutContent",
    false,
    "LanviRa.Resources.Icons, LayoutContent",
    typeof(LanviRa.Resources.Icons),
    InternalNameVisible = false,
    CaptionProperties="Layout",
    ManagesChildrenSet = true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
                     
{
    /// <summary>
    /// Shows the referenced layout's name once one is set, for example "Content (MyLayout)", and
    /// falls back to the internal name while DynamicLayout is null.
    /// </summary>
    public override string InternalCaption
    {
        get
        {
            if (DynamicLayout != null)
            {
                return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
            }
            else
            {
                return InternalName;
            }
        }
	}

    #region Properties

    /// <summary>
    /// Read-only in the property grid. Most methods below resolve it through GetKBObject without a
    /// null check, so they expect it to be set and to lead to a panel whose designer root is a
    /// LayoutDefinitionRootNode.
    /// </summary>
    [ReadOnly(true)]
    [NodePropertyDefinition]
    [KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.DeclareDirect)]
    public KBObjectReference DynamicLayout
    {
        get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
        set { SetPropertyValue("DynamicLayout", value); }
	}

    /// <summary>
    /// Kind of content created for new slots when the base object is a transaction or missing.
    /// IsVisibleProperty hides it in every case, and GetLayoutVariableSourceFromDataSource
    /// overrides it for data provider, procedure and SDT bases.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("")]
    [NodePropertyDefinition]
	public DynamicLayoutVariableSourceEnum DefaultSource
	{
        get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
        set { SetPropertyValue("DefaultSource", value); }
    }

    /// <summary>
    /// First of three alternative base objects tried by GetBaseKBObjectFromParent. It wins over
    /// DataProvider and BasedOnSDT when several are set, and it is ignored while the parent is a
    /// grid.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [NodePropertyDefinition]
    [KBObjectReferenceSettings(typeof(Transaction))]
    public KBObjectReference BaseTrn
    {
        get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
        set { SetPropertyValue("BaseTrn", value); }
    }

    /// <summary>
    /// Second candidate base object, used only when BaseTrn is null and the parent is not a grid.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [NodePropertyDefinition]
    [KBObjectReferenceSettings(typeof(DataProvider))]
    public KBObjectReference DataProvider
    {
        get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
        set { SetPropertyValue("DataProvider", value); }
	}

    /// <summary>
    /// Last candidate base object. Besides supplying the structure, a non-null value makes
    /// GetVariables add an extra variable typed by this SDT under the id SDTVariable.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [NodePropertyDefinition]
    [KBObjectReferenceSettings(typeof(SDT))]
	public KBObjectReference BasedOnSDT
    {
        get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
        set { SetPropertyValue("BasedOnSDT", value); }
	}

    /// <summary>
    /// DefaultSource is always hidden, and the three base object properties are shown only when the
    /// parent is not a LayoutGridNode. Every other property name falls through to visible.
    /// </summary>
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
        switch(propertyName)
        { 
            case "DefaultSource":
                return false;
            case "BaseTrn":
            case "BasedOnSDT":
            case "DataProvider":
                return !(Parent is LayoutGridNode);
        }
        return true;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Order matters here. Slot nodes are added and pruned first, section nodes are appended next,
    /// and ReorderContentNodes runs last so the final child order follows the definition. A null
    /// DynamicLayout or a root that is not a LayoutDefinitionRootNode ends in an exception from the
    /// chained calls and the cast.
    /// </summary>
    public void OnDynamicLayoutChanged()
    {
        LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>()).RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
        this.UpdateVariableSlotsInLayout(layoutElements);
        this.UpdateActionSlotsInLayout(layoutElements);
        this.UpdateTextblockSlotsInLayout(layoutElements);
        this.UpdateAttributesSectionsInLayout(layoutElements);
        this.UpdateActionsSectionsInLayout(layoutElements);
        this.ReorderContentNodes(layoutElements);
    }

    // Reorders the content to match the layout definition
    private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
    {
        // Detaches every layout-bound child so it can be re-added in definition order; children
        // that are not IDynamicLayoutContentNode stay where they are.
        List<BaseDesignerNode> layoutNodes = new List<BaseDesignerNode>();
        foreach (BaseDesignerNode node in this.Children.Where(n => n is IDynamicLayoutContentNode))
        {
            layoutNodes.Add(node);
        }
        this.Children.RemoveAll(layoutNodes);

        // Each definition element re-appends the first detached node whose slot name matches it. A
        // detached node with no matching element, or a second node sharing a slot name, is never
        // re-added and so drops out of Children.
        foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
        {
            BaseDesignerNode contentNode = layoutNodes.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutSlotName == layoutDefinitionNode.InternalName);
            if (contentNode != null)
            {
                this.Children.Add(contentNode);
            }
        }
    }


    /// <summary>
    /// Nothing changes when there is no base object or the inferred structure gives no candidates.
    /// In that case stale variable nodes are also kept, because RemoveInvalidVariableNodes is
    /// reached only when candidates exist.
    /// </summary>
    private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
    {
        KBObject baseKBObject = GetBaseKBObjectFromParent();
        if (baseKBObject != null)
        {
            // The base object's structure inference supplies the candidates; the same list feeds
            // significant-attribute selection and every new variable node.
            List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();

            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                // Take first keys
                AbstractAttribute pkAtt, datt, iatt;
                // Picks the single primary key and the description and image attributes.
                // UpdateVariableContents passes them to each new variable node for inference.
                GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);

                /* Create nodes for Variables */
                UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);

                RemoveInvalidVariableNodes(layoutElements);
            }
        }
    }

    /// <summary>
    /// Adds a LayoutActionNode for each action slot that has none, with properties copied from the
    /// definition. Then it drops action nodes whose slot no longer exists. Nodes already bound to a
    /// slot are left untouched.
    /// </summary>
    private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
    {
        // Add the action nodes that are missing
        foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
        {
            // True when no child is an action node bound to this slot name; children of other
            // types never block the add.
            if (this.Children.All(tv => !(tv is LayoutActionNode) || (tv as LayoutActionNode).LayoutSlotName != actionDefinition.InternalName))
            {
                LayoutActionNode layoutAction = new LayoutActionNode(this, (FormDesignerPart) FormDesignerPart);
                layoutAction.LayoutSlotName = actionDefinition.InternalName;
                layoutAction.InferPropertiesFromLayout(actionDefinition);
                this.AddNewChild(layoutAction);
            }
        }

        // Remove action nodes that are not in the layout
        List<BaseDesignerNode> layoutNodes = new List<BaseDesignerNode>();
        // Deferred query, evaluated again against layoutElements.Children for each action node
        // checked below.
        IEnumerable<LayoutDefinitionActionNode> layoutDefinitionTextblocks = from v in layoutElements.Children where v is LayoutDefinitionActionNode select v as LayoutDefinitionActionNode;
        foreach (LayoutActionNode var in this.GetChildrenByType<LayoutActionNode>())
        {
            if(layoutDefinitionTextblocks.Where(layoutNode => layoutNode.InternalName == var.LayoutSlotName).Count() == 0)
            {
                layoutNodes.Add(var);
            }
        }
        this.Children.RemoveAll(layoutNodes);
    }

    /// <summary>
    /// Same add-then-prune pass as for actions, for textblock slots. A new textblock also takes the
    /// slot name as its candidate internal name, and nothing else is copied from the definition.
    /// </summary>
    private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
    {
        // Add the textblock nodes that are missing
        foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
        {
            if (this.Children.All(tv => !(tv is TextBlockNode) || (tv as TextBlockNode).LayoutSlotName != actionDefinition.InternalName))
            {
                TextBlockNode textblock = new TextBlockNode(this, (FormDesignerPart)FormDesignerPart);
                textblock.LayoutSlotName = actionDefinition.InternalName;
                textblock.CandidateInternalName = actionDefinition.InternalName;
                this.AddNewChild(textblock);
            }
        }

        // Remove textblock nodes that are not in the layout
        List<BaseDesignerNode> layoutNodes = new List<BaseDesignerNode>();
        IEnumerable<LayoutDefinitionTextblockNode> layoutDefinitionTextblocks = from v in layoutElements.Children where v is LayoutDefinitionTextblockNode select v as LayoutDefinitionTextblockNode;
        foreach (TextBlockNode var in this.GetChildrenByType<TextBlockNode>())
        {
            if (layoutDefinitionTextblocks.Where(layoutNode => layoutNode.InternalName == var.LayoutSlotName).Count() == 0)
            {
                layoutNodes.Add(var);
            }
        }
        this.Children.RemoveAll(layoutNodes);
    }


    /// <summary>
    /// Appends one AttributesNode per attributes section in the definition and fills it with one
    /// child per attribute chosen by ExtractAttributesToInclude. No existing section node is looked
    /// up first; a new one is added for every section on each call. It returns early when there is
    /// no base object.
    /// </summary>
    private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
    {
        KBObject baseKBObject = GetBaseKBObjectFromParent();
        if (baseKBObject == null)
        {
            return;
        }
        List<AbstractAttribute> candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();

        foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
        {
            AttributesNode attributesNode = new AttributesNode(this, (FormDesignerPart) FormDesignerPart);
            attributesNode.CandidateInternalName = attsNodes.InternalName;
            attributesNode.LayoutSlotName = attsNodes.InternalName;
            this.AddNewChild(attributesNode);
            
            foreach (AbstractAttribute attributeInclude in this.ExtractAttributesToInclude(candidateAttributes, attsNodes)) {
                AttributeNode attNode;
                VariableNode varNode;
                SDTVariableNode sdtVarNode;
                // The source is recomputed per attribute but depends only on this node and its
                // base object, so every child in a section gets the same kind. An unsupported base
                // object type throws from GetSelectedSource.
                DynamicLayoutVariableSourceEnum layoutVarSource = GetLayoutVariableSourceFromDataSource();
                switch (layoutVarSource)
                {
                    // SDT children refer to the field by attribute name, while variable and
                    // attribute children use the attribute's object key.
                    case DynamicLayoutVariableSourceEnum.SDT:
                        sdtVarNode = new SDTVariableNode(attributesNode, (FormDesignerPart) FormDesignerPart);
                        sdtVarNode.CandidateInternalName = attributeInclude.CandidateInternalName;
                        sdtVarNode.Field = attributeInclude.Name;
                        sdtVarNode.Visible = attributeInclude.VisibleDefault;
                        attributesNode.AddNewChild(sdtVarNode);
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        varNode = new VariableNode(attributesNode, (FormDesignerPart) FormDesignerPart);
                        varNode.CandidateInternalName = attributeInclude.CandidateInternalName;
                        varNode.BasedOn = new BasedOnReference(attributeInclude.BasedOn.ObjKey);
                        varNode.Visible = attributeInclude.VisibleDefault;
                        attributesNode.AddNewChild(varNode);
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        attNode = new AttributeNode(attributesNode, (FormDesignerPart) FormDesignerPart);
                        attNode.CandidateInternalName = attributeInclude.CandidateInternalName;
                        attNode.Attribute = new  KBObjectReference(attributeInclude.BasedOn.ObjKey);
                        attNode.Visible = attributeInclude.VisibleDefault;
                        attributesNode.AddNewChild(attNode);
                        break;
                }
            }
        }
    }

    private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
    {
        foreach (LayoutDefinitionActionsNode actionsDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
        {
            ActionsNode actionsNode = new ActionsNode(this, (FormDesignerPart) FormDesignerPart);
            actionsNode.CandidateInternalName = actionsDefinition.InternalName;
            actionsNode.LayoutSlotName = actionsDefinition.InternalName;
            this.AddNewChild(actionsNode);
        }
    }

    // Takes attributes that are candidates to be in the content node and filters them as defined by AttributeImportInference
    private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
    {
        IEnumerable<AbstractAttribute>attributesToInclude;
        // All passes every candidate through. Unused drops candidates that a layout variable child
        // already references, either directly through Attribute or through an attribute-typed
        // BasedOn. None and any other value yield nothing. Example: candidates A, B and C with a
        // variable child based on B give A and C.
        switch (attsNodes.AttributeImportInference)
        {
            case AttributeImportInferenceEnum.All:
                attributesToInclude = candidateAtts;
                break;
            case AttributeImportInferenceEnum.Unused:
                BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>(); 
                foreach (LayoutVariableNode variableChild in this.GetChildrenByType<LayoutVariableNode>())
                {
                    if (variableChild.Attribute != null)
                    {
                        usedAttsKeys.Add(variableChild.Attribute.EntityKey);
                    }
                    if (variableChild.BasedOn != null && variableChild.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        usedAttsKeys.Add(variableChild.BasedOn.ObjKey);
                    }
                }
                // Deferred filter that runs when the caller enumerates the result, using the keys
                // collected above.
                attributesToInclude = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
                break;
            case AttributeImportInferenceEnum.None:
            default:
                attributesToInclude = Enumerable.Empty<AbstractAttribute>();
                break;
        }
        return attributesToInclude;
    }

    // Returns the base object of the parent Grid node when the parent is a grid, otherwise the one declared in the layout node
    public KBObject GetBaseKBObjectFromParent()
    {
        // Inside a grid, the grid's BaseTrn, DataProvider and GridSDT are tried in that order.
        // This node's own references are then ignored, even when the grid has none set. Outside a
        // grid the same precedence applies to BaseTrn, DataProvider and BasedOnSDT. Null means no
        // base object.
        if (Parent is BaseGridNode)
        {
            BaseGridNode baseParent = this.Parent as BaseGridNode;
            if (baseParent.BaseTrn != null)
            {
                return baseParent.BaseTrn.GetKBObject(FormDesignerPart.Model);
            }
            if (baseParent.DataProvider != null)
            {
                return baseParent.DataProvider.GetKBObject(FormDesignerPart.Model);
            }
            if (baseParent.GridSDT != null)
            {
                return baseParent.GridSDT.GetKBObject(FormDesignerPart.Model);
            }
            return null;
        }

        if (BaseTrn != null)
        {
            return BaseTrn.GetKBObject(FormDesignerPart.Model);
        }
        
        if (DataProvider != null)
        {
            return DataProvider.GetKBObject(FormDesignerPart.Model);
        }

        if (BasedOnSDT != null)
        {
            return BasedOnSDT.GetKBObject(FormDesignerPart.Model);
        }
        return null;
    }

    // Returns the selection in the DataBase enum UI
    private Datasource_Enum GetSelectedSource()
    {
        // Maps the base object's type to a Datasource_Enum value. A missing base object counts as
        // Transaction, so the caller falls back to DefaultSource. Any other object type throws
        // SDPanelDesignerException naming the object.
        KBObject baseKBObject = GetBaseKBObjectFromParent();
        if(baseKBObject is Transaction) 
        {
            return Datasource_Enum.Transaction;
        }
        else if (baseKBObject is DataProvider) 
        {
            return Datasource_Enum.DataProvider;
        }
        else if (baseKBObject is SDT) 
        {
            return Datasource_Enum.SDT;
        }
        else if (baseKBObject is Jalnora.Genexus.Common.Objects.Procedure) 
        {
            return Datasource_Enum.Procedure;
        }
        else if (baseKBObject == null)
        {
            return Datasource_Enum.Transaction;
        }
        else
        {
            throw new SDPanelDesignerException(String.Format(Messages.ObjectIsNotValidSourceForLayoutBasedRegion, baseKBObject.Name));
        }
    }

    // Removes variable nodes whose slot is not in the layout
    private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
    {
        // Removes variable nodes whose slot name matches no variable definition. Nodes with a null
        // or empty slot name, the ones CanDeleteChild lets the user delete, are removed here too
        // unless some definition carries that name.
        List<BaseDesignerNode> layoutNodes = new List<BaseDesignerNode>();
        IEnumerable<LayoutDefinitionVariableNode> layoutDefinitionItems = from v in layoutElements.Children where v is LayoutDefinitionVariableNode select v as LayoutDefinitionVariableNode;
        foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
        {
            if (layoutDefinitionItems.Where(layoutNode => layoutNode.InternalName == var.LayoutSlotName).Count() == 0)
            {
                layoutNodes.Add(var);
            }
        }
        this.Children.RemoveAll(layoutNodes);
    }

    // Based in candidate attributes and layout definition, add child variable nodes 
    private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
    {
        // Update Variables Data Bases
        foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
        {
            // Only slots without a bound variable node get a new one. Existing nodes keep their
            // source and inferred properties, so a later change of DefaultSource leaves them as
            // they are.
            if (this.Children.All(tv => !(tv is LayoutVariableNode) || (tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
            {
                LayoutVariableNode var = new LayoutVariableNode(this, FormDesignerPart);
                var.LayoutSlotName = varDefinition.InternalName;

                // Default Source
                var.Source = GetLayoutVariableSourceFromDataSource();

                // Variables based on
                var.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);

                this.AddNewChild(var);
            }
        }
    }

    // Given the current source selection (which depends on the parent, see SelectedSource) and the UI default source,
    // returns the Layout UI Variable Source that will be used 
    private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
    {
        // Example: with DefaultSource set to Attribute, a transaction base (or no base) keeps
        // Attribute, a data provider or procedure base gives Variable, and an SDT base gives SDT.
        // The initial assignment applies only when GetSelectedSource returns a value not listed in
        // the switch.
        DynamicLayoutVariableSourceEnum source = this.DefaultSource;
        switch (this.GetSelectedSource()){
            case Datasource_Enum.Transaction:
                source = this.DefaultSource;
                break;
            case Datasource_Enum.DataProvider:
            case Datasource_Enum.Procedure:
                source = DynamicLayoutVariableSourceEnum.Variable;
                break;
            case Datasource_Enum.SDT:
                source = DynamicLayoutVariableSourceEnum.SDT;
                break;
        }
        return source;
    }

    // Returns the "significant" attributes in a structure (Primary Key, Data, and Image)
    private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
    {
        // All three outputs start null, so a structure without such attributes yields nulls rather
        // than stale values.
        pkAtt = null;
        datt = null;
        iatt = null;

        // The key is set only when exactly one candidate is a primary key, so a composite key
        // gives none.
        if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
        {
            pkAtt = candidateAttributes.Where(att => att.IsPrimaryKey).First();
        }

        // When several candidates are description or image attributes, the last one in list order
        // wins.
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
    /// Works on XML freshly serialised from the layout panel, so edits change a copy and not the
    /// layout object. The result is the OuterXml of the user region chosen for layoutRoot's
    /// platform and orientation.
    /// </summary>
    internal string GetGridLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
    {
        // Gets the detail
        KBObject patternInstance = DynamicLayout.GetKBObject(FormDesignerPart.Model);
        LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)patternInstance.Parts.Get<FormDesignerPart>().RootElement;
        XmlNode copyDetail = GetDynamicLayoutFormUserRegionRoot(patternInstance, layoutDefinitionNode, layoutRoot);

        this.ApplyGridTransformations(copyDetail, layoutDefinitionNode, layoutRoot, s);
        return copyDetail.OuterXml;
    }

    // Replaces the definition grid with the implementation, i.e. puts the attribute/variables/actions/texts in the grid, modifies events ids to be readable code
    public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
    {
        // Finds the grid placeholder with the definition's XPath and renames it to the parent
        // grid's control name. It sets the default action and the SDT collection when the grid
        // calls for them and rewrites variable names inside the grid's custom properties. Then it
        // runs the shared auxiliary, child and renaming passes. A missing placeholder throws
        // SDPanelDesignerException.
        XmlNode itemsRootNode;
   
        // replace the grid with the actual items
        LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
        List<XmlNode> modifiedNodes = new List<XmlNode>();
        Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
        Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
        // The maps are built before any XML change, from the definition and this node's children.
        // They serve both the custom property rewrite and the final renaming pass.
        GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);
        itemsRootNode = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
        if (itemsRootNode != null)
        {
            // Gives the placeholder grid the control name the owning grid node uses for id Grid,
            // so the generated grid matches that node.
            BaseGridNode gridParent = Parent as BaseGridNode;
            // Change grid control name to the actual parent control name
            itemsRootNode.Attributes["controlName"].Value = gridParent.GetControlNameFromId("Grid");

            if (gridParent.ShouldGenerateDefaultAction())
            {
                SDLayoutHelper.SetProperty(itemsRootNode, "defaultAction", gridParent.GetEventNameFromId("DefaultAction"));
            }

            // if grid is SDT Grid 
            if (gridParent.GridType == GridType_Enum.SDTGrid)
            {
                SDLayoutHelper.SetProperty(itemsRootNode, "collection", gridParent.GetSDTCollection());
            }

            // Change custom property
            if (itemsRootNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string newCustomProperties = itemsRootNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Auxiliary variable entries carry the leading ampersand on both key and value, as
                // added in GetControlsAndVariablesTransformationMap.
                foreach (KeyValuePair<string, string> mapEntry in variableNameMap)
                {
                    // Replaces the layout variable name with the assigned one
                    newCustomProperties = newCustomProperties.Replace(mapEntry.Key, mapEntry.Value);
                    // The custom properties can hold variable names in escaped form. A second pass
                    // replaces those, for example "&Foo" written as "&amp;Foo". The first pass
                    // leaves that form alone, because "&Foo" does not occur inside "&amp;Foo".
                    newCustomProperties = newCustomProperties.Replace(mapEntry.Key.Replace("&", "&amp;"), mapEntry.Value.Replace("&", "&amp;"));
                }
                itemsRootNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = newCustomProperties;
            }

            // modifiedNodes gathers the nodes already rewritten and goes on to the auxiliary and
            // child passes, which add their own nodes.
            modifiedNodes.Add(itemsRootNode);

            // The renaming pass runs last and matches controls and events by their placeholder
            // names, the keys of controlNameMap and the layout event names.
            ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
            ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
            AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
        }
        else
        {
            // The message names the layout and the grid control name the definition expected to
            // find.
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
        }
    }

    // Replaces the definition controls with the implementation, i.e. puts the attribute/variables/actions/texts in the automatic layout, modifies events ids to be readable code
    internal string GetDetailLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
    {
        KBObject patternInstance = DynamicLayout.GetKBObject(FormDesignerPart.Model);
        LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)patternInstance.Parts.Get<FormDesignerPart>().RootElement;
        XmlNode copyDetail = GetDynamicLayoutFormUserRegionRoot(patternInstance, layoutDefinitionNode, layoutRoot);

        // Same copy-and-select steps as GetGridLayout. No grid placeholder is required, so a
        // region without a grid does not throw.
        this.ApplyDetailTransformations(copyDetail, layoutDefinitionNode, layoutRoot, s);
        return copyDetail.OuterXml;
    }

    // Replaces the definition controls in the detail with the implementation, i.e. puts the attribute/variables/actions/texts in the automatic layout, modifies events ids to be readable code
    public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
    {
        /* Maps placeholders to unified ids */
        Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
        Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
        this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

        /* Apply changes to the top level controls */
        LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
        List<XmlNode> modifiedNodes = new List<XmlNode>();
        // Same three passes in the same order as the grid case, without the grid renaming or the
        // custom property rewrite.
        ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
        ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
        AddNamespaceToControlNamesAndEvents(node, rootNode, controlNameMap, variableNameMap);
    }

    // Uses the unified ids to assign control names that don't clash, for example controls in different grid rows will have the same name when defined by the view component developer,
    // here we give them a new name based on the grid name (which is contained in the placeholder) and update the events assignation accordingly
    private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
    {
        // Every element with a mapped controlName is renamed. The XPath starts with //, so it
        // searches the whole copied document and not only the subtree under node.
        foreach (KeyValuePair<string, string> mapEntry in controlNameMap)
        {
            foreach (XmlNode n in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", mapEntry.Key)))
            {
                SDLayoutHelper.SetProperty(n, "controlName", mapEntry.Value);
            }
        }
        // Each onClickEvent still holding a layout event name is then pointed at this node's event
        // name for the same method.
        foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
        {
            foreach (XmlNode n in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
            {
                SDLayoutHelper.SetProperty(n, "onClickEvent", GetEventNameFromId(eventNode.MethodName));
            }
        }
    }

    // Applies the content node variable substitution to the auxiliary variables used in the layout
    private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
    {
        // Each auxiliary variable used as a data attribute, such as "&Temp", becomes "&" plus the
        // name this node assigns to it. The node is recorded as modified.
        IEnumerable<Variable> variables = LayoutContentNode.GetAuxiliarVariables(rootNode);
        foreach (Variable var in variables)
        {
            foreach (XmlNode varUsageNode in node.SelectNodes(String.Format(".//data[@attribute=\"&{0}\"]", var.Name))) {
                varUsageNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(var.Name);
                modifiedNodes.Add(varUsageNode);
            }
        }
    }

    // Based on the recursive layout definition search, apply transformations to each generable control 
    private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode>  modifiedNodes, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
    {
        // Each layout-bound child rewrites its own slot in the XML, in Children order, which
        // ReorderContentNodes keeps in definition order.
        foreach (BaseDesignerNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
        {
            (child as IDynamicLayoutContentNode).ApplyTransformation(node, layoutNode, modifiedNodes, layoutRoot, s);
        }
    }

    /// <summary>
    /// Default layout entry point; it always produces the detail form, and grid output goes through
    /// GetGridLayout.
    /// </summary>
    public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
    {
        return GetDetailLayout(s, layoutRoot);
    }

    // Maps the layout ids of event definitions to the object ids
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
    {
        // Builds pairs from layout event names to this object's event names. Standard events get
        // an entry only when the parent also defines them, and each dynamic method adds one entry.
        // Dictionary.Add throws if two entries share a layout event name.
        Dictionary<string, string> methodNameMap = new Dictionary<string, string>();
        IDictionary<string, Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute> methodDicAttributes = Parent.GetMethodDefinitionDictionary();
        // Standard Events (Before Start, After Start, etc.)
        foreach (MethodDefAttribute value in layoutRootNode.GetMethodDefinitionDictionary().Values)
        {
            if (methodDicAttributes.ContainsKey(value.InternalId))
            {
                methodNameMap.Add(layoutRootNode.GetEventNameFromId(value.InternalId), Parent.GetEventNameFromId(value.InternalId));
            }
        }

        // Dynamic/Layout-based Events (i.e. onClick unique for each action of the layout)
        foreach (MethodDefAttribute dynamicMethod in GetDynamicMethods())
        {
            // Dynamic method ids come from the layout's event nodes in GetDynamicMethods, so this
            // lookup returns to the same node and uses its Event name as the key.
            LayoutDefinitionEventNode layoutEventNode = layoutRootNode.GetLayoutDefinitionEventNode(dynamicMethod.InternalId);
            methodNameMap.Add(layoutEventNode.GetEventNameFromId("Event"), GetEventNameFromId(dynamicMethod.InternalId));
        }

        return methodNameMap;
    }

    // Maps the layout placeholder with the object part 
    public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
    {
        // Maps each unified Id in the grid with the assigned object part
        SDPanel patternInstance = DynamicLayout.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as SDPanel;
        LayoutDefinitionRootNode layoutDefinitionNode = patternInstance.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
        // Inside a grid, the definition's grid placeholder maps to the parent grid's control name.
        if (this.Parent is BaseGridNode)
        {
            controlNameMap.Add(layoutDefinitionNode.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
        }
        LayoutDefinitionUIElementsNode layoutDefinitionGridNode = layoutDefinitionNode.GetChildByType<LayoutDefinitionUIElementsNode>();
        // Each layout-bound child adds its own placeholder-to-name pairs for controls and
        // variables.
        foreach (BaseDesignerNode child in this.Children.Where(n => n is IDynamicLayoutContentNode))
        {
            (child as IDynamicLayoutContentNode).AddControlsToTransformationMap(layoutDefinitionGridNode, controlNameMap, variableNameMap);
        }
        // Auxiliary variables go in through the indexer, so an entry a child already added for the
        // same name is overwritten.
        foreach (Variable var in LayoutContentNode.GetAuxiliarVariables(layoutDefinitionNode))
        {
            variableNameMap["&" + var.Name] = "&" + this.GetVariableNameFromId(var.Name);
        }
        // Add controls in the layout that are not defined in the definition
        XmlDocument dynamicLayoutDocumentRoot = GetDynamicLayoutFrom(patternInstance);
        // Every other named control anywhere in the panel XML, across all its layouts, gets the
        // parent's internal name as a prefix. For example, controlName Title under a parent named
        // Grid1 maps to Grid1_Title. Names already mapped keep their earlier mapping.
        foreach (XmlNode node in dynamicLayoutDocumentRoot.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
        {
            if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
            {
                controlNameMap[node.Attributes["controlName"].Value] = this.Parent.InternalName + "_" + node.Attributes["controlName"].Value;
            }
        }
    }

    /// <summary>
    /// Retrieves the commands available for the node. 
    /// This method is not expected to modify the node, since it's used in many contexts.
    /// </summary>
    /// <returns>The commands</returns>
    public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
    {
        // The change-layout command is offered only outside a grid; the open-layout command is
        // always offered.
        if (!(Parent is BaseGridNode))
        {
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandChangeLayout();
        }
        yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandOpenLayout();
    }

    /// <summary>
    /// Returns no supported child types; the children here are created by the Update methods above.
    /// </summary>
    protected override IEnumerable<Type> GetSupportChildsTypes()
    {
        return Enumerable.Empty<Type>();
    }

    #endregion

    #region Code gen
    /// <summary>
    /// Produces one method per event node in the layout definition. Each takes the node's name,
    /// type and visibility, plus a generation event name built from the control and variable maps
    /// of this node.
    /// </summary>
    public ICollection<MethodDefAttribute> GetDynamicMethods() 
    {
        ICollection<MethodDefAttribute> result = new BaseCollection<MethodDefAttribute>();
        LayoutDefinitionUIElementsNode layoutDefinitionUiElementsNode = this.GetLayoutDefinitionUIElements();
        LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)layoutDefinitionUiElementsNode.FormDesignerPart.RootElement;
        KBObject patternInstance = ((KBObjectPart)layoutDefinitionUiElementsNode.FormDesignerPart).KBObject;

        XmlDocument document = new XmlDocument();
        XmlElement detail = document.CreateElement("detail");
        ((patternInstance as SDPanel).PatternPart).PanelElement.ToXml(detail, SerializationFormat.Internal);
        document.AppendChild(detail);

        // We only need to map place holders prefix to id, we don't care about the variables and the controls
        Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
        Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
        this.GetControlsAndVariablesTransformationMap(controlNameMap, variableNameMap);

        foreach (LayoutDefinitionEventNode layoutNode in layoutRoot.GetLayoutDefinitionEventNodes())
        {
            var function = new Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute(layoutNode.MethodName, layoutNode.MethodType, layoutNode.MethodVisibilityTypeEnum, layoutNode.GetFinalGenerationEventNamePattern(controlNameMap, variableNameMap), false);
            result.Add(function);
        }

        return result;
    }

    /// <summary>
    /// Finds the layout event node for the method id and takes the user-written source of that
    /// event. GetMappedSource then rewrites it, and a null source comes back as null.
    /// </summary>
    public override string GetMethod(MethodDefAttribute method)
    {
        string eventId = method.InternalId;
        LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
        LayoutDefinitionRootNode layoutRoot = layoutNode.Parent as LayoutDefinitionRootNode;
        LayoutDefinitionEventNode layoutEventDefinitionNode = (LayoutDefinitionEventNode) layoutRoot.GetLayoutDefinitionEventNode(eventId);
        string layoutEventSource = layoutEventDefinitionNode.GetUserDefinedEventSource();
        return GetMappedSource(layoutEventSource, layoutNode);
    }

    /// <summary>
    /// Same as GetMethod but for standard events, whose source the definition root looks up by id.
    /// </summary>
    public string GetStandardMethodSource(string eventId)
    {
        LayoutDefinitionUIElementsNode layoutNode = GetLayoutDefinitionUIElements();
        LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((FormDesignerPart)((BaseDesignerNode)layoutNode).FormDesignerPart).RootElement;
        string genEventSource = layoutRoot.GetStandardEventNameSourceFromId(eventId);
        return GetMappedSource(genEventSource, layoutNode);
    }

    /// <summary>
    /// Rewrites layout code in three regex passes: control names, then variable names, then Do
    /// calls to methods. Each pass hands its matches to a ControlMatchEvaluator built over one map.
    /// The maps are rebuilt on every call.
    /// </summary>
    private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
    {
        if (layoutSource == null)
        {
            return null;
        }
        LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((FormDesignerPart)((BaseDesignerNode)layoutElements).FormDesignerPart).RootElement;
        Dictionary<string, string> controlMap = new Dictionary<string, string>();
        Dictionary<string, string> variableMap = new Dictionary<string, string>();
        GetControlsAndVariablesTransformationMap(controlMap, variableMap);
        Dictionary<string, string> methodDictionary = GetMethodNameTransformationMap(layoutDefinitionRootNode);
        string methodSource = layoutSource;
        // Control pass: word tokens with a non-word character on each side. Matches do not
        // overlap, so in " a.b " only a is a candidate, since the dot is consumed; a token at the
        // very start or end of the text is not matched.
        methodSource = Regex.Replace(methodSource, "\\W(\\w+)\\W", new MatchEvaluator(new ControlMatchEvaluator(controlMap).Evaluator));
        // Variable pass: an ampersand name optionally followed by one non-word character. For
        // example, "&Total;" matches with group "&Total".
        methodSource = Regex.Replace(methodSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new MatchEvaluator(new ControlMatchEvaluator(variableMap).Evaluator));
        // Method pass: Do, whitespace, then a quoted name such as Do 'Refresh', with the quoted
        // part as the group. The greedy .+ runs to the last quote on that line.
        methodSource = Regex.Replace(methodSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new MatchEvaluator(new ControlMatchEvaluator(methodDictionary).Evaluator));
        methodSource = RemoveUnneededSlots(methodSource);
        return methodSource;
    }

    // Returns the event source unchanged
    private string RemoveUnneededSlots(string eventSource)
    {
        return eventSource;
    }

    /// <summary>
    /// Dynamic methods get no generated parameter list.
    /// </summary>
    public string GetMethodParameters(MethodDefAttribute method)
    {
        return null;
    }

    /// <summary>
    /// Parameters the user edits on dynamic methods are not kept.
    /// </summary>
    public bool KeepUserParameters(MethodDefAttribute methodDef)
    {
        return false;
    }

    /// <summary>
    /// Declares each auxiliary variable of the layout as protected, named by the pattern
    /// "{InternalName}_" plus its name. The doubled braces in the format string produce literal
    /// braces.
    /// </summary>
    public ICollection<VariableDefAttribute> GetDynamicVariables()
    {
        ICollection<VariableDefAttribute> result = new List<VariableDefAttribute>();

        KBObject layout = DynamicLayout.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model);
        LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)layout.Parts.Get<FormDesignerPart>().RootElement;
        foreach (Variable var in LayoutContentNode.GetAuxiliarVariables(rootNode))
        {
            result.Add(new Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Protected, String.Format("{{InternalName}}_{0}", var.Name), false));

        }
        return result;
    }
    /// <summary>
    /// Yields a clone of each auxiliary variable for the target variables part, keyed by its own
    /// name. When BasedOnSDT is set, it also yields a new variable typed by that SDT under the id
    /// SDTVariable. Iteration is lazy, so nothing is resolved until the caller enumerates.
    /// </summary>
    public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
    {
        KBObject patternInstance = DynamicLayout.GetKBObject(FormDesignerPart.Model);
        LayoutDefinitionRootNode definitionRoot = (LayoutDefinitionRootNode) patternInstance.Parts.Get<FormDesignerPart>().RootElement;
        foreach (Variable var in GetAuxiliarVariables(definitionRoot))
        {
            yield return new FormVariable(var.Clone(varPart), var.Name);            
        }

        if ( this.BasedOnSDT != null)
        {
            Variable baseVar = new Variable(varPart);
            SDT sdt = this.BasedOnSDT.GetKBObject (this.FormDesignerPart.Model) as SDT;
            baseVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.NONE));
            yield return new FormVariable(baseVar, "SDTVariable");
        }

    }
    #endregion

    #region BasedOn Variable

    /// <summary>
    /// Generated name of the SDT-typed variable that GetVariables declares under the id
    /// SDTVariable.
    /// </summary>
    internal string BasedOnSDTVariableName()
    {
        return this.GetVariableNameFromId("SDTVariable");
    }
    
    #endregion

	/// <summary>
	/// Allows the user to delete a child. If this method always returns false, no child will ever be allow to be deleted.
	/// </summary>
	/// <param name="child"></param>
	/// <returns></returns>
    public bool CanDeleteChild(BaseDesignerNode child)
    {
        // Only layout variable nodes without a slot name can be deleted; slot-bound nodes and
        // every other child type stay.
        return (child is LayoutVariableNode && string.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName));
    }

    /// <summary>
    /// Same lookup chain as OnDynamicLayoutChanged: the layout object, the root of its designer
    /// part, then that root's UI elements child.
    /// </summary>
    internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
    {
        LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
        return layoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
    }

    /// <summary>
    /// Serialises the panel element into a new document under a detail root, so later XPath edits
    /// work on a copy. Expects an SDPanel.
    /// </summary>
    private static XmlDocument GetDynamicLayoutFrom(object layout)
    {
        SDPanel sdPanelLayout = layout as SDPanel;
        XmlDocument document = new XmlDocument();
        XmlElement detail = document.CreateElement("detail");
        ((sdPanelLayout).PatternPart).PanelElement.ToXml(detail, SerializationFormat.Internal);
        document.AppendChild(detail);
        return document;
    }

    private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, XmlNode layoutRoot)
    {
        // A target without Platform or Orientation attributes yields null, which turns off that
        // check for every layout.
        string platform = layoutRoot.Attributes["Platform"] != null ? layoutRoot.Attributes["Platform"].Value : null;
        string orientation = layoutRoot.Attributes["Orientation"] != null ? layoutRoot.Attributes["Orientation"].Value : null;
        XmlDocument dynamicLayoutDocumentRoot = GetDynamicLayoutFrom(layout);
        // Fallback when no layout matches: the first layout in document order.
        XmlNode gridNode = dynamicLayoutDocumentRoot.SelectSingleNode("//layout");
        bool found;
        // A layout matches when each attribute present on both sides is equal; an attribute
        // missing on either side counts as a match. The last match wins. Example: target
        // P/Landscape with layouts P/Portrait and P without orientation picks the second.
        foreach (XmlNode node in dynamicLayoutDocumentRoot.SelectNodes("//layout"))
        {
            string iPlatform = node.Attributes["Platform"] != null ? node.Attributes["Platform"].Value : null;
            string iOrientation = node.Attributes["Orientation"] != null ? node.Attributes["Orientation"].Value : null;
            found = true;
            if (platform != null && iPlatform != null)
            {
                found = found && String.Equals(iPlatform, platform);
            }
            if (orientation != null && iOrientation != null)
            {
                found = found && String.Equals(iOrientation, orientation);
            }
            if (found)
            {
                gridNode = node;
            }
        }
        // The definition's user region XPath then selects the region from the chosen layout node,
        // giving null when none is found.
        return gridNode.SelectSingleNode(((LayoutDefinitionRootNode)definitionRoot).UserRegionXpathSearchExpression);
    }

    /// <summary>
    /// Auxiliary variables are the layout panel's non-standard variables, minus the ones its
    /// designer generated last time.
    /// </summary>
    private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
    {
        IEnumerable<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
        return (((KBObjectPart)((BaseDesignerNode)layoutRootNode).FormDesignerPart).KBObject as SDPanel).GetPart().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
    }

    /// <summary>
    /// Fixed help page id for this node type.
    /// </summary>
    public override int GetHelpPageId()
    {
        return 20896;
    }
}
}
