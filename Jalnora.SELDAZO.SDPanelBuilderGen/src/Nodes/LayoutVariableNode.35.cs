/*
 * Binds one named slot of a layout definition to an attribute, a plain variable or an SDT field,
 * chosen by Source. Every property is kept through GetPropertyValue/SetPropertyValue, and the
 * designer asks IsVisibleProperty and GetDefaultValue about each one by name. Whenever the slot's
 * own definition is needed, the code finds it among the layout definition's children by matching
 * InternalName against LayoutSlotName. At generation, ApplyTransformation rewrites or removes the
 * slot's XML nodes, and AddControlsToTransformationMap maps the slot's placeholder variable to the
 * bound name. GetVariables declares the backing variable for the Variable source, and
 * InitializeGridVariable emits the code that loads it in grids.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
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
    /// The two icon keys declared here are the ones ImageName returns for a slot that will not be
    /// included: one for attribute sources and one for all other sources except SDT.
    /// </summary>
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [VariableDefAttribute("Variable", VariableVisibilityType_Enum.Static, "{InternalName}", true)]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include", InternalNameVisible = true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Read-only key that ties this node to its slot: each lookup of the
        /// LayoutDefinitionVariableNode compares this value with the children's InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// When false and the slot's definition is optional, validation, transformation and mapping
        /// all skip this node. When false and the slot is not optional, the node is still validated
        /// and generated.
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
        /// Written to the generated node as "labelCaption". Its default comes from GetDefaultValue
        /// and depends on the current Source.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Defaults to the parent LayoutContentNode's DefaultSource. It decides which of the SDT,
        /// Variable and Attribute property groups IsVisibleProperty shows.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Shown only when the node sits under a grid. InferPropertiesFromDatasource sets it
        /// whenever the slot prefers the primary key.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Include In Selection Key")]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(false)]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        /// <summary>
        /// Defaults to the SDT reference that SDTHandlingHelper.GetSDTReference resolves from this
        /// node's position.
        /// </summary>
        [Category("SDT Definition")]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Derived from Field. For example, Field "Name" under an SDT variable "Item" gives
        /// "Item.Name", and with no SDT variable it is just "Name". Caption, validation and the
        /// transformation map all read this value.
        /// </summary>
        [Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [NodePropertyDefinition(NotNull = true)]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        /// <summary>
        /// Validation requires this value for the Variable source. GetVariables and
        /// InitializeGridVariable dereference it without a null check.
        /// </summary>
        [Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition()]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a base transaction. Shown only for
        /// attribute-based variables in a grid without a data provider.
        /// </summary>
        [Category("Variable Definition")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a data provider. Shown only for the
        /// Variable source in such a grid.
        /// </summary>
        [Category("Variable Definition")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        [Category("Attribute Definition")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [BaseDesignerNodeVisibleResolver("Source")]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// The text comes from the source, followed by the slot in parentheses. For example, Source
        /// Attribute bound to "CustomerName" in slot "Title" reads "CustomerName (Title)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption;
                // Only Include is checked here. A non-optional slot with Include false still reads
                // "Not Included", even though ImageName shows it as included.
                if (!Include)
                {
                    caption = "Not Included";
                }
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute != null)
                            {
                                caption = Attribute.GetName(FormDesignerPart.Model);
                            }
                            else
                            {
                                caption = "Attribute";
                            }
                            break;

                        case DynamicLayoutVariableSourceEnum.Variable:
                            caption = InternalName;
                            break;

                        case DynamicLayoutVariableSourceEnum.SDT:
                            // The "SDT.FieldSpecifier" form needs both a non-empty SDT name and a
                            // non-empty FieldSpecifier; otherwise the base caption is used.
                            if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
                            {
                                caption = $"{SDT.GetName(FormDesignerPart.Model)}.{FieldSpecifier}";
                            }
                            else
                            {
                                caption = base.InternalCaption;
                            }
                            break;

                        default:
                            caption = InternalName;
                            break;
                    }
                }

                if (!String.IsNullOrEmpty(LayoutSlotName))
                {
                    return caption + " (" + LayoutSlotName + ")";
                }
                else
                {
                    return caption;
                }
            }
        }

        /// <summary>
        /// WillBeIncluded treats a non-optional slot as included even when Include is false, so the
        /// "not included" icons appear only for optional slots that are switched off.
        /// </summary>
        public override string ImageName
        {
            get
            {
                if (WillBeIncluded())
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            return "Attribute";

                        case DynamicLayoutVariableSourceEnum.SDT:
                            return "SDTVariable";

                        case DynamicLayoutVariableSourceEnum.Variable:
                            return "Variable";
                    }
                }
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            return "NOT_INCLUDED_ATT";

                        case DynamicLayoutVariableSourceEnum.SDT:
                            // SDT sources get the same icon whether or not they are included.
                            return "SDTVariable";

                        default:
                            return "NOT_INCLUDED_VAR";

                    }
                }
                // Reached only when the slot is included and Source is none of the three handled
                // values.
                return "Variable";
            }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // May be null when the node is not under a grid; the cases below that use it check for
            // that.
            BaseGridNode parent = base.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                case "VariableName":
                case "BasedOn":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                // Three conditions apply: the Variable source, a BasedOn of type Attribute read
                // from the property bag being edited, and a parent grid without a data provider.
                // Together with the next case, this makes the two load flags appear in mutually
                // exclusive grids.
                case "LoadFromAttribute":
                    {
                        if (Source != DynamicLayoutVariableSourceEnum.Variable)
                        {
                            return false;
                        }

                        BasedOnReference bor = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                        if ((bor == null) || (bor.BasedOn != BasedOnType.Attribute))
                        {
                            return false;
                        }
                        return (parent != null && parent.DataProvider == null);
                    }
                case "LoadFromDataProvider":
                    {
                        if (Source != DynamicLayoutVariableSourceEnum.Variable)
                        {
                            return false;
                        }
                        return (parent != null && parent.DataProvider != null);
                    }
                case "SelectedKey":
                    return parent != null;

                // Include is editable only for slots whose definition is optional. If no
                // definition matches LayoutSlotName, the property stays visible.
                case "Include":
                    {
                        LayoutDefinitionVariableNode layoutDef = (LayoutDefinitionVariableNode)Enumerable
                            .FirstOrDefault<BaseDesignerNode>((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children,
                                n => (n.InternalName == LayoutSlotName));

                        if (layoutDef != null)
                            return layoutDef.Optional;
                        return true;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true only when a non-null default was produced; otherwise the out value is left
        /// null and the result is false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "SDT":
                    {
                        string sdtVariableName;
                        KBObjectReference sdtRef;
                        // The helper also returns the SDT variable name, which this case ignores.
                        SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtVariableName);
                        value = sdtRef;
                        return (value != null);
                    }
                case "FieldSpecifier":
                    {
                        string sdtVariable;
                        KBObjectReference sdt;
                        SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtVariable);
                        // Without an SDT variable, the default is the bare Field; with one, it is
                        // prefixed, as in "Item.Name".
                        if (string.IsNullOrEmpty(sdtVariable))
                        {
                            value = properties.GetPropertyValue<string>("Field");
                        }
                        else
                        {
                            value = $"{sdtVariable}.{properties.GetPropertyValue<string>("Field")}";
                        }
                        return value != null;
                    }
                case "Source":
                    {
                        // Parent is cast with "as" and dereferenced directly, so this default
                        // assumes the node lives under a LayoutContentNode.
                        var layoutNode = Parent as LayoutContentNode;
                        value = layoutNode.DefaultSource;
                        return value != null;
                    }
                case "Description":
                    {
                        // Uses the node's current Source, not a value from the property bag. SDT
                        // and other sources get no default description.
                        switch (Source)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                value = GetDefaultDescriptionForAttribute(properties);
                                return value != null;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                value = GetDefaultDescriptionForVariable(properties);
                                return value != null;
                            default:
                                return value != null;
                        }
                    }
                case "LoadFromAttribute":
                    {
                        var grid = GetParent<BaseGridNode>();
                        // A boxed bool is never null, so this case always reports a default, and
                        // that default is false when there is no grid or no base transaction.
                        value = (grid != null && grid.BaseTrn != null);
                        return value != null;
                    }
                case "LoadFromDataProvider":
                    {
                        var grid = GetParent<BaseGridNode>();
                        value = (grid != null && grid.DataProvider != null);
                        return value != null;
                    }
                default:
                    return value != null;
            }
        }

        /// <summary>
        /// Uses the referenced attribute's contextual title; without a reference, falls back to the
        /// singular form of the internal name.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attRef != null)
            {
                return (attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            }
            else
            {
                return Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
        }

        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            // The double negation means "BasedOn exists and is of type Attribute". Only then is
            // the attribute's contextual title used.
            if ((properties.GetPropertyValue<BasedOnReference>("BasedOn") != null) && (!(properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn != BasedOnType.Attribute)))
            {
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            }
            else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                // Singularizes the internal name, then inserts a space at each
                // lowercase-to-uppercase boundary. For example, a singular of "CustomerName"
                // becomes "Customer Name".
                value = Regex.Replace(Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                // An empty string is not null, so GetDefaultValue still reports it as a valid
                // default.
                value = String.Empty;
            }
            return value;
        }

        /// <summary>
        /// The checks run in order, and the first failure adds a single error positioned on this
        /// node and stops. Returns true when nothing fails.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Only an excluded slot whose definition is optional skips every check. An excluded
            // mandatory slot falls through and is validated like an included one.
            if (!Include)
            {
                LayoutDefinitionVariableNode layoutDef = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, n => (n.InternalName == LayoutSlotName));
                if (layoutDef.Optional)
                {
                    return true;
                }
            }

            if ((Source == DynamicLayoutVariableSourceEnum.Attribute) && (Attribute == null))
            {
                output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName,
                (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            if ((Source == DynamicLayoutVariableSourceEnum.Variable) && (BasedOn == null))
            {
                output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // The variable name must be letters, digits or underscores. For example, "Cust_Name2"
            // passes and "Cust-Name" fails.
            if ((Source == DynamicLayoutVariableSourceEnum.Variable) && !Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
            {
                output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            if ((Source == DynamicLayoutVariableSourceEnum.SDT) && String.IsNullOrEmpty(FieldSpecifier))
            {
                output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Edits the layout XML in place. Every node matched by the slot's XPath gets the bound
        /// name in its "attribute" attribute and the description as its label. Each edited node is
        /// appended to modifiedNodes for the caller.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            var layoutVariableNode = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>(layoutNode.Children, n => (n.InternalName == LayoutSlotName));

            if (layoutVariableNode.Optional && !Include)
            {
                // Matches are gathered into a list before any is removed, so the document is not
                // changed while the XPath result is still being enumerated.
                List<XmlNode> toEliminate = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(layoutVariableNode.VariableXpathSearchExpression))
                {
                    toEliminate.Add(node);
                }

                foreach (XmlNode node in toEliminate)
                {
                    node.ParentNode.RemoveChild(node);
                }
                // An excluded optional slot leaves no nodes behind and records nothing in
                // modifiedNodes.
                return;
            }

            foreach (XmlNode node in xml.SelectNodes(layoutVariableNode.VariableXpathSearchExpression))
            {
                node.Attributes["attribute"].Value = GetAttributeValue();
                SDLayoutHelper.SetProperty(node, "labelCaption", Description);

                if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    // Only SDT sources get a "fieldSpecifier" property, resolved by the helper
                    // from the SDT and this node's FieldSpecifier.
                    SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
                }
                modifiedNodes.Add(node);
            }
        }

        /// <summary>
        /// Throws SDPanelDesignerException when the helper finds no node defining an SDT for this
        /// one. Otherwise it asks the helper to build the name from that node.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this); 
            if (sdtDefinerNode == null)
                throw new SDPanelDesignerException(String.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));

            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
        }

        /// <summary>
        /// Produces the name the layout refers to. SDT and Variable sources give "&amp;" plus a
        /// variable name, while Attribute gives the attribute name with no "&amp;". Any other
        /// source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string attValue;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.SDT:
                    attValue = "&" + this.GetSDTVariableName();
                    break;

                case DynamicLayoutVariableSourceEnum.Variable:
                    attValue = "&" + this.GetVariableNameFromId("Variable");
                    break;

                case DynamicLayoutVariableSourceEnum.Attribute:
                    attValue = (string)Attribute.GetName(FormDesignerPart.Model);
                    break;

                default:
                    throw new SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, Name));
            }
            return attValue;
        }

        /// <summary>
        /// The key is the slot definition's own placeholder variable, "&amp;" plus its "Variable"
        /// name, and the value is what this node binds to. A later entry for the same key
        /// overwrites an earlier one.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            var layoutVariableNode = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>(layoutNode.Children, n => (n.InternalName == LayoutSlotName));

            if (layoutVariableNode.Optional && !Include)
                return;

            if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                variableNameMap["&" + layoutVariableNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
            }
            else
            {
                // SDT fields in a grid go through the collection's current item. For example,
                // "&Items" with FieldSpecifier "Name" maps to "&Items.CurrentItem.Name" under a
                // grid, or to "&Items.Name" otherwise. Only the grandparent is tested here.
                if (Parent.Parent is BaseGridNode)
                {
                    variableNameMap["&" + layoutVariableNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
                }
                else
                {
                    variableNameMap["&" + layoutVariableNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
                }
            }
        }


        /// <summary>
        /// Yields a single variable for the Variable source and nothing otherwise. As an iterator,
        /// it reads BasedOn only when the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);
                // A Domain reference sets the variable's domain; every other BasedOn type is
                // looked up as an attribute.
                if (BasedOn.BasedOn == BasedOnType.Domain)
                {
                    variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
                }
                else
                {
                    variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }

                yield return new FormVariable(variable, "Variable");
            }
        }

        /// <summary>
        /// Picks one source attribute by the slot definition's preferences, in a fixed order:
        /// primary key, description attribute, image attribute, then candidates by domain. Each
        /// later step runs only if the earlier ones found nothing.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute sourceAttr = null;

            if (varDefinition.PreferPrimaryKey)
            {
                sourceAttr = pkAtt;
                // Set whenever the slot prefers the primary key, even when pkAtt is null and a
                // later preference supplies the attribute.
                SelectedKey = true;
            }

            if (sourceAttr == null && varDefinition.PreferDescriptionAttribute)
            {
                sourceAttr = datt;
            }

            if (sourceAttr == null && varDefinition.PreferImageAttribute)
            {
                sourceAttr = iatt;
            }

            // The first domain pass matches candidates whose own BasedOn key equals the preferred
            // domain.
            if ((sourceAttr == null) && (varDefinition.PreferAttributesBasedOnDomain != null))
            {
                sourceAttr = Enumerable.FirstOrDefault<AbstractAttribute>(candidateAttributes, delegate(AbstractAttribute t)
                {
                    return t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });
            }

            // The second pass looks up each candidate's based-on object and matches on that
            // object's domain. Objects that are not domain-typed, or that have no domain, never
            // match.
            if (sourceAttr == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                sourceAttr = Enumerable.FirstOrDefault<AbstractAttribute>(candidateAttributes, delegate(AbstractAttribute t)
                {
                    IDomainTypedObject candidateObject = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
                    if (candidateObject != null && candidateObject.DomainBasedOn != null)
                    {
                        return candidateObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                    }
                    return false;
                });
            }

            // Field, BasedOn and Attribute are all filled from the same attribute, so whichever
            // Source is active is already bound. The attribute reference is built from the
            // attribute's BasedOn key.
            if (sourceAttr != null)
            {
                CandidateInternalName = sourceAttr.Name;
                Field = sourceAttr.Name;
                BasedOn = sourceAttr.BasedOn;
                Attribute = new KBObjectReference(sourceAttr.BasedOn.ObjKey);
            }
            else
            {
                // With no match, the candidate name falls back to the Source value's text, such as
                // "Variable".
                CandidateInternalName = Source.ToString();
            }
        }

        /// <summary>
        /// Included when Include is set or when the matching slot definition is not optional.
        /// Unlike IsVisibleProperty, this assumes a definition exists for LayoutSlotName.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)@Enumerable.FirstOrDefault<BaseDesignerNode>((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, n => (n.InternalName == LayoutSlotName))).Optional;
        }

        /// <summary>
        /// The grid interfaces get fixed answers: this node never shows in the selected grid and
        /// exposes no selected or key variable names.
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
        /// The resolved name of the "Variable" id. Validation checks it, and InitializeGridVariable
        /// uses it as the assignment target.
        /// </summary>
        public string VariableName
        {
            get { return this.GetVariableNameFromId("Variable"); }
        }

        /// <summary>
        /// Returns one line of assignment code, or an empty string. For example, in a data provider
        /// grid, VariableName "CustomerId" with item variable "DPItem" gives "&amp;CustomerId =
        /// &amp;DPItem.CustomerId". A transaction grid assigns the based-on attribute instead, as
        /// in "&amp;CustomerId = CustomerId".
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder strBuilder = new StringBuilder();
            if (GridType == GridType_Enum.TransactionGrid)
            {
                // Only attribute-based variables with LoadFromAttribute set are loaded in
                // transaction grids; every other grid type emits nothing.
                if ((BasedOn.BasedOn == BasedOnType.Attribute) && LoadFromAttribute)
                {
                    KBObjectReference attDef = new KBObjectReference(BasedOn.ObjKey);
                    strBuilder.AppendLine(String.Format("&{0} = {1}", VariableName, attDef.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    strBuilder.AppendLine(String.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }
            return strBuilder.ToString();
        }


        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// Explicit interface member that exposes the node's own InternalName to grid code.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get { return InternalName; }
        }

        /// <summary>
        /// Explicit interface member that forwards to the node's existing IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }
    }
}
