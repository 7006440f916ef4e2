/*
 * Represents a filter inside a panel designer: it holds the filter's properties, fills in default
 * values for its condition and condition attributes, declares the form variables it needs and
 * builds the layout XML for its field container. Most steps cast Parent to FiltersNode and branch
 * on its visualization mode, so the node is expected to sit under a FiltersNode. In native mode,
 * conditions and the load event use the root element's "SearchText" variable; in other modes they
 * use this node's own "FilterVariable". Layout generation copies a template table from a given
 * layout root and puts a variable control in place of its &FilterVariable data element.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Common.Location;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The attribute arguments register one container control and two internal variables, each
    /// named from a pattern containing the {InternalName} placeholder; code below looks them up by
    /// the ids "FieldContainer", "TempFilterVariable" and "FilterVariable".
    /// </summary>
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.External, "FilterContainer_{InternalName}", false)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Internal, "Temp_{InternalName}", true)]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Internal, "{InternalName}", true)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, Helpers.INoSkip
    {
        public override string InternalCaption
        {
            // The caption shown for the node is its internal name.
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
        /// Its default value depends on InternalName, and its visibility on FilterType (see
        /// IsVisibleProperty).
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        public AttributeReferenceList ConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
            set { SetPropertyValue("ConditionAttributes", value); }
        }

        /// <summary>
        /// The default condition is recomputed from the four properties listed in the resolver.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property other than ConditionAttributes is visible; ConditionAttributes is
            // shown only for string-search filters.
            return propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch;
        }

        /// <summary>
        /// This method creates the default values of the Condition and ConditionAttributes properties.
        /// </summary>
        /// <param name="propertyName">propertyName</param> 
        /// <param name="properties">properties</param> 
        /// <param name="value">value</param> 
        /// <returns>true when a default value was created</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Starting from null means an unknown property name or filter type yields false.
            value = null;
            if (propertyName == "Condition")
            {
                FilterTypeEnum type = FilterType;
                if (type == FilterTypeEnum.Standard)
                {
                    value = GetStandardConditionDefaultValue(properties);
                }
                else if (type == FilterTypeEnum.StringSearch)
                {
                    // This can be null when there are no condition attributes, in which case no
                    // default is reported.
                    value = GetStringSearchConditionDefaultValue();
                }
            }
            else if (propertyName == "ConditionAttributes")
            {
                // A list is returned even when it is empty, so this branch reports a default
                // whenever it is reached.
                value = GetConditionAttributesDefaultValue();
            }
            return value != null;
        }

        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attList = new AttributeReferenceList();
            // The attribute the filter is based on comes first in the list.
            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Attribute att = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                attList.ReferencedAttributes.Add(new KBObjectReference(att));
            }
            // Grid attributes are added only when the filter sits under a FiltersNode whose own
            // parent is a grid with one of the three base-table grid types.
            if (Parent is FiltersNode && ((BaseDesignerNode)Parent).Parent is BaseGridNode gridNode
                && (gridNode.GridType == GridType_Enum.WithBaseTableOnlyAttributes || gridNode.GridType == GridType_Enum.WithBaseTableWithVariables || gridNode.GridType == GridType_Enum.WithBaseTable))
            {
                foreach (var gridAtt in gridNode.GridAttributes)
                {
                    Attribute att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
                    // Only string-typed grid attributes are offered for the text search.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        // Entries are compared by entity key, so the based-on attribute or an
                        // earlier grid attribute is not added twice.
                        if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            attList.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }
                }
                // Grid variables count only when they are based on an attribute and loaded from
                // it; the variable's underlying attribute is what gets added.
                foreach (var gridVar in gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                {
                    Attribute att = gridVar.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        // The check uses the variable's based-on key, which matches the key of the
                        // attribute being added.
                        if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
                        {
                            attList.ReferencedAttributes.Add(new KBObjectReference(att));
                        }
                    }
                }
            }
            return attList;
        }

        private string GetStringSearchConditionDefaultValue()
        {
            // With no condition attributes there is nothing to search, so null is returned.
            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                KBModel model = FormDesignerPart.Model;
                string varName;
                // Native mode searches on the panel-wide "SearchText" variable; other modes use
                // this filter's own variable.
                if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    varName = (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                }
                else
                {
                    varName = (string)GetVariableNameFromId("FilterVariable");
                }
                List<string> attConditions = new List<string>();
                foreach (KBObjectReference objRef in ConditionAttributes.ReferencedAttributes)
                {
                    Attribute att = (Attribute)objRef.GetKBObject(model);
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        // For a string attribute CustomerName and variable Search this yields:
                        // CustomerName like "%" + &Search + "%".
                        attConditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
                    }
                    else
                    {
                        // Non-string attributes are converted with ToString() so the same like
                        // pattern can be applied.
                        attConditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
                    }
                }
                // For two attributes A (string) and B (numeric) with variable V the result is: A
                // like "%" + &V + "%" or B.ToString() like "%" + &V + "%" when not &V.IsEmpty(),
                // so the filter is skipped while the variable is empty.
                return String.Join(" or ", attConditions) + " when not &" + varName + ".IsEmpty()";
            }

            return null;
        }

        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object condition;
            // BasedOn and InternalName are read from the supplied property bag, not from this
            // node's own properties.
            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            // A condition text is built only for an attribute-based filter that has a non-empty
            // internal name.
            if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Attribute && !String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);
                string conditionText;
                if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    conditionText = GetConditionForNativeFilter(att);
                }
                else
                {
                    conditionText = GetConditionForInScreenFilter(basedOnRef, att);
                }
                condition = new ConditionType(FormDesignerPart.KBObject, conditionText);
            }
            else
            {
                // Otherwise a condition with null text is still returned, so GetDefaultValue
                // reports a default.
                condition = new ConditionType(FormDesignerPart.KBObject, (string)null);
            }
            return condition;
        }

        private string GetConditionForNativeFilter(Attribute att)
        {
            string result;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                // String attributes use the search template from the designer settings; its
                // <varName> and <attName> placeholders are filled in below.
                result = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
                        " when not &<varName>.IsEmpty()";
            }
            else
            {
                // For a numeric attribute Total and search variable Q this becomes:
                // Total.ToString() like "%"+&Q+"%" when not &Q.IsEmpty().
                result = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            // Every <varName> occurrence is replaced, including the one in the appended "when not"
            // clause.
            result = result.Replace("<varName>", (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            result = result.Replace("<attName>", att.Name);
            return result;
        }

        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
        {
            string condition;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
                        " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // Date and datetime filters look only at the sibling directly before and the one
                // directly after to detect a from/to pair.
                FilterNode preFilter = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nxtFilter = SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // With two adjacent filters on OrderDate, the first finds its partner after it and
                // gets ">=", and the second finds its partner before it and gets "<="; a middle
                // filter among three gets "<=" because the preceding sibling is checked first.
                if (IsRangePartner(preFilter, basedOnRef))
                {
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (IsRangePartner(nxtFilter, basedOnRef))
                {
                    condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    // A date filter with no adjacent partner becomes an equality test.
                    condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }
            // Names are substituted last, so each branch's template only has to use the
            // placeholders.
            condition = condition.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// A sibling is a range partner only when it is a filter based on the same attribute key
        /// and its Condition is still the default value, so a hand-edited condition on a sibling
        /// stops the pairing.
        /// </summary>
        private static bool IsRangePartner(FilterNode filter, BasedOnReference basedOnRef)
        {
            return filter != null
                && filter.BasedOn != null
                && filter.BasedOn.BasedOn == BasedOnType.Attribute
                && filter.BasedOn.ObjKey == basedOnRef.ObjKey
                && ((PropertyManager.PropertySpecDescriptor)((PropertiesObject)filter.Attributes).GetPropertyDescriptor("Condition")).IsDefaultValue;
        }

        /// <summary>
        /// This internal method obtains the variable name for the load filter event.
        /// </summary>
        /// <returns>The varible name.</returns>
        internal string GetVariableNameForLoadEvent()
        {
            // The variable is chosen the same way as in the condition defaults, so the load event
            // and the condition refer to the same variable.
            if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
            {
                return (string)GetVariableNameFromId("FilterVariable");
            }
            return (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Only string-search filters are checked; any other filter type passes.
            if (FilterType != FilterTypeEnum.StringSearch)
            {
                return true;
            }
            // The based-on object is used as a typed object, and its data type must be one of the
            // three character types.
            eDBType varType = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
            if (varType == eDBType.CHARACTER || varType == eDBType.LONGVARCHAR || varType == eDBType.VARCHAR)
            {
                return true;
            }
            // The error message is formatted with the internal name and positioned at this node,
            // and validation fails.
            output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Native filters have no generated layout; the two on-screen modes differ only in
            // which template table is used.
            switch ((Parent as FiltersNode).VisualizationMode)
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
            // Importing a deep copy into a new document means the template in layoutRoot is not
            // modified.
            XmlDocument document = new XmlDocument();
            XmlNode cloneNode = document.ImportNode(fieldContainerTable, true);
            UpdateFieldContent(cloneNode);
            // The copied table is renamed to this filter's container control, so each filter gets
            // its own container name.
            SDLayoutHelper.SetProperty(cloneNode, "controlName", GetControlNameFromId("FieldContainer"));
            return cloneNode.OuterXml;
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // The control info child is optional; without it no extra properties are passed to the
            // variable control.
            ControlInfoNode childByType = ((BaseDesignerNode)this).GetChildByType<ControlInfoNode>();
            if (childByType != null)
            {
                childByType.SetControlInfoProperties(props);
            }
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            // The template must hold a data element bound to "&FilterVariable"; if it has none,
            // layout generation stops with an exception.
            XmlNode fieldContainer = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (fieldContainer == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }
            LabelPositionEnum labelPos = LabelPositionEnum.None;
            XmlAttribute labelPosAttibute = fieldContainer.Attributes["labelPosition"];
            if (labelPosAttibute != null)
            {
                // Parsing ignores case; a value that is not a LabelPositionEnum name makes
                // Enum.Parse throw, and a missing attribute leaves None.
                labelPos = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPosAttibute.Value, true);
            }
            XmlAttribute classAtt = fieldContainer.Attributes["class"];
            // The class attribute is optional; without it the control is created with no class.
            ClassType classType = ((classAtt != null) ? new ClassType(FormDesignerPart.Model, classAtt.Value) : null);
            Dictionary<string, object> propsToSkip = new Dictionary<string, object>();
            AddControlInfoToProperties(propsToSkip);
            // On-demand filters bind the field to the temporary variable, and the other modes bind
            // it to the filter variable itself.
            object variableName = ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand) ? GetVariableNameFromId("TempFilterVariable") : GetVariableNameFromId("FilterVariable");
            string newInnerXml = SDLayoutHelper.Variable(variableName, labelPos, Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, Description, null, propsToSkip);
            // The whole content of the data element's parent is replaced, so any siblings of that
            // element in the template are replaced too.
            fieldContainer.ParentNode.InnerXml = newInnerXml;
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            FilterNode filter = this;
            Variable filterVar = new Variable(varPart);
            // Anything not based on a domain is resolved as an attribute.
            if (filter.BasedOn.BasedOn == BasedOnType.Domain)
            {
                filterVar.DomainBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Domain;
            }
            else
            {
                filterVar.AttributeBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Attribute;
            }
            // Because this is an iterator, the variables are created only when the result is
            // enumerated; the filter variable is yielded in every mode.
            yield return new FormVariable(filterVar, "FilterVariable");

            // On-demand mode adds a second variable with the same type as the filter variable,
            // used by the on-screen field.
            if ((filter.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                filterVar = new Variable(varPart);
                if (filter.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    filterVar.DomainBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Domain;
                }
                else
                {
                    filterVar.AttributeBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Attribute;
                }
                yield return new FormVariable(filterVar, "TempFilterVariable");
            }
        }

        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            // Date and datetime filters prefer a dedicated date container template.
            eDBType basedOnType = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
            string topFilterName = (basedOnType == eDBType.DATE || basedOnType == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            XmlNode fieldContainerTable = layoutRoot.SelectSingleNode($".//table[@controlName=\"{topFilterName}\"]");
            if (fieldContainerTable == null)
            {
                // Falls back to the general container, which is null if the layout has no such
                // table either.
                return (XmlNode)(layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]"));
            }
            return fieldContainerTable;
        }

        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType basedOnType = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
            // Uses the same date-versus-general choice as the top-filters lookup, against the
            // on-demand template names.
            string onDemandFilterName = (basedOnType == eDBType.DATE || basedOnType == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            XmlNode fieldContainerTable = layoutRoot.SelectSingleNode($".//table[@controlName=\"{onDemandFilterName}\"]");
            if (fieldContainerTable == null)
            {
                // Falls back to the general on-demand container, which is null if that table is
                // also missing.
                return (XmlNode)(layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]"));
            }
            else
            {
                return fieldContainerTable;
            }
        }

        /// <summary>
        /// This method provides the Help page ID of the current object type.
        /// </summary>
        /// <returns> The Help page ID of the current object type.</returns>
        public override int GetHelpPageId()
        {
            // A fixed help page id is returned for every filter node.
            return 20008;
        }
    }
}
