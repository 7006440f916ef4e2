// Its callers are the filters, grids, attributes sections, commands and services of this part (014's SD panel VariableNode and this part's AttributeNode/LayoutVariableNode are the siblings).
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
    using LanviRa.Utils;
    using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
    using BasedOnType = Jalnora.SELDAZO.Common.Types.BasedOnType;
    using ConditionType = Jalnora.SELDAZO.Common.Types.ConditionType;
    using AttributeReferenceList = Jalnora.SELDAZO.Common.Types.AttributeReferenceList;
    using ElementRelativePositionEnum = Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum;
    using IncludeInFilterSummary = Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummary;
    using LanviRaControlType_Enum = Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum;
    using ControlDataSourceFrom_Enum = Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum;
    using FilterSemanticDateSet = Jalnora.SELDAZO.Common.Types.FilterSemanticDateSet;
    using SemanticDateRange = Jalnora.SELDAZO.Common.Types.SemanticDateRange;
    using ConditionsHelper = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper;
    using Jalnora.SELDAZO.Common.ControlInfoHelpers;

    /// <summary>
    /// A variable placed in the web panel: in an attributes section, as a grid column, or as a
    /// filter (under a FiltersNode or its AdvancedFilters).
    /// </summary>
    [NodeDefinition("Variable", false, "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [ChildDefinition(typeof(ControlInfoNode), false, true)]
    [VariableDef(VariablesInternalId.Variable, VariableVisibilityType_Enum.BuiltIn, "{InternalName}", true)]
    [VariableDef(VariablesInternalId.IsVisibleVariable, VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
    [VariableDef(VariablesInternalId.GridKey, VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef(VariablesInternalId.RowSelectionVariable, VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDef(VariablesInternalId.SelectionSummaryVariable, VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDef(VariablesInternalId.AggregationVariable, VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
    [VariableDef(VariablesInternalId.AggregationsCollectionVariable, VariableVisibilityType_Enum.Private, "Aggregations_{InternalName}", true)]
    [VariableDef(VariablesInternalId.PreviousValue, VariableVisibilityType_Enum.Private, "{InternalName}_PreviousValue", true)]
    [ControlDef(ControlsId.TableContainer, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef(ControlsId.ColumnsFilterSection, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef(ControlsId.GridSettingsContainer, ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [IconDef("NoSkipVar")]
    [IconDef("InvisibleVar")]
    [IconDef("Variable")]
    public class VariableNode : BaseDesignerNode, IGridVariableNode, ICustomizableColumn, IDynamicVariablesGenerator, IVariablesGenerator, IFilterAttribute, INodeGetDefaultValue
    {
        internal static class ControlsId
        {
            public const string TableContainer = "TableContainer";
            public const string ColumnsFilterSection = "ColumnsFilterSection";
            public const string GridSettingsContainer = "GridSettingsContainer";
        }

        internal static class VariablesInternalId
        {
            public const string Variable = "Variable";
            public const string IsVisibleVariable = "IsVisibleVariable";
            public const string GridKey = "GridKey";
            public const string RowSelectionVariable = "RowSelectionVariable";
            public const string SelectionSummaryVariable = "SelectionSummaryVariable";
            public const string AggregationVariable = "AggregationVariable";
            public const string AggregationsCollectionVariable = "AggregationsCollectionVariable";
            public const string PreviousValue = "PreviousValue";
        }

        public VariableNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public VariableNode(BaseDesignerNode parent)
            : this(parent, parent.FormDesignerPart)
        {
        }

        /// <summary>
        /// As for attributes: the icon follows visibility and relative position, and grid columns
        /// always show the no-skip-lines icon.
        /// </summary>
        public override string ImageName
        {
            get
            {
                if (!(this.Parent is GridColumnsNode))
                    return IconHelper.GetIconNameFromProperties(
                        false,
                        this.Visible,
                        ElementRelativePositionProperty.IsVisible(this) ? this.ElementRelativePosition : ElementRelativePositionEnum.NoSkipLines,
                        false);
                return IconHelper.GetIconNameFromProperties(false, this.Visible, ElementRelativePositionEnum.NoSkipLines, false);
            }
        }

        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return InternalName;
            }
        }

        public override string CandidateInternalName
        {
            get
            {
                // Until a name is set by hand, an attribute-based variable proposes the
                // attribute's own name (as the SD panel variable does).
                if (!IsCandidateInternalNameSet && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                    return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
                return base.CandidateInternalName;
            }
        }

        #region Persistent properties

        [NodePropertyDefinition]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool IsCollection
        {
            get { return GetPropertyValue<bool>("IsCollection"); }
            set { SetPropertyValue("IsCollection", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType Theme
        {
            get { return GetPropertyValue<ClassType>("Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { SetPropertyValue("ConditionalCellClasses", value); }
        }

        #endregion

        #region Filter properties

        /// <summary>
        /// How the filter is shown and applied; only read when the variable sits under a
        /// FiltersNode.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Filter")]
        public FilterType Type
        {
            get { return GetPropertyValue<FilterType>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public Jalnora.SELDAZO.Common.DateRangeType_Enum DateRangeType
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.DateRangeType_Enum>("DateRangeType"); }
            set { SetPropertyValue("DateRangeType", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public FilterDisplayIn_Enum DisplayIn
        {
            get { return GetPropertyValue<FilterDisplayIn_Enum>("DisplayIn"); }
            set { SetPropertyValue("DisplayIn", value); }
        }

        public FilterDisplayIn_Enum FilterDisplayIn => GetEffectiveDisplayInValue();

        /// <summary>
        /// Internal name of the grid column this filter applies to, when it is shown in a column.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Filter")]
        public string AssociatedColumn
        {
            get { return GetPropertyValue<string>("AssociatedColumn"); }
            set { SetPropertyValue("AssociatedColumn", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        // A filter based on an attribute filters its grid by that attribute: a string one as the settings' StringSearch
        // template says, any other by equality, while the filter has a value (014's FilterNode is the sibling).
        public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            Artech.Genexus.Common.Objects.Attribute att = propertyName == "Condition" && GetParent<FiltersNode>() != null && IsBasedOnAttribute()
                ? BasedOnObject as Artech.Genexus.Common.Objects.Attribute : null;
            if (att != null)
            {
                string condition = Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsStringDataType(att.Type) ? FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().StringSearch : "<attName> = &<varName>";
                value = new ConditionType(FormDesignerPart.KBObject, (condition + " when not &<varName>.IsEmpty()").Replace("<varName>", VariableName).Replace("<attName>", att.Name));
            }
            return value != null;
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public AttributeReferenceList ConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
            set { SetPropertyValue("ConditionAttributes", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public IncludeInFilterSummary IncludeInFilterSummary
        {
            get { return GetPropertyValue<IncludeInFilterSummary>("IncludeInFilterSummary"); }
            set { SetPropertyValue("IncludeInFilterSummary", value); }
        }

        #endregion

        #region Grid column properties

        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
        [Category("Behaviour")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool ShowInSelectedGrid
        {
            get { return GetPropertyValue<bool>("ShowInSelectedGrid"); }
            set { SetPropertyValue("ShowInSelectedGrid", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Behaviour")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Behaviour")]
        public bool SelectedByDefault
        {
            get { return GetPropertyValue<bool>("SelectedByDefault"); }
            set { SetPropertyValue("SelectedByDefault", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Description("Use in spreadsheet export")]
        [Category("Behaviour")]
        public bool UseInExport
        {
            get { return GetPropertyValue<bool>("UseInExport"); }
            set { SetPropertyValue("UseInExport", value); }
        }

        [NodePropertyDefinition(Definition = typeof(UseInCSVImportExportProperty))]
        public bool UseInCSVImportExport
        {
            get { return UseInCSVImportExportProperty.Instance.GetValue(this.Attributes); }
            set { UseInCSVImportExportProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// When true, the grid orders by this column.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool OrderBy
        {
            get { return GetPropertyValue<bool>("OrderBy"); }
            set { SetPropertyValue("OrderBy", value); }
        }

        /// <summary>
        /// Only a variable loaded from its attribute can be ordered by the query.
        /// </summary>
        public bool IsOrderable => ShouldLoadFromAttribute();

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        // Tooltip, Format, AutoResize, Width and Height as the SD variable and attribute nodes hold them; UseExistingVariable
        // marks a variable already defined in the object (the web form conversion sets them).
        [NodePropertyDefinition]
        [Category("Form")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        public AttributeNode.Format_Enum Format
        {
            get { return GetPropertyValue<AttributeNode.Format_Enum>("Format"); }
            set { SetPropertyValue("Format", value); }
        }

        [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.AutoResizeProperty))]
        public bool AutoResize
        {
            get { return PropertyDefinitions.AutoResizeProperty.Instance.GetValue(Attributes); }
            set { PropertyDefinitions.AutoResizeProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.WidthProperty))]
        public string Width
        {
            get { return PropertyDefinitions.WidthProperty.Instance.GetValue(Attributes); }
            set { PropertyDefinitions.WidthProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.HeightProperty))]
        public string Height
        {
            get { return PropertyDefinitions.HeightProperty.Instance.GetValue(Attributes); }
            set { PropertyDefinitions.HeightProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool UseExistingVariable
        {
            get { return GetPropertyValue<bool>("UseExistingVariable"); }
            set { SetPropertyValue("UseExistingVariable", value); }
        }

        #endregion

        #region Names and types

        public string VariableName
        {
            get { return GetVariableNameFromId(VariablesInternalId.Variable); }
            set { InternalName = value; }
        }

        public string IsVisibleVariable => GetVariableNameFromId(VariablesInternalId.IsVisibleVariable);

        public string VariableCaption => GetDescriptionValue();

        public string FieldName => VariableName;

        public string GetEffectiveVariableName()
        {
            return VariableName;
        }

        public string GetGridVariableControlName()
        {
            return VariableName;
        }

        public string GetDescriptionValue()
        {
            return DynamicDescriptionResolver.GetDescriptionValue(this.Description, this.FormDesignerPart.Model);
        }

        /// <summary>
        /// Qualified name of the attribute the variable is based on; null when it is not based on
        /// an attribute.
        /// </summary>
        public string AttributeName
        {
            get
            {
                if (!IsBasedOnAttribute())
                    return null;
                return (BasedOn.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute)?.QualifiedName?.ToString();
            }
        }

        public KBObject BasedOnObject => BasedOn?.GetKBObject(this.FormDesignerPart.Model);

        /// <summary>
        /// A variable with no BasedOn stands for a variable already defined in the object.
        /// </summary>
        public bool ShouldUseExistingVariable()
        {
            return BasedOn == null;
        }

        public ITypedObject TypeInfo
        {
            get
            {
                if (BasedOn != null)
                    return BasedOn.GetTypedObject(this.FormDesignerPart.Model) as ITypedObject;
                VariablesPart variablesPart = this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>();
                return variablesPart?.GetVariable(VariableName);
            }
        }

        public eDBType DataType => TypeInfo != null ? TypeInfo.Type : eDBType.UNKNOWN;

        /// <summary>
        /// Types the given variable from BasedOn: a domain sets DomainBasedOn, anything else is
        /// treated as an attribute.
        /// </summary>
        public void SetBasedOnToVariable(Artech.Genexus.Common.Variable variable)
        {
            if (BasedOn.BasedOn == BasedOnType.Domain)
                variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            else
                variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Artech.Genexus.Common.Objects.Attribute;
            variable.IsCollection = IsCollection;
        }

        public bool IsBasedOnAttribute()
        {
            return AttributeBasedOn() != null;
        }

        public Artech.Udm.Framework.EntityKey AttributeBasedOn()
        {
            if (BasedOn?.BasedOn != BasedOnType.Attribute)
                return null;
            return BasedOn.ObjKey;
        }

        #endregion

        #region Grid item

        public string ValueExpression => "&" + VariableName;

        public string EffectiveVarAttName => VariableName;

        public string SelectedVariableName => GetVariableNameFromId(VariablesInternalId.RowSelectionVariable);

        public string GridKeyVariableName => GetVariableNameFromId(VariablesInternalId.GridKey);

        public string GridRowSelectionVariableName => GetVariableNameFromId(VariablesInternalId.RowSelectionVariable);

        public string SelectionSummaryVariableName => GetVariableNameFromId(VariablesInternalId.SelectionSummaryVariable);

        public string AggregationVariableName => GetVariableNameFromId(VariablesInternalId.AggregationVariable);

        public string AggregationCollectionVariableName => GetVariableNameFromId(VariablesInternalId.AggregationsCollectionVariable);

        public string AggregationRelatedAttribute => null;

        public IncludeAggregation_Enum IncludeAggregation => IncludeAggregation_Enum.NoneAggregation;

        public Artech.Genexus.Common.Objects.Attribute AggregateBy => null;

        public string IsVisibleColumnVariableName => IsVisibleVariable;

        public string GridSettingsAttributeContainerControlName => GetControlNameFromId(ControlsId.GridSettingsContainer);

        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                return gridNode != null && gridNode.ShouldGenerateNewRowSelection()
                    && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
            }
        }

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        public bool ShouldShowInSelectedGrid()
        {
            return ShowInSelectedGrid;
        }

        public bool ShouldLoadFromAttribute()
        {
            return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
        }

        public string GetColumnFiltersSectionControlName() => GetControlNameFromId(ControlsId.ColumnsFilterSection);

        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Load-event code for one grid row: data-provider grids copy the field of the same name
        /// from the provider item, base-table grids read the based-on attribute.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            switch (grid_type)
            {
                case BaseGridNode.GridType_Enum.DataProviderGrid:
                    if (LoadFromDataProvider)
                        sb.AppendLine("&" + VariableName + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + VariableName);
                    break;
                case BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered:
                case BaseGridNode.GridType_Enum.WithBaseTable:
                    if (ShouldLoadFromAttribute())
                    {
                        var attr = new KBObjectReference(this.BasedOn.ObjKey);
                        sb.AppendLine("&" + VariableName + " = " + attr.GetName(FormDesignerPart.Model));
                    }
                    break;
            }
        }

        public Dictionary<string, object> GetPropertiesForGridVariable()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                { "ColReadOnly", Readonly },
                { "ControlName", VariableName },
            };
            ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
                Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme != null ? Theme.ToString() : string.Empty);
            return properties;
        }

        public Dictionary<string, object> GetPropertiesForAttributesSectionVariable()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                { "readonly", Readonly },
                { "ControlName", VariableName },
            };
            ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
                Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(controlInfo, properties, Theme != null ? Theme.ToString() : string.Empty);
            return properties;
        }

        public void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
        }

        private List<string> GetColumnClasses()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.User)
                return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
                    false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
        }

        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string subtrack = string.Join(" + !\" \" + ", GetColumnClasses().Select(s => "StyleClass:" + s));
            sb.AppendLine($"&{VariableName}.ColumnHeaderClass = {subtrack}");
        }

        /// <summary>
        /// Same Do Case layout as the attribute column: the conditional classes go on top of the
        /// base column classes, and only the Otherwise branch carries the row class.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            List<string> classesToAssign = GetColumnClasses();
            string subtrack;
            if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.Count == 0)
            {
                if (!string.IsNullOrEmpty(rowClass))
                    classesToAssign.Add(rowClass);
                subtrack = string.Join(" + !\" \" + ", classesToAssign.Select(s => "StyleClass:" + s));
                sb.AppendLine($"&{VariableName}.ColumnClass = {subtrack}");
                return;
            }
            subtrack = string.Join(" + !\" \" + ", classesToAssign.Select(s => "StyleClass:" + s));
            sb.AppendLine("Do Case");
            foreach (ConditionalThemeClass conditionClass in ConditionalCellClasses.ConditionalClasses)
            {
                sb.AppendLine($"Case {conditionClass.Condition}");
                sb.AppendLine($"&{VariableName}.ColumnClass = {subtrack} + !\" \" + StyleClass:{conditionClass.ClassName}");
            }
            sb.AppendLine("Otherwise");
            if (!string.IsNullOrEmpty(rowClass))
                classesToAssign.Add(rowClass);
            subtrack = string.Join(" + !\" \" + ", classesToAssign.Select(s => "StyleClass:" + s));
            sb.AppendLine($"&{VariableName}.ColumnClass = {subtrack}");
            sb.AppendLine("EndCase");
        }

        /// <summary>
        /// Hides an invisible variable at start; grid columns and free-style items are hidden by
        /// their grid instead.
        /// </summary>
        public void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (!(Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>() && !this.Visible)
                sb.AppendLine(GetControlNameFromId(ControlsId.TableContainer) + ".Visible = False");
        }

        /// <summary>
        /// The column-filter section of this column in the abstract web form: one entry per
        /// filter shown in the column.
        /// </summary>
        public void AppendGridColumnFilterAbstractWebForm(StringBuilder sb)
        {
            FiltersNode filters = GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>();
            if (filters == null)
                return;
            foreach (VariableNode filter in filters.GetColumnFiltersForColumn(this))
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(filter.VariableName, null, string.Empty, null, filter.GetPropertiesForAttributesSectionVariable()));
        }

        public bool ColumnFilterExistsForVariable()
        {
            return this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable")
                .Any(v => (v as VariableNode).IsFilterForColumn(this) && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column) ?? false;
        }

        public bool DetailedSectionFilterExistsForVariable()
        {
            return this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.GetChildrenByType<VariableNode>()
                .Any(v => v.IsFilterForColumn(this) && v.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedFiltersSection) ?? false;
        }

        #endregion

        #region Filter generation

        /// <summary>
        /// Filters under AdvancedFilters are always shown there; others use DisplayIn.
        /// </summary>
        public FilterDisplayIn_Enum GetEffectiveDisplayInValue()
        {
            if (this.IsInsideParentType<AdvancedFilters>())
                return FilterDisplayIn_Enum.AdvancedFilters;
            return DisplayIn;
        }

        /// <summary>
        /// A filter applies to a column when it names that column, or when both are based on the
        /// same attribute.
        /// </summary>
        public bool IsFilterForColumn(IGridItem item)
        {
            if (item == null)
                return false;
            if (!string.IsNullOrEmpty(AssociatedColumn))
                return AssociatedColumn == item.InternalName;
            return IsBasedOnAttribute() && item.IsBasedOnAttribute() && Equals(AttributeBasedOn(), item.AttributeBasedOn());
        }

        public string GetIsActiveFilterCondition()
        {
            if (IsCollection)
                return "&" + VariableName + ".Count > 0";
            return "not &" + VariableName + ".IsEmpty()";
        }

        private void AppendEmptyValue(StringBuilder sb)
        {
            if (IsCollection)
                sb.AppendLine("&" + VariableName + ".Clear()");
            else if (DataType == eDBType.BOOLEAN)
                sb.AppendLine("&" + VariableName + " = False");
            else
                sb.AppendLine("&" + VariableName + ".SetEmpty()");
        }

        /// <summary>
        /// Clean-filters action: Empty blanks the filter; UseInitialValue runs the start
        /// initialization again.
        /// </summary>
        public void AppendCleanFilterCode(StringBuilder sb, CleanFiltersActionBehavior_Enum behavior)
        {
            if (behavior == CleanFiltersActionBehavior_Enum.UseInitialValue)
                AppendFilterInitializationCode(sb);
            else
                AppendEmptyValue(sb);
        }

        public void AppendFilterInitializationCode(StringBuilder sb)
        {
            AppendEmptyValue(sb);
        }

        public void AppendStartCode(StringBuilder sb)
        {
            if (!Visible)
                sb.AppendLine(GetControlNameFromId(ControlsId.TableContainer) + ".Visible = False");
        }

        /// <summary>
        /// Keeps the value the filter had, so a later change can be detected.
        /// </summary>
        public void AppendPreviousValueFilterAssignment(StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.PreviousValue) + " = &" + VariableName);
        }

        public string GetHiddenWebForm()
        {
            Dictionary<string, object> properties = GetPropertiesForAttributesSectionVariable();
            properties["visible"] = false;
            return Artech.Genexus.Common.Helpers.WebForm.Variable(VariableName, null, null, properties);
        }

        public string GetVariableInternalIdForOptionalFilter(int i)
        {
            return $"OptionalFilter_{i}";
        }

        private int GetOptionalFilterCount()
        {
            AdvancedFilters advancedFilters = Parent as AdvancedFilters;
            return advancedFilters == null ? 0 : advancedFilters.Children.Count;
        }

        /// <summary>
        /// One variable per row of the parent AdvancedFilters, holding this filter's value in
        /// that row.
        /// </summary>
        public IEnumerable<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
                variables.Add(new VariableDefAttribute(GetVariableInternalIdForOptionalFilter(i), VariableVisibilityType_Enum.Private, $"{{InternalName}}_OptionalFilter{i}", false));
            return variables;
        }

        private Variable NewTypedVariable(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);
            SetBasedOnToVariable(variable);
            return variable;
        }

        /// <summary>
        /// Declares the variable itself (unless it stands for one already defined in the object)
        /// and the helper variables its grid or advanced-filter context needs, typed like it.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (ShouldUseExistingVariable())
                yield break;

            yield return new FormVariable(NewTypedVariable(varPart), VariablesInternalId.Variable);

            GridNode gridNode = GetParent<GridNode>();
            if (this.Visible && gridNode != null && gridNode.GetAllowRuntimeColumnSelectionValue() && this.AllowRuntimeColumnSelection && gridNode.ShouldGenerateGridSettings())
            {
                Variable variable = new Variable(varPart)
                {
                    Type = eDBType.BOOLEAN,
                    Description = String.Empty
                };
                yield return new FormVariable(variable, VariablesInternalId.IsVisibleVariable);
            }

            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null && SelectedKey)
                yield return new FormVariable(NewTypedVariable(varPart), VariablesInternalId.GridKey);

            if (GenerateRowSelectionVariable)
                yield return new FormVariable(NewTypedVariable(varPart), VariablesInternalId.RowSelectionVariable);

            if (grid != null && grid.ContainsGridItemInSummary(this))
                yield return new FormVariable(NewTypedVariable(varPart), VariablesInternalId.SelectionSummaryVariable);

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
                yield return new FormVariable(NewTypedVariable(varPart), GetVariableInternalIdForOptionalFilter(i));

            // The previous value is kept only for filters of a grid that compares them (see
            // FiltersNode.AppendStartEventAfterLoadStateInitializationCode).
            if ((GetParent<FiltersNode>()?.Parent as BaseGridNode)?.ShouldGeneratePreviousValueFilters() == true)
                yield return new FormVariable(NewTypedVariable(varPart), VariablesInternalId.PreviousValue);
        }

        public KBObjectReference GetValuesDataProvider()
        {
            return GetChildByType<ControlInfoNode>()?.DataProvider;
        }

        public string GetDataProviderParameters()
        {
            return GetChildByType<ControlInfoNode>()?.Parameters?.Data ?? string.Empty;
        }

        public string GetDataProviderItemValue()
        {
            return GetChildByType<ControlInfoNode>()?.DataProviderItemValues;
        }

        public string GetDataProviderItemDescription()
        {
            return GetChildByType<ControlInfoNode>()?.DataProviderItemDescriptions;
        }

        #endregion

        #region Filter settings (IFilterAttribute)

        [NodePropertyDefinition]
        [Category("Form")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public NumericRangeType_Enum NumericRangeType
        {
            get { return GetPropertyValue<NumericRangeType_Enum>("NumericRangeType"); }
            set { SetPropertyValue("NumericRangeType", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public RangeSelectorControl_Enum RangeSelectorControl
        {
            get { return GetPropertyValue<RangeSelectorControl_Enum>("RangeSelectorControl"); }
            set { SetPropertyValue("RangeSelectorControl", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public string NumericRangeEmptyItemText
        {
            get { return GetPropertyValue<string>("NumericRangeEmptyItemText"); }
            set { SetPropertyValue("NumericRangeEmptyItemText", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public DateRangeManualInputType_Enum DateRangeManualInputType
        {
            get { return GetPropertyValue<DateRangeManualInputType_Enum>("DateRangeManualInputType"); }
            set { SetPropertyValue("DateRangeManualInputType", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public ManualInputType_Enum NumericRangeManualInputType
        {
            get { return GetPropertyValue<ManualInputType_Enum>("NumericRangeManualInputType"); }
            set { SetPropertyValue("NumericRangeManualInputType", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public bool NumericRangeIncludeEmptyItem
        {
            get { return GetPropertyValue<bool>("NumericRangeIncludeEmptyItem"); }
            set { SetPropertyValue("NumericRangeIncludeEmptyItem", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public string NumericRangeDefaultFrom
        {
            get { return GetPropertyValue<string>("NumericRangeDefaultFrom"); }
            set { SetPropertyValue("NumericRangeDefaultFrom", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public string NumericRangeDefaultTo
        {
            get { return GetPropertyValue<string>("NumericRangeDefaultTo"); }
            set { SetPropertyValue("NumericRangeDefaultTo", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public string NumericRangeSliderStep
        {
            get { return GetPropertyValue<string>("NumericRangeSliderStep"); }
            set { SetPropertyValue("NumericRangeSliderStep", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public string NumericRangeSliderMaximum
        {
            get { return GetPropertyValue<string>("NumericRangeSliderMaximum"); }
            set { SetPropertyValue("NumericRangeSliderMaximum", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public string NumericRangeSliderMinimum
        {
            get { return GetPropertyValue<string>("NumericRangeSliderMinimum"); }
            set { SetPropertyValue("NumericRangeSliderMinimum", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public KBObjectReference NumericRangeSetProvider
        {
            get { return GetPropertyValue<KBObjectReference>("NumericRangeSetProvider"); }
            set { SetPropertyValue("NumericRangeSetProvider", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public bool NumericRangeIncludeManualOption
        {
            get { return GetPropertyValue<bool>("NumericRangeIncludeManualOption"); }
            set { SetPropertyValue("NumericRangeIncludeManualOption", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public bool DateRangeEmptyItem
        {
            get { return GetPropertyValue<bool>("DateRangeEmptyItem"); }
            set { SetPropertyValue("DateRangeEmptyItem", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public string DateRangeEmptyItemText
        {
            get { return GetPropertyValue<string>("DateRangeEmptyItemText"); }
            set { SetPropertyValue("DateRangeEmptyItemText", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public bool DateRangeIncludeManualOption
        {
            get { return GetPropertyValue<bool>("DateRangeIncludeManualOption"); }
            set { SetPropertyValue("DateRangeIncludeManualOption", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public string DateRangeDefaultDateFrom
        {
            get { return GetPropertyValue<string>("DateRangeDefaultDateFrom"); }
            set { SetPropertyValue("DateRangeDefaultDateFrom", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public string DateRangeDefaultDateTo
        {
            get { return GetPropertyValue<string>("DateRangeDefaultDateTo"); }
            set { SetPropertyValue("DateRangeDefaultDateTo", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public Jalnora.SELDAZO.Common.DateTimeFilterGranularity_Enum DateTimeFilterGranularity
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.DateTimeFilterGranularity_Enum>("DateTimeFilterGranularity"); }
            set { SetPropertyValue("DateTimeFilterGranularity", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public FilterSemanticDateSet SemanticDateRangeSet
        {
            get { return GetPropertyValue<FilterSemanticDateSet>("SemanticDateRangeSet"); }
            set { SetPropertyValue("SemanticDateRangeSet", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public KBObjectReference DateRangeSetProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DateRangeSetProvider"); }
            set { SetPropertyValue("DateRangeSetProvider", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public MultipleFilterType MultipleFilterType
        {
            get { return GetPropertyValue<MultipleFilterType>("MultipleFilterType"); }
            set { SetPropertyValue("MultipleFilterType", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public bool MultipleFiltersComboAllowSearchInList
        {
            get { return GetPropertyValue<bool>("MultipleFiltersComboAllowSearchInList"); }
            set { SetPropertyValue("MultipleFiltersComboAllowSearchInList", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public bool DatePicker
        {
            get { return GetPropertyValue<bool>("DatePicker"); }
            set { SetPropertyValue("DatePicker", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public bool DisplayFlat
        {
            get { return GetPropertyValue<bool>("DisplayFlat"); }
            set { SetPropertyValue("DisplayFlat", value); }
        }

        [NodePropertyDefinition]
        [Category("Filter")]
        public KBObjectReference SetAsContextualDefaultFor
        {
            get { return GetPropertyValue<KBObjectReference>("SetAsContextualDefaultFor"); }
            set { SetPropertyValue("SetAsContextualDefaultFor", value); }
        }

        private ControlInfoNode FilterControlInfo => GetChildByType<ControlInfoNode>();

        public bool IsAdvancedFilter => this.IsInsideParentType<AdvancedFilters>();

        public bool IsDynamicControlInfo
        {
            get
            {
                ControlInfoNode controlInfo = FilterControlInfo;
                if (controlInfo == null)
                    return TypeInfo != null && Jalnora.SELDAZO.Common.Helpers.Helpers.Item.IsDynamicControlInfo(TypeInfo);
                return Jalnora.SELDAZO.Common.Helpers.Helpers.IsDynamicControlInfo(controlInfo.ControlType, controlInfo.Suggest, controlInfo.InputType);
            }
        }

        public Artech.Genexus.Common.CustomTypes.CT_GXTXVAL_type CommonControlInfoValues => FilterControlInfo?.Values;

        public string CheckControlValueVariableName => VariableName + "_CheckControlValue";

        /// <summary>
        /// Advanced filters have no caption control; ranges without a manual option show their
        /// range variable; other filters use the field itself.
        /// </summary>
        public string CaptionControlName
        {
            get
            {
                if (IsAdvancedFilter)
                    return null;
                if (Type == FilterType.DateRange && !DateRangeIncludeManualOption)
                    return "&" + GetDateRangeVariableName();
                if (Type == FilterType.NumericRange && !NumericRangeIncludeManualOption)
                    return "&" + GetNumericRangeVariableName();
                return FieldName;
            }
        }

        public string CaptionExpression
        {
            get
            {
                LanviRaControlType_Enum controlType = FilterControlInfo != null ? FilterControlInfo.ControlType : default(LanviRaControlType_Enum);
                return FilterHelper.CaptionExpression(controlType, FilterHelper.GetDescriptionValue(this), CaptionControlName, IsAdvancedFilter, Visible);
            }
        }

        public string GetDateRangeManualDefinitionOptionText() => Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Model).GetPropertyValue<string>("DateRangeManualDefinitionOptionText");

        public Artech.Genexus.Common.Objects.Attribute GetItemValue() => FilterControlInfo?.ItemValues?.GetKBObject(Model) as Artech.Genexus.Common.Objects.Attribute;

        public Artech.Genexus.Common.Objects.Attribute GetItemDescription() => FilterControlInfo?.ItemDescriptions?.GetKBObject(Model) as Artech.Genexus.Common.Objects.Attribute;

        /// <summary>
        /// Values come from the control info's data source; without control info they are the
        /// fixed values of the type.
        /// </summary>
        public ControlDataSourceFrom_Enum GetDataSourceFrom() => FilterControlInfo != null ? (ControlDataSourceFrom_Enum)FilterControlInfo.DataSourceFrom : ControlDataSourceFrom_Enum.Values;

        public bool FilterHasControlInfoValues() => FilterControlInfo?.Values != null && FilterControlInfo.Values.Data.Count > 0;

        public string GetControlInfoConditionString() => FilterControlInfo?.Conditions?.ToString() ?? string.Empty;

        public string GetInstantiatedAttributes() => FilterControlInfo?.InstantiatedAttributes?.ToString() ?? string.Empty;

        public string GetUpdateNumericRangeEventName() => "'E_UpdateNumericRange(" + VariableName + ")'";
        public string GetSliderStepVariableName() => VariableName + "_SliderStep";
        public string GetSliderMaximumVariableName() => VariableName + "_SliderMaximum";
        public string GetSliderMinimumVariableName() => VariableName + "_SliderMinimum";
        public string GetRangeSetItemVariableName() => VariableName + "_RangeSetItem";
        public string GetRangeListVariableName() => VariableName + "_RangeList";
        public string GetRangeListItemVariableName() => VariableName + "_RangeListItem";
        public string GetNumericRangeVariableName() => VariableName + "_NumericRange";
        public string GetRangeFromVariableName() => ConditionsHelper.GetFromVariable(VariableName);
        public string GetRangeToVariableName() => ConditionsHelper.GetToVariable(VariableName);
        public string GetDateRangeVariableName() => VariableName + "_DateRange";
        public string GetUpdateDateRangeEventName() => "'E_UpdateDateRange(" + VariableName + ")'";
        public string GetServerDateVariableName() => "ServerDateVariable";
        public string GeterverNowVariableName() => "ServerNowVariable";
        public string GetDateRangeManualDefinitionTableControlName() => "DateRangeFilterManualDefinitionTable_" + VariableName;
        public string GetOtherOptionTextblockControlName() => "RangeFilterOtherTextblock_" + VariableName;
        public string GetDateRangeFilterMainTableClassName() => Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Model).GetPropertyValue<string>("DateRangeFilterMainTableClass");
        public string GetRangeFromContainerControlName() => "DateRangeFrom_" + VariableName;
        public string GetRangeToContainerControlName() => "DateRangeTo_" + VariableName;
        public string GetDateRangeSeparatorText() => Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Model).GetPropertyValue<string>("DateRangeSeparatorText");
        public string GetSliderUCControlName() => VariableName + "_SliderUC";
        public string GetNumericRangeFilterMainTableControlName() => "NumericRangeFilterMainTable_" + VariableName;
        public string GetNumericRangeSeparatorControlName() => "NumericRangeSeparator_" + VariableName;
        public string GetDateRangeSeparatorClass() => Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Model).GetPropertyValue<string>("DateRangeSeparatorClass");
        public string GetDateRangeFilterMainTableControlName() => "DateRangeFilterMainTable_" + VariableName;
        public string GetDateRangeSeparatorControlName() => "DateRangeSeparator_" + VariableName;
        public string GetDateRangePickerUCControlName() => VariableName + "_DateRangePicker";
        public string GetNumericRangeFilterManualDefinitionTable() => "NumericRangeFilterManualDefinitionTable_" + VariableName;
        public string GetRangeFilterListUCControlName() => VariableName + "_RangeList";
        public string GetDateRangeFilterManualDefinitionTableClass() => Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Model).GetPropertyValue<string>("DateRangeFilterManualDefinitionTableClass");
        public string GetSELDAZOFilterValuesSDTVariableName() => "SELDAZOFilterValuesSDT";
        public string GetSELDAZOFilterValuesSDTItem() => "SELDAZOFilterValuesSDTItem";
        public string GetControlInfoDataProviderItemVariableName() => VariableName + "_DataProviderItem";
        public string GetMultipleFilterItemVariableName() => "MultipleFilterItem";
        public string GetMultipleFilterSelectedItemsCollectionVariableName() => IsCollection ? VariableName : VariableName + "_SelectedItems";
        public string GetMultipleFilterGetItemDescriptionIdVariableName() => IsCollection ? VariableName + "_Item" : VariableName;
        public string GetRangeSetDefinitionVariableName() => VariableName + "_RangeSetDefinition";
        public string GetSuggestPendingValuesVariableName() => VariableName + "_SuggestPendingValues";
        public string GetAuxVariableForValidationVariableName() => VariableName + "_AuxVariableForValidation";
        public string GetAuxVariableForCollectionValidationVariableName() => VariableName + "_AuxVariableForCollectionValidation";

        /// <summary>
        /// A date range with calendar manual input is always filtered by day.
        /// </summary>
        public Jalnora.SELDAZO.Common.DateTimeFilterGranularity_Enum GetEffectiveDateTimeFilterGranularity()
        {
            if (Type == FilterType.DateTimeRange && DateRangeIncludeManualOption && DateRangeManualInputType == DateRangeManualInputType_Enum.Calendar)
                return Jalnora.SELDAZO.Common.DateTimeFilterGranularity_Enum.Day;
            return DateTimeFilterGranularity;
        }

        /// <summary>
        /// Manually defined ranges take precedence; without any, no range is offered.
        /// </summary>
        public IEnumerable<SemanticDateRange> GetSemanticDateRanges()
        {
            FilterSemanticDateSet set = SemanticDateRangeSet;
            if (set != null && set.ManuallyDefinedRanges.Count > 0)
                return set.ManuallyDefinedRanges;
            return Enumerable.Empty<SemanticDateRange>();
        }

        public Artech.Genexus.Common.Objects.DataProvider GetColorOptionsDefinitionDataprovider() => FilterControlInfo?.ColorOptionPickerDataprovider?.GetKBObject(Model) as Artech.Genexus.Common.Objects.DataProvider;

        public string GetColorOptionsDefinitionDataproviderParameters() => FilterControlInfo?.ColorOptionPickerDataproviderParameters?.ToString() ?? string.Empty;

        IBusinessAnalysisView IFilterAttribute.BusinessAnalysisView => GetParent<BusinessAnalysisViewNode>() as IBusinessAnalysisView;
        FilterType IFilterAttribute.FilterType => Type;
        ITypedObject IFilterAttribute.TypedObject => TypeInfo;
        string IFilterAttribute.Condition => Condition?.ToString() ?? string.Empty;
        Artech.Genexus.Common.Objects.DataProvider IFilterAttribute.NumericRangeSetProvider => NumericRangeSetProvider?.GetKBObject(Model) as Artech.Genexus.Common.Objects.DataProvider;
        Artech.Genexus.Common.Objects.DataProvider IFilterAttribute.GetValuesDataProvider() => GetValuesDataProvider()?.GetKBObject(Model) as Artech.Genexus.Common.Objects.DataProvider;

        KBObject IVariableInWebForm.BasedOn => BasedOn?.GetKBObject(Model);
        string IVariableInWebForm.Name => VariableName;
        string IVariableInWebForm.CollectionUserControlName => VariableName;
        string IVariableInWebForm.Class => Theme?.ToString();
        IControlInfoProperties IVariableInWebForm.GetControlInfoProperties() => FilterControlInfo;
        IControlInfo IVariableInWebForm.ControlInfo => FilterControlInfo == null ? null : new NodeControlInfo(FilterControlInfo);
        eDBType IVariableInWebForm.GetEDBType() => DataType;

        /// <summary>
        /// The IControlInfo view of the child ControlInfo node.
        /// </summary>
        private sealed class NodeControlInfo : IControlInfo
        {
            private readonly ControlInfoNode m_Node;

            public NodeControlInfo(ControlInfoNode node)
            {
                m_Node = node;
            }

            public bool HasControlTypeNode => true;
            public LanviRaControlType_Enum ControlType => m_Node.ControlType;
            public Artech.Genexus.Common.CustomTypes.CT_GXTXVAL_type Values => m_Node.Values;
            public ControlDataSourceFrom_Enum DataSourceFrom => (ControlDataSourceFrom_Enum)m_Node.DataSourceFrom;
            public KBObjectReference ValuesDataProvider => m_Node.DataProvider;
            public bool EmptyItem => m_Node.EmptyItem;
        }

        #endregion

        string IGridItem.InternalName => base.InternalName;

        public override int GetHelpPageId()
        {
            return 19986;
        }
    }
}
