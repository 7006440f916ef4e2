/*
 * Describes one filter inside a filters node: it holds the filter's properties, supplies default
 * values for its Condition and ConditionAttributes, validates string-search filters, declares its
 * variables and writes its part of the SD layout. Most behaviour branches on the VisualizationMode
 * of the parent, which is cast to FiltersNode throughout. In Native mode the filter uses the root
 * element's SearchText variable and produces no layout. In the other modes it uses its own
 * FilterVariable, and OnDemand adds a TempFilterVariable. Layout is produced by copying a template
 * field-container table from the layout tree and replacing its "&FilterVariable" placeholder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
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

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here ("FieldContainer", "FilterVariable", "TempFilterVariable") are the
    /// ones later passed to GetControlNameFromId and GetVariableNameFromId. Both variables take
    /// their prefix from InternalName, and the temporary one adds "Temp_".
    /// </summary>
    [ControlDef("FieldContainer", controlType: ControlType_Enum.ASSIGNABLE, visibilityType: ControlVisibilityType_Enum.VisibleOrigin, controlNamePatternPart: "FilterContainer_{InternalName}", styleAssignation: false)]
    [VariableDef(varType: "FilterVariable", visibilityType: VariableVisibilityType_Enum.Editable, prefix: "{InternalName}", isHasParm: true)]
    [VariableDef(varType: "TempFilterVariable", visibilityType: VariableVisibilityType_Enum.Editable, prefix: "Temp_{InternalName}", isHasParm: true)]
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        /// <summary>
        /// The designer caption is simply the internal name, matching CaptionProperties in the node
        /// definition.
        /// </summary>
        public override string InternalCaption
        {
            get { return InternalName; }
        }

        [NodePropertyDefinition()]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }
		
        /// <summary>
        /// Marked NotNull, and several methods below dereference BasedOn and its target type
        /// without checking for null.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        [DefaultValue(FilterTypeEnum.Standard)]
        [NodePropertyDefinition()]
        public FilterTypeEnum FilterType
        {
            get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
            set { SetPropertyValue("FilterType", value); }
        }

        /// <summary>
        /// IsVisibleProperty hides this property unless FilterType is StringSearch. Its default is
        /// built by GetConditionAttributesDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [NodePropertyDefinition(NotNull = false)]
        public AttributeReferenceList ConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
            set { SetPropertyValue("ConditionAttributes", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue and is computed from exactly the properties
        /// listed in the resolver: InternalName, BasedOn, FilterType and ConditionAttributes.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Every property is visible except ConditionAttributes, which is shown only for
        /// StringSearch filters.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "ConditionAttributes" ||
                   FilterType == FilterTypeEnum.StringSearch;
        }

        /// <summary>
        /// Returns true only when a default was produced. A Condition request with a FilterType
        /// other than Standard or StringSearch gives false, as does any other property name. The
        /// Standard branch always returns a ConditionType object, even one holding a null string,
        /// so it always reports true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Condition")
            {
                FilterTypeEnum filterType = FilterType;
                if (filterType == FilterTypeEnum.Standard)
                {
                    value = GetStandardConditionDefaultValue(properties);
                }
                else if (filterType == FilterTypeEnum.StringSearch)
                {
                    value = GetStringSearchConditionDefaultValue();
                }
            }
            else if (propertyName == "ConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
            }

            return value != null;
        }

        /// <summary>
        /// Starts with the BasedOn attribute when the filter is attribute-based, whatever its type.
        /// If the filter sits in a FiltersNode under a grid with or without a base table, it then
        /// appends the grid's string attributes and the string attributes behind attribute-based,
        /// LoadFromAttribute grid variables. Entity keys are compared so nothing is added twice.
        /// Example: based on CustomerName, with grid attributes CustomerName, CustomerCity
        /// (character) and CustomerId (numeric), the result is [CustomerName, CustomerCity].
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList condAttribs = new AttributeReferenceList();

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute basedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                condAttribs.ReferencedAttributes.Add(new KBObjectReference(basedOn));
            }

            if (Parent is FiltersNode && Parent.Parent is BaseGridNode grid &&
                (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.WithoutBaseTable))
            {
                foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute gridAttAtt = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                    if (gridAttAtt.Type.IsStringDataType() &&
                        condAttribs.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                    {
                        condAttribs.ReferencedAttributes.Add(gridAtt.Attribute);
                    }
                }

                // Only variables that load their value from an attribute are searched, because the
                // condition is written against attribute names.
                foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                    if (att.Type.IsStringDataType() &&
                        condAttribs.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                    {
                        condAttribs.ReferencedAttributes.Add(new KBObjectReference(att));
                    }
                }
            }

            return condAttribs;
        }

        /// <summary>
        /// With no attributes this returns null, so GetDefaultValue reports no default. Each
        /// attribute becomes a like clause, and non-string attributes are compared through
        /// ToString(). The clauses are joined with "or" and guarded once at the end. Example:
        /// attributes Name (string) and Code (numeric) with variable SearchText give Name like "%"
        /// + &amp;SearchText + "%" or Code.ToString() like "%" + &amp;SearchText + "%" when not
        /// &amp;SearchText.IsEmpty().
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (ConditionAttributes.ReferencedAttributes.Count <= 0)
            {
                return null;
            }

            KBModel model = (KBModel)FormDesignerPart.Model;
            // Native filters share the root's SearchText variable; every other mode uses this
            // node's own filter variable.
            string filter = (Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native ?
                FormDesignerPart.RootElement.GetVariableNameFromId("SearchText") :
                GetVariableNameFromId("FilterVariable");

            var conditions = new List<string>();
            foreach (KBObjectReference reference in ConditionAttributes.ReferencedAttributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)reference.GetKBObject(model);

                if (att.Type.IsStringDataType())
                {
                    conditions.Add(att.Name + @" like ""%"" + &" + filter + @" + ""%""");
                }
                else
                {
                    conditions.Add(att.Name + @".ToString() like ""%"" + &" + filter + @" + ""%""");
                }
            }
            return string.Join(" or ", conditions) + @" when not &" + filter + @".IsEmpty()";
        }

        /// <summary>
        /// BasedOn and InternalName are read from the supplied property bag, not from the node's
        /// own properties. A condition string is built only for attribute-based filters that have a
        /// non-empty internal name; otherwise the returned ConditionType carries a null string.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            string conditionString = null;

            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOnRef != null &&
                basedOnRef.BasedOn == BasedOnType.Attribute &&
                !string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);

                if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    conditionString = GetConditionForNativeFilter(att);
                }
                else
                {
                    conditionString = GetConditionForInScreenFilter(basedOnRef, att);
                }
            }

            return new ConditionType(FormDesignerPart.KBObject, conditionString);
        }

        /// <summary>
        /// String attributes use the StringSearch template from SDPanelDesignerSettings. Any other
        /// type is converted with ToString() and matched with like. Both forms are skipped when the
        /// search text is empty.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition;

            if (att.Type.IsStringDataType())
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }

            // The placeholders are replaced after the template is chosen, so a settings template
            // can also use <varName> and <attName>. String.Replace substitutes every occurrence.
            condition = condition.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// String attributes use the settings template, and other non-date types use equality. Date
        /// and DateTime attributes check the adjacent sibling filters to detect an interval.
        /// Example: two consecutive filters on OrderDate, both with default conditions, produce
        /// OrderDate &gt;= &amp;From for the first and OrderDate &lt;= &amp;To for the second. The
        /// preceding-sibling test runs first, so the middle filter of three on the same date gets
        /// &lt;=.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition;

            if (att.Type.IsStringDataType())
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // Only the immediately adjacent element is considered, and the "as" cast yields
                // null when that sibling is not a FilterNode.
                FilterNode precedingFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode followingFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

                // A sibling whose Condition the user has edited no longer counts as half of an
                // interval.
                if (precedingFilter != null &&
                    precedingFilter.BasedOn != null &&
                    precedingFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
                    precedingFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    precedingFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    // Interval filter end date
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (followingFilter != null &&
                    followingFilter.BasedOn != null &&
                    followingFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
                    followingFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    followingFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    // Interval filter start date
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

            condition = condition.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// Chooses the variable with the same rule as the default conditions, so the load event and
        /// the conditions refer to the same variable.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            return (Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native ?
                GetVariableNameFromId("FilterVariable") :
                FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }



        #region =========  Errores
        
        /// <summary>
        /// Only StringSearch filters are checked, and only through the type of their BasedOn
        /// object. Character, VarChar and LongVarChar pass. Any other type adds an error positioned
        /// on this node and fails validation, even though the generated search condition could
        /// handle non-string attributes through ToString().
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                var type = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;

                if (
                    type == eDBType.LONGVARCHAR ||
                    type == eDBType.CHARACTER ||
                    type == eDBType.VARCHAR
                    )
                {
                    // OK
                }
                else
                {
                    output.Add(new OutputError(
                        string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName),
                        MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    return false;
                }
            }

            return true;
        }

        #endregion
        
        #region  Emisión de código de SD
        
        /// <summary>
        /// Native filters are rendered by the platform, so asking them for a layout is an error.
        /// OnDemand and FixedPosition differ only in which template table is copied. Any unknown
        /// mode also throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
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

        /// <summary>
        /// ImportNode into a new XmlDocument makes a deep copy, so the template table inside
        /// layoutRoot is left untouched for the next filter that uses it. The copy's controlName is
        /// then set to this node's FieldContainer control name.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            var newNode = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(newNode);
            SDLayoutHelper.SetProperty(newNode, "controlName", GetControlNameFromId("FieldContainer"));
            return newNode.OuterXml;
        }

        /// <summary>
        /// Leaves props empty when the node has no ControlInfoNode child.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode labelControlInfo = GetChildByType<ControlInfoNode>();
            if (labelControlInfo != null)
            {
                labelControlInfo.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// The template must contain a data element whose attribute is the "&amp;FilterVariable"
        /// placeholder; otherwise an exception is thrown. Its class and labelPosition attributes
        /// carry over to the generated variable. OnDemand layouts bind the temporary variable,
        /// while FixedPosition binds the filter variable. Description is passed as both of the text
        /// arguments.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            var varNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (varNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            var varAttribute = varNode.Attributes["class"];

            ClassType classType = varAttribute != null
                ? new ClassType((KBModel)FormDesignerPart.Model, varAttribute.Value)
                : null;

            var layoutPropertyNode = varNode.Attributes["labelPosition"];

            LabelPositionEnum layoutPosition = LabelPositionEnum.None;
			if (layoutPropertyNode != null)
			{
				// Parsing ignores case, and a value that names no LabelPositionEnum member makes
				// Enum.Parse throw. When the attribute is absent, the position stays None.
				layoutPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), layoutPropertyNode.Value, true);
			}

            Dictionary<string, object> props = new Dictionary<string, object>();
            AddControlInfoToProperties(props);

            string variableName = (Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand
                ? GetVariableNameFromId("TempFilterVariable")
                : GetVariableNameFromId("FilterVariable");

            // The parent's whole inner XML is replaced, so anything else inside the placeholder's
            // parent is dropped.
            var xmlNode = varNode.ParentNode;
            xmlNode.InnerXml = SDLayoutHelper.Variable(variableName, layoutPosition, this.Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
        }

        /// <summary>
        /// As an iterator, this runs only when enumerated, so the parent's VisualizationMode is
        /// read at that moment. It always yields FilterVariable, and in OnDemand mode also
        /// TempFilterVariable with the same type. A Domain BasedOn sets DomainBasedOn, and any
        /// other kind is looked up as an attribute.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            yield return new FormVariable(var, "FilterVariable");

            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                // A new Variable is created so the one already yielded is not modified.
                var = new Variable(varPart);
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                yield return new FormVariable(var, "TempFilterVariable");
            }
        }

        /// <summary>
        /// Devuelve el nombre de la tabla contenedora de los filtros top en la pantalla. Depende del tipo de dato: Texto o Fecha.
        /// </summary>
        /// <param name="layoutRoot">Árbol del LayoutRoot</param>
        /// <returns>
        /// Devuelve el nombre de la tabla contenedora de los filtros top en la pantalla. Depende del tipo de dato: Texto o Fecha.
        /// </returns>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            // Date and DateTime filters prefer the TopFiltersDateFieldContainer table, and all
            // other types use TopFiltersFieldContainer. If the date table is missing, the general
            // table is used instead. The result is null when neither table exists.
            XmlNode node;
            eDBType att = ((ITypedObject)BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model)).Type;
            switch (att)
            {
                case eDBType.DATE:
                case eDBType.DATETIME:
                    node = layoutRoot.SelectSingleNode($@".//table[@controlName=""{"TopFiltersDateFieldContainer"}""]");
                    break;
                default:
                    node = layoutRoot.SelectSingleNode($@".//table[@controlName=""{"TopFiltersFieldContainer"}""]");
                    break;
            }

            if (node == null)
            {
                return layoutRoot.SelectSingleNode(@".//table[@controlName=""TopFiltersFieldContainer""]");
            }

            return node;
        }

        /// <summary>
        /// Devuelve el nombre de la tabla contenedora de los filtros en YA pantalla. Depende del tipo de dato: Texto o Fecha.
        /// </summary>
        /// <param name="layoutRoot">Árbol del LayoutRoot</param>
        /// <returns>
        /// Devuelve el nombre de la tabla contenedora de los filtros en YA pantalla. Depende del tipo de dato: Texto o Fecha.
        /// </returns>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            // Same selection as the top-filter lookup, using the OnDemandFiltersDateFieldContainer
            // and OnDemandFiltersFieldContainer tables with the same fallback.
            XmlNode node;
            eDBType att = ((ITypedObject)BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model)).Type;
            switch (att)
            {
                case eDBType.DATE:
                case eDBType.DATETIME:
                    node = layoutRoot.SelectSingleNode($".//table[@controlName=\"{"OnDemandFiltersDateFieldContainer"}\"]");
                    break;
                default:
                    node = layoutRoot.SelectSingleNode($".//table[@controlName=\"{"OnDemandFiltersFieldContainer"}\"]");
                    break;
            }

            if (node == null)
            {
                return layoutRoot.SelectSingleNode(@".//table[@controlName=""OnDemandFiltersFieldContainer""]");
            }

            return node;
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page identifier for filter nodes.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
