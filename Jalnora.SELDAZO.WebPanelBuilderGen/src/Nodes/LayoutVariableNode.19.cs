/*
 * Models one variable slot of a dynamic layout, whose content comes from a variable, an attribute
 * or an SDT field, chosen by Source. Property values are read and written through GetPropertyValue
 * and SetPropertyValue, while GetDefaultValue and IsVisibleProperty decide defaults and which
 * property group the designer shows for the current Source. During generation, ApplyTransformation
 * and ApplyTransformationToHtmlForm rewrite the layout XML nodes matched by the slot's XPath
 * expressions, AddControlsToTransformationMap records name substitutions and GetVariables yields
 * the variables to declare. Inside a grid, the node also supplies row-selection and summary
 * variables and load-event code. Many members find the slot definition by matching LayoutSlotName
 * against the InternalName of the layout definition's children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PropertyUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelBlockBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Message = LanviRa.Resources.Messages;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Node.Services;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Interfaces;
using LanviRa.Utils;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The VariableDef and ControlDef templates derive generated names from InternalName; for
    /// InternalName "Price" they give variable "Price", summary variable "SelectionSummary_Price",
    /// row-selection variable "S_Price", SDT control "SDTLayoutVariable_Price" and section
    /// "Price_ColumnsFilterSection". The two IconDef entries register the images ImageName returns
    /// for attribute and variable slots that will not appear.
    /// </summary>
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Hidden, "{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
    [ControlDef("SDTControlName", ControlType_Enum.SDTLayout, ControlVisibilityType_Enum.Hidden, "SDTLayoutVariable_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode
    {
        /// <summary>
        /// Builds the caption in two steps: first the source-specific name (or "Not Included" when
        /// Include is false), then the slot in parentheses. For example, Include true, Source
        /// Variable, InternalName "Customer" and LayoutSlotName "Title" give "Customer (Title)",
        /// and Include false with no slot gives "Not Included (Invisible)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption;
                if (Include)
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Variable:
                            caption = InternalName;
                            break;
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // Without a chosen attribute the caption shows the literal word
                            // "Attribute" instead of failing.
                            caption = Attribute != null ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // The SDT form is used only when both the SDT name and FieldSpecifier
                            // are non-empty; SDT "Order" with FieldSpecifier "Lines.Qty" yields
                            // "Order.Lines.Qty", otherwise the base caption is used.
                            if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                                caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            else
                                caption = base.InternalCaption;
                            break;
                        default:
                            caption = InternalName;
                            break;
                    }
                else
                    caption = "Not Included";

                if (!string.IsNullOrEmpty(LayoutSlotName))
                    return caption + " (" + LayoutSlotName + ")";
                else
                    return caption + " (Invisible)";
            }
        }

        /// <summary>
        /// SDT sources always get the SDT icon, whatever their inclusion state. Attribute and
        /// variable sources get their normal icon only when WillBeIncluded is true and a slot name
        /// is set; otherwise the not-included icons from the IconDef attributes are returned.
        /// </summary>
        public override string ImageName
        {
            get
            {
                DynamicLayoutVariableSourceEnum source = Source;

                switch (source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
                            return "Attribute";
                        return "NOT_INCLUDED_ATT";
                    default:
                        if (WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
                            return "Variable";
                        return "NOT_INCLUDED_VAR";
                }
            }
        }

        /// <summary>
        /// Binds this node to the layout definition child whose InternalName equals this value.
        /// When empty, ApplyTransformation, ApplyTransformationToHtmlForm and
        /// AddControlsToTransformationMap return without doing anything, and the caption ends in
        /// "(Invisible)".
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Visibility is resolved through IsVisibleProperty, which shows this only for optional
        /// slots or when no definition matches. Clearing it removes the slot's XML only for
        /// optional slots; a non-optional slot is still validated and emitted even when Include is
        /// false.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue, and ApplyTransformation writes it into each
        /// matched node's labelCaption attribute.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Selects which property group (SDT, Variable or Attribute Definition) applies; the
        /// default is the parent LayoutContentNode's DefaultSource.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Defaults to true only when the related attribute is in the primary key of the grid's
        /// base transaction; IsVisibleProperty shows it only when the node has a grid ancestor.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        [DescriptionAttribute("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        #region SDT Definition

        /// <summary>
        /// The default comes from GetParentSDTAndLevel: the parent content's BasedOnSDT if set,
        /// otherwise the enclosing grid's GridSDT.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Derived from Field; inside a grid with level path "Lines" and Field "Qty" the default is
        /// "Lines.Qty", otherwise just the Field value.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [ReadOnly(true)]
        [Category("SDT Definition")]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }
        #endregion

        #region Variable Definition

        /// <summary>
        /// DefineVariableBasedOnBasedOnReference treats a Domain reference as a domain and any
        /// other kind as an attribute.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a base transaction;
        /// AppendLoadEventInitializationCode reads it to emit the attribute assignment.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a data provider;
        /// AppendLoadEventInitializationCode reads it to emit the data provider assignment.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }
        #endregion

        #region Attribute Definition

        /// <summary>
        /// The reference settings forbid both an empty choice and a reference to an object that
        /// does not exist.
        /// </summary>
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute)
            , AllowNone = false
            , AllowMissingObject = false)]
        [Category("Attribute Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }
        #endregion
        #region IGridVariableNode


        /// <summary>
        /// A new empty dictionary is returned on each call, so this node adds no properties to the
        /// grid control.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// True only inside a grid whose ShouldGenerateNewRowSelection is true and whose data type
        /// EDBTypeHelper accepts for selection; GetVariables uses it to emit the "S_" variable.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode gridParent = GetParent<BaseGridNode>();
                if (gridParent != null && gridParent.ShouldGenerateNewRowSelection())
                    return EDBTypeHelper.IsSelectionUnsupportedDataType(DataType) == false;
                return false;
            }
        }

        /// <summary>
        /// Resolved from the "S_{InternalName}" template declared on the class.
        /// </summary>
        public string GridRowSelectionVariableName
        {
            get { return GetVariableNameFromId("RowSelectionVariable"); }
        }

        /// <summary>
        /// Resolved from the "SelectionSummary_{InternalName}" template declared on the class.
        /// </summary>
        public string SelectionSummaryVariableName
        {
            get { return GetVariableNameFromId("SelectionSummaryVariable"); }
        }

        #endregion

        #region "INodeIsVisibleProperty"

        /// <summary>
        /// Shows only the property group that matches Source, so SDT, variable and attribute
        /// settings never appear together; names not listed are always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return (Source == DynamicLayoutVariableSourceEnum.SDT);

                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                case "BasedOn":
                case "VariableName":
                    return (Source == DynamicLayoutVariableSourceEnum.Variable);

                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                case "Include":
                    // Looks up the slot definition among the parent's layout definition elements;
                    // an optional slot makes Include visible, and when no definition matches,
                    // Include stays visible.
                    LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                    if (varDefinition != null)
                        return varDefinition.Optional;
                    return true;

                case "SelectedKey":
                    // SelectedKey only makes sense for selection in a grid, so it is hidden when
                    // no BaseGridNode ancestor exists.
                    return GetParent<BaseGridNode>() != null;
                default:
                    return true;
            }
        }

        #endregion

        #region "INodeGetDefaultValue"
        /// <summary>
        /// Sets value to the default for propertyName and returns whether it is non-null; unlisted
        /// names leave value null and return false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "SDT":
                    // The level path is discarded because only the SDT reference is needed here.
                    value = GetParentSDTAndLevel(this, out _);
                    return value != null;
                case "FieldSpecifier":
                    // Prefixes Field with the grid's level path: level "Lines" and Field "Qty"
                    // give "Lines.Qty"; an empty or null level gives just Field.
                    GetParentSDTAndLevel(this, out string levelSDT);
                    if (!string.IsNullOrEmpty(levelSDT))
                        value = levelSDT + "." + Field;
                    else
                        value = Field;
                    return value != null;

                // SDT sources set no value, so no default description is reported for them.
                case "Description":
                    DynamicLayoutVariableSourceEnum tempSource = Source;
                    switch (tempSource)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            value = GetDefaultDescriptionForAttribute(properties);
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = GetDefaultDescriptionForVariable(properties);
                            break;
                    }
                    return value != null;
                case "LoadFromAttribute":
                    BaseGridNode gridNode = GetParent<BaseGridNode>();
                    // The boxed bool is never null, so a default is always reported; it is false
                    // outside a grid or without a base transaction.
                    value = gridNode != null && gridNode.BaseTrn != null;
                    return value != null;
                case "LoadFromDataProvider":
                    BaseGridNode gridNode2 = GetParent<BaseGridNode>();
                    // Same rule as LoadFromAttribute, but keyed on the grid's DataProvider.
                    value = gridNode2 != null && gridNode2.DataProvider != null;
                    return value != null;
                case "SelectedKey":
                    Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
                    Transaction definition = GetRelatedTransaction();
                    // Matches the related attribute by exact, case-sensitive name against the root
                    // level's primary key; when there is no match the value stays null and no
                    // default is reported, not false.
                    if (relatedAtt != null && definition != null && definition.Structure.Root.PrimaryKey.Find(
                            trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                        value = true;
                    return value != null;
                case "Source":
                    // Takes the parent layout content's DefaultSource.
                    value = (Parent as LayoutContentNode).DefaultSource;
                    return value != null;
                default:
                    return value != null;
            }
        }
        #endregion

        #region IGridAttributeNode
        /// <summary>
        /// Uses the nearest LayoutGridNode ancestor; returns null when there is none, when it has
        /// no base transaction, or when the referenced object is not a Transaction.
        /// </summary>
        public Transaction GetRelatedTransaction()
        {
            LayoutGridNode gridNode = GetParent<LayoutGridNode>();
            if (gridNode != null && gridNode.BaseTrn != null)
                return gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;

            return null;
        }

        /// <summary>
        /// Attribute sources resolve the Attribute reference; variable sources resolve only when
        /// BasedOn points to an attribute; SDT sources have no related attribute.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            DynamicLayoutVariableSourceEnum tempSource = Source;
            if (tempSource == DynamicLayoutVariableSourceEnum.Attribute)
                return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            else if (tempSource == DynamicLayoutVariableSourceEnum.Variable)
                return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute
                    ? KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute
                    : null;
            else
                return null;
        }
        #endregion
        #region default attribute values

        /// <summary>
        /// Reads the Attribute from the supplied property bag, not from the node. With an
        /// attribute, DynamicDescriptionResolver builds the description in the context of the
        /// related transaction; without one, the singular form of the bag's InternalName is used.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            var attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
            var attribute = attRef != null ? attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute : null;
            return attRef != null ? DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), attribute, true) : Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// An attribute-based variable takes the attribute's description. Otherwise the singular
        /// InternalName gets a space between each lowercase letter and the uppercase letter after
        /// it, so "CustomerName" becomes "Customer Name" and "HTMLCode" stays unchanged; an empty
        /// name gives an empty string.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                var basedOnObj = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                value = DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), basedOnObj, true);
            }
            else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            else
                value = string.Empty;
            return value;
        }
        #endregion

        /// <summary>
        /// All validation for this node is the data source check.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateDataSource(output);
        }

        /// <summary>
        /// An excluded slot skips validation only when its definition is optional. Otherwise the
        /// current Source must have its required setting, and the first missing one adds a single
        /// error at this node's position and returns false.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool mustValidate = true;
            if (!Include)
                mustValidate = !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
            if (!mustValidate)
                return true;

            DynamicLayoutVariableSourceEnum tempSource = Source;
            switch (tempSource)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn == null)
                    {
                        output.Add(new OutputError(string.Format(Message.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    // The name must be one or more ASCII letters, digits or underscores, so
                    // "Total_2" passes and "Total-2" or an empty name fails.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(string.Format(Message.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (string.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(Message.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new OutputError(string.Format(Message.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Edits the layout XML in place for every node matched by the slot's XPath expression: an
        /// optional slot that is excluded has its nodes removed, and any other slot has its nodes
        /// bound to this node's data source.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (varDefinition.Optional && !Include)
            {
                // Matches are collected first and removed afterwards, because the XmlNodeList from
                // SelectNodes can change as nodes are removed during enumeration.
                List<XmlNode> nodesToReview = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    nodesToReview.Add(node);
                }
                foreach (XmlNode xmlNode in nodesToReview)
                {
                    xmlNode.ParentNode.RemoveChild(xmlNode);
                }
            }
            else
            {
                foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    // GetAttributeValue yields "&Name" for variables, the attribute name for
                    // attributes and "&SdtVariable" for SDT fields.
                    node.Attributes["attribute"].Value = GetAttributeValue();
                    // The labelCaption attribute is created when the template node lacks it, so
                    // the Description is always written.
                    var labelCaption = node.Attributes["labelCaption"];
                    if (labelCaption == null)
                    {
                        labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                        node.Attributes.Append(labelCaption);
                    }
                    labelCaption.Value = this.Description;

                    // A grandparent grid makes the control read-only, because grid cells here only
                    // show values.
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                    }
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));
                        // Inside a grid the specifier is rebuilt by GetFieldSpecifier with
                        // "Item(0)." for collection levels; outside a grid FieldSpecifier is
                        // written as stored.
                        if (this.Parent.Parent is BaseGridNode)
                            WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
                        else
                            WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ApplyTransformation for the HTML form, using VariableHTMLXpathSearchExpression
        /// and the AttID, ReadOnly, ControlName and FieldSpecifier property names; no label caption
        /// is written here.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (varDefinition.Optional && !Include)
            {
                List<XmlNode> nodesToReview = new List<XmlNode>();
                foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                {
                    nodesToReview.Add(node);
                }
                foreach (XmlNode xmlNode in nodesToReview)
                {
                    xmlNode.ParentNode.RemoveChild(xmlNode);
                }
            }
            else
            {
                foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                {
                    node.Attributes["AttID"].Value = GetAttributeValue();
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
                    }
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));
                        if (this.Parent.Parent is BaseGridNode)
                            WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
                        else
                            WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text that binds a layout control to its data. For example, variable "Price"
        /// gives "&amp;Price", an attribute gives its bare name, and an SDT field gives "&amp;"
        /// plus the variable of the nearest SDT ancestor. Any other Source throws
        /// NotImplementedException.
        /// </summary>
        private string GetAttributeValue()
        {
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    return "&" + GetVariableNameFromId("Variable");
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return Attribute.GetName(FormDesignerPart.Model);
                case DynamicLayoutVariableSourceEnum.SDT:
                    var parent = CommonHelpers.GetParentSDTNode(this);
                    return "&" + GetVariableSDT(parent);
            }
            throw new NotImplementedException(Message.LayoutVariableSourceNotSupported);
        }

        /// <summary>
        /// Si es un grid, retorna GridSDTVariableName, de lo contrario GetSDTVariableName
        /// </summary>
        /// <param name="baseDesignerNode"></param>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            // Any node that is not a BaseGridNode is treated as a LayoutContentNode.
            if (baseDesignerNode is BaseGridNode)
                return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
            return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
        }

        #region "IVariablesGenerator"

        /// <summary>
        /// Maps the slot definition's template variable (taken from varDefinition, not from this
        /// node) to this node's real value. For example, definition variable "Name", SDT variable
        /// "Order" and FieldSpecifier "Customer.Name" inside a grid map "&amp;Name" to
        /// "&amp;Order.CurrentItem.Customer.Name"; outside a grid the ".CurrentItem" part is left
        /// out. Dictionary.Add throws ArgumentException when a key is already present.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                // Mappings are skipped only for optional slots that are excluded, the same rule
                // ApplyTransformation uses to remove nodes.
                if (!varDefinition.Optional || Include)
                {
                    if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
                    else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode parentSdtNode = CommonHelpers.GetParentSDTNode(this);
                        string value = "&" + GetVariableSDT(parentSdtNode);
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), value + ".CurrentItem." + FieldSpecifier);
                        }
                        else
                        {
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), value + "." + FieldSpecifier);

                        }
                        // SDT slots also record the SDT layout control name, so later steps can
                        // address the field as a control.
                        varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), base.GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        /// <summary>
        /// A lazy iterator that yields up to three variables, each tagged with its VariableDef id.
        /// Only variable sources declare the main variable, because attribute and SDT sources bind
        /// to existing data.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutVariableNode layoutVariableNode = this;
            if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);
                layoutVariableNode.DefineVariableBasedOnBasedOnReference(variable);
                yield return new FormVariable(variable, "Variable");
            }

            if (layoutVariableNode.GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varPart);
                // The row-selection variable copies its type from the source: the attribute
                // itself, the BasedOn reference, or the SDT item.
                if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    rowSelectionVariable.AttributeBasedOn = KBObject.Get(layoutVariableNode.FormDesignerPart.Model, layoutVariableNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
                    layoutVariableNode.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
                else if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.SDT)
                    layoutVariableNode.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            BaseGridNode gridNode = layoutVariableNode.GetParent<BaseGridNode>();
            // A summary variable is created only when the enclosing grid includes this item in its
            // selection summary; it is typed the same way as the row-selection variable.
            if (gridNode != null && gridNode.ContainsGridItemInSummary(layoutVariableNode))
            {
                Variable selectionVariable = new Variable(varPart);
                if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    selectionVariable.AttributeBasedOn = KBObject.Get(layoutVariableNode.FormDesignerPart.Model, layoutVariableNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
                    layoutVariableNode.DefineVariableBasedOnBasedOnReference(selectionVariable);
                else if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.SDT)
                    layoutVariableNode.DefineVariableBasedOnBasedOnSDTITem(selectionVariable);
                yield return new FormVariable(selectionVariable, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// A domain reference sets DomainBasedOn; any other kind is loaded as an Attribute, and a
        /// non-attribute object becomes null through the as-cast.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
        {
            if (BasedOn.BasedOn == BasedOnType.Domain)
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            else
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
        }
        public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            // The SDT item is found by following FieldSpecifier through the referenced SDT, and
            // its type is then copied onto the variable.
            SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Lets the slot definition pick an attribute from the data source candidates, then stores
        /// it in the property that matches the current Source and uses its name as the candidate
        /// internal name. A primary key choice marks SelectedKey. The grid flags are only ever set
        /// to true here, never cleared.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
           varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out AbstractAttribute att, out bool isPrimaryKey);

            if (att != null)
            {
                CandidateInternalName = att.Name;
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        Field = att.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        BasedOn = att.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // An attribute source stores a new reference built from the chosen
                        // attribute's BasedOn key.
                        Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        break;
                }
                if (isPrimaryKey)
                    SelectedKey = true;   
            }

            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null)
            {
                if (grid.BaseTrn != null)
                    LoadFromAttribute = true;
                if (grid.DataProvider != null)
                    LoadFromDataProvider = true;
            }
        }

        public string GetColumnFiltersSectionControlName()
        {
            return GetControlNameFromId("ColumnsFilterSection");
        }

        /// <summary>
        /// Same value as VariableName, the name resolved from the "Variable" template.
        /// </summary>
        public string GetEffectiveVariableName()
        {
            return VariableName;
        }

        /// <summary>
        /// A node will be included when Include is true or its slot definition is non-optional;
        /// with no matching definition the null-conditional gives null, which is not equal to
        /// false, so the result is false.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || ((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName))?.Optional == false;
        }

        /// <summary>
        /// Lookup order: a root node gives null with an empty level; a parent content based on an
        /// SDT gives that SDT with an empty level; otherwise a grid grandparent gives its GridSDT
        /// and LevelGridSDT. When none applies the result is null and levelSDT is null.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            var parentSdt = node.Parent as LayoutContentNode;
            if (parentSdt.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return (KBObjectReference)parentSdt.BasedOnSDT;
            }

            var gridNode = node.Parent.Parent as BaseGridNode;
            levelSDT = gridNode?.LevelGridSDT;
            if (gridNode != null)
                return gridNode.GridSDT;

            return null;
        }

        /// <summary>
        /// Returns null when the reference is null, cannot be resolved, or points to an object that
        /// is not an SDT.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject obj = objref.GetKBObject(FormDesignerPart.Model);
                if (obj != null && obj is Jalnora.Genexus.Common.Objects.SDT)
                    return (Jalnora.Genexus.Common.Objects.SDT)obj;
            }
            return null;
        }

        /// <summary>
        /// Walks the SDT structure along the dotted FieldSpecifier and inserts "Item(0)." before
        /// each segment read from a collection level. If root is a plain level holding collection
        /// level "Lines", "Lines.Qty" becomes "Lines.Item(0).Qty". Segment names match without
        /// regard to case; a missing segment throws WebPanelDesignerException.
        /// </summary>
        private string GetFieldSpecifier()
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
            SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
            string[] fields = FieldSpecifier.Split('.');

            StringBuilder fSpecBuilder = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem item = structurePart.Root;

            for (int i = 0; i < fields.Length; i++)
            {
                string field = fields[i];
                if (item is SDTLevel)
                {
                    SDTLevel level = (SDTLevel)item;
                    if (i > 0)
                        fSpecBuilder.Append(".");
                    if (level.IsCollection)
                        fSpecBuilder.Append("Item(0)." + field);
                    else
                        fSpecBuilder.Append(field);
                    var itemList = level.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
                    if (itemList.Count() <= 0)
                        throw new WebPanelDesignerException(string.Format(Message.SDTItemIsNotDefined, field, sdt.Name));
                    item = (ISDTStructureItem)itemList.ElementAt(0);
                    lastIndex = i;
                }
                else
                {
                    // A segment after a leaf item stops the walk and leaves lastIndex short of the
                    // last segment, so the method returns null.
                    break;
                }
            }

            // Succeeds only when the path ends on a leaf item; a path that ends on a level returns
            // null.
            if (!(item is SDTLevel) && lastIndex == fields.Length - 1)
                return fSpecBuilder.ToString();
            return null;
        }

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        #endregion

        #region IGridItem Members
        string IGridItem.InternalName
        {
            // Explicit implementation of the IGridItem name, passing through the node's
            // InternalName.
            get { return InternalName; }
        }

        #endregion

        #region IValidateNode Members

        bool Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode.IsValid()
        {
            // Explicit interface implementation that delegates to the node's own IsValid.
            return IsValid();
        }

        #endregion

        #region IGridItemSDTNode Members

        public ClassType Theme
        {
            // Grid items from this node always use the "Attribute_Grid" class, built fresh on each
            // read.
            get { return new ClassType(FormDesignerPart.Model, @"Attribute_Grid"); }
        }

        /// <summary>
        /// This item is always visible and is shown at all four screen sizes.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        public bool ShowInExtraSmall
        {
            get { return true; }
        }

        public bool ShowInSmall
        {
            get { return true; }
        }

        public bool ShowInMedium
        {
            get { return true; }
        }

        public bool ShowInLarge
        {
            get { return true; }
        }
        #endregion

        #region IGridItem Members

        /// <summary>
        /// This node never adds a column to a selected-items grid, so it has no selected or key
        /// variable names.
        /// </summary>
        public bool ShouldShowInSelectedGrid()
        {
            return false;
        }

        public string SelectedVariableName
        {
            get { return null; }
        }

        public string GridKeyVariableName
        {
            get { return null; }
        }

        /// <summary>
        /// True only when the variable is based on an attribute and LoadFromAttribute is set;
        /// attribute and SDT sources return false unless BasedOn is also set that way.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute == true);
        }

        public string VariableName
        {
            get { return GetVariableNameFromId("Variable"); }
        }

        /// <summary>
        /// Appends at most one assignment line to the load event code. In a data provider grid with
        /// LoadFromDataProvider the variable copies the field of the same name, for example
        /// "&amp;Price = &amp;Item.Price", where Item is the grid's "DataProviderSdtItem" variable.
        /// This check runs before the SDT check, so SDT sources can emit it too. Other
        /// attribute-based variables with LoadFromAttribute in other grid types get "&amp;Price =
        /// AttributeName".
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            Jalnora.Architecture.Common.Objects.KBObjectReference attributeReference;
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
            {
                sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + GetVariableNameFromId("Variable"));
                return;
            }
            if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                return;
            if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                attributeReference = new Jalnora.Architecture.Common.Objects.KBObjectReference(BasedOn.ObjKey);
                sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + attributeReference.GetName(FormDesignerPart.Model));
            } 
        }

        public eDBType DataType
        {
            get
            {
                // Taken from TypeInfo, so it follows the same per-Source resolution.
                return this.TypeInfo.Type;
            }
        }

        public ITypedObject TypeInfo
        {
            get
            {
                // Attribute and variable sources resolve their own typed object; any other Source
                // is treated as an SDT field and looked up by FieldSpecifier.
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    return BasedOn.GetTypedObject(FormDesignerPart.Model);
                return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            }
        }

        public string ValueExpression
        {
            get
            {
                // Attribute sources give the bare name and variable sources give "&Name". SDT
                // sources give "&GridSdt.CurrentItem.Leaf" using only the item's own name, not the
                // full FieldSpecifier path, and an empty string outside a grid.
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    return "&" + this.VariableName;
                SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                BaseGridNode parentGrid = GetParent<BaseGridNode>();
                if (parentGrid == null)
                    return string.Empty;
                return "&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
            }
        }

        public string EffectiveVarAttName
        {
            get
            {
                // SDT sources have no variable or attribute name of their own, so they yield an
                // empty string.
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                }
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return VariableName;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Always reports read-only, matching the read-only setting that ApplyTransformation writes
        /// for grid cells.
        /// </summary>
        public bool Readonly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// No aggregation is supported: there is no aggregation variable and the include mode is
        /// always None.
        /// </summary>
        public string AggregationVariableName
        {
            get { return null; }
        }

        public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.None;
        }
        #endregion
        #region "Load Help"
        public override int GetHelpPageId()
        {
            return 20899;
        }
        #endregion
    }
}
