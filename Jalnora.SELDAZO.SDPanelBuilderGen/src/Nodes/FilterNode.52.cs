/*
 * Represents one filter in a panel's filter list as a designer node. It stores the filter's
 * properties, supplies default values for its condition attributes and condition expression,
 * declares the variables it needs, validates string-search filters and builds its layout XML.
 * GetDefaultValue chooses a builder by property name and FilterType. The parent FiltersNode's
 * VisualizationMode then decides which variable the condition uses: the root's shared SearchText
 * variable for Native, or this node's own FilterVariable otherwise. For layout, GetLayout picks a
 * template table by visualization mode and based-on type, copies it, and swaps its placeholder
 * cell for a generated variable control. Several methods cast Parent to FiltersNode, so those
 * paths expect the node to sit under one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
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
    /// The name templates embed InternalName, so each filter declares its own filter variable, a
    /// Temp_ variable and a FilterContainer_ table control.
    /// </summary>
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible=true, 
                                                            InternalNameDescription="Name",
                                                            CaptionProperties="InternalName")]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}", true)]
    [ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "FilterContainer_{InternalName}", false)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.AlwaysVisible, "Temp_{InternalName}", true)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        /// <summary>
        /// Returns InternalName, which is also what validation messages show to identify this
        /// filter.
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
        /// Visible only for StringSearch filters (see IsVisibleProperty); its default comes from
        /// GetConditionAttributesDefaultValue.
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
        /// The default is rebuilt from the listed properties, so the condition text follows changes
        /// to the name, base, filter type or search attributes.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Every property other than ConditionAttributes is visible; ConditionAttributes shows only
        /// when FilterType is StringSearch.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return !(propertyName == "ConditionAttributes") || FilterType == FilterTypeEnum.StringSearch;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. Unknown property names yield
        /// false with value null. A Condition for a filter type other than Standard or StringSearch
        /// also yields false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    break;

                case "Condition":
                    var filterType = FilterType;
                    switch (filterType)
                    {
                        case FilterTypeEnum.Standard:
                            value = GetStandardConditionDefaultValue(properties);
                            break;

                        case FilterTypeEnum.StringSearch:
                            value = GetStringSearchConditionDefaultValue();
                            break;

                        default:
                            value = null;
                            break;
                    }
                    break;

                default:
                    value = null;
                    break;
            }

            // A Standard condition is always a non-null ConditionType, even with an empty
            // expression, so it always reports a default.
            return value != null;
        }

        /// <summary>
        /// Builds the list in order: the based-on attribute, then string attributes of the
        /// enclosing grid, then string attributes behind grid variables. Each attribute appears
        /// once. Example: a filter on CustomerName in a base-table grid showing CustomerName,
        /// CustomerCity and CustomerId (numeric) gives CustomerName, CustomerCity.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            var attributeList = new AttributeReferenceList();

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Attribute basedOnAtt = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                attributeList.ReferencedAttributes.Add(new KBObjectReference(basedOnAtt));
            }

            // Grid lookups apply only when the filters list hangs directly under a grid. Otherwise
            // the list holds at most the based-on attribute.
            if (!(Parent is FiltersNode) || !(Parent.Parent is BaseGridNode))
            {
                return attributeList;
            }

            // Grid that holds the filters.
            BaseGridNode gridNode = Parent.Parent as BaseGridNode;
            // Grids of any other type contribute nothing, so the list stays as built so far.
            if (gridNode.GridType != GridType_Enum.WithBaseTableOnlyAttributes
                && gridNode.GridType != GridType_Enum.WithBaseTableWithVariables
                && gridNode.GridType != GridType_Enum.WithBaseTable)
            {
                return attributeList;
            }

            foreach (var gridAtt in gridNode.GridAttributes)
            {
                var att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
                // Only string-typed attributes are offered as search targets.
                if (!att.Type.IsStringDataType())
                {
                    continue;
                }

                // All(...) is true when no entry shares the key, so this skips duplicates,
                // including the based-on attribute added first.
                if (!attributeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                {
                    continue;
                }

                attributeList.ReferencedAttributes.Add(gridAtt.Attribute);
            }

            // Only variables based on an attribute and loaded from it contribute, and they add the
            // underlying attribute rather than the variable.
            foreach (var gridVar in gridNode.GridVariables.Where(v =>
                v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
            {
                Attribute originalAtt = gridVar.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
                if (!originalAtt.Type.IsStringDataType())
                {
                    continue;
                }

                // Duplicates are detected by the variable's based-on key, matching the EntityKey
                // of attributes already listed.
                if (!attributeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
                {
                    continue;
                }
                
                attributeList.ReferencedAttributes.Add(new KBObjectReference(originalAtt));
            }

            return attributeList;
        }

        /// <summary>
        /// Returns null when no attributes are chosen, so GetDefaultValue reports no default. Each
        /// attribute becomes a like clause, and the clauses are joined with or.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            // Example with string A, numeric B and variable Filter: A like "%" + &Filter + "%" or
            // B.ToString() like "%" + &Filter + "%" when not &Filter.IsEmpty().
            if (ConditionAttributes.ReferencedAttributes.Count <= 0)
            {
                return null;
            }

            var model = (KBModel)FormDesignerPart.Model;
            // Native filters all search through the root's single SearchText variable; other modes
            // use this filter's own variable.
            var varName = ((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.Native
                ? (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")
                : (string)GetVariableNameFromId("FilterVariable");

            var whereExpression = new List<string>();
            foreach (Attribute att in ConditionAttributes.ReferencedAttributes.Select(a => a.GetKBObject(model)))
            {
                if (att.Type.IsStringDataType())
                {
                    whereExpression.Add(att.Name + @" like ""%"" + &" + varName + @" + ""%""");
                }
                else
                {
                    // Non-string attributes are converted with ToString() so the like comparison
                    // still applies.
                    whereExpression.Add(att.Name + @".ToString() like ""%"" + &" + varName + @" + ""%""");
                }
            }

            return string.Join(" or ", whereExpression) + @" when not &" + varName + ".IsEmpty()";
        }

        /// <summary>
        /// Reads BasedOn and InternalName from the property bag being edited, not from this node's
        /// stored values.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object value;

            var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

            // With no attribute base or no name, the result is a ConditionType with a null
            // expression rather than null.
            if (basedOn == null
                || basedOn.BasedOn != BasedOnType.Attribute
                || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = new ConditionType(FormDesignerPart.KBObject, (string)null);
                return value;
            }

            var basedOnAtt = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
            string c;
            if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.Native)
            {
                c = GetConditionForNativeFilter(basedOnAtt);
            }
            else
            {
                c = GetConditionForInScreenFilter(basedOn, basedOnAtt);
            }
            value = new ConditionType(FormDesignerPart.KBObject, c);

            return value;
        }

        /// <summary>
        /// String attributes take the StringSearch template from the designer settings; other types
        /// use a ToString() like match. Every placeholder occurrence is then replaced. Example:
        /// attribute Price with search variable Search gives Price.ToString() like
        /// "%"+&amp;Search+"%" when not &amp;Search.IsEmpty().
        /// </summary>
        private string GetConditionForNativeFilter(Attribute att)
        {
            string condition;
            if (att.Type.IsStringDataType())
            {
                var searchType = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch;
                condition = searchType + " when not &<varName>.IsEmpty()";
            }
            else
            {
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }

            condition = condition.Replace("<attName>", att.Name);
            condition = condition.Replace("<varName>", (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));

            return condition;
        }

        /// <summary>
        /// Strings use the settings template. Dates pair with an adjacent filter on the same
        /// attribute to form a range. Everything else compares for equality. Every form is skipped
        /// while the variable is empty.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
        {
            string condition;

            if (att.Type.IsStringDataType())
            {
                var searchType = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch;
                condition = searchType + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // The XPath checks only the immediate siblings. The as cast yields null when the
                // neighbour is not a FilterNode.
                FilterNode preceding = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode following = SelectSingleElement("following-sibling::*[1]") as FilterNode;

                // A sibling counts only if its Condition is still the default; a hand-edited
                // neighbour breaks the pairing. Example: two consecutive default filters on
                // OrderDate give the first >= (its following sibling matches) and the second <=
                // (its preceding sibling matches).
                if (preceding != null && preceding.BasedOn != null
                    && preceding.BasedOn.BasedOn == BasedOnType.Attribute
                    && preceding.BasedOn.ObjKey == basedOnRef.ObjKey
                    && preceding.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (following != null && following.BasedOn != null
                    && following.BasedOn.BasedOn == BasedOnType.Attribute
                    && following.BasedOn.ObjKey == basedOnRef.ObjKey
                    && following.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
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

            // Both placeholders are replaced wherever they occur, so the templates may use them
            // any number of times.
            condition = condition.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace("<attName>", att.Name);
            
            return condition;
        }

        /// <summary>
        /// Uses the same variable choice as the default conditions, so the load event refers to the
        /// variable the condition tests.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            return ((FiltersNode)Parent).VisualizationMode != VisualizationModeEnum.Native
                ? (string)GetVariableNameFromId("FilterVariable")
                : (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only StringSearch filters are checked. Their based-on type must be CHARACTER,
        /// LONGVARCHAR or VARCHAR, otherwise an error tied to this node is added and false is
        /// returned. Other filter types always pass.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

                if (type != eDBType.CHARACTER && type != eDBType.LONGVARCHAR && type != eDBType.VARCHAR)
                {
                    output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Native filters have no generated layout and throw. OnDemand and FixedPosition take their
        /// template from different container tables. Any other mode throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (((FiltersNode) Parent).VisualizationMode)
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

        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            // ImportNode into a new XmlDocument makes a deep copy, so the template in layoutRoot
            // stays untouched for the other filters.
            XmlNode newFieldContainerTable = (XmlNode) new XmlDocument().ImportNode(fieldContainerTable, true);
            
            UpdateFieldContent(newFieldContainerTable);
            // The copy is renamed to this filter's own FieldContainer control before it is
            // serialized.
            SDLayoutHelper.SetProperty(newFieldContainerTable, "controlName", GetControlNameFromId("FieldContainer"));

            return newFieldContainerTable.OuterXml;
        }

        /// <summary>
        /// The ControlInfo child is optional; without it props is left unchanged.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
            if (controlInfo != null) controlInfo.SetControlInfoProperties(props);
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            // The template marks the field with a data element whose attribute is the literal
            // &FilterVariable. A template without it throws.
            XmlNode fieldCell = tableNode.SelectSingleNode(@".//data[@attribute=""&FilterVariable""]");
            if (fieldCell == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            LabelPositionEnum labelPosition = LabelPositionEnum.None;
            var positionAttribute = fieldCell.Attributes["labelPosition"];
            if (positionAttribute != null)
            {
                // Parsing ignores case; a value that names no LabelPositionEnum member makes
                // Enum.Parse throw.
                labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), positionAttribute.Value, true);
            }

            Jalnora.SELDAZO.ObjectDesigner.Types.ClassType classType = null;
            var classAttribute = fieldCell.Attributes["class"];
            if (classAttribute != null)
            {
                classType = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(
                    FormDesignerPart.Model, classAttribute.Value);
            }

            Dictionary<string, object> properties = new Dictionary<string, object>();
            AddControlInfoToProperties(properties);

            // On-demand filters bind the control to the Temp variable, other modes to
            // FilterVariable. Description is passed in two positions.
            var label = SDLayoutHelper
                .Variable((((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.OnDemand) ? GetVariableNameFromId("TempFilterVariable") : GetVariableNameFromId("FilterVariable"),
                    labelPosition,
                    Description,
                    false,
                    classType,
                    true,
                    InvisibleModeEnum.CollapseSpace,
                    true,
                    Description,
                    null,
                    properties);

            // Replaces all children of the cell's parent, so any siblings of the placeholder data
            // element are dropped as well.
            fieldCell.ParentNode.InnerXml = label;
        }

        /// <summary>
        /// An iterator: nothing runs until enumeration, and Parent is read only when the second
        /// item is requested. FilterVariable is always produced, and TempFilterVariable only for
        /// OnDemand.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            var model = FormDesignerPart.Model;

            var var = new Variable(varPart);
            // A Domain base types the variable from the domain. Any other base is looked up as an
            // attribute.
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Attribute;
            }
            yield return new FormVariable(var, "FilterVariable");

            // Temporary variable used by the on-demand filters.
            if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                // The temporary variable is a separate Variable instance typed exactly like the
                // first.
                var = new Variable(varPart);
                if (BasedOn.BasedOn == BasedOnType.Domain)
                {
                    var.DomainBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Domain;
                }
                else
                {
                    var.AttributeBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Attribute;
                }
                yield return new FormVariable(var, "TempFilterVariable");
            }
        }

        /// <summary>
        /// Date and datetime filters prefer the date-specific top container and fall back to the
        /// generic one. The result is null if neither table exists.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            string containerName = (type == eDBType.DATE || type == eDBType.DATETIME)
                ? "TopFiltersDateFieldContainer"
                : "TopFiltersFieldContainer";

            XmlNode container = layoutRoot.SelectSingleNode(
                string.Format(@".//table[@controlName=""{0}""]", containerName));
            if (container != null)
            {
                return container;
            }

            return layoutRoot.SelectSingleNode(
                @".//table[@controlName=""TopFiltersFieldContainer""]");
        }

        /// <summary>
        /// Same lookup as the top container, but against the on-demand container names.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            string containerName = (type == eDBType.DATE || type == eDBType.DATETIME)
                ? "OnDemandFiltersDateFieldContainer"
                : "OnDemandFiltersFieldContainer";

            XmlNode container = layoutRoot.SelectSingleNode(
                string.Format(@".//table[@controlName=""{0}""]", containerName));
            if (container != null)
            {
                return container;
            }

            return layoutRoot.SelectSingleNode(
                @".//table[@controlName=""OnDemandFiltersFieldContainer""]");
        }

        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
