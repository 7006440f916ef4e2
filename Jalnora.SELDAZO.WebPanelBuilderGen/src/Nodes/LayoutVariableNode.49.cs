/*
 * Backs one variable slot of a dynamic layout, bound to a variable, an attribute or a field of an
 * SDT as chosen by Source. Its settings live in the node's property bag. IsVisibleProperty and
 * GetDefaultValue switch on the property name and mostly on Source, and read the parent layout
 * content node or enclosing grid to hide unrelated settings and derive defaults. At generation
 * time, GetVariables declares the variables the node needs, and AddControlsToTransformationMap
 * maps the layout definition's placeholder variable to the concrete value. ApplyTransformation and
 * ApplyTransformationToHtmlForm then rewrite or delete the matching XML nodes. Those three methods
 * find the slot's LayoutDefinitionVariableNode by comparing its InternalName with LayoutSlotName,
 * and do nothing when LayoutSlotName is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared by these attributes ("Variable", "SelectionSummaryVariable",
    /// "RowSelectionVariable", "SDTControlName") are the ones passed later to GetVariableNameFromId
    /// and GetControlNameFromId and tagged onto FormVariable instances. The NOT_INCLUDED_* icon
    /// keys are the names that ImageName returns.
    /// </summary>
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [VariableDef("Variable", VariableVisibilityType_Enum.PrivateToEvent, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PrivateToEvent, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PrivateToEvent, "S_{InternalName}", true)]
    [ControlDef("SDTControlName", ControlType_Enum.Custom, ControlVisibilityType_Enum.PrivateToEvent, "SDTLayoutVariable_{InternalName}", true)]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, CaptionProperties="LayoutSlotName:InternalName", ImageProperties="Source:Include")]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        #region Properties

        /// <summary>
        /// Builds "content (slot)". For example, an included attribute named CustomerName in slot
        /// Title gives "CustomerName (Title)", and with an empty slot name it gives "CustomerName
        /// (Invisible)". An excluded node shows "Not Included" as its content whatever its source.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string nodeContentDescription;
                if (!Include)
                    nodeContentDescription = "Not Included";
                else
                {
                    switch (Source)
                    {
                        // An attribute source with no attribute chosen yet falls back to the
                        // literal "Attribute".
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute != null)
                                nodeContentDescription = Attribute.GetName(FormDesignerPart.Model);
                            else
                                nodeContentDescription = "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // The SDT caption is "SdtName.FieldSpecifier", for example
                            // "Order.Lines.Price". The base caption is used whenever the SDT, its
                            // name or the field specifier is missing.
                            if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                                nodeContentDescription = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            else
                                nodeContentDescription = base.InternalCaption;
                            break;
                        // Every other source, in practice Variable, shows the node's InternalName.
                        default:
                            nodeContentDescription = InternalName;
                            break;
                    }
                }

                // An empty slot name marks a node that is not placed in any slot, so it is
                // labelled Invisible instead of naming a slot.
                return string.IsNullOrEmpty(LayoutSlotName) ? nodeContentDescription + " (Invisible)"
                                                            : $"{nodeContentDescription} ({LayoutSlotName})";
            }
        }

        /// <summary>
        /// Picks the tree icon key. SDT sources always get the SDT icon. Attribute and variable
        /// sources get their "not included" icon when the node is excluded from an optional slot or
        /// has no slot name.
        /// </summary>
        public override string ImageName
        {
            get
            {
                DynamicLayoutVariableSourceEnum source = this.Source;
                switch (source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // WillBeIncluded looks up the slot definition, so it runs before the
                        // empty-slot check below, even when the slot name is empty.
                        if (!WillBeIncluded())
                            return "NOT_INCLUDED_ATT";
                        if (string.IsNullOrEmpty(this.LayoutSlotName))
                            return "NOT_INCLUDED_ATT";
                        return "Attribute";
                    default:
                        if (!WillBeIncluded())
                            return "NOT_INCLUDED_VAR";
                        if (string.IsNullOrEmpty(this.LayoutSlotName))
                            return "NOT_INCLUDED_VAR";
                        return "Variable";
                }
            }
        }

        /// <summary>
        /// Name of the layout definition slot this node fills. It is read-only in the property
        /// grid, and every lookup of the slot definition matches it against a definition child's
        /// InternalName.
        /// </summary>
        [ReadOnly(true), NodePropertyDefinition, DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Visibility is decided by the "Include" case of IsVisibleProperty, so the setting is
        /// shown only for optional slots. Setting it to false on an optional slot makes both
        /// transformations delete the slot's XML nodes.
        /// </summary>
        [DefaultValue(true), NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutSlotName))]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue, based on the attribute title or the internal
        /// name. ApplyTransformation writes this value into the labelCaption XML attribute.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Selects which group of settings (SDT, Variable or Attribute) applies. The default is the
        /// parent LayoutContentNode's DefaultSource.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Shown only inside a grid. It defaults to true when the related attribute belongs to the
        /// primary key of the grid's base transaction, and InferPropertiesFromDatasource also sets
        /// it when the inferred attribute was chosen by key.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        #region SDT

        /// <summary>
        /// Defaults to the SDT of the parent content node, or else of the enclosing grid, through
        /// GetParentSDTAndLevel.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver(nameof(Source))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("SDT Definition"), ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// Name of the SDT field. FieldSpecifier's default is built from it.
        /// </summary>
        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver(nameof(Source))]
        [Category("SDT Definition")]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Dot-separated path from the SDT root to the field. The default prefixes Field with the
        /// grid's SDT level: level "Lines" and Field "Price" give "Lines.Price", and with no level
        /// it is just "Price".
        /// </summary>
        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver(nameof(Source))]
        [BaseDesignerNodeDefaultValueResolver(nameof(Field)), Category("SDT Definition"), ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }
        #endregion

        #region Variable
        /// <summary>
        /// Attribute or domain that types the generated variable. Validation requires it when
        /// Source is Variable.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver(nameof(Source)), Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// When true and BasedOn is an attribute, AppendLoadEventInitializationCode assigns the
        /// attribute to the variable in grids that are not data-provider grids.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver(nameof(Source))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// When true inside a data-provider grid, the load code copies the same-named member of the
        /// provider's item into the variable.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver(nameof(Source))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }
        #endregion

        #region Attribute
        /// <summary>
        /// The bound attribute when Source is Attribute. GetAttributeValue, TypeInfo,
        /// ValueExpression and EffectiveVarAttName dereference it without a null check for that
        /// source.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver(nameof(Source))]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }
        #endregion
        #endregion

        #region Grid
        /// <summary>
        /// The node adds no extra properties to the grid control, so an empty map is returned.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// True only when all four conditions hold: the node is inside a grid, the grid asks for
        /// the new row selection, the node's data type supports selection, and HasMultirrow returns
        /// true. The out flags from HasMultirrow are not used. DataType resolves the KB type, so it
        /// is evaluated only after the cheaper grid checks pass.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                if (gridNode!=null)
                {
                    if (gridNode.ShouldGenerateNewRowSelection())
                    {
                        if (!EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType))
                        {
                            if (gridNode.HasMultirrow(out bool isMultirLineGrid, out bool isMultiRowGrid, out bool isMultiLineAndRowGrid))
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;

            }
        }

        /// <summary>
        /// Name produced for the "RowSelectionVariable" id declared on the class.
        /// </summary>
        public string GridRowSelectionVariableName
        {
            get
            {
                return GetVariableNameFromId("RowSelectionVariable");
            }
        }

        /// <summary>
        /// Name produced for the "SelectionSummaryVariable" id declared on the class.
        /// </summary>
        public string SelectionSummaryVariableName
        {
            get
            {
                return GetVariableNameFromId("SelectionSummaryVariable");
            }
        }
        #endregion

        /// <summary>
        /// Property-grid visibility callback. Source-specific settings appear only for their own
        /// source, and names not listed here are always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                #region SDT
                case "FieldSpecifier":
                case "Field":
                case "SDT":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                #endregion
                #region Variable
                // VariableName stays visible only for variable sources, the same as BasedOn.
                case "VariableName":
                case "BasedOn":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                #endregion
                #region Attribute
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                #endregion

                // Include is shown only when the matching slot definition is Optional. If no
                // definition has this slot name, the setting stays visible. The parent is cast to
                // LayoutContentNode here and used without a null check.
                case "Include":
                    LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                        .FirstOrDefault(n => n.InternalName == LayoutSlotName);
                    if (null != node)
                        return node.Optional;
                    return true;
                // The selection key only matters when the node sits somewhere under a grid.
                case "SelectedKey":
                    BaseGridNode gridNode = GetParent<BaseGridNode>();
                    return gridNode != null;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Default-value callback. It returns true when value holds a default and false when value
        /// stays null, which lets the property keep whatever value it already has.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                // SDT sources get no Description default, so value stays null and the method
                // returns false.
                case "Description":
                    DynamicLayoutVariableSourceEnum source = Source;
                    if (source == DynamicLayoutVariableSourceEnum.Attribute)
                        value = GetDefaultDescriptionForAttribute(properties);
                    else if (source == DynamicLayoutVariableSourceEnum.Variable)
                        value = GetDefaultDescriptionForVariable(properties);
                    break;

                // Value is a boxed bool and is never null, so this case always reports a default.
                // The default is true only when an enclosing grid has a data provider.
                case "LoadFromDataProvider":
                    BaseGridNode gridNode = GetParent<BaseGridNode>();
                    value = gridNode != null && gridNode.DataProvider != null;
                    return value != null;

                // This case uses the same data-provider test as LoadFromDataProvider and likewise
                // always reports a default.
                case "LoadFromAttribute":
                    BaseGridNode gNode = GetParent<BaseGridNode>();
                    value = gNode != null && gNode.DataProvider != null;
                    return value != null;

                // Sets true only when the related attribute appears by name in the primary key of
                // the root level of the grid's base transaction. Otherwise there is no default.
                case "SelectedKey":
                    LayoutGridNode layoutNode = GetParent<LayoutGridNode>();
                    Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
                    if (relatedAtt != null && layoutNode != null && layoutNode.BaseTrn != null)
                    {
                        Transaction trn = layoutNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
                        if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                            value = true;
                    }
                    return value != null;

                case "Source":
                    value = (Parent as LayoutContentNode).DefaultSource;
                    break;

                // The level out value is discarded here. Only FieldSpecifier uses it.
                case "SDT":
                    value = GetParentSDTAndLevel(this, out string levelSDT);
                    return value != null;

                // The SDT level is joined to Field with a dot, as in "Lines" + "." + "Price". With
                // no level, Field is used alone, and a null Field yields no default.
                case "FieldSpecifier":
                    GetParentSDTAndLevel(this, out string level);
                    if (!string.IsNullOrEmpty(level))
                        value = level + "." + Field;
                    else
                        value = Field;
                    return value != null;
            }
            return value != null;
        }

        /// <summary>
        /// Resolves the attribute the node is bound to. For an Attribute source that is the
        /// attribute itself. For a Variable source it is the BasedOn attribute, when BasedOn refers
        /// to one. It returns null for SDT sources and for domain-based variables.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            DynamicLayoutVariableSourceEnum source = this.Source;
            if (source == DynamicLayoutVariableSourceEnum.Attribute)
                return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (source == DynamicLayoutVariableSourceEnum.Variable)
            {
                if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
                    return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            return null;
        }

        /// <summary>
        /// Reads the attribute from the property bag passed in rather than from this node's own
        /// property. When an attribute is present, it uses the attribute's contextual title.
        /// Otherwise it singularizes the internal name.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (att != null)
                return (att.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            else
                return Pluralizer.ToSingular((string)properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// An attribute-based variable takes the attribute's contextual title. Other variables turn
        /// the singularized internal name into spaced words, and an empty internal name gives an
        /// empty description.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null &&
                properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            }
            else
            {
                if (string.IsNullOrEmpty((string)properties.GetPropertyValue<string>("InternalName")))
                {
                    value = string.Empty;
                }
                else
                {
                    //Pascal case with space
                    value = System.Text.RegularExpressions.Regex.Replace((string)Pluralizer.ToSingular((string)properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                }
            }
            return value;
        }

        #region IValidatable Implementation
        /// <summary>
        /// Node validation consists only of the data-source checks below.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {

            return this.ValidateDataSource(output);
        }

        /// <summary>
        /// Reports at most one error, positioned on this node and formatted with the slot name and
        /// the parent's caption. It returns false as soon as a required setting is missing.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool mustValidate = true;
            // A node excluded from an optional slot produces no output, so its incomplete settings
            // are not reported. The slot definition found here is used without a null check.
            if (!this.Include)
            {
                LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                    .FirstOrDefault(n => n.InternalName == LayoutSlotName);
                mustValidate = !varDefinition.Optional;
            }
            if (!mustValidate)
                return true;

            DynamicLayoutVariableSourceEnum source = this.Source;

            if (source == DynamicLayoutVariableSourceEnum.Variable)
            {
                if (null == BasedOn)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
                                    MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                // Only letters, digits and underscores are accepted: "Order_2" passes and
                // "Order-2" fails. An empty name also fails, because the pattern needs at least
                // one character.
                if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                {
                    output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
                                    MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }
            else
            {
                #region Attribute
                // This branch handles the Attribute and SDT sources. An Attribute source needs an
                // attribute chosen.
                if (Attribute == null && source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName,
                                        (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                #endregion
                #region SDT
                else if (source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    // An SDT source needs a field path. The SDT reference itself is not checked
                    // here.
                    if (string.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName,
                                            (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }
                #endregion
            }
            return true;
        }

        #endregion


        /// <summary>
        /// Rewrites the layout XML for this slot. The slot definition supplies the XPath that finds
        /// the placeholder nodes.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children
                .FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // An optional slot that is excluded is deleted from the layout. The matches are copied
            // into a list first, so the document is not changed while the XPath result is still
            // being enumerated.
            if (varDefinition.Optional && !Include)
            {
                List<XmlNode> listToRemove = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    listToRemove.Add(node);
                }
                foreach (XmlNode node in listToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                // Otherwise every placeholder node is bound to this node's value and label, and in
                // a grid it is forced read-only.
                foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    // Receives "&name" for variables and SDTs, or the attribute name. This XML
                    // attribute is assumed to exist already, while labelCaption is created on
                    // demand below.
                    node.Attributes["attribute"].Value = GetAttributeValue();
                    if (node.Attributes["labelCaption"] == null)
                    {
                        XmlAttribute attribute = xml.OwnerDocument.CreateAttribute("labelCaption");
                        node.Attributes.Append(attribute);
                    }
                    node.Attributes["labelCaption"].Value = Description;
                    if (Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                    }
                    // SDT-bound controls also get the SDT control name and a field path. Inside a
                    // grid, the path comes from GetFieldSpecifier, which adds Item(0) steps for
                    // collection levels. Elsewhere, FieldSpecifier is used unchanged.
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));
                        if (Parent is BaseGridNode)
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
        }

        /// <summary>
        /// Applies the same slot rewrite to the HTML form, using the HTML XPath and the HTML
        /// property names. Unlike ApplyTransformation, it sets no label caption.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children
                .FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (varDefinition.Optional && !Include)
            {
                List<XmlNode> listToRemove = new List<XmlNode>();
                foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                {
                    listToRemove.Add(node);
                }
                foreach (XmlNode node in listToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                {
                    // AttID gets the same value as the "attribute" XML attribute in
                    // ApplyTransformation.
                    node.Attributes["AttID"].Value = this.GetAttributeValue();
                    if (Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
                    }
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));
                        if (Parent is BaseGridNode)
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
        }

        /// <summary>
        /// Returns the value expression used in the layout. A variable named Price gives
        /// "&amp;Price". An SDT gives "&amp;" plus the SDT variable of the nearest SDT-carrying
        /// parent. An attribute gives its bare name. Any other source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string attributeValue;
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    attributeValue = "&" + this.GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    attributeValue = "&" + GetVariableSDT(CommonHelpers.GetParentSDTNode(this));
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attributeValue = Attribute.GetName(FormDesignerPart.Model);
                    break;
                default:
                    throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported.ToString());
            }

            return attributeValue;
        }

        /// <summary>
        /// A grid supplies its grid SDT variable. Any other node is assumed to be a
        /// LayoutContentNode.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
                return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
            else
                return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
        }

        /// <summary>
        /// Fills the name maps that rewrite the layout definition's code. The key is the slot
        /// definition's own placeholder variable, for example "&amp;Slot", and the value is what
        /// replaces it. Dictionary.Add throws if a key is already present, so each placeholder can
        /// be mapped only once per map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children
                    .FirstOrDefault(n => n.InternalName == LayoutSlotName);
                // Equivalent to "not optional, or included". Slots that are excluded add nothing
                // to the maps.
                if (!varDefinition.Optional || (varDefinition.Optional && Include))
                {
                    if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        // With SDT variable Orders and field path Total, the value is
                        // "&Orders.CurrentItem.Total" when the grandparent is a grid, and
                        // "&Orders.Total" otherwise.
                        BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
                        string sdt_var = "&" + GetVariableSDT(node);
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdt_var + ".CurrentItem." + FieldSpecifier);
                        }
                        else
                        {
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdt_var + "." + FieldSpecifier);
                        }

                        // SDT slots also map the placeholder to the generated SDT control name, so
                        // references to the placeholder as a control name are rewritten as well.
                        varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
                    }


                }
            }
        }
        /// <summary>
        /// Lazy iterator, so nothing is built until the caller enumerates it. It yields up to three
        /// variables: the node's own variable for Variable sources, a row-selection copy when
        /// GenerateRowSelectionVariable is true, and a summary copy when the grid lists this item
        /// in its summary. Each FormVariable carries the id matching the VariableDef attributes.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
                DefineVariableBasedOnBasedOnReference(var);
                yield return new FormVariable(var, "Variable");
            }

            if (GenerateRowSelectionVariable)
            {
                Jalnora.Genexus.Common.Variable varRowSelected = new Jalnora.Genexus.Common.Variable(varPart);
                // The row-selection variable takes its type from the source: the attribute itself,
                // the BasedOn reference, or the SDT item.
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    varRowSelected.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    DefineVariableBasedOnBasedOnReference(varRowSelected);
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    DefineVariableBasedOnBasedOnSDTITem(varRowSelected);
                }
                yield return new FormVariable(varRowSelected, "RowSelectionVariable");
            }

            // The summary variable is typed the same way as the row-selection variable.
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
            {
                Jalnora.Genexus.Common.Variable varSum = new Jalnora.Genexus.Common.Variable(varPart);
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    varSum.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    DefineVariableBasedOnBasedOnReference(varSum);
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    DefineVariableBasedOnBasedOnSDTITem(varSum);
                }
                yield return new FormVariable(varSum, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Any reference that is not a domain is resolved as an attribute. BasedOn must be
        /// non-null, because it is dereferenced immediately.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
        {
            if (this.BasedOn.BasedOn != BasedOnType.Domain)
            {
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            else
            {
                //Domain
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
        }

        /// <summary>
        /// Resolves FieldSpecifier within the SDT and copies that item's type onto the variable.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            SDT sdt = GetSDTFromReference(SDT);
            SDTItem field = (SDTItem)CommonHelpers.GetSDTItem(sdt, FieldSpecifier);

            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, field);
        }

        #region IDynamicLayoutContentNode implementation

        /// <summary>
        /// Fills the node from the data source. The slot definition chooses an attribute from the
        /// keys, description, image and candidate attributes. The chosen attribute's name, BasedOn
        /// and reference are then copied in. This method only ever sets SelectedKey,
        /// LoadFromAttribute and LoadFromDataProvider to true and never clears them.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute selectedAtt;
            bool selectedByKey;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAtt, out selectedByKey);
            if (selectedAtt != null)
            {
                this.CandidateInternalName = selectedAtt.Name;
                this.Field = selectedAtt.Name;
                this.BasedOn = selectedAtt.BasedOn;
                this.Attribute = new KBObjectReference(selectedAtt.BasedOn.ObjKey);
                if (selectedByKey)
                    this.SelectedKey = true;
            }
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            if (gridNode != null)
            {
                // LoadFromAttribute is set when the grid has a base transaction, and
                // LoadFromDataProvider when it has a data provider. Both can end up true.
                if (gridNode.BaseTrn != null)
                    this.LoadFromAttribute = true;
                if (gridNode.DataProvider != null)
                    this.LoadFromDataProvider = true;
            }
        }

        /// <summary>
        /// Returns the generated "Variable" id name, whatever the source.
        /// </summary>
        public string GetEffectiveVariableName()
        {
            return this.VariableName;
        }
        #endregion
        #region Utilities

        /// <summary>
        /// True when the node is included or its slot is mandatory. The slot lookup is skipped when
        /// Include is already true.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                .FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
        }
        #endregion

        /// <summary>
        /// Finds the SDT this node reads from. When the parent content node is based on an SDT,
        /// that SDT wins and the level is empty. Otherwise the grandparent grid supplies its grid
        /// SDT and level. A node without a parent gets null and an empty level.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent != null)
            {
                LayoutContentNode currentLayoutContentNode = node.Parent as LayoutContentNode;
                if (currentLayoutContentNode.BasedOnSDT != null)
                {
                    levelSDT = string.Empty;
                    return currentLayoutContentNode.BasedOnSDT;
                }
                BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = (string)gridNode.LevelGridSDT;
                return (KBObjectReference)gridNode.GridSDT;
            }

            levelSDT = string.Empty;
            return null;
        }

        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject kbObject = objref.GetKBObject(FormDesignerPart.Model);
                if (kbObject != null)
                    if (kbObject is SDT)
                        return kbObject as SDT;
            }
            return null;
        }

        /// <summary>
        /// Converts FieldSpecifier into a path that indexes collections. Tracing "Lines.Price" with
        /// a collection root and Lines being a collection gives "Item(0).Lines.Item(0).Price". It
        /// returns null when the path ends on a level, or when a plain field is reached before
        /// every segment has been consumed.
        /// </summary>
        private string GetFieldSpecifier()
        {
            SDT sdt = GetSDTFromReference(SDT);
            SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
            string[] fields = FieldSpecifier.Split(new char[] { '.' });
            StringBuilder sb = new StringBuilder();
            int index = 0;
            ISDTStructureItem item = (ISDTStructureItem)structure.Root;
            // The walk stops once the current item is no longer a level. That is why index is
            // compared with the last segment afterwards.
            for (int i = 0; i < fields.Length && item is SDTLevel; i++)
            {
                SDTLevel level = item as SDTLevel;
                string fieldName = fields[i];
                if (i > 0)
                    sb.Append(".");

                if (level.IsCollection)
                {
                    sb.Append("Item(0)." + fieldName);
                }
                else
                {
                    sb.Append(fieldName);
                }

                IEnumerable<IStructureItem> levelItems = ((StructureItem<SDTLevelEntity>)level).Items;
                // Segment names match item names case-insensitively. A missing segment throws with
                // the segment and SDT names.
                IEnumerable<IStructureItem> items = levelItems.Where((it) => it.Name
                    .ToLowerInvariant() == fieldName.ToLowerInvariant());
                if (items.Count() <= 0)
                    throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, fieldName, sdt.Name));

                item = (ISDTStructureItem)items.ElementAt(0);
                index = i;
            }

            // A path that ends on a level names no single field.
            if (item is SDTLevel)
                return null;

            // Index holds the last segment processed. It equals fields.Length - 1 only when every
            // segment was consumed.
            if (index == fields.Length - 1)
                return sb.ToString();
            return null;
        }

        #region IGridAttributeNode Members

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        #endregion

        #region IGridItem

        /// <summary>
        /// Grid cells for this node use the "Attribute_Grid" theme class.
        /// </summary>
        public ClassType Theme
        {
            get { return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
        }

        string IGridItem.InternalName
        {
            get
            {
                return this.InternalName;
            }
        }

        /// <summary>
        /// The item is always visible and is shown at every screen size.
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
        /// This node never takes part in the selected grid, so it has no selected or key variable
        /// names.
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
        #endregion

        #region IGridAttributeNode GridAttribute

        /// <summary>
        /// True only for variables based on an attribute that have LoadFromAttribute set. Attribute
        /// and SDT sources give false, because their BasedOn is not used in the test.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return this.BasedOn != null&&
                   this.BasedOn.BasedOn == BasedOnType.Attribute &&
                    this.LoadFromAttribute;
        }

        public string VariableName
        {
            get
            {
                return GetVariableNameFromId("Variable");
            }
        }

        /// <summary>
        /// Writes load-event code. In a data-provider grid with LoadFromDataProvider set, for
        /// variable Price and provider item Item, it emits "&amp;Price = &amp;Item.Price" and stops
        /// there.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
                return;
            }

            // SDT-bound nodes read the grid's SDT directly and need no load code.
            if (Source == DynamicLayoutVariableSourceEnum.SDT)
                return;

            // For an attribute-based variable outside a data-provider grid, it emits "&Price =
            // PriceAtt". The line break comes before this assignment, while the data-provider
            // branch writes its line break after.
            if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                KBObjectReference att = new KBObjectReference((EntityKey)BasedOn.ObjKey);
                sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), att.GetName(FormDesignerPart.Model));
            }
        }
        #endregion

        #region IGridAttributeNode Members

        /// <summary>
        /// Type source for grid code. The default branch covers SDT sources, resolving the item at
        /// FieldSpecifier.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return Attribute.GetKBObject((FormDesignerPart.Model)) as Jalnora.Genexus.Common.Objects.Attribute;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return this.BasedOn.GetTypedObject(FormDesignerPart.Model);
                    default:
                        return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                }
            }
        }

        /// <summary>
        /// Requires TypeInfo to resolve. GenerateRowSelectionVariable reads this value.
        /// </summary>
        public eDBType DataType
        {
            get { return TypeInfo.Type; }
        }

        /// <summary>
        /// An SDT source inside a grid gives "&amp;" plus the grid's SDT variable, ".CurrentItem."
        /// and the item's own name. Only the last path segment is used, and outside a grid the
        /// result is empty.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    return "&" + VariableName;

                SDTItem field = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

                var sdtParent = GetParent<BaseGridNode>();
                if (sdtParent != null)
                    return "&" + sdtParent.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + field.Name;
                return string.Empty;
            }
        }

        /// <summary>
        /// SDT sources have no variable or attribute name of their own, so they return an empty
        /// string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return this.VariableName;
                    default:
                        return string.Empty;
                }
            }
        }

        #endregion

        #region IGridVariblesGenerator
        /// <summary>
        /// Grid cells generated for this node are always read-only, which matches the readonly
        /// property the transformations set inside grids.
        /// </summary>
        public bool Readonly
        {
            get { return true; }
        }
        #endregion

        #region IHelpContext Members
        public override int GetHelpPageId()
        {
            return 20899;
        }
        #endregion

        #region IValidateNode Members

        /// <summary>
        /// Explicit interface member that forwards to the class's own IsValid, so callers using
        /// IValidateNode get the same result.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }

        #endregion

    }
}
