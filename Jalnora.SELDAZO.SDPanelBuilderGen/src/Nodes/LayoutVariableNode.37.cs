/*
 * Represents one variable slot of a dynamic layout in the panel designer. The slot can be filled
 * from an attribute, a field of an SDT, or a standalone variable, chosen by Source. Every property
 * is kept in the node's property bag, and IsVisibleProperty and GetDefaultValue decide which
 * properties show and what they start as. The node finds its slot definition by matching
 * LayoutSlotName against the InternalName of the children of the layout definition. During
 * generation, AddControlsToTransformationMap maps the definition's variable name to this node's
 * expression, ApplyTransformation rewrites or removes the matching layout XML, and GetVariables
 * and InitializeGridVariable declare and initialise the variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Interaction;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Integration;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using PickProperty = Jalnora.Architecture.Common.Objects.KBObjectReference;
using Jalnora.Core.PickReferences;
using Jalnora.Common.Diagnostics;
using System.Xml.XPath;
using System.Text;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Common.Utils;
using Jalnora.Common.Helpers.Language;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The designer caption is built from the listed properties. The two extra icons registered
    /// below are the dimmed images that ImageName returns for a slot that will not be included.
    /// </summary>
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Local, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the caption by source. An excluded slot reads "Not Included". An attribute slot
        /// uses the attribute name, or the word "Attribute" when none is set. An SDT slot uses
        /// "SdtName.FieldSpecifier". Any other source uses InternalName.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption;
                DynamicLayoutVariableSourceEnum source;

                if (!Include)
                    caption = "Not Included";
                else
                {
                    source = Source;
                    switch (source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            caption = (Attribute != null) ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Both the SDT name and FieldSpecifier must be non-empty to build the
                            // dotted caption. Otherwise the base caption is used so the node never
                            // shows a dangling dot.
                            if ((SDT != null) && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                                caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            else
                                caption = base.InternalCaption;
                            break;
                        default:
                            caption = InternalName;
                            break;
                    }
                }
                // A non-empty slot name is appended in parentheses. For example, a caption "Price"
                // with slot "Title" becomes "Price (Title)".
                return !string.IsNullOrEmpty(LayoutSlotName) ? string.Concat(caption, " (", LayoutSlotName, ")") : caption;
            }
        }
        /// <summary>
        /// Attribute and variable slots switch to the dimmed icons when WillBeIncluded is false.
        /// SDT slots always show the SDT icon, whether or not they are included.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (WillBeIncluded()) ? "Attribute" : "NOT_INCLUDED_ATT";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    default:
                        return (WillBeIncluded()) ? "Variable" : "NOT_INCLUDED_VAR";
                }
            }
        }

        /// <summary>
        /// Ties this node to its layout definition entry. Every definition lookup in this class
        /// matches this value against a child's InternalName, so it is read-only in the designer.
        /// </summary>
        [NodePropertyDefinition]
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
                base.SetPropertyValue("LayoutSlotName", value);
            }
        }

        /// <summary>
        /// Defaults to true. Whether it can be edited at all is decided by the "Include" case of
        /// IsVisibleProperty. A false value only takes effect when the slot definition is Optional;
        /// required slots are treated as included regardless.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        public bool Include
        {
            get
            {
                return base.GetPropertyValue<bool>("Include");
            }
            set
            {
                base.SetPropertyValue("Include", value);
            }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue, based on the chosen attribute or variable.
        /// ApplyTransformation writes it into the layout as labelCaption.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get
            {
                return base.GetPropertyValue<string>("Description");
            }
            set
            {
                base.SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// Selects which property group (Attribute, SDT or Variable) is visible, validated and used
        /// to build the generated expression. Its default is the parent LayoutContentNode's
        /// DefaultSource.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get
            {
                return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
            }
            set
            {
                base.SetPropertyValue("Source", value);
            }
        }

        /// <summary>
        /// Visible only when the node has a BaseGridNode ancestor. InferPropertiesFromDatasource
        /// sets it to true whenever the definition prefers the primary key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(false)]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get
            {
                return base.GetPropertyValue<bool>("SelectedKey");
            }
            set
            {
                base.SetPropertyValue("SelectedKey", value);
            }
        }

        /// <summary>
        /// Shown only for the SDT source. Its default is the SDT found by
        /// SDTHandlingHelper.GetSDTReference for this node.
        /// </summary>
        [NodePropertyDefinition(NotNull=true)]
      	[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [ReadOnly(true)]
        [Category("SDT Definition")]
		public KBObjectReference SDT {
			get
            {
                return base.GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                base.SetPropertyValue("SDT", value);
            }
		}

        /// <summary>
        /// Name of the SDT field. InferPropertiesFromDatasource also sets it to the chosen
        /// attribute's name, and FieldSpecifier's default is derived from it.
        /// </summary>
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
                base.SetPropertyValue("Field", value);
            }
        }
		
        /// <summary>
        /// Defaults to Field, prefixed by the internal name of the node that defines the SDT when
        /// there is one. For example, "Items" and "Price" give "Items.Price". Validation requires
        /// it to be non-empty for SDT slots.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        [Category("SDT Definition")]
        public string FieldSpecifier
        {
            get
            {
                return base.GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                base.SetPropertyValue("FieldSpecifier", value);
            }
        }
        /// <summary>
        /// Used only for the Variable source. It decides whether GetVariables types the variable by
        /// a domain or an attribute, and validation requires it for variable slots.
        /// </summary>
        [NodePropertyDefinition]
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
                base.SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Visible only for a variable based on an attribute inside a grid without a data provider.
        /// It defaults to true when the grid has a BaseTrn, and InitializeGridVariable reads it for
        /// transaction grids.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromAttribute
        {
            get
            {
                return base.GetPropertyValue<bool>("LoadFromAttribute");
            }
            set
            {
                base.SetPropertyValue("LoadFromAttribute", value);
            }
        }

        /// <summary>
        /// Visible only for variable slots inside a grid that has a DataProvider. It defaults to
        /// whether that data provider exists, and InitializeGridVariable reads it for data provider
        /// grids.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get
            {
                return base.GetPropertyValue<bool>("LoadFromDataProvider");
            }
            set
            {
                base.SetPropertyValue("LoadFromDataProvider", value);
            }
        }

        /// <summary>
        /// The attribute used for the Attribute source. Its name becomes the layout's attribute
        /// value without an "&amp;" prefix.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                base.SetPropertyValue("Attribute", value);
            }
        }

        #region Interface implementations

        /// <summary>
        /// Returns visibility per property name, and any name not listed is visible. parent is the
        /// nearest BaseGridNode ancestor and is null when the node is outside a grid.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode parent;
            BasedOnReference basedOn;
            LayoutDefinitionVariableNode varDefinition;

            parent = base.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "Attribute":
                    return (this.Source == DynamicLayoutVariableSourceEnum.Attribute);
                case "Field":
                case "FieldSpecifier":
                case "SDT":
                    return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
                case "Include":
                    // The slot's definition is found by slot name under the parent
                    // LayoutContentNode. Include can be edited only when no definition matches or
                    // the definition is Optional.
                    varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                    return (varDefinition == null) || varDefinition.Optional;
                case "VariableName":
                case "BasedOn":
                    return (this.Source == DynamicLayoutVariableSourceEnum.Variable);
                case "LoadFromAttribute":
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        // BasedOn is read from the property bag passed in, not from this node's
                        // getter, so visibility follows the value held in that bag.
                        basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                        // Together with the LoadFromDataProvider case, this makes the two load
                        // options mutually exclusive. A grid with a data provider shows only
                        // LoadFromDataProvider, and a grid without one shows only
                        // LoadFromAttribute.
                        return (basedOn != null) && (basedOn.BasedOn == BasedOnType.Attribute) && (parent != null) && (parent.DataProvider == null);
                    }
                    else
                    {
                        return false;
                    }
                case "LoadFromDataProvider":
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        return ((parent != null) && (parent.DataProvider != null));
                    }
                    else
                    {
                        return false;
                    }
                case "SelectedKey":
                    // Selection keys only make sense inside a grid, so the property is hidden when
                    // there is no grid ancestor.
                    return (parent != null);
            }

            return true;
        }

        /// <summary>
        /// Returns true when a default was produced in value. A null value means no default
        /// applies.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            string sdtNodeInternalName;
            KBObjectReference sdt;
            BaseGridNode grid;
            DynamicLayoutVariableSourceEnum source;

            switch (propertyName)
            {
                case "LoadFromDataProvider":
                    grid = base.GetParent<BaseGridNode>();
                    value = (grid != null && grid.DataProvider != null);
                    // The value is a boxed bool and so is never null; this default always applies.
                    return value != null;
                case "Description":
                    // Only attribute and variable slots get a description default. SDT slots get
                    // none.
                    source = this.Source;
                    switch (source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            value = GetDefaultDescriptionForAttribute(properties);
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = GetDefaultDescriptionForVariable(properties);
                            break;
                        default:
                            value = null;
                            break;
                    }
                    return value != null;
                case "Source":
                    // The source default comes from the parent content node, so every slot under
                    // one layout content node starts with the same source.
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    return value != null;
                case "LoadFromAttribute":
                    grid = base.GetParent<BaseGridNode>();
                    value = (grid != null && grid.BaseTrn != null);
                    return value != null;
                case "SDT":
                    // The helper returns both the SDT reference and the internal name of the node
                    // that defines it. Only the reference is used here.
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtNodeInternalName);
                    value = sdt;
                    return value != null;
                case "FieldSpecifier":
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtNodeInternalName);
                    // With no definer name, the field is used as is. Otherwise definer "Items" and
                    // field "Price" give "Items.Price".
                    if (string.IsNullOrEmpty(sdtNodeInternalName))
                        value = properties.GetPropertyValue<string>("Field");
                    else
                        value = sdtNodeInternalName + "." + properties.GetPropertyValue<string>("Field");
                    return value != null;
                default:
                    value = null;
                    break;
            }
            return value != null;
        }
        
        /// <summary>
        /// Prefers the attribute's ContextualTitleProperty. When no attribute is chosen, it falls
        /// back to the singular form of the node's InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            Jalnora.Architecture.Common.Objects.KBObjectReference att;
            att = properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute");
            if (att != null)
                return (att.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            else
                return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            BasedOnReference basedOn;

            basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            // A variable based on an attribute takes that attribute's contextual title, with the
            // attribute looked up from BasedOn.ObjKey in the model.
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
                value = (KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            else 
                value = string.Empty;
            return value;
        }

        /// <summary>
        /// Skips an optional slot that is excluded. Otherwise it checks the properties its source
        /// needs. The first failure adds one error positioned at this node and returns false.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool mustValidate;
            DynamicLayoutVariableSourceEnum source;

            mustValidate = true;
            if (!Include)
                mustValidate = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;

            if (!mustValidate)
                return true;

            source = Source;
            switch (source)
            {
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (string.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if ((Attribute == null))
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
                    // VariableName may contain only ASCII letters, digits and underscores. For
                    // example, "Total_2" passes and "Total-2" fails.
                    if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Finds the slot definition by name and selects the layout XML nodes matched by its
        /// VariableXpathSearchExpression. It removes them for an excluded optional slot, or
        /// rewrites them with this node's values.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot,
                                        Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
        {
            LayoutDefinitionVariableNode varDefinition;
            List<XmlNode> nodesToRemove;

            varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
            if (varDefinition.Optional && !Include)
            {
                // Matches are collected before removal so the document is not changed while the
                // SelectNodes result is still being enumerated.
                nodesToRemove = new List<XmlNode>();
                foreach (XmlNode variableXml in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                    nodesToRemove.Add(variableXml);

                foreach (XmlNode node in nodesToRemove)                
                    node.ParentNode.RemoveChild(node);                
            }
            else
            {
                foreach (XmlNode variableXml in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    // Every matched node is expected to carry an "attribute" XML attribute. It
                    // receives "&Name" for variable and SDT slots, or the plain attribute name.
                    variableXml.Attributes["attribute"].Value = GetAttributeValue();
                    SDLayoutHelper.SetProperty(variableXml, "labelCaption", this.Description);

                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                        SDLayoutHelper.SetProperty(variableXml, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));

                    // Each rewritten node is reported to the caller through modifiedNodes. Removed
                    // nodes are not reported.
                    modifiedNodes.Add(variableXml);
                }
            }            
        }

        /// <summary>
        /// Finds the node that defines the enclosing SDT and returns its variable name, resolved
        /// recursively by the helper. A node outside any SDT section throws
        /// SDPanelDesignerException naming Field.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtNode = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtNode == null)
                throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));

            return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
        }

        /// <summary>
        /// Builds the expression that replaces the layout's variable reference. A variable gives
        /// "&amp;" plus its name, for example "&amp;CustomerName". An attribute gives its bare
        /// name. An SDT gives "&amp;" plus the SDT variable name. Any other source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string att;
            DynamicLayoutVariableSourceEnum source;

            source = Source;
            switch (source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    att = "&" + this.GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    att = Attribute.GetName(FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    att = "&" + GetSDTVariableName();
                    break;
                default:
                    throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));

            }
            return att;
        }

        /// <summary>
        /// Fills variableNameMap with keys made from the definition's own variable name with an
        /// "&amp;" prefix, mapped to this node's expression. An entry with the same key is
        /// overwritten.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode varDefinition;
            varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
            // This condition is the inverse of the removal condition in ApplyTransformation, so a
            // mapping exists exactly for slots whose XML is kept.
            if (!varDefinition.Optional || Include)
            {
                if ((this.Source == DynamicLayoutVariableSourceEnum.Attribute) || (this.Source == DynamicLayoutVariableSourceEnum.Variable))
                {
                    variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
                }
                else
                {
                    // Only the direct grandparent is checked. With SDT variable "Products" and
                    // FieldSpecifier "Price", the value is "&Products.CurrentItem.Price" when it
                    // is a grid, and "&Products.Price" otherwise.
                    if (this.Parent.Parent is BaseGridNode)
                        variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
                    else
                        variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + FieldSpecifier;
                }
            }
        }



        /// <summary>
        /// Yields one FormVariable for a variable slot and nothing for the other sources. A Domain
        /// BasedOn sets DomainBasedOn, and any other BasedOn type is treated as an attribute.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Jalnora.Genexus.Common.Variable v;
            LayoutVariableNode child = this;
            if (child.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                v = new Jalnora.Genexus.Common.Variable(varPart);
                if (child.BasedOn.BasedOn == BasedOnType.Domain)
                    v.DomainBasedOn = KBObject.Get(child.FormDesignerPart.Model, child.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                else
                    v.AttributeBasedOn = KBObject.Get(child.FormDesignerPart.Model, child.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(v, "Variable");
            }
        }

        /// <summary>
        /// Picks a candidate attribute in a fixed order, and the first non-null match wins: primary
        /// key, description attribute, image attribute, then attributes tied to the preferred
        /// domain. SelectedKey is set whenever the primary key is preferred, even if pkAtt is null.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidateAttribute = null;
                
            if (varDefinition.PreferPrimaryKey)
            {
                candidateAttribute = pkAtt;
                SelectedKey = true;
            }

            if (candidateAttribute == null && varDefinition.PreferDescriptionAttribute)
                candidateAttribute = datt;

            if (candidateAttribute == null && varDefinition.PreferImageAttribute)
                candidateAttribute = iatt;

            // This first domain pass compares each attribute's BasedOn key directly with the
            // preferred domain's key.
            if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
                candidateAttribute = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

            // This second pass resolves each BasedOn object and compares its DomainBasedOn. It
            // covers attributes whose BasedOn object is itself typed by the preferred domain.
            if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
                candidateAttribute = candidateAttributes.FirstOrDefault(t =>
                                                                      {
                                                                          IDomainTypedObject att = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
                                                                          return (att != null) && (att.DomainBasedOn != null) && att.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                                                                      });
            // A found candidate fills CandidateInternalName, Field, BasedOn and Attribute from the
            // same attribute. With no candidate, the name falls back to the source text, for
            // example "Variable".
            if (candidateAttribute != null)
            {         
                this.CandidateInternalName = candidateAttribute.Name;
                this.Field = candidateAttribute.Name;
                this.BasedOn = candidateAttribute.BasedOn;
                this.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
            }
            else
                this.CandidateInternalName = this.Source.ToString();
        }

        /// <summary>
        /// True when Include is set or the matching slot definition is not Optional, the same rule
        /// that ApplyTransformation uses to keep the XML.
        /// </summary>
        private bool WillBeIncluded()
        {
            return (Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional);
        }


        /// <summary>
        /// This node never adds itself to a selected grid.
        /// </summary>
        public bool ShowInSelectedGrid
        {
            get { return false; }
        }

        /// <summary>
        /// The node supplies no selection variable.
        /// </summary>
        public string SelectedVariableName
        {
            get { return null; }
        }

        /// <summary>
        /// The node supplies no grid key variable.
        /// </summary>
        public string GridKeyVariableName
        {
            get { return null;}
        }

        /// <summary>
        /// Resolves the name of the variable declared by the class's VariableDef "Variable", whose
        /// name template is InternalName.
        /// </summary>
        public string VariableName
        {
            get { return this.GetVariableNameFromId("Variable"); }
        }

        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }


        /// <summary>
        /// Returns assignment lines that initialise the variable for a grid, or an empty string.
        /// For a data provider grid with variable "Price" and item variable "DPItem", the line is
        /// "&amp;Price = &amp;DPItem.Price".
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb;
            KBObjectReference att;

            sb = new StringBuilder();

            if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    sb.AppendLine(String.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }
            else if (GridType == GridType_Enum.TransactionGrid)
            {
                // For transaction grids, an assignment is emitted only when LoadFromAttribute is
                // set and BasedOn is an attribute. For example, "&Price = ProductPrice".
                if (LoadFromAttribute)
                {
                    if (BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        att = new KBObjectReference((BasedOn.ObjKey));

                        sb.AppendLine(String.Format("&{0} = {1}", VariableName, att.GetName(FormDesignerPart.Model)));
                    }

                }
            }
            return sb.ToString();
        }
        #region IValidateNode Members




        /// <summary>
        /// The explicit interface member forwards to the inherited IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }

        #endregion

        #endregion
    }
}
