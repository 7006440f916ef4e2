/*
 * Models one variable slot of a panel layout, filled from a variable, an attribute or an SDT
 * field. Each property is read from and written to the node's property bag, and IsVisibleProperty
 * and GetDefaultValue decide what the designer shows and which defaults it fills in, mostly by
 * Source. The slot definition is found in the layout definition by matching its InternalName
 * against LayoutSlotName, and inclusion, validation and XML transformation all depend on it. When
 * the layout is built, ApplyTransformation rewrites or removes the matching XML nodes, and
 * AddControlsToTransformationMap maps the definition's variable name to this node's reference.
 * GetVariables and InitializeGridVariable supply the variable declaration and grid loading code
 * for the Variable source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two NOT_INCLUDED icon keys declared here are the names ImageName returns for excluded
    /// slots. The "Variable" id in VariableDef is the same id passed to GetVariableNameFromId
    /// throughout the class.
    /// </summary>
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Protected, "{InternalName}", true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the tree caption from the inclusion flag and Source, then appends the slot name
        /// in parentheses when one is set. Example: Attribute source whose attribute is named
        /// CustomerName in slot Title gives "CustomerName (Title)". The check uses Include alone,
        /// not WillBeIncluded, so a node with Include false reads "Not Included" even when its slot
        /// is mandatory.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string desc;
                if (!this.Include)
                {
                    desc = "Not Included";
                }
                else
                {
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (this.Attribute != null)
                                desc = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
                            else
                                desc = "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // The "Sdt.Field" form needs both a non-empty SDT name and a non-empty
                            // FieldSpecifier; otherwise the base caption is used.
                            if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
                                desc = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
                            else
                                desc = base.InternalCaption;
                            break;
                        default:
                            desc = this.InternalName;
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(this.LayoutSlotName))
                {
                    return desc + " (" + LayoutSlotName + ")";
                }
                else
                {
                    return desc;
                }
            }
        }

        /// <summary>
        /// An SDT source always gets the SDT icon whatever its inclusion state. Attribute and
        /// Variable sources switch to the not-included icons when WillBeIncluded is false.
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
                        if (this.WillBeIncluded())
                            return "Attribute";
                        else
                            return "NOT_INCLUDED_ATT";
                    default:
                        if (this.WillBeIncluded())
                            return "Variable";
                        else
                            return "NOT_INCLUDED_VAR";
                }
            }
        }

        /// <summary>
        /// Ties this node to its slot definition: every lookup of the definition matches a child's
        /// InternalName against this value. It is read-only in the designer and defaults to the
        /// empty string.
        /// </summary>
        [NodePropertyDefinition()]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get
            {
                return base.GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                this.SetPropertyValue("LayoutSlotName", value);
            }
        }

        /// <summary>
        /// Defaults to true. It only excludes the slot when the matching definition is optional;
        /// WillBeIncluded and ApplyTransformation both treat a non-optional slot as included
        /// regardless of this flag.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool Include
        {
            get
            {
                return base.GetPropertyValue<bool>("Include");
            }
            set
            {
                this.SetPropertyValue("Include", value);
            }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get
            {
                return base.GetPropertyValue<string>("Description");
            }
            set
            {
                this.SetPropertyValue("Description", value);
            }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get
            {
                return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
            }
            set
            {
                this.SetPropertyValue("Source", value);
            }
        }

        /// <summary>
        /// Shown only when the node sits under a grid (see IsVisibleProperty).
        /// InferPropertiesFromDatasource sets it to true whenever the slot definition prefers the
        /// primary key.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Include In Selection Key")]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool SelectedKey
        {
            get
            {
                return base.GetPropertyValue<bool>("SelectedKey");
            }
            set
            {
                this.SetPropertyValue("SelectedKey", value);
            }
        }

        /// <summary>
        /// Its default comes from SDTHandlingHelper.GetSDTReference through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference SDT
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                this.SetPropertyValue("SDT", value);
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string Field
        {
            get
            {
                return base.GetPropertyValue<string>("Field");
            }
            set
            {
                this.SetPropertyValue("Field", value);
            }
        }

        /// <summary>
        /// Defaults to the SDT name, a dot and Field, or to Field alone when no SDT name is found.
        /// Example: SDT name "Products" and Field "Price" give "Products.Price".
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get
            {
                return base.GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                this.SetPropertyValue("FieldSpecifier", value);
            }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get
            {
                return base.GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                this.SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Used by InitializeGridVariable for grids of the default type; its default is true when
        /// the parent grid has a base transaction.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromAttribute
        {
            get
            {
                return base.GetPropertyValue<bool>("LoadFromAttribute");
            }
            set
            {
                this.SetPropertyValue("LoadFromAttribute", value);
            }
        }

        /// <summary>
        /// Used by InitializeGridVariable for data provider grids; its default is true when the
        /// parent grid has a data provider.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            get
            {
                return base.GetPropertyValue<bool>("LoadFromDataProvider");
            }
            set
            {
                this.SetPropertyValue("LoadFromDataProvider", value);
            }
        }

        /// <summary>
        /// InferPropertiesFromDatasource fills this from the chosen attribute's BasedOn key.
        /// </summary>
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                this.SetPropertyValue("Attribute", value);
            }
        }

        
        /// <summary>
        /// Decides which properties the designer shows, mainly by Source. Names not listed here are
        /// always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Null when the node is not inside a grid, which hides SelectedKey and both Load
            // flags.
            BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "LoadFromAttribute":
                    if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;
                    // BasedOn is read from the passed property bag, so visibility follows the
                    // value being edited rather than the stored property.
                    BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
                        return false;
                    // LoadFromAttribute appears only for an attribute-based variable inside a grid
                    // that has no data provider; LoadFromDataProvider covers the opposite case.
                    return baseGridNode != null && baseGridNode.DataProvider == null;
                case "LoadFromDataProvider":
                    if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;
                    return baseGridNode != null && baseGridNode.DataProvider != null;
                case "Attribute":
                    return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "BasedOn":
                case "VariableName":
                    return this.Source == DynamicLayoutVariableSourceEnum.Variable;
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return this.Source == DynamicLayoutVariableSourceEnum.SDT;
                case "Include":
                    // The parent is cast and dereferenced directly, so this branch requires a
                    // LayoutContentNode parent. Include stays visible when no slot definition
                    // matches the name or the definition is optional.
                    var slotDef = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                    return slotDef == null || slotDef.Optional;
                case "SelectedKey":
                    return baseGridNode != null;
                default:
                    return true;
            }
        }


        /// <summary>
        /// Returns true only when a non-null default was produced, and value is left null
        /// otherwise. The two Load cases always produce a boxed bool, so they always report a
        /// default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            string sdtName;
            KBObjectReference sdtReference;
            value = null;
            switch (propertyName)
            {
                case "LoadFromAttribute":
                    var baseGridNode = this.GetParent<BaseGridNode>();
                    // Default: load from the attribute when the parent grid has a base
                    // transaction.
                    value = baseGridNode != null && baseGridNode.BaseTrn != null;
                    break;
                case "LoadFromDataProvider":
                    var baseGridNode2 = this.GetParent<BaseGridNode>();
                    value = baseGridNode2 != null && baseGridNode2.DataProvider != null;
                    break;
                case "SDT":
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
                    value = sdtReference;
                    break;
                case "FieldSpecifier":
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
                    // Example: SDT name "Products" and Field "Price" give "Products.Price"; with
                    // no SDT name the default is just "Price".
                    if (!string.IsNullOrEmpty(sdtName))
                        value = sdtName + "." + properties.GetPropertyValue<string>("Field");
                    else
                        value = properties.GetPropertyValue<string>("Field");
                    break;
                case "Description":
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            value = this.GetDefaultDescriptionForAttribute(properties);
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = this.GetDefaultDescriptionForVariable(properties);
                            break;
                        default:
                            // SDT sources get no default description, so GetDefaultValue returns
                            // false for them.
                            value = null;
                            break;
                    }
                    break;
                case "Source":
                    // The Source default comes from the parent layout content node's
                    // DefaultSource.
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    break;
                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        /// <summary>
        /// Uses the referenced attribute's contextual title. With no attribute reference, it falls
        /// back to the singular form of the node's InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
        {
            var attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attRef != null)
            {
                return (attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            }
            else
            {
                //attRef is null, so we use the singular form of the variable name
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
        }


        /// <summary>
        /// An attribute-based variable takes the attribute's contextual title. Otherwise the
        /// singular InternalName is split where a lowercase letter meets an uppercase one; if
        /// ToSingular returns "CustomerName", the result is "Customer Name". An empty name gives an
        /// empty string, which still counts as a default because it is not null.
        /// </summary>
        private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
        {
            object description;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                description = (Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            }
            else
            {
                if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                {
                    description = string.Empty;
                }
                else
                {
                    description = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                }
            }
            return description;
        }

        /// <summary>
        /// Validation is skipped for slots that will not be included. Otherwise the checks run by
        /// Source, and the first missing piece adds one error and returns false. Each error is
        /// formatted with the slot name and the parent's caption, and positioned on this node.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!this.WillBeIncluded())
                return true;

            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (this.Attribute == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (string.IsNullOrEmpty(this.FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if ((this.BasedOn == null))
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    else
                    {
                        // The variable name may contain only ASCII letters, digits and
                        // underscores: "Customer_Id2" passes, while "Customer Id" fails.
                        if ((!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$")))
                        {
                            output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Finds the slot definition by LayoutSlotName and applies its XPath expression to the
        /// layout XML. An optional slot with Include false has every match removed. Any other slot
        /// has each match rewritten and added to modifiedNodes.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            var varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

            if (varDefinition.Optional && !Include)
            {
                //Delete variables that should not be included
                List<XmlNode> variablesToRemove = new List<XmlNode>();
                foreach (XmlNode var in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    variablesToRemove.Add(var);
                }

                foreach (XmlNode var in variablesToRemove)
                {
                    var.ParentNode.RemoveChild(var);
                }
            }
            else
            {
                var variables = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);

                foreach (XmlNode var in variables)
                {
                    // Each matched node must already carry an "attribute" XML attribute. It
                    // receives the attribute name for Attribute sources, or "&" plus the variable
                    // name for the other sources.
                    var.Attributes["attribute"].Value = GetAttributeValue();
                    SDLayoutHelper.SetProperty(var, "labelCaption", Description);
                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        // Only SDT sources write a fieldSpecifier property, resolved by
                        // SDTHandlingHelper from the SDT reference and FieldSpecifier.
                        SDLayoutHelper.SetProperty(var, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));
                    }
                    // modifiedNodes collects every rewritten node for the caller; removed nodes
                    // are not added.
                    modifiedNodes.Add(var);
                }
            }
        }

        /// <summary>
        /// The SDT variable name is taken from the nearest SDT definer node found by
        /// SDTHandlingHelper. Without one, an SDPanelDesignerException naming Field is thrown.
        /// </summary>
        public string GetSDTVariableName()
        {
            var sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtDefinerNode == null)
                throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));

            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
        }

        /// <summary>
        /// Produces the reference written into the layout. Example: Variable source with variable
        /// name "Price" gives "&amp;Price", and Attribute source gives the bare attribute name. Any
        /// other Source value throws.
        /// </summary>
        private string GetAttributeValue()
        {
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return Attribute.GetName(FormDesignerPart.Model);
                case DynamicLayoutVariableSourceEnum.Variable:
                    return "&" + this.GetVariableNameFromId("Variable");
                case DynamicLayoutVariableSourceEnum.SDT:
                    return "&" + this.GetSDTVariableName();
            }

            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
        }

        /// <summary>
        /// Maps the slot definition's own variable name, prefixed with "&amp;", to this node's
        /// reference, for slots that will be included. An existing entry for the same key is
        /// overwritten.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            var varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

            if (!varDefinition.Optional || Include)
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                    case DynamicLayoutVariableSourceEnum.Variable:
                        variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        if (this.Parent.Parent is BaseGridNode)//the variable is nested in a level
                        {
                            // Example: definition variable "Item", SDT variable "Products" and
                            // FieldSpecifier "Price" map "&Item" to "&Products.CurrentItem.Price"
                            // when the node's grandparent is a grid. Otherwise the value is
                            // "&Products.Price".
                            variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
                        }
                        else
                        {
                            variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// An iterator that yields at most one variable, and only for the Variable source; the body
        /// runs when the result is enumerated. It dereferences BasedOn, which validation requires
        /// for included Variable sources.
        /// </summary>
        public System.Collections.Generic.IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                var variable = new Jalnora.Genexus.Common.Variable(varPart);
                // A domain-based reference fills DomainBasedOn; any other kind is looked up as an
                // attribute and fills AttributeBasedOn.
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    variable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    variable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }

                yield return new FormVariable(variable, "Variable");
            }
        }

        /// <summary>
        /// Picks an attribute through a fixed chain of preferences: primary key, then description
        /// attribute, then image attribute, then attributes matching the preferred domain. Each
        /// later step runs only while no attribute has been chosen yet.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {

            AbstractAttribute att = null;

            if (varDefinition.PreferPrimaryKey)
            {
                att = pkAtt;
                // SelectedKey is set whenever the primary key is preferred, even if pkAtt is null
                // and a later step chooses another attribute.
                SelectedKey = true;
            }

            if (att == null && varDefinition.PreferDescriptionAttribute)
            {
                att = datt;
            }

            if (att == null && varDefinition.PreferImageAttribute)
            {
                att = iatt;
            }

            if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // The first domain pass compares each candidate's BasedOn key with the preferred
                // domain key directly.
                att = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            }

            if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // The second domain pass loads each candidate's BasedOn object and compares that
                // object's own DomainBasedOn key. Candidates that do not resolve to a domain-typed
                // object, or have no domain, are skipped.
                att = candidateAttributes.FirstOrDefault(t =>
                {
                    IDomainTypedObject attType = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
                    if (attType == null || attType.DomainBasedOn == null)
                        return false;
                    return attType.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });
            }

            if (att != null)
            {
                // A chosen attribute fills the candidate name, Field, BasedOn and Attribute
                // together.
                this.CandidateInternalName = att.Name;
                this.Field = att.Name;
                this.BasedOn = att.BasedOn;
                this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
            }
            else
            {
                // With no attribute found, the candidate name is the Source name, for example
                // "Variable".
                this.CandidateInternalName = this.Source.ToString();
                
            }

        }

        /// <summary>
        /// A slot is included when Include is true, or when its slot definition is not optional.
        /// Example: Include false with a non-optional definition still returns true. The definition
        /// lookup is dereferenced directly, so a matching definition must exist.
        /// </summary>
        private bool WillBeIncluded()
        {
            if (this.Include)
                return true;

            //find the LayoutDefinitionNode
            var slotDef = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            return !slotDef.Optional;
        }

        /// <summary>
        /// Members for the grid interfaces that return constants: this node is never shown in the
        /// selected grid and supplies no selected or key variable name.
        /// </summary>
        public bool ShowInSelectedGrid
        {
            get
            {
                return false;
            }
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
        /// Resolves the name of the variable declared under the "Variable" id. Validation checks
        /// this name and GetAttributeValue uses it.
        /// </summary>
        public string VariableName
        {
            get
            {
                return this.GetVariableNameFromId("Variable");
            }
        }

        /// <summary>
        /// Returns the grid loading code for this variable, or an empty string. Example: for a
        /// default-type grid, variable "Price" based on attribute Price with LoadFromAttribute
        /// gives "&amp;Price = Price". For a data provider grid whose item variable is "Item",
        /// LoadFromDataProvider gives "&amp;Price = &amp;Item.Price". Any other grid type gives
        /// nothing.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            var sb = new StringBuilder();

            if (GridType == default(GridType_Enum))
            {
                if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
                {
                    var attRef = new KBObjectReference(this.BasedOn.ObjKey);
                    sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, attRef.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (this.LoadFromDataProvider)
                    sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// The explicit interface implementation returns the node's own InternalName.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get
            {
                return this.InternalName;
            }
        }

        /// <summary>
        /// The interface call forwards to the node's own IsValid.
        /// </summary>
        bool Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode.IsValid()
        {
            return (this.IsValid());
        }
    }
}
