/*
 * Binds one named slot of a dynamic panel layout to a variable, a structured data type (SDT) field
 * or an attribute, and supplies the designer's caption, icon, property visibility and defaults for
 * that slot. Every property is held through GetPropertyValue/SetPropertyValue. Most behaviour
 * first finds the slot's definition node, the child of the layout definition whose InternalName
 * equals LayoutSlotName. That node's Optional flag, together with Include, decides whether the
 * slot is validated, rewritten or dropped. During generation AddControlsToTransformationMap
 * records a placeholder-to-binding name, and ApplyTransformation edits or removes the matching
 * layout XML nodes. GetVariables declares the backing variable, and InferPropertiesFromDatasource
 * picks a default attribute from a data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using GarmeLin.WorkWithDevices;
using Jalnora.Packages.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two IconDef keys are the exact strings ImageName returns for attribute and variable
    /// slots that will be left out of the generated layout.
    /// </summary>
    [VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ImageProperties = "Source:Include", 
        CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include")]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {       
        /// <summary>
        /// Caption depends on Include and Source, and the slot name is then appended in
        /// parentheses. For example, an SDT named Customers with FieldSpecifier "Item.Name" in slot
        /// "Title" gives "Customers.Item.Name (Title)", and an excluded slot gives "Not Included
        /// (Title)".
        /// </summary>
        public override string InternalCaption 
        {
             get  
             {
                 string caption = null;

                if (!this.Include)
                {
                    caption = "Not Included";
                }
                else
                {
                    DynamicLayoutVariableSourceEnum source = this.Source;

                    switch(source)
                    {
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Any of three gaps (no SDT reference, an SDT name that resolves
                            // empty, no field specifier) falls back to the base caption, so a
                            // partly configured SDT slot still shows something.
                            if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
                            {
                                caption = base.InternalCaption;
                            }
                            else
                            {
                                caption = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
                            }
                        break;
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (this.Attribute != null)
                            {
                              caption = this.Attribute.GetName(this.FormDesignerPart.Model);
                            }
                            else
                            {
                                // An attribute slot with no attribute chosen yet shows the literal
                                // "Attribute".
                                caption = "Attribute";
                            }
                        break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                        // Variable and every other source value, None included, show the node's
                        // InternalName.
                        default:
                            caption = this.InternalName;
                        break;
                    }
                }

                // The slot suffix is added after every branch, including the "Not Included" one.
                if (!string.IsNullOrEmpty(this.LayoutSlotName))
                {
                    caption = caption + " (" + this.LayoutSlotName + ")";                     
                }
 
                 return caption;
             }
        }

        /// <summary>
        /// SDT slots keep the same icon whether or not they are included. Attribute and variable
        /// slots switch to the "not included" icons only when WillBeIncluded is false, which means
        /// the slot is both excluded and optional.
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
                        {
                            return "Attribute";
                        }
                        else
                        {
                        return "NOT_INCLUDED_ATT";
                        }
                    case DynamicLayoutVariableSourceEnum.Variable:
                    default:
                        if (this.WillBeIncluded())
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

		/// <summary>
		/// Read-only key tying this node to its slot definition. Every FirstOrDefault lookup in
		/// this class matches it against the InternalName of the layout definition's children.
		/// </summary>
		[NodePropertyDefinition()]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DefaultValue("")]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName");}
            set { this.SetPropertyValue("LayoutSlotName", value);} 
        }

        /// <summary>
        /// Defaults to true. The Include case of IsVisibleProperty shows it only when the matching
        /// slot definition is optional, or when no definition matches.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Include
        {
            get { return this.GetPropertyValue<bool>("Include");}
            set { this.SetPropertyValue("Include", value);} 
        }

        /// <summary>
        /// Default comes from GetDefaultValue, which uses the attribute title or a spaced-out
        /// InternalName. ApplyTransformation writes it as labelCaption on each matched layout node.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public global::System.String Description
        {
            get { return this.GetPropertyValue<global::System.String>("Description");}
            set { this.SetPropertyValue("Description", value);} 
        }

        /// <summary>
        /// Defaults to the parent LayoutContentNode's DefaultSource. It selects which property
        /// group is visible, which check InternalValidateData runs and how GetAttributeValue builds
        /// the binding.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");}
            set { this.SetPropertyValue("Source", value);} 
        }

        /// <summary>
        /// Set to true by InferPropertiesFromDatasource whenever the slot definition prefers the
        /// primary key. IsVisibleProperty shows it only inside a grid.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return this.GetPropertyValue<bool>("SelectedKey");}
            set { this.SetPropertyValue("SelectedKey", value);} 
        }

        

        #region "SDT Definition Properties"

        /// <summary>
        /// Read-only; its default is the SDT that SDTHandlingHelper.GetSDTReference resolves for
        /// this node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("SDT Definition")]
        public KBObjectReference SDT 
        {
            get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// Name of the SDT field. The FieldSpecifier default is built from it, and
        /// InferPropertiesFromDatasource overwrites it with the chosen attribute's name.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
        public global::System.String Field
        {
            get {return this.GetPropertyValue<global::System.String>("Field");}
            set { this.SetPropertyValue("Field", value);} 
        }

        /// <summary>
        /// Default is the helper's field-specifier prefix joined to Field by a dot. For example,
        /// prefix "Items" and Field "Name" give "Items.Name"; with an empty prefix it is just
        /// "Name".
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("SDT Definition")]
        public global::System.String FieldSpecifier
        {
            get { return this.GetPropertyValue<global::System.String>("FieldSpecifier");}
            set { this.SetPropertyValue("FieldSpecifier", value);} 
        }
    
        #endregion

        #region "Variable Definition Properties"

        /// <summary>
        /// InternalValidateData requires it for the Variable source. GetVariables uses its BasedOn
        /// kind to type the declared variable by a domain or by an attribute.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Variable Definition")]
        public global::Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference BasedOn
        {
            get { return this.GetPropertyValue<global::Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");}
            set { this.SetPropertyValue("BasedOn", value);} 
        }

        /// <summary>
        /// Only meaningful for an attribute-based variable inside a grid without a data provider.
        /// When true, InitializeGridVariable emits an assignment from the attribute.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("Variable Definition")]
        public global::System.Boolean LoadFromAttribute
        {
            get { return this.GetPropertyValue<global::System.Boolean>("LoadFromAttribute");}
            set { this.SetPropertyValue("LoadFromAttribute", value);} 
        }

        /// <summary>
        /// Counterpart of LoadFromAttribute for grids that do have a data provider; it makes
        /// InitializeGridVariable copy the value from the provider's item.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("Variable Definition")]
        public global::System.Boolean LoadFromDataProvider
        {
            get { return this.GetPropertyValue<global::System.Boolean>("LoadFromDataProvider");}
            set { this.SetPropertyValue("LoadFromDataProvider", value);} 
        }

        #endregion

        #region "Attribute Definition Properties"

        /// <summary>
        /// AllowNone is false in the reference settings, and InternalValidateData also rejects a
        /// null value when Source is Attribute.
        /// </summary>
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Attribute Definition")]
        public KBObjectReference Attribute 
        {
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }
     
        #endregion

        /// <summary>
        /// The nearest BaseGridNode ancestor, null outside a grid, drives the grid-only properties.
        /// Property names not listed fall through to visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode parent = this.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
                case "Attribute":
                    return (this.Source == DynamicLayoutVariableSourceEnum.Attribute);
                case "BasedOn":
                case "VariableName":
                    return (this.Source == DynamicLayoutVariableSourceEnum.Variable);
                // BasedOn is read from the supplied bag, not from this node. For example, a
                // Variable slot based on an attribute in a grid without a data provider shows this
                // property; add a data provider and LoadFromDataProvider shows instead. The two
                // are never visible together.
                case "LoadFromAttribute":
                    {
                        if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                            return false;
                        BasedOnReference propertyValue = propertyBag.GetPropertyValue<global::Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
                        if (propertyValue == null || propertyValue.BasedOn != BasedOnType.Attribute)
                            return false;
                        if (parent == null)
                            return false;
                        return parent.DataProvider == null;
                    }
                case "LoadFromDataProvider":
                    {
                        if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                            return false;
                        if (parent == null)
                            return false;
                        return parent.DataProvider != null;
                    }
                case "Include":
                    {
                        // The parent is expected to be a LayoutContentNode, whose layout
                        // definition children are searched for this slot.
                        var parentVariable = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);
                        // With no matching slot definition, Include stays editable; otherwise only
                        // optional slots may be switched off.
                        if (parentVariable == null)
                            return true;
                        return parentVariable.Optional;
                    }
                // SelectedKey only makes sense inside a grid.
                case "SelectedKey":
                    return parent != null;
            }
            return true;
        }
    
        /// <summary>
        /// Fills value for the property named and reports through the return value whether anything
        /// was produced.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            string sdt_FieldSpecifier;
            KBObjectReference sdt_SDT;
            BaseGridNode bgn;
            value = null;
            switch (propertyName)
            {
                case "Description":
                    if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        value = GetDefaultDescriptionForAttribute(properties);
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        value = GetDefaultDescriptionForVariable(properties);
                    }
                    break;
                case "Source":
                    // Assumes the parent is a LayoutContentNode.
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    break;
                case "SDT":
                    // The helper yields both the SDT reference and the field-specifier prefix;
                    // this case keeps only the SDT.
                    SDTHandlingHelper.GetSDTReference(this, out sdt_SDT, out sdt_FieldSpecifier);
                    value = sdt_SDT;
                    break;
                case "FieldSpecifier":
                    SDTHandlingHelper.GetSDTReference(this, out sdt_SDT, out sdt_FieldSpecifier);
                    if (!string.IsNullOrEmpty(sdt_FieldSpecifier))
                    {
                        value = sdt_FieldSpecifier + "." + properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    break;
                // These two cases box a bool, which is never null, so the method returns true for
                // them even when the result is false.
                case "LoadFromDataProvider":
                    bgn = GetParent<BaseGridNode>();
                    value = (bgn != null && bgn.DataProvider != null);
                    break;
                case "LoadFromAttribute":
                    bgn = GetParent<BaseGridNode>();
                    value = (bgn != null && bgn.BaseTrn != null);
                    break;
            }
            // Returning false means no default was produced. This includes Description when Source
            // is neither Attribute nor Variable, and any property name not listed here.
            return (value != null);
        }

        /// <summary>
        /// With an attribute chosen, the attribute's contextual title is returned. Without one, the
        /// singular form of InternalName is returned.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");

            if(attRef!=null)
            {
                Jalnora.Genexus.Common.Objects.Attribute a = attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return a.ContextualTitleProperty;
            }
            else
            {
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
        }


        /// <summary>
        /// Variables not based on an attribute take the singular InternalName with a space inserted
        /// at each lowercase-to-uppercase boundary. For example, if ToSingular yields
        /// "CustomerName" the result is "Customer Name", while "URLPath" is left unchanged because
        /// no lowercase letter precedes an uppercase one. An empty InternalName gives an empty
        /// string.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn != BasedOnType.Attribute)
            {
                if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                {
                    value = string.Empty;
                }
                else
                {
                    value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                }
            }
            else
            {
                // Attribute-based variables use the title of the attribute referenced by BasedOn's
                // ObjKey.
                value = (((Jalnora.Genexus.Common.Objects.Attribute)(Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)))).ContextualTitleProperty;
            }

            return value;
        }

        /// <summary>
        /// An excluded slot whose definition is optional passes without checks. An excluded but
        /// required slot is checked as if included. At most one error is added per call, and the
        /// method returns false at the first failure.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool mustBeValidated = true;

            if (!this.Include)
            {
                LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);
                mustBeValidated = !variableDefinition.Optional;
            }

            if (!mustBeValidated)
            {
                return true;
            }

            switch (this.Source)
            {
                // Each error message is formatted with the slot name and the parent's caption, and
                // positioned at this node.
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (this.Attribute == null)
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));                        
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (this.BasedOn == null)
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));                        
                        return false;
                    }
                    // VariableName must be one or more ASCII letters, digits or underscores. For
                    // example, "Customer_Id1" passes, while "Customer Id" and an empty name fail.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
                // For SDT slots only FieldSpecifier is checked here; the SDT reference itself is
                // marked NotNull on the property.
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (string.IsNullOrEmpty(this.FieldSpecifier))
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Applies this slot to the layout XML using the slot definition's XPath expression.
        /// </summary>
        public void ApplyTransformation(System.Xml.XmlNode xml, Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.List<System.Xml.XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            // An optional, excluded slot is removed from the layout entirely.
            if (variableDefinition.Optional && !this.Include)
            {
                // Matches are copied to a list first so removing them does not disturb the node
                // list being enumerated.
                var nodesToDelete = new System.Collections.Generic.List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
                {
                    nodesToDelete.Add(node);
                }                
                foreach (XmlNode node in nodesToDelete)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                // Otherwise each match is rebound. Its "attribute" XML attribute gets the binding
                // from GetAttributeValue and its labelCaption gets Description; SDT slots also get
                // a resolved fieldSpecifier. Every touched node is reported back through
                // modifiedNodes.
                foreach (XmlNode node in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
                {
                    // Expects each matched node to already carry an XML attribute named
                    // "attribute".
                    node.Attributes["attribute"].Value = this.GetAttributeValue();
                    SDLayoutHelper.SetProperty(node, "labelCaption", this.Description);
                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                        SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));

                    modifiedNodes.Add(node);
                }                
            }
        }

        /// <summary>
        /// Primero obtiene el nodo del SDT.  Luego deriva el nombre de la variable del SDT.
        /// </summary>
        /// <returns></returns>
        public string GetSDTVariableName()
        {
            // When no node defining the SDT is found, an SDPanelDesignerException is thrown whose
            // message includes Field.
            BaseDesignerNode sdtDefinerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

            if (sdtDefinerNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
            }
            else
            {
                return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
            }
        }

        /// <summary>
        /// Builds the layout binding for the current source. Variable gives "&amp;" plus this
        /// node's variable name, SDT gives "&amp;" plus the SDT variable name, and Attribute gives
        /// the bare attribute name, for example "CustomerId". Any other source throws.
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
                    attributeValue = "&" + GetSDTVariableName();
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attributeValue = this.Attribute.GetName(this.FormDesignerPart.Model);
                    break;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }
            return attributeValue;
        }

        
        /// <summary>
        /// Maps the slot definition's placeholder variable ("&amp;" plus its Variable id) to this
        /// node's binding, so references to the placeholder can be renamed. Excluded optional slots
        /// add nothing, and a repeated key is overwritten.
        /// </summary>
        public void AddControlsToTransformationMap(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (variableDefinition.Optional && !this.Include)
            {
                return;
            }

            if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.None)
            {
                variableNameMap["&" + variableDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
            }
            else
            {
                // For other sources the field specifier is appended. When the grandparent is a
                // grid the binding goes through CurrentItem, so variable "&Sdt" with specifier
                // "Name" maps to "&Sdt.CurrentItem.Name" inside a grid and "&Sdt.Name" outside
                // one.
                if (this.Parent.Parent is BaseGridNode)
                {
                    variableNameMap["&" + variableDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
                }
                else
                {
                    variableNameMap["&" + variableDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
                }
            }
        }

        /// <summary>
        /// Yields one variable, identified as "Variable", only for the Variable source; other
        /// sources declare nothing. A Domain BasedOn types it by the domain, and every other
        /// BasedOn kind is treated as an attribute. Each is looked up by ObjKey and cast with "as",
        /// so a mismatched object leaves that property null.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);

                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    variable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((this.FormDesignerPart as FormDesignerPart).Model, this.BasedOn.ObjKey) as Domain;
                }
                else
                {
                    variable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((this.FormDesignerPart as FormDesignerPart).Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }                
                yield return new FormVariable(variable, "Variable");
            }
        }

        /// <summary>
        /// Picks an attribute for the slot in the definition's order of preference: primary key,
        /// then description attribute, then image attribute, then a candidate based directly on the
        /// preferred domain, then a candidate whose base object is itself typed by that domain.
        /// Each step runs only if the earlier ones found nothing.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidate = null;

            // SelectedKey is set as soon as the primary key is preferred, even if pkAtt is null
            // and a later preference supplies the candidate.
            if (varDefinition.PreferPrimaryKey)
            {
                candidate = pkAtt;
                this.SelectedKey = true;
            }
            if (candidate == null && varDefinition.PreferDescriptionAttribute)
            {
                candidate = datt;
            }
            if (candidate == null && varDefinition.PreferImageAttribute)
            {
                candidate = iatt;
            }
            if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // Direct match: the candidate's own BasedOn key equals the preferred domain key.
                candidate = candidateAttributes.FirstOrDefault((t)=> t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            }
            // Indirect match: the candidate's BasedOn object is loaded, and its DomainBasedOn key
            // is compared with the preferred domain.
            if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                candidate = candidateAttributes.FirstOrDefault((t) =>
                {
                    IDomainTypedObject domainTypedObject = Jalnora.Architecture.Common.Objects.KBObject.Get((this.FormDesignerPart as FormDesignerPart).Model, t.BasedOn.ObjKey) as IDomainTypedObject;
                    return domainTypedObject != null && domainTypedObject.DomainBasedOn != null && domainTypedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });
            }

            if (candidate != null)
            {
                // Field, BasedOn and Attribute are all filled from the same candidate regardless
                // of Source, so every source group has a value if Source is changed later.
                this.CandidateInternalName = candidate.Name;
                this.Field = candidate.Name;
                this.BasedOn = candidate.BasedOn;
                this.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
                return;
            }          

            // With no candidate, the candidate name becomes the source's enum name, for example
            // "Attribute".
            this.CandidateInternalName = this.Source.ToString();
        }

        /// <summary>
        /// True when the slot is included, or when it is excluded but its definition is not
        /// optional, since a required slot is generated anyway.
        /// </summary>
        private bool WillBeIncluded()
        {
            if (this.Include)
            {
                return true;
            }
            else
            {
                var parentVariable = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName);
                return !parentVariable.Optional;
            }
        }       

        #region "IGridVariableNode Members"

        /// <summary>
        /// This node never joins the selected grid and exposes no selected or key variable names;
        /// it answers the grid interface with constants only.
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

        /// <summary>
        /// The name used for the declared variable, in the InternalValidateData pattern check and
        /// in the assignments built by InitializeGridVariable.
        /// </summary>
        public string VariableName 
        { 
            get { return GetVariableNameFromId("Variable"); } 
        }

        /// <summary>
        /// Returns the code that primes the variable with its attribute or with the data provider item, depending on the grid type.
        /// </summary>
        /// <returns></returns>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            // Returns zero or one assignment line. For the enum's zero value, an attribute-based
            // variable with LoadFromAttribute gives, for example, "&CustName = CustomerName". For
            // a data provider grid with LoadFromDataProvider, if the grid's item variable is
            // "Item" the line is "&CustName = &Item.CustName". Otherwise the result is an empty
            // string.
            StringBuilder sb = new StringBuilder();
            if (GridType == 0)
            {
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference attributeReference = new KBObjectReference(this.BasedOn.ObjKey);
                    sb.AppendLine(String.Format("&{0} = {1}", VariableName, attributeReference.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    sb.AppendLine(String.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }
            return sb.ToString();
        }
        #endregion

		public override int GetHelpPageId ()
		{
			return 20899;
		}

        
        /// <summary>
        /// Explicit implementation exposing the base InternalName through IGridVariableNode.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }

        

        #region IValidateNode Members

        /// <summary>
        /// Validation through IValidateNode defers to the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }

        #endregion
    }
}
