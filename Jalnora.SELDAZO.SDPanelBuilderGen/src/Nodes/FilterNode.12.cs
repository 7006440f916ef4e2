/*
 * Defines one filter node in a panel designer and turns its settings into a filter condition, the
 * variables behind it and a piece of layout XML. Its settings live in the node's property bag
 * through the property accessors. GetDefaultValue derives ConditionAttributes and Condition from
 * the based-on attribute or domain, the filter type, the grid above it and the parent
 * FiltersNode's visualization mode. GetVariables creates the variables registered under the ids
 * FilterVariable and TempFilterVariable, which the condition strings and UpdateFieldContent later
 * resolve to names. GetLayout copies a template table from the layout root and rebinds it to those
 * variables. Mode lookups cast Parent to FiltersNode throughout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here (FilterVariable, TempFilterVariable, FieldContainer) are the ones
    /// resolved later through GetVariableNameFromId and GetControlNameFromId, and the name patterns
    /// build each name from InternalName.
    /// </summary>
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Local, "Temp_{InternalName}", true)]
    [ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.UserControl, "FilterContainer_{InternalName}", false)]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Local, "{InternalName}", true)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, INoSkip, ISDLayoutGenerator
    {
        /// <summary>
        /// The caption is the internal name, so validation messages name the filter by it.
        /// </summary>
        public override string InternalCaption => this.InternalName;

        [NodePropertyDefinition]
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


        /// <summary>
        /// Marked NotNull; the default-value, validation, variable and layout code all read
        /// BasedOn.ObjKey or its typed object without a null check.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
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
        /// FilterType picks how the Condition default is built in GetDefaultValue and decides
        /// whether ConditionAttributes is shown at all.
        /// </summary>
        [DefaultValue(FilterTypeEnum.Standard), NodePropertyDefinition]
        public FilterTypeEnum FilterType
        {
            get
            {
                return base.GetPropertyValue<FilterTypeEnum>("FilterType");
            }
            set
            {
                this.SetPropertyValue("FilterType", value);
            }
        }

        /// <summary>
        /// The default comes from GetConditionAttributesDefaultValue, and IsVisibleProperty shows
        /// this property only for string-search filters.
        /// </summary>
        [NodePropertyDefinition(NotNull = false), BaseDesignerNodeDefaultValueResolver("InternalName"), BaseDesignerNodeVisibleResolver("FilterType")]
        public AttributeReferenceList ConditionAttributes
        {
            get
            {
                return base.GetPropertyValue<AttributeReferenceList>("ConditionAttributes");
            }
            set
            {
                this.SetPropertyValue("ConditionAttributes", value);
            }
        }

        /// <summary>
        /// The default comes from GetDefaultValue. For Standard filters it is a ConditionType, for
        /// StringSearch a plain condition string, and other filter types get no default.
        /// </summary>
        [NodePropertyDefinition(NotNull = false), BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionType Condition
        {
            get
            {
                return base.GetPropertyValue<ConditionType>("Condition");
            }
            set
            {
                this.SetPropertyValue("Condition", value);
            }
        }

        [NodePropertyDefinition, DefaultValue(false), Category("Form")]
        public bool NoSkip
        {
            get
            {
                return base.GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                this.SetPropertyValue("NoSkip", value);
            }
        }

        /// <summary>
        /// Every property except ConditionAttributes is visible. ConditionAttributes is visible
        /// only when FilterType is StringSearch.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. A Standard filter always yields
        /// a ConditionType object, even one with a null clause, so it reports a default. A
        /// string-search filter with no condition attributes yields null and reports none.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ConditionAttributes")
            {
                value = this.GetConditionAttributesDefaultValue();
            }
            else
            {
                if (propertyName != "Condition")
                {
                    value = null;
                }
                else
                {
                    FilterTypeEnum filterTypeEnum = this.FilterType;
                    // Any filter type other than Standard and StringSearch gets no Condition
                    // default.
                    if (filterTypeEnum != FilterTypeEnum.Standard)
                    {
                        if (filterTypeEnum != FilterTypeEnum.StringSearch)
                        {                            
                            value = null;
                        }
                        else
                        {                            
                            value = this.GetStringSearchConditionDefaultValue();
                        }
                    }
                    else
                    {
                        value = this.GetStandardConditionDefaultValue(properties);
                    }

                }
            }
            return value != null;
        }

        /// <summary>
        /// Builds the list in order. The based-on attribute comes first, whatever its type. Then
        /// come string-typed grid attributes, then string-typed attributes behind grid variables
        /// that load from an attribute. Entries whose entity key is already present are skipped.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attributeReferenceList = new AttributeReferenceList();
            if (this.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute att2 = Jalnora.Architecture.Common.Objects.KBObject.Get(base.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(att2));
            }
            // Grid columns are only considered when the filter sits under a FiltersNode whose own
            // parent is a grid of type WithBaseTable or Default.
            if (this.Parent is FiltersNode)
            {
                BaseGridNode baseGridNode = this.Parent.Parent as BaseGridNode;
                if (baseGridNode != null && (baseGridNode.GridType == GridType_Enum.WithBaseTable || baseGridNode.GridType == GridType_Enum.Default))
                {
                    foreach (IGridAttributeNode gridAttNode in baseGridNode.GridAttributes)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute gridAtt = gridAttNode.Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        // The All check compares entity keys against every entry added so far, so
                        // an attribute listed both as BasedOn and as a grid column appears once.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAtt.Type) && attributeReferenceList.ReferencedAttributes.All((KBObjectReference refAtt) => refAtt.EntityKey != gridAttNode.Attribute.EntityKey))
                        {
                            attributeReferenceList.ReferencedAttributes.Add(gridAttNode.Attribute);
                        }
                    }
                    // Only variables based on an attribute with LoadFromAttribute set are
                    // included, and the attribute behind the variable is what gets added.
                    foreach (IGridVariableNode grindVariableNode in from v in baseGridNode.GridVariables
                                                                    where v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute
                                                                    select v)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = grindVariableNode.BasedOn.GetTypedObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && attributeReferenceList.ReferencedAttributes.All((KBObjectReference refAtt) => refAtt.EntityKey != grindVariableNode.BasedOn.ObjKey))
                        {
                            attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(att));
                        }
                    }
                }
            }
            return attributeReferenceList;
        }

        /// <summary>
        /// Joins one like-clause per condition attribute with " or " and guards the whole
        /// expression with the variable's emptiness. Example: attributes Name (string) and Id
        /// (numeric) with variable Search give Name like "%" + &amp;Search + "%" or Id.ToString()
        /// like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty(). Returns null when there are
        /// no condition attributes.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                KBModel kbmodel = (KBModel)this.FormDesignerPart.Model;
                object obj;
                // Native mode searches through the root element's shared SearchText variable.
                // Other modes use this node's own FilterVariable.
                if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                {
                    obj = base.GetVariableNameFromId("FilterVariable");
                }
                else
                {
                    obj = base.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                }
                string text = (string)obj;
                List<string> list = new List<string>();
                using (IEnumerator<KBObjectReference> enumerator = this.ConditionAttributes.ReferencedAttributes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)enumerator.Current.GetKBObject(kbmodel);
                        // Non-string attributes are converted with ToString() so the like
                        // comparison can apply to them.
                        if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attribute.Type))
                        {
                            list.Add(attribute.Name + ".ToString() like \"%\" + &" + text + " + \"%\"");
                        }
                        else
                        {
                            list.Add(attribute.Name + " like \"%\" + &" + text + " + \"%\"");
                        }
                    }
                }
                return string.Join(" or ", list) + " when not &" + text + ".IsEmpty()";
            }
            return null;
        }

        /// <summary>
        /// Reads BasedOn and InternalName from the supplied property bag rather than from this
        /// node's own properties, so the default follows the values being resolved.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            string conditionClause;
            ConditionType value;
            Jalnora.SELDAZO.Common.Types.BasedOnReference basedOnReference = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
            // Without an attribute-based BasedOn and a non-empty InternalName, the result is a
            // ConditionType with a null clause, not null.
            if (basedOnReference != null && basedOnReference.BasedOn == BasedOnType.Attribute && !string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, basedOnReference.ObjKey);
                // Native filters are matched against the root SearchText variable, while in-screen
                // filters compare against their own variable.
                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    conditionClause = this.GetConditionForNativeFilter(att);
                }
                else
                {
                    conditionClause = this.GetConditionForInScreenFilter(basedOnReference, att);
                }
                value = new ConditionType(this.FormDesignerPart.KBObject, conditionClause);
            }
            else
            {
                value = new ConditionType(this.FormDesignerPart.KBObject, (string)null);
            }
            return value;
        }

        /// <summary>
        /// String attributes use the StringSearch template from the designer settings, with the
        /// emptiness guard added. Other types are converted with ToString() and matched with like.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string format;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                format = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                format = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            // Placeholders are filled last. <varName> becomes the root SearchText variable name
            // and <attName> the attribute name, so a settings template may use both.
            return format.Replace("<varName>", base.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")).Replace("<attName>", att.Name);
        }

        /// <summary>
        /// Chooses the comparison for a filter shown on screen. String attributes use the settings
        /// template. Date and datetime attributes may pair with a neighbour to form a range.
        /// Everything else uses equality.
        /// </summary>
        private string GetConditionForInScreenFilter(Jalnora.SELDAZO.Common.Types.BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string result;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                result = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // Only the immediately adjacent siblings are examined, and only when they are
                // FilterNodes.
                FilterNode filterNode = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode filterNode2 = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // Pairing needs the neighbour to be based on the same attribute and to keep its
                // default Condition. Example: consecutive filters From and To on OrderDate give
                // From "OrderDate >= &From" (its following sibling matches) and To "OrderDate <=
                // &To" (its preceding sibling matches). If the neighbour's condition was edited,
                // this filter falls back to equality.
                if (filterNode != null && filterNode.BasedOn != null && filterNode.BasedOn.BasedOn == BasedOnType.Attribute && filterNode.BasedOn.ObjKey == basedOnRef.ObjKey && filterNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    result = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (filterNode2 != null && filterNode2.BasedOn != null && filterNode2.BasedOn.BasedOn == BasedOnType.Attribute && filterNode2.BasedOn.ObjKey == basedOnRef.ObjKey && filterNode2.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    result = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }
            // In-screen conditions always use this node's FilterVariable name, never the temp
            // variable that on-demand layouts bind to.
            return result.Replace("<varName>", base.GetVariableNameFromId("FilterVariable")).Replace("<attName>", att.Name);
        }

        /// <summary>
        /// Uses the same variable choice as the string-search condition: the root SearchText
        /// variable in Native mode, otherwise this node's FilterVariable.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
            {
                return base.GetVariableNameFromId("FilterVariable");
            }
            return base.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only string-search filters are checked. Their based-on type must be CHARACTER, VARCHAR
        /// or LONGVARCHAR. Any other type adds a warning pointing at this node and returns false.
        /// Every other filter type passes.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {            
            if (this.FilterType != FilterTypeEnum.StringSearch)
            {
                return true;
            }
            Jalnora.Genexus.Common.eDBType eDBType = (this.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as ITypedObject).Type;
            if (eDBType == eDBType.CHARACTER || eDBType == eDBType.VARCHAR || eDBType == eDBType.LONGVARCHAR)
            {
                return true;
            }
            output.Add(new OutputError(String.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalCaption), MessageLevel.Warning, new IPosition[]
			{
				new FormDesignerPosition(this)
			}));
            return false;
        }

        /// <summary>
        /// Native mode has no generated layout and throws. OnDemand and FixedPosition each pick
        /// their own template container table. Any other mode throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch ((this.Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.OnDemand:
                    return this.GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                case VisualizationModeEnum.FixedPosition:
                    return this.GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        /// <summary>
        /// ImportNode with deep set copies the template into a new document, so the table inside
        /// layoutRoot stays untouched and can serve the next filter.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode layoutOfFieldContainerTable = new XmlDocument().ImportNode(fieldContainerTable, true);
            this.UpdateFieldContent(layoutOfFieldContainerTable);
            // Renames the copied table to this node's FieldContainer control name, so each
            // filter's container gets a distinct name.
            SDLayoutHelper.SetProperty(layoutOfFieldContainerTable, "controlName", this.GetControlNameFromId("FieldContainer"));
            return layoutOfFieldContainerTable.OuterXml;
        }

        /// <summary>
        /// Properties come from a ControlInfoNode child when one exists. Otherwise the dictionary
        /// is left empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode childByType = base.GetChildByType<ControlInfoNode>();
            if (childByType != null)
            {
                childByType.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// The template must contain a data element bound to the literal &amp;FilterVariable;
        /// otherwise a designer exception is thrown. Its labelPosition and class attributes are
        /// carried over into the generated markup.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode xmlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (xmlNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }
            LabelPositionEnum labelPosition = LabelPositionEnum.PlatformDefault;
            XmlAttribute xmlAttribute = xmlNode.Attributes["labelPosition"];
            if (xmlAttribute != null)
            {
                // Parsing ignores case, and a value that names no LabelPositionEnum member makes
                // Enum.Parse throw.
                labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), xmlAttribute.Value, true);
            }
            ClassType classTypeValue = null;
            XmlAttribute xmlAttribute2 = xmlNode.Attributes["class"];
            if (xmlAttribute2 != null)
            {
                classTypeValue = new ClassType((KBModel)this.FormDesignerPart.Model, xmlAttribute2.Value);
            }
            Dictionary<string, object> props = new Dictionary<string, object>();
            this.AddControlInfoToProperties(props);
            object nameOfVariable;
            // On-demand layouts bind the temp variable. The FilterVariable generated alongside it
            // is the one that conditions reference.
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                nameOfVariable = base.GetVariableNameFromId("TempFilterVariable");
            }
            else
            {
                nameOfVariable = base.GetVariableNameFromId("FilterVariable");
            }
            string newContent = SDLayoutHelper.Variable(nameOfVariable, labelPosition, this.Description, false, classTypeValue, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
            // Replaces the whole inner XML of the data element's parent, so anything else inside
            // that parent is replaced too.
            xmlNode.ParentNode.InnerXml = newContent;
        }

        /// <summary>
        /// An iterator, so nothing runs until the caller enumerates, and the parent's mode is read
        /// at that point. It always yields FilterVariable. In OnDemand mode it also yields
        /// TempFilterVariable with the same domain or attribute type.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Jalnora.Genexus.Common.Variable filterVariable = new Jalnora.Genexus.Common.Variable(varPart);
            // A domain-based filter types the variable by domain. Any other BasedOn kind is looked
            // up and assigned as an attribute.
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                filterVariable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                filterVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            yield return new FormVariable(filterVariable, "FilterVariable");
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                Jalnora.Genexus.Common.Variable tempFilterVariable = new Jalnora.Genexus.Common.Variable(varPart);
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    tempFilterVariable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    tempFilterVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                yield return new FormVariable(tempFilterVariable, "TempFilterVariable");
            }
        }

        /// <summary>
        /// Date and datetime filters look for a dedicated date container. If the layout has none,
        /// the generic TopFiltersFieldContainer table is used.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            Jalnora.Genexus.Common.eDBType eDBType = (this.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as ITypedObject).Type;
            string name = (eDBType == eDBType.DATE || eDBType == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", name));
            if (xmlNode == null)
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
            }
            return xmlNode;
        }

        /// <summary>
        /// Same choice as the fixed-position lookup, using the on-demand container names, with
        /// OnDemandFiltersFieldContainer as the fallback.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            Jalnora.Genexus.Common.eDBType eDBType = (this.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as ITypedObject).Type;
            string name = (eDBType == eDBType.DATE || eDBType == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", name));
            if (xmlNode == null)
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
            }
            return xmlNode;
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
