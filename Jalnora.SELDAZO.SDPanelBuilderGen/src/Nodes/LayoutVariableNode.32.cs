/*
 * Binds one variable slot of a layout definition to a concrete source, which may be a
 * knowledge-base attribute, a variable based on a domain or attribute, or a field of an SDT. The
 * node's property-bag values drive its caption, its icon, which properties are visible and their
 * default values. Every method that needs the slot's definition finds it among the layout
 * definition's children by matching LayoutSlotName against their InternalName. At generation time,
 * ApplyTransformation either deletes the slot's XML nodes or rewrites them.
 * AddControlsToTransformationMap records the slot's variable name against its resolved expression,
 * GetVariables declares a form variable for Variable sources, and InitializeGridVariable emits
 * assignment code for grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties= "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [VariableDef("Variable", VariableVisibilityType_Enum.Normal, "{InternalName}", true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue
        ,IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the caption from the source-specific name, or "Not Included" when Include is
        /// false, then appends the slot name in parentheses. For example, an attribute named
        /// ProductPrice in slot Price gives "ProductPrice (Price)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                String s;
                if (Include)
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // A missing attribute reference falls back to the literal word
                            // "Attribute", so the caption is never empty.
                            if (Attribute != null)
                            {
                                s = Attribute.GetName(FormDesignerPart.Model);
                            }
                            else
                            {
                                s = "Attribute";
                            }
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // The SDT form is used only when both the SDT name and FieldSpecifier
                            // are non-empty; otherwise the base caption is used.
                            if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                            {
                                s = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            }
                            else
                            {
                                s = base.InternalCaption;
                            }
                            break;
                        default:
                            s = InternalName;
                            break;
                    }
                }
                else
                {
                    s = "Not Included";
                }

                if (string.IsNullOrEmpty(LayoutSlotName))
                {
                    return s;
                }
                else
                {
                    return s + " (" + LayoutSlotName + ")";
                }
            }
        }

        public override string ImageName
        {
            get
            {
                // SDT slots always show the SDT icon, even when they are not included; only the
                // attribute and variable icons switch to the excluded variants.
                DynamicLayoutVariableSourceEnum source = Source;
                switch (source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return this.WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
                    default:
                        return this.WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
                }
            }
        }

        #region "Node Properties"

        /// <summary>
        /// The slot name is read-only here and is the key that links this node to its
        /// LayoutDefinitionVariableNode, so changing it breaks every lookup in this class.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get
            {
                return GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }

        /// <summary>
        /// When false and the slot is optional, ApplyTransformation deletes the slot's nodes and
        /// validation is skipped. A non-optional slot is treated as included regardless of this
        /// value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        public bool Include
        {
            get
            {
                return GetPropertyValue<bool>("Include");
            }
            set
            {
                SetPropertyValue("Include", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// The default comes from the parent LayoutContentNode's DefaultSource (see
        /// GetDefaultValue). This value chooses which property group is visible, validated and
        /// generated.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
            }
            set
            {
                SetPropertyValue("Source", value);
            }
        }

        /// <summary>
        /// Shown only when the node sits under a BaseGridNode. InferPropertiesFromDatasource sets
        /// it to true when the slot prefers the primary key.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool SelectedKey
        {
            get
            {
                return GetPropertyValue<bool>("SelectedKey");
            }
            set
            {
                SetPropertyValue("SelectedKey", value);
            }
        }

        #endregion

        #region "SDT Properties"
        /// <summary>
        /// Filled by default from SDTHandlingHelper.GetSDTReference and visible only for SDT
        /// sources.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT))]
        [ReadOnly(true)]
        [Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public KBObjectReference SDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                SetPropertyValue("SDT", value);
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string Field
        {
            get
            {
                return GetPropertyValue<string>("Field");
            }
            set
            {
                SetPropertyValue("Field", value);
            }
        }

        /// <summary>
        /// Defaults to the SDT name joined to Field with a dot, or to Field alone when no SDT name
        /// is found. ApplyTransformation and AddControlsToTransformationMap both use it.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
        {
            get
            {
                return GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                SetPropertyValue("FieldSpecifier", value);
            }
        }

        #endregion

        #region "Variable Properties"
        /// <summary>
        /// Used only for Variable sources. A Domain kind makes the generated variable domain-based,
        /// and any other kind makes it attribute-based (see GetVariables).
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Visible only when the variable is based on an attribute and the enclosing grid has no
        /// data provider. In that case InitializeGridVariable emits a load from the attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
        /// Visible only when the enclosing grid has a data provider. In that case
        /// InitializeGridVariable copies the value from the provider's SDT item.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

        #endregion

        #region "Attribute properties"
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                SetPropertyValue("Attribute", value);
            }
        }

        #endregion

        #region "Node Handling"

        /// <summary>
        /// Each property group is visible only for its own Source. Grid-related properties also
        /// depend on the nearest BaseGridNode ancestor and on whether that grid has a data
        /// provider. Names not listed here stay visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "BasedOn":
                case "VariableName":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

                case "LoadFromAttribute":
                    {
                        if (Source != DynamicLayoutVariableSourceEnum.Variable)
                            return false;
                        BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                        if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
                            return false;
                        BaseGridNode parent = this.GetParent<BaseGridNode>();
                        return parent != null && parent.DataProvider == null;
                    }

                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                case "LoadFromDataProvider":
                    {
                        if (Source != DynamicLayoutVariableSourceEnum.Variable)
                            return false;
                        BaseGridNode parent = this.GetParent<BaseGridNode>();
                        return parent != null && parent.DataProvider != null;
                    }
                case "SelectedKey":
                    {
                        BaseGridNode parent = this.GetParent<BaseGridNode>();
                        return parent != null;
                    }
                case "Include":
                    {
                        // Include is editable only for optional slots. When no definition matches
                        // LayoutSlotName, the property stays visible.
                        LayoutDefinitionVariableNode layoutVarDef =
                            (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
                                n => n.InternalName == this.LayoutSlotName);
                        if (layoutVarDef != null)
                            return layoutVarDef.Optional;
                        return true;
                    }
            }
            return true;
        }

        /// <summary>
        /// Returns true with a value for the properties it can derive, and false with a null value
        /// for the rest. The two LoadFrom cases store a boxed bool, which is never null, so they
        /// always report a default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            String sdtName;
            KBObjectReference sdt;
            switch (propertyName)
            {
                case "Description":
                    {
                        // SDT sources get no default description, only attribute and variable
                        // sources do.
                        switch (this.Source)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                value = GetDefaultDescriptionForAttribute(properties);
                                return value != null;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                value = GetDefaultDescriptionForVariable(properties);
                                return value != null;
                        }
                        value = null;
                        return false;
                    }
                case "Source":
                    {
                        value = (this.Parent as LayoutContentNode).DefaultSource;
                        return value != null;
                    }
                case "SDT":
                    {
                        SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtName);
                        value = sdt;
                        return value != null;
                    }
                case "FieldSpecifier":
                    {
                        // For example, SDT name Order and Field Amount give "Order.Amount". An
                        // empty SDT name gives just "Amount".
                        SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtName);
                        if (string.IsNullOrEmpty(sdtName))
                        {
                            value = properties.GetPropertyValue<string>("Field");
                            return value != null;
                        }

                        value = string.Format("{0}.{1}", sdtName, properties.GetPropertyValue<string>("Field"));
                        return value != null;
                    }
                case "LoadFromDataProvider":
                    {
                        // Defaults to true exactly when the nearest grid ancestor has a data
                        // provider, which mirrors the visibility rule for this property.
                        BaseGridNode parent = this.GetParent<BaseGridNode>();
                        value = parent != null && parent.DataProvider != null;
                        return value != null;
                    }
                case "LoadFromAttribute":
                    {
                        // Defaults to true when the nearest grid ancestor has a base transaction,
                        // whereas visibility also requires that the grid has no data provider.
                        BaseGridNode parent = this.GetParent<BaseGridNode>();
                        value = parent != null && parent.BaseTrn != null;
                        return value != null;
                    }
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Prefers the referenced attribute's contextual title. With no attribute, it singularizes
        /// the node's InternalName instead.
        /// </summary>
        private Object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attref = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attref != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = attref.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return att.ContextualTitleProperty;
            }

            return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// An attribute-based variable uses the attribute's contextual title. Otherwise the
        /// singularized InternalName is split at each lower-to-upper case change, so CustomerName
        /// becomes "Customer Name". An empty name gives an empty string.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null
                    && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
                return att.ContextualTitleProperty;
            }
            else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                return string.Empty;
            }
            else
            {
                return Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
        }

        #endregion

        #region "Node Validation"

        /// <summary>
        /// An excluded node whose slot is optional passes without further checks. Otherwise only
        /// the property required by the current Source is checked, and each failure adds a warning
        /// that names the slot and the parent's caption.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!Include)
            {
                LayoutDefinitionVariableNode layoutVarDef =
                    (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
                        n => n.InternalName == this.LayoutSlotName);
                if (layoutVarDef.Optional)
                    return true;
            }

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
                            Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new ObjectDesigner.FormDesignerPosition(this) }));
                        return false;
                    }
                    return true;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (this.BasedOn == null)
                    {
                        output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption)
                        , Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new ObjectDesigner.FormDesignerPosition(this) }));
                        return false;
                    }
                    // The name must be one or more letters, digits or underscores, so "Order
                    // Total" and an empty name both fail.
                    if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption)
                        , Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new ObjectDesigner.FormDesignerPosition(this) }));
                        return false;
                    }
                    return true;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (String.IsNullOrEmpty(this.FieldSpecifier))
                    {
                        output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption)
                        , Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new ObjectDesigner.FormDesignerPosition(this) }));
                        return false;
                    }
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Matches the slot's definition among layoutNode's children and selects the slot's nodes
        /// with its VariableXpathSearchExpression. An optional, excluded slot has those nodes
        /// deleted. Otherwise each node gets its "attribute" attribute, its label caption and, for
        /// SDTs, its field specifier rewritten, and is then recorded in modifiedNodes.
        /// </summary>
        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, List<System.Xml.XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, ObjectDesigner.Interop.LayoutSize s)
        {
            LayoutDefinitionVariableNode layoutVarDef =
                (LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault(
                    n => n.InternalName == this.LayoutSlotName);
            if (layoutVarDef.Optional && !Include)
            {
                // The matches are copied into a list first, so nodes are only removed after the
                // SelectNodes result has been fully enumerated.
                List<System.Xml.XmlNode> removeNodes = new List<System.Xml.XmlNode>();
                foreach (System.Xml.XmlNode node in xml.SelectNodes(layoutVarDef.VariableXpathSearchExpression))
                {
                    removeNodes.Add(node);
                }

                foreach(var node in removeNodes)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                foreach (System.Xml.XmlNode node in xml.SelectNodes(layoutVarDef.VariableXpathSearchExpression))
                {
                    // The value comes from GetAttributeValue, so it is an attribute name or a
                    // "&"-prefixed variable name depending on Source.
                    node.Attributes["attribute"].Value = GetAttributeValue();
                    SDLayoutHelper.SetProperty(node, "labelCaption", Description);
                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
                    }
                    modifiedNodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Resolves the variable holding the SDT through the SDT definer node above this node, and
        /// throws when the node is not inside such a section.
        /// </summary>
        public string GetSDTVariableName()
        {
            var sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtDefinerNode == null)
                throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));
            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);

        }

        /// <summary>
        /// Returns the attribute's name for attribute sources, or "&amp;" followed by the variable
        /// name for variable and SDT sources. Any other Source throws.
        /// </summary>
        private String GetAttributeValue()
        {
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return this.Attribute.GetName(this.FormDesignerPart.Model);
                case DynamicLayoutVariableSourceEnum.Variable:
                    return "&" + this.GetVariableNameFromId("Variable");
                case DynamicLayoutVariableSourceEnum.SDT:
                    return "&" + this.GetSDTVariableName();
            }
            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
        }

        /// <summary>
        /// Maps "&amp;" plus the slot definition's variable name to this node's expression, but
        /// only when the slot will be included. SDT sources add the field: if the grandparent is a
        /// grid, "&amp;Items" with FieldSpecifier Price becomes "&amp;Items.CurrentItem.Price",
        /// otherwise "&amp;Items.Price".
        /// </summary>
        public void AddControlsToTransformationMap(
            LayoutDefinitionUIElementsNode layoutNode,
            Dictionary<String, String> controlNameMap,
            Dictionary<String, String> variableNameMap)
        {
            var layoutVarDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(
                    n => n.InternalName == this.LayoutSlotName);
            if (!layoutVarDef.Optional || Include)
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    // Here the key is built from the layout definition's variable name, while the
                    // value is built from this node's own resolved name.
                    variableNameMap["&" + layoutVarDef.GetVariableNameFromId("Variable")] = GetAttributeValue();
                }
                else if (this.Parent.Parent is BaseGridNode)
                {
                    variableNameMap["&" + layoutVarDef.GetVariableNameFromId("Variable")] = GetAttributeValue() + @".CurrentItem." + FieldSpecifier;
                }
                else
                {
                    variableNameMap["&" + layoutVarDef.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
                }
            }
        }

        #endregion

        #region "Variable Management"

        /// <summary>
        /// Declares no variables for non-Variable sources and at most one variable named "Variable"
        /// otherwise. BasedOn is read without a null check, so it is expected to be set, which
        /// validation requires for this source.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Source != DynamicLayoutVariableSourceEnum.Variable)
                yield break;

            var variable = new Variable(varPart);
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                variable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(
                                                    this.FormDesignerPart.Model,
                                                    this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                // Any BasedOn kind other than Domain is loaded as an attribute. The as-cast leaves
                // AttributeBasedOn null if the key resolves to some other kind of object.
                variable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(
                                                    this.FormDesignerPart.Model,
                                                    this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            yield return new FormVariable(variable, "Variable");
        }

        #endregion



        #region GridVariableManagement

        /// <summary>
        /// Chooses one candidate attribute in priority order: primary key, then description
        /// attribute, then image attribute, then an attribute directly based on the preferred
        /// domain, and finally an attribute whose BasedOn object is itself typed by that domain.
        /// Each step runs only while nothing has been chosen yet.
        /// </summary>
        internal void InferPropertiesFromDatasource(ObjectDesigner.AbstractAttribute pkAtt, ObjectDesigner.AbstractAttribute datt, ObjectDesigner.AbstractAttribute iatt, List<ObjectDesigner.AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            ObjectDesigner.AbstractAttribute candidateAttributeNode = null;
            if (varDefinition.PreferPrimaryKey)
            {
                candidateAttributeNode = pkAtt;
                // SelectedKey is set whenever the slot prefers the primary key, even if pkAtt is
                // null and a later rule picks another attribute.
                this.SelectedKey = true;
            }

            if (candidateAttributeNode == null && varDefinition.PreferDescriptionAttribute)
            {
                candidateAttributeNode = datt;
            }

            if (candidateAttributeNode == null && varDefinition.PreferImageAttribute)
            {
                candidateAttributeNode = iatt;
            }

            if (candidateAttributeNode == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                candidateAttributeNode = candidateAttributes.FirstOrDefault(
                    t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            }

            if (candidateAttributeNode == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                candidateAttributeNode = candidateAttributes.FirstOrDefault(
                    t =>
                    {
                        var domainTyped = KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject;
                        return domainTyped != null && domainTyped.DomainBasedOn != null
                            && domainTyped.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                    });
            }

            // A found candidate fills the name, Field, BasedOn and Attribute at once, so whichever
            // Source is later used already has its data. Without a candidate, only the candidate
            // name is set, to the Source name such as "Attribute".
            if (candidateAttributeNode != null)
            {
                this.CandidateInternalName = candidateAttributeNode.Name;
                this.Field = candidateAttributeNode.Name;
                this.BasedOn = candidateAttributeNode.BasedOn;
                this.Attribute = new KBObjectReference(candidateAttributeNode.BasedOn.ObjKey);
            }
            else
            {
                this.CandidateInternalName = this.Source.ToString();
            }
        }

        /// <summary>
        /// True when Include is set or when the matched slot definition is not optional, the same
        /// condition that ApplyTransformation and AddControlsToTransformationMap use to keep a
        /// slot.
        /// </summary>
        private bool WillBeIncluded()
        {
            return this.Include
                || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
                        n => n.InternalName == this.LayoutSlotName)).Optional;
        }

        /// <summary>
        /// This node never supplies a selected-grid column or a grid key variable, so these
        /// interface members return false or null.
        /// </summary>
        public bool ShowInSelectedGrid => false;

        public string SelectedVariableName => null;

        public string GridKeyVariableName => null;

        public string VariableName => this.GetVariableNameFromId("Variable");

        /// <summary>
        /// Returns an empty string unless there is code to emit. A standard grid loads an
        /// attribute-based variable from its attribute when LoadFromAttribute is set, for example
        /// "&amp;Price = ProductPrice". A data-provider grid copies from the provider item, for
        /// example "&amp;Price = &amp;Item.Price". Other grid types get nothing.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder builder = new StringBuilder();

            KBObjectReference attref;
            if (GridType == GridType_Enum.StandardGrid)
            {
                if (this.BasedOn.BasedOn != BasedOnType.Attribute || !this.LoadFromAttribute)
                    return builder.ToString();
                attref = new KBObjectReference(this.BasedOn.ObjKey);
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (this.LoadFromDataProvider)
                {
                    builder.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
                return builder.ToString();
            }
            else
            {
                return builder.ToString();
            }

            builder.AppendLine(string.Format("&{0} = {1}", this.VariableName, attref.GetName(this.FormDesignerPart.Model)));

            return builder.ToString();
        }

        #endregion
        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// These explicit interface members forward to the base node's InternalName and IsValid.
        /// </summary>
        string IGridVariableNode.InternalName => this.InternalName;
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }
    }
}
