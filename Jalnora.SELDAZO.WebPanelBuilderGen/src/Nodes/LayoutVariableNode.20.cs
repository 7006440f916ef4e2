/*
 * Backs one slot of a dynamic layout whose value comes from an attribute, a variable or an SDT
 * field, chosen by Source. Every property reads and writes the node's property bag, with defaults
 * from GetDefaultValue and property-grid visibility from IsVisibleProperty. During generation,
 * ApplyTransformation and ApplyTransformationToHtmlForm rewrite the template nodes matched by the
 * slot's XPath, AddControlsToTransformationMap records name replacements, GetVariables yields the
 * variables to declare, and AppendLoadEventInitializationCode writes load-event assignments. Most
 * of these find the layout definition child whose InternalName equals LayoutSlotName and cast
 * Parent to LayoutContentNode. Grid behaviour depends on a BaseGridNode ancestor, and for items
 * directly inside a grid, on Parent.Parent.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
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
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here ("Variable", "RowSelectionVariable", "SelectionSummaryVariable",
    /// "SDTControlName", "ColumnsFilterSection") are the keys passed to GetVariableNameFromId and
    /// GetControlNameFromId below, and each name pattern contains {InternalName}. The
    /// NOT_INCLUDED_VAR and NOT_INCLUDED_ATT icon keys are the ones ImageName returns for slots
    /// that are left out.
    /// </summary>
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.GridSummaryOnly, "SelectionSummary_{InternalName}", true)]
    [VariableDef("Variable", VariableVisibilityType_Enum.GridSummaryOnly, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [ControlDef("SDTControlName", ControlType_Enum.OutputText, ControlVisibilityType_Enum.GridSummaryOnly, "SDTLayoutVariable_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.FilterSection, ControlVisibilityType_Enum.GridSummaryOnly, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.GridSummaryOnly, "S_{InternalName}", true)]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the tree caption from the source, then appends the slot in parentheses. For
        /// example, a Variable-source node with InternalName "CustomerName" in slot "Title" reads
        /// "CustomerName (Title)". The same node with Include false reads "Not Included (Title)". A
        /// node with no slot name ends in "(Invisible)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption;
                // This checks only Include and not whether the slot is optional. So a required
                // slot with Include false still gets the "Not Included" caption, even though
                // WillBeIncluded treats it as included.
                if (!Include)
                    caption = "Not Included";
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute != null)
                                caption = ((KBObjectReference)Attribute).GetName(FormDesignerPart.Model);
                            else
                                caption = "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            caption = InternalName;
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // All three of these are needed for the "Sdt.Field" form, for example
                            // "Customer.Name". If any is missing, the caption falls back to the
                            // base caption.
                            if (SDT != null && !string.IsNullOrEmpty(((KBObjectReference)SDT).GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                                caption = (string.Format("{0}.{1}", ((KBObjectReference)SDT).GetName(FormDesignerPart.Model), FieldSpecifier));
                            else
                                caption = base.InternalCaption;
                            break;
                        default:
                            caption = InternalName;
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(LayoutSlotName))
                    return caption + " (" + LayoutSlotName + ")";
                else
                    return caption + " (Invisible)";
            }
        }

        /// <summary>
        /// Chooses the tree icon. For Attribute and Variable sources, the not-included icon is
        /// shown when the slot is excluded or has no slot name. For the SDT source, "SDTVariable"
        /// is returned whatever the inclusion state.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (!WillBeIncluded())
                        {
                            return "NOT_INCLUDED_ATT";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(LayoutSlotName))
                            {
                                return "Attribute";
                            }
                            else
                            {
                                return "NOT_INCLUDED_ATT";
                            }
                        }

                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";

                    default:
                        if (!WillBeIncluded())
                        {
                            return "NOT_INCLUDED_VAR";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(LayoutSlotName))
                            {
                                return "Variable";
                            }
                            else
                            {
                                return "NOT_INCLUDED_VAR";
                            }
                        }
                }

            }
        }

        /// <summary>
        /// Names the layout definition slot this node fills. The property grid shows it as
        /// read-only. When it is empty, the transformation and mapping methods return without doing
        /// anything.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue("")]
        [NodePropertyDefinition()]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the matching slot definition is Optional.
        /// WillBeIncluded ignores the value for required slots.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Include
        {
            set
            {
                SetPropertyValue("Include", value);
            }
            get
            {
                return GetPropertyValue<bool>("Include");
            }
        }

        /// <summary>
        /// GetDefaultValue derives the default from the attribute or the based-on reference.
        /// ApplyTransformation writes the value into the labelCaption attribute.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            set
            {
                SetPropertyValue("Description", value);
            }
            get
            {
                return GetPropertyValue<string>("Description");
            }
        }

        /// <summary>
        /// The default is the parent LayoutContentNode's DefaultSource. Changing this value changes
        /// which of the source-specific properties below are shown and used.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            set
            {
                SetPropertyValue("Source", value);
            }
            get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
            }
        }

        /// <summary>
        /// Marks this column as part of the grid's selection key. The default is true only when the
        /// related attribute is in the primary key of the grid's base transaction.
        /// </summary>
        [System.ComponentModel.Description("Include In Selection Key")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool SelectedKey
        {
            set
            {
                SetPropertyValue("SelectedKey", value);
            }
            get
            {
                return GetPropertyValue<bool>("SelectedKey");
            }
        }

        /// <summary>
        /// The default comes from GetParentSDTAndLevel, which gives the owning grid's SDT when the
        /// content is based on an SDT.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [System.ComponentModel.ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
        public KBObjectReference SDT
        {
            set
            {
                SetPropertyValue("SDT", value);
            }
            get
            {
                return GetPropertyValue<KBObjectReference>("SDT");
            }
        }

        /// <summary>
        /// Plain field name. FieldSpecifier is derived from it by adding any grid level path in
        /// front.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            set
            {
                SetPropertyValue("Field", value);
            }
            get
            {
                return GetPropertyValue<string>("Field");
            }
        }

        /// <summary>
        /// Dotted path to the SDT item. For example, grid level "Lines" with Field "Amount" gives
        /// "Lines.Amount". With no level, it is just the Field.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
        {
            get
            {
                return GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                SetPropertyValue("FieldSpecifier", value);
            }
        }

        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Variable Definition")]
        [NodePropertyDefinition()]
        public BasedOnReference BasedOn
        {
            set
            {
                SetPropertyValue("BasedOn", value);
            }
            get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
        }

        /// <summary>
        /// Both this flag and LoadFromDataProvider default to true exactly when a BaseGridNode
        /// ancestor has a DataProvider. Otherwise they default to false.
        /// </summary>
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromAttribute
        {
            set
            {
                SetPropertyValue("LoadFromAttribute", value);
            }
            get
            {
                return GetPropertyValue<bool>("LoadFromAttribute");
            }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            set
            {
                SetPropertyValue("LoadFromDataProvider", value);
            }
            get
            {
                return GetPropertyValue<bool>("LoadFromDataProvider");
            }
        }

        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            set
            {
                SetPropertyValue("Attribute", value);
            }
            get
            {
                return GetPropertyValue<KBObjectReference>("Attribute");
            }
        }

        /// <summary>
        /// Returns a new empty dictionary on each call, so this node adds no extra grid control
        /// properties.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// True only under a BaseGridNode ancestor that asks for new row selection, and only when
        /// the value's data type supports selection.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode parent = GetParent<BaseGridNode>();
                // The conditions short-circuit, so DataType, which resolves TypeInfo, is evaluated
                // only after the parent checks pass.
                if (parent != null && parent.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
                    return true;

                return false;
            }
        }

        public string GridRowSelectionVariableName
        {
            get
            {
                return GetVariableNameFromId("RowSelectionVariable");
            }
        }

        public string SelectionSummaryVariableName
        {
            get
            {
                return GetVariableNameFromId("SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Shows each source-specific property only for its own source, so the property grid lists
        /// the Variable, Attribute or SDT group but not the others. Any property not listed here is
        /// always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "VariableName":
                case "BasedOn":
                case "LoadFromDataProvider":
                case "LoadFromAttribute":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                case "SDT":
                case "FieldSpecifier":
                case "Field":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                // Include is offered only when the slot definition is Optional. If no definition
                // matches LayoutSlotName, it stays visible.
                case "Include":
                    {
                        var layoutVar = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode)
                            .GetLayoutDefinitionUIElements().Children
                            .FirstOrDefault(n => (n.InternalName == LayoutSlotName));
                        if (layoutVar != null)
                            return layoutVar.Optional;
                        return true;
                    }

                // Selection keys only mean something inside a grid, so this property is hidden
                // elsewhere.
                case "SelectedKey":
                    {
                        var parent = GetParent<BaseGridNode>();
                        return parent != null;
                    }

                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true when it supplies a default in value. For the two LoadFrom flags, the boxed
        /// bool is never null, so those always return true, with false as a valid default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "SDT":
                    {
                        string levelSDT;
                        // Only the SDT reference is used here; the level path is ignored.
                        // FieldSpecifier calls the same method for the level instead.
                        value = GetParentSDTAndLevel(this, out levelSDT);
                        return value != null;
                    }

                case "LoadFromAttribute":
                    {
                        var grid = GetParent<BaseGridNode>();
                        value = ((grid != null) && (grid.DataProvider != null));
                        return value != null;
                    }

                case "LoadFromDataProvider":
                    {
                        var grid = GetParent<BaseGridNode>();
                        value = ((grid != null) && (grid.DataProvider != null));
                        return value != null;
                    }

                case "FieldSpecifier":
                    {
                        // The level can come back null when the grandparent is not a grid.
                        // IsNullOrEmpty then falls through to the bare Field.
                        string levelSDT = string.Empty;
                        GetParentSDTAndLevel(this, out levelSDT);
                        if (!string.IsNullOrEmpty(levelSDT))
                        {
                            value = levelSDT + "." + Field;
                        }
                        else
                        {
                            value = Field;
                        }

                        return value != null;
                    }

                // Leaves value null, which means no default, unless the related attribute's name
                // matches a primary-key attribute of the related transaction. Both must resolve.
                case "SelectedKey":
                    {
                        var relatedAtt = GetRelatedAttribute();
                        var trn = GetRelatedTransaction();
                        if (relatedAtt != null && trn != null && trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                            value = true;
                        return value != null;
                    }

                case "Source":
                    // Parent is expected to be a LayoutContentNode; this dereferences it directly.
                    value = (Parent as LayoutContentNode).DefaultSource;
                    return value != null;

                case "Description":
                    // The SDT source gets no default description, so value stays null and false is
                    // returned.
                    if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                        value = GetDefaultDescriptionForAttribute(properties);
                    else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                        value = GetDefaultDescriptionForVariable(properties);
                    return value != null;
            }
            return value != null;
        }

        /// <summary>
        /// Resolves the base transaction from the nearest LayoutGridNode ancestor. It returns null
        /// outside such a grid, when BaseTrn is unset, or when the object is not a Transaction.
        /// </summary>
        public Transaction GetRelatedTransaction()
        {
            var layoutGrid = GetParent<LayoutGridNode>();

            if (layoutGrid != null && layoutGrid.BaseTrn != null)
            {
                return ((KBObjectReference)layoutGrid.BaseTrn).GetKBObject(FormDesignerPart.Model) as Transaction;
            }

            return null;
        }

        /// <summary>
        /// Resolves the attribute this node stands for. A Variable source counts only when BasedOn
        /// points at an attribute, not a domain. The SDT source never has one.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        return ((KBObjectReference)Attribute).GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    }
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        if (BasedOn != null)
                        {
                            if (BasedOn.BasedOn == BasedOnType.Attribute)
                            {
                                return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                            }
                        }
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// Reads Attribute and InternalName from the passed property bag, not from this node's own
        /// getters. When an attribute is set, the description comes from DynamicDescriptionResolver
        /// in the context of the related transaction. Otherwise it is InternalName passed through
        /// Pluralizer.ToSingular.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            var refAttribute = properties.GetPropertyValue<KBObjectReference>("Attribute");

            if (refAttribute != null)
            {

                var att = ((KBObjectReference)refAttribute).GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
            }
            else
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// Uses the attribute description when the bag's BasedOn points at an attribute. Otherwise
        /// it uses InternalName, singularised and split into words. With no name, the result is an
        /// empty string, not null.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value = null;
            if ((properties.GetPropertyValue<BasedOnReference>("BasedOn") != null) && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
                value = DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
            }
            else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                // Puts a space at each lowercase-to-uppercase boundary. For example,
                // "InvoiceLineTotal" becomes "Invoice Line Total".
                value = System.Text.RegularExpressions.Regex.Replace((string)value, "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                value = string.Empty;
            }
            return value;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateDataSource(output);
        }

        /// <summary>
        /// Excluded optional slots always pass. Otherwise, the first missing setting for the
        /// current source adds one error at this node's position and returns false. Later checks
        /// are not run.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            if (!WillBeIncluded())
                return true;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
                            return false;
                        }
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
                            return false;
                        }
                        // Allows only letters, digits and underscores, and at least one character.
                        // "Customer_Name1" passes; "Customer-Name" or an empty name fails.
                        if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
                            return false;
                        }
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        if (string.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), new IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
                            return false;
                        }
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Rewrites the layout XML for this slot. It expects a slot definition to exist for a
        /// non-empty LayoutSlotName. An excluded optional slot has its matched nodes removed.
        /// Otherwise each matched node is bound to the attribute, variable or SDT expression and
        /// given the description as its label.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            var variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (variableNode.Optional && !Include)
            {
                // Matches are collected first and removed afterwards, so removal does not change
                // the node list while it is being enumerated.
                var nodesToRemove = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
                {
                    nodesToRemove.Add(node);
                }
                foreach (XmlNode node in nodesToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }
                return;
            }

            foreach (XmlNode node in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
            {
                var attributes = node.Attributes;

                // Each matched node must already have an "attribute" attribute; only its value is
                // replaced. The labelCaption attribute is created when it is missing.
                attributes["attribute"].Value = GetAttributeValue();

                if (attributes["labelCaption"] == null)
                {
                    var attr = xml.OwnerDocument.CreateAttribute("labelCaption");
                    attributes.Append(attr);
                }
                attributes["labelCaption"].Value = Description;

                // A grandparent grid means this is a grid cell, which is always rendered
                // read-only.
                if (Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                }

                if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));

                    // Grid cells need the collection-aware path from GetFieldSpecifier, for
                    // example "Item(0).Name". Free-standing SDT fields use the stored dotted
                    // FieldSpecifier as it is.
                    if (Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
                    }
                    else
                    {
                        WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// HTML-form version of ApplyTransformation. It uses the slot's HTML XPath and the property
        /// names AttID, ReadOnly, ControlName and FieldSpecifier. It does not set a label caption.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            var variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (variableNode.Optional && !Include)
            {
                var list = new List<XmlNode>();
                foreach (XmlNode node in htmlForm.SelectNodes(variableNode.VariableHTMLXpathSearchExpression))
                    list.Add(node);

                foreach (XmlNode node in list)
                    node.ParentNode.RemoveChild(node);
                return;
            }

            foreach (XmlNode node in htmlForm.SelectNodes(variableNode.VariableHTMLXpathSearchExpression))
            {
                // Matched HTML nodes must already have an AttID attribute; only its value is
                // replaced.
                node.Attributes["AttID"].Value = GetAttributeValue();

                if (Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
                }

                if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));

                    if (Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
                    }
                    else
                    {
                        WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
                    }
                }
            }

        }

        /// <summary>
        /// Returns the expression bound to the slot. For Attribute, it is the attribute name. For
        /// Variable, it is "&amp;" plus the generated variable name, for example
        /// "&amp;CustomerName". For SDT, it is "&amp;" plus the SDT variable of the nearest
        /// SDT-holding ancestor. Any other source throws NotImplementedException.
        /// </summary>
        private string GetAttributeValue()
        {
            string value;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    value = ((KBObjectReference)Attribute).GetName(FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    value = "&" + GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    var entity = CommonHelpers.GetParentSDTNode(this);
                    value = "&" + GetVariableSDT(entity);
                    break;
                default:
                    throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
            }
            return value;
        }

        /// <summary>
        /// A grid ancestor gives its grid SDT variable. Any other node is treated as a
        /// LayoutContentNode and asked for its SDT variable name.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
            }
            else
            {
                return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
            }
        }

        /// <summary>
        /// Maps the slot definition's own variable name, with an "&amp;" in front, to the
        /// expression this node supplies. The key comes from the definition node, not from this
        /// node. Dictionary.Add throws if the key is already present, so each slot must be mapped
        /// at most once per map. Excluded optional slots and unbound nodes add nothing.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                var variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (!variableNode.Optional || Include)
                {
                    if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        string attrValue = this.GetAttributeValue();
                        variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), attrValue);
                    }
                    else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        var parent = CommonHelpers.GetParentSDTNode(this);
                        string varName = "&" + GetVariableSDT(parent);
                        // For an SDT variable "GridSdt" and FieldSpecifier "Name", a grid cell
                        // maps to "&GridSdt.CurrentItem.Name" and a free-standing field maps to
                        // "&GridSdt.Name".
                        if (this.Parent.Parent is BaseGridNode) // grid item
                            variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), varName + ".CurrentItem." + FieldSpecifier);
                        else
                        {
                            variableNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), varName + "." + FieldSpecifier);
                        }

                        // Only SDT fields get a control-name mapping, because they render through
                        // the SDTControlName control.
                        varAsControlNameMap.Add("&" + variableNode.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        /// <summary>
        /// Iterator that yields up to three variables, each tagged with its VariableDef id. A
        /// Variable source yields the main "Variable". The row-selection variable is yielded when
        /// GenerateRowSelectionVariable is true. The selection-summary variable is yielded when the
        /// grid summary contains this item. Nothing runs until the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutVariableNode attributeOrVariableNode = this;

            if (attributeOrVariableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable var = new Variable(varPart);
                attributeOrVariableNode.DefineVariableBasedOnBasedOnReference(var);
                yield return new FormVariable(var, "Variable");
            }

            if (attributeOrVariableNode.GenerateRowSelectionVariable)
            {
                Variable var = new Variable(varPart);
                switch (attributeOrVariableNode.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        {
                            // The row-selection copy takes its type from the attribute itself,
                            // resolved by the reference's EntityKey.
                            var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, ((KBObjectReference)attributeOrVariableNode.Attribute).EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                            break;
                        }
                    case DynamicLayoutVariableSourceEnum.Variable:
                        {
                            attributeOrVariableNode.DefineVariableBasedOnBasedOnReference(var);
                            break;
                        }
                    case DynamicLayoutVariableSourceEnum.SDT:
                        {
                            attributeOrVariableNode.DefineVariableBasedOnBasedOnSDTITem(var);
                            break;
                        }
                }
                yield return new FormVariable(var, "RowSelectionVariable");
            }

            BaseGridNode boGridNode = attributeOrVariableNode.GetParent<BaseGridNode>();

            if (boGridNode != null)
            {
                // Only grids that list this item in their summary need the summary variable.
                if (boGridNode.ContainsGridItemInSummary((IGridItem)attributeOrVariableNode))
                {
                    Variable var = new Variable(varPart);
                    switch (attributeOrVariableNode.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            {
                                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, ((KBObjectReference)attributeOrVariableNode.Attribute).EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                                break;
                            }

                        case DynamicLayoutVariableSourceEnum.Variable:
                            {
                                attributeOrVariableNode.DefineVariableBasedOnBasedOnReference(var);
                                break;
                            }
                        case DynamicLayoutVariableSourceEnum.SDT:
                            {
                                attributeOrVariableNode.DefineVariableBasedOnBasedOnSDTITem(var);
                                break;
                            }
                    }
                    yield return new FormVariable(var, "SelectionSummaryVariable");
                }
            }
        }

        /// <summary>
        /// Types the variable from BasedOn: a domain when BasedOn is a domain, otherwise an
        /// attribute. BasedOn must be non-null.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            if (BasedOn.BasedOn == BasedOnType.Domain)
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            else
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
        }

        /// <summary>
        /// Resolves the SDT item at FieldSpecifier and lets EDBTypeHelper copy its type onto the
        /// variable.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            var sdt = GetSDTFromReference(SDT);
            var sdtItem = CommonHelpers.GetSDTItem(sdt, FieldSpecifier);

            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        /// <summary>
        /// Lets the slot definition pick an attribute from the data source's keys and candidates.
        /// It then stores that choice in the property that belongs to the current Source, and marks
        /// the node as a selection key when the pick is a key. The grid flags below are only ever
        /// set to true here, never cleared.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute att;
            bool isKey;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out isKey);
            if (att != null)
            {
                // The chosen attribute's name also becomes the candidate internal name, whatever
                // the source.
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
                    SelectedKey = true;
            }

            BaseGridNode parent = GetParent<BaseGridNode>();
            if (parent != null)
            {
                if (parent.BaseTrn != (KBObjectReference)null)
                    LoadFromAttribute = true;
                if (parent.DataProvider != (KBObjectReference)null)
                    LoadFromDataProvider = true;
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
        /// True when Include is set or the slot is required. It expects a slot definition to exist
        /// for LayoutSlotName, because Optional is read from the lookup result directly.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                    .FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
        }

        /// <summary>
        /// Returns the SDT reference that feeds this node, and through levelSDT the level path
        /// inside it. It returns null with an empty level when the node has no parent. When the
        /// content is SDT-based, both come from the grandparent grid. A non-grid grandparent gives
        /// null for both.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (((BaseDesignerNode)node.Parent) == null)
            {
                levelSDT = string.Empty; return null;
            }

            LayoutContentNode contentNode = ((BaseDesignerNode)node.Parent) as LayoutContentNode;

            if (contentNode.BasedOnSDT != null)
            {
                var gridNode = ((BaseDesignerNode)((BaseDesignerNode)node.Parent).Parent) as BaseGridNode;
                levelSDT = gridNode?.LevelGridSDT;
                if (gridNode == null)
                {
                    return null;
                }

                return gridNode.GridSDT;
            }
            else
            {
                levelSDT = string.Empty;
                return contentNode.BasedOnSDT;
            }
        }

        /// <summary>
        /// Returns null for a null reference or for an object that is not an SDT.
        /// </summary>
        public SDT GetSDTFromReference(KBObjectReference objref)
        {

            KBObject sdtObj = null;

            if (objref != null)
            {
                sdtObj = ((KBObjectReference)objref).GetKBObject(this.FormDesignerPart.Model);

                if (sdtObj != null && sdtObj is SDT)
                    return (SDT)sdtObj;
            }

            return null;
        }

        /// <summary>
        /// Turns the dotted FieldSpecifier into a path for use inside a grid, walking the SDT
        /// structure one segment at a time. Each segment read at a collection level gets "Item(0)."
        /// in front of it. Names match without regard to case, and an unknown segment throws
        /// WebPanelDesignerException. The path is returned only when the walk reaches a non-level
        /// item on the last segment; otherwise the result is null.
        /// </summary>
        private string GetFieldSpecifier()
        {
            SDT sdt = GetSDTFromReference(this.SDT);
            SDTStructurePart structSdt = sdt.Parts.Get<SDTStructurePart>();

            string[] fields = FieldSpecifier.Split('.');

            StringBuilder sb = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem level = structSdt.Root;

            for (int i = 0; i < fields.Length && level is SDTLevel; i++)
            {
                SDTLevel sdtLevel = level as SDTLevel;
                string field = fields[i];

                if (i > 0)
                    sb.Append(".");

                // For example, "Lines.Amount" with a plain root and a collection level "Lines"
                // builds "Lines" first, then ".Item(0).Amount", giving "Lines.Item(0).Amount".
                if (sdtLevel.IsCollection)
                {
                    sb.Append("Item(0)." + field);
                }
                else
                {
                    sb.Append(field);
                }

                var it = from it2 in sdtLevel.Items
                         where it2.Name.ToLowerInvariant() == field.ToLowerInvariant()
                         select it2;

                if (it.Count() > 0)
                {
                    level = (ISDTStructureItem)it.ElementAt(0);
                }
                else
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));
                }

                // The loop stops early once level is no longer an SDTLevel. lastIndex therefore
                // shows whether every segment was consumed before a leaf was reached.
                lastIndex = i;
            }

            if (level is SDTLevel)
                return null;

            if (lastIndex == fields.Length - 1)
                return sb.ToString();

            return null;
        }

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        /// <summary>
        /// Builds a new ClassType for the "Attribute_Grid" class on each read.
        /// </summary>
        public ClassType Theme
        {
            get
            {
                return new ClassType(FormDesignerPart.Model, "Attribute_Grid");
            }
        }

        /// <summary>
        /// This item is always visible and shows on every screen size. Each breakpoint flag below
        /// returns a fixed true.
        /// </summary>
        public bool Visible
        {
            get { return true; }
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
        /// Fixed values: this item never appears in the selected-items grid and exposes no selected
        /// or key variable name.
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
        /// True only for a variable based on an attribute whose LoadFromAttribute flag is set.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
        }

        public string VariableName
        {
            get { return GetVariableNameFromId("Variable"); }
        }

        /// <summary>
        /// Appends at most one load-event line for this cell. For a data-provider grid with
        /// LoadFromDataProvider set, it copies the field from the grid's data-provider item. For
        /// example, this variable "Total" and item variable "Item" give "&amp;Total =
        /// &amp;Item.Total". SDT cells get nothing, since they bind straight to the SDT.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("Variable"), " = &", gridNode.GetVariableNameFromId("DataProviderSdtItem"), ".", GetVariableNameFromId("Variable")));
                return;
            }

            if (Source == DynamicLayoutVariableSourceEnum.SDT)
                return;

            // Only emitted when BasedOn is set; reached for the Attribute source as well, where BasedOn
            // may be null.
            if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                // Writes, for example, "&Total = InvoiceTotal" when BasedOn refers to the
                // attribute InvoiceTotal.
                KBObjectReference att = new KBObjectReference(BasedOn.ObjKey);
                sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + att.GetName(FormDesignerPart.Model));
            }
        }

        public Jalnora.Genexus.Common.eDBType DataType
        {
            get
            {
                return TypeInfo.Type;
            }
        }

        /// <summary>
        /// Resolves the typed object from Source. Attribute resolves the reference, and Variable
        /// asks BasedOn. Any other source, including SDT, looks up the SDT item at FieldSpecifier.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return ((KBObjectReference)Attribute).GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    return BasedOn.GetTypedObject(FormDesignerPart.Model);
                else
                {
                    var sdt = GetSDTFromReference(SDT);

                    var sdtItem = CommonHelpers.GetSDTItem(sdt, FieldSpecifier);
                    return sdtItem;
                }
            }
        }

        /// <summary>
        /// SDT cells are read as "&amp;" plus the grid's SDT variable, then ".CurrentItem.", then
        /// the item name, for example "&amp;GridSdt.CurrentItem.Amount". Only the final item's name
        /// is used, not the full FieldSpecifier. Outside a grid, an SDT value has no expression and
        /// the result is empty.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return (((KBObjectReference)Attribute).GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;

                if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    return "&" + VariableName;

                var sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                var parent = GetParent<BaseGridNode>();
                if (parent != null)
                {
                    return string.Concat("&", parent.GetVariableNameFromId("SDTVariable"), ".CurrentItem.", sdtItem.Name);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// An SDT source, or any other source, has no name here and returns an empty string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:

                        return (((KBObjectReference)Attribute).GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return VariableName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Grid cells from this node are always read-only and never aggregated.
        /// </summary>
        public bool Readonly
        {
            get { return true; }
        }

        public string AggregationVariableName
        {
            get { return null; }
        }

        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.None;
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// Explicit IGridItem implementation that exposes the node's InternalName.
        /// </summary>
        string IGridItem.InternalName
        {
            get { return InternalName; }
        }

        /// <summary>
        /// Explicit IValidateNode implementation that forwards to the base IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return IsValid();
        }
    }
}
