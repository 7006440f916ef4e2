/*
 * Represents one slot of a dynamic layout in a web panel designer, bound to an attribute, a form
 * variable or an SDT field according to Source. Its settings live in the base node's property
 * store, and property defaults and visibility are answered through GetDefaultValue and
 * IsVisibleProperty, mostly from the parent content node and, when present, an enclosing grid. At
 * generation time the node looks up its matching definition slot by LayoutSlotName. It then
 * rewrites the layout XML and HTML form controls that the slot's XPath selects, fills name-mapping
 * dictionaries, declares the form variables it needs and emits Load-event initialization code. An
 * empty LayoutSlotName makes the transformation steps do nothing, and an optional slot with
 * Include off removes its controls instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

using KBModel = Artech.Architecture.Common.Objects.KBModel;
using Structure = Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    /// <summary>
    /// The ControlDef and VariableDef attributes declare the ids later resolved through
    /// GetControlNameFromId and GetVariableNameFromId ("SDTControlName", "ColumnsFilterSection",
    /// "Variable", "SelectionSummaryVariable", "RowSelectionVariable"), each with a name template
    /// built around {InternalName}. The IconDef keys are the names ImageName returns for attribute
    /// and variable slots that will not be shown.
    /// </summary>
    [ControlDef("SDTControlName", ControlType_Enum.SDTControl, ControlVisibilityType_Enum.BehaviorControl,
        "SDTLayoutVariable_{InternalName}",
        true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.BehaviorControl,
        "{InternalName}_ColumnsFilterSection",
        true)]
    [VariableDef("Variable", VariableVisibilityType_Enum.Form, "{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Form, "SelectionSummary_{InternalName}", true)]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Form, "S_{InternalName}", true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Caption shown in the designer tree: the bound source's name plus the slot in
        /// parentheses, or "(Invisible)" when no slot is set. For example, an SDT named Orders with
        /// FieldSpecifier Items.Amount in slot Title gives "Orders.Items.Amount (Title)", while an
        /// excluded node with no slot gives "Not Included (Invisible)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string Caption;

                if (!Include)
                {
                    Caption = "Not Included";
                }
                else
                {
                    switch (Source)
                    {
                        // Falls back to the literal "Attribute" until an attribute has been
                        // chosen.
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute != null)
                                Caption = (string)Attribute.GetName(this.FormDesignerPart.Model);
                            else
                                Caption = "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Both the SDT name and FieldSpecifier must be non-empty for the
                            // dotted form; otherwise the base caption is used.
                            if (SDT != null && !string.IsNullOrEmpty((string)SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                            {
                                Caption = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
                            }
                            else
                            {
                                Caption = base.InternalCaption;
                            }
                            break;
                        // Variable source, and any other value, shows InternalName.
                        default:
                            Caption = InternalName;
                            break;
                    }
                }

                // The slot suffix is appended in every branch, including the "Not Included" one.
                if (string.IsNullOrEmpty(LayoutSlotName) == false)
                    return Caption + " (" + LayoutSlotName + ")";
                else
                    return Caption + " (Invisible)";
            }
        }

		/// <summary>
		/// Attribute and variable icons switch to the "not included" icons when the node will not
		/// be included or has no slot; SDT-sourced nodes always show the SDT icon, whatever Include
		/// says.
		/// </summary>
		public override string ImageName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // WillBeIncluded is evaluated first, so it looks up the slot even when
                        // LayoutSlotName is empty.
                        if (WillBeIncluded() == true && !string.IsNullOrEmpty(LayoutSlotName))
                            return "Attribute";
                        return "NOT_INCLUDED_ATT";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    default:
                        if (WillBeIncluded() == true && !string.IsNullOrEmpty(LayoutSlotName))
                            return "Variable";
                        return "NOT_INCLUDED_VAR";
                }
            }
        }
        /// <summary>
        /// Name of the slot in the layout definition that this node fills; every lookup into the
        /// definition's children matches it against their InternalName.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Only matters for optional slots: a non-optional slot is treated as included regardless
        /// of this value, and IsVisibleProperty shows it just when the slot is optional or absent
        /// from the definition.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Chooses which group of properties applies; IsVisibleProperty hides the SDT, Variable and
        /// Attribute definitions that do not match, and the default comes from the parent content
        /// node's DefaultSource.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }
        /// <summary>
        /// Marks this column as part of a grid's selection key; its default is true when the bound
        /// attribute belongs to the primary key of the grid's base transaction.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [NodePropertyDefinition(NotNull = true)]
        [Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        [Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }
        /// <summary>
        /// Dotted path to the item inside the SDT, defaulted from Field and prefixed with the
        /// grid's level SDT path when there is one; for example, level Orders and Field Amount give
        /// Orders.Amount.
        /// </summary>
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [Category("SDT Definition")]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        [Category("Variable Definition")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a base transaction; ShouldLoadFromAttribute
        /// only honours it when BasedOn is attribute-based.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a data provider; read by
        /// AppendLoadEventInitializationCode for data provider grids.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }


        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Contributes no extra grid control properties; each call returns a new empty dictionary.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// True only inside a grid that asks for the new row selection and when the node's data
        /// type supports selection.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode parentGridNode = GetParent<BaseGridNode>();
                // Evaluating DataType resolves TypeInfo, so the bound attribute, BasedOn or SDT
                // item must be resolvable at this point.
                if (parentGridNode != null && parentGridNode.ShouldGenerateNewRowSelection())
                    return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
                return false;
            }
        }
        public string GridRowSelectionVariableName
        {
            get { return (string)this.GetVariableNameFromId("RowSelectionVariable"); }
        }
        public string SelectionSummaryVariableName
        {
            get { return (string)this.GetVariableNameFromId("SelectionSummaryVariable"); }
        }

        /// <summary>
        /// Visibility of each property in the grid is driven mostly by Source; names not listed
        /// here stay visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode parent = GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "BasedOn":
                case "VariableName":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "Include":
                    // The slot is looked up in the parent content node's definition; Include can
                    // be toggled only when the slot is optional or has no matching definition
                    // entry.
                    LayoutDefinitionVariableNode layoutNode = (LayoutDefinitionVariableNode)(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
                    return layoutNode == null || layoutNode.Optional;
                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                // SelectedKey is shown only inside a grid.
                case "SelectedKey":
                    return parent != null;
            }

            return true;
        }

        /// <summary>
        /// Supplies the default for one property; returns true only when a value was produced,
        /// otherwise false with value left null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            string sdtVar;
            value = null;
            switch (propertyName)
            {
                case "SDT":
                    value = GetParentSDTAndLevel(this, out sdtVar);
                    return value != null;
                // The boxed bool is never null, so LoadFromAttribute and LoadFromDataProvider
                // always report a default: false when there is no grid or the grid lacks a base
                // transaction or data provider.
                case "LoadFromAttribute":
                    BaseGridNode parent = GetParent<BaseGridNode>();
                    value = ((parent != null) && (parent.BaseTrn != null));
                    return value != null;
                case "LoadFromDataProvider":
                    parent = GetParent<BaseGridNode>();
                    value = ((parent != null) && (parent.DataProvider != null));
                    return value != null;
                // GetParentSDTAndLevel may hand back null or an empty level; both cases leave
                // Field alone as the default.
                case "FieldSpecifier":
                    sdtVar = string.Empty;
                    GetParentSDTAndLevel(this, out sdtVar);
                    if (!string.IsNullOrEmpty(sdtVar))
                    {
                        value = sdtVar + "." + Field;
                    }
                    else
                    {
                        value = Field;
                    }
                    return value != null;
                // Source default is the parent content node's DefaultSource.
                case "Source":
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    return value != null;
                // Follows this node's current Source, while the attribute and variable details are
                // read from the supplied property bag; SDT nodes get no default.
                case "Description":
                    if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        value = GetDefaultDescriptionForAttribute(properties);
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        value = GetDefaultDescriptionForVariable(properties);
                    }
                    return value != null;
                // Only a positive default is given: true when the related attribute's name appears
                // among the root-level primary key attributes of the related transaction;
                // otherwise no default is reported.
                case "SelectedKey":
                    Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
                    Jalnora.Genexus.Common.Objects.Transaction relatedTrn = GetRelatedTransaction();
                    if (relatedAtt != null && relatedTrn != null)
                    {
                        if (relatedTrn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                        {
                            value = true;
                        }
                    }
                    return value != null;
            }
            return false;
        }

        /// <summary>
        /// Base transaction of the nearest LayoutGridNode ancestor, resolved in the designer's
        /// model; null outside such a grid or when the reference does not resolve to a transaction.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
        {
            LayoutGridNode grid = this.GetParent<LayoutGridNode>();
            if (grid != null && grid.BaseTrn != null)
            {
                return grid.BaseTrn.GetKBObject((KBModel)this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
            }
            return null;
        }

        /// <summary>
        /// Attribute this node stands for: the chosen attribute for Attribute source, or the
        /// attribute a variable is based on; null for SDT source, domain-based variables or
        /// unresolved references.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            DynamicLayoutVariableSourceEnum source = Source;
            if (source == DynamicLayoutVariableSourceEnum.Attribute)
            {
                KBObjectReference attReference = Attribute;
                return (attReference != null ? attReference.GetKBObject((KBModel)this.FormDesignerPart.Model) : null) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            if ((source == DynamicLayoutVariableSourceEnum.Variable) && (BasedOn != null) && (BasedOn.BasedOn == BasedOnType.Attribute))
            {
                return KBObject.Get((KBModel)this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            return null;
        }

        /// <summary>
        /// Uses the description resolver with the grid's transaction when an attribute is set;
        /// otherwise falls back to the singular form of InternalName taken from the bag.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attr = properties.GetPropertyValue<KBObjectReference>("Attribute");

            if (attr != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = attr.GetKBObject((KBModel)FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), attribute, true);
            }
            return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// Returns an empty string when the variable is neither attribute-based nor named. For a
        /// name, the regex inserts a space at each lower-to-upper case boundary, so a singular form
        /// such as OrderDate becomes "Order Date".
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object description = string.Empty;

            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get((KBModel)this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
                description = DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), attribute, true);
            }
            else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                description = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
            }
            return description;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            return this.ValidateDataSource(output);
        }

        /// <summary>
        /// Excluded optional slots skip validation entirely; every other node must have its
        /// source-specific setting. Each failure adds one error positioned on this node, naming the
        /// slot and the parent's caption, and validation stops at the first problem.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool mustValidate = true;
            if (!Include)
            {
                LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
                mustValidate = !node.Optional;
            }
            if (!mustValidate)
                return true;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    // The variable name must be non-empty and contain only ASCII letters, digits
                    // and underscores; for example, "Order_2" passes while "Order-2" fails.
                    if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (string.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Rewrites the layout XML controls that the slot's definition selects with its XPath. For
        /// an excluded optional slot the matching controls are removed; otherwise each gets its
        /// bound attribute or variable, a label caption from Description and, in grids and for
        /// SDTs, extra properties.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefnNode = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
            if (varDefnNode.Optional && !Include)
            {
                // Matches are copied into a list first, so removals happen only after the XPath
                // selection has been fully enumerated.
                List<XmlNode> unincludedNodes = new List<XmlNode>();
                foreach (XmlNode sdtControlReference in xml.SelectNodes(varDefnNode.VariableXpathSearchExpression))
                {
                    unincludedNodes.Add(sdtControlReference);
                }
                foreach (XmlNode sdtControlReference in unincludedNodes)
                {
                    XmlNode parent = sdtControlReference.ParentNode;
                    parent.RemoveChild(sdtControlReference);
                }
                return;
            }

            foreach (XmlNode sdtControlReference in xml.SelectNodes(varDefnNode.VariableXpathSearchExpression))
            {
                // Expects each matched control to already carry an "attribute" attribute, whereas
                // labelCaption is created on demand below.
                sdtControlReference.Attributes["attribute"].Value = GetAttributeValue();
                if (sdtControlReference.Attributes["labelCaption"] == null)
                {
                    XmlAttribute attName = xml.OwnerDocument.CreateAttribute("labelCaption");
                    sdtControlReference.Attributes.Append(attName);
                }
                sdtControlReference.Attributes["labelCaption"].Value = Description;
                // A grid grandparent means this content sits directly in a grid row, so the
                // control is made read-only and the SDT path takes the collection-item form built
                // by GetFieldSpecifier.
                if (this.Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(sdtControlReference, "readonly", true.ToString());
                }
                // SDT controls also get this node's own SDT control name and the field path.
                if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(sdtControlReference, "controlName", (string)GetControlNameFromId("SDTControlName"));
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(sdtControlReference, "fieldSpecifier", GetFieldSpecifier());
                    }
                    else
                    {
                        WebLayoutHelper.SetProperty(sdtControlReference, "fieldSpecifier", FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Same transformation applied to the HTML form, using the definition's HTML XPath and the
        /// AttID, ReadOnly, ControlName and FieldSpecifier property names; no label caption is
        /// written here.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefnNode = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
            if (varDefnNode.Optional && !Include)
            {
                List<XmlNode> unincludedNodes = new List<XmlNode>();
                foreach (XmlNode sdtControlReference in htmlForm.SelectNodes(varDefnNode.VariableHTMLXpathSearchExpression))
                {
                    unincludedNodes.Add(sdtControlReference);
                }
                foreach (XmlNode sdtControlReference in unincludedNodes)
                {
                    XmlNode parent = sdtControlReference.ParentNode;
                    parent.RemoveChild(sdtControlReference);
                }
                return;
            }

            foreach (XmlNode sdtControlReference in htmlForm.SelectNodes(varDefnNode.VariableHTMLXpathSearchExpression))
            {
                sdtControlReference.Attributes["AttID"].Value = GetAttributeValue();
                if (this.Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(sdtControlReference, "ReadOnly", "True");
                }
                if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(sdtControlReference, "ControlName", (string)GetControlNameFromId("SDTControlName"));
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(sdtControlReference, "FieldSpecifier", GetFieldSpecifier());
                    }
                    else
                    {
                        WebLayoutHelper.SetProperty(sdtControlReference, "FieldSpecifier", FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Value placed on a control: the attribute name as is, or a variable reference prefixed
        /// with "&amp;", either this node's own variable or the SDT variable of the nearest
        /// SDT-bearing ancestor. Any other source throws NotImplementedException.
        /// </summary>
        private string GetAttributeValue()
        {
            string value;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    value = (string)Attribute.GetName(FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    value = "&" + GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
                    value = "&" + GetVariableSDT(node);
                    break;
                default:
                    throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
            }
            return value;
        }

        /// <summary>
        /// Grid ancestors supply their grid SDT variable; any other node is treated as a
        /// LayoutContentNode.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                return (string)(baseDesignerNode as BaseGridNode).GridSDTVariableName();
            }
            else
            {
                return (string)(baseDesignerNode as LayoutContentNode).GetSDTVariableName();
            }
        }
        /// <summary>
        /// Records, keyed by "&amp;" plus the definition slot's variable name, what the generated
        /// code should use instead. Attribute and variable sources map to GetAttributeValue. SDT
        /// sources map to the SDT variable plus FieldSpecifier and also map the key to this node's
        /// SDT control name. Slotless nodes and excluded optional slots add nothing, and
        /// Dictionary.Add throws if a key is already present.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
                if (varNode.Optional && !Include)
                    return;

                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                    case DynamicLayoutVariableSourceEnum.Variable:
                        variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), GetAttributeValue());
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        BaseDesignerNode sdtCtrlNode = CommonHelpers.GetParentSDTNode(this);
                        string strBCExpression = "&" + GetVariableSDT(sdtCtrlNode);
                        // Inside a grid the field is read through the current row; if the grid SDT
                        // variable is named Orders and FieldSpecifier is Amount, the value is
                        // "&Orders.CurrentItem.Amount", and outside a grid it is "&Orders.Amount".
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), strBCExpression + ".CurrentItem." + FieldSpecifier);
                        }
                        else
                        {
                            variableNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), strBCExpression + "." + FieldSpecifier);
                        }
                        varAsControlNameMap.Add("&" + varNode.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
                        break;
                }
            }
        }

        /// <summary>
        /// Iterator, so nothing runs until it is enumerated. It yields up to three variables under
        /// the VariableDef ids: the node's own variable for Variable source, a row selection
        /// variable when GenerateRowSelectionVariable holds, and a selection summary variable when
        /// the grid lists this item in its summary.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);
                this.DefineVariableBasedOnBasedOnReference(variable);
                yield return new FormVariable(variable, "Variable");
            }

            if (this.GenerateRowSelectionVariable)
            {
                Variable variableRowSelection = new Variable(varPart);
                // The extra variables copy the type of the bound attribute, BasedOn reference or
                // SDT item, so they match the column they select or summarize.
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        variableRowSelection.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.DefineVariableBasedOnBasedOnReference(variableRowSelection);
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.DefineVariableBasedOnBasedOnSDTITem(variableRowSelection);
                        break;
                }

                yield return new FormVariable(variableRowSelection, "RowSelectionVariable");
            }

            BaseGridNode grid = GetParent<BaseGridNode>();
            // The summary variable exists only inside a grid that includes this item in its
            // summary.
            if ((grid != null) && grid.ContainsGridItemInSummary(this))
            {
                Variable variableSummary = new Variable(varPart);
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        variableSummary.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.DefineVariableBasedOnBasedOnReference(variableSummary);
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.DefineVariableBasedOnBasedOnSDTITem(variableSummary);
                        break;
                }
                yield return new FormVariable(variableSummary, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Anything not based on a domain is treated as an attribute reference; BasedOn must be set
        /// before calling.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            if (BasedOn.BasedOn != BasedOnType.Domain)
            {
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            else
            {
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
        }

        /// <summary>
        /// Finds the SDT item addressed by FieldSpecifier and lets the helper copy its type onto
        /// the variable.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        /// <summary>
        /// The definition slot picks the attribute that fits it from the supplied attributes. When
        /// one is chosen, it becomes the candidate internal name, fills the source-specific
        /// property, and sets SelectedKey if it is a key.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt,
            List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute att;
            bool isKey;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out isKey);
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
                        Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        break;
                }
                if (isKey)
                {
                    this.SelectedKey = true;
                }
            }
            // The grid load flags are set whenever the grid has a base transaction or data
            // provider, even if no attribute was chosen; true values already present are never
            // cleared here.
            BaseGridNode parent = GetParent<BaseGridNode>();
            if (parent != null)
            {
                if (parent.BaseTrn != null)
                {
                    LoadFromAttribute = true;
                }
                if (parent.DataProvider != null)
                {
                    LoadFromDataProvider = true;
                }
            }
        }

        /// <summary>
        /// Resolved name of the ColumnsFilterSection control declared on the class.
        /// </summary>
        public string GetColumnFiltersSectionControlName()
        {
            return (string)this.GetControlNameFromId("ColumnsFilterSection");
        }

        public string GetEffectiveVariableName()
        {
            return VariableName;
        }

        /// <summary>
        /// Included when Include is set or when the slot in the parent's definition is not
        /// optional.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName))).Optional;
        }


        #region For SDT join GridLevels

        /// <summary>
        /// Finds the SDT that feeds this node: the parent content node's BasedOnSDT with an empty
        /// level, else the grandparent grid's GridSDT with its LevelGridSDT as the level.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            // With no parent the level is an empty string; below, with no grid, it becomes null
            // and the result is null.
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            LayoutContentNode contentNode = node.Parent as LayoutContentNode;
            if (contentNode.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return contentNode.BasedOnSDT;
            }

            BaseGridNode grid = node.Parent.Parent as BaseGridNode;
            levelSDT = grid != null ? grid.LevelGridSDT : null;
            if (grid == null)
                return null;
            return grid.GridSDT;
        }

        #endregion

        #region When based on SDT

        /// <summary>
        /// Resolves the reference in the designer model, returning null when it is null, does not
        /// resolve, or points to something other than an SDT.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref == null)
                return null;

            KBObject obj = objref.GetKBObject(this.FormDesignerPart.Model);
            if (obj != null && obj is Jalnora.Genexus.Common.Objects.SDT)
            {
                return (Jalnora.Genexus.Common.Objects.SDT)obj;
            }
            return null;
        }

        /// <summary>
        /// Turns FieldSpecifier into a path that reaches into collections through their first
        /// element, walking the SDT structure one segment at a time. For example, with a collection
        /// root holding a collection level Lines that contains Amount, "Lines.Amount" becomes
        /// "Item(0).Lines.Item(0).Amount".
        /// </summary>
        private string GetFieldSpecifier()
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(SDT);
            SDTStructurePart structSDT = sdt.Parts.Get<SDTStructurePart>();
            string[] fields = FieldSpecifier.Split('.');
            StringBuilder sb = new StringBuilder();
            int lastFound = 0;
            ISDTStructureItem it = structSDT.Root;

            // The walk continues only while the current item is a level, since plain items cannot
            // be descended into.
            for (int i = 0; i < fields.Length && it is SDTLevel; i++)
            {
                SDTLevel level = it as SDTLevel;
                string field = fields[i];
                if (i > 0)
                    sb.Append(".");

                if (level.IsCollection)
                {
                    sb.Append("Item(0)." + field);
                }
                else
                {
                    sb.Append(field);
                }

                // Segment names are matched case-insensitively, and the first match wins; an
                // unknown segment throws WebPanelDesignerException.
                IEnumerable<Structure.IStructureItem> items = level.Items.Where(item => item.Name.ToLowerInvariant() == field.ToLowerInvariant());
                if (items.Count() <= 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
                }
                it = (ISDTStructureItem)items.ElementAt(0);
                lastFound = i;
            }

            // A path that ends on a level, or that stops at a plain item before its last segment,
            // yields null.
            if (it is SDTLevel)
                return null;
            if (lastFound == fields.Length - 1)
                return sb.ToString();
            return null;
        }

        #endregion

        #region IGridSDTVariableNode Members
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }
        #endregion

        #region Implement IGridItem
        /// <summary>
        /// The IGridItem answers here are fixed: the theme is the Attribute_Grid class, the item is
        /// visible at every screen size, and it is never shown in the selected grid, with no
        /// selected or key variable names.
        /// </summary>
        public ClassType Theme
        {
            get { return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
        }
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
        /// Loading from the attribute needs an attribute-based BasedOn and the LoadFromAttribute
        /// flag; EffectiveShouldLoadFromAttribute also rules it out for data provider grids.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
        }
        public string VariableName
        {
            get { return (string)this.GetVariableNameFromId("Variable"); }
        }
        public bool EffectiveShouldLoadFromAttribute(BaseGridNode.GridType_Enum gridType)
        {
            return ShouldLoadFromAttribute() && !(gridType == BaseGridNode.GridType_Enum.DataProviderGrid);
        }
        /// <summary>
        /// Emits Load-event lines into sb. A Variable-source node first resets its variable, to
        /// False for Boolean and with SetEmpty() otherwise. Example: with resolved name CustomerId,
        /// based on attribute CustomerId in a base-table grid, this gives
        /// "&amp;CustomerId.SetEmpty()" followed by "&amp;CustomerId = CustomerId".
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                if (DataType == eDBType.Boolean)
                    sb.AppendLine("&" + (string)GetVariableNameFromId("Variable") + " = False");
                else
                    sb.AppendLine("&" + (string)GetVariableNameFromId("Variable") + ".SetEmpty()");
            }

            switch (grid_type)
            {
                case BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered:
                case BaseGridNode.GridType_Enum.WithBaseTable:
                    if (EffectiveShouldLoadFromAttribute(grid_type))
                    {
                        // Grids with a base table or an inferred for-each assign the variable from
                        // the based-on attribute's name.
                        KBObjectReference basedOnReference = new KBObjectReference(this.BasedOn.ObjKey);
                        sb.AppendLine("&" + (string)GetVariableNameFromId("Variable") + " = " + basedOnReference.GetName(this.FormDesignerPart.Model));
                    }
                    break;
                case BaseGridNode.GridType_Enum.DataProviderGrid:
                    if (LoadFromDataProvider)
                    {
                        // Data provider grids copy the member with the same variable name from the
                        // grid's data provider item variable.
                        sb.AppendLine("&" + (string)GetVariableNameFromId("Variable") + " = &" + (string)gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + (string)GetVariableNameFromId("Variable"));
                    }
                    break;
            }
        }

        #endregion
        public bool IsBasedOnAttribute()
        {
            return AttributeBasedOn() != null;
        }

        /// <summary>
        /// Key of the attribute behind BasedOn, or null when BasedOn is missing or not
        /// attribute-based; Source is not consulted, so an Attribute-source node is not counted
        /// here.
        /// </summary>
        public EntityKey AttributeBasedOn()
        {
            if ((BasedOn != null) && (BasedOn.BasedOn == BasedOnType.Attribute))
            {
                return BasedOn.ObjKey;
            }
            return null;
        }

        /// <summary>
        /// Type taken from TypeInfo, which resolves the bound attribute, the BasedOn typed object,
        /// or, for any other source, the SDT item addressed by FieldSpecifier.
        /// </summary>
        public eDBType DataType
        {
            get { return TypeInfo.Type; }
        }
        public ITypedObject TypeInfo
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return (ITypedObject)BasedOn.GetTypedObject(this.FormDesignerPart.Model);
                    default:
                        return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                }
            }
        }
        /// <summary>
        /// Expression that reads the value: the attribute name, "&amp;" plus the variable name, or,
        /// for SDT sources inside a grid, "&amp;" plus the grid's SDT variable, ".CurrentItem." and
        /// the SDT item's own name; an SDT source outside a grid gives an empty string.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                SDTItem sdtItem;
                BaseGridNode parentGrid;
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return "&" + VariableName;
                    default:
                        sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                        parentGrid = GetParent<BaseGridNode>();
                        if (parentGrid != null)
                        {
                            return "&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
                        }
                        else
                        {
                            return string.Empty;
                        }
                }
            }
        }

        /// <summary>
        /// Column name: the attribute name or the variable name; SDT sources give an empty string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return VariableName;
                    default:
                        return string.Empty;
                }
            }
        }

        #region Grid Node

        /// <summary>
        /// Columns produced by this node are always read-only and carry no aggregation variable or
        /// aggregation.
        /// </summary>
        public bool Readonly
        {
            get { return true; }
        }

        public string AggregationVariableName
        {
            get { return null; }
        }

        public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.None;
        }

        #endregion


        #region INodeHasHelpPage Members

        public override int GetHelpPageId()
        {
            return 20899;
        }

        #endregion

        #region IGridItem Members

        /// <summary>
        /// Explicit interface member exposing the node's InternalName to grid code.
        /// </summary>
        string IGridItem.InternalName
        {
            get { return InternalName; }
        }

        #endregion

        /// <summary>
        /// Explicit interface member forwarding to the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return IsValid();
        }

    }
}
