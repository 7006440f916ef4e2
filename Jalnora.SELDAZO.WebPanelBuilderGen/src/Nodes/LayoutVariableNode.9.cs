    /*
     * Represents one slot of a dynamic layout, filled from a plain variable, a knowledge base
     * attribute or a field of an SDT, as chosen by Source. The values in the node's property bag
     * drive the designer caption, the icon, the default values, which properties are shown and
     * validation. Several members find the slot's definition by matching LayoutSlotName against
     * the InternalName of the children returned by the parent LayoutContentNode's
     * GetLayoutDefinitionUIElements. When output is built, ApplyTransformation and
     * ApplyTransformationToHtmlForm rewrite the layout nodes that the slot definition's XPath
     * selects, and AddControlsToTransformationMap records name substitutions. GetVariables yields
     * the variables the node needs, and the grid members depend on a BaseGridNode ancestor.
     */
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.UI.Framework.Services;
    using Jalnora.Common.Diagnostics;
    using Jalnora.Common.Helpers;
    using Jalnora.Common.Helpers.Language;
    using Jalnora.Common.Properties;
    using Jalnora.GXplorer.Common;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Parts.SDT;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Attributes;
    using Jalnora.SELDAZO.ObjectDesigner.DataBrowser;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.Udm.Framework;
    using LanviRa.Resources;
    using LanviRa.Utils;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.Common.Location;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.Architecture.Common.Utils;

    #endregion

    namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
    {
        /// <summary>
        /// The attributes declare the ids later passed to GetVariableNameFromId and
        /// GetControlNameFromId (Variable, RowSelectionVariable, SelectionSummaryVariable,
        /// SDTControlName, ColumnsFilterSection), each with a name pattern; with InternalName Price
        /// the RowSelectionVariable pattern reads S_Price. The two IconDef keys are the names
        /// ImageName returns for slots that will not be shown.
        /// </summary>
        [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true,
            CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
        [VariableDef("Variable", VariableVisibilityType_Enum.Always, "{InternalName}", true)]
        [ControlDef("ColumnsFilterSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
        [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
        [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
        [ControlDef("SDTControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "SDTLayoutVariable_{InternalName}", true)]
        [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
        [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
        internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
        {
            /// <summary>
            /// Builds the caption from two parts: a body chosen by Include and Source, then a
            /// suffix with the slot name or "(Invisible)" when there is no slot. An attribute node
            /// bound to CustomerName in slot Title reads "CustomerName (Title)", and an excluded
            /// node with no slot reads "Not Included (Invisible)".
            /// </summary>
            public override string InternalCaption
            {
                get
                {
                    string caption;
                    if (!Include)
                    {
                        caption = "Not Included";
                    }
                    else
                    {
                        DynamicLayoutVariableSourceEnum source = Source;
                        switch (source)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                caption = "Attribute";
                                // Keeps the plain word "Attribute" while no attribute has been
                                // picked yet.
                                if (Attribute != null)
                                    caption = (string)Attribute.GetName(FormDesignerPart.Model);
                                break;
                            case DynamicLayoutVariableSourceEnum.SDT:
                                // Falls back to the base caption unless the SDT reference, its
                                // name and FieldSpecifier are all present; otherwise the caption
                                // reads like "Order.Lines.Qty".
                                if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
                                    caption = base.InternalCaption;
                                else
                                    caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), this.FieldSpecifier);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                            // Variable and any other Source value use the node's own InternalName.
                            default:
                                caption = this.InternalName;
                                break;
                        }
                    }

                    if (!string.IsNullOrEmpty(LayoutSlotName))
                        return $"{caption} ({LayoutSlotName})";
                    else
                        return $"{caption} (Invisible)";
                }
            }

            /// <summary>
            /// SDT nodes show the SDT icon whatever their inclusion. Attribute and variable nodes
            /// show their normal icon only when WillBeIncluded holds and a slot name is set, and
            /// the "not included" icon otherwise.
            /// </summary>
            public override string ImageName
            {
                get
                {
                    var source = Source;
                    switch (source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
                                return "Attribute";
                            return "NOT_INCLUDED_ATT";
                        case DynamicLayoutVariableSourceEnum.SDT:
                            return "SDTVariable";
                        default:
                            if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
                                return "Variable";
                            return "NOT_INCLUDED_VAR";
                    }
                }
            }

            /// <summary>
            /// Key that ties this node to a child of the layout definition by InternalName; when it
            /// is empty, ApplyTransformation, ApplyTransformationToHtmlForm and
            /// AddControlsToTransformationMap do nothing.
            /// </summary>
            [NodePropertyDefinition(), ReadOnly(true), DefaultValue("")]
            public string LayoutSlotName
            {
                get { return GetPropertyValue<string>("LayoutSlotName"); }
                set { SetPropertyValue("LayoutSlotName", value); }
            }
            /// <summary>
            /// Whether the slot is filled. IsVisibleProperty shows it only for slots whose
            /// definition is Optional, and ValidateDataSource and WillBeIncluded treat a false
            /// value on a mandatory slot as still included.
            /// </summary>
            [NodePropertyDefinition(), DefaultValue(true), BaseDesignerNodeVisibleResolver("LayoutSlotName")]
            public bool Include
            {
                get { return GetPropertyValue<bool>("Include"); }
                set { SetPropertyValue("Include", value); }
            }
            /// <summary>
            /// Default comes from GetDefaultValue, built from the attribute or BasedOn reference;
            /// ApplyTransformation writes it into the labelCaption attribute.
            /// </summary>
            [NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
            public string Description
            {
                get { return GetPropertyValue<string>("Description"); }
                set { SetPropertyValue("Description", value); }
            }

            /// <summary>
            /// Default is the parent LayoutContentNode's DefaultSource. It picks which property
            /// group is visible, how the value expression is built and which validation rule
            /// applies.
            /// </summary>
            [NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
            public DynamicLayoutVariableSourceEnum Source
            {
                get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
                set { SetPropertyValue("Source", value); }
            }

            /// <summary>
            /// Default is true only when the related attribute is in the primary key of the related
            /// transaction's root level; the property is shown only inside a grid.
            /// </summary>
            [NodePropertyDefinition(), Description("Include In Selection Key"), BaseDesignerNodeDefaultValueResolver("")]
            public bool SelectedKey
            {
                get { return GetPropertyValue<bool>("SelectedKey"); }
                set { SetPropertyValue("SelectedKey", value); }
            }

            #region SDT Col Definition Properties
            /// <summary>
            /// Default is found by GetParentSDTAndLevel: the parent content node's BasedOnSDT, or
            /// else the grandparent grid's GridSDT.
            /// </summary>
            [NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("OnParentChange"),
            KBObjectReferenceSettings(typeof(SDT)),
            BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition"), ReadOnly(true)]
            public KBObjectReference SDT
            {
                get { return GetPropertyValue<KBObjectReference>("SDT"); }
                set { SetPropertyValue("SDT", value); }
            }

            [NodePropertyDefinition(NotNull = true),
            BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition")]
            public string Field
            {
                get { return GetPropertyValue<string>("Field"); }
                set { SetPropertyValue("Field", value); }
            }

            /// <summary>
            /// Default joins the parent SDT level and Field with a dot, so level Lines and Field
            /// Qty give "Lines.Qty"; GetFieldSpecifier and GetSDTItem walk this dotted path.
            /// </summary>
            [NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("Field"),
            BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition"), ReadOnly(true)]
            public string FieldSpecifier
            {
                get { return GetPropertyValue<string>("FieldSpecifier"); }
                set { SetPropertyValue("FieldSpecifier", value); }
            }
            #endregion

            #region Variable Col Definition Properties
            /// <summary>
            /// Required for variable sources by ValidateDataSource; a Domain reference types
            /// generated variables by domain and any other kind types them by attribute.
            /// </summary>
            [NodePropertyDefinition(),
            BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
            public BasedOnReference BasedOn
            {
                get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
                set { SetPropertyValue("BasedOn", value); }
            }

            /// <summary>
            /// Read by ShouldLoadFromAttribute and AppendLoadEventInitializationCode;
            /// InferPropertiesFromDatasource sets it when the grid has a base transaction.
            /// </summary>
            [NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("OnParentChange"),
            BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
            public bool LoadFromAttribute
            {
                get { return GetPropertyValue<bool>("LoadFromAttribute"); }
                set { SetPropertyValue("LoadFromAttribute", value); }
            }
            /// <summary>
            /// When true inside a data provider grid, the load event copies the value from the data
            /// provider item instead of from an attribute.
            /// </summary>
            [NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("OnParentChange"),
            BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
            public bool LoadFromDataProvider
            {
                get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
                set { SetPropertyValue("LoadFromDataProvider", value); }
            }
            #endregion

            #region Attribute Col Definition Properties

            /// <summary>
            /// Used only when Source is Attribute; ValidateDataSource reports an error when it is
            /// missing on an included slot.
            /// </summary>
            [NodePropertyDefinition(),
            KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false),
            BaseDesignerNodeVisibleResolver("Source"), Category("Attribute Definition")]
            public KBObjectReference Attribute
            {
                get { return GetPropertyValue<KBObjectReference>("Attribute"); }
                set { SetPropertyValue("Attribute", value); }
            }
            #endregion

            /// <summary>
            /// Returns a new empty dictionary on each call, so this node adds no extra grid control
            /// properties.
            /// </summary>
            public Dictionary<String, Object> GetPropertiesForGridControl()
            {
                return new Dictionary<String, Object>();
            }

            /// <summary>
            /// True only inside a BaseGridNode ancestor that asks for new row selection, and only
            /// when DataType is a type that selection supports. Reading DataType resolves TypeInfo,
            /// so the source's attribute, BasedOn or SDT field must be set by then.
            /// </summary>
            public bool GenerateRowSelectionVariable
            {
                get
                {
                    BaseGridNode grid = GetParent<BaseGridNode>();
                    if (grid != null && grid.ShouldGenerateNewRowSelection())
                    {
                        //Do not generate RowSelectionVariable for not supported Types
                        return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
                    }
                    return false;
                }
            }

            public string GridRowSelectionVariableName
            {
                get { return GetVariableNameFromId("RowSelectionVariable"); }
            }

            public string SelectionSummaryVariableName
            {
                get { return GetVariableNameFromId("SelectionSummaryVariable"); }
            }

            /// <summary>
            /// Maps each property name to a visibility rule; names not listed below, and an Include
            /// whose slot definition is not found, stay visible.
            /// </summary>
            public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
            {
                BaseGridNode grid = GetParent<BaseGridNode>();

                switch (propertyName)
                {
                    case "Include":
                        {
                            // The parent must be a LayoutContentNode and the matched definition
                            // child a LayoutDefinitionVariableNode for these casts to hold.
                            var parent = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode)
                                .GetLayoutDefinitionUIElements()
                                .Children
                                .FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                            if (parent != null)
                                return parent.Optional;
                        }
                        break;

                    case "SDT":
                    case "Field":
                    case "FieldSpecifier":
                        // The SDT group is shown only for SDT sources, and the next two groups
                        // only for their own source, so changing Source swaps the property set.
                        return Source == DynamicLayoutVariableSourceEnum.SDT;

                    case "BasedOn":
                    case "LoadFromAttribute":
                    case "LoadFromDataProvider":
                    case "VariableName":
                        return Source == DynamicLayoutVariableSourceEnum.Variable;

                    case "Attribute":
                        return Source == DynamicLayoutVariableSourceEnum.Attribute;

                    case "SelectedKey":
                        // SelectedKey is only meaningful for grid rows, so it is hidden when no
                        // BaseGridNode ancestor exists.
                        return grid != null;
                }

                return true;
            }

            /// <summary>Provides information about the default value of a property.</summary>
            public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
            {
                value = null;

                switch (propertyName)
                {
                    case "SDT":
                        // The level from the out parameter is not needed here; only the SDT
                        // reference is used.
                        value = GetParentSDTAndLevel(this, out string level);
                        break;

                    case "LoadFromAttribute":
                        {
                            var grid = GetParent<BaseGridNode>();
                            // True only when the node sits in a grid bound to a data provider;
                            // LoadFromDataProvider below uses the same test.
                            value = grid != null && grid.DataProvider != null;
                        }
                        break;

                    case "FieldSpecifier":
                        var fieldSdtpart = String.Empty;
                        // Level may come back empty or null; both mean the field stands on its
                        // own, otherwise it is prefixed as "level.Field".
                        GetParentSDTAndLevel(this, out fieldSdtpart);
                        if (string.IsNullOrEmpty(fieldSdtpart))
                            value = Field;
                        else
                            value = $"{fieldSdtpart}.{Field}";
                        break;

                    case "Source":
                        value = (this.Parent as LayoutContentNode).DefaultSource;
                        break;

                    case "Description":
                        var source = Source;
                        switch (source)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                value = GetDefaultDescriptionForAttribute(properties);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                value = GetDefaultDescriptionForVariable(properties);
                                break;
                        }
                        break;

                    case "LoadFromDataProvider":
                        {
                            var grid = GetParent<BaseGridNode>();
                            value = grid != null && grid.DataProvider != null;
                        }
                        break;

                    case "SelectedKey":
                        var relatedAtt = GetRelatedAttribute();
                        var relatedTrn = GetRelatedTransaction();
                        // Casts the transaction's root to TransactionLevel and matches primary key
                        // attributes by name against the related attribute.
                        if (relatedAtt != null && relatedTrn != null
                            && ((TransactionLevel)relatedTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                        {
                            value = true;
                        }
                        break;
                }

                return value != null;
            }

            /// <summary>
            /// Looks only at the nearest LayoutGridNode ancestor; returns null when there is none,
            /// when it has no BaseTrn, or when the resolved object is not a Transaction.
            /// </summary>
            public Transaction GetRelatedTransaction()
            {
                LayoutGridNode gridNode = GetParent<LayoutGridNode>();
                if (gridNode != null && gridNode.BaseTrn != null)
                {
                    return gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                }

                return null;
            }

            /// <summary>
            /// Resolves the attribute behind this node: for variables only when BasedOn points at
            /// an attribute, for attribute sources the picked Attribute; SDT sources return null.
            /// </summary>
            private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (BasedOn != null && BasedOn.BasedOn == Common.Types.BasedOnType.Attribute)
                        {
                            return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                        }

                        break;

                    case DynamicLayoutVariableSourceEnum.Attribute:
                        {
                            return Attribute?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        }
                }

                return null;
            }

            /// <summary>
            /// Reads from the property bag it is given rather than from this node, so defaults
            /// follow the values being edited. With no attribute picked, the default is the
            /// singular form of InternalName.
            /// </summary>
            private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
            {
                var att = properties.GetPropertyValue<KBObjectReference>("Attribute");

                if (att != null)
                {
                    var relatedAtt = att.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), relatedAtt, true);
                }
                else
                    return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }

            /// <summary>
            /// Prefers the attribute description when BasedOn is an attribute; an empty
            /// InternalName gives an empty text. Otherwise the singular InternalName is split at
            /// lower-to-upper case changes, so a singular name CustomerName becomes "Customer
            /// Name".
            /// </summary>
            private object GetDefaultDescriptionForVariable(IPropertyBag properties)
            {
                object value = null;

                var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                if (basedOn != null && basedOn.BasedOn == Common.Types.BasedOnType.Attribute)
                {
                    var relatedAtt = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                    value = DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), relatedAtt, true);
                }
                else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                {
                    value = string.Empty;
                }
                else
                {
                    value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                }

                return value;
            }

            /// <summary>Determines whether a node's properties are complete and do not contain any error and therefore should allow the validation of the node to happend.</summary>
            protected override bool InternalValidateData(OutputMessages output)
            {
                return ValidateDataSource(output);
            }

            /// <summary>
            /// Decides first whether the slot must be defined. An included node always must be; an
            /// excluded node must be only when its slot definition is found and is not Optional.
            /// Each error names the slot and the parent caption and points at this node.
            /// </summary>
            private bool ValidateDataSource(OutputMessages output)
            {
                bool mustBeDefined = true;
                if (!this.Include)
                {
                    var parent = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                    mustBeDefined = parent != null && !((LayoutDefinitionVariableNode)parent).Optional;
                }

                if (!mustBeDefined)
                    return true;

                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (this.BasedOn == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        // The generated variable name may hold only ASCII letters, digits and
                        // underscores, so Total_2 passes and Total-2 is reported.
                        if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;

                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;

                    case DynamicLayoutVariableSourceEnum.SDT:
                        if (String.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                }

                return true;
            }

            /// <summary>
            /// Rewrites the layout XML for this slot. It expects LayoutSlotName to match a child of
            /// layoutNode, since the looked-up definition is used without a null check.
            /// </summary>
            public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
            {
                if (!String.IsNullOrEmpty(LayoutSlotName))
                {
                    var variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                    //Optional and not included, just remove it here
                    if (variableNode.Optional && !this.Include)
                    {
                        // Matches are copied into a list first so that nodes are not removed while
                        // the XPath result is still being enumerated.
                        List<XmlNode> nodesToRemove = new List<XmlNode>();

                        foreach (XmlNode destinationNode in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
                        {
                            nodesToRemove.Add(destinationNode);
                        }

                        foreach (XmlNode node in nodesToRemove)
                        {
                            node.ParentNode.RemoveChild(node);
                        }

                        return;
                    }

                    foreach (XmlNode node in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
                    {
                        // Each matched node is expected to carry an attribute named attribute; it
                        // receives the value expression from GetAttributeValue.
                        var targetAttributeAttribute = node.Attributes["attribute"];
                        targetAttributeAttribute.Value = this.GetAttributeValue();

                        var labelCaptionAttribute = node.Attributes["labelCaption"];
                        // labelCaption is created when absent, so every matched node ends up with
                        // the Description as caption.
                        if (labelCaptionAttribute == null)
                        {
                            labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
                            node.Attributes.Append(labelCaptionAttribute);
                        }
                        labelCaptionAttribute.Value = Description;

                        // When the content node sits directly in a grid, the control is marked
                        // read-only.
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                        }

                        if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));

                            // Inside a grid the field path is rewritten through GetFieldSpecifier,
                            // which adds Item(0) for collection levels; outside a grid the stored
                            // FieldSpecifier is written unchanged.
                            if (this.Parent.Parent is BaseGridNode)
                            {
                                WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.GetFieldSpecifier());
                            }
                            else
                            {
                                WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
                            }
                        }
                    }
                }

            }

            /// <summary>
            /// Does for the HTML form what ApplyTransformation does for the layout XML, using the
            /// HTML XPath, the AttID attribute and capitalized property names, and it also expects
            /// the slot definition to exist.
            /// </summary>
            public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
            {
                if (!String.IsNullOrEmpty(LayoutSlotName))
                {
                    var variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                    //Optional and not included, just remove it here
                    if (variableNode.Optional && !this.Include)
                    {
                        List<XmlNode> nodesToRemove = new List<XmlNode>();

                        foreach (XmlNode destinationNode in htmlForm.SelectNodes(variableNode.VariableHTMLXpathSearchExpression))
                        {
                            nodesToRemove.Add(destinationNode);
                        }

                        foreach (XmlNode node in nodesToRemove)
                        {
                            node.ParentNode.RemoveChild(node);
                        }

                        return;
                    }

                    foreach (XmlNode node in htmlForm.SelectNodes(variableNode.VariableHTMLXpathSearchExpression))
                    {
                        // Each matched node is expected to carry AttID; no labelCaption is set in
                        // this form.
                        node.Attributes["AttID"].Value = this.GetAttributeValue();

                        if (this.Parent.Parent is BaseGridNode)
                        {
                            WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
                        }

                        if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));

                            if (this.Parent.Parent is BaseGridNode)
                            {
                                WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.GetFieldSpecifier());
                            }
                            else
                            {
                                WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Builds the expression that stands for this slot's value: "&amp;" plus the SDT
            /// variable of the nearest SDT node, "&amp;" plus the node's variable name such as
            /// "&amp;Price", or the bare attribute name. Any other Source throws
            /// NotImplementedException.
            /// </summary>
            private string GetAttributeValue()
            {
                string source = "";
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        BaseDesignerNode baseDesignerNode = CommonHelpers.GetParentSDTNode(this);
                        source = "&" + GetVariableSDT(baseDesignerNode);
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        source = "&" + GetVariableNameFromId("Variable");
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        source = (string)Attribute.GetName(FormDesignerPart.Model);
                        break;
                    default:
                        throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
                }

                return source;
            }

            /// <summary>
            /// A grid ancestor supplies its grid SDT variable; any other node is treated as a
            /// LayoutContentNode.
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
            /// Records, for included or mandatory slots, how the slot definition's placeholder
            /// variable is renamed. Keys are "&amp;" plus the definition's variable name, not this
            /// node's; Dictionary.Add throws when two slots produce the same key.
            /// </summary>
            public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
            {
                if (!String.IsNullOrEmpty(LayoutSlotName))
                {
                    var variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                    if ((!variableNode.Optional) || this.Include)
                    {
                        switch (Source)
                        {
                            case DynamicLayoutVariableSourceEnum.Variable:
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                    // Variable and attribute sources both map to the expression
                                    // from GetAttributeValue, for example "&Price" or
                                    // "CustomerName".
                                    variableNameMap.Add(String.Concat("&", variableNode.GetVariableNameFromId("Variable")), this.GetAttributeValue());
                                break;

                            case DynamicLayoutVariableSourceEnum.SDT:
                                var parentSDT = CommonHelpers.GetParentSDTNode(this);
                                var sdtName = string.Concat("&", GetVariableSDT(parentSDT));
                                // In a grid the field is reached through the current row, so SDT
                                // variable Orders with FieldSpecifier Date maps to
                                // "&Orders.CurrentItem.Date"; outside a grid it maps to
                                // "&Orders.Date".
                                if (this.Parent.Parent is BaseGridNode)
                                {
                                    variableNameMap.Add(String.Concat("&", variableNode.GetVariableNameFromId("Variable")), sdtName + ".CurrentItem." + this.FieldSpecifier);
                                }

                                else
                                {
                                    variableNameMap.Add(String.Concat("&", variableNode.GetVariableNameFromId("Variable")), sdtName + "." + this.FieldSpecifier);
                                }

                                // SDT slots also map the placeholder variable to this node's SDT
                                // control name.
                                varAsControlNameMap.Add(String.Concat("&", variableNode.GetVariableNameFromId("Variable")), GetControlNameFromId("SDTControlName"));
                                break;
                        }
                    }
                }
            }

            /// <summary>Returns the variables that this node needs in the generated object.</summary>
            /// <param name="varPart">The variable part that should receive the variables when a generation output process is created.</param>
            /// <returns>A list of variables to add to this part.</returns>
            public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
            {
                var model = this.FormDesignerPart.Model;

                if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    Genexus.Common.Variable variable = new Genexus.Common.Variable(varPart);
                    this.DefineVariableBasedOnBasedOnReference(variable);
                    yield return new FormVariable(variable, "Variable");
                }

                if (this.GenerateRowSelectionVariable)
                {
                    Genexus.Common.Variable rowSelectionVariable = new Genexus.Common.Variable(varPart);
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // Attribute sources type the selection variable directly by the picked
                            // attribute's key.
                            rowSelectionVariable.AttributeBasedOn = KBObject.Get(model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            this.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            this.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
                            break;
                    }
                    yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
                }

                var grid = this.GetParent<BaseGridNode>();

                // The summary variable is produced only when the parent grid lists this node in
                // its summary.
                if (grid != null && grid.ContainsGridItemInSummary(this))
                {
                    Genexus.Common.Variable summaryVariable = new Genexus.Common.Variable(varPart);
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            summaryVariable.AttributeBasedOn = KBObject.Get(model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            this.DefineVariableBasedOnBasedOnReference(summaryVariable);
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            this.DefineVariableBasedOnBasedOnSDTITem(summaryVariable);
                            break;
                    }
                    yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
                }
            }

            /// <summary>
            /// Expects BasedOn to be set. A Domain reference sets DomainBasedOn; every other kind
            /// is read as an attribute and sets AttributeBasedOn.
            /// </summary>
            public void DefineVariableBasedOnBasedOnReference(Genexus.Common.Variable var)
            {
                if (BasedOn.BasedOn == Common.Types.BasedOnType.Domain)
                {
                    var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
                }
                else
                {
                    var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
            }

            /// <summary>
            /// Finds the SDT item at FieldSpecifier inside the referenced SDT and copies its type
            /// onto the variable.
            /// </summary>
            public void DefineVariableBasedOnBasedOnSDTITem(Genexus.Common.Variable var)
            {
                var sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
            }

            /// <summary>
            /// Lets the slot definition choose an attribute from the data source's key, description
            /// and candidate attributes. The chosen attribute fills the property matching Source
            /// and the candidate name, and a key choice turns on SelectedKey. Grid flags are set
            /// afterwards even when nothing was chosen.
            /// </summary>
            internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
            {
                AbstractAttribute selectedAttribute;
                bool isKey;
                varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out isKey);

                if (selectedAttribute != null)
                {
                    CandidateInternalName = selectedAttribute.Name;
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.SDT:
                            Field = selectedAttribute.Name;
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            BasedOn = selectedAttribute.BasedOn;
                            break;
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            Attribute = new KBObjectReference(selectedAttribute.BasedOn.ObjKey);
                            break;
                    }

                    if (isKey)
                        SelectedKey = true;
                }

                BaseGridNode grid = GetParent<BaseGridNode>();
                if (grid != null)
                {
                    // Flags are only ever switched on here, never off, so values set earlier are
                    // kept.
                    if (grid.BaseTrn != null)
                        LoadFromAttribute = true;

                    if (grid.DataProvider != null)
                        LoadFromDataProvider = true;
                }
            }

            /// <summary>
            /// Retrieve parent sdt of this CurrentItem, going through Grids
            /// </summary>      
            internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
            {
                if (node.Parent == null)
                {
                    levelSDT = String.Empty;
                    return null;
                }

                var parentNode = node.Parent as LayoutContentNode;
                if (parentNode.BasedOnSDT != null)
                {
                    levelSDT = String.Empty;
                    return (KBObjectReference)parentNode.BasedOnSDT;
                }

                var gridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = gridNode?.LevelGridSDT;
                if (gridNode != null)
                    return gridNode.GridSDT;
                return null;
            }

            /// <returns>The SDT from the Reference</returns>
            public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(Jalnora.Architecture.Common.Objects.KBObjectReference objref)
            {
                Jalnora.Architecture.Common.Objects.KBObject kbObject = null;
                if (objref != null)
                {
                    kbObject = objref.GetKBObject(FormDesignerPart.Model);
                }

                if (kbObject != null)
                {
                    if (kbObject is Jalnora.Genexus.Common.Objects.SDT)
                        return kbObject as Genexus.Common.Objects.SDT;
                }
                return null;
            }

            /// <summary>
            /// Walks the dotted FieldSpecifier through the SDT structure, matching names
            /// case-insensitively and adding "Item(0)." before fields of collection levels. With a
            /// non-collection root holding collection Lines with item Qty, "Lines.Qty" becomes
            /// "Lines.Item(0).Qty". An unknown field name throws WebPanelDesignerException.
            /// </summary>
            private string GetFieldSpecifier()
            {
                var sdtObject = this.GetSDTFromReference(SDT);
                var part = sdtObject.Parts.Get<SDTStructurePart>();
                var atts = FieldSpecifier.Split(new char[] { '.' });
                var sb = new StringBuilder();
                int lastIndex = 0;
                ISDTStructureItem level = part.Root;

                for (int i = 0; i < atts.Length; i++)
                {
                    SDTLevel sdtLevel = level as SDTLevel;
                    // The walk stops when the current item is no longer a level, which happens
                    // when the path goes deeper than the structure.
                    if (sdtLevel == null)
                        break;

                    var field = atts[i];

                    if (i > 0)
                        sb.Append(".");

                    if (sdtLevel.IsCollection)
                        sb.Append("Item(0)." + field);
                    else
                        sb.Append(field);

                    var items = sdtLevel.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());

                    if (items.Count() <= 0)
                        throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdtObject.Name));

                    level = (ISDTStructureItem)items.ElementAt(0);
                    lastIndex = i;
                }

                // Returns null when the path ends on a level instead of a field, or when the walk
                // stopped before the last segment.
                if (level is SDTLevel || lastIndex != atts.Length - 1)
                    return null;

                return sb.ToString();
            }

            //* IGridVariableNode implementation

            public bool IsSelectedKey()
            {
                return this.SelectedKey;
            }

            #region IGridItem

            /// <summary>
            /// A new ClassType for the grid attribute class is created on each read.
            /// </summary>
            public ClassType Theme
            {
                get { return new ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
            }

            /// <summary>
            /// These display flags are fixed, so the item is visible and shown at every screen
            /// size.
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

            /// <summary>
            /// The node never appears in the selected-items grid, and it exposes no selected or key
            /// variable names.
            /// </summary>
            public bool ShouldShowInSelectedGrid()
            {
                return false;
            }

            public string SelectedVariableName => null;

            public string GridKeyVariableName => null;

            /// <summary>
            /// Requires BasedOn to point at an attribute and LoadFromAttribute to be on; Source
            /// itself is not checked.
            /// </summary>
            public bool ShouldLoadFromAttribute()
            {
                return (this.BasedOn != null
                       && this.BasedOn.BasedOn == Common.Types.BasedOnType.Attribute
                       && this.LoadFromAttribute);
            }

            string IGridItem.InternalName
            {
                get { return InternalName; }
            }

            /// <summary>
            /// Name generated for this node from the Variable id; validation, GetAttributeValue and
            /// load code all use it.
            /// </summary>
            public string VariableName
            {
                get { return GetVariableNameFromId("Variable"); }
            }

            /// <summary>
            /// Writes one assignment into the load event. A data provider grid with
            /// LoadFromDataProvider copies from the grid's data provider item, for example
            /// "&amp;Price = &amp;Item.Price". Otherwise a non-SDT node based on an attribute with
            /// LoadFromAttribute assigns that attribute, as in "&amp;Price = Price". SDT nodes
            /// write nothing here.
            /// </summary>
            public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
            {
                Jalnora.Architecture.Common.Objects.KBObjectReference attribute;

                if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
                {
                    sb.AppendLine($"&{GetVariableNameFromId("Variable")} = &{gridNode.GetVariableNameFromId("DataProviderSdtItem")}.{this.GetVariableNameFromId("Variable")}");
                    return;
                }

                if (Source != DynamicLayoutVariableSourceEnum.SDT)
                {
                    if (IsBasedOnAttribute() && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
                    {
                        attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(BasedOn.ObjKey);
                        sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attribute.GetName(this.FormDesignerPart.Model)));
                    }
                }
            }

            public bool IsBasedOnAttribute()
            {
                return this.AttributeBasedOn() != null;
            }

            /// <summary>
            /// Returns the BasedOn key only for attribute-based references; a null BasedOn or
            /// another kind gives null.
            /// </summary>
            public EntityKey AttributeBasedOn()
            {
                if (this.BasedOn?.BasedOn == Common.Types.BasedOnType.Attribute)
                {
                    return this.BasedOn.ObjKey;
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Evaluates TypeInfo, so the same per-source references must be resolvable.
            /// </summary>
            public Jalnora.Genexus.Common.eDBType DataType
            {
                get { return this.TypeInfo.Type; }
            }

            /// <summary>
            /// Types the slot from its source: the picked attribute, the BasedOn typed object, or
            /// for any other source the SDT item found at FieldSpecifier.
            /// </summary>
            public Jalnora.Genexus.Common.ITypedObject TypeInfo
            {
                get
                {
                    if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                        return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
                    else
                    {
                        var sdtItem = (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
                        return sdtItem;
                    }
                }
            }

            /// <summary>
            /// Gives the expression grid code uses to read the value. SDT sources work only inside
            /// a grid and use the grid's SDT variable with the item name, such as
            /// "&amp;Orders.CurrentItem.Date"; outside a grid they give an empty string.
            /// </summary>
            public string ValueExpression
            {
                get
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute: return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                        case DynamicLayoutVariableSourceEnum.Variable: return "&" + this.VariableName;
                        default:
                            var sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
                            var parentGrid = GetParent<BaseGridNode>();
                            if (parentGrid != null)
                            {
                                var sb = new StringBuilder();
                                sb.Append("&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name);
                                return sb.ToString();
                            }
                            return string.Empty;
                    }
                }
            }

            /// <summary>
            /// SDT sources have no variable or attribute name of their own and return an empty
            /// string.
            /// </summary>
            public string EffectiveVarAttName
            {
                get
                {
                    if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                        return this.Attribute.GetKBObject(this.FormDesignerPart.Model).Name;

                    if(Source == DynamicLayoutVariableSourceEnum.Variable)
                        return VariableName;

                    return String.Empty;
                }
            }

            /// <summary>
            /// Grid cells for this node are always read-only, and no aggregation is offered.
            /// </summary>
            public bool Readonly
            {
                get { return true; }
            }

            public string AggregationVariableName => null;

            public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
            {
                return IncludeAggregation_Enum.None;
            }            

            /// <summary>
            /// Control name generated from the ColumnsFilterSection id declared on the class.
            /// </summary>
            public string GetColumnFiltersSectionControlName()
            {
                return GetControlNameFromId("ColumnsFilterSection");
            }

            public string GetEffectiveVariableName()
            {
                return VariableName;
            }

            #endregion

            public override int GetHelpPageId()
            {
                return 20899;
            }

            /// <summary>
            /// True when Include is set, or when the slot definition is found and is not Optional.
            /// An excluded node whose slot definition is missing counts as not included.
            /// </summary>
            private bool WillBeIncluded()
            {
                var parent = (this.Parent as LayoutContentNode)
                                .GetLayoutDefinitionUIElements()
                                .Children
                                .FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                return (this.Include || (parent != null && !((LayoutDefinitionVariableNode)parent).Optional));
            }

            /// <summary>
            /// Explicit IValidateNode member that forwards to the base class validity check.
            /// </summary>
            bool IValidateNode.IsValid() { return base.IsValid(); }
        }
    }
