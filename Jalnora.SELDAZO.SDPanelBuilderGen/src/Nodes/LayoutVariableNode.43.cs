/*
 * Fills one variable slot of a layout definition inside a dynamic layout, taking the slot's value
 * from an attribute, a standalone variable, or a field of an SDT held by an enclosing node. Every
 * property is kept in the base node's property bag. IsVisibleProperty and GetDefaultValue decide,
 * per property name, which properties show and what defaults they take, mostly from Source and
 * from an enclosing BaseGridNode. During generation, AddControlsToTransformationMap records how
 * the slot's placeholder variable is renamed, and ApplyTransformation rewrites or removes the
 * matching XML nodes; both build the new name through GetAttributeValue. Several members find the
 * slot's definition by matching a child InternalName of the parent LayoutContentNode's layout
 * definition against LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Helpers.Language;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
    class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        #region Properties
        /// <summary>
        /// Caption shown in the designer tree, built from Include, Source and LayoutSlotName. For
        /// example, an included attribute node named CustomerName in slot Title reads "CustomerName
        /// (Title)", and an excluded node in that slot reads "Not Included (Title)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string description = null;
                if (Include)
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute != null)
                                description = Attribute.GetName(FormDesignerPart.Model);
                            else
                                description = "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Falls back to the base caption unless both the SDT name and the
                            // field specifier are available, so a half-configured SDT node still
                            // shows a caption.
                            if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
                                description = base.InternalCaption;
                            else
                                description = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), this.FieldSpecifier);
                            break;

                        case DynamicLayoutVariableSourceEnum.Variable:
                            description = (string)this.InternalName;
                            break;

                        default:
                            description = (string)this.InternalName;
                            break;
                    }
                }
                else
                    description = "Not Included";
                // The slot name is appended only when it is set, so nodes not bound to a slot show
                // the bare description.
                if (!string.IsNullOrEmpty(LayoutSlotName))
                    return description + " (" + LayoutSlotName + ")";
                else
                    return description;
            }
        }
        /// <summary>
        /// The SDT source always shows the SDT icon whether or not it is included. Attribute and
        /// variable sources switch to the NOT_INCLUDED icons declared on the class when
        /// WillBeIncluded is false, and unknown sources use the variable icons.
        /// </summary>
        public override string ImageName
        {
            get
            {
                DynamicLayoutVariableSourceEnum source = Source;
                switch (source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
                    default:
                        break;
                }

                return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
            }
        }
        /// <summary>
        /// Name of the layout-definition slot this node fills. ApplyTransformation,
        /// AddControlsToTransformationMap, WillBeIncluded and validation find the slot definition
        /// by comparing it with the definitions' InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// When false and the slot is optional, ApplyTransformation deletes the slot's XML nodes
        /// and AddControlsToTransformationMap adds no mapping. For a mandatory slot the value is
        /// ignored and the slot is kept.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        public bool Include
        {
            get { return this.GetPropertyValue<bool>("Include"); }
            set { this.SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// Written into each matched layout node as its labelCaption property. GetDefaultValue
        /// derives its default from the attribute or the variable name, depending on Source.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description//labelCaption
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }


        /// <summary>
        /// Selects which property group (attribute, variable or SDT) is visible, what
        /// GetAttributeValue produces and which checks validation runs. Its default is the parent
        /// LayoutContentNode's DefaultSource.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { this.SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Set to true by InferPropertiesFromDatasource when the slot prefers the primary key.
        /// IsVisibleProperty shows it only when the node sits under a BaseGridNode.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool SelectedKey//includeInSelectionKey
        {
            get { return this.GetPropertyValue<bool>("SelectedKey"); }
            set { this.SetPropertyValue("SelectedKey", value); }
        }


        /// <summary>
        /// SDT whose field this node shows; the default comes from
        /// SDTHandlingHelper.GetSDTReference on this node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }


        /// <summary>
        /// Field name inside the SDT. It is also set from the preferred attribute's name by
        /// InferPropertiesFromDatasource.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string Field
        {
            get { return this.GetPropertyValue<string>("Field"); }
            set { this.SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Default is the SDT prefix plus the Field, e.g. prefix "Items" and Field "Name" give
        /// "Items.Name", or just "Name" when the prefix is empty. Validation rejects an empty value
        /// for the SDT source.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return this.GetPropertyValue<string>("FieldSpecifier"); }
            set { this.SetPropertyValue("FieldSpecifier", value); }
        }


        /// <summary>
        /// Domain or attribute the generated variable is based on. Validation requires it for the
        /// Variable source, and GetVariables and InitializeGridVariable dereference it.
        /// </summary>
        [Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition]
        public BasedOnReference BasedOn
        {
            get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { this.SetPropertyValue("BasedOn", value); }
        }


        /// <summary>
        /// Only shown for a variable based on an attribute inside a grid without a data provider.
        /// InitializeGridVariable then assigns the attribute to the variable for the default grid
        /// type.
        /// </summary>
        [Category("Variable Definition")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromAttribute
        {
            get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
            set { this.SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Only shown for a variable inside a grid with a data provider. InitializeGridVariable
        /// then copies the same-named member of the data provider item.
        /// </summary>
        [Category("Variable Definition")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromDataProvider
        {
            get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { this.SetPropertyValue("LoadFromDataProvider", value); }
        }

        /// <summary>
        /// Attribute placed in the slot when Source is Attribute. GetAttributeValue reads its name,
        /// and validation requires it for that source.
        /// </summary>
        [Category("Attribute Definition")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
        public KBObjectReference Attribute
        {
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }

        #endregion
        #region Node Private Functions
        /// <summary>
        /// BasedOn is read from the given property bag rather than from this node, so the answer
        /// follows the values being edited. Property names not listed here are always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode node = GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "Attribute":
                    return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "SDT":
                case "FieldSpecifier":
                case "Field":
                    return this.Source == DynamicLayoutVariableSourceEnum.SDT;
                case "VariableName":
                case "BasedOn":
                    return this.Source == DynamicLayoutVariableSourceEnum.Variable;
                case "LoadFromAttribute":
                    if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;
                    // LoadFromAttribute only makes sense when the variable is based on an
                    // attribute and the grid has no data provider to load from.
                    BasedOnReference trn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (trn == null) return false;
                    if (trn.BasedOn != BasedOnType.Attribute)
                        return false;
                    if (node == null)
                        return false;
                    return node.DataProvider == null;
                case "LoadFromDataProvider":
                    if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;
                    if (node == null)
                        return false;
                    return node.DataProvider != null;
                // The selection key only applies inside a grid, so the property is hidden when no
                // BaseGridNode ancestor exists.
                case "SelectedKey":
                    return node != null;
                // Include can be edited only for slots whose definition is optional; it stays
                // visible when no slot definition matches LayoutSlotName.
                case "Include":
                    //Check if its the child of a LayoutDefinitionVariableNode with .Optional = false
                    var parentLayout = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode)
                        .GetLayoutDefinitionUIElements()
                        .Children
                        .FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                    if (parentLayout != null)
                        return parentLayout.Optional;
                    else
                        return true;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced. Description has no default for the SDT
        /// source, and names not listed get none.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            KBObjectReference sdtReference;
            string sdtPrefix;
            BaseGridNode parentGrdNode;
            switch (propertyName)
            {
                case "Description":
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            value = GetDefaultDescriptionForAttribute(properties);
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = GetDefaultDescriptionForVariable(properties);
                            break;
                    }
                    return value != null;
                case "Source":
                    // The source is inherited from the LayoutContentNode that holds this node.
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    return value != null;
                case "SDT":
                    // The helper returns both the SDT reference and a prefix; only the reference
                    // is used here, and FieldSpecifier uses the prefix.
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtPrefix);
                    value = sdtReference;
                    return value != null;
                case "FieldSpecifier":
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtPrefix);
                    if (!string.IsNullOrEmpty(sdtPrefix))
                        value = sdtPrefix + "." + properties.GetPropertyValue<string>("Field");
                    else
                        value = properties.GetPropertyValue<string>("Field");
                    return value != null;
                // The value is a boxed bool and never null, so this default is always supplied:
                // true only when an ancestor grid has a data provider.
                case "LoadFromDataProvider":
                    parentGrdNode = GetParent<BaseGridNode>();
                    value = parentGrdNode != null && parentGrdNode.DataProvider != null;
                    return value != null;
                // Defaults to true only when an ancestor grid has a base transaction; like
                // LoadFromDataProvider, a default is always supplied.
                case "LoadFromAttribute":
                    parentGrdNode = GetParent<BaseGridNode>();
                    value = parentGrdNode != null && parentGrdNode.BaseTrn != null;
                    return value != null;
                default:
                    value = null;
                    return value != null;
            }
        }

        /// <summary>
        /// Uses the attribute's contextual title when an attribute is set, otherwise the singular
        /// form of the node's InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            Jalnora.Architecture.Common.Objects.KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (att != null)
                return (att.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            
            return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// Variables not based on an attribute take their name, made singular, with a space
        /// inserted at each lower-to-upper case change. For example, if Pluralizer turns
        /// "OrderLines" into "OrderLine", the regex gives "Order Line". Variables based on an
        /// attribute take that attribute's contextual title.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            if ((properties.GetPropertyValue<BasedOnReference>("BasedOn") == null) ||
                (properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn != BasedOnType.Attribute))
            {
                if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                {
                    value = string.Empty;
                }
                else
                {
                    value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular((string)properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                }
            }
            else
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model,
                    properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;

            return value;
        }



        /// <summary>
        /// An excluded node in an optional slot skips the checks entirely. Otherwise the first
        /// failing check for the current Source adds one message at Information level and returns
        /// false.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool validate = true;
            if (!Include)
            {
                validate = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode)
                    .GetLayoutDefinitionUIElements()
                    .Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
            }
            if (validate)
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (this.Attribute == null)
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Information,
                                new ObjectDesigner.FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (this.BasedOn == null)
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Information,
                                new ObjectDesigner.FormDesignerPosition(this)));
                            return false;
                        }
                        // The generated variable name may hold only letters, digits and
                        // underscores, e.g. "Order_1" passes and "Order-1" fails.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Information,
                                new ObjectDesigner.FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        if (string.IsNullOrEmpty(this.FieldSpecifier))
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Information,
                                new ObjectDesigner.FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                }
            }
            return true;
        }
        #endregion
        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// Finds the slot definition, then applies its XPath expression to the layout XML. For an
        /// optional, excluded slot the matches are removed. Otherwise each match is bound to this
        /// node's value.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode var = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

            if (var.Optional && !this.Include)
            {
                // Matches are collected first and removed afterwards, so the selection is not
                // altered while it is being enumerated.
                List<XmlNode> toRemove = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(var.VariableXpathSearchExpression))
                {
                    toRemove.Add(node);
                }

                foreach (XmlNode node in toRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                // Each matched node gets the replacement name from GetAttributeValue in its
                // attribute value, the Description as its label, and for SDT sources a field
                // specifier resolved by SDTHandlingHelper.
                foreach (XmlNode node in xml.SelectNodes(var.VariableXpathSearchExpression))
                {
                    //Change Attribute
                    node.Attributes["attribute"].Value = GetAttributeValue();

                    SDLayoutHelper.SetProperty(node, "labelCaption", this.Description);

                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        SDLayoutHelper.SetProperty(node, "fieldSpecifier",
                            (string)SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
                    }

                    // Records every rewritten node for the caller; removed nodes are not recorded.
                    modifiedNodes.Add(node);
                }
            }
        }
        /// <summary>
        /// Throws when no enclosing node defines the SDT, naming the Field in the message;
        /// otherwise the helper resolves the variable name starting from that definer.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtDefiner = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtDefiner == null)
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));
            return (string)SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefiner);
        }

        /// <summary>
        /// Gets the transformed attribute name, inside a xml node.
        /// </summary>
        private string GetAttributeValue()
        {
            string attributeValue;
            // Attributes keep their plain name, while variables and SDTs get a leading "&", e.g. a
            // variable named Title becomes "&Title". Any other source throws.
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attributeValue = (string)this.Attribute.GetName(FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    attributeValue = (string)("&" + GetVariableNameFromId("Variable"));
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    attributeValue = (string)("&" + GetSDTVariableName());
                    break;

                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }
            return attributeValue;
        }

        #endregion
        #region IDynamicLayoutContentNode Members


        /// <summary>
        /// Maps the slot definition's placeholder variable, "&amp;" plus its "Variable" name, to
        /// this node's replacement, using the same inclusion rule as ApplyTransformation. SDT
        /// sources append the field specifier, with ".CurrentItem." when the grandparent is a grid.
        /// For example, SDT variable Products and field Name inside a grid give
        /// "&amp;Products.CurrentItem.Name".
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode var = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

            if (!var.Optional || this.Include)
            {
                if ((this.Source == DynamicLayoutVariableSourceEnum.Attribute) ||
                    (this.Source == DynamicLayoutVariableSourceEnum.Variable))
                {
                    variableNameMap["&" + var.GetVariableNameFromId("Variable")] = GetAttributeValue();
                }
                else
                {
                    if (this.Parent.Parent is BaseGridNode)
                        variableNameMap["&" + var.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
                    else
                        variableNameMap["&" + var.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
                }
            }
        }

        #endregion


        #region IVariablesGenerator Members

        /// <summary>
        /// Declares one variable, only for the Variable source, under the id "Variable" that
        /// VariableName and GetAttributeValue also resolve. A BasedOn of type Domain sets the
        /// domain, and any other type is looked up as an attribute.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable var = new Variable(varPart);
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                    var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
                else
                    var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(var, "Variable");
            }
        }

        #endregion

        #region Layout Procedure APIs
        /// <summary>
        /// Picks the preferred attribute in this order: primary key, description attribute, image
        /// attribute, a candidate based directly on the preferred domain, then a candidate whose
        /// base object's own domain is that domain. Each step runs only if the earlier ones found
        /// nothing.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt,
            List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute preferred = null;
            //Primary Key
            if (varDefinition.PreferPrimaryKey)
            {
                preferred = pkAtt;
                // The selection key is set whenever the slot prefers the primary key, even if
                // pkAtt is null and a later step supplies the attribute.
                this.SelectedKey = true;
            }

            //Title
            if (preferred == null && varDefinition.PreferDescriptionAttribute)
                preferred = datt;

            //Image
            if (preferred == null && varDefinition.PreferImageAttribute)
                preferred = iatt;

            //By Based On
            if (preferred == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                preferred = candidateAttributes.FirstOrDefault(t => (t.BasedOn.ObjKey) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            }

            //By Based On data type
            if (preferred == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                preferred = candidateAttributes.FirstOrDefault(t =>
                {
                    IDomainTypedObject typedObject = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
                    return typedObject != null && typedObject.DomainBasedOn != null &&
                        typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });
            }

            // A found attribute fills the name, field, BasedOn and Attribute together. Without
            // one, the internal name falls back to the source's name, e.g. "Attribute".
            if (preferred != null)
            {
                this.CandidateInternalName = preferred.Name;
                this.Field = preferred.Name;
                this.BasedOn = preferred.BasedOn;
                this.Attribute = new KBObjectReference(preferred.BasedOn.ObjKey);
            }
            else
                this.CandidateInternalName = this.Source.ToString();
        }
        #endregion

        /// <summary>
        /// A node counts as included when Include is set or its slot definition is not optional.
        /// </summary>
        private bool WillBeIncluded()
        {
            return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode)
                .GetLayoutDefinitionUIElements()
                .Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
        }


        #region IGridVariableNode Members

        /// <summary>
        /// Explicit interface implementation that exposes the node's InternalName as a string.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get { return (string)this.InternalName; }
        }

        /// <summary>
        /// Never shown in a selected grid, and it supplies no selection or key variable names.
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

        #endregion


        #region ISDTVariableNode Members

        /// <summary>
        /// Name of the generated variable, resolved from the "Variable" id; validation checks its
        /// characters, and InitializeGridVariable writes it into code.
        /// </summary>
        public string VariableName
        {
            get { return (string)this.GetVariableNameFromId("Variable"); }
        }

        #endregion


        #region IGridVariableNode Members


        /// <summary>
        /// Returns assignment code or an empty string. For the default grid type with
        /// LoadFromAttribute and an attribute-based variable, it emits e.g. "&amp;Price =
        /// ProductPrice". For a data provider grid with LoadFromDataProvider, it emits e.g.
        /// "&amp;Price = &amp;Item.Price", where Item is the grid's data provider item variable.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();
            if (GridType == default(GridType_Enum))
            {
                if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
                {
                    KBObjectReference objRef = new KBObjectReference(this.BasedOn.ObjKey);
                    sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, objRef.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (this.LoadFromDataProvider)
                {
                    sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }

        #endregion

        #region IValidateNode Members

        /// <summary>
        /// Validity is decided by the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }

        #endregion
    }
}
