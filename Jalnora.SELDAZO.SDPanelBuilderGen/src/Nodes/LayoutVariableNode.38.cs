/*
 * Binds one named slot of a layout template to a variable, an attribute or a field of an SDT, and
 * applies that binding when the layout is generated. Every setting is kept as a named property on
 * the node. IsVisibleProperty and GetDefaultValue decide, from Source and the enclosing grid,
 * which settings are shown and what they default to. InternalValidateData checks the settings the
 * chosen source needs before generation. At generation, AddControlsToTransformationMap and
 * ApplyTransformation each find the slot's LayoutDefinitionVariableNode by matching LayoutSlotName
 * against InternalName, then map or rewrite the template's references. GetVariables and
 * InitializeGridVariable supply the variable declaration and grid load code for the Variable
 * source.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structures;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Helpers.Language;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// ImageName returns the NOT_INCLUDED_VAR and NOT_INCLUDED_ATT keys declared by the IconDef
    /// attributes here, so an image name and its icon declaration must be renamed together.
    /// </summary>
    [VariableDef("Variable", VariableVisibilityType_Enum.None, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// The caption shows what the slot is bound to, with the slot name added in parentheses
        /// when there is one. For example, an SDT named Customer with FieldSpecifier Name in slot
        /// Title gives "Customer.Name (Title)", and an excluded node in the same slot gives "Not
        /// Included (Title)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption;
                // Only the Include flag is checked here, not WillBeIncluded, so this caption does
                // not look at whether the layout definition marks the slot optional.
                if (!this.Include)
                {
                    caption = "Not Included";
                }
                else
                {
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            caption = this.Attribute != null ? this.Attribute.GetName(this.FormDesignerPart.Model) : "Attribute";
                            break;

                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Falls back to the base caption when the SDT reference is missing,
                            // its name resolves to empty, or no FieldSpecifier is set, so a
                            // half-configured SDT node still gets a caption.
                            if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
                                caption = base.InternalCaption;
                            else
                                caption = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
                            break;

                        case DynamicLayoutVariableSourceEnum.Variable:
                        default:
                            caption = this.InternalName;
                            break;
                    }
                }

                return string.IsNullOrEmpty(this.LayoutSlotName) ? caption : $"{caption} ({this.LayoutSlotName})";
            }
        }

        /// <summary>
        /// SDT nodes always use the SDTVariable image. Attribute and variable nodes switch to the
        /// not-included icons only when WillBeIncluded is false, so a required slot never shows as
        /// excluded even with Include off.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
                    default:
                        return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
                }
            }
        }

        /// <summary>
        /// Read-only key that ties this node to a LayoutDefinitionVariableNode child of the layout
        /// definition. ApplyTransformation, AddControlsToTransformationMap, WillBeIncluded and the
        /// Include visibility rule all look the definition up with this value.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [DefaultValue("")]
        [ReadOnly(true)]
        public
        string
        LayoutSlotName

        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Defaults to true. IsVisibleProperty shows it only when the matching slot definition is
        /// optional or cannot be found, so required slots cannot be switched off from the property
        /// grid.
        /// </summary>
        [NodePropertyDefinitionAttribute()]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public
        bool
        Include

        {
            get { return this.GetPropertyValue<bool>("Include"); }
            set { this.SetPropertyValue("Include", value); }
        }

        [NodePropertyDefinitionAttribute()]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        public
        string
        Description

        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// When unset, the default comes from the parent LayoutContentNode's DefaultSource in
        /// GetDefaultValue. This value decides which of the SDT, Field, Attribute and BasedOn
        /// properties are visible and validated.
        /// </summary>
        [NodePropertyDefinitionAttribute()]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        public
        DynamicLayoutVariableSourceEnum
        Source

        {
            get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { this.SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// InferPropertiesFromDatasource sets this to true whenever the slot definition prefers the
        /// primary key. IsVisibleProperty shows it only when the node sits inside a BaseGridNode.
        /// </summary>
        [NodePropertyDefinitionAttribute()]
        [Description("Include In Selection Key")]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public
        bool
        SelectedKey

        {
            get { return this.GetPropertyValue<bool>("SelectedKey"); }
            set { this.SetPropertyValue("SelectedKey", value); }
        }

        /// <summary>
        /// Its default comes from SDTHandlingHelper.GetSDTReference, so it follows the SDT that the
        /// surrounding structure defines rather than a user choice.
        /// </summary>
        [NodePropertyDefinitionAttribute(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        public
        KBObjectReference
        SDT

        {
            get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        [NodePropertyDefinitionAttribute(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public
        string
        Field

        {
            get { return this.GetPropertyValue<string>("Field"); }
            set { this.SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Defaults from Field, prefixed with the table name that SDTHandlingHelper reports. With
        /// table Orders and Field Total the default is "Orders.Total". With no table name it is
        /// just "Total".
        /// </summary>
        [NodePropertyDefinitionAttribute(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolverAttribute("Field")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        public
        string
        FieldSpecifier

        {
            get { return this.GetPropertyValue<string>("FieldSpecifier"); }
            set { this.SetPropertyValue("FieldSpecifier", value); }
        }

        /// <summary>
        /// Required when Source is Variable. InternalValidateData rejects a null value, and
        /// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check.
        /// </summary>
        [NodePropertyDefinitionAttribute()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public
        BasedOnReference
        BasedOn

        {
            get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { this.SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a BaseTrn. It is shown only for Variable
        /// source based on an attribute in a grid without a data provider, and
        /// InitializeGridVariable uses it for server filtered grids.
        /// </summary>
        [NodePropertyDefinitionAttribute()]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public
        bool
        LoadFromAttribute

        {
            get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
            set { this.SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a DataProvider. InitializeGridVariable then
        /// copies the value out of the data provider item for data provider grids.
        /// </summary>
        [NodePropertyDefinitionAttribute()]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public
        bool
        LoadFromDataProvider

        {
            get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { this.SetPropertyValue("LoadFromDataProvider", value); }
        }

        /// <summary>
        /// Required when Source is Attribute. GetAttributeValue writes the referenced attribute's
        /// name, without an ampersand, into the layout.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute),AllowNone = false,AllowMissingObject = false)]
        [NodePropertyDefinitionAttribute()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        public
        KBObjectReference
        Attribute

        {
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Properties not named in the switch are always visible. The enclosing grid is looked up
        /// once before the switch because several cases depend on whether one exists.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            var parent = this.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "Attribute":
                    return this.Source == DynamicLayoutVariableSourceEnum.Attribute;

                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return this.Source == DynamicLayoutVariableSourceEnum.SDT;

                case "BasedOn":
                case "VariableName":
                    return this.Source == DynamicLayoutVariableSourceEnum.Variable;

                // Selection keys only make sense for rows, so the flag is hidden outside a grid.
                case "SelectedKey":
                    return parent != null;

                case "LoadFromDataProvider":
                {
                    if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;

                    return parent != null && parent.DataProvider != null;
                }

                case "LoadFromAttribute":
                {
                    if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;

                    // BasedOn is read from the property bag passed in, not from this node, so
                    // visibility follows the value being edited. Source is still read from the
                    // node itself.
                    var variable = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (variable == null || variable.BasedOn != BasedOnType.Attribute)
                        return false;

                    // Loading from the attribute is offered only when the grid has no data
                    // provider, so the two load options never appear together.
                    return parent != null && parent.DataProvider == null;
                }

                case "Include":
                {
                    // Looks up the slot's definition through the parent layout content node. A
                    // slot with no matching definition is treated like an optional one.
                    var layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                    return layoutDefinitionVariableNode == null || layoutDefinitionVariableNode.Optional;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced. The LoadFrom cases store a boxed bool, so
        /// they always report a default, while Description for SDT source and unlisted property
        /// names return false with value null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            BaseGridNode parentGrid;
            KBObjectReference parentSDT;
            string tableActualName;
            value = null;
            switch (propertyName)
            {
                case "Description":
                {
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            value = this.GetDefaultDescriptionForAttribute(properties);
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = this.GetDefaultDescriptionForVariable(properties);
                            break;
                    }

                    break;
                }

                case "Source":
                {
                    // Source comes from the parent layout content node, so all slots under one
                    // content node start with the same source.
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    break;
                }

                case "SDT":
                {
                    // Only the SDT reference is used here. The table name output is needed for
                    // FieldSpecifier.
                    SDTHandlingHelper.GetSDTReference(this, out parentSDT, out tableActualName);
                    value = parentSDT;
                    break;
                }

                case "FieldSpecifier":
                {
                    //Get tableName.SDT
                    SDTHandlingHelper.GetSDTReference(this, out parentSDT, out tableActualName);

                    //Get Actual Field
                    var field = properties.GetPropertyValue<string>("Field");

                    // The table prefix is added only when the helper reports a table name, which
                    // matches the FieldSpecifier example above.
                    value = string.IsNullOrEmpty(tableActualName) ? field : $"{tableActualName}.{field}";

                    break;
                }

                case "LoadFromDataProvider":
                {
                    parentGrid = this.GetParent<BaseGridNode>();
                    // For example, a node inside a grid whose DataProvider is set defaults to
                    // true, and a node outside any grid defaults to false.
                    value = parentGrid != null && parentGrid.DataProvider != null;
                    break;
                }

                case "LoadFromAttribute":
                {
                    parentGrid = this.GetParent<BaseGridNode>();
                    // For example, a grid with a BaseTrn defaults LoadFromAttribute to true.
                    // Without a grid, or without a BaseTrn, the default is false.
                    value = parentGrid != null && parentGrid.BaseTrn != null;
                    break;
                }
            }

            return value != null;
        }

        /// <summary>
        /// Prefers the attribute's contextual title. When no attribute is chosen yet, it falls back
        /// to the singular form of the node's InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            var att = properties.GetPropertyValue<KBObjectReference>("Attribute");
            // The result of GetKBObject is cast with as and then dereferenced, so the reference
            // must resolve to an attribute in the model.
            if (att != null) return (att.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;

            // A variable based on an attribute borrows that attribute's contextual title, so it is
            // labelled the same way as the attribute.
            var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                value =
                    ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
            }
            else
            {
                // An empty InternalName yields an empty description instead of passing null or
                // empty text to the pluralizer.
                if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                    value = string.Empty;
                else
                    value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }

            return value;
        }

        /// <summary>
        /// Reports at most one error per call, because each failed check adds its message and
        /// returns false at once. The order of checks is inclusion first, then the rules for the
        /// current Source.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            //Optional slots that are not included are not validated.
            if (!this.WillBeIncluded())
                return true;

            //only Source = Variable Validations.
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                //checks that the "BasedOn" value is not empty on source=variable
                if (this.BasedOn == null)
                {
                    // Each message is formatted with the slot name and the parent content node's
                    // caption, and positioned on this node so the designer can select it.
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                //checks that the "Variable name" is valid.
                if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            //Source = sdt
            if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
            {
                // An SDT binding without a FieldSpecifier cannot be mapped, because
                // AddControlsToTransformationMap appends FieldSpecifier to the variable
                // expression.
                if (string.IsNullOrEmpty(this.FieldSpecifier))
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }


            //only Source = Attribute Validations.
            if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
            {
                if (this.Attribute == null)
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The slot's definition supplies the XPath that finds its placeholder nodes in the layout
        /// XML. Excluded optional slots have those nodes removed. Otherwise each node is rebound
        /// and added to modifiedNodes for the caller.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            // Assumes a definition exists for LayoutSlotName, because the result of the lookup is
            // dereferenced directly.
            if (layoutDefinitionVariableNode.Optional && !this.Include)
            {
                var attributeNodesToRemove = new List<XmlNode>();
                // Matches are collected first so the removals happen only after the XPath search
                // has been fully walked.
                foreach (XmlNode node in xml.SelectNodes(layoutDefinitionVariableNode.VariableXpathSearchExpression))
                {
                    attributeNodesToRemove.Add(node);
                }

                foreach (var attrToRemove in attributeNodesToRemove)
                {
                    attrToRemove.ParentNode.RemoveChild(attrToRemove);
                }
            }
            else
            {
                foreach (XmlNode node in xml.SelectNodes(layoutDefinitionVariableNode.VariableXpathSearchExpression))
                {
                    // Sets the node's "attribute" XML attribute to the bound expression from
                    // GetAttributeValue, for example "&CustomerId" for a variable or the bare
                    // attribute name for an attribute.
                    node.Attributes["attribute"].Value = this.GetAttributeValue();
                    SDLayoutHelper.SetProperty(node, "labelCaption", this.Description);

                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        // Only SDT bindings need a fieldSpecifier property. The helper resolves it
                        // from the model, the SDT reference and this node's FieldSpecifier.
                        SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
                    }

                    modifiedNodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Finds the node that defines the SDT this slot belongs to and builds its variable name
        /// recursively. Throws when the slot is not inside such a section, and the message names
        /// the Field.
        /// </summary>
        public string GetSDTVariableName()
        {
            var correspSDTNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (correspSDTNode == null)
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));

            return SDTHandlingHelper.GetSDTVariableName_recursive(correspSDTNode);
        }

        /// <summary>
        /// Variables and SDT variables are written with a leading ampersand, while attributes use
        /// their plain name. Any other Source value throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string value;
            var src = this.Source;
            switch (src)
            {
                case DynamicLayoutVariableSourceEnum.SDT:
                    value = string.Concat("&", this.GetSDTVariableName());
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    value = this.Attribute.GetName(this.FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    // Uses the same "Variable" id key as VariableName and the FormVariable yielded
                    // by GetVariables, so the declared variable and the layout reference agree.
                    value = string.Concat("&", this.GetVariableNameFromId("Variable"));
                    break;
                default:
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }

            return value;
        }

        /// <summary>
        /// Maps the template's own placeholder variable, "&amp;" plus the definition node's
        /// variable name, to this node's expression. AddControlsToTransformationMap and
        /// ApplyTransformation use the same inclusion test, so excluded optional slots get no
        /// mapping.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (!layoutDefinitionVariableNode.Optional || this.Include)
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    variableNameMap[string.Concat("&", layoutDefinitionVariableNode.GetVariableNameFromId("Variable"))] = GetAttributeValue();
                else
                {
                    // For SDT bindings the placeholder becomes a member access on the SDT
                    // variable. Inside a grid (grandparent BaseGridNode) it goes through the
                    // current row, for example "&Items.CurrentItem.Name". Otherwise it is
                    // "&Items.Name".
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        variableNameMap[string.Concat("&", layoutDefinitionVariableNode.GetVariableNameFromId("Variable"))] = string.Concat(GetAttributeValue(), ".CurrentItem.", FieldSpecifier);
                    }
                    else
                    {
                        variableNameMap[string.Concat("&", layoutDefinitionVariableNode.GetVariableNameFromId("Variable"))] = string.Concat(GetAttributeValue(), ".", FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Declares one form variable for Variable source and nothing otherwise. As an iterator it
        /// runs only when the caller enumerates the result.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                var variable = new Jalnora.Genexus.Common.Variable(varPart);
                // Any BasedOn kind other than Domain is resolved as an attribute. The as cast
                // leaves the reference null if the key resolves to another object type.
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                    variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                else
                    variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;

                yield return new FormVariable(variable, "Variable");
            }
        }

        /// <summary>
        /// Picks an attribute for this slot from the data source by a fixed order of preference:
        /// primary key, description attribute, image attribute, then a candidate based on the
        /// preferred domain. Each later rule runs only when no earlier one found a match.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute toBindTo = null;
            if (varDefinition.PreferPrimaryKey)
            {
                toBindTo = pkAtt;
                // SelectedKey is set whenever the primary key is preferred, even if pkAtt is null
                // and a later rule supplies the binding.
                this.SelectedKey = true;
            }

            if (toBindTo == null && varDefinition.PreferDescriptionAttribute)
                toBindTo = datt;

            if (toBindTo == null && varDefinition.PreferImageAttribute)
                toBindTo = iatt;

            // First domain pass: a candidate whose own BasedOn key equals the preferred domain
            // key.
            if (toBindTo == null && varDefinition.PreferAttributesBasedOnDomain != null)
                toBindTo = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

            // Second domain pass: resolves each candidate's BasedOn object and compares the key of
            // the domain it is based on, to catch attributes that reach the domain indirectly.
            if (toBindTo == null && varDefinition.PreferAttributesBasedOnDomain != null)
                toBindTo = candidateAttributes.FirstOrDefault(t => (KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject)?.DomainBasedOn?.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

            if (toBindTo != null)
            {
                // Field, BasedOn and Attribute are all filled from the chosen attribute, so the
                // binding works whichever Source is selected later.
                this.CandidateInternalName = toBindTo.Name;

                this.Field = toBindTo.Name;
                this.BasedOn = toBindTo.BasedOn;
                this.Attribute = new KBObjectReference(toBindTo.BasedOn.ObjKey);
                return;
            }

            // With no match, the candidate name falls back to the source's enum name, for example
            // "Variable".
            this.CandidateInternalName = this.Source.ToString();
        }

        /// <summary>
        /// A slot counts as included when Include is set or the layout definition does not mark it
        /// optional. The definition is looked up only when Include is false.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)((this.Parent as LayoutContentNode)
                                   ?.GetLayoutDefinitionUIElements()
                                   .Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName))).Optional;
        }

        #region IGridVariableNode Members

        /// <summary>
        /// Fixed grid answers for this node: it never shows in the selected grid and has no
        /// selection or grid key variable.
        /// </summary>
        public bool ShowInSelectedGrid
        {
            get { return false; }
        }

        public string SelectedVariableName
        {
            get { return null; }
        }

        public string GridKeyVariableName
        {
            get { return null; }
        }

        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }

        /// <summary>
        /// Derived from the node id with the "Variable" key rather than stored, so it follows the
        /// node's identity.
        /// </summary>
        public string VariableName
        {
            get { return this.GetVariableNameFromId("Variable"); }
        }

        #endregion

        #region IGridVariableNode Members

        /// <summary>
        /// Returns one generated assignment line, or an empty string when neither load rule
        /// applies. Server filtered grids copy an attribute into the variable. Data provider grids
        /// copy the field with the same name from the data provider item.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            var t = new System.Text.StringBuilder();
            if (GridType == GridType_Enum.ServerFilteredGrid && this.Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn.BasedOn == BasedOnType.Attribute &&
                LoadFromAttribute)
            {
                //Populate it from the attribute
                var att = new KBObjectReference(this.BasedOn.ObjKey);
                // For a variable CustomerName based on attribute CustomerName, the output is
                // "&CustomerName = CustomerName".
                t.AppendLine(string.Format("&{0} = {1}", this.VariableName,
                    att.GetName(this.FormDesignerPart.Model)));
            }
            else if (GridType == GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
            {
                // The variable name fills both {0} placeholders, so a variable Total with item
                // variable Item gives "&Total = &Item.Total". The data provider item must have a
                // field with the variable's name.
                t.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName,
                    baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }


            return t.ToString();
        }

        #endregion

        /// <summary>
        /// Fixed help page id that the designer opens for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20899;
        }

        #region IValidateNode Members

        /// <summary>
        /// The explicit IValidateNode member forwards to the node's own IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }

        #endregion
    }
}
