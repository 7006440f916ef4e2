/*
 * Binds one slot of a layout definition to a data source chosen by Source, which is a variable, an
 * attribute or an SDT field, and turns that choice into generated layout markup, variables and
 * load code. Node properties are read and written by name through GetPropertyValue and
 * SetPropertyValue. IsVisibleProperty and GetDefaultValue let the designer hide properties and
 * derive defaults from the parent LayoutContentNode or an ancestor grid. At generation time
 * ValidateDataSource checks the chosen source, then ApplyTransformation and
 * ApplyTransformationToHtmlForm rewrite the XML nodes matched for the slot, or remove them when an
 * optional slot is excluded. AddControlsToTransformationMap records name substitutions, and
 * GetVariables yields the variables to declare. Several members find the slot's
 * LayoutDefinitionVariableNode by matching its InternalName to LayoutSlotName, and grid behavior
 * depends on whether a BaseGridNode is an ancestor.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The IDs declared here ("RowSelectionVariable", "SelectionSummaryVariable", "Variable",
    /// "SDTControlName", "ColumnsFilterSection") are the same strings that GetVariableNameFromId
    /// and GetControlNameFromId are called with below, so renaming an ID here requires renaming
    /// every lookup as well. Each name pattern embeds {InternalName}.
    /// </summary>
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), CaptionProperties = "LayoutSlotName:InternalName", InternalNameVisible = true, ImageProperties = "Source:Include")]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("SDTControlName", ControlType_Enum.Basic, ControlVisibilityType_Enum.Private, "SDTLayoutVariable_{InternalName}", true)]
    [VariableDef("Variable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// The caption is the source-specific name followed by the slot in parentheses. For
        /// example, an included node with Attribute source whose attribute is named "CustomerName"
        /// and whose slot is "Title" gives "CustomerName (Title)". With no slot the suffix is "
        /// (Invisible)". An excluded node gives "Not Included (Title)".
        /// </summary>
        public override string InternalCaption
        {
            get
            { 
                string result = null;
                // Exclusion takes priority over the source, so an excluded node never shows its
                // variable, attribute or SDT name.
                if (!this.Include)
                {
                    result = "Not Included";
                }
                else
                {
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Variable:
                            result = this.InternalName;
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Falls back to the base caption whenever the SDT reference, its
                            // resolved name or FieldSpecifier is missing. Otherwise the caption
                            // reads as "SdtName.FieldSpecifier".
                            if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
                            {
                                result = base.InternalCaption;
                            }
                            else
                            {
                                result = string.Format("{0}.{1}", this.SDT.GetName(FormDesignerPart.Model), this.FieldSpecifier);
                            }
                            break;
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (this.Attribute == null)
                            {
                                // A literal placeholder is shown until an attribute is chosen.
                                result = "Attribute";
                            }
                            else
                            {
                                result = this.Attribute.GetName(FormDesignerPart.Model);
                            }
                            break;
                        default:
                            result = this.InternalName;
                            break;
                    }
                }
                // The slot suffix is added in every branch, including the "Not Included" case.
                if (string.IsNullOrEmpty(this.LayoutSlotName))
                    return result + " (Invisible)";

                return result + " (" + LayoutSlotName + ")";
            }
        }

        public override string ImageName
        {
            get
            {
                // SDT-sourced nodes always use the SDT icon, whatever their inclusion state.
                // Attribute and variable nodes switch to the NOT_INCLUDED icons declared by
                // IconDef when the slot is empty or WillBeIncluded is false.
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
                            return "NOT_INCLUDED_ATT";
                        return "Attribute";
                    default:
                        if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
                            return "NOT_INCLUDED_VAR";
                        return "Variable";
                }
            }
        }

        /// <summary>
        /// Links this node to a child of the layout definition whose InternalName is equal to this
        /// value. An empty value means the node is not placed: ApplyTransformation,
        /// ApplyTransformationToHtmlForm and AddControlsToTransformationMap then do nothing, and
        /// the caption shows " (Invisible)".
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Defaults to true. Its visibility is decided by IsVisibleProperty, which shows it only
        /// when the slot definition is optional or cannot be found, so a mandatory slot cannot be
        /// excluded from the property grid.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue and depends on Source. ApplyTransformation writes
        /// this value into the labelCaption attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Defaults to DefaultSource of the parent LayoutContentNode. It selects which of the
        /// source-specific property groups below are visible and used.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Defaults to true only when the related attribute is in the primary key of the grid's
        /// base transaction. Otherwise no default is supplied.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [System.ComponentModel.Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        
        /// <summary>
        /// Defaults to the SDT found by GetParentSDTAndLevel, either the parent content's
        /// BasedOnSDT or the grid's GridSDT.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [System.ComponentModel.Category("SDT Definition")]
        [System.ComponentModel.ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }
        
        /// <summary>
        /// Defaults to Field prefixed with the grid's SDT level path. For example, level "Lines"
        /// and Field "Price" give "Lines.Price", and an empty level gives just "Price".
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [System.ComponentModel.Category("SDT Definition")]
        [System.ComponentModel.ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }
        
        /// <summary>
        /// Only used when Source is Variable. Its BasedOnType chooses whether generated variables
        /// are based on a domain or an attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }
        
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        /// <summary>
        /// Only used when Source is Attribute. GetAttributeValue, ValueExpression and
        /// EffectiveVarAttName dereference it directly for that source.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [System.ComponentModel.Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Builds a new, empty dictionary on every call, so this node adds no extra grid control
        /// properties.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// True only inside a grid whose ShouldGenerateNewRowSelection returns true and when the
        /// node's data type is not one EDBTypeHelper marks as unsupported for selection. DataType,
        /// and through it TypeInfo, is evaluated only when the grid condition holds.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode grid = this.GetParent<BaseGridNode>();
                if (grid != null && grid.ShouldGenerateNewRowSelection())
                {
                    return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
                }
                return false;
            }
        }

        /// <summary>
        /// Resolves the name declared by the RowSelectionVariable VariableDef on this class.
        /// </summary>
        public string GridRowSelectionVariableName
        {
            get
            {
                return this.GetVariableNameFromId("RowSelectionVariable");
            }
        }

        /// <summary>
        /// Resolves the name declared by the SelectionSummaryVariable VariableDef on this class.
        /// </summary>
        public string SelectionSummaryVariableName
        {
            get
            {
                return this.GetVariableNameFromId("SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Called by the designer for properties marked with a visible resolver. Any property name
        /// not listed here stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LoadFromAttribute":
                // VariableName is not a stored property of this node. It is listed so that a
                // property bag entry with that name is hidden unless the source is Variable.
                case "VariableName":
                case "BasedOn":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "Field":
                case "SDT":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "LoadFromDataProvider":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "Include":
                {
                    // Looks up the slot's definition under the parent layout content. The parent
                    // is cast through LayoutContentNode, so this case relies on the node sitting
                    // directly under one.
                    LayoutDefinitionVariableNode layoutDefinitionVariableNode =
                        (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                    // When no slot definition matches, the Include property stays visible rather
                    // than hidden.
                    if (layoutDefinitionVariableNode == null)
                        return true;
                    return layoutDefinitionVariableNode.Optional;
                }
                case "SelectedKey":
                    // SelectedKey is only meaningful for a node inside a grid, at any depth.
                    BaseGridNode grid = this.GetParent<BaseGridNode>();
                    return grid != null;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. The LoadFromAttribute and
        /// LoadFromDataProvider cases box a bool, so they always report a default even when it is
        /// false. SelectedKey and Description can leave value null and report none.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "FieldSpecifier":
                    {
                        string sdtPath = string.Empty;
                        // Only the out level path is used here. The returned SDT reference is
                        // ignored.
                        this.GetParentSDTAndLevel(this, out sdtPath);
                        if (string.IsNullOrEmpty(sdtPath))
                            value = this.Field;
                        else
                            value = sdtPath + "." + this.Field;
                        break;
                    }
                case "SDT":
                    {
                        string sdtPath;
                        value = this.GetParentSDTAndLevel(this, out sdtPath);
                        break;
                    }
                case "Description":
                    {
                        // Only Attribute and Variable sources get a derived description. For the
                        // SDT source the value stays null, so no default is reported.
                        DynamicLayoutVariableSourceEnum source = this.Source;
                        switch (source)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                value = this.GetDefaultDescriptionForAttribute(properties);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                value = this.GetDefaultDescriptionForVariable(properties);
                                break;
                        }
                    }
                    break;
                case "SelectedKey":
                    {
                        // Both lookups must succeed. Outside a LayoutGridNode with a base
                        // transaction, or for an SDT source, no default is given.
                        Attribute relatedAtt = this.GetRelatedAttribute();
                        Transaction relatedTransaction = this.GetRelatedTransaction();
                        if (relatedAtt != null && relatedTransaction != null)
                        {
                            // Matches by attribute name against the root level's primary key only.
                            // An attribute that appears only in a nested level never becomes a
                            // selection key by default.
                            TransactionAttribute transactionAttribute = relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name);
                            if (transactionAttribute != null)
                            {
                                value = true;
                            }
                        }
                        break;
                    }
                case "Source":
                    // Assumes the parent is a LayoutContentNode. A direct cast is used here, so
                    // any other parent type throws.
                    value = ((LayoutContentNode)this.Parent).DefaultSource;
                    break;
                case "LoadFromAttribute":
                    {
                        BaseGridNode grid = this.GetParent<BaseGridNode>();
                        // The default depends only on whether the nearest grid has a data
                        // provider. InferPropertiesFromDatasource instead sets LoadFromAttribute
                        // from the grid's base transaction.
                        value = grid != null && (grid.DataProvider != null);
                        break;
                    }
                case "LoadFromDataProvider":
                    {
                        BaseGridNode grid = this.GetParent<BaseGridNode>();
                        value = grid != null && (grid.DataProvider != null);
                        break;
                    }
                default:
                    value = null;
                    break;
            }
            return value != null;
        }

        /// <summary>
        /// Resolves BaseTrn of the nearest LayoutGridNode ancestor. Returns null when there is no
        /// such grid, when BaseTrn is unset, or when the object is not a Transaction.
        /// </summary>
        public Transaction GetRelatedTransaction()
        {
            LayoutGridNode layoutGridNode = this.GetParent<LayoutGridNode>();
            if (layoutGridNode != null && layoutGridNode.BaseTrn != null)
            {
                return layoutGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
            }
            return null;
        }

        /// <summary>
        /// For the Variable source an attribute is found only when BasedOn points at an attribute.
        /// A domain-based variable or an SDT source yields null.
        /// </summary>
        private Attribute GetRelatedAttribute()
        {
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.IAttribute)
                    {
                        return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey)
                            as Attribute;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return this.Attribute.GetKBObject(this.FormDesignerPart.Model)
                        as Attribute;
            }
            return null;
        }

        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            // Reads from the property bag being defaulted rather than from this node, so the
            // description follows the values currently being edited.
            KBObjectReference attReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attReference != null)
            {
                Attribute att = attReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                return DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), att, true);
            }

            // Without an attribute reference, the singular form of the internal name is used as
            // the description.
            return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// When BasedOn points at an attribute, the attribute's description is used. Otherwise the
        /// singular internal name is split before each uppercase letter that follows a lowercase
        /// one. For example, if ToSingular returns "OrderLine", the regex gives "Order Line", while
        /// "HTTPCode" is left unchanged because it has no lowercase-to-uppercase boundary.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object result;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.IAttribute)
            {
                // A direct cast is used, so a BasedOn key that resolves to something other than an
                // Attribute throws here.
                Attribute att = (Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
                result = DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), att, true);
            }
            else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                result = string.Empty;
            }
            else
            {
                result = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            return result;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            return this.ValidateDataSource(output);
        }

        /// <summary>
        /// Checks only the property required by the current Source. Each check returns after its
        /// first error, so a node adds at most one error per validation. A source value outside the
        /// three handled cases passes.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool flag = true;
            // An excluded node skips validation only when its slot is optional. If an excluded
            // node sits in a mandatory slot, flag stays true and the node is validated anyway.
            if (!Include)
            {
                flag = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
            }

            if (!flag)
                return true;

            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (this.BasedOn == null)
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[]
                        {
                            new FormDesignerPosition(this)
                        }));
                        return false;
                    }
                    // The whole generated variable name must consist of letters, digits and
                    // underscores, and must not be empty. For example, "UnitPrice_2" passes, while
                    // "Unit Price" fails because of the space.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[]
                        {
                            new FormDesignerPosition(this)
                        }));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (this.Attribute == null)
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[]
                        {
                            new FormDesignerPosition(this)
                        }));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (string.IsNullOrEmpty(this.FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[]
                        {
                            new FormDesignerPosition(this)
                        }));
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Rewrites the nodes of the layout XML that the slot's VariableXpathSearchExpression
        /// selects. Nothing happens when the node has no slot. The slot definition is cast
        /// directly, so LayoutSlotName must name an existing child of layoutNode.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName))
                return;

            LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (layoutDefinitionVariableNode.Optional && !this.Include)
            {
                // The matches are collected first and removed afterwards, so the document is not
                // modified while the SelectNodes result is still being enumerated.
                List<XmlNode> collection = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(layoutDefinitionVariableNode.VariableXpathSearchExpression))
                {
                    collection.Add(node);
                }

                foreach (XmlNode child in collection)
                {
                    child.ParentNode.RemoveChild(child);
                }
                return;
            }

            foreach (XmlNode i in xml.SelectNodes(layoutDefinitionVariableNode.VariableXpathSearchExpression))
            {
                // Each matched node must already carry an "attribute" attribute, because the
                // indexer is dereferenced directly. The value is "&Name" for variables and SDTs
                // and the bare attribute name for attributes.
                i.Attributes["attribute"].Value = this.GetAttributeValue();
                // Unlike "attribute", labelCaption is created when it is missing, so every matched
                // node ends up with the description as its label.
                if (i.Attributes["labelCaption"] == null)
                {
                    XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                    i.Attributes.Append(labelCaption);
                }
                i.Attributes["labelCaption"].Value = this.Description;
                // Checks the grandparent, so only nodes whose parent sits directly under a grid
                // are made read-only. true.ToString() writes "True".
                if (this.Parent.Parent is BaseGridNode)
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(i, "readonly", true.ToString());
                }
                if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(i, "controlName", this.GetControlNameFromId("SDTControlName"));
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        // Inside a grid the path comes from GetFieldSpecifier, which inserts
                        // "Item(0)." for collection levels. Outside a grid, FieldSpecifier is
                        // written as stored.
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(i, "fieldSpecifier", this.GetFieldSpecifier());
                    } else
                    {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(i, "fieldSpecifier", this.FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same rules as ApplyTransformation to the HTML form, using
        /// VariableHTMLXpathSearchExpression. It writes AttID instead of attribute, sets no label
        /// caption and uses capitalized property names.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName))
                return;

            LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
            if (layoutDefinitionVariableNode.Optional && !this.Include)
            {
                List<XmlNode> collection = new List<XmlNode>();
                foreach (XmlNode node in htmlForm.SelectNodes(layoutDefinitionVariableNode.VariableHTMLXpathSearchExpression))
                {
                    collection.Add(node);
                }

                foreach (XmlNode child in collection)
                {
                    child.ParentNode.RemoveChild(child);
                }
                return;
            }

            foreach (XmlNode i in htmlForm.SelectNodes(layoutDefinitionVariableNode.VariableHTMLXpathSearchExpression))
            {
                // As in ApplyTransformation, AttID must already exist on every matched node.
                i.Attributes["AttID"].Value = this.GetAttributeValue();
                if (this.Parent.Parent is BaseGridNode)
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(i, "ReadOnly", "True");
                }
                if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(i, "ControlName", this.GetControlNameFromId("SDTControlName"));
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(i, "FieldSpecifier", this.GetFieldSpecifier());
                    }
                    else
                    {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(i, "FieldSpecifier", this.FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the reference written into the layout. For example, a variable named "Price" gives
        /// "&amp;Price", an attribute gives its bare name, and an SDT field gives "&amp;" plus the
        /// SDT variable of the nearest SDT-bearing ancestor. Any other source throws
        /// NotImplementedException.
        /// </summary>
        private string GetAttributeValue()
        {
            string result;
            switch(this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    result = "&" + this.GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    result = this.Attribute.GetName(this.FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    BaseDesignerNode varParent = CommonHelpers.GetParentSDTNode(this);
                    result = "&" + this.GetVariableSDT(varParent);
                    break;
                default:
                    throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
            }
            return result;
        }

        /// <summary>
        /// A grid supplies its grid SDT variable name. Any other node is cast to LayoutContentNode,
        /// so passing a node of a different type makes the cast throw.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if(baseDesignerNode is BaseGridNode)
            {
                string result = ((BaseGridNode)baseDesignerNode).GridSDTVariableName();
                return result;
            } else
            {
                string result = ((LayoutContentNode)baseDesignerNode).GetSDTVariableName();
                return result;
            }
        }

        /// <summary>
        /// Maps the slot definition's variable reference to what this node actually uses. For
        /// example, slot variable "&amp;Title", SDT variable "&amp;Product" and FieldSpecifier
        /// "Name" map "&amp;Title" to "&amp;Product.CurrentItem.Name" under a grid and to
        /// "&amp;Product.Name" otherwise. Dictionary.Add throws on a duplicate key, so each slot
        /// may be registered only once per map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap,Dictionary<string,string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if(!string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
                // Excluded optional slots add nothing, matching their removal in
                // ApplyTransformation. Mandatory slots are mapped even when Include is false.
                if (!layoutDefinitionVariableNode.Optional || this.Include)
                {
                    if(this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        variableNameMap.Add("&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable"), this.GetAttributeValue());
                    } else if(this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode varParent = CommonHelpers.GetParentSDTNode(this);
                        string sdtVarName = "&" + this.GetVariableSDT(varParent);
                        if(this.Parent.Parent is BaseGridNode)
                        {
                            variableNameMap.Add("&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable"), sdtVarName + ".CurrentItem." + this.FieldSpecifier);
                        } else
                        {
                            variableNameMap.Add("&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable"), sdtVarName + "." + this.FieldSpecifier);
                        }
                        // Only SDT-sourced nodes record a control name, taken from the
                        // SDTControlName ControlDef.
                        varAsControlNameMap.Add("&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields up to three variables, each tagged with the VariableDef ID whose name
        /// pattern applies. Only a Variable source yields its own variable. A row selection
        /// variable follows when GenerateRowSelectionVariable is true, and a summary variable when
        /// the nearest grid includes this item in its summary.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);
                // Dereferences BasedOn without a null check, so a Variable-sourced node reaching
                // this point needs BasedOn to be set.
                this.DefineVariableBasedOnBasedOnReference(variable);
                yield return new FormVariable(variable, "Variable");
            }

            if (this.GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varPart);
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    // The attribute is resolved by its EntityKey, so the selection variable takes
                    // the attribute's type. The same pattern types the summary variable below.
                    rowSelectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    this.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    this.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
                }
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            BaseGridNode parent = base.GetParent<BaseGridNode>();
            if (parent != null && parent.ContainsGridItemInSummary(this))
            {
                Variable summaryVariable = new Variable(varPart);
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    summaryVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    this.DefineVariableBasedOnBasedOnReference(summaryVariable);
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    this.DefineVariableBasedOnBasedOnSDTITem(summaryVariable);
                }
                yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Only IDomain produces a domain-based variable. Every other BasedOnType resolves the key
        /// as an Attribute, and the "as" cast leaves AttributeBasedOn null when the object is not
        /// one.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            switch (this.BasedOn.BasedOn)
            {
                case BasedOnType.IDomain:
                    var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
                    return;
                default:
                    var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
                    return;
            }
        }

        /// <summary>
        /// Finds the SDT item at FieldSpecifier within this node's SDT and lets EDBTypeHelper copy
        /// its type onto the variable.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            SDTItem aux = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, aux);
        }

        /// <summary>
        /// The slot definition chooses the candidate attribute and whether it is a key. The
        /// candidate's name is then stored into the property that matches the current Source.
        /// SelectedKey is only ever set to true here, and the two load flags only turned on, so
        /// earlier true values are never cleared.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidate;
            bool selectedKey;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out candidate, out selectedKey);

            if (candidate != null)
            {
                this.CandidateInternalName = candidate.Name;
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.Field = candidate.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.BasedOn = candidate.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        this.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
                        break;
                }
                if (selectedKey)
                {
                    this.SelectedKey = true;
                }
            }

            BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
            if (baseGridNode != null)
            {
                if (baseGridNode.BaseTrn != null)
                    this.LoadFromAttribute = true;
                if (baseGridNode.DataProvider != null)
                    this.LoadFromDataProvider = true;
            }

        }

        public string GetColumnFiltersSectionControlName()
        {
            return GetControlNameFromId("ColumnsFilterSection");
        }

        public string GetEffectiveVariableName()
        {
            return VariableName;
        }

        /// <summary>
        /// A node counts as included when Include is set or when its slot is mandatory. The slot
        /// definition is looked up and cast directly, so a LayoutSlotName with no match makes the
        /// cast result null.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
        }

        /// <summary>
        /// Returns the SDT a field belongs to, with the level path inside it. A parent content with
        /// BasedOnSDT wins and has no level. Otherwise the grandparent must be a BaseGridNode,
        /// which supplies GridSDT and LevelGridSDT. A node with no parent gets null and an empty
        /// level.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            LayoutContentNode layoutContentNode = node.Parent as LayoutContentNode;
            if (layoutContentNode.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return layoutContentNode.BasedOnSDT;
            }

            BaseGridNode baseGridNode = node.Parent.Parent as BaseGridNode;
            levelSDT = baseGridNode.LevelGridSDT;
            return baseGridNode.GridSDT;
        }

        /// <summary>
        /// Returns null when the reference is null or resolves to something other than an SDT. The
        /// comparison goes through KBObjectReference's equality operator.
        /// </summary>
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            KBObject obj = null;
            if (objref != (KBObjectReference)null)
            {
                obj = objref.GetKBObject(this.FormDesignerPart.Model);
            }
            if (obj is SDT)
            {
                return (SDT)obj;
            }
            return null;
        }

        /// <summary>
        /// Walks the SDT structure along the dotted FieldSpecifier and prefixes "Item(0)." for each
        /// segment whose containing level is a collection. For example, a non-collection root
        /// holding collection level "Lines" with leaf "Price" turns "Lines.Price" into
        /// "Lines.Item(0).Price". It throws when a segment is not found.
        /// </summary>
        private string GetFieldSpecifier()
        {
            SDT sdtFromReference = this.GetSDTFromReference(this.SDT);
            SDTStructurePart sdtstructurePart = sdtFromReference.Parts.Get<SDTStructurePart>();
            string[] array = this.FieldSpecifier.Split(new char[]
			{
				'.'
			});
            StringBuilder stringBuilder = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem isdtstructureItem = (ISDTStructureItem)sdtstructurePart.Root;
            for (int i = 0; i < array.Length && isdtstructureItem is SDTLevel; i++)
            {
                SDTLevel sdtlevel = isdtstructureItem as SDTLevel;
                string text = array[i];
                if (i > 0)
                {
                    stringBuilder.Append(".");
                }
                if (sdtlevel.IsCollection)
                {
                    stringBuilder.Append("Item(0)." + text);
                }
                else
                {
                    stringBuilder.Append(text);
                }
                // Item names are compared case-insensitively, and only the first match is
                // followed.
                IEnumerable<IStructureItem> source = from it in sdtlevel.Items
                                                     where it.Name.ToLowerInvariant() == text.ToLowerInvariant()
                                                     select it;
                if (source.Count<IStructureItem>() <= 0)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, text, sdtFromReference.Name));
                }
                isdtstructureItem = (ISDTStructureItem)source.ElementAt(0);
                lastIndex = i;
            }
            // A path that ends on a level rather than a leaf item yields null.
            if (isdtstructureItem is SDTLevel)
            {
                return null;
            }
            // Yields null when the walk reached a leaf before all segments were consumed. For
            // example, "Price.Extra" stops after "Price" with lastIndex 0 against a last index of
            // 1.
            if (lastIndex != array.Length - 1)
            {
                return null;
            }
            return stringBuilder.ToString();
        }

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        /// <summary>
        /// Returns a new ClassType named "Attribute_Grid" on each call.
        /// </summary>
        public ClassType Theme
        {
            get
            {
                return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
            }
        }

        /// <summary>
        /// This item is always visible in grids and at every screen size. The members below return
        /// the same fixed value.
        /// </summary>
        public bool Visible
        {
            get
            {
                return true;
            }
        }

        public bool ShowInExtraSmall
        {
            get
            {
                return true;
            }
        }

        public bool ShowInSmall
        {
            get
            {
                return true;
            }
        }

        public bool ShowInMedium
        {
            get
            {
                return true;
            }
        }

        public bool ShowInLarge
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// This item is never shown in the selected-items grid, and it provides no selected or key
        /// variable names.
        /// </summary>
        public bool ShouldShowInSelectedGrid()
        {
            return false;
        }

        public string SelectedVariableName
        {
            get
            {
                return null;
            }
        }

        public string GridKeyVariableName
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Requires all three conditions: BasedOn is set, it points at an attribute, and
        /// LoadFromAttribute is on. Unlike AppendLoadEventInitializationCode, it does not check
        /// Source.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return this.BasedOn != null && BasedOn.BasedOn == BasedOnType.IAttribute && this.LoadFromAttribute;
        }

        public string VariableName
        {
            get
            {
                return GetVariableNameFromId("Variable");
            }
        }

        /// <summary>
        /// In a data-provider grid with LoadFromDataProvider set, this emits a line that copies the
        /// SDT item field of the same name. For example, variable "Price" and item variable
        /// "DPItem" give "&amp;Price = &amp;DPItem.Price". It returns early, so the attribute
        /// branch is skipped.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
            {
                sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
                return;
            }

            // Outside data-provider grids, a variable based on an attribute is loaded directly
            // from it. For example, "\r\n&Price = ProductPrice". Nothing is loaded when BasedOn
            // is not set.
            if (this.Source != DynamicLayoutVariableSourceEnum.SDT && this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.IAttribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                KBObjectReference keyAttribute = new KBObjectReference(this.BasedOn.ObjKey);
                sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), keyAttribute.GetName(this.FormDesignerPart.Model));
            }
        }

        /// <summary>
        /// Evaluating this goes through TypeInfo, so it needs the source-specific reference to
        /// resolve.
        /// </summary>
        public eDBType DataType
        {
            get
            {
                return this.TypeInfo.Type;
            }
        }
        /// <summary>
        /// Attribute and Variable sources have their own branches. Every other source value falls
        /// through to the SDT item lookup. Null references are not guarded here, so Attribute or
        /// BasedOn must be set for their sources.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                }
                if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return (ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
                }
                return (ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);

            }
        }

        /// <summary>
        /// For the SDT source, only the item's own name follows "CurrentItem.", not the full
        /// FieldSpecifier path. Outside a grid the SDT expression is empty. Attribute expressions
        /// carry no "&amp;" prefix.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return "&" + this.VariableName;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return this.Attribute.GetKBObject(this.FormDesignerPart.Model).Name;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
                        BaseGridNode layoutNode = GetParent<BaseGridNode>();
                        if (layoutNode != null)
                        {
                            return "&" + layoutNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;
                        }
                        return string.Empty;
                }
                return "";
            }
        }
        /// <summary>
        /// Only variables and attributes have an effective name. The SDT source gives an empty
        /// string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return this.VariableName;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return this.Attribute.GetKBObject(this.FormDesignerPart.Model).Name;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Grid items of this kind are always read-only and never aggregated, so no aggregation
        /// variable exists.
        /// </summary>
        public bool Readonly
        {
            get
            {
                return true;
            }
        }

        public string AggregationVariableName
        {
            get
            {
                return null;
            }
        }

        public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.No;
        }
        /// <summary>
        /// Returns a fixed help page ID for this node type.
        /// </summary>
        public override int GetHelpPageId() => 20899;

        #region IGridItem interface
        /// <summary>
        /// Explicit IGridItem implementation that exposes the node's InternalName as a string.
        /// </summary>
        string IGridItem.InternalName
        {
            get
            {
                return (string)this.InternalName;
            }
        }
        #endregion
        #region IValidateNode Interface
        /// <summary>
        /// Forwards to the IsValid that is reachable on this node. An explicit interface member
        /// cannot be called through this, so the call does not recurse into itself.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }
        #endregion
    }
}
