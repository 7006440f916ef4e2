/*
 * Represents one variable slot of a dynamic layout in the panel designer, and turns it into
 * generated layout XML and variable declarations. Each property is stored through
 * GetPropertyValue/SetPropertyValue, and the designer's visibility and default-value callbacks
 * react to the chosen Source: Variable, SDT or Attribute. During generation,
 * AddControlsToTransformationMap maps the slot's placeholder variable to a real expression, and
 * ApplyTransformation rewrites or deletes the matching XML nodes. GetVariables and
 * InitializeGridVariable supply the variable declaration and its load code. Several members find
 * the slot's definition by matching LayoutSlotName to a child InternalName, and that definition's
 * Optional flag, together with Include, decides whether the slot is dropped, validated or shown as
 * included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Diagnostics;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Parts;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node with its caption and image properties, and declares the NOT_INCLUDED_VAR
    /// and NOT_INCLUDED_ATT icons that ImageName returns for excluded slots.
    /// </summary>
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
        ImageProperties = "Source:Include",
        CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
        InternalNameVisible = true)]
    [VariableDefAttribute("Variable", VariableVisibilityType_Enum.CanHaveInSubformLevel, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        #region Properties
        /// <summary>
        /// Builds the caption from Source and then appends the slot name in parentheses when there
        /// is one; for example, an Attribute source named CustomerName in slot Title gives
        /// "CustomerName (Title)". An excluded node reads "Not Included", still with the slot
        /// suffix.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                String s;

                if (!Include)
                {
                    s = "Not Included";
                }
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Both the SDT name and FieldSpecifier must be present; SDT Order with
                            // FieldSpecifier Item.Price gives "Order.Item.Price", and otherwise
                            // the base caption is used.
                            if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                                s = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            else
                                s = base.InternalCaption;
                            break;
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute != null)
                                s = Attribute.GetName(FormDesignerPart.Model);
                            else
                                s = "Attribute";
                            break;
                        default:
                            // Covers the Variable source and any other enum value by showing the
                            // node's InternalName.
                            s = InternalName;
                            break;
                    }
                }
                if (string.IsNullOrEmpty(LayoutSlotName))
                    return s;
                else
                    return s + " (" + LayoutSlotName + ")";
            }
        }

        /// <summary>
        /// SDT nodes keep the SDTVariable icon whether or not they are included; the other sources
        /// switch to the not-included icons only when WillBeIncluded is false.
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
                        if (WillBeIncluded())
                            return "Attribute";
                        return "NOT_INCLUDED_ATT";
                    default:
                        if (WillBeIncluded())
                            return "Variable";
                        return "NOT_INCLUDED_VAR";
                }
            }
        }

        /// <summary>
        /// Read-only in the designer; this name is the key that links the node to its slot
        /// definition in the layout definition's children.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Its visibility goes through IsVisibleProperty, which shows it only for slots whose
        /// definition is optional.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// When unset, GetDefaultValue takes the default from the parent LayoutContentNode's
        /// DefaultSource.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(false)]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        /// <summary>
        /// The default comes from SDTHandlingHelper.GetSDTReference, which looks for the SDT
        /// defined above this node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("SDT Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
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
        /// Defaults from Field; GetDefaultValue prefixes it with the name returned by
        /// GetSDTReference when that name is not empty.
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

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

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
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// Decides which properties the designer shows; gridNode is null when the node is not
        /// inside a BaseGridNode, which hides the grid-only properties.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "Attribute":
                    return (Source == DynamicLayoutVariableSourceEnum.Attribute);

                case "BasedOn":
                case "VariableName":
                    return (Source == DynamicLayoutVariableSourceEnum.Variable);

                case "Field":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "LoadFromAttribute":
                    // LoadFromAttribute and LoadFromDataProvider are mutually exclusive inside a
                    // grid: the first needs a grid without a DataProvider and a variable based on
                    // an attribute, and the second needs a grid with a DataProvider.
                    if (Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;
                    // only visible if it is based on an attribute.
                    BasedOnReference bo = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (bo != null && bo.BasedOn == BasedOnType.Attribute && gridNode != null)
                        return gridNode.DataProvider == null;
                    return false;
                case "LoadFromDataProvider":
                    if (Source == DynamicLayoutVariableSourceEnum.Variable && gridNode != null)
                        return gridNode.DataProvider != null;
                    return false;
                case "SDT":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                case "SelectedKey":
                    return gridNode != null;

                case "Include":
                    // Only optional layout slots can be excluded.
                    LayoutDefinitionVariableNode n = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(x => x.InternalName == LayoutSlotName);
                    if (n != null)
                        return n.Optional;
                    return true;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true only when it produced a default; value is cleared first, so any property it
        /// does not handle leaves null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Description":
                    DynamicLayoutVariableSourceEnum source = Source;
                    // The enum's zero value gets the attribute-based description and Variable gets
                    // the variable-based one; any other source leaves null, so no default is
                    // given.
                    if (source == 0)
                        value = GetDefaultDescriptionForAttribute(properties);
                    else if (source == DynamicLayoutVariableSourceEnum.Variable)
                        value = GetDefaultDescriptionForVariable(properties);
                    return value != null;

                case "Source":
                    value = (Parent as LayoutContentNode).DefaultSource;
                    return value != null;

                case "FieldSpecifier":
                    string s;
                    KBObjectReference sdt;
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out s);
                    if (!String.IsNullOrEmpty(s))
                    {
                        // For example, a prefix Order and a Field of Price give "Order.Price";
                        // without a prefix the Field value is used on its own.
                        value = s + "." + properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    return value != null;

                case "LoadFromAttribute":
                    BaseGridNode gridNode = GetParent<BaseGridNode>();
                    // The boxed bool is never null, so this case always reports a default: true
                    // only inside a grid that has a BaseTrn.
                    value = (gridNode != null && gridNode.BaseTrn != null);
                    return value != null;

                case "LoadFromDataProvider":
                    BaseGridNode baseGridNode = GetParent<BaseGridNode>();
                    value = (baseGridNode != null && baseGridNode.DataProvider != null);
                    return value != null;

                case "SDT":
                    string sVariableName;
                    KBObjectReference sdtDefinerNodeSdtRef;
                    SDTHandlingHelper.GetSDTReference(this, out sdtDefinerNodeSdtRef, out sVariableName);
                    value = sdtDefinerNodeSdtRef;
                    return value != null;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Prefers the referenced attribute's ContextualTitleProperty; with no attribute, the
        /// result is the singular of InternalName as returned by Pluralizer.ToSingular.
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
                string name = properties.GetPropertyValue<string>("InternalName");
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(name);
            }
        }

        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                return ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
            }
            else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                // The singular InternalName gets a space wherever a lowercase letter is followed
                // by an uppercase one, so "CustomerName" becomes "Customer Name".
                return Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                return String.Empty;
            }
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// Adds at most one error: the first failing check for the current Source reports it and
        /// returns false. An excluded slot is skipped only when its definition is optional.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool mustValidate = true;
            if (!Include)
            {
                // An excluded slot is only checked when it is not optional.
                mustValidate = !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(x => x.InternalName == LayoutSlotName)).Optional;
            }

            if (!mustValidate)
                return true;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }

                        // VariableName must be one or more letters, digits or underscores;
                        // "Order_Total1" passes and "Order Total" fails.
                        if (Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$") == false)
                        {
                            output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        if (String.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// Optional excluded slots have every node matched by the definition's XPath removed;
        /// otherwise each matched node is rewritten and reported through modifiedNodes.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (varDefinition.Optional && !Include)
            {
                // If node is optional and it's set to be deleted we first save a copy of nodes to remove.
                List<XmlNode> toDelete = new List<XmlNode>();
                // Collected in a separate list so that the removals happen only after the
                // selection has been fully enumerated.
                foreach (XmlNode x in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    toDelete.Add(x);
                }

                // finally remove the nodes.
                foreach (XmlNode x in toDelete)
                {
                    x.ParentNode.RemoveChild(x);
                }
            }
            else
            {
                foreach (XmlNode x in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    // Each matched node must carry an "attribute" XML attribute; it receives the
                    // expression from GetAttributeValue, and the label caption receives
                    // Description.
                    x.Attributes["attribute"].Value = GetAttributeValue();
                    SDLayoutHelper.SetProperty(x, "labelCaption", Description);
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        // Only SDT sources set fieldSpecifier, resolved from the SDT reference and
                        // the FieldSpecifier property.
                        SDLayoutHelper.SetProperty(x, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
                    }

                    // Lets the caller know which XML nodes were changed.
                    modifiedNodes.Add(x);
                }
            }
        }

        /// <summary>
        /// Throws when no SDT-defining node is found for this node; otherwise the variable name
        /// comes from the recursive helper starting at that node.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (node == null)
                throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
            return SDTHandlingHelper.GetSDTVariableName_recursive(node);
        }

        /// <summary>
        /// Attribute sources yield the bare attribute name, while SDT and Variable sources yield a
        /// variable reference prefixed with "&amp;", such as "&amp;Total". Any other source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return Attribute.GetName(FormDesignerPart.Model);

                case DynamicLayoutVariableSourceEnum.SDT:
                    return "&" + GetSDTVariableName();

                case DynamicLayoutVariableSourceEnum.Variable:
                    return "&" + GetVariableNameFromId("Variable");

                default:
                    throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, Name));
            }
        }

        /// <summary>
        /// Maps the slot definition's placeholder variable, keyed as "&amp;" plus its name, to this
        /// node's expression. An existing key is overwritten, and optional excluded slots add
        /// nothing.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap)
        {
            LayoutDefinitionVariableNode n = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(x => x.InternalName == LayoutSlotName);

            // add variable if not optional or included.
            if (n.Optional && !Include)
                return;

            // The enum's zero value is handled like Variable and maps to the plain expression.
            if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == 0)
            {
                variableNameMap["&" + n.GetVariableNameFromId("Variable")] = GetAttributeValue();
            }
            else
            {
                // When the grandparent is a grid, the field is read through CurrentItem:
                // placeholder &Title with SDT variable Order and FieldSpecifier Price maps to
                // "&Order.CurrentItem.Price", and outside a grid to "&Order.Price".
                if (Parent.Parent is BaseGridNode)
                {
                    variableNameMap["&" + n.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
                }
                else
                {
                    variableNameMap["&" + n.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
                }
            }
        }

        /// <summary>
        /// Yields a single variable under the id "Variable" only for the Variable source, and
        /// nothing for the other sources.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable var = new Variable(varPart);
                // Domain-based references set DomainBasedOn; every other BasedOn kind is treated
                // as an attribute.
                if (BasedOn.BasedOn != BasedOnType.Domain)
                {
                    var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                else
                {
                    var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
                }

                yield return new FormVariable(var, "Variable");
            }
        }

        /// <summary>
        /// Picks an attribute for the slot in a fixed order of preference: primary key, then
        /// description attribute, then image attribute, then attributes tied to the preferred
        /// domain.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidate = null;
            if (varDefinition.PreferPrimaryKey)
            {
                candidate = pkAtt;
                // SelectedKey is set whenever the definition prefers the primary key, even if
                // pkAtt is null and a later preference supplies the candidate.
                SelectedKey = true;
            }

            if (candidate == null && varDefinition.PreferDescriptionAttribute)
                candidate = datt;

            if (candidate == null && varDefinition.PreferImageAttribute)
                candidate = iatt;

            if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // First tries an attribute whose BasedOn key equals the preferred domain's key
                // directly.
                candidate = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            }

            if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // Then loads the object each attribute is based on and compares that object's own
                // domain with the preferred domain.
                candidate = candidateAttributes.FirstOrDefault(t =>
                {
                    IDomainTypedObject typedObject = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
                    return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });
            }

            // A candidate fills in the name, Field, BasedOn and Attribute; without one, the
            // candidate name falls back to the Source value's name.
            if (candidate != null)
            {
                CandidateInternalName = candidate.Name;
                Field = candidate.Name;
                BasedOn = candidate.BasedOn;
                Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
            }
            else
            {
                CandidateInternalName = Source.ToString();
            }
        }


        /// <summary>
        /// True when the slot is included or its definition is not optional, because non-optional
        /// slots are never removed.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include ||
                !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool ShowInSelectedGrid
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public string SelectedVariableName
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public string GridKeyVariableName
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Resolved from the "Variable" id; validation checks its characters, and
        /// InitializeGridVariable uses it.
        /// </summary>
        public string VariableName
        {
            get { return GetVariableNameFromId("Variable"); }
        }

        /// <summary>
        /// Returns load code for the grid variable, or an empty string when no case applies. For
        /// the zero grid type with an attribute basis, VariableName Price gives "&amp;Price =
        /// Price"; in a DataProvider grid whose item variable is Item it gives "&amp;Price =
        /// &amp;Item.Price".
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder retVal = new StringBuilder();
            if (GridType == 0)
            {
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference reference = new KBObjectReference(BasedOn.ObjKey);
                    retVal.AppendLine(string.Format("&{0} = {1}", VariableName, reference.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                retVal.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }

            return retVal.ToString();
        }

        #endregion Methods

        #region Overrides

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// Exposes the node's InternalName through IGridVariableNode.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get { return InternalName; }
        }


        /// <summary>
        /// Routes the IValidateNode check to the node's own IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return IsValid();
        }
        #endregion
    }
}
