/*
 * Represents one variable slot of a dynamic layout and fills it from an attribute, a plain
 * variable or a field of a structured data type, as chosen by Source. All properties are stored in
 * the base node's property bag. IsVisibleProperty and GetDefaultValue decide which of them the
 * designer shows and what they start as, based on Source and on any enclosing grid node. During
 * generation, AddControlsToTransformationMap maps the slot's placeholder variable to this node's
 * expression, ApplyTransformation rewrites or removes the matching XML nodes, GetVariables
 * declares the backing variable and InitializeGridVariable emits grid load code. Every one of
 * these finds the slot definition by matching LayoutSlotName against the InternalName of the
 * layout definition's children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Artech.Common.Helpers.Language;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Layout Variable Node
    /// </summary>
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include"
                                                                              , InternalNameVisible = true
                                                                              , ImageProperties = "Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]

    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        #region Properties
        /// <summary>
        /// Builds the tree caption in two steps: a base text from Include and Source, then the slot
        /// name in parentheses. For example, an SDT named Customer with FieldSpecifier Name in slot
        /// Title gives "Customer.Name (Title)", and an excluded node in the same slot gives "Not
        /// Included (Title)".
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
                else if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    if (Attribute == null)
                        caption = "Attribute";
                    else
                        caption = Attribute.GetName(FormDesignerPart.Model);
                }
                else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    // Falls back to the base caption when the SDT, its name or the field specifier
                    // is missing, so a half-filled definition never shows a dangling dot.
                    if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
                        caption = base.InternalCaption;
                    else
                        caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                }
                else
                {
                    caption = this.InternalName;
                }
                if (!string.IsNullOrEmpty(LayoutSlotName))
                    return caption + " (" + LayoutSlotName + ")";
                else
                    return caption;
            }
        }
        /// <summary>
        /// Returns icon keys; the two NOT_INCLUDED keys are the ones registered by the IconDef
        /// attributes on this class. SDT-sourced nodes always use the SDT icon, whether or not they
        /// are included.
        /// </summary>
        public override string ImageName
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
                }
                else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    return "SDTVariable";
                }
                else
                {
                    return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
                }
            }
        }
        /// <summary>
        /// Names the slot in the layout definition that this node fills; the designer cannot edit
        /// it. Every lookup of the slot definition in this class compares it with a child's
        /// InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Defaults to true. IsVisibleProperty shows it only when the matching slot definition is
        /// optional, or when no definition is found.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { this.SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// Becomes the control's labelCaption in ApplyTransformation; its default comes from
        /// GetDefaultValue and depends on Source.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Chooses which property group (SDT, Variable or Attribute) applies and which branch every
        /// generation method takes; its default is the parent content node's DefaultSource.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { this.SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Shown only inside a grid. InferPropertiesFromDatasource sets it to true whenever the
        /// slot prefers the primary key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { this.SetPropertyValue("SelectedKey", value); }
        }

        #region SDT properties
        /// <summary>
        /// The designer cannot edit it; its default is resolved from the surrounding nodes through
        /// SDTHandlingHelper.GetSDTReference.
        /// </summary>
        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
        [System.ComponentModel.ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { this.SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Default is derived from Field (see GetDefaultValue); the full dotted path is written to
        /// the fieldSpecifier property and used in the caption.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [System.ComponentModel.Category("SDT Definition")]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }
        #endregion

        #region Variable properties
        /// <summary>
        /// Type source for the generated variable; GetVariables reads its ObjKey as either an
        /// attribute or a domain, and validation requires it for the Variable source.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { this.SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// When true in a standard grid, InitializeGridVariable assigns the based-on attribute to
        /// the variable.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { this.SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// When true in a data provider grid, InitializeGridVariable copies the matching field of
        /// the provider's current item into the variable.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { this.SetPropertyValue("LoadFromDataProvider", value); }
        }
        #endregion

        #region Attribute properties
        /// <summary>
        /// Used when Source is Attribute; InferPropertiesFromDatasource also fills it when the
        /// inferred attribute is based on an object.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }
        #endregion
        #endregion

        #region Abstract methods
        /// <summary>
        /// Decides designer visibility per property. gridNode is the enclosing grid found through
        /// GetParent and may be null outside a grid, which hides the grid-only properties.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();

            switch (propertyName)
            {
                case "FieldSpecifier":
                case "Field":
                case "SDT":
                    {
                        return (Source == DynamicLayoutVariableSourceEnum.SDT);
                    }
                case "BasedOn":
                case "VariableName":
                    {
                        return (Source == DynamicLayoutVariableSourceEnum.Variable);
                    }
                // Visible only for a variable based on an object, inside a grid that has no data
                // provider, so it never shows together with LoadFromDataProvider. BasedOn is read
                // from the property bag passed in rather than from this node.
                case "LoadFromAttribute":
                    {
                        if (Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                            if (basedOn != null && basedOn.BasedOn == BasedOnType.Object)
                                return (gridNode != null && gridNode.DataProvider == null);
                        }
                        return false;
                    }
                case "LoadFromDataProvider":
                    {
                        if (Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            if (gridNode != null)
                                return gridNode.DataProvider != null;
                            else
                                return false;
                        }
                        return false;
                    }
                case "Attribute":
                    {
                        return (Source == DynamicLayoutVariableSourceEnum.Attribute);
                    }

                // Looks up this node's slot definition among the parent's layout definition
                // elements. A found slot shows Include only when it is optional; a missing one
                // leaves it visible.
                case "Include":
                    {
                        LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                        if (varDefinition != null)
                            return varDefinition.Optional;
                        return true;
                    }

                case "SelectedKey":
                    {
                        return (gridNode != null);
                    }

                default:
                    return true;
            }
        }
        /// <summary>
        /// Returns true only when a non-null default was produced. Boxed booleans are never null,
        /// so both Load properties always report a default, while Description under the SDT source
        /// reports none.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            string attributeName;
            KBObjectReference sdt;
            BaseGridNode gridNode;

            switch (propertyName)
            {
                case "Description":
                    {
                        DynamicLayoutVariableSourceEnum source = this.Source;
                        if (source == DynamicLayoutVariableSourceEnum.Attribute)
                            value = GetDefaultDescriptionForAttribute(properties);
                        else if (source == DynamicLayoutVariableSourceEnum.Variable)
                            value = GetDefaultDescriptionForVariable(properties);
                        else
                            value = null;
                        break;
                    }

                case "Source":
                    {
                        // Requires the parent to be a LayoutContentNode, because the default
                        // source is taken from it.
                        value = (this.Parent as LayoutContentNode).DefaultSource;
                        break;
                    }

                case "SDT":
                    {
                        Helpers.SDTHandlingHelper.GetSDTReference(this, out sdt, out attributeName);
                        value = sdt;
                        break;
                    }

                // Prefixes the field with the attribute name from the SDT reference when one
                // exists: attribute Items and Field Name give "Items.Name", and an empty attribute
                // name gives just "Name".
                case "FieldSpecifier":
                    {
                        Helpers.SDTHandlingHelper.GetSDTReference(this, out sdt, out attributeName);
                        if (!string.IsNullOrEmpty(attributeName))
                            value = attributeName + "." + this.Field;
                        else
                            value = Field;
                        break;
                    }

                case "LoadFromDataProvider":
                    {
                        gridNode = this.GetParent<BaseGridNode>();
                        // True only inside a grid that has a data provider, which matches the case
                        // where IsVisibleProperty shows this property.
                        value = (gridNode != null && gridNode.DataProvider != null);
                        break;
                    }

                case "LoadFromAttribute":
                    {
                        gridNode = this.GetParent<BaseGridNode>();
                        // True only inside a grid that has a base transaction.
                        value = (gridNode != null && gridNode.BaseTrn != null);
                        break;
                    }
                default:
                    value = null;
                    break;
            }
            return value != null;
        }
        /// <summary>
        /// Uses the referenced attribute's contextual title. With no attribute set, it uses the
        /// singular form of InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            object result;
            KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attribute != null)
            {
                Genexus.Common.Objects.Attribute attr = attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
                result = attr.ContextualTitleProperty;
            }
            else
            {
                result = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }

            return result;
        }
        /// <summary>
        /// An object-based variable takes the contextual title of that attribute. Otherwise
        /// InternalName is singularized and a space is inserted wherever a lowercase letter meets
        /// an uppercase one: if ToSingular returns "CustomerName", the result is "Customer Name",
        /// while "ABCName" stays as is because no lowercase letter precedes an uppercase one.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object result;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Object)
            {
                Genexus.Common.Objects.Attribute attribute = (Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
                result = attribute.ContextualTitleProperty;
            }
            else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                result = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                result = string.Empty;
            }
            return result;
        }
        /// <summary>
        /// Skips all checks only for an optional slot that is excluded. An excluded but mandatory
        /// slot is still validated, because generation keeps it. Each error names the slot and the
        /// parent's caption and points to this node.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool mustValidate = true;

            if (!Include)
                mustValidate = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;

            if (!mustValidate)
                return true;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        if (this.Attribute == null)
                        {
                            output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption)
                                                                                , MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
                            return false;
                        }
                        return true;
                    }
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        if (this.BasedOn == null)
                        {
                            output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption)
                                                                                , MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
                            return false;
                        }
                        // The variable name must be one or more ASCII letters, digits or
                        // underscores, so "My Var" or "Año" fail here.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption)
                                                                                , MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
                            return false;
                        }
                        return true;
                    }
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        if (string.IsNullOrEmpty(this.FieldSpecifier))
                        {
                            output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption)
                                                                                , MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
                            return false;
                        }
                        return true;
                    }
                default:
                    return true;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Edits the layout XML for this slot. An optional slot that is excluded has every node
        /// matched by its XPath expression removed. Otherwise each match is rewritten and appended
        /// to modifiedNodes, including mandatory slots whose Include is false.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

            if (varDefinition.Optional && !this.Include)
            {
                // Matches are collected first so that nodes are not removed while the selection is
                // still being enumerated.
                List<XmlNode> removeItem = new List<XmlNode>();
                foreach (XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    removeItem.Add(n);
                }

                foreach (XmlNode n in removeItem)
                {
                    n.ParentNode.RemoveChild(n);
                }
            }
            else
            {
                foreach (XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    // Points the control at this node's data: an attribute name, or an
                    // ampersand-prefixed variable name for the Variable and SDT sources.
                    n.Attributes["attribute"].Value = GetAttributeValue();
                    SDLayoutHelper.SetProperty(n, "labelCaption", Description);
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        // Only SDT-sourced controls get a field specifier, resolved from the SDT
                        // reference and the dotted FieldSpecifier.
                        SDLayoutHelper.SetProperty(n, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
                    }
                    modifiedNodes.Add(n);
                }
            }
        }

        /// <summary>
        /// Finds the node that defines the SDT and computes the variable name recursively from it.
        /// Throws when this node is not inside an SDT section, naming Field in the message.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtDefinerNode = Helpers.SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtDefinerNode == null)
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));
            return Helpers.SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
        }

        /// <summary>
        /// Produces the expression written into the control. The Attribute source gives the
        /// attribute name, and the other two give an ampersand-prefixed variable name, so a
        /// variable named Total becomes "&amp;Total". Any other source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string attributeValue;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attributeValue = this.Attribute.GetName(FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    attributeValue = "&" + this.GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    attributeValue = "&" + this.GetSDTVariableName();
                    break;
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }

            return attributeValue;
        }

        /// <summary>
        /// Maps the slot's placeholder variable (the definition's variable prefixed with "&amp;")
        /// to this node's expression, using the same inclusion test as ApplyTransformation. The
        /// indexer overwrites any earlier entry for the same key.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
            if (!varDefinition.Optional || this.Include)
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    // Attribute and variable sources map directly, so a placeholder "&Var" might
                    // become "CustomerName" or "&Total".
                    variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
                }
                else //SDT
                {
                    // When we are using an SDT from a grid, we need to replace the variable by the current item within the grid
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(base.Model) as Genexus.Common.Objects.SDT;
                        // Inside a grid, the helper builds an expression over the grid's current
                        // item from the variable, the SDT and the field specifier.
                        variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, this.FieldSpecifier);
                    }
                    else
                    {
                        // Outside a grid the field is reached by dotted access: "&Order" with
                        // FieldSpecifier "Lines.Qty" gives "&Order.Lines.Qty".
                        variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
                    }
                }
            }
        }
        /// <summary>
        /// Yields one variable, and only for the Variable source; as an iterator, the body runs
        /// only when the result is enumerated. The variable is typed by a domain when BasedOn says
        /// Domain and by an attribute otherwise, and it is registered under the id "Variable", the
        /// same id VariableName resolves.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);
                if (this.BasedOn.BasedOn != BasedOnType.Domain)
                    variable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
                else
                    variable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Variable");
            }
        }

        /// <summary>
        /// Picks the attribute for this slot from a data source by preference order: primary key,
        /// then description attribute, then image attribute, then a domain match. Each later step
        /// runs only while nothing has been found. A match copies its name into
        /// CandidateInternalName and Field and its type into BasedOn; no match names the node after
        /// its Source, for example "Variable".
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute attFound = null;

            if (varDefinition.PreferPrimaryKey)
            {
                attFound = pkAtt;
                // Set as soon as the slot prefers the primary key, before checking whether pkAtt
                // is null.
                this.SelectedKey = true;
            }
            if (attFound == null && varDefinition.PreferDescriptionAttribute)
            {
                attFound = datt;
            }
            if (attFound == null && varDefinition.PreferImageAttribute)
            {
                attFound = iatt;
            }
            if (attFound == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // First tries attributes whose BasedOn key equals the preferred domain directly.
                attFound = candidateAttributes.FirstOrDefault(t => t.BasedOn != null && t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
                if (attFound == null)
                {
                    // Then tries attributes whose based-on object is itself typed by the preferred
                    // domain, one level of indirection further.
                    attFound = candidateAttributes.FirstOrDefault(t =>
                    {
                        IDomainTypedObject typedObject = t.BasedOn != null ? Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
                        return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                    });

                }
            }

            if (attFound != null)
            {
                CandidateInternalName = attFound.Name;
                Field = attFound.Name;
                BasedOn = attFound.BasedOn;
                // Only object-based attributes also fill Attribute, so a domain-based match leaves
                // it as it was.
                if (attFound.BasedOn != null && attFound.BasedOn.BasedOn == BasedOnType.Object)
                    Attribute = new KBObjectReference(attFound.BasedOn.ObjKey);
            }
            else
                CandidateInternalName = this.Source.ToString();
        }
        /// <summary>
        /// A node is included unless its slot is optional and Include is false. This is the same
        /// test that ApplyTransformation and AddControlsToTransformationMap apply when choosing
        /// whether to remove or keep the slot.
        /// </summary>
        private bool WillBeIncluded()
        {
            return (Include || !(((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional));
        }
        #region IGridVariableNode
        /// <summary>
        /// This node never feeds a selection grid or a grid key, so these members return fixed
        /// values.
        /// </summary>
        public bool ShowInSelectedGrid => false;

        public string SelectedVariableName => null;

        public string GridKeyVariableName => null;

        /// <summary>
        /// Resolves the name registered under the id "Variable". Validation checks it and the grid
        /// load code uses it.
        /// </summary>
        public string VariableName => this.GetVariableNameFromId("Variable");
        string IGridVariableNode.InternalName => this.InternalName;

        /// <summary>
        /// Returns load statements for the variable, or an empty string when nothing applies or the
        /// grid type is neither standard nor data provider.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            System.Text.StringBuilder variableString = new System.Text.StringBuilder();

            switch (GridType)
            {
                case GridType_Enum.Standard:
                    {
                        // A standard grid with an object-based variable emits "&Total =
                        // OrderTotal", assigning the attribute's value.
                        if (this.BasedOn.BasedOn == BasedOnType.Object && this.LoadFromAttribute)
                        {
                            KBObjectReference attrRef = new KBObjectReference(this.BasedOn.ObjKey);
                            variableString.AppendLine(String.Format("&{0} = {1}", this.VariableName, attrRef.GetName(this.FormDesignerPart.Model)));
                        }
                        break;
                    }
                case GridType_Enum.DataProviderGrid:
                    {
                        if (this.LoadFromDataProvider)
                        {
                            // The variable name fills both placeholders, so "&Total = &Item.Total"
                            // relies on the provider item having a field with the variable's name;
                            // Item stands for the grid's DataProviderSdtItem variable.
                            variableString.AppendLine(String.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                        }
                        break;
                    }
            }
            return variableString.ToString();
        }
        #endregion
        #endregion

        public override int GetHelpPageId()
        {
            return 20899;
        }
        /// <summary>
        /// Explicit interface implementation that forwards to the base class's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return IsValid();
        }
    }
}
