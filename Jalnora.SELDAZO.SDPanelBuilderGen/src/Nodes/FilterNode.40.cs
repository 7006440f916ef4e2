/*
 * Defines one filter entry in a panel designer, kept under a filters node. It holds the filter's
 * properties, builds default condition text as expression strings, supplies the variables the
 * filter needs and writes its piece of the layout XML. The parent FiltersNode's VisualizationMode
 * drives nearly every choice: which variable a condition tests, which variables are created and
 * which template table the layout is cloned from. Most methods cast Parent to FiltersNode and use
 * it directly. The StringSearch default condition reads ConditionAttributes, whose own default is
 * taken from the grid above the filters node.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Parts;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node metadata declares two variables and one table control for each filter, named from
    /// InternalName; the code later resolves them by their ids FilterVariable, TempFilterVariable
    /// and FieldContainer rather than by the name patterns.
    /// </summary>
    [NodeDefinitionAttribute("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDefAttribute("FilterVariable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDefAttribute("TempFilterVariable", VariableVisibilityType_Enum.Public, "Temp_{InternalName}", true)]
    [ControlDefAttribute("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "FilterContainer_{InternalName}", false)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        // Properties
        public override string InternalCaption => InternalName;

        /// <summary>
        /// Free text that UpdateFieldContent passes to the layout helper twice, so it becomes the
        /// text shown beside the filter field.
        /// </summary>
        [NodePropertyDefinition]
        public string Description { get => GetPropertyValue<string>("Description"); set => SetPropertyValue("Description", value); }

        /// <summary>
        /// Key of the attribute or domain that the filter is typed from. GetVariables treats any
        /// BasedOn kind other than Domain as an attribute key.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn { get => GetPropertyValue<BasedOnReference>("BasedOn"); set => SetPropertyValue("BasedOn", value); }

        /// <summary>
        /// Selects how GetDefaultValue builds the Condition: from the BasedOn attribute (Standard),
        /// from the ConditionAttributes list (StringSearch), or with no default (DynamicSearch).
        /// </summary>
        [DefaultValue(FilterTypeEnum.Standard)]
        [NodePropertyDefinition()]
        public FilterTypeEnum FilterType { get => GetPropertyValue<FilterTypeEnum>("FilterType"); set => SetPropertyValue("FilterType", value); }

        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [NodePropertyDefinition(NotNull = false)]
        public AttributeReferenceList ConditionAttributes { get => GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); set => SetPropertyValue("ConditionAttributes", value); }

        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        public ConditionType Condition { get => GetPropertyValue<ConditionType>("Condition"); set => SetPropertyValue("Condition", value); }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip { get => GetPropertyValue<bool>("NoSkip"); set => SetPropertyValue("NoSkip", value); }

        // Visible property
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ConditionAttributes is hidden for every filter type except StringSearch, and every
            // other property stays visible.
            if (propertyName == "ConditionAttributes" && FilterType != FilterTypeEnum.StringSearch)
            {
                return false;
            }
            return true;
        }

        // Default value
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Starts as null, so any property name not handled below, and any FilterType not
            // listed, leaves the method returning false.
            value = null;
            switch (propertyName)
            {
                case "Condition":
                    switch (FilterType)
                    {
                        case FilterTypeEnum.Standard:
                            value = GetStandardConditionDefaultValue(properties);
                            break;
                        // DynamicSearch gives no default condition, so the method returns false
                        // for it.
                        case FilterTypeEnum.DynamicSearch:
                            value = null;
                            break;
                        case FilterTypeEnum.StringSearch:
                            value = GetStringSearchConditionDefaultValue();
                            break;
                    }
                    break;
                case "ConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    break;
            }
            // True only when a non-null default was produced; a StringSearch with no condition
            // attributes yields null and therefore false.
            return value != null;
        }

        /// <summary>
        /// Builds the default attribute list: the BasedOn attribute first, then string-typed grid
        /// attributes, then string-typed grid variables that are loaded from attributes. A key
        /// already in the list is not added again.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList conditionAttributes = new AttributeReferenceList();
            Jalnora.Genexus.Common.Objects.Attribute att = null;
            BaseGridNode parentGrid = null;
            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                // The BasedOn attribute is added without a string-type check, so it is always
                // first even when it is not a string.
                att = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                //Add the one to filter in first position
                conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(att));
            }
            // Grid entries are only gathered when the filter sits in a FiltersNode directly below
            // a grid, and only for the two grid types tested next. In any other case the list
            // holds just the BasedOn attribute, or is empty.
            if (Parent is FiltersNode && Parent.Parent is BaseGridNode)
            {
                parentGrid = Parent.Parent as BaseGridNode;
                if (parentGrid.GridType == GridType_Enum.WithBaseTable || parentGrid.GridType == GridType_Enum.WithoutBaseTable)
                {
                    //Take attributes based in the grid
                    using (var enumAtt = parentGrid.GridAttributes.GetEnumerator())
                    {
                        while (enumAtt.MoveNext())
                        {
                            var refAtt = enumAtt.Current;
                            var gridAtt = refAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                            // Non-string grid attributes are skipped, so the default list only
                            // grows with text attributes.
                            if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAtt.Type))
                            {
                                continue;
                            }
                            // Duplicate check by entity key, so an attribute already added as
                            // BasedOn is not listed twice.
                            if (conditionAttributes.ReferencedAttributes.All(r => r.EntityKey != refAtt.Attribute.EntityKey))
                            {
                                conditionAttributes.ReferencedAttributes.Add(refAtt.Attribute);
                            }
                        }
                    }

                    //Take the grid variables loaded from attributes
                    var gridVariablesBasedInTheAttribute = parentGrid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute);
                    using (var gridVariablesEnum = gridVariablesBasedInTheAttribute.GetEnumerator())
                    {
                        while (gridVariablesEnum.MoveNext())
                        {
                            var var = gridVariablesEnum.Current;
                            // The variable's type source is resolved to its attribute, and that
                            // attribute, not the variable, is what gets added.
                            var varAtt = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                            if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(varAtt.Type))
                            {
                                continue;
                            }
                            // Here the candidate key is the variable's BasedOn object key, checked
                            // against the keys already collected.
                            if (conditionAttributes.ReferencedAttributes.All(r => r.EntityKey != var.BasedOn.ObjKey))
                            {
                                conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(varAtt));
                            }
                        }
                    }
                }
            }
            return conditionAttributes;
        }

        /// <summary>
        /// Joins one "like" clause per condition attribute with "or" and adds a single emptiness
        /// guard. Example with attributes Name (string) and Code (numeric) and variable Filter:
        /// Name like "%" + &amp;Filter + "%" or Code.ToString() like "%" + &amp;Filter + "%" when
        /// not &amp;Filter.IsEmpty().
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            KBModel model = (KBModel)FormDesignerPart.Model;
            // Non-native filters test their own FilterVariable; native filters all test the root
            // element's shared SearchText variable.
            string varName = (this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native ? (string)GetVariableNameFromId("FilterVariable") : (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
            List<string> conditionAttributes = new List<string>();
            if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                using (var enumAtt = this.ConditionAttributes.ReferencedAttributes.GetEnumerator())
                {
                    while (enumAtt.MoveNext())
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)enumAtt.Current.GetKBObject(model);
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                        {
                            conditionAttributes.Add($"{att.Name} like \"%\" + &{varName} + \"%\"");
                        }
                        else
                        {
                            // Non-string attributes are converted with ToString() so the same
                            // pattern match can apply to them.
                            conditionAttributes.Add($"{att.Name}.ToString() like \"%\" + &{varName} + \"%\"");
                        }
                    }
                }
                return string.Join(" or ", conditionAttributes) + $" when not &{varName}.IsEmpty()";
            }
            // With no condition attributes there is no default, and GetDefaultValue then reports
            // false.
            return null;
        }
        /// <summary>
        /// Reads BasedOn and InternalName from the property bag that is passed in, not from this
        /// node's own properties, so it works on the values being resolved.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object value;
            //Now we need to calculate the value of condition
            var basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            Jalnora.Genexus.Common.Objects.Attribute att;
            string term;
            // Without an attribute BasedOn or without a name, the result is a ConditionType
            // holding null text. It is still a non-null object, so GetDefaultValue returns true
            // for it.
            if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = new ConditionType(FormDesignerPart.KBObject, (string)null);
            }
            else
            {
                att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);
                // The parent's mode decides which variable and which template the condition uses.
                if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                {
                    //In screen filter
                    term = GetConditionForInScreenFilter(basedOnRef, att);
                }
                else
                {
                    //Native filter
                    term = GetConditionForNativeFilter(att);
                }
                value = new ConditionType(FormDesignerPart.KBObject, term);
            }
            return value;
        }

        /// <summary>
        /// String attributes use the designer settings' StringSearch template plus a guard. Other
        /// types use a ToString() "like" match. The placeholders &lt;attName&gt; and
        /// &lt;varName&gt; are then replaced, the variable being the root SearchText.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                // Only the <attName> and <varName> placeholders in the settings template are
                // filled; other text passes through unchanged.
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            condition = condition.Replace(@"<attName>", att.Name);
            condition = condition.Replace(@"<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            return condition;
        }
        /// <summary>
        /// Builds the default for filters drawn on screen against this filter's own FilterVariable.
        /// Strings use the StringSearch template, DATE and DATETIME may become range bounds, and
        /// every other type uses equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                //Searching the first previous filter
                FilterNode prevFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                // Same lookup for the next sibling, used when there is no matching previous
                // filter.
                FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // Pairing needs the neighbour to filter on the same attribute key and to still
                // have its default Condition. Example: two adjacent filters on OrderDate, both
                // left at default. The first finds no match before it but one after, so it gets
                // ">=". The second matches the one before it, so it gets "<=".
                if (prevFilter?.BasedOn != null && prevFilter.BasedOn.BasedOn == BasedOnType.Attribute && prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey
                    && ((PropertyManager.PropertySpecDescriptor)prevFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    //This is the second date
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    // The previous sibling is checked first, so in a run of three matching date
                    // filters the middle one also gets the upper bound "<=".
                    if (nextFilter?.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute && nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
                        && ((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                    {
                        //This is the first date
                        condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                    }
                    else
                    {
                        // A lone date filter with no matching neighbour falls back to an exact
                        // match.
                        condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                    }

                }
            }
            else
            {
                condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }
            // Here the variable placeholder is filled before the attribute placeholder, the
            // reverse of the native method.
            condition = condition.Replace(@"<varName>", this.GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace(@"<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// Uses the same variable choice as the string search default: this filter's FilterVariable
        /// unless the mode is Native, then the root SearchText.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            return ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native) ? (string)this.GetVariableNameFromId("FilterVariable") : (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only StringSearch filters are checked. Their BasedOn must resolve to VARCHAR, CHARACTER
        /// or LONGVARCHAR, otherwise an error pointing at this node is added and validation fails.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            //A string search filter must be based on a string type
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType varType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
                if (!(varType == eDBType.VARCHAR || varType == eDBType.CHARACTER || varType == eDBType.LONGVARCHAR))
                {
                    // The message is formatted with InternalName, and the position object points
                    // at this node.
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns this filter's layout fragment as an XML string, cloned from a container table
        /// that the mode selects in layoutRoot.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string layoutForFilter = null;
            switch ((this.Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    // Native rendering has no layout of its own here, so asking for one raises an
                    // exception.
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.OnDemand:
                    layoutForFilter = GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                    break;
                case VisualizationModeEnum.FixedPosition:
                    layoutForFilter = GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
                    break;
                default:
                    // Any mode value not handled above is rejected rather than producing an empty
                    // layout.
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
            }
            return layoutForFilter;
        }

        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode fieldContainerTableClone;
            // Importing into a new XmlDocument makes a deep copy, so the template table in
            // layoutRoot is left unchanged and each filter edits its own copy.
            fieldContainerTableClone = (XmlNode)new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(fieldContainerTableClone);
            // The copy is renamed to this filter's FieldContainer control, so several filters
            // cloned from one template get distinct names.
            SDLayoutHelper.SetProperty(fieldContainerTableClone, "controlName", this.GetControlNameFromId("FieldContainer"));
            return fieldContainerTableClone.OuterXml;
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // The ControlInfo child is optional; with no such child the properties dictionary
            // stays empty.
            ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
            {
                controlInfo.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Finds the template's placeholder data element bound to &amp;FilterVariable and replaces
        /// the whole content of its parent with markup generated for this filter. A template
        /// without that placeholder causes an exception.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode contentNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (contentNode == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
            }

            XmlNode labelNode = contentNode.ParentNode;
            XmlAttribute labelAttr = contentNode.Attributes["labelPosition"];
            // The template's labelPosition is parsed ignoring case, and defaults to None when
            // absent. An unknown value makes Enum.Parse throw.
            LabelPositionEnum labelPosition = labelAttr != null ? 
                (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum),labelAttr.Value, true) :
                LabelPositionEnum.None;
            object icon = null;
            // The placeholder's class attribute, when present, becomes the ClassType passed to the
            // layout helper.
            XmlAttribute iconImageAttr = contentNode.Attributes["class"];
            if (iconImageAttr != null)
            {
                icon = new ClassType(FormDesignerPart.Model, iconImageAttr.Value);
            }
            //Additional properties
            Dictionary<string, object> layoutProps = new Dictionary<string, object>();
            AddControlInfoToProperties(layoutProps);
            // On-demand filters bind the temporary variable in the form, and fixed-position
            // filters bind FilterVariable directly.
            object variable = (this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? this.GetVariableNameFromId("TempFilterVariable") : this.GetVariableNameFromId("FilterVariable");
            string layout = SDLayoutHelper.Variable(variable, labelPosition, Description, false, icon, true, InvisibleModeEnum.CollapseSpace, true, Description, null, layoutProps);
            // Overwrites the parent's children, so the placeholder element itself is removed from
            // the clone.
            labelNode.InnerXml = layout;
        }

        /// <summary>
        /// Iterator method: nothing is resolved until the caller enumerates it. It yields
        /// FilterVariable in every mode, and TempFilterVariable as well when the mode is OnDemand,
        /// both typed from the same BasedOn.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            Variable variable;
            FilterNode filter = this;

            //FilterVariable is always needed for the condition
            //We will copy the type of the attribute or domain
            variable = new Variable(varPart);
            // A domain BasedOn sets the domain, and any other kind is looked up as an attribute by
            // the same key.
            if (filter.BasedOn.BasedOn == BasedOnType.Domain)
            {
                variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, filter.BasedOn.ObjKey) as Domain;
            }
            else
            {
                variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, filter.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            yield return new FormVariable(variable, "FilterVariable");

            // Only on-demand filters need the second variable that the layout binds at that point.
            if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                //TempFilterVariable is needed when the filter is on demand
                variable = new Variable(varPart);
                if (filter.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, filter.BasedOn.ObjKey) as Domain;
                }
                else
                {
                    variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, filter.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                yield return new FormVariable(variable, "TempFilterVariable");
            }
        }

        /// <summary>
        /// There are two tables for containing the labels for the data filters panel
        /// 1) TopFiltersFieldContainer, is for filters for non date attributes.
        /// 2) TopFiltersDateFieldContainer: this is for date and datetime attributes
        /// Because the filter has a based on, we can find if we have to use one or other. 
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            string controlName;
            XmlNode table;
            // Resolves BasedOn to read its type. DATE and DATETIME choose the date container, and
            // every other type the general one.
            eDBType attType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
            if (attType == eDBType.DATE || attType == eDBType.DATETIME)
            {
                controlName = "TopFiltersDateFieldContainer";
            }
            else
            {
                controlName = "TopFiltersFieldContainer";
            }
            // If the template has no date table, the general table is used. If neither exists the
            // result is null, and cloning it in GetLayoutForOnScreenFilter then fails.
            table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (table != null)
            {
                return table;
            }
            //Other case 
            return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
        }

        /// <summary>
        /// There are two tables for containing the labels for the filters panel (on demand)
        /// 1) OnDemandFiltersFieldContainer, is for filters for non date attributes.
        /// 2) OnDemandFiltersDateFieldContainer: this is for date and datetime attributes
        /// Because the filter has a based on, we can find if we have to use one or other.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            string controlName;
            XmlNode table;
            // Same selection as the fixed-position method, applied to the on-demand tables, with
            // the same fallback to the general table.
            eDBType attType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
            if (attType == eDBType.DATE || attType == eDBType.DATETIME)
            {
                controlName = "OnDemandFiltersDateFieldContainer";
            }
            else
            {
                controlName = "OnDemandFiltersFieldContainer";
            }
            table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (table != null)
            {
                return table;
            }
            //Other case 
            return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }

        public override int GetHelpPageId()
        {
            // A fixed help page id that does not change with any property.
            return 20008;
        }
    }
}
