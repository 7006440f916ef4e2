/*
 * Defines the designer node for one attribute placed on a web panel. The class attributes declare
 * the controls, variables and icons the node owns. Its methods offer grid commands, emit C# render
 * code for three extended control types and answer the designer's property questions: clearing,
 * checking, visibility, migration and default values. It also builds the grid column control names
 * and ids. Most grid members cast `Parent` to `BaseGridNode`, so they assume the node sits
 * directly under a grid. Render code reads its settings from the `ControlInfoNode` descendant, and
 * defaults read the framework settings held in `Configuration.SettingsProperty`.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BCNodes;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interfaces.Enums;
using Jalnora.SELDAZO.Common.ObjectDesignerInterop;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Serialization;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References.References;
using Artech.WebFormGeneratorAPI.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Interfaces;
using Artech.Packages.K2BEditors.UI;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Controls.APIObjects;
using static Jalnora.SELDAZO.Common.BaseGridColumnElement;
using static Jalnora.SELDAZO.Common.Serialization.ControlInfoSerializationUtils;
using static Jalnora.SELDAZO.Common.Serialization.WebPanelSerializationUtils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef gives a name template with an `{InternalName}` placeholder, so for a node
    // whose internal name is Price the Label template reads TextBlock_var_Price once the
    // placeholder is filled.
    [ControlDef("Label", ControlType_Enum.Javascript, ControlVisibilityType_Enum.None, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Javascript, ControlVisibilityType_Enum.None, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Javascript, ControlVisibilityType_Enum.None, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Javascript, ControlVisibilityType_Enum.None, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Javascript, ControlVisibilityType_Enum.None, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Javascript, ControlVisibilityType_Enum.None, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Javascript, ControlVisibilityType_Enum.None, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Javascript, ControlVisibilityType_Enum.None, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Javascript, ControlVisibilityType_Enum.None, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.None, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.None, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.None, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.None, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.None, "SelectionSummary_{InternalName}", true)]

    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
        InternalNameVisible = true,
        InternalNameReadonly = true,
       CaptionProperties = "Attribute",
       ImageProperties = "ElementRelativePosition: Visible:Required")]

    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        public string NoSkipAttrId
        {
            // The explicit cast throws if the property found is not an `SDProperty`; `?.` turns a
            // null lookup result into a null id.
            get { return ((SDProperty)SDProperties.GetByName(ATTRIBUTENOSKIPPROPERTY))?.Value; }
        }
        /// <summary>
        /// Code that walks grid items through `IGridItem` gets this node itself back as the
        /// attribute node.
        /// </summary>
        AttributeNode IGridItem.AttributeNode
        {
            get { return this; }
        }

        /// <summary>
        /// `new` hides the base member only to attach `ContextFullPath` to it; the value returned
        /// is the base one unchanged.
        /// </summary>
        [ContextFullPath]
        public new string ContextFullPath => base.ContextFullPath;

        /// <summary>
        /// Lazy iterator: the checks run only when the caller enumerates. Outside a `BaseGridNode`
        /// ancestor nothing is yielded, and inside one each command is offered only while its
        /// filter is missing or, for ordering, while ordering on the column title is allowed.
        /// </summary>
        public override IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (IsInsideParentType<BaseGridNode>())
            {
                if (!ColumnFilterExistsForAttribute())
                    yield return new AddColumnFilterFromAttributeCommand();

                if (!DetailedSectionFilterExistsForAttribute())
                    yield return new AddFilterFromAttributeCommand();

                if (ShouldGenerateOrderOnColumnTitle())
                    yield return new AddOrderFromAttributeCommand();
            }
        }

        #region Initialization

        public virtual void AppendInitialization(StringBuilder sb)
        {
            // The argument is the literal text `{` + INTERNAL_NAME + `}`, so the emitted line
            // keeps an internal-name placeholder to be filled later rather than the actual name.
            sb.AppendFormat(WebPanelBaseObjectNames.INITFRAMEWORKCLASSES_FORMAT, "{" + IDesignerGeneratorSettings.INTERNAL_NAME + "}");
            sb.AppendLine();
        }
        #endregion
        #region Variables
        /// <summary>
        /// Empty on purpose in this part: the attribute node adds no variables to the dictionary
        /// here.
        /// </summary>
        public virtual void AppendVariables(VariableNode.VariablesDictionary dictionary)
        {
        }

        #region Custom themes classes variables

        /// <summary>
        /// Emits one call per theme class, each ending in a newline: for node Price, class Red and
        /// condition `&amp;Price &gt; 10`, the line is the CONDITIONAL_THEME_CLASS name followed by
        /// `(&amp;Price,"Red",&amp;Price &gt; 10);`. A null list appends nothing, and an empty list
        /// appends an empty string.
        /// </summary>
        internal static void AppendCustomThemeClasses(StringBuilder sb, string nodeInternalName, List<ConditionalThemeClass> themeClasses)
        {
            if (themeClasses != null)
                sb.Append(string.Join("", themeClasses.Select(t => $"{WebPanelBaseObjectNames.CONDITIONAL_THEME_CLASS}(&{nodeInternalName},\"{t.ClassName}\",{t.Condition});\n")));
        }

        #endregion
        #endregion Variables
        #region Controls
        #region Webform generation
        /// <summary>
        /// Overridden with no body, so this node writes no webform definition of its own through
        /// this path.
        /// </summary>
        public override void GenerateNodeDefinition(BaseDesignerNode parentNode, ControlsDictionary dictionary, StringBuilder sb)
        {
        }
        #endregion Webform generation

     
        #region Output

                #region Auxiliary methods

        public Dictionary<string, string> GetAvailableConditionalColumnClasses()
        {
            // Both casts are explicit, so a settings value or class map of another runtime type
            // raises an `InvalidCastException` instead of returning null.
            return (Dictionary<string, string>)((WebPanelDesignerSettings) Configuration.SettingsProperty.Value).AvailableConditionalClasses;
        }

        #endregion Auxiliary methods

        #endregion Output
        #endregion Controls

        #region IRenderCSharpCode

        public bool IsVisible(KBModel model, RenderProperties renderProperties)
        {
            // The model and render properties are ignored; visibility is only the negation of
            // `WebFormHelper.ShouldHideItem` for this node.
            return !WebFormHelper.ShouldHideItem(this);
        }

     
    

        /// <summary>
        /// Returns an empty list unless the solution language is C# and the control type is
        /// ImageRegionSelector, ColorOptionPicker or NumberSlider. For those types it adds a marker
        /// comment line naming the object, then one entry holding the initialization code.
        /// </summary>
        public virtual List<string> GenerateRenderControlCode(RenderProperties renderProperties)
        {
            List<string> lines = new List<string>();
            if (renderProperties.Model.WorkingEnvironment.Solution.Language == eLanguage.CS)
            {
                if (this.ControlType == LanviRaControlType_Enum.ImageRegionSelector)
                {
                    // Each branch reads its settings from the child found under
                    // `ControlInfoNode.DEFAULT_NODE_NAME`, cast to `ControlInfoNode`.
                    ControlInfoNode controlInfo = (ControlInfoNode)Descendants[ControlInfoNode.DEFAULT_NODE_NAME];
                    lines.Add($"//ImageRegionSelector - {ObjRef.GetName(renderProperties.Model)}");
                    AppendDataProvider(lines, controlInfo.ImageRegionsDefinitionDataprovider, controlInfo.ImageRegionsDefinitionDataproviderParameters);
                }
                else if (this.ControlType == LanviRaControlType_Enum.ColorOptionPicker)
                {
                    ControlInfoNode controlInfo = (ControlInfoNode)Descendants[ControlInfoNode.DEFAULT_NODE_NAME];
                    lines.Add($"//ColorOptionPicker - {ObjRef.GetName(renderProperties.Model)}");
                    AppendDataProvider(lines, controlInfo.ColorOptionPickerDataprovider, controlInfo.ColorOptionPickerDataproviderParameters);
                }                    
                else if (this.ControlType == LanviRaControlType_Enum.NumberSlider)
                {
                    ControlInfoNode controlInfo = (ControlInfoNode)Descendants[ControlInfoNode.DEFAULT_NODE_NAME];
                    lines.Add($"//NumberSlider - {ObjRef.GetName(renderProperties.Model)}");
                    AppendNumberSliderInitialization(lines, renderProperties,controlInfo);
                }
                    
                
            }
            return lines;
        }

        private void AppendNumberSliderInitialization(List<string> lines, RenderProperties renderProperties, ControlInfoNode controlInfo)
        {
            StringBuilder sb = new StringBuilder();
            // Passes the slider's minimum, maximum and step, and whether its number is visible and
            // read-only, to the shared helper bound to this node's control.
            LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(sb, this.Ctrl,
                        controlInfo.NumericControlTypeMinValue,
                        controlInfo.NumericControlTypeMaxValue,
                        controlInfo.NumericControlTypeStep,
                        controlInfo.NumericSliderNumberVisible,
                        controlInfo.NumericSliderNumberReadonly);
            // The whole builder becomes one list entry, even when the helper wrote several lines
            // into it.
            lines.Add(sb.ToString());
        }

        /// <summary>
        /// Resolves the data provider's subroutine name from the provider and its parameter string,
        /// then tests `ControlType` again to pick the helper. It must be called only from the
        /// matching branch; any other control type adds an empty string entry.
        /// </summary>
        private void AppendDataProvider(List<string> lines, DataProvider dataprovider, string dataproviderParameters)
        {
            ParseableString dataProviderSubroutineName = DataProviderHelper.GetDataProviderSubroutineName(dataprovider, dataproviderParameters);
            StringBuilder sb = new StringBuilder();
            if (this.ControlType == LanviRaControlType_Enum.ImageRegionSelector)
            {
                LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(sb, this.Ctrl, dataprovider, dataProviderSubroutineName.Data);
            }                
            else if (this.ControlType == LanviRaControlType_Enum.ColorOptionPicker)
            {
                LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization(sb, this.Ctrl, dataprovider, dataProviderSubroutineName.Data);
            }
            lines.Add(sb.ToString());
        }
        #endregion IRenderCSharpCode

        #region For Designer Custom Properties
        #region CanClearProperty

        /// <summary>
        /// Only three properties refuse clearing: ApproximateInDate, ElementPosition and Required.
        /// Each returns false with the same "not permitted" message, and every other property may
        /// be cleared with an empty message.
        /// </summary>
        public void CanClearProperty(PropertyData property, KBObject relativeKbObject, out bool result, out string message)
        {
            result = true;
            message = string.Empty;

            if (property.Name == WebPanelPropertyNames.APPROXIMATEINDATE)
            {
                result = false;
                message = Resources.PropertyClearNotPermitted;
            }
            else if (property.Name == WebPanelPropertyNames.ELEMENTPOSITION)
            {
                result = false;
                message = Resources.PropertyClearNotPermitted;
            }
            else if (property.Name == WebPanelPropertyNames.REQUIRED)
            {
                result = false;
                message = Resources.PropertyClearNotPermitted;
            }
        }

        #endregion CanClearProperty

        #region CheckPropertyValue

        /// <summary>
        /// Only the description-layout property is checked. When the node's layout setting, read
        /// through `CommonHelpers.DescriptionLayout(this)` rather than from the incoming value, is
        /// on and the description view scrolls, the property is reset to "False", a message naming
        /// the node is set and result is false. The caller gets back the same property object,
        /// possibly reset.
        /// </summary>
        public PropertyData CheckPropertyValue(PropertyData property, RunTimeBehaviorPropertyData currentRunTimeProperties, IntellisensePropertiesData intellisenseProperties, KBObject relativeKbObject, bool isLoading, out string message, out bool result)
        {
            result = true;
            message = string.Empty;

            if (property.Name == CommonPropertyNames.DESCRIPTIONLAYOUT)
            {
                if (SDPropertyValueParser.GetBool(CommonHelpers.DescriptionLayout(this)) && DescriptionViewHasScrolling())
                {
                    message = WebPanelError.DESCRIPTIONVIEWCANNOTUSESCROLLING2(Name);
                    property.Value = false.ToString();
                    result = false;
                }
            }

            return property;
        }

        #endregion CheckPropertyValue

        #region EvaluateQueryProperty
        public SDPropertyInfoEnumerator EvaluateQueryProperty(QueryPropertyData property, IntellisensePropertiesData intellisenseProperties, List<ElementEvaluationData> parentalElements, ExtendedProperties extendedProperties)
        {
            // No query properties are produced for any property this node is asked about.
            return SDPropertyInfoEnumerator.Empty;
        }
        #endregion EvaluateQueryProperty

        #region EvaluatePropertyVisibility

        /// <summary>
        /// Only the description-layout property can be hidden. It stays visible when the attribute
        /// is not boolean and the run-time control type is Edit, MemoEditable or MemoCombo. For
        /// example, a character attribute shown as a combo box hides it.
        /// </summary>
        public bool IsPropertyVisible(PropertyData property, RunTimeBehaviorPropertyData currentRunTimeProperties, KBObject relativeKbObject, IntellisensePropertiesData intellisenseProperties)
        {
            bool result = true;
            if (property.Name == CommonPropertyNames.DESCRIPTIONLAYOUT)
            {
                result = !Attribute.Type.IsBoolean() && (currentRunTimeProperties.LanviRaControlTypeRunTimeValue == LanviRaControlType_Enum.Edit || currentRunTimeProperties.LanviRaControlTypeRunTimeValue == LanviRaControlType_Enum.MemoEditable || currentRunTimeProperties.LanviRaControlTypeRunTimeValue == LanviRaControlType_Enum.MemoCombo);
            }

            return result;
        }

        #endregion EvaluatePropertyVisibility

        #region ShouldMigrate

        /// <summary>
        /// The Visible property is not migrated; a warning naming the object and its type goes to
        /// the log instead, and every other property migrates.
        /// </summary>
        public bool ShouldMigrate(SDPropertyDefinition propertyDefinition, SDValidationLog validationLog)
        {
            if (propertyDefinition.Name == WebPanelPropertyNames.VISIBLE)
            {
                validationLog.AddWarning(WebPanelError.DISCONTINUED_VISIBLE_PROPERTY(ObjRef.GetNameToDisplay(), ObjRef.TypeDescriptor.NameInDataSource));
                return false;
            }
            return true;
        }

        #endregion ShouldMigrate
        #endregion For Designer Custom Properties

        #region  NodeDefaultValueUtils

        /// <summary>
        /// Maps a property name to its default, wrapped for the caller's operation mode.
        /// FilterDisplayIn and any name not listed fall through to the default label, which gives
        /// Both.
        /// </summary>
        public object GetDefaultValue(NodeDefaultValueProperties properties)
        {
            FilterSearchType_Enum filterSearchType;
            FilterSearchSelect_Enum filterSearchSelect;
            bool filterSearchSearch;
            bool filterSearchClear;
            // The search-section defaults are computed on every call, even though only the four
            // filter-search cases below use them.
            NodeDefaultValueUtils.GetSearchSectionDefaults(this, properties.GetMinimumQueryLevel(), out filterSearchType, out filterSearchSelect, out filterSearchSearch, out filterSearchClear);
            switch (properties.SDPropertyName)
            {
                case WebPanelPropertyNames.MAXLINECOUNT:
                    {
                        WebPanelDesignerSettings webPanelDesignerSettings = (WebPanelDesignerSettings)Configuration.SettingsProperty.Value;
                        if (webPanelDesignerSettings != null)
                        {
                            // The max line count comes from the framework settings and is tagged
                            // with that source; if the settings value is null, there is no
                            // default.
                            return NodeDefaultValue.Get(properties.OperationMode, labelValue: webPanelDesignerSettings.AttributeRichTextEditorMaxLineCount.ToString(), serializedValue: SDPropertyValueParser.SetInt(webPanelDesignerSettings.AttributeRichTextEditorMaxLineCount), propertiesValuesSource: PropertiesValuesSource.FrameworkSettings);
                        }
                        return null;
                    }
                case WebPanelPropertyNames.FILTERSEARCHTYPE:
                    return NodeDefaultValue.Get(properties.OperationMode, SDPropertyValueParser.SetString(filterSearchType));
                case WebPanelPropertyNames.FILTERSEARCHSELECT:
                    return NodeDefaultValue.Get(properties.OperationMode, SDPropertyValueParser.SetString(filterSearchSelect));
                case WebPanelPropertyNames.FILTERSEARCHSEARCH:
                    return NodeDefaultValue.Get(properties.OperationMode, SDPropertyValueParser.SetBool(filterSearchSearch));
                case WebPanelPropertyNames.FILTERSEARCHCLEAR:
                    return NodeDefaultValue.Get(properties.OperationMode, SDPropertyValueParser.SetBool(filterSearchClear));
                case WebPanelPropertyNames.DATAORDER:
                    // Data order defaults to "true" only in RWD execution mode, and to "false"
                    // otherwise.
                    if (RWDUtils.IsRWDExecutionMode(ExecutionMode.ExecutionMode))
                    {
                        return NodeDefaultValue.Get(properties.OperationMode, "true");
                    }
                    return NodeDefaultValue.Get(properties.OperationMode, "false");
                case Constants.FLAT_PERSONALIZATIONORDER:
                    // The personalization order is derived from sibling variable nodes, so its
                    // default changes as siblings are added.
                    return NodeDefaultValue.GetDynamicValue(properties, GetNextPersonalizationOrder(properties.GetSiblings<VariableNode>()));
                case WebPanelPropertyNames.PASSWORD:
                    // A non-password attribute gets no default; otherwise
                    // `true.ToString().ToLower()` gives "true".
                    if (!IsPassword())
                    {
                        return null;
                    }
                    return NodeDefaultValue.Get(properties.OperationMode, true.ToString().ToLower());
                case WebPanelPropertyNames.FILTERDISPLAYIN:
                default:
                    return NodeDefaultValue.Get(properties.OperationMode, SDPropertyValueParser.SetString(FilterDisplayIn_Enum.Both));
            }
        }

        /// <summary>
        /// Takes the largest `PersonalizationOrder` among the given variable nodes and asks its
        /// extension method for the following order as a string.
        /// </summary>
        private string GetNextPersonalizationOrder(IEnumerable<VariableNode> variableNodes)
        {
            return variableNodes.Max((VariableNode v) => v.PersonalizationOrder).GetNextOrderStringValue();
        }

        #endregion NodeDefaultValueUtils

        #region IGridAttributeNode

        /// <summary>
        /// Pure delegation; `Parent` must be a `BaseGridNode`, otherwise the cast throws.
        /// </summary>
        public bool ShouldGenerateNewRowSelection()
        {
            return ((BaseGridNode)Parent).ShouldGenerateNewRowSelection();
        }

        public bool ShouldGenerateGridSettings()
        {
            return ((BaseGridNode)Parent).ShouldGenerateGridSettings();
        }

        /// <summary>
        /// Ordering on the column title requires all four of these: the parent grid generates
        /// order, the attribute's data item does not relate to the empty item, and the attribute is
        /// not already used for sorting. It also needs a type that supports selection, or no row
        /// selection on the grid. For example, a selection-unsupported type in a grid with row
        /// selection gives false. A null `Attribute.KBObject` counts as not used for sorting.
        /// </summary>
        public bool ShouldGenerateOrderOnColumnTitle()
        {
            KBObjectReference reference = DataItemHelper.GetDataItemWithoutAttribute(Root<WorkPanelNode>().Level, Attribute.GetItemReference());
            bool relatesToEmptyItem = DataItemHelper.RelatesToEmptyItem(reference);
            bool usedForSorting = Attribute.KBObject != null && CommonHelpers.AttributeUsedForSorting(Attribute.KBObject.Key, Origin.Model);
            bool selectionUnsupported = EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, Origin.Model);
            return ((BaseGridNode)Parent).ShouldGenerateOrder() && !relatesToEmptyItem && !usedForSorting && (!selectionUnsupported || !((BaseGridNode)Parent).ShouldGenerateRowSelection());
        }

        public bool CanBeAddedAsColumn()
        {
            // A column is refused only when the grid filters by primary key and this attribute is
            // a primary key of the active data item.
            if (((BaseGridNode)Parent).UsePrimaryKeyAsFilter && DataItemHelper.IsPrimaryKeyAttribute(GetDataItem(), Attribute.Key))
            {
                return false;
            }
            return true;
        }
        #endregion IGridAttributeNode

        #region IDataItem
        public KBObjectReference GetDataItem()
        {
            // The active data item depends on the level of the root work panel node, not on the
            // grid.
            WorkPanelNode workPanelNode = Root<WorkPanelNode>();
            return GetActiveDataItem(workPanelNode.Level);
        }
        #endregion IDataItem

        #region IStandardGridColumn
        public string GetClassNoFormatAttValue()
        {
            // The class is the parent grid's not-normal class with the NOFORMAT suffix appended.
            return string.Concat(((BaseGridNode)Parent).GetClassNotNormalValue(), CommonAttributes.NOFORMAT);
        }
        #endregion IStandardGridColumn

        #region IStandardGridDataColumn

        public string GetGridSettingsContainerSuffix()
        {
            return ControlNames.GRIDSETTINGSCONTAINER;
        }

        public string GetGridSettingsFieldName()
        {
            GetAttName(out var attrName, out var itemName);
            // Starting value: with grid settings, DATA_COLUMN_GRIDSETTINGS_FORMAT over item and
            // attribute. Without them, DATA_COLUMN_FORMAT when the item is UNKNOWN, and the
            // grid-settings format otherwise. This value survives only if the loop below does not
            // run.
            string result = ((!((BaseGridNode)Parent).CanGenerateGridSettings) ? ((!(itemName == Constants.UNKNOWN)) ? string.Format(Constants.DATA_COLUMN_GRIDSETTINGS_FORMAT, itemName, attrName) : string.Format(Constants.DATA_COLUMN_FORMAT, attrName)) : string.Format(Constants.DATA_COLUMN_GRIDSETTINGS_FORMAT, itemName, attrName));
            GetFligFlagList(out var totalList, out var columnCount);
            // Visits indices 0 through columnCount. For example, with columnCount 2 it compares
            // indices 0, 1 and 2 against the attribute name, ignoring case, and the first match
            // yields ROW_AUTHORIZATION and stops.
            for (int i = 0; i < columnCount + 1; i++)
            {
                if (string.Compare(attrName, totalList[i], ignoreCase: true) == 0)
                {
                    result = Constants.ROW_AUTHORIZATION;
                    break;
                }
                // The match test comes first, so a match on the last index still wins. Otherwise
                // the name is rebuilt here, and without grid settings it becomes
                // DATA_COLUMN_FORMAT even when the item name is known.
                if (i == columnCount)
                {
                    if (((BaseGridNode)Parent).CanGenerateGridSettings)
                    {
                        result = string.Format(Constants.DATA_COLUMN_GRIDSETTINGS_FORMAT, itemName, attrName);
                        IGrid grid = ((BaseGridNode)Parent).FindGridFromAllNLevel();
                        DetailGridNode detailGridNode = ((Node)Parent).TryGetParentType<DetailGridNode>();
                        // Inside a detail grid whose grid uses the columns filter section, the
                        // name is built from the parent node's name instead of the item name.
                        if (grid.UseColumnsFilterSection && detailGridNode != null)
                        {
                            result = string.Format(Constants.DETAIL_COLUMN_FORMAT, ((Node)Parent).GetName(), attrName);
                        }
                    }
                    else
                    {
                        result = string.Format(Constants.DATA_COLUMN_FORMAT, attrName);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same scan as the field name above, but it yields header title ids. The grid is looked up
        /// from the `BaseGridNode` enclosing the parent grid, not from the parent itself.
        /// </summary>
        public string GetColumnHeaderTitleControlId()
        {
            GetAttName(out var attrName, out var itemName);
            string result = ((!((BaseGridNode)Parent).CanGenerateGridSettings) ? ((!(itemName == Constants.UNKNOWN)) ? string.Format(Constants.DATA_COLUMN_GRIDSETTINGS_FORMAT, itemName, attrName) : string.Format(Constants.DATA_COLUMN_FORMAT, attrName)) : string.Format(Constants.DATA_COLUMN_GRIDSETTINGS_FORMAT, itemName, attrName));
            GetFligFlagList(out var totalList, out var columnCount);
            BaseGridNode baseGridNodeParent = ((BaseGridNode)Parent).GetParentType<BaseGridNode>();
            IGrid grid = baseGridNodeParent.FindGridFromAllNLevel();
            DetailGridNode detailGridNode = ((Node)Parent).TryGetParentType<DetailGridNode>();
            for (int i = 0; i < columnCount + 1; i++)
            {
                if (string.Compare(attrName, totalList[i], ignoreCase: true) == 0)
                {
                    result = Constants.ROW_AUTHORIZATION;
                    break;
                }
                if (i == columnCount)
                {
                    bool expandColumnWidth = false;
                    // When the header renderer expands the support column width, the plain
                    // COLUMN_HEADER_TITLE_FORMAT is used even if grid settings are enabled.
                    expandColumnWidth = GridColumnHeaderRenderer.Renderer.ExpandSupportColumnWidth(baseGridNodeParent, grid, detailGridNode);
                    if (((BaseGridNode)Parent).CanGenerateGridSettings && !expandColumnWidth)
                    {
                        result = string.Format(Constants.GRIDSETTINGS_COLUMN_COLUMN_HEADER_TITLE_FORMAT, itemName, attrName);
                        // The detail grid override applies only on the grid-settings path, and it
                        // uses the parent node's name in place of the item name.
                        if (grid.UseColumnsFilterSection && detailGridNode != null)
                        {
                            result = string.Format(Constants.DETAIL_COLUMN_HEADER_TITLE_FORMAT, ((Node)Parent).GetName(), attrName);
                        }
                    }
                    else
                    {
                        result = string.Format(Constants.COLUMN_HEADER_TITLE_FORMAT, itemName, attrName);
                    }
                }
            }
            return result;
        }

        public string GetColumnHeaderTitleControlFor()
        {
            GetAttName(out var attrName, out var itemName);
            // The format depends only on whether the parent grid can generate grid settings; both
            // formats receive the item name first and the attribute name second.
            return string.Format(((BaseGridNode)Parent).CanGenerateGridSettings ? Constants.COLUMN_TEXTBLOCK_COLUMNTITLE_FORMAT : Constants.COLUMN_TEXTBLOCK_DEFAULT_COLUMNTITLE_FORMAT, itemName, attrName);
        }
        #endregion IStandardGridDataColumn
    }
}
