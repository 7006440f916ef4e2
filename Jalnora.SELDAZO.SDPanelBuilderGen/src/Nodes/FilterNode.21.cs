/*
 * Represents one filter in a panel designer and turns its settings into a default filter
 * condition, generated variables and layout XML. The default Condition text depends on FilterType
 * and on the VisualizationMode of the parent, which every cast here requires to be a FiltersNode.
 * Native mode filters on the root's shared SearchText variable. OnDemand and FixedPosition filter
 * on this node's own FilterVariable, and OnDemand also adds a TempFilterVariable for the on-screen
 * field. Layout generation copies a field container table from the layout root, renames it and
 * swaps its placeholder data element for markup bound to the right variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Resolver;
using Artech.Common.Properties;
using Artech.Genexus.Common;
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

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The class attributes declare two private variables and one table control, each named from a
    /// template that embeds InternalName; the two variable templates differ only by the Temp_
    /// prefix.
    /// </summary>
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.PrivateVariable, "Temp_{InternalName}", true)]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.PrivateVariable, "{InternalName}", true)]
    [ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "FilterContainer_{InternalName}", false)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        /// <summary>
        /// The caption shown for the node is its internal name, which matches CaptionProperties on
        /// the class attribute.
        /// </summary>
        public override string InternalCaption
        {
            get { return InternalName; }
        }


        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Marked NotNull, and GetVariables, the layout container lookups and InternalValidateData
        /// all dereference BasedOn without a null check.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(FilterTypeEnum.Standard)]
        public FilterTypeEnum FilterType
        {
            get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
            set { SetPropertyValue("FilterType", value); }
        }

        /// <summary>
        /// Whether this property is shown is decided by IsVisibleProperty, which hides it unless
        /// FilterType is StringSearch.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public AttributeReferenceList ConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
            set { SetPropertyValue("ConditionAttributes", value); }
        }

        /// <summary>
        /// The default text is built in GetDefaultValue from BasedOn, FilterType,
        /// ConditionAttributes and the node's name.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Only ConditionAttributes can be hidden, and only when FilterType is not StringSearch;
        /// every other property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if ((propertyName == "ConditionAttributes") && (FilterType != FilterTypeEnum.StringSearch)) return false;
            return true;
        }

        /// <summary>
        /// Returns true only when a value was produced. For Condition with a FilterType other than
        /// Standard or StringSearch, value stays null and false is returned. The Standard branch
        /// always returns a ConditionType object, even one with null text, so it always reports a
        /// default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "ConditionAttributes")
                value = GetConditionAttributesDefaultValue();
            else if (propertyName == "Condition")
            {
                FilterTypeEnum filterType = FilterType;
                if (filterType == FilterTypeEnum.Standard)
                    value = GetStandardConditionDefaultValue(properties);
                else if (filterType == FilterTypeEnum.StringSearch)
                    value = GetStringSearchConditionDefaultValue();
            }
            return (value != null);
        }

        /// <summary>
        /// Builds the list starting with the BasedOn attribute. When the filter sits in a
        /// FiltersNode under a BaseGridNode with a base table, it appends the grid's string-typed
        /// attributes and the string-typed attributes behind its attribute-based variables.
        /// Duplicates are skipped by entity key. Example: BasedOn CustomerName, with grid
        /// attributes CustomerName, CustomerCity and CustomerId, gives CustomerName and
        /// CustomerCity.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList defValue = new AttributeReferenceList();

            //Add BasedOn as a default.
            Attribute basedOnAtt;
            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                basedOnAtt = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                defValue.ReferencedAttributes.Add(new KBObjectReference(basedOnAtt));
            }
            if (Parent is FiltersNode && Parent.Parent is BaseGridNode)
            {
                BaseGridNode grid = Parent.Parent as BaseGridNode;
                // Only WithBaseTable and Default grids contribute attributes; other grid types
                // leave just the BasedOn entry.
                if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.Default)
                {
                    foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                    {
                        basedOnAtt = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
                        // Comparing entity keys keeps the BasedOn attribute, already added above,
                        // from appearing twice.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(basedOnAtt.Type)
                            && defValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                            defValue.ReferencedAttributes.Add(gridAtt.Attribute);
                    }
                    // Only grid variables based on an attribute and loaded from it are considered,
                    // since only those map to a column that can be searched.
                    foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                    {
                        basedOnAtt = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(basedOnAtt.Type)
                            && defValue.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                            defValue.ReferencedAttributes.Add(new KBObjectReference(basedOnAtt));
                    }
                }
            }
            return defValue;
        }

        /// <summary>
        /// Joins one like-clause per referenced attribute with "or" and guards the whole expression
        /// with the search variable being non-empty. Example: string CustomerName, numeric
        /// CustomerId and variable Search give CustomerName like "%" + &amp;Search + "%" or
        /// CustomerId.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty(). An
        /// empty list returns null, so GetDefaultValue reports no default.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (ConditionAttributes.ReferencedAttributes.Count <= 0)
                return null;

            KBModel model = FormDesignerPart.Model as KBModel;

            string varSearchText;
            // Native mode searches through the root element's shared SearchText variable. Other
            // modes use this node's own FilterVariable.
            if (((FiltersNode)Parent).VisualizationMode != VisualizationModeEnum.Native)
            {
                object tempvarSearchText = GetVariableNameFromId("FilterVariable");
                varSearchText = (string)tempvarSearchText;
            }
            else
            {
                object tempvarSearchText2 = FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                varSearchText = (string)tempvarSearchText2;
            }

            var conditions = new List<string>();
            foreach (var refAtt in ConditionAttributes.ReferencedAttributes)
            {
                Attribute att = refAtt.GetKBObject(model) as Attribute;
                // Non-string attributes are converted with ToString() so that like can still be
                // applied to them.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    conditions.Add(att.Name + " like \"%\" + &" + varSearchText + " + \"%\"");
                else
                    conditions.Add(att.Name + ".ToString() like \"%\" + &" + varSearchText + " + \"%\"");
            }

            return string.Join(" or ", conditions) + " when not &" + varSearchText + ".IsEmpty()";
        }

        /// <summary>
        /// BasedOn and InternalName are read from the supplied property bag rather than from this
        /// node's getters. When BasedOn is not an attribute or the name is empty, strValue stays
        /// null and the ConditionType carries null text.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object value = null;
            string strValue = null;

            BasedOnReference refBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (refBasedOn != null && refBasedOn.BasedOn == BasedOnType.Attribute
                && !string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, refBasedOn.ObjKey);

                if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.Native)
                    strValue = GetConditionForNativeFilter(att);
                else
                    strValue = GetConditionForInScreenFilter(refBasedOn, att);
            }

            value = new ConditionType((KBObject)FormDesignerPart.KBObject, strValue);
            return value;
        }

        /// <summary>
        /// String attributes use the StringSearch template from the designer settings with an
        /// emptiness guard appended; other types are matched as text with like. Example: attribute
        /// Amount and variable SearchText give Amount.ToString() like "%"+&amp;SearchText+"%" when
        /// not &amp;SearchText.IsEmpty().
        /// </summary>
        private string GetConditionForNativeFilter(Attribute att)
        {
            string condition;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            else
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            // The <varName> placeholder is replaced before <attName>. In the string branch, only
            // these two placeholders inside the settings template are filled in.
            condition = condition.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// String attributes reuse the settings template, date and datetime attributes can pair
        /// with an adjacent filter to form a range, and all other types use equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
        {
            string condition;
            FilterNode prevFilter, nextFilter;
            condition = null;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // Only the immediately adjacent siblings are examined; a sibling that is not a
                // FilterNode yields null and cannot pair.
                prevFilter = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                nextFilter = SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // A previous sibling on the same attribute whose Condition is still the default
                // makes this filter the upper bound. Otherwise a matching next sibling makes it
                // the lower bound. Example: two adjacent OrderDate filters give OrderDate >=
                // &first and OrderDate <= &second. A sibling with a customised Condition breaks
                // the pairing and falls back to equality.
                if (prevFilter != null && prevFilter.BasedOn != null
                    && prevFilter.BasedOn.BasedOn == BasedOnType.Attribute
                    && prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey
                    && ((PropertyManager.PropertySpecDescriptor)prevFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    // The previous sibling is checked first, so a middle filter in a run of three
                    // with matching default conditions becomes an upper bound.
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (nextFilter != null && nextFilter.BasedOn != null
                    && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute
                    && nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
                    && ((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }
            // Unlike the native case, the variable is this node's FilterVariable.
            condition = condition.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// Chooses the variable the same way the default conditions do, so load-event code filters
        /// on the variable the condition references.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.Native)
                return (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
            else
                return (string)GetVariableNameFromId("FilterVariable");
        }

        /// <summary>
        /// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
        /// LONGVARCHAR; anything else adds a warning-level message positioned at this node and
        /// returns false.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (FilterType != FilterTypeEnum.StringSearch)
                return true;
            eDBType bassedOnDBType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
            if ((bassedOnDBType != eDBType.CHARACTER) && (bassedOnDBType != eDBType.VARCHAR) && (bassedOnDBType != eDBType.LONGVARCHAR))
            {
                output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #region ISDLayoutGenerator Members
        /// <summary>
        /// Native mode has no generated layout and throws, as does any unknown mode. OnDemand and
        /// FixedPosition each choose their own container table from the layout root.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (((FiltersNode)Parent).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);

                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));

                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));

                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }

        }

        /// <summary>
        /// ImportNode into a fresh XmlDocument makes a deep copy, so the template table in
        /// layoutRoot is left unchanged. The copy is renamed to this node's FieldContainer control
        /// before its data element is replaced.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode currentFieldContainerNode = (XmlNode)new XmlDocument().ImportNode(fieldContainerTable, true);
            SDLayoutHelper.SetProperty(currentFieldContainerNode, "controlName", GetControlNameFromId("FieldContainer"));
            UpdateFieldContent(currentFieldContainerNode);
            return currentFieldContainerNode.OuterXml;
        }
        /// <summary>
        /// Adds properties only when a ControlInfoNode child exists; otherwise the dictionary stays
        /// empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Finds the first data element bound to the &amp;FilterVariable placeholder and throws if
        /// the template lacks one.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode currentFieldDataNode;
            LabelPositionEnum labelPosition;
            currentFieldDataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

            if (currentFieldDataNode != null)
            {
                XmlAttribute attrLabelPosition = currentFieldDataNode.Attributes["labelPosition"];
                // Parsing ignores case, but a value that names no LabelPositionEnum member makes
                // Enum.Parse throw. A missing attribute falls back to PlatformDefault.
                if (attrLabelPosition != null)
                    labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), attrLabelPosition.Value, true);
                else
                    labelPosition = LabelPositionEnum.PlatformDefault;

                ClassType classType = null;
                XmlAttribute attrClass = currentFieldDataNode.Attributes["class"];
                if (attrClass != null)
                    classType = new ClassType(FormDesignerPart.Model, attrClass.Value);

                Dictionary<string, object> props = new Dictionary<string, object>();
                AddControlInfoToProperties(props);

                string variableData;
                object tempvariableData;
                // OnDemand binds the field to TempFilterVariable, which GetVariables creates only
                // in that mode; FixedPosition binds to FilterVariable.
                if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
                {
                    object tempvariableData2 = GetVariableNameFromId("TempFilterVariable");
                    tempvariableData = tempvariableData2;
                }
                else
                {
                    object tempvariableData3 = GetVariableNameFromId("FilterVariable");
                    tempvariableData = tempvariableData3;
                }
                variableData = SDLayoutHelper.Variable(tempvariableData, labelPosition, Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);

                // Replacing the parent's inner XML also discards any siblings of the placeholder
                // inside that parent.
                currentFieldDataNode.ParentNode.InnerXml = variableData;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// This is a lazy iterator, so nothing runs until it is enumerated. FilterVariable is
        /// always produced, typed by the BasedOn domain or, in every other case, the BasedOn
        /// attribute. In OnDemand mode a second variable of the same type is produced for the
        /// on-screen field.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable seachVariable = new Variable(varPart);
            if (BasedOn.BasedOn == BasedOnType.Domain)
                seachVariable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            else
                seachVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
            yield return new FormVariable(seachVariable, "FilterVariable");

            if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                Variable seachTempVariable = new Variable(varPart);
                if (BasedOn.BasedOn == BasedOnType.Domain)
                    seachTempVariable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
                else
                    seachTempVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                yield return new FormVariable(seachTempVariable, "TempFilterVariable");
            }
        }
        #endregion

        #region getFieldContainerTable
        /// <summary>
        /// DATE and DATETIME filters prefer the date-specific table and fall back to the generic
        /// top container when the layout lacks it. The result is null if neither table exists.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType refType;
            XmlNode fieldContainerNode;
            String controlName;

            refType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            controlName = "TopFiltersFieldContainer";
            if (refType == eDBType.DATE || refType == eDBType.DATETIME)
            {
                controlName = "TopFiltersDateFieldContainer";
            }

            fieldContainerNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (fieldContainerNode == null)
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
            }
            else
            {
                return fieldContainerNode;
            }
        }
        /// <summary>
        /// Follows the same rule as the top container lookup, using the OnDemand table names.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            XmlNode fieldContainerNode;
            String controlName;

            eDBType refType;

            refType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            controlName = "OnDemandFiltersFieldContainer";

            if (refType == eDBType.DATE || refType == eDBType.DATETIME)
            {
                controlName = "OnDemandFiltersDateFieldContainer";
            }

            fieldContainerNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName));

            if (fieldContainerNode == null)
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
            }
            else
            {
                return fieldContainerNode;
            }
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20008;
        }

    }
}
