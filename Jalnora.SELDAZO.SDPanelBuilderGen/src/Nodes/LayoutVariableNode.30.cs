/*
 * Represents one variable slot of a dynamic layout in the panel designer tree and decides what
 * fills that slot: a KB attribute, a field of an SDT, or a generated variable, as chosen by
 * Source. Property getters and setters all go through the node's property bag, while
 * GetDefaultValue and IsVisibleProperty supply defaults and property-grid visibility keyed on
 * Source and on the enclosing grid. The node is tied to its slot in the parent LayoutContentNode's
 * layout definition by matching LayoutSlotName against the slot's InternalName, and several
 * members repeat that lookup. At generation time ApplyTransformation rewrites or removes the
 * layout XML nodes the slot's XPath selects, and AddControlsToTransformationMap records what the
 * slot's variable name should be replaced with. GetVariables declares a variable only for the
 * Variable source, and InitializeGridVariable emits assignment lines when the node sits in a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers.Language;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]

    [VariableDefAttribute("Variable", VariableVisibilityType_Enum.Apply, "{InternalName}", true)]
    [IconDefAttribute("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the tree caption in two steps: a base text chosen by Include and Source, then the
        /// slot name appended in parentheses. For example, an SDT source with SDT Customer,
        /// FieldSpecifier Name and slot Title gives "Customer.Name (Title)", and an excluded node
        /// in slot Title gives "Not Included (Title)".
        /// </summary>
        public override string InternalCaption
        { 
            get
            {
                string caption;
                if (this.Include)
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // A missing attribute reference falls back to the fixed placeholder
                            // text instead of a name.
                            if (this.Attribute != null)
                            {
                                caption = this.Attribute.GetName(this.FormDesignerPart.Model);
                                break;
                            }

                            caption = "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // The SDT caption needs both a non-empty SDT name and a
                            // FieldSpecifier; if either is missing, the base class caption is
                            // used.
                            if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
                            {
                                caption = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
                                break;
                            }

                            caption = base.InternalCaption;
                            break;
                        // The Variable source, and any other Source value, shows the node's
                        // InternalName.
                        default:
                            caption = this.InternalName;
                            break;
                    }
                }
                else
                {
                    caption = "Not Included";
                }
                // An empty slot name leaves the caption without the parenthesised suffix.
                if (!string.IsNullOrEmpty(this.LayoutSlotName))
                {
                    return caption + " (" + this.LayoutSlotName + ")";
                }
                return caption;
            }
        }

        /// <summary>
        /// Only attribute and variable sources switch to the not-included icons registered on the
        /// class; SDT sources keep the same icon whether or not the slot is included.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // WillBeIncluded is false only when Include is off and the slot is
                        // optional or has no matching definition.
                        if (this.WillBeIncluded())
                            return "Attribute";
                        return "NOT_INCLUDED_ATT";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Variable:
                    default:
                        if (this.WillBeIncluded())
                            return "Variable";
                        return "NOT_INCLUDED_VAR";
                }
            }
        }
        /// <summary>
        /// Links this node to its slot definition: every lookup of the LayoutDefinitionVariableNode
        /// compares that slot's InternalName with this value, so an empty or changed name finds no
        /// slot.
        /// </summary>
        [NodePropertyDefinitionAttribute]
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
        /// When false on an optional slot, ApplyTransformation deletes the slot's XML nodes,
        /// AddControlsToTransformationMap adds no mapping, and validation is skipped; on a required
        /// slot the flag is ignored by those paths.
        /// </summary>
        [NodePropertyDefinitionAttribute]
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
        /// Default text comes from GetDefaultValue and depends on Source; ApplyTransformation
        /// writes it into each matched node as labelCaption.
        /// </summary>
        [NodePropertyDefinitionAttribute]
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
        /// Defaults to the parent content node's DefaultSource; it selects which property group is
        /// visible and which branch validation, captions, icons and generation take.
        /// </summary>
        [NodePropertyDefinitionAttribute]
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
        /// Shown only inside a grid; InferPropertiesFromDatasource turns it on when the slot
        /// definition prefers the primary key.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [System.ComponentModel.Description("Include In Selection Key")]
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

        /// <summary>
        /// Read-only here; its default is the SDT reference that SDTHandlingHelper.GetSDTReference
        /// resolves for this node.
        /// </summary>
        [NodePropertyDefinitionAttribute(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [ReadOnly(true)]
        [Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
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
        /// <summary>
        /// Holds the SDT field name; InferPropertiesFromDatasource also assigns the candidate
        /// attribute's name here, and FieldSpecifier's default is derived from it.
        /// </summary>
        [NodePropertyDefinitionAttribute(NotNull = true)]
        [Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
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
        /// Default is "SdtName.Field" when an SDT name resolves and just Field otherwise;
        /// ApplyTransformation, AddControlsToTransformationMap and the caption read this value
        /// rather than Field.
        /// </summary>
        [NodePropertyDefinitionAttribute(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolverAttribute("Field")]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
        [Category("SDT Definition")]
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

        /// <summary>
        /// Required for the Variable source by validation; GetVariables uses it to base the
        /// generated variable on a domain or on an attribute.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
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
        /// Read by InitializeGridVariable for business component grids, where it makes the variable
        /// take the value of its based-on attribute.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
        public bool LoadFromAttribute
        {
            get
            {
                return GetPropertyValue<bool>("LoadFromAttribute");
            }
            set
            {
                SetPropertyValue("LoadFromAttribute", value);
            }
        }
        /// <summary>
        /// Read by InitializeGridVariable for data provider grids, where it makes the variable copy
        /// the same-named member of the data provider item.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
        public bool LoadFromDataProvider
        {
            get
            {
                return GetPropertyValue<bool>("LoadFromDataProvider");
            }
            set
            {
                SetPropertyValue("LoadFromDataProvider", value);
            }
        }
        /// <summary>
        /// Used for the Attribute source; its name becomes the "attribute" value written into the
        /// layout XML.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        
        [Category("Attribute Definition")]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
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

        /// <summary>
        /// Answers per property name; the Variable, Attribute and SDT groups are each shown only
        /// for their own Source, and any name not listed is visible. The grid is the nearest
        /// BaseGridNode ancestor, or null outside a grid.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "VariableName":
                case "BasedOn":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "Field":
                case "FieldSpecifier":
                case "SDT":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                // LoadFromDataProvider and LoadFromAttribute are never both visible: the first
                // needs a grid with a data provider, the second a grid without one.
                case "LoadFromDataProvider":
                    return Source == DynamicLayoutVariableSourceEnum.Variable && grid != null && grid.DataProvider != null;
                case "LoadFromAttribute":
                    {
                        if (Source != DynamicLayoutVariableSourceEnum.Variable)
                            return false;
                        // BasedOn is read from the property bag passed in rather than from this
                        // node, so visibility follows the values currently being edited.
                        BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                        return basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && grid != null && grid.DataProvider == null;
                    }
                // The Include checkbox is offered only for optional slots; when no slot definition
                // matches LayoutSlotName it stays visible.
                case "Include":
                    {
                        var slotNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                        if (slotNode != null)
                            return slotNode.Optional;
                        return true;
                    }
                case "SelectedKey":
                    return (grid != null);
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced, which tells the caller whether a
        /// default exists. The Description of an SDT source and any unlisted property yield no
        /// default, while both LoadFrom flags always produce a bool and so always return true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            string sdtName;
            KBObjectReference sdtReference;

            switch (propertyName)
            {
                // Source is read from this node, not from the property bag, while the helpers read
                // Attribute, BasedOn and InternalName from the bag.
                case "Description":
                    {
                        DynamicLayoutVariableSourceEnum source = this.Source;
                        if (source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            value = GetDefaultDescriptionForAttribute(properties);
                            break;
                        }
                        if (source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            value = GetDefaultDescriptionForVariable(properties);
                        }
                        break; 
                    }
                case "Source":
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    break;
                case "SDT":
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
                    value = sdtReference;
                    break;
                // For example, SDT name Customer and Field Name give "Customer.Name"; with no SDT
                // name the result is just "Name".
                case "FieldSpecifier":
                    {
                        SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
                        value = string.IsNullOrEmpty(sdtName) ? properties.GetPropertyValue<string>("Field") : string.Format("{0}.{1}", sdtName, properties.GetPropertyValue<string>("Field"));
                        break;
                    }
                case "LoadFromDataProvider":
                    {
                        var grid = this.GetParent<BaseGridNode>();
                        value = grid != null && grid.DataProvider != null;
                    }
                    break;
                // Unlike LoadFromDataProvider, this default checks the grid's BaseTrn rather than
                // its DataProvider.
                case "LoadFromAttribute":
                    {
                        var grid = this.GetParent<BaseGridNode>();
                        value = grid != null && grid.BaseTrn != null;
                    }
                    break;
                default:
                    break;
            }
            return value != null;
        }

        /// <summary>
        /// Uses the referenced attribute's contextual title; without an attribute, falls back to
        /// the singular form of the node's InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attribute != null)
                return (attribute.GetKBObject((this.FormDesignerPart.Model)) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// Tries three sources in order: the contextual title of a based-on attribute, then a
        /// spaced form of the singular InternalName, then the empty string. Domain-based variables
        /// skip the first step. For example, if ToSingular returns "CustomerName", the regex
        /// inserts a space at each lowercase-to-uppercase boundary and gives "Customer Name".
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
                return value;
            }
            if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                return value;
            }
            value = string.Empty;
            return value;
        }

        /// <summary>
        /// Each source checks one required setting, adds a blocker error that names the slot and
        /// the parent caption, and returns false at the first failure. Excluded optional slots pass
        /// without any checks.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            bool ret = true;
            // A slot that is not included is only validated when the layout definition requires it
            if (!Include)
            {
                var slotNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                ret = !slotNode.Optional;
            }
            // A false ret here means the slot is excluded and optional, so the node counts as
            // valid.
            if (!ret)
                return true;

            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (this.Attribute == null)
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Blocker, new IPosition[]
						{
							new FormDesignerPosition(this)
						}));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:                    
                    if (string.IsNullOrEmpty(this.FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Blocker, new IPosition[]
						{
							new FormDesignerPosition(this)
						}));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        // BasedOn is checked before the name, so a variable with neither reports
                        // only the BasedOn error.
                        if (this.BasedOn == null)
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Blocker, new IPosition[]
							{
								new FormDesignerPosition(this)
							}));
                            return false;
                        }
                        // The generated variable name must consist only of ASCII letters, digits
                        // and underscores; "Cust Name" or an empty name fails the pattern.
                        if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Blocker, new IPosition[]
							{
								new FormDesignerPosition(this)
							}));
                            return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Finds this node's slot definition and selects the XML nodes with its
        /// VariableXpathSearchExpression. Excluded optional slots have those nodes deleted, and
        /// otherwise each node is rewritten in place and appended to modifiedNodes for the caller.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            var variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (variableNode.Optional && Include == false)
            {
                // Remove all matching nodes
                var removeNodes = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
                {
                    removeNodes.Add(node);
                }
                foreach (XmlNode node in removeNodes)
                {
                    node.ParentNode.RemoveChild(node);
                }
                return;
            }

            // Go ahead and alter the content nodes
            foreach (XmlNode node in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
            {
                // The value depends on Source: an attribute name as is, or an "&"-prefixed
                // variable name for SDT and Variable sources.
                node.Attributes["attribute"].Value = GetAttributeValue();

                SDLayoutHelper.SetProperty(node, "labelCaption", Description);

                if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    // Only SDT sources carry a fieldSpecifier, resolved from the model, the SDT
                    // reference and FieldSpecifier.
                    SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
                }
                modifiedNodes.Add(node);
            }
        }

        /// <summary>
        /// Starts from the node that defines the SDT and lets the recursive helper derive the
        /// variable name from it; a node outside any SDT section throws, with Field in the message.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtNode = SDTHandlingHelper.GetSDTDefinerNode(this) as BaseDesignerNode;
            if (sdtNode == null)
            {
                throw new Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));
            }
            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode); 
        }

        /// <summary>
        /// For example, an attribute named CustomerId yields "CustomerId", and a variable node
        /// whose variable is Customer yields "&amp;Customer". Unknown sources throw.
        /// </summary>
        private string GetAttributeValue()
        {
            string value;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    value = Attribute.GetName(this.FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    value = "&" + GetSDTVariableName();
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    value = "&" + this.GetVariableNameFromId("Variable");
                    break;
                default:
                    throw new Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }
            return value;
        }

        /// <summary>
        /// The key is the slot definition's own variable name with "&amp;", and the value is what
        /// this node puts in its place; the indexer overwrites any earlier entry for the same key.
        /// Excluded optional slots add nothing.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            var variableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (variableNode.Optional && !Include)
            {
                return;
            }

            if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                // Just a straight one to one mapping
                variableNameMap["&" + variableNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
            }
            else
            {
                // Complex more mappings
                if (this.Parent.Parent is BaseGridNode)
                {
                    variableNameMap["&" + variableNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
                }
                else
                {
                    variableNameMap["&" + variableNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
                }
            } 
        }

        /// <summary>
        /// A lazy iterator that yields at most one variable, with id "Variable", and only for the
        /// Variable source. A domain BasedOn sets DomainBasedOn; every other BasedOn type is
        /// treated as an attribute, and a null BasedOn leaves the variable unbased.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);
                if (this.BasedOn != null)
                {
                    if (this.BasedOn.BasedOn != BasedOnType.Domain)
                    {
                        variable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                    }
                    else
                    {
                        variable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                    }
                }

                yield return new FormVariable(variable, "Variable");
            }
        }

        /// <summary>
        /// Picks one attribute by the slot definition's preferences in fixed order: primary key,
        /// description attribute, image attribute, then the domain matches; each later step runs
        /// only while nothing has been chosen. The result, or the Source name when nothing fits,
        /// sets CandidateInternalName.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidateAtt = null;
            if (varDefinition.PreferPrimaryKey)
            {
                candidateAtt = pkAtt;
                this.SelectedKey = true;
            }
            if (candidateAtt == null && varDefinition.PreferDescriptionAttribute)
                candidateAtt = datt;
            if (candidateAtt == null && varDefinition.PreferImageAttribute)
                candidateAtt = iatt;
            // The first domain test compares the attribute's own BasedOn key with the preferred
            // domain.
            if (candidateAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
                candidateAtt = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            // The second test loads the object the attribute is based on and compares that
            // object's domain, so it also finds attributes reaching the domain one step removed;
            // the null-conditionals turn a non-domain-typed object into a non-match.
            if (candidateAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
                candidateAtt = candidateAttributes.FirstOrDefault(t => (Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject)?.DomainBasedOn?.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

            if (candidateAtt != null)
            {
                // One candidate fills the SDT field, the variable's BasedOn and the Attribute
                // reference together, so the values are in place under any Source.
                this.CandidateInternalName = candidateAtt.Name;
                this.Field = candidateAtt.Name;
                this.BasedOn = candidateAtt.BasedOn;
                this.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(candidateAtt.BasedOn.ObjKey);
            }
            else
            {
                this.CandidateInternalName = this.Source.ToString();               
            }
        }

        // Determines whether the node will be included in the document.
        private bool WillBeIncluded()
        {
            // A required slot counts as included even when Include is off, while an excluded slot
            // with no matching definition counts as excluded.
            if (!this.Include)
            {
                // If a node is included as optional, then we check the definition and see if its required
                var slotNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                if (slotNode != null && !slotNode.Optional)
                    return true;
                
                return false;
            }
            return true;
        }

    #region IGridVariableNode

        public bool ShowInSelectedGrid
        {
            get { return false; }
        }

        string IGridVariableNode.InternalName
        {
            get
            {
                return this.InternalName;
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
        /// The same id-derived name is used by GetAttributeValue, GetVariables and
        /// InitializeGridVariable, and validation requires it to match the letters, digits and
        /// underscore pattern.
        /// </summary>
        public string VariableName
        {
            get
            {
                return this.GetVariableNameFromId("Variable");
            }
        }

        /// <summary>
        /// Returns generated assignment lines, or an empty string when nothing applies. A business
        /// component grid emits "&amp;Var = AttributeName" only for an attribute-based variable
        /// with LoadFromAttribute set. A data provider grid emits, for example, "&amp;Price =
        /// &amp;Item.Price" when VariableName is Price and the grid's DataProviderSdtItem variable
        /// is Item.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();
            switch (GridType)
            {
                case GridType_Enum.BusinessComponentGrid:
                    if (this.BasedOn != null)
                    {
                        if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
                        {
                            KBObjectReference objRef = new KBObjectReference((this.BasedOn as BasedOnReference).ObjKey);
                            sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, objRef.GetName(this.FormDesignerPart.Model)));
                        }
                    }
                    break;
                case GridType_Enum.DataProviderGrid:
                    if (this.LoadFromDataProvider)
                    {
                        sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                    }
                    break;
                default:
                    break;
            }
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// The explicit interface member hands validity straight to the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }

        #region GeneratePublic
        public override int GetHelpPageId()
        {
            return 20899;
        }
        #endregion
    }
}
