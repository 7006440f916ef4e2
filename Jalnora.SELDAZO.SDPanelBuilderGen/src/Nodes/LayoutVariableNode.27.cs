/*
 * Fills one variable slot of a layout definition with a source: an attribute, a variable, or a
 * field of an SDT. Each property lives in the node's property bag, and IsVisibleProperty and
 * GetDefaultValue decide what is shown and what it defaults to from Source, the enclosing
 * BaseGridNode and the slot's definition. The slot is found on demand by matching LayoutSlotName
 * against the InternalName of the children of the parent LayoutContentNode's layout definition.
 * During generation, ApplyTransformation rewrites or deletes the XML controls the slot's XPath
 * selects, and AddControlsToTransformationMap records the expression that replaces the slot's
 * variable. GetVariables adds a form variable for the Variable source, and InternalValidateData
 * reports a missing attribute, based-on or field specifier.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Helpers.Language;
using Artech.Genexus.Common.Objects.Base;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Architecture.Common.Objects.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two IconDef keys declared here are the ones ImageName returns for attribute and variable
    /// slots that will not be included; CaptionProperties lists the properties whose change
    /// refreshes the caption built by InternalCaption.
    /// </summary>
    [IconDef("NOT_INCLUDED_ATT", typeof(LanviRa.Resources.Icons), "InvisibleAtt")]
    [NodeDefinition(false, typeof(LanviRa.Resources.Icons),"Variable",
        InternalNameVisible=true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
        ImageProperties = "Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.PropertyBased, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", typeof(LanviRa.Resources.Icons), "InvisibleVar")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, Interop.INodeIsVisibleProperty, Interop.INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, Interop.IValidateNode
	{
        #region INodeDefinition

        /// <summary>
        /// Picks the tree icon key. SDT sources always get "SDTVariable"; attribute sources, and
        /// variable or any other source through the default branch, switch to the "not included"
        /// keys when WillBeIncluded is false, that is, when the slot is optional and Include is
        /// off.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT: return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        {
                            if (this.WillBeIncluded())
                                return "Attribute";
                            else
                                return "NOT_INCLUDED_ATT";
                        }
                    case DynamicLayoutVariableSourceEnum.Variable:
                    default:
                        {
                            if (this.WillBeIncluded())
                                return "Variable";
                            else
                                return "NOT_INCLUDED_VAR";
                        }
                }
            }
        }

        /// <summary>
        /// Builds the tree caption from the source, then appends the slot name in parentheses when
        /// there is one. For example, SDT name "Order" with FieldSpecifier "Total" in slot "Title"
        /// gives "Order.Total (Title)"; an excluded node in the same slot reads "Not Included
        /// (Title)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string res = null;

                if (!this.Include)
                    res = "Not Included";
                else
                {
                    switch (Source)
                    {
                        #region Caption SDT
                        case DynamicLayoutVariableSourceEnum.SDT:
                            {
                                // Both the SDT name and the field specifier must be non-empty for
                                // the dotted form; otherwise the base caption is used.
                                if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
                                    res = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                                else
                                    res = base.InternalCaption;
                                break;
                            }
                        #endregion
                        #region Caption Attribute
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            {
                                // A placeholder word stands in until an attribute has been picked.
                                if (Attribute == null)
                                    res = "Attribute";
                                else
                                    res = Attribute.GetName(FormDesignerPart.Model);
                                break;
                            }
                        #endregion
                        #region Caption Variable
                        // Covers Variable and any unlisted source value, which show the internal
                        // name.
                        default:
                            {
                                res = this.InternalName;
                                break;
                            }
                        #endregion
                    }
                }

                // The slot suffix is added in every branch, including "Not Included".
                if (!String.IsNullOrEmpty(this.LayoutSlotName))
                    return res + " (" + this.LayoutSlotName + ")";
                else
                    return res;
            }
        }
        #endregion INodeDefinition

        #region Properties
        /// <summary>
        /// Ties this node to its layout-definition child: every slot lookup in this class compares
        /// this value with that child's InternalName, so a value matching no child leaves the
        /// lookups with null.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Defaults to true. IsVisibleProperty shows it only for optional slots or when no slot
        /// definition matches; when false on an optional slot, validation passes at once and
        /// ApplyTransformation deletes the slot's controls.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// Resolved through GetDefaultValue, which has a default only for Attribute and Variable
        /// sources; ApplyTransformation writes it as the control's labelCaption.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Defaults to the parent LayoutContentNode's DefaultSource. It selects which property
        /// groups are visible, the caption, the icon, the validation checks and the generated
        /// attribute value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Visible only under a BaseGridNode. InferPropertiesFromDatasource sets it to true
        /// whenever the slot prefers the primary key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [System.ComponentModel.Description("Include In Selection Key")]
        [System.ComponentModel.DefaultValue(false)]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        /// <summary>
        /// Defaults to the reference that SDTHandlingHelper.GetSDTReference finds for this node;
        /// shown only when Source is SDT.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("SDT Definition")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [System.ComponentModel.ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// For SDT sources the field name; it also feeds the FieldSpecifier default and the error
        /// raised when no SDT definer node exists.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Its default prefixes Field with the resolved SDT name, so name "Order" and Field "Total"
        /// give "Order.Total"; with no SDT name it is just Field.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
        [System.ComponentModel.ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        /// <summary>
        /// For Variable sources, the attribute or domain the generated variable is typed from;
        /// GetVariables picks the domain only when BasedOn is Domain.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Variable Definition")]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference BasedOn
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set { SetPropertyValue("BasedOn", value); }
        }
        /// <summary>
        /// Visible only for a variable based on an attribute inside a grid without a data provider;
        /// it defaults to true when the grid has a base transaction, and InitializeGridVariable
        /// reads it for transaction grids.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Visible only for Variable sources inside a grid that has a data provider, which is also
        /// when it defaults to true; InitializeGridVariable reads it for data provider grids.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [System.ComponentModel.Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        /// <summary>
        /// For Attribute sources, the attribute whose name GetAttributeValue writes into the
        /// control; validation rejects a null value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [System.ComponentModel.Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }
        #endregion //Properties
        
        #region Property API
        /// <summary>
        /// Answers per-property visibility for the property grid; any name not listed is visible.
        /// parentNode is whatever GetParent returns for BaseGridNode, and a null value hides
        /// SelectedKey and both Load properties.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            var parentNode = this.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "Field":
                case "FieldSpecifier":
                case "SDT":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "VariableName":
                case "BasedOn":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "Include":
                {
                    // Finds this node's slot definition; when none matches, Include stays visible,
                    // otherwise it is shown only for optional slots.
                    var layoutDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

                    if (layoutDefinition == null)
                        return true;
                    return layoutDefinition.Optional;
                }
                case "LoadFromAttribute":
                {
                    if (Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;
                    // BasedOn is read from the passed property bag rather than the node, so the
                    // answer follows the values being edited.
                    var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    return (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parentNode != null && parentNode.DataProvider == null);
                }
                case "LoadFromDataProvider":
                    return Source == DynamicLayoutVariableSourceEnum.Variable && parentNode != null && parentNode.DataProvider != null;

                case "SelectedKey":
                    return parentNode != null;

                default:
                    return true;
            }
        }      

       /// <summary>
       /// Fills value for the properties it knows and returns true only when that value is
       /// non-null. Unlisted names, and Description for an SDT source, leave value null, so false
       /// is returned.
       /// </summary>
       public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
       {
           string sdtName = string.Empty;
           KBObjectReference sdtReference = null;
           BaseGridNode parentNode;
           value = null;
 
           switch (propertyName)
           {
               case "Source":
                   {
                       value = ((this.Parent as LayoutContentNode).DefaultSource);
                       break;
                   }
               case "LoadFromAttribute":
                   {
                       // True only when a grid parent exists and it has a base transaction.
                       parentNode = base.GetParent<BaseGridNode>();
                       value = (parentNode != null && parentNode.BaseTrn != null);
                       break;
                   }
               case "LoadFromDataProvider":
                   {
                       parentNode = base.GetParent<BaseGridNode>();
                       value = (parentNode != null && parentNode.DataProvider != null);
                       break;
                   }
               case "Description":
                   {
                       // Only Attribute and Variable sources have a default description; an SDT
                       // source leaves value null.
                       switch (this.Source)
                       {
                           case DynamicLayoutVariableSourceEnum.Attribute:
                               value = GetDefaultDescriptionForAttribute(properties);
                               break;
                           case DynamicLayoutVariableSourceEnum.Variable:
                               value = GetDefaultDescriptionForVariable(properties);
                               break;
                       }
                       break;
                   }
               case "SDT":
                   {
                       sdtReference = null;
                       // The helper resolves both the SDT reference and its name; the SDT property
                       // takes the reference and FieldSpecifier below takes the name.
                       SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
                       value = sdtReference;
                       break;
                   }
               case "FieldSpecifier":
                   {
                       sdtReference = null;
                       SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
                       value = !string.IsNullOrEmpty(sdtName) ? string.Concat(sdtName, ".", this.Field) : this.Field;
                       break;
                   }
            }
            return value != null;
        }

        /// <summary>
        /// Uses the referenced attribute's contextual title; without an attribute it falls back to
        /// the singular form of InternalName.
        /// </summary>
        private Object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            var attr = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attr != null)
            {
                var att = attr.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
                return att.ContextualTitleProperty;
            }
            else
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// For a variable based on an attribute, the attribute's contextual title; for an empty
        /// InternalName, an empty string; otherwise the singular InternalName with a space inserted
        /// wherever a lowercase letter is followed by an uppercase one. If ToSingular turns
        /// "CustomerNames" into "CustomerName", the regex yields "Customer Name".
        /// </summary>
        private Object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            Object value;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn")?.BasedOn == BasedOnType.Attribute)
                value = ((Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                value = string.Empty;
            else
                value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            return value;
        }

        /// <summary>
        /// An excluded optional slot passes without further checks. Otherwise one check runs for
        /// the source, and each failure adds an error that carries the slot name and the parent's
        /// caption, is positioned at this node, and makes the result false.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
		{
            bool bRetValue = true;
            if (!this.Include)
            {
                LayoutDefinitionVariableNode varDefinition =
                    (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
                // Only optional slots short-circuit; an excluded required slot goes on to the
                // normal checks below.
                if (varDefinition.Optional)
                    return true;
            }
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(
                                String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
                                MessageLevel.Error,
                                new FormDesignerPosition(this)
                                ));
                            bRetValue = false;
                        }
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        if (this.BasedOn == null)
                        {
                            output.Add(new OutputError(
                                String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
                                MessageLevel.Error,
                                new FormDesignerPosition(this)
                                ));
                            bRetValue = false;
                        }
                        else if (!Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(
                                String.Format( LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
                                MessageLevel.Error,
                                new FormDesignerPosition(this)
                                ));
                            bRetValue = false;
                        }
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        // An SDT source is checked only for a non-empty field specifier.
                        if (string.IsNullOrEmpty(this.FieldSpecifier))
                        {
                            output.Add(new OutputError(
                                String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
                                MessageLevel.Error,
                                new FormDesignerPosition(this)
                                ));
                            bRetValue = false;
                        }
                        break;
                    }
            }
            return bRetValue;
		}
        #endregion

        #region IK2BDynamicLayoutItem member methods
        /// <summary>
        /// Replaces the controls of this node's layout slot in the given structure with the node's source,
        /// or removes them when the slot is optional and not included. The modified nodes are returned
        /// through <paramref name="modifiedNodes"/>.
        /// </summary>
        public void ApplyTransformation(XmlNode xml,
            LayoutDefinitionUIElementsNode layoutNode,
            List<XmlNode> modifiedNodes,
            XmlNode layoutRoot, LayoutSize s)
        {
            // Looks up this node's slot among the supplied layout definition's children by
            // LayoutSlotName.
            var layoutDefinition = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

            if ((layoutDefinition.Optional) && (!this.Include))
            {
                // The matches are copied to a list before removal, so that deleting nodes does not
                // change the node list being enumerated.
                List<XmlNode> _deleteList = new List<XmlNode>();
                foreach (XmlNode child in xml.SelectNodes(layoutDefinition.VariableXpathSearchExpression))
                {
                    _deleteList.Add(child);
                }
                foreach (XmlNode child in _deleteList)
                {
                    child.ParentNode.RemoveChild(child);
                }
            }
            else
            {
                // Every control the slot's XPath selects is rewritten in place: its "attribute"
                // value becomes the GetAttributeValue result, its labelCaption becomes
                // Description, SDT sources also get a fieldSpecifier, and the control is added to
                // modifiedNodes.
                foreach (XmlNode child in xml.SelectNodes(layoutDefinition.VariableXpathSearchExpression))
                {
                    child.Attributes["attribute"].Value = GetAttributeValue();
                    SDLayoutHelper.SetProperty(child, "labelCaption", this.Description);
                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        SDLayoutHelper.SetProperty(child, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(base.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
                    }
                    modifiedNodes.Add(child);
                }
            }
        }
        /// <summary>
        /// Resolves the name of the SDT variable through the node that defines the SDT, and throws
        /// an SDPanelDesignerException naming Field when no such node exists.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtNode = SDTHandlingHelper.GetSDTDefinerNode( this);
            if (sdtNode == null)
                throw new SDPanelDesignerException(String.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
        }
        /// <summary>
        /// Builds the value written to the control. Variables and SDTs are prefixed with "&amp;"
        /// while attributes use their bare name, so VariableName "Total" gives "&amp;Total"; an
        /// unlisted source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string attribute;
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        attribute = string.Concat("&", this.GetSDTVariableName());
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.Variable:
                    attribute = string.Concat("&", VariableName);
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attribute = Attribute.GetName(FormDesignerPart.Model);
                    break;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
             }
            return attribute;
        }
        #endregion //IK2BDynamicLayoutItem member methods

        #region IDynamicLayoutContentNode member methods
        /// <summary>
        /// Maps the slot's own variable, "&amp;" plus the definition's "Variable" name, to the
        /// expression that replaces it. Nothing is mapped for an excluded optional slot, and a
        /// later call for the same slot overwrites the entry.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            var layoutDefinition = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

            if (layoutDefinition.Optional && !this.Include)
                return;

            if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                // Attribute and Variable sources map straight to the value GetAttributeValue
                // produces.
                variableNameMap["&" + layoutDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
            }
            else
            {
                // Inside a grid, the SDT field is reached through the helper's current-item
                // expression; otherwise it is a plain dotted access, so "&Sdt" and FieldSpecifier
                // "Total" give "&Sdt.Total".
                if (this.Parent.Parent is BaseGridNode)
                {
                    SDT sdt = SDT.GetKBObject(this.Model) as SDT;
                    variableNameMap["&" + layoutDefinition.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(this.GetAttributeValue(), sdt, FieldSpecifier);
                }
                else
                {
                    variableNameMap["&" + layoutDefinition.GetVariableNameFromId("Variable")] = string.Concat(GetAttributeValue(), ".", FieldSpecifier);
                }
            }
        }

        #region Variable Generation
        /// <summary>
        /// Yields at most one variable, only for the Variable source, under the id "Variable". The
        /// variable is typed from BasedOn: a domain when BasedOn is Domain, otherwise an attribute,
        /// both looked up by ObjKey in the model.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutVariableNode lvn = this;

            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Jalnora.Genexus.Common.Variable newVar = new Jalnora.Genexus.Common.Variable(varPart);
                if (lvn.BasedOn.BasedOn != BasedOnType.Domain)
                    newVar.AttributeBasedOn = KBObject.Get(lvn.FormDesignerPart.Model, lvn.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
                else
                    newVar.DomainBasedOn = KBObject.Get(lvn.FormDesignerPart.Model, lvn.BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
                yield return new FormVariable(newVar, "Variable");
            }
        }
        #endregion

        /// <summary>
        /// Picks one attribute from the data source by the slot's preferences, in this order:
        /// primary key, description attribute, image attribute, an attribute whose BasedOn key
        /// equals the preferred domain, and finally an attribute whose BasedOn object is
        /// domain-typed with that domain. Each later step runs only while nothing has been found.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute att = null;
            if (varDefinition.PreferPrimaryKey)
            {
                att = pkAtt;
                // Set whenever the slot prefers the primary key, even when pkAtt is null.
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
                att = candidateAttributes.FirstOrDefault(t => t.BasedOn?.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            
            if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
                att = candidateAttributes.FirstOrDefault(t =>
                {
                    var typedObject = (t.BasedOn != null ? KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) : null) as Jalnora.Genexus.Common.IDomainTypedObject;
                    return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });

            // On a match, the attribute's name becomes both CandidateInternalName and Field, and
            // BasedOn and Attribute are taken from its BasedOn; without a match, the candidate
            // name is the Source enum's name.
            if (att != null)
            {
                this.CandidateInternalName = att.Name;
                this.Field = att.Name;
                this.BasedOn = att.BasedOn;
                this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
            }
            else
                this.CandidateInternalName = this.Source.ToString();
        }

        #endregion

        #region Private methods
        /// <summary>
        /// True when Include is set or the slot is not optional, so a required slot counts as
        /// included even with Include off.
        /// </summary>
        private bool WillBeIncluded()
        {
            var layoutDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

            return Include || !layoutDefinition.Optional;
        }
        #endregion
        #region IGridVariableNode member methods

        /// <summary>
        /// These grid hooks contribute nothing: the node is never shown in a selected grid and
        /// reports no selected or key variable name.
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
            get { return null; }
        }

        public string GridKeyVariableName
        {
            get { return null; }
        }

        /// <summary>
        /// Resolves the node's "Variable" id to its name; validation, GetAttributeValue and
        /// InitializeGridVariable all use this value.
        /// </summary>
        public string VariableName
        {
            get
            {
                return GetVariableNameFromId("Variable");
            }
        }

        /// <summary>
        /// Emits the grid initialisation line for this variable, or an empty string. For a
        /// transaction grid with an attribute-based variable and LoadFromAttribute, the variable is
        /// assigned the attribute's name. For a data provider grid with LoadFromDataProvider,
        /// VariableName "Price" and item variable "Item" give "&amp;Price = &amp;Item.Price".
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();
            switch(GridType)
            {
                case GridType_Enum.TransactionGrid:
                    if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                    {
                        KBObjectReference sdt = new KBObjectReference(BasedOn.ObjKey);
                        sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, sdt.GetName(this.FormDesignerPart.Model)));
                    }
                    break;
                case GridType_Enum.DataProviderGrid:
                    if (LoadFromDataProvider)
                        sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                    break;
            }
            return sb.ToString();
        }
        #endregion
        #region Help
        public override int GetHelpPageId()
        {
            return 20899;
        }
        #endregion

        /// <summary>
        /// The explicit interface members forward to the node's own InternalName and IsValid.
        /// </summary>
        string IGridVariableNode.InternalName => this.InternalName;

        bool Interop.IValidateNode.IsValid() => this.IsValid();
    }
}
