/*
 * Binds one slot of a layout definition to a concrete source: an attribute, a variable or a field
 * of an SDT. It then rewrites the generated layout XML to match. Every property lives in the
 * node's property bag through GetPropertyValue and SetPropertyValue. IsVisibleProperty and
 * GetDefaultValue decide which properties apply and what they start as, from Source and the
 * enclosing grid. During generation, AddControlsToTransformationMap records the variable
 * substitution for the slot. ApplyTransformation then either removes the slot's controls or
 * rewrites their attribute, label and field specifier. Most members find the slot's
 * LayoutDefinitionVariableNode by matching LayoutSlotName against the InternalName of the layout
 * definition's children.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two NOT_INCLUDED icon keys are the ones ImageName returns for attribute and variable
    /// slots that will not be included.
    /// </summary>
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [VariableDef("Variable", VariableVisibilityType_Enum.PublicOutput, "{InternalName}", true)]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
        ImageProperties = "Source:Include")]
    class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the caption from the source, then appends the slot name in parentheses when there
        /// is one. For example, attribute CustomerName in slot Title gives "CustomerName (Title)",
        /// and an excluded node in that slot gives "Not Included (Title)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string text;
                if (!Include)
                {
                    text = "Not Included";
                }
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute != null)
                            {
                                text = Attribute.GetName(FormDesignerPart.Model);
                            }
                            else
                            {
                                text = "Attribute";
                            }
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Needs both a non-empty SDT name and a FieldSpecifier. Otherwise it
                            // falls back to the base caption rather than showing a half-built
                            // "Name." text.
                            if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
                            {
                                text = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            }
                            else
                            {
                                text = base.InternalCaption;
                            }
                            break;
                        // Variable and any other source show the node's InternalName.
                        default:
                            text = this.InternalName;
                            break;
                    }
                }

                if (String.IsNullOrEmpty(LayoutSlotName))
                {
                    return text;
                }

                return text + " (" + LayoutSlotName + ")";
            }
        }

        /// <summary>
        /// The SDT source keeps its SDT icon even when excluded. Attribute and variable sources
        /// switch to the NOT_INCLUDED icons when WillBeIncluded is false.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (Source)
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

        #region Properties

        [NodePropertyDefinition()]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            // Links this node to the layout definition slot whose InternalName equals this value.
            // An empty value leaves the caption without a slot suffix.
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }


        /// <summary>
        /// Defaults to true. A false value only takes effect when the matching slot definition is
        /// Optional; a required slot is still validated and transformed.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue and depends on Source. ApplyTransformation writes
        /// it as the control's labelCaption.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The default is the parent LayoutContentNode's DefaultSource, so the parent must be a
        /// LayoutContentNode when the default is resolved.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// InferPropertiesFromDatasource sets this to true when the slot prefers the primary key.
        /// IsVisibleProperty shows it only inside a grid.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        /// <summary>
        /// The default comes from SDTHandlingHelper.GetSDTReference for this node.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("SDT Definition")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// The default is derived from Field and prefixed with any enclosing field specifier; see
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Defaults to true only when the node sits in a grid that has a BaseTrn.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Defaults to true only when the node sits in a grid that has a DataProvider.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }


        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        #endregion

        // INodeIsVisibleProperty
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Null when the node is not inside a BaseGridNode. The LoadFrom and SelectedKey cases
            // below rely on that null check.
            BaseGridNode grid = GetParent<BaseGridNode>();
            switch (propertyName)
            {
                // Each source shows only its own definition properties, so switching Source hides
                // the other groups.
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "FieldSpecifier":
                case "SDT":
                case "Field":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "BasedOn":
                case "VariableName":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                // Shown only for a Variable source based on an attribute, inside a grid without a
                // DataProvider. BasedOn is read from the supplied bag rather than from the node's
                // own property.
                case "LoadFromAttribute":
                    if (Source != DynamicLayoutVariableSourceEnum.Variable)
                    {
                        return false;
                    }
                    BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
                    {
                        return false;
                    }
                    return grid != null && grid.DataProvider == null;
                // The counterpart of LoadFromAttribute: shown only for a Variable source inside a
                // grid that has a DataProvider.
                case "LoadFromDataProvider":
                    if (Source != DynamicLayoutVariableSourceEnum.Variable)
                    {
                        return false;
                    }
                    return grid != null && grid.DataProvider != null;
                // Include can be toggled only when the slot is optional or no slot definition
                // matches LayoutSlotName. This assumes the parent is a LayoutContentNode.
                case "Include":
                    LayoutDefinitionVariableNode variable = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode)
                        .GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName);
                    return variable == null || variable.Optional;
                case "SelectedKey":
                    return grid != null;
            }
            // Any property not listed above is always visible.
            return true;
        }

        // INodeGetDefaultValue
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The method returns true only when a value was produced. A Description for an SDT
            // source therefore gets no default. The two LoadFrom cases always box a bool, so they
            // always report a default.
            value = null;
            switch (propertyName)
            {
                case "Description":
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            value = GetDefaultDescriptionForAttribute(properties);
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = GetDefaultDescriptionForVariable(properties);
                            break;
                    }
                    break;
                case "Source":
                    value = (base.Parent as LayoutContentNode).DefaultSource;
                    break;
                case "SDT":
                    // Only the SDT reference is needed here; the field specifier output is
                    // discarded.
                    SDTHandlingHelper.GetSDTReference(this, out var sdt, out var _);
                    value = sdt;
                    break;
                case "FieldSpecifier":
                    // The enclosing field specifier prefixes the field. For example, "Items" and
                    // Field "Name" give "Items.Name", while an empty prefix gives just "Name".
                    SDTHandlingHelper.GetSDTReference(this, out var _, out var fieldSpec);
                    if (!String.IsNullOrEmpty(fieldSpec))
                    {
                        value = fieldSpec + "." + properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    break;
                case "LoadFromDataProvider":
                    {
                        BaseGridNode grid = GetParent<BaseGridNode>();
                        value = grid != null && grid.DataProvider != null;
                        break;
                    }
                case "LoadFromAttribute":
                    {
                        BaseGridNode grid = GetParent<BaseGridNode>();
                        value = grid != null && grid.BaseTrn != null;
                        break;
                    }
            }

            return value != null;
        }

        /// <summary>
        /// Prefers the referenced attribute's ContextualTitleProperty. Without an attribute, it
        /// falls back to the singular form of the node's InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attribute != null)
            {
                return (attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            }
            else
            {
                return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
        }
        /// <summary>
        /// An attribute-based variable uses that attribute's title. Otherwise the singular
        /// InternalName gets a space wherever a lowercase letter meets an uppercase one, so
        /// CustomerName becomes "Customer Name". An empty name yields an empty description.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object desc;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn")?.BasedOn == BasedOnType.Attribute)
            {
                desc = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            }
            else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                desc = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                desc = string.Empty;
            }
            return desc;
        }

        /// <summary>
        /// Reports at most one error per call: the first failing check adds an OutputError
        /// positioned on this node and returns false.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool validate = true;
            // An excluded node skips validation only when its slot is optional. Excluding a
            // required slot leaves validate true, so the source checks still run.
            if (!Include)
            {
                // Assumes a slot definition with this LayoutSlotName exists; otherwise layoutVar
                // is null here.
                LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode)
                    .GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName);
                validate = !layoutVar.Optional;
            }
            if (!validate)
            {
                return true;
            }
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (String.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        // The generated variable name may contain only ASCII letters, digits and
                        // underscores. For example, "Cust_Name1" passes and "Cust-Name" fails.
                        if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Uses the slot definition's XPath expression to find every control in the generated XML
        /// that belongs to this slot.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => LayoutSlotName == n.InternalName);
            // Only an optional slot can be dropped. A required slot is rewritten even when Include
            // is false.
            if (layoutVar.Optional && Include == false)
            {
                // The matches are collected first so that removing nodes does not disturb the
                // XPath result being enumerated.
                List<XmlNode> removeList = new List<XmlNode>();
                foreach (XmlNode control in xml.SelectNodes(layoutVar.VariableXpathSearchExpression))
                {
                    removeList.Add(control);//having to use removeList to avoid error "Collection was modified" from SelectedNodes
                }
                foreach (var v in removeList)
                {
                    v.ParentNode.RemoveChild(v);
                }
            }
            else
            {
                // Each matched control is rebound to this node's source and relabelled, then added
                // to modifiedNodes so the caller can tell which controls changed.
                foreach (XmlNode control in xml.SelectNodes(layoutVar.VariableXpathSearchExpression))
                {
                    // Expects each matched control to already carry an "attribute" XML attribute.
                    control.Attributes["attribute"].Value = GetAttributeValue();
                    SDLayoutHelper.SetProperty(control, "labelCaption", Description);
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        // Only SDT sources get a fieldSpecifier property; attribute and variable
                        // controls keep whatever they had.
                        SDLayoutHelper.SetProperty(control, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
                    }
                    modifiedNodes.Add(control);
                }
            }
        }

        /// <summary>
        /// Walks to the node that defines the SDT and resolves its variable name recursively. It
        /// throws SDPanelDesignerException, naming Field, when this node is not inside such a
        /// section.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (node == null)
            {
                throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
            }

            return SDTHandlingHelper.GetSDTVariableName_recursive(node);
        }

        /// <summary>
        /// Attribute sources give the bare attribute name. Variable and SDT sources give a name
        /// with an &amp; prefix, so a variable named Customer becomes "&amp;Customer". Any other
        /// source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string text;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    text = Attribute.GetName(FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    text = "&" + GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    text = "&" + GetSDTVariableName();
                    break;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, Name));
            }
            return text;
        }

        /// <summary>
        /// The key is the slot definition's own variable name with an &amp; prefix. The value is
        /// what that variable should be replaced with for this node.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => LayoutSlotName == n.InternalName);

            // An excluded optional slot contributes no mapping, matching its removal in
            // ApplyTransformation.
            if (layoutVar.Optional && Include == false)
            {
                return;
            }

            if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                variableNameMap["&" + layoutVar.GetVariableNameFromId("Variable")] = GetAttributeValue();
                return;
            }
            else
            {
                // Inside a grid, the SDT field is reached through the current item. For example,
                // "&Orders" with FieldSpecifier "Total" maps to "&Orders.CurrentItem.Total" in a
                // grid and "&Orders.Total" elsewhere.
                if (this.Parent.Parent is BaseGridNode)
                {
                    variableNameMap["&" + layoutVar.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
                }
                else
                {
                    variableNameMap["&" + layoutVar.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
                }
            }
        }

        /// <summary>
        /// A lazy iterator that declares at most one form variable, with id "Variable", and only
        /// for a Variable source. BasedOn must be set, which InternalValidateData checks for this
        /// source.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Source != DynamicLayoutVariableSourceEnum.Variable)
            {
                yield break;
            }

            Variable var;
            var = new Variable(varPart);
            // A domain-based reference sets DomainBasedOn. Every other BasedOn type is looked up
            // as an attribute.
            if (BasedOn.BasedOn != BasedOnType.Domain)
            {
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            else
            {
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            yield return new FormVariable(var, "Variable");
        }
        /// <summary>
        /// Picks an attribute for the slot in a fixed preference order: primary key, description
        /// attribute, image attribute, then domain matches. Each later step runs only while
        /// candidate is still null, so a preferred but null attribute falls through to the next
        /// preference.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidate = null;

            if (varDefinition.PreferPrimaryKey)
            {
                candidate = pkAtt;
                // SelectedKey is set whenever the slot prefers the primary key, even if pkAtt is
                // null and a later preference wins.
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

            // First domain pass: the first candidate whose BasedOn key equals the preferred
            // domain.
            if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                candidate = candidateAttributes.FirstOrDefault((AbstractAttribute t) =>
                       t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

            }
            // Second domain pass, reached only if the first found nothing. It matches candidates
            // whose BasedOn object is itself based on the preferred domain, one level of
            // indirection deeper.
            if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                candidate = candidateAttributes.FirstOrDefault((AbstractAttribute t) =>
                {
                    IDomainTypedObject domainObject = KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
                    if (domainObject == null || domainObject.DomainBasedOn == null)
                    {
                        return false;
                    }
                    return domainObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });
            }
            // A chosen candidate supplies the name for CandidateInternalName and Field, and its
            // BasedOn reference supplies both BasedOn and the Attribute reference key.
            if (candidate != null)
            {
                this.CandidateInternalName = candidate.Name;
                this.Field = candidate.Name;
                this.BasedOn = candidate.BasedOn;
                this.Attribute= new KBObjectReference(candidate.BasedOn.ObjKey);
                return;
            }
            // With no candidate, the name falls back to the source's enum name, for example
            // "Variable".
            this.CandidateInternalName = this.Source.ToString();
        }
        /// <summary>
        /// True when Include is set or the matching slot is required. It assumes a slot definition
        /// with this LayoutSlotName exists.
        /// </summary>
        private bool WillBeIncluded()
        {
            if (Include)
            {
                return true;
            }

            LayoutDefinitionVariableNode variable = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode)
                .GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => LayoutSlotName == n.InternalName);
            return !variable.Optional;
        }

        #region IGridVariableNode
        /// <summary>
        /// This node is never shown in a selected grid and exposes no selection or key variable
        /// names.
        /// </summary>
        public bool ShowInSelectedGrid => false;

        string IGridVariableNode.InternalName => this.InternalName;

        public string SelectedVariableName => null;

        public string GridKeyVariableName => null;

        #endregion
        #region IGridAttributeNode
        /// <summary>
        /// This is the same "Variable" id that GetVariables declares and that InternalValidateData
        /// checks against its character pattern.
        /// </summary>
        public string VariableName
        {
            get
            {
                return GetVariableNameFromId("Variable");

            }

        }
        #endregion
        #region IGridSDTVariableNode

        /// <summary>
        /// Returns grid initialization code, which is empty for other grid types or when the
        /// relevant LoadFrom flag is off. In a transaction grid, a variable Total based on
        /// attribute OrderTotal gives "&amp;Total = OrderTotal". In a data provider grid whose item
        /// variable is Item, it gives "&amp;Total = &amp;Item.Total".
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();

            if (GridType == GridType_Enum.TransactionGrid)
            {
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference basedOn = new KBObjectReference(this.BasedOn.ObjKey);
                    sb.AppendLine(string.Format("&{0} = {1}", VariableName, basedOn.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }

            return sb.ToString();
        }
        #endregion

        #region BaseDesignerNode
        public override int GetHelpPageId()
        {
            return 20899;
        }
        #endregion

        /// <summary>
        /// Explicit interface implementation that delegates straight to the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }
    }
}
