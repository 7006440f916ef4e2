/*
 * Represents one slot of a layout definition and binds it to an attribute, a variable or an SDT
 * field, keeping every setting in the node's property bag through GetPropertyValue and
 * SetPropertyValue. IsVisibleProperty and GetDefaultValue decide which settings are shown and what
 * they start as, based on Source and on whether the node sits inside a grid. Most members find
 * their slot definition by matching LayoutSlotName against the InternalName of a layout definition
 * child, and they treat an optional slot whose Include is false as absent. During generation,
 * AddControlsToTransformationMap maps the slot's placeholder variable to the chosen reference, and
 * ApplyTransformation rewrites or removes the XML elements that the slot's XPath expression
 * matches. InferPropertiesFromDatasource pre-fills the binding from a data source's attributes,
 * following the slot's stated preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The icon keys declared here are the names ImageName returns for slots that will not be
    /// included, and the "Variable" id in VariableDef is the same id that VariableName resolves and
    /// that GetVariables yields its variable under.
    /// </summary>
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
        CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
        ImageProperties = "Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Form, "{InternalName}", true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the caption from inclusion first and then from Source, and appends the slot name
        /// when there is one; an attribute CustomerName in slot Title gives "CustomerName (Title)",
        /// and an excluded node gives "Not Included (Title)". This checks only Include, so a
        /// mandatory slot with Include false is still captioned as not included, whereas ImageName
        /// goes by WillBeIncluded.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption = string.Empty;

                if (!this.Include)
                {
                    caption = "Not Included";
                }
                else
                {
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // An unbound attribute slot shows the generic word "Attribute" rather
                            // than an empty caption.
                            if (this.Attribute == null)
                            {
                                caption = "Attribute";
                                break;
                            }
                            else
                            {
                                caption = string.Format("{0}", this.Attribute.GetName(this.FormDesignerPart.Model));
                                break;
                            }
                        case DynamicLayoutVariableSourceEnum.SDT:

                            // Both a named SDT and a field specifier are needed for the
                            // "Sdt.Field" form; if either is missing, the base caption is used.
                            if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
                            {
                                caption = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
                                break;
                            }
                            else
                            {
                                caption = base.InternalCaption;
                                break;
                            }
                        // Variable sources, and any other source, are captioned by their own
                        // InternalName.
                        default:
                            caption = this.InternalName;
                            break;
                    }
                }

                // Nodes with no slot name get no parenthesised suffix.
                if (string.IsNullOrEmpty(this.LayoutSlotName))
                {
                    return caption;
                }

                return caption + " (" + this.LayoutSlotName + ")";
            }
        }

        /// <summary>
        /// SDT sources always show the SDT icon whatever their inclusion; attribute and variable
        /// sources switch to their "not included" icons only when WillBeIncluded is false.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (!WillBeIncluded())
                        {
                            return "NOT_INCLUDED_ATT";
                        }
                        return "Attribute";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    default:
                        if (WillBeIncluded())
                        {
                            return "Variable";
                        }
                        return "NOT_INCLUDED_VAR";
                }
            }
        }

        /// <summary>
        /// Key that ties this node to the layout definition child with the same InternalName; the
        /// visibility check for Include, validation, transformation and WillBeIncluded all look the
        /// slot up by it.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get
            {
                return this.GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                this.SetPropertyValue("LayoutSlotName", value);
            }
        }

        /// <summary>
        /// Defaults to true; IsVisibleProperty shows it only when the matching slot is optional, or
        /// when no slot matches at all.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        public bool Include
        {
            get
            {
                return this.GetPropertyValue<bool>("Include");
            }
            set
            {
                this.SetPropertyValue("Include", value);
            }
        }

        /// <summary>
        /// The default comes from GetDefaultValue and depends on Source; ApplyTransformation writes
        /// this value as the labelCaption of each matched element.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get
            {
                return this.GetPropertyValue<string>("Description");
            }
            set
            {
                this.SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// The default is the parent LayoutContentNode's DefaultSource; the value picks which
        /// property groups are visible, which checks validation runs, and how GetAttributeValue
        /// forms the reference.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get
            {
                return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
            }
            set
            {
                this.SetPropertyValue("Source", value);
            }
        }

        /// <summary>
        /// Visible only when the node has a BaseGridNode ancestor; InferPropertiesFromDatasource
        /// sets it to true whenever the slot prefers the primary key.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool SelectedKey
        {
            get
            {
                return this.GetPropertyValue<bool>("SelectedKey");
            }
            set
            {
                this.SetPropertyValue("SelectedKey", value);
            }
        }

        #region SDT Property

        /// <summary>
        /// Read-only; its default is the SDT reference found by SDTHandlingHelper.GetSDTReference
        /// for this node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                this.SetPropertyValue("SDT", value);
            }
        }
        #endregion
        #region Field Property
        /// <summary>
        /// The FieldSpecifier default is derived from this value, and InferPropertiesFromDatasource
        /// fills it with the chosen attribute's name.
        /// </summary>
        [Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get
            {
                return this.GetPropertyValue<string>("Field");
            }
            set
            {
                this.SetPropertyValue("Field", value);
            }
        }

        /// <summary>
        /// The default is the SDT variable name, a dot and Field, so variable "Items" with Field
        /// "Price" gives "Items.Price"; when there is no variable name, it is Field alone.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get
            {
                return this.GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                this.SetPropertyValue("FieldSpecifier", value);
            }
        }

        #endregion
        #region Variable Property

        /// <summary>
        /// Required when Source is Variable; a Domain reference sets the generated variable's
        /// domain, and any other type sets its attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get
            {
                return this.GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                this.SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Used only for edit grids in InitializeGridVariable, where it adds an assignment of the
        /// based-on attribute to the variable.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get
            {
                return this.GetPropertyValue<bool>("LoadFromAttribute");
            }
            set
            {
                this.SetPropertyValue("LoadFromAttribute", value);
            }
        }

        /// <summary>
        /// Used only for data-provider grids in InitializeGridVariable, where it adds an assignment
        /// from the provider's item variable.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get
            {
                return this.GetPropertyValue<bool>("LoadFromDataProvider");
            }
            set
            {
                this.SetPropertyValue("LoadFromDataProvider", value);
            }
        }

        #endregion
        #region Attribute Property

        /// <summary>
        /// Required by validation when Source is Attribute, and its name becomes the element
        /// reference in GetAttributeValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get
            {
                return this.GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                this.SetPropertyValue("Attribute", value);
            }
        }

        #endregion

        /// <summary>
        /// Decides visibility per property name. Source is read from this node, but BasedOn is read
        /// from the supplied property bag, so edits not yet applied are taken into account.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The nearest grid ancestor, or null outside a grid; a null hides SelectedKey and both
            // load flags.
            BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();

            switch (propertyName)
            {
                case "Attribute":
                    return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "BasedOn":
                case "VariableName":
                    return this.Source == DynamicLayoutVariableSourceEnum.Variable;
                case "FieldSpecifier":
                case "Field":
                case "SDT":
                    return this.Source == DynamicLayoutVariableSourceEnum.SDT;
                case "Include":
                    // Include can only be turned off for optional slots; if no definition matches
                    // LayoutSlotName, the property stays visible.
                    LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                    if (layoutDefinitionVariable != null)
                    {
                        return layoutDefinitionVariable.Optional;
                    }
                    else
                    {
                        return true;
                    }
            
                // Shown only for a variable based on an attribute inside a grid that has no data
                // provider, so it never shows together with LoadFromDataProvider, which needs a
                // provider.
                case "LoadFromAttribute":

                    if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                        if (basedOn != null)
                        {
                            if (basedOn.BasedOn == BasedOnType.Attribute)
                            {
                                if (baseGridNode != null)
                                {
                                    return baseGridNode.DataProvider == null;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    return false;

                case "LoadFromDataProvider":
                    if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        if (baseGridNode != null)
                        {
                            return baseGridNode.DataProvider != null;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;				
                    }
                // The selection key only has meaning inside a grid.
                case "SelectedKey":
                    return baseGridNode != null;

                // Properties with no rule, such as Description and Source, are always visible.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true with a value when a default exists. SDT sources get no Description default,
        /// because value stays null and the method returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            string sdtVarName = string.Empty;
            KBObjectReference sdt = null;

            switch (propertyName)
            {
                case "Description":
                    DynamicLayoutVariableSourceEnum source = this.Source;
                    if (source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        value = this.GetDefaultDescriptionForAttribute(properties);
                    }
                    else if (source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        value = this.GetDefaultDescriptionForVariable(properties);
                    }
                    return value != null;
                // Assumes the parent is a LayoutContentNode; its DefaultSource is used as the
                // starting source.
                case "Source":
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    return value != null;
                case "SDT":
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtVarName);
                    value = sdt;
                    return value != null;
                // Recomputed from the current Field in the bag, so changing Field changes the
                // derived specifier, as in "Items" plus "Price" giving "Items.Price".
                case "FieldSpecifier":
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtVarName);
                    if (!string.IsNullOrEmpty(sdtVarName))
                    {
                        value = sdtVarName + "." + properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    return value != null;
                // A boxed bool is never null, so this case always supplies a default: true only
                // when a grid ancestor has a data provider.
                case "LoadFromDataProvider":
                    BaseGridNode parent2 = this.GetParent<BaseGridNode>();
                    value = parent2 != null && parent2.DataProvider != null;
                    return value != null;
                // The default is true only when a grid ancestor has a BaseTrn; as above, the
                // method always returns true here.
                case "LoadFromAttribute":
                    BaseGridNode parent = this.GetParent<BaseGridNode>();
                    value = parent != null && parent.BaseTrn != null;
                    return value != null;
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Reads the attribute from the property bag and uses its contextual title; with no
        /// attribute, it falls back to the singular form of InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attr = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attr != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = null;

                att = attr.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return att.ContextualTitleProperty;
            }
            else
            {
                string internalName = properties.GetPropertyValue<string>("InternalName");
                return Pluralizer.ToSingular(internalName);
            }
        }

        /// <summary>
        /// A variable based on an attribute takes that attribute's contextual title. Otherwise
        /// InternalName is singularised and split at each lowercase-to-uppercase boundary, so
        /// "OrderDate" becomes "Order Date", while a run of capitals such as "ID" stays joined. An
        /// empty name gives an empty description.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            string internalName = properties.GetPropertyValue<string>("InternalName");

            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null &&
                properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get
                        (this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            }
            else
            {
                if (!string.IsNullOrEmpty(internalName))
                {
                    value = Pluralizer.ToSingular(internalName);
                    value = Regex.Replace(value.ToString(), "([a-z])([A-Z])", "$1 $2"); //Space words.
                }
                else
                {
                    value = string.Empty;
                }

            }

            return value;
        }

        /// <summary>
        /// An excluded optional slot is skipped entirely, but a mandatory slot is validated even
        /// when Include is false. Each source checks the one setting it needs, and every error
        /// reports the slot name and the parent's caption, positioned at this node.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result = true;
            bool mustValidate = true;

            if (!this.Include)
            {
                // Assumes a slot definition matching LayoutSlotName exists, because its Optional
                // flag is read directly.
                LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                mustValidate = !layoutDefinitionVariable.Optional;
            }

            if (!mustValidate)
            {
                return true;
            }

            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (this.Attribute == null)
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        result = false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (this.BasedOn == null)
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        result = false;
                    }
                    else if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        result = false;
                    }
                    break;

                // For SDT sources only FieldSpecifier is checked; the SDT reference itself is not
                // validated here.
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (string.IsNullOrEmpty(this.FieldSpecifier))
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        result = false;
                    }
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Finds the slot definition by LayoutSlotName. An optional, excluded slot has every
        /// matching element deleted; otherwise each match is rewritten to point at this node's
        /// binding.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (layoutVariable.Optional && !this.Include)
            {
                // Matches are copied into a list before deletion, so removing nodes does not alter
                // the node list being enumerated.
                List<XmlNode> toRemove = new List<XmlNode>();
                foreach (XmlNode found in xml.SelectNodes(layoutVariable.VariableXpathSearchExpression))
                {
                    toRemove.Add(found);
                }
                foreach (XmlNode matchingNode in toRemove)
                {
                    matchingNode.ParentNode.RemoveChild(matchingNode);
                }
            }
            else
            {
                foreach (XmlNode matchingNode in xml.SelectNodes(layoutVariable.VariableXpathSearchExpression))
                {
                    // Each matched element must already carry an XML attribute named "attribute";
                    // its value is replaced with the reference from GetAttributeValue, such as an
                    // attribute name or "&Total".
                    matchingNode.Attributes["attribute"].Value = this.GetAttributeValue();

                    SDLayoutHelper.SetProperty(matchingNode, "labelCaption", this.Description);

                    // Only SDT bindings get a fieldSpecifier property, resolved from the model,
                    // the SDT and FieldSpecifier.
                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        SDLayoutHelper.SetProperty(matchingNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
                    }

                    // The caller receives each rewritten element; deleted elements are not
                    // reported.
                    modifiedNodes.Add(matchingNode);
                }
            }
        }

        /// <summary>
        /// Throws SDPanelDesignerException, naming Field, when this node has no enclosing SDT
        /// definer; otherwise the name comes from walking that definer node.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
            }

            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
        }

        /// <summary>
        /// Attribute sources give the bare attribute name; variable and SDT sources give "&amp;"
        /// followed by the variable name, as in "&amp;Total". Any other source throws
        /// SDPanelDesignerException.
        /// </summary>
        private string GetAttributeValue()
        {
            string value = null;

            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    value = this.Attribute.GetName(this.FormDesignerPart.Model);
                    break;

                case DynamicLayoutVariableSourceEnum.Variable:
                    value = "&" + GetVariableNameFromId("Variable");
                    break;

                case DynamicLayoutVariableSourceEnum.SDT:
                    value = "&" + this.GetSDTVariableName();
                    break;

                default:
                    throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }
            return value;
        }

        /// <summary>
        /// Adds nothing for an optional, excluded slot, which is the same rule WillBeIncluded
        /// applies. The key is the layout definition's own placeholder variable prefixed with
        /// "&amp;", and the value is this node's reference.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (!layoutVariable.Optional || (this.Include))
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    variableNameMap["&" + layoutVariable.GetVariableNameFromId("Variable")] = GetAttributeValue();
                }
                else
                {
                    // SDT variable "Orders" with FieldSpecifier "Total" maps to
                    // "&Orders.CurrentItem.Total" when the grandparent is a grid, and to
                    // "&Orders.Total" otherwise.
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        variableNameMap["&" + layoutVariable.GetVariableNameFromId("Variable")] = string.Format("{0}.CurrentItem.{1}", GetAttributeValue(), this.FieldSpecifier);
                    }
                    else
                    {
                        variableNameMap["&" + layoutVariable.GetVariableNameFromId("Variable")] = string.Format("{0}.{1}", GetAttributeValue(), this.FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Yields at most one variable, and only for Variable sources; BasedOn must be set. As an
        /// iterator, nothing runs until the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable var = new Variable(varPart);

                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }

                yield return new FormVariable(var, "Variable"); 
            }
        }

        /// <summary>
        /// Tries the slot's preferences in a fixed order: primary key, description attribute, image
        /// attribute, then two domain matches, and the first non-null candidate wins. SelectedKey
        /// is set whenever the primary key is preferred, even if pkAtt is null.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute chosenAttribute = null;


            if (varDefinition.PreferPrimaryKey)
            {
                chosenAttribute = pkAtt;
                this.SelectedKey = true;
            }

            if (chosenAttribute == null && varDefinition.PreferDescriptionAttribute)
            {
                chosenAttribute = datt;
            }
            if (chosenAttribute == null && varDefinition.PreferImageAttribute)
            {
                chosenAttribute = iatt;
            }

            if (chosenAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // First domain pass: a candidate whose own BasedOn key equals the preferred domain
                // key.
                chosenAttribute = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            }

            // Second pass: loads each candidate's based-on object and compares the key of the
            // domain it is based on.
            if (chosenAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // Search the domains of attributes of the dataprovider to match
                chosenAttribute = candidateAttributes.FirstOrDefault(t =>
                {
                    Jalnora.Genexus.Common.IDomainTypedObject att;
                    att = KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject;
                    if (att != null)
                    {
                        return att.DomainBasedOn != null && (att.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
                    }
                    else
                    {
                        return false;
                    }
                });
            }

            // The chosen attribute supplies the name, Field, BasedOn and Attribute reference; with
            // no choice, the candidate name is just the enum name of Source, such as "Variable".
            if (chosenAttribute != null)
            {
                this.CandidateInternalName = chosenAttribute.Name;
                this.Field = chosenAttribute.Name;
                this.BasedOn = chosenAttribute.BasedOn;
                this.Attribute = new KBObjectReference(chosenAttribute.BasedOn.ObjKey);
            }
            else
            {
                this.CandidateInternalName = this.Source.ToString();
            }
           
        }

        /// <summary>
        /// A node counts as included when Include is true or when its slot is not optional; a
        /// matching slot definition must exist.
        /// </summary>
        private bool WillBeIncluded()
        {
            return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n =>
                                                                                               n.InternalName == this.LayoutSlotName)).Optional;
        }


        #region IGridVariableNode
        /// <summary>
        /// This node never adds a selection or key variable to a grid.
        /// </summary>
        public bool ShowInSelectedGrid { get { return false; } }

        public string SelectedVariableName { get { return null; } }

        public string GridKeyVariableName { get { return null; } }

        string IGridVariableNode.InternalName { get { return this.InternalName; } }

        /// <summary>
        /// Resolves the "Variable" id declared in VariableDef; validation and generated code both
        /// use this name.
        /// </summary>
        public string VariableName
        {
            get
            {
                return GetVariableNameFromId("Variable");
            }
        }

        /// <summary>
        /// Emits assignment lines for grid initialisation. For an edit grid with an attribute-based
        /// variable and LoadFromAttribute set, it emits "&amp;Price = PriceAtt". For a
        /// data-provider grid with LoadFromDataProvider set, it emits "&amp;Price =
        /// &amp;Item.Price", so the provider item needs a field named like the variable. Other grid
        /// types give an empty string.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder builder = new StringBuilder();

            if (GridType == GridType_Enum.EditGrid)
            {
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference sdtAttRef = new KBObjectReference(this.BasedOn.ObjKey);
                    builder.AppendLine(string.Format("&{0} = {1}", VariableName, sdtAttRef.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    builder.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }
            return builder.ToString();
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 20899; 
        }

        #region IValidateNode
        /// <summary>
        /// The explicit interface member forwards to the node's own IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }
        #endregion IValidateNode

    }
}
