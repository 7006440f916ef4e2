/*
 * Generates the web form markup and the event and subroutine source text for a grid built from
 * attributes, variables and actions, and decides which runtime grid features apply: column
 * selection, frozen column titles and column reordering. Concrete subclasses supply the items,
 * paging, scroll, size and condition settings through abstract members. Settings and theme objects
 * come from the owning instance through casts to IGetGridSettings and IGetObjectTheme, so every
 * instance must also be an IK2BInstanceElement. The GetEffective* methods gate most output:
 * variable definitions, the LoadAvailableColumns, ApplyGridConfiguration and HideShowColumns
 * bodies, and the settings-save code emit text only for active features. These pieces share the
 * GridConfiguration, GridColumns and GridColumn names held in the constants, and they append to
 * caller-supplied StringBuilders or return strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Genexus.Common.Properties.HTMLSFL;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using ConditionsHelper = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    /// <summary>
    /// Abstract base for a grid content element. Subclasses provide the grid object element, the
    /// item collections and the raw display properties, and this class turns them into markup and
    /// generated code. GetIK2BInstance casts this object to IK2BInstanceElement with as and then
    /// dereferences the result, so a subclass that does not implement that interface fails with a
    /// NullReferenceException on most calls.
    /// </summary>
    public abstract class CommonAttributes : IK2BInstanceElementContainer, IStandardGridContent, IGridElementContent, Jalnora.SELDAZO.Common.Helpers.IRowDetailWebComponentContainer
    {
        #region Trn_Grid specific methods

        /// <summary>
        /// Returns the grid object element itself as the filter context, so the result is null
        /// whenever the subclass has no grid object element.
        /// </summary>
        public IFilterContext GetFilterContext()
        {
            return this.GetGridObjectElement();
        }

        public bool GetDisplayPageCount()
        {
            // Falls back to true when there is no grid object element.
            return GetGridObjectElement()?.GetDisplayPageCount() ?? true;
        }

        public FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
        {
            // Because && binds tighter than ||, the result is Never when not generating
            // responsive, or when the paging mode is not OnePageAtATime and the scroll bar is not
            // Form. Example: responsive output with infinite scrolling and a Form scroll bar keeps
            // the configured value, while the same grid with a non-Form scroll bar gets Never.
            return !GetIK2BInstance().IsGeneratingResponsive || GetPagingMode() != PagingModeGridValue.OnePageAtATime && GetScrollBar() != ScrollBar.Form ? FreezeColumnTitlesEnum.Never : GetFreezeColumnTitles();
        }

        /// <summary>
        /// May return null; every caller in this class guards the result with ?. or a null check
        /// and falls back to a default.
        /// </summary>
        protected abstract IGridObjectElement GetGridObjectElement();

        public string GetConditions()
        {
            // Null when there is no grid object element; callers must accept a missing condition
            // string.
            return GetGridObjectElement()?.GetConditions();
        }

        public bool GetHidePagingBarIfOnePage()
        {
            // Falls back to false when there is no grid object element.
            return GetGridObjectElement()?.GetHidePagingBarIfOnePage() ?? false;
        }

        public abstract IBaseCollection<CommonVariable> GetVariables();

        public abstract IBaseCollection<CommonAttribute> GetAttributes();

        public abstract string GetScroll();
        public abstract string GetHeight();
        public abstract string GetWidth();
        public abstract string GetPageOptions();
        public abstract string GetPagingMode();
        public abstract string GetScrollBar();
        public abstract FreezeColumnTitlesEnum GetFreezeColumnTitles();
        public abstract HorizontalScrollEnum GetHorizontalScroll();
        public abstract bool GetAllowRuntimeColumnSelection();

        public bool GetEffectiveAllowRunTimeColumnSelection()
        {
            // All three checks must hold. The property must be on, and either the output is not
            // responsive or grid settings are generated. At least one attribute or variable must
            // also be hideable. Example: the property is on, the output is responsive and grid
            // settings are off, so the result is false even when hideable columns exist.
            if(GetAllowRuntimeColumnSelection())
                if (!GetIK2BInstance().IsGeneratingResponsive || GetGenerateGridSettings())
                {
                    IEnumerable<CommonAttribute> hideableAtts;
                    IEnumerable<CommonVariable> hideableVars;
                    GetHideableColumns(out hideableAtts,  out hideableVars);
                    return hideableAtts.Any() || hideableVars.Any();
                }
            return false;
        }

        /// <summary>
        /// The raw configured value. Use GetAllowRuntimeColumnOrderCustomizationEffectiveValue for
        /// decisions, because it forces Never outside responsive generation.
        /// </summary>
        public Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue AllowRuntimeColumnOrderCustomization { get; protected set; }

        public abstract bool GetShouldGenerateNoResultsLabel();

        public bool GetUseBaseTrn()
        {
            IGrid c = GetGridObjectElement();
            // False when there is no grid object element, so no ControlBaseTable property is added
            // to the grid.
            return c?.ShouldUseBaseTrn() ?? false;
        }

        protected abstract string FormOrdersCondition { get; }
        public abstract String[] DataSelectorParameterValues { get; }
        public abstract DataSelector FormDataSelector { get; }
        protected abstract string FormCustomRender { get; }
        public abstract string BaseTrn { get; }
        public abstract string GetCode();

        public KBObjectReference DetailWebComponent { get; protected set; }
        public ObjectParametersType DetailWebComponentParameters { get; protected set; }

        public abstract bool GenerateConditionsInConditionsPart();

        public string DefineConditions()
        {
            // Combines every context condition into one condition string. ToHtml and
            // GetAbstractWebForm attach it to the grid only when
            // GenerateConditionsInConditionsPart is false.
            return ConditionsHelper.DefineConditionsForWebFormProperty(GetAllContextConditions());
        }

        public abstract IEnumerable<string> GetAllContextConditions();

        public abstract UniqueType GetUnique();

        public abstract ConditionalThemeClasses GetConditionalRowClasses();

        #endregion

        /// <summary>
        /// Cached model. It stays null until first read or explicitly set.
        /// </summary>
        private KBModel _model;

        public KBModel Model
        {
            get
            {
                // Lazily reads the model from the owning instance on first access. Once non-null
                // it is never re-read, so a value set through the setter or the constructor wins
                // over the instance's model.
                if (_model == null)
                    _model = GetIK2BInstance().Model;
                return _model;
            }
            set
            {
                _model = value;
            }
        }

        public CommonAttributes()
        {
        }

        public CommonAttributes(KBModel model)
            : this()
        {
            // Presets the cached model so that the Model getter does not consult the owning
            // instance.
            this.Model = model;
        }

        #region Const fields

        /// <summary>
        /// These constants are emitted verbatim as variable names and as structure member names in
        /// generated code, for example &amp;GridConfiguration.GridColumns and
        /// &amp;GridColumn.AttributeName. Renaming one changes every generated reference built from
        /// it.
        /// </summary>
        public const string GridConfigurationVariableName = "GridConfiguration";
        public const string GridColumnsPartKey = "GridColumns";
        public const string GridColumnPartKey = "GridColumn";
        public const string SelectedByDefaultVariableName = "SelectedByDefault";
        public const string FoundColumnPartKey = "FoundColumn";
        public const string CurrentColumnPartKey = "CurrentColumn";
        public const string AttributeNamePartKey = "AttributeName";
        public const string ColumnTitlePartKey = "ColumnTitle";
        public const string ShowAttributePartKey = "ShowAttribute";
        public const string FreezeColumnTitlesVar = "FreezeColumnTitles";

        #endregion

        #region Private Methods

        private IK2BInstance GetIK2BInstance()
        {
            // Uses an as cast followed by member access, so a non-IK2BInstanceElement subclass
            // throws a NullReferenceException here instead of an InvalidCastException.
            return (this as IK2BInstanceElement).Instance;
        }

        private IGridDisplaySettings GetIGridDisplaySettings()
        {
            // Hard casts the instance to IGetGridSettings, so this throws an InvalidCastException
            // when the instance does not implement it, unlike GetIGridSettings.
            return ((IGetGridSettings) GetIK2BInstance()).GetGridSettings<IGridDisplaySettings>(this as IK2BInstanceElement);
        }

        public IGridSettings GetIGridSettings()
        {
            // Returns null instead of throwing when either cast would fail. Callers then treat the
            // actions layout as "Left".
            return this is IK2BInstanceElement && GetIK2BInstance() is IGetGridSettings ? ((IGetGridSettings) GetIK2BInstance()).GetGridSettings<IGridSettings>(this as IK2BInstanceElement) : null;
        }

        public IGridTheme GetIGridTheme()
        {
            // Hard casts the instance to IGetObjectTheme; an instance without it throws an
            // InvalidCastException.
            return ((IGetObjectTheme) GetIK2BInstance()).GetObjectTheme<IGridTheme>(this as IK2BInstanceElement);
        }

        private IGridObjectTheme GetIGridObjectTheme()
        {
            // Same hard cast as GetIGridTheme, but asks for the object theme that supplies the
            // in-grid checkbox class.
            return ((IGetObjectTheme) GetIK2BInstance()).GetObjectTheme<IGridObjectTheme>(this as IK2BInstanceElement);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The enumeration order of IItems sets the order of grid columns, link expressions, load
        /// code and column filter sections in the generated output.
        /// </summary>
        public abstract Artech.Common.Collections.IBaseCollection<IK2BInstanceElement> IItems { get; }

        public abstract CommonActions GetRelatedActionsNode();
        public abstract CommonOrders GetRelatedOrders();
        public abstract CommonFilter GetRelatedFilter();

        public abstract int GetPageSize();

        public abstract bool ShouldGenerateOrderByUserControl();


        public abstract bool GetValueAutomaticRefresh();
        public abstract bool GetGenerateGridSettings();

        public virtual string GridName
        {
            get
            {
                // The grid name doubles as the configuration key passed to
                // SELDAZOLoadGridConfiguration and SELDAZOSaveGridConfiguration, so overriding it
                // changes which stored configuration a grid reads and writes.
                return this.GetCode();
            }
        }

        public bool GridHasAggregation()
        {
            // Only attributes are checked; variables never make this true.
            return GetAttributes().Any(ca => ca.IncludeAggregation != IncludeAggregation_Enum.None);
        }

        public void DefineVariablesInGridView(IDictionary<string, string> varDefinitions, bool shouldGenerateGridSettings, bool isGeneratingSecondaryGrid)
        {
            // The order of definitions is item variables first, then the grid configuration
            // variables, then the row detail web component variables.
            foreach (CommonVariable variable in GetVariables())
            {
                variable.DefineVariable(varDefinitions);
            }

            // Secondary grids skip the configuration variables and call
            // DefineGridConfigurationVariables with generatingForWebPanel set to true.
            if (!isGeneratingSecondaryGrid)
            {
                DefineGridConfigurationVariables(varDefinitions, true, shouldGenerateGridSettings);
            }

            // Converts the row detail variable definitions into name/definition pairs and adds
            // each one through Helper.AddVariable like the other variables.
            foreach (var rowDetailWebComponentVariable in Jalnora.SELDAZO.Common.Helpers.RowDetailWebComponentHelper.GetRowDetailWebComponentRelatedVariables(this).ConvertVariableDefinitionsToKWMDictionary())
            {
                Helper.AddVariable(varDefinitions, rowDetailWebComponentVariable.Key, rowDetailWebComponentVariable.Value);
            }
        }


        public void DefineGridConfigurationVariables(IDictionary<string, string> varDefinitions, bool generatingForWebPanel, bool shouldGenerateGridSettings)
        {
            //The SDT should be defined only if one of this function is acctive
            if (GetEffectiveAllowRunTimeColumnSelection() || GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime || GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue.Never)
            {
                Helper.AddVariable(varDefinitions, GridConfigurationVariableName, Artech.Genexus.Common.Helpers.Variables.Sdt(GridConfigurationVariableName, "SELDAZOGridConfiguration"));
            }

            // The FreezeColumnTitles boolean exists only for the Runtime mode.
            // AppendFreezeColumnTitlesInRuntime and the settings-save code read and write it under
            // the same condition.
            if (GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime)
            {
                Helper.AddVariable(varDefinitions, FreezeColumnTitlesVar, FreezeColumnTitlesVar, eDBType.BOOLEAN, 0);
            }

            // The column collection and the single column item variables are needed by the
            // LoadAvailableColumns and HideShowColumns code, which are emitted only under this
            // same condition.
            if (GetEffectiveAllowRunTimeColumnSelection())
            {
                Helper.AddVariable(varDefinitions, GridColumnsPartKey, Artech.Genexus.Common.Helpers.Variables.Sdt(GridColumnsPartKey, "SELDAZOGridColumns"));
                Helper.AddVariable(varDefinitions, GridColumnPartKey, Artech.Genexus.Common.Helpers.Variables.Sdt(GridColumnPartKey, "SELDAZOGridColumns.SELDAZOGridColumnsItem"));

                // The per-column visibility booleans are added only for web panels that generate
                // grid settings. HideShowColumnsCode sets them only when its
                // shouldGenerateGridSettings argument is true.
                if (generatingForWebPanel && shouldGenerateGridSettings)
                {
                    this.AppendGridSettingsColumnManagementVariables(varDefinitions);
                }
            }
        }

        private void AppendGridSettingsColumnManagementVariables(IDictionary<string, string> varDefinitions)
        {
            IEnumerable<CommonAttribute>  hideableAtts;
            IEnumerable<CommonVariable> hideableVars;
            // Uses the same hideable filter as HideShowColumnsCode and
            // AppendSettingsSaveCodeForRuntimeColumnSelection, so the variables defined here match
            // the names those methods assign.
            this.GetHideableColumns(out hideableAtts, out hideableVars);

            //Definimos una variable por cada atributo para que la página pueda comunicarse con el web component información sobre la visibilidad de las variables.
            //Solo se agregan los atributos que el usuario puede seleccionar en la grilla ya que son los únicos para los que se puede cambiar la visibilidad en runtime
            foreach (var att in hideableAtts)
            {
                // The name gets an explicit "&" prefix before it is passed as both the key and the
                // definition name.
                string varName = "&" + CommonAttribute.GetIsVisibleVariableNameForAttribute(att.GetAttributeName());
                Helper.AddVariable(varDefinitions, varName, Artech.Genexus.Common.Helpers.Variables.Basic(varName, String.Empty, eDBType.BOOLEAN));
            }

            //Definimos una variable por cada variable para que la página pueda comunicarse con el web component información sobre la visibilidad de las variables.
            //Solo se agregan las variables que el usuario puede seleccionar en la grilla ya que son las únicas para las que se puede cambiar la visibilidad en runtime
            foreach (var @var in hideableVars)
            {
                string varName = "&" + CommonVariable.GetIsVisibleVariableNameForVariable(@var.GetName());
                Helper.AddVariable(varDefinitions, varName, Artech.Genexus.Common.Helpers.Variables.Basic(varName, String.Empty, eDBType.BOOLEAN));
            }
        }

        public void ItemsStartCode(StringBuilder sb)
        {
            // Only items implementing IBaseItem emit start code; other items in IItems are
            // skipped.
            foreach (IBaseItem item in this.IItems.OfType<IBaseItem>())
                item.ItemStartCode(sb);
        }

        /// <summary>
        /// Defines if the grid will have an overflow menu in which to place toolbar actions.
        /// </summary>
        public bool ShouldGenerateGridOverflowMenu()
        {
            // Overflow grid actions decide the result first. Otherwise it is true when any action
            // group has the "InGrid" layout, and false when there is no actions node or no groups.
            if (GetRelatedActionsNode()?.HasOverflowGridActions() ?? false)
            {
                return true;
            }

            var actionsNode = GetRelatedActionsNode();
            return actionsNode?.GetActionGroups()?.Any(g => g.GetLayout() == "InGrid") == true;
        }

        public void ItemsLoadCode(StringBuilder sb)
        {
            // Walks IItems filtered to CommonVariable, unlike VariablesLoadCode, which walks
            // GetVariables. The two can differ if the collections hold different variables.
            foreach (CommonVariable variable in this.IItems.OfType<CommonVariable>())
                variable.ItemLoadCode(sb);
        }

        public bool HasAutolinkSecurity()
        {
            // True when at least one IBaseItem has a link that reports security.
            // LinkInitializationSecurityCode uses this to decide whether to emit anything.
            return this.IItems.OfType<IBaseItem>().Any(item => item.GetLink() != null && item.GetLink().HasSecurity());
        }

        internal void VariablesLoadCode(StringBuilder sb)
        {
            foreach (CommonVariable variable in this.GetVariables())
                variable.ItemLoadCode(sb);
        }

        public void LinkInitializationSecurityCode(StringBuilder sb)
        {
            // Emits nothing when no link needs security, so the activity list variable and the
            // authorization call appear only when used.
            if (this.HasAutolinkSecurity())
            {
                sb.AppendLine("&AutoLinksActivityList = new()");
                // Positions are 1-based and count only secured links. Example: items A (secured
                // link), B (no link) and C (secured link) get positions 1 and 2.
                int countPos = 0;
                foreach (IBaseItem item in this.IItems.OfType<IBaseItem>())
                {
                    if (item.GetLink() != null && item.GetLink().HasSecurity())
                    {
                        countPos = countPos + 1;
                        item.GetLink().AppendSecurityCheckCode(sb, countPos);
                    }
                }
                // A single authorization call checks the whole list after all entries are
                // appended, so it must stay after the loop.
                sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&AutoLinksActivityList)");
            }
        }

        public void LinkExpressions(StringBuilder sb, bool shouldGenerateGridWithoutBaseTable)
        {
            foreach (IBaseItem item in this.IItems.OfType<IBaseItem>())
            {
                if (item.GetLink() != null)
                {
                    // The column control name depends on whether the grid has a base table, so the
                    // link expression must be built with the same flag used for the grid markup.
                    string colExpr = item.GetLink().LinkExpression(item.GetGridColumnControlName(shouldGenerateGridWithoutBaseTable));
                    sb.AppendLine(colExpr);
                }
            }
        }

        /// <summary>
        /// Builds the non-layout form markup with the WebForm helpers. The nesting is an optional
        /// scroll section, then the grid section, then an optional check-all table, then the grid.
        /// They are closed in reverse order, so every Begin must keep its matching End.
        /// </summary>
        public string ToHtml(bool shouldGenerateMultiRowCheckBox, bool generateCheckAll)
        {
            StringBuilder generatedCode = new StringBuilder();

            IGridDisplaySettings displayProperties = this.GetIGridDisplaySettings();
            SELDAZOGeneralSettings generalProperties = SELDAZOGeneralSettings.Get(Model);
            IGridSettings props = GetIGridSettings();
            IGridTheme cssProperties = this.GetIGridTheme();

            // Without grid settings the actions column defaults to the left side.
            string actionsLayout = props != null ? props.ActionsLayout : "Left";

            string scroll = this.GetScroll();
            // The scroll value is resolved against the display settings' default. This flag
            // decides both the opening scroll section and its closing EndSection, so both must use
            // it.
            bool hasScroll = Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(scroll, displayProperties.Scroll);

            var sectionProperties = new Dictionary<string, object>();
            if (hasScroll)
            {
                // HEIGHT and WIDTH are added only when their resolved value is non-empty; an empty
                // value leaves the section without that property.
                if (!string.IsNullOrEmpty(Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(this.GetHeight(), displayProperties.Height)))
                    sectionProperties.Add("HEIGHT", Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(this.GetHeight(), displayProperties.Height));
                if (!string.IsNullOrEmpty(Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(this.GetWidth(), displayProperties.Width)))
                    sectionProperties.Add("WIDTH", Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(this.GetWidth(), displayProperties.Width));

                generatedCode.Append(WebForm.BeginSection(String.Empty, "Section_Scroll", sectionProperties));
            }

            generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(cssProperties.GridSection));

            // Generate the grid
            var gridProperties = new Dictionary<string, object>();
            // Client-side sorting is turned off when there is a multirow checkbox or when column
            // header sorting runs on the server. Otherwise it follows the ActivateSortablePropery
            // general setting.
            if (shouldGenerateMultiRowCheckBox || generalProperties.GetPropertyValue<bool>("GenerateColumnHeaderSortingInServer"))
                Compatibility.SetSortableProperty(gridProperties, false);
            else
                Compatibility.SetSortableProperty(gridProperties, generalProperties.GetPropertyValue<bool>("ActivateSortablePropery"));

            if (this.FormDataSelector != null)
            {
                gridProperties.Add("idDataSelector", this.FormDataSelector.Name);
                // The parameters are joined with ", ", so the values "&A" and "&B" become "&A,
                // &B". An empty array yields an empty string.
                string dataselectorParameters = String.Join(", ", this.DataSelectorParameterValues);
                gridProperties.Add("idDataSelectorParms", dataselectorParameters);
            }

            if (GetUseBaseTrn())
            {
                gridProperties.Add("ControlBaseTable", BaseTrn);
            }
            
            // The subclass's custom render is resolved against the display setting default, and
            // SflRender is set only when the result is non-empty.
            string customRender = Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(this.FormCustomRender, displayProperties.CustomRender);
            if (!string.IsNullOrEmpty(customRender))
                gridProperties.Add("SflRender", customRender);

            // With check-all, the grid is wrapped in a one-row table whose first cell holds the
            // CheckAll variable and whose second cell holds the grid. The cell, row and table are
            // closed after EndGrid.
            if (generateCheckAll)
            {
                generatedCode.Append(WebForm.BeginTable("Table_GridContainer" + this.GetCode(), generalProperties.GetPropertyValue<string>("CheckAllAndGridContainerClass")));
                generatedCode.Append(WebForm.BeginTableRow());
                generatedCode.Append(WebForm.BeginTableCell());
                generatedCode.Append(WebForm.Variable("CheckAll", generalProperties.GetPropertyValue<string>("GridCheckAllClass")));
                generatedCode.Append(WebForm.EndTableCell());

                generatedCode.Append(WebForm.BeginTableCell());
            }

            // Conditions are omitted here when they are generated in the conditions part instead,
            // so they are never defined twice.
            generatedCode.Append(WebForm.BeginGrid(this.GridName, cssProperties.Grid, this.GenerateConditionsInConditionsPart() ? null : this.DefineConditions(), this.FormOrdersCondition, null, BackColorStyle_Enum.White, displayProperties.CellSpacing, displayProperties.CellPadding, gridProperties));
            // The Selected checkbox column comes first, with a fixed width of 20 and a height of
            // 17, before any action or data column.
            if (shouldGenerateMultiRowCheckBox)
            {
                var controlInfo = new Dictionary<string, object> {
                    { "ColAutoResize", false },
                    { "ColWidth", 20 },
                    { "Height", 17 }
                };
                generatedCode.Append(WebForm.GridVariable("Selected", GetIGridObjectTheme().CheckBoxInGrid, String.Empty, true, null, controlInfo));
            }
            // The actions column is placed before the data columns for "Left" and after them for
            // "Right". Any other layout value emits no actions column in this markup.
            if(actionsLayout == "Left")
            {
                this.AppendGridActionsForm(generatedCode);
            }
            
            foreach (IStandardGridItem iItem in this.IItems.OfType<IStandardGridItem>())
            {
                // Only items used in the web panel grid contribute a column.
                if(iItem.IsUsedInWebPanelGrid())
                    generatedCode.Append(iItem.GridColumn);
            }
            if (actionsLayout == "Right")
            {
                this.AppendGridActionsForm(generatedCode);
            }           
            generatedCode.Append(WebForm.EndGrid());
            
            if (generateCheckAll)
            {
                generatedCode.Append(WebForm.EndTableCell());
                generatedCode.Append(WebForm.EndTableRow());
                generatedCode.Append(WebForm.EndTable());
            }
            generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            if (hasScroll)
                generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

            return generatedCode.ToString();
        }

        private string GetGridContainerClassesForProperty()
        {
            // The container classes combine the theme's grid section class with the horizontal
            // scroll flag and the Always freeze mode. The Runtime mode is handled by generated
            // code instead of a fixed class.
            return GridContainerClassesHelper.GetGridContainerClassesForProperty(GetIGridTheme().GridSection, this.GetHorizontalScroll() == HorizontalScrollEnum.Enable, this.GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Always);
        }

        private CommonGridGenerationHelper GetGridGenerationHelper()
        {
            // Creates a new helper on each call and returns null when there is no grid object
            // element, so callers chain with ?.
            return GetGridObjectElement() != null ? new CommonGridGenerationHelper(GetGridObjectElement()) : null;
        }

        public string GetAbstractWebForm()
        {
            // With no grid object element, every flag below falls back to false and the no-results
            // label to an empty string.
            bool generateShowNoResultsLabel = GetGridGenerationHelper()?.ShouldGenerateShowNoResultsLabel() ?? false;
            string noResultsLabel = GetGridObjectElement()?.GetNoResultsLabel() ?? string.Empty;
            bool shouldGenerateMultiRowCheckBox = GetGridGenerationHelper()?.ShouldGenerateMultirow() ?? false;
            bool skipSortableProperty = shouldGenerateMultiRowCheckBox;
            bool generateCheckAll = GetGridGenerationHelper()?.GenerateCheckAll() ?? false;
            bool shouldGenerateGridWithoutBaseTable = GetGridObjectElement()?.ShouldGenerateGridWithoutBaseTable() ?? false;

            SELDAZOGeneralSettings generalProperties = SELDAZOGeneralSettings.Get(Model);

            IGridTheme cssProperties = this.GetIGridTheme();
            IGridSettings props = GetIGridSettings();
            string actionsLayout = props != null ? props.ActionsLayout : "Left";

            Dictionary<string, object> gridProperties = new Dictionary<string, object>();
            // Grids without a base table get only a sortable property of false. They get no data
            // selector, no ControlBaseTable, and, further down, no conditions or order.
            if (!shouldGenerateGridWithoutBaseTable)
            {
                if (skipSortableProperty || generalProperties.GetPropertyValue<bool>("GenerateColumnHeaderSortingInServer"))
                    Compatibility.SetSortableProperty(gridProperties, false);
                else
                    Compatibility.SetSortableProperty(gridProperties, generalProperties.GetPropertyValue<bool>("ActivateSortablePropery"));

                if (this.FormDataSelector != null)
                {
                    // Unlike ToHtml, which passes the data selector's name, this layout path
                    // references the data selector by its key.
                    gridProperties.Add("idDataSelector", new KBObjectReference(this.FormDataSelector.Key));
                    string dataselectorParameters = String.Join(", ", this.DataSelectorParameterValues);
                    gridProperties.Add("idDataSelectorParms", dataselectorParameters);
                }
                // Also requires BaseTrn to be non-null, so a missing base transaction name adds no
                // ControlBaseTable property.
                if (GetUseBaseTrn() && BaseTrn != null)
                {
                    gridProperties.Add("ControlBaseTable", BaseTrn);
                }
            }
            else
                Compatibility.SetSortableProperty(gridProperties, false);

            StringBuilder generatedCode = new StringBuilder();
            // The outer responsive table, named by GetContainerControlName, has one row and one
            // cell for the grid. An optional no-results row is added after it before the table
            // closes.
            generatedCode.Append(WebLayoutHelper.BeginResponsiveTable(sizes: null, name: GetContainerControlName(), themeClass: GetGridContainerClassesForProperty()));
            generatedCode.Append(WebLayoutHelper.BeginTableRow());
            generatedCode.Append(WebLayoutHelper.BeginTableCell());
            // A section wraps the grid when there is a check-all box or column filters. The
            // check-all box gets its own section item, and a new item is then opened for the grid.
            if (generateCheckAll || GridContainsColumnFilters())
            {
                generatedCode.Append(WebLayoutHelper.BeginSection("Table_GridContainer" + GetCode(), generalProperties.GetPropertyValue<string>("CheckAllAndGridContainerClass")));
                generatedCode.Append(WebLayoutHelper.BeginSectionItem());
                if (generateCheckAll)
                {
                    Dictionary<string, object> controlInfo = new Dictionary<string, object>
                    {
                        { "labelPosition", "None" }
                    };
                    generatedCode.Append(WebLayoutHelper.Variable("CheckAll", generalProperties.GetPropertyValue<string>("GridCheckAllClass"), string.Empty, null, controlInfo));
                    generatedCode.Append(WebLayoutHelper.EndSectionItem());
                    generatedCode.Append(WebLayoutHelper.BeginSectionItem());
                }
            }

            // Paging sets the grid properties. OnePageAtATime sets InfiniteScrolling to 0.
            // InfiniteScrolling sets MaxRows to the page size, InfiniteScrolling to 1, and
            // ScrollBar to 1 for Form or 0 otherwise. Example: page size 10, infinite scrolling
            // and a Form scroll bar give MaxRows 10, InfiniteScrolling 1 and ScrollBar 1. Any
            // other paging mode adds none of these.
            if (GetPagingMode() == PagingModeGridValue.OnePageAtATime)
            {
                gridProperties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.Grid.PropertyNames.InfiniteScrolling, 0);
            }
            else if (GetPagingMode() == PagingModeGridValue.InfiniteScrolling)
            {
                gridProperties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.Grid.PropertyNames.MaxRows, GetPageSize());
                gridProperties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.Grid.PropertyNames.InfiniteScrolling, 1);
                if (GetScrollBar() == ScrollBar.Form)
                {
                    gridProperties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.Grid.PropertyNames.ScrollBar, 1);
                }
                else
                {
                    gridProperties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.Grid.PropertyNames.ScrollBar, 0);
                }
            }

            // Adds the unique-value property only when the subclass's unique setting calls for it,
            // as decided by UniqueHelper.
            UniqueHelper.AddUniquePropertyIfNeeded(this.GetUnique(), gridProperties);

            // Generate the grid
            generatedCode.Append(WebLayoutHelper.BeginSimpleGrid(name: this.GridName,
                themeClass: cssProperties.Grid,
                conditions: shouldGenerateGridWithoutBaseTable || this.GenerateConditionsInConditionsPart() ? null : this.DefineConditions(),
                order: shouldGenerateGridWithoutBaseTable ? null : this.FormOrdersCondition,
                properties: gridProperties));

            // The multirow checkbox column is explicitly visible and takes its column class from
            // the general settings' checkbox column class.
            if (shouldGenerateMultiRowCheckBox)
            {
                var controlInfo = new Dictionary<string, object>
                {
                    {"ColAutoResize", false},
                    {"ColWidth", 20},
                    {"Height", 17},
                    {"ColVisible", true},
                    {GridProperties.ColumnClass, generalProperties.GetPropertyValue<string>(GridProperties.CheckBoxColumnClass)}
                };
                generatedCode.Append(WebLayoutHelper.SimpleGridVariable("Selected", GetIGridObjectTheme().CheckBoxInGrid, String.Empty, null, controlInfo));
            }

            // The row detail expand column goes before the left actions and data columns when the
            // overflow menu is at the start. When it is at the end, it goes after the data and
            // right actions.
            if (generalProperties.OverflowMenuPosition == OverflowMenuPositionEnum.Start)
            {
                Jalnora.SELDAZO.Common.Helpers.RowDetailWebComponentHelper.AppendRowDetailExpandActionWebForm(this, generatedCode);
            }
                

            if (actionsLayout == "Left")
            {
                this.AppendGridActionsAbstractForm(generatedCode);
            }

            // Each data column's abstract form depends on the base table flag, so it stays
            // consistent with the grid's conditions and order.
            foreach (IStandardGridItem iItem in this.IItems.OfType<IStandardGridItem>().Where(item => item.IsUsedInWebPanelGrid()))
                generatedCode.Append(iItem.GetAbstractFormForGridColumn(shouldGenerateGridWithoutBaseTable));

            if (actionsLayout == "Right")
            {
                this.AppendGridActionsAbstractForm(generatedCode);
            }

            if (generalProperties.OverflowMenuPosition == OverflowMenuPositionEnum.End)
            {
                Jalnora.SELDAZO.Common.Helpers.RowDetailWebComponentHelper.AppendRowDetailExpandActionWebForm(this, generatedCode);
            }

            generatedCode.Append(WebLayoutHelper.EndSimpleGrid());
            // Closes the grid's section item. Column filter sections then get their own item after
            // the grid, and the wrapping section is closed. GridContainsColumnFilters must give
            // the same answer here as when the section was opened, or the markup is unbalanced.
            if (generateCheckAll || GridContainsColumnFilters())
            {
                generatedCode.Append(WebLayoutHelper.EndSectionItem());

                if (GridContainsColumnFilters())
                {
                    generatedCode.Append(WebLayoutHelper.BeginSectionItem());
                    AppendColumnFilterSections(generatedCode);
                    generatedCode.Append(WebLayoutHelper.EndSectionItem());
                }
                generatedCode.Append(WebLayoutHelper.EndSection());
            }
            generatedCode.Append(WebLayoutHelper.EndTableCell());
            generatedCode.Append(WebLayoutHelper.EndTableRow());


            // The no-results row holds a nested table with one text block showing the grid
            // element's label, or an empty string when there is no grid element.
            if (generateShowNoResultsLabel)
            {
                generatedCode.Append(WebLayoutHelper.BeginTableRow());
                generatedCode.Append(WebLayoutHelper.BeginTableCell());
                generatedCode.Append(WebLayoutHelper.BeginTable(name: "NoResultsFoundTable",
                    themeClass: "LanviRaTable_NoResultsFound"));
                generatedCode.Append(WebLayoutHelper.BeginTableRow());
                generatedCode.Append(WebLayoutHelper.BeginTableCell());
                generatedCode.Append(WebLayoutHelper.TextBlock("NoResultsFoundTextBlock",
                    "LanviRaTextBlock_NoResultsFound",
                    noResultsLabel));
                generatedCode.Append(WebLayoutHelper.EndTableCell());
                generatedCode.Append(WebLayoutHelper.EndTableRow());
                generatedCode.Append(WebLayoutHelper.EndTable());
                generatedCode.Append(WebLayoutHelper.EndTableCell());
                generatedCode.Append(WebLayoutHelper.EndTableRow());
            }

            // Closes the outer responsive table opened with GetContainerControlName.
            generatedCode.Append(WebLayoutHelper.EndTable());

            return generatedCode.ToString();
        }

        private void AppendColumnFilterSections(StringBuilder sb)
        {
            // The related filter is dereferenced without a null check. GetAbstractWebForm calls
            // this only after GridContainsColumnFilters returned true, which requires a non-null
            // filter.
            CommonFilter commonFilter = this.GetRelatedFilter();
            sb.Append(WebLayoutHelper.BeginSection(controlName: GetColumnFilterSectionsControlName()));
            // Items without column filters produce no markup. Each item with filters gets a
            // section named after that column, with each filter in its own section item.
            foreach (IStandardGridItem iItem in this.IItems.OfType<IStandardGridItem>())
            {
                IEnumerable<CommonFilterAttribute> filters = commonFilter.GetColumnFiltersForColumn(iItem);
                if (!filters.IsEmpty())
                {
                    sb.Append(WebLayoutHelper.BeginSectionItem());
                    sb.Append(WebLayoutHelper.BeginSection(controlName: GetColumnFiltersSectionControlName(iItem), className: "K2BT_GridColumnFilterSection K2BT_EditableForm"));
                    foreach (CommonFilterAttribute filter in filters)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        filter.AppendGridColumnFilterAbstractWebForm(sb);
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }
                    sb.Append(WebLayoutHelper.EndSection());
                    sb.Append(WebLayoutHelper.EndSectionItem());
                }
            }
            sb.Append(WebLayoutHelper.EndSection());
        }

        private void AppendGridActionsAbstractForm(StringBuilder sb)
        {
            // Emits nothing when there is no actions node.
            var actionsNode = GetRelatedActionsNode();
            if (actionsNode != null)
            {
                sb.Append(actionsNode.AbstractFormGridActions());
            }
        }

        private void AppendGridActionsForm(StringBuilder sb)
        {
            // Emits nothing when there is no actions node.
            var actionsNode = GetRelatedActionsNode();
            if (actionsNode != null)
            {
                sb.Append(actionsNode.FormGridActions());
            }
        }

        /// <summary>
        /// Returns hideable columns in IItems order rather than in GetAttributes or GetVariables
        /// order. The iterator runs lazily and rechecks membership with Contains each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            IEnumerable<CommonAttribute> hideableAtts;
            IEnumerable<CommonVariable> hideableVars;
            GetHideableColumns(out hideableAtts, out hideableVars);

            foreach (var ie in IItems)
            {
                if (ie is CommonAttribute && hideableAtts.Contains(ie as CommonAttribute))
                {
                    yield return ie as CommonAttribute;
                }
                else if (ie is CommonVariable && hideableVars.Contains(ie as CommonVariable))
                {
                    yield return ie as CommonVariable;
                }
            }
        }

        internal void AppendSettingsSaveCodeForRuntimeColumnSelection(StringBuilder sb)
        {
            // Stays false unless at least one hideable column produced a Case branch, so no load
            // or save is emitted for an empty column set.
            bool changed = false;
            if(GetEffectiveAllowRunTimeColumnSelection())
            {
                IEnumerable<CommonAttribute> hideableAtts;
                IEnumerable<CommonVariable> hideableVars;
                this.GetHideableColumns(out hideableAtts, out hideableVars);

                StringBuilder sbInternal = new StringBuilder();
                foreach(var att in hideableAtts)
                {
                    // Attributes are matched by their bare name and variables by their
                    // "&"-prefixed name. These are the same keys LoadAvailableColumns writes into
                    // AttributeName, so a stored column maps back to its visibility variable.
                    sbInternal.AppendLine("Case &GridColumn." + AttributeNamePartKey + " = !\"" + att.GetAttributeName() + "\"");
                    sbInternal.AppendLine("&GridColumn." + ShowAttributePartKey +" = &" + CommonAttribute.GetIsVisibleVariableNameForAttribute(att.GetAttributeName()));
                    changed = true;
                }
                foreach (var @var in hideableVars)
                {
                    sbInternal.AppendLine("Case &GridColumn." + AttributeNamePartKey + " = !\"&" + @var.GetName() + "\"");
                    sbInternal.AppendLine("&GridColumn." + ShowAttributePartKey + " = &" + CommonVariable.GetIsVisibleVariableNameForVariable(@var.GetName()));
                    changed = true;
                }
                if (changed)
                {
                    // The subroutine call rebuilds the default column list before the stored
                    // configuration is loaded and its columns are updated from the per-column
                    // visibility variables.
                    sb.AppendLine("Do 'LoadAvailableColumns'");
                    // The settings save loads and saves the configuration under GridName, the
                    // same key that ApplyGridConfiguration and HideShowColumnsCode use.
                    sb.AppendLine("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"" + this.GridName + "\", &GridConfiguration)");
                    sb.AppendLine("For &GridColumn In &GridConfiguration." + GridColumnsPartKey);
                    sb.AppendLine("Do Case");
                    sb.AppendLine(sbInternal.ToString());
                    sb.AppendLine("EndCase");
                    sb.AppendLine("EndFor");
                }
            }

            if (GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime)
            {
                // The runtime freeze flag is copied into the configuration so that it is saved
                // with the same call as the column visibility.
                sb.AppendLine($"&GridConfiguration.{FreezeColumnTitlesVar} = &{FreezeColumnTitlesVar}");
            }

            // A save call is emitted when either the column visibility or the freeze flag was
            // written to the configuration; it is skipped when neither was.
            if (changed || GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime)
            {
                sb.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + this.GridName + "\", &GridConfiguration, True)");
            }
        }

        /// <summary>
        /// Reads the stored freeze flag into the FreezeColumnTitles variable, then appends the
        /// helper's class-switching code based on it. The variable exists only when
        /// DefineGridConfigurationVariables saw the Runtime mode.
        /// </summary>
        public void AppendFreezeColumnTitlesInRuntime(StringBuilder sb)
        {
            sb.AppendLine("&" + FreezeColumnTitlesVar + " = &" + GridConfigurationVariableName + "." + FreezeColumnTitlesVar);
            GridContainerClassesHelper.AppendFreezeColumnTitlesInRuntime(sb, CommonAttributes.FreezeColumnTitlesVar, Jalnora.SELDAZO.Common.PropertyDefinitions.Grid.PropertyValues.ClassCollection);
        }

        public void GetHideableColumns(out IEnumerable<CommonAttribute> hideableAtts, out IEnumerable<CommonVariable> hideableVars)
        {
            // Both outputs are deferred LINQ queries. Every enumeration re-runs
            // ShouldGenerateRuntimeColumnSelection, and callers such as
            // GetEffectiveAllowRunTimeColumnSelection enumerate them with Any.
            hideableAtts = GetAttributes().Where(att => att.ShouldGenerateRuntimeColumnSelection());
            hideableVars = GetVariables().Where(var => var.ShouldGenerateRuntimeColumnSelection());
        }

        public string LoadAvailableColumns()
        {
            // Returns an empty string when runtime column selection is not effective, so no
            // 'LoadAvailableColumns' body content is produced.
            if (GetEffectiveAllowRunTimeColumnSelection())
            {
                StringBuilder sbIf = new StringBuilder();

                IEnumerable<CommonAttribute> hideableAtts;
                IEnumerable<CommonVariable> hideableVars;
                GetHideableColumns(out hideableAtts, out hideableVars);
                // Builds a fresh column list with attributes first and then variables. Each entry
                // holds its key, a delimited title resolved from its description, and its default
                // visibility. The finished list replaces the configuration's column collection.
                sbIf.AppendLine("&" + GridColumnsPartKey + " = new()");
                foreach (var att in hideableAtts)
                {

                    sbIf.AppendLine("&" + GridColumnPartKey + " = new()");
                    // Attribute keys are the bare attribute name, for example !"CustomerName".
                    // Variable keys get an "&" prefix, for example !"&Total". HideShowColumnsCode
                    // and the settings-save code must use the same forms.
                    sbIf.AppendLine("&" + GridColumnPartKey + "." + AttributeNamePartKey + " = !\"" +
                                    att.GetAttributeName() + "\"");
                    sbIf.AppendLine("&" + GridColumnPartKey + "." + ColumnTitlePartKey + " = " +
                                    LanviRa.Utils.DynamicDescriptionResolver.GetDescriptionValue(att.GetDescription(), this.Model).DelimitText());
                    // string.Format turns the bool into "True" or "False", which is emitted as the
                    // literal value.
                    sbIf.AppendLine(string.Format("&{0}.{1} = {2}", GridColumnPartKey, ShowAttributePartKey,
                        att.ShouldBeSelectedByDefault()));
                    sbIf.AppendLine("&" + GridColumnsPartKey + ".Add(&" + GridColumnPartKey + ")");
                }

                foreach (var @var in hideableVars)
                {
                    sbIf.AppendLine("&" + GridColumnPartKey + " = new()");
                    sbIf.AppendLine("&" + GridColumnPartKey + "." + AttributeNamePartKey + " = !\"&" +
                                    @var.GetName() + "\"");
                    sbIf.AppendLine("&" + GridColumnPartKey + "." + ColumnTitlePartKey + " =  " +
                                    LanviRa.Utils.DynamicDescriptionResolver.GetDescriptionValue(@var.GetDescription(), Model).DelimitText());
                    sbIf.AppendLine(string.Format("&{0}.{1} = {2}", GridColumnPartKey, ShowAttributePartKey,
                        @var.ShouldBeSelectedByDefault()));
                    sbIf.AppendLine("&" + GridColumnsPartKey + ".Add(&" + GridColumnPartKey + ")");
                }
                sbIf.AppendLine("&" + GridConfigurationVariableName + "." + GridColumnsPartKey + " = &" +
                                GridColumnsPartKey + " ");
                return sbIf.ToString();
            }
            return String.Empty;
        }

        public bool ShouldGenerateGridConfiguration()
        {
            // This same three-way test guards the GridConfiguration variable definition in
            // DefineGridConfigurationVariables; keep both in step.
            return (GetEffectiveAllowRunTimeColumnSelection() || GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime || GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue.Never);
        }

        public Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue GetAllowRuntimeColumnOrderCustomizationEffectiveValue()
        {
            // Column reordering is never effective outside responsive generation, whatever
            // AllowRuntimeColumnOrderCustomization holds.
            return !GetIK2BInstance().IsGeneratingResponsive ? Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue.Never : AllowRuntimeColumnOrderCustomization;
        }


        public void GenerateApplyGridConfigurationSubroutines(StringBuilder sb)
        {
            // The 'ApplyGridConfiguration' subroutine is emitted only under the same condition
            // that defines the GridConfiguration variable it reads.
            if (this.ShouldGenerateGridConfiguration())
            {
                sb.AppendLine("Sub 'ApplyGridConfiguration'");
                this.ApplyGridConfiguration(sb);
                sb.AppendLine("EndSub");

                // The 'ApplyFreezeColumnTitles' subroutine is emitted under the same Runtime check
                // that makes ApplyGridConfiguration call it, so the call always has a target.
                if (GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime)
                {
                    sb.AppendLine("Sub 'ApplyFreezeColumnTitles'");
                    AppendFreezeColumnTitlesInRuntime(sb);
                    sb.AppendLine("EndSub");
                }
            }
        }

        /// <summary>
        /// The emitted order is: build the default columns, load the stored configuration, apply
        /// frozen titles, copy the column order, then hide or show columns. The
        /// 'LoadAvailableColumns' and 'HideShowColumns' subroutines it calls must exist in the
        /// generated object whenever column selection is effective.
        /// </summary>
        public void ApplyGridConfiguration(StringBuilder result)
        {
            if (GetEffectiveAllowRunTimeColumnSelection())
            {
                result.AppendLine("Do 'LoadAvailableColumns'");
            }
            if(this.ShouldGenerateGridConfiguration())
            {
                result.AppendLine("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"" + this.GridName + "\", &GridConfiguration)");
            }

            if (GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Runtime)
            {
                result.AppendLine("Do 'ApplyFreezeColumnTitles'");
            }

            if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue.Never)
            {
                // Column order is copied from the configuration member named by
                // CommonAttribute.GridColumnsOrderPartKey into &SelectedColumnOrder.
                result.AppendLine("&SelectedColumnOrder = &GridConfiguration." + CommonAttribute.GridColumnsOrderPartKey );
            }

            if (GetEffectiveAllowRunTimeColumnSelection())
            {
                result.AppendLine("Do 'HideShowColumns'");
            }
        }

        /// <summary>
        /// Returns an empty string when column selection is not effective. Otherwise the body first
        /// makes every hideable column visible, setting its visibility variable to True when grid
        /// settings are generated. It then saves the configuration and walks the stored columns,
        /// hiding each one whose ShowAttribute is False through a Case on its key. Example: a
        /// hideable attribute Price stored with ShowAttribute False is set visible and then hidden
        /// again by its Case branch.
        /// </summary>
        public string HideShowColumnsCode(bool shouldGenerateGridSettings, bool shouldGenerateGridWithoutBaseTable)
        {
            if (GetEffectiveAllowRunTimeColumnSelection())
            {
                IEnumerable<CommonAttribute> hideableAtts;
                IEnumerable<CommonVariable> hideableVars;
                GetHideableColumns(out hideableAtts, out hideableVars);

                StringBuilder sbRuleBody = new StringBuilder();
                StringBuilder sbGridSelectedColumns = new StringBuilder();
                string gridColumnProperty;

                foreach (var att in hideableAtts)
                {
                    // Attributes are addressed through their grid column control name, which
                    // depends on the base table flag. Variables are addressed directly as &Name.
                    gridColumnProperty = att.GetGridColumnControlName(shouldGenerateGridWithoutBaseTable);
                    sbRuleBody.AppendLine(gridColumnProperty + ".Visible = True");
                    if (shouldGenerateGridSettings)
                        sbRuleBody.AppendLine("&" + CommonAttribute.GetIsVisibleVariableNameForAttribute(att.GetAttributeName()) + " = True");
                    sbGridSelectedColumns.AppendLine("Case &gridColumn." + AttributeNamePartKey + " =!\"" +
                                    att.GetAttributeName() + "\"");
                    sbGridSelectedColumns.AppendLine(gridColumnProperty + ".Visible = False");

                    if (shouldGenerateGridSettings)
                        sbGridSelectedColumns.AppendLine("&" + CommonAttribute.GetIsVisibleVariableNameForAttribute(att.GetAttributeName()) + " = False");
                }

                foreach (var @var in hideableVars)
                {
                    sbRuleBody.AppendLine("&" + @var.GetName() + ".Visible = true");
                    if (shouldGenerateGridSettings)
                        sbRuleBody.AppendLine("&" + CommonVariable.GetIsVisibleVariableNameForVariable(@var.GetName()) + " = True");

                    sbGridSelectedColumns.AppendLine("Case &gridColumn." + AttributeNamePartKey + " =!\"&" +
                                    @var.GetName() + "\"");
                    sbGridSelectedColumns.AppendLine("&" + @var.GetName() + ".Visible = False");
                    if (shouldGenerateGridSettings)
                        sbGridSelectedColumns.AppendLine("&" + CommonVariable.GetIsVisibleVariableNameForVariable(@var.GetName()) + " = False");
                }
                sbRuleBody.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname,\"" + this.GridName + "\", &GridConfiguration, False)");
                sbRuleBody.AppendLine("For &GridColumn in &GridConfiguration." + GridColumnsPartKey);
                sbRuleBody.AppendLine("If &GridColumn." + ShowAttributePartKey + " = False" );
                sbRuleBody.AppendLine("Do Case");
                sbRuleBody.AppendLine(sbGridSelectedColumns.ToString());
                sbRuleBody.AppendLine("EndCase");
                sbRuleBody.AppendLine("EndIf");
                sbRuleBody.AppendLine("EndFor");

                return sbRuleBody.ToString();
            }
            return String.Empty;
        }

        /// <summary>
        /// True when the grid has conditional row classes or any attribute or variable has a
        /// non-empty conditional cell class list. Null ConditionalCellClasses entries are skipped
        /// by the ?. check.
        /// </summary>
        private bool HasConditionalRowOrCellClasses()
        {
            return HasConditionalRowClasses() || GetAttributes().Select(att => att.ConditionalCellClasses)
                .Union(GetVariables().Select(att => att.ConditionalCellClasses))
                .Any(cls => cls?.ConditionalClasses != null && !cls.ConditionalClasses.IsEmpty());
        }

        private bool HasConditionalRowClasses()
        {
            var conditionalRowClasses = GetConditionalRowClasses();
            // False when the row class object or its list is null or empty.
            // AppendConditionalClassesGridLoadCode relies on this before dereferencing
            // GetConditionalRowClasses.
            return conditionalRowClasses?.ConditionalClasses != null && !conditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        public void AppendConditionalRowClassesInitializationCode(StringBuilder sb, bool shouldGenerateMultiRowCheckBox, bool shouldGenerateGridWithoutBaseTable)
        {
            // Column header initialization is emitted only when some conditional row or cell class
            // exists. Otherwise the headers keep their default classes.
            if (HasConditionalRowOrCellClasses())
            {
                if (shouldGenerateMultiRowCheckBox)
                {
                    // The checkbox header gets the general settings' checkbox column class,
                    // matching the class that AppendChildConditionalClassCodeForRowClass starts
                    // from on each row.
                    sb.AppendLine("&Selected.ColumnHeaderClass = StyleClass:" + SELDAZOGeneralSettings.Get(Model).GetPropertyValue<string>(GridProperties.CheckBoxColumnClass));
                }

                foreach (var attribute in GetAttributes().Where(att => att.IsUsedInWebPanelGrid()))
                {
                    attribute.AppendColumnHeaderInitialization(sb, shouldGenerateGridWithoutBaseTable);
                }

                foreach (var variable in GetVariables().Where(var => var.IsUsedInWebPanelGrid()))
                {
                    variable.AppendColumnHeaderInitialization(sb);
                }

                // Actions are initialized last and only when there is an actions node.
                GetRelatedActionsNode()?.AppendColumnHeaderInitialization(sb);
            }
        }

        public void AppendConditionalClassesGridLoadCode(StringBuilder sb, bool shouldGenerateMultiRowCheckBox, bool shouldGenerateGridWithoutBaseTable)
        {
            if (HasConditionalRowOrCellClasses())
            {
                // With row classes, each condition becomes a Case branch that applies that row
                // class to every cell. The Otherwise branch applies only the cell classes, with a
                // null row class. Without row classes, that plain cell code is emitted
                // unconditionally.
                if (HasConditionalRowClasses())
                {
                    sb.AppendLine("Do Case");
                    foreach (var conditionalRowClass in GetConditionalRowClasses().ConditionalClasses)
                    {
                        sb.AppendLine($"Case " + conditionalRowClass.Condition);
                        AppendChildConditionalClassCodeForRowClass(sb, conditionalRowClass.ClassName, shouldGenerateMultiRowCheckBox, shouldGenerateGridWithoutBaseTable);
                    }
                    sb.AppendLine("Otherwise");
                    AppendChildConditionalClassCodeForRowClass(sb, null, shouldGenerateMultiRowCheckBox, shouldGenerateGridWithoutBaseTable);
                    sb.AppendLine("EndCase");
                }
                else
                {
                    AppendChildConditionalClassCodeForRowClass(sb, null, shouldGenerateMultiRowCheckBox, shouldGenerateGridWithoutBaseTable);
                }

            }
        }
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass, bool shouldGenerateMultiRowCheckBox, bool shouldGenerateGridWithoutBaseTable)
        {
            // The checkbox column always keeps the checkbox class and appends the row class when
            // one is given. Example: "CheckCol" with row class "RowRed" emits
            // &Selected.ColumnClass = StyleClass:CheckCol + !" " + StyleClass:RowRed.
            if (shouldGenerateMultiRowCheckBox)
            {
                List<string> multirowClasses = new List<string>() { SELDAZOGeneralSettings.Get(Model).GetPropertyValue<string>(GridProperties.CheckBoxColumnClass) };
                if (!string.IsNullOrEmpty(rowClass))
                {
                    multirowClasses.Add(rowClass);
                }
                var multirowClassCode = string.Join(" + !\" \" + ", multirowClasses.Select(s => "StyleClass:" + s).ToArray());
                sb.AppendLine("&Selected.ColumnClass = " + multirowClassCode);
            }

            // The same row class is then passed to actions, grid attributes and grid variables so
            // each can combine it with its own cell classes.
            GetRelatedActionsNode()?.AppendConditionalCellClassCode(sb, rowClass);

            foreach (var attribute in GetAttributes().Where(att => att.IsUsedInWebPanelGrid()))
            {
                attribute.AppendConditionalCellClassCode(sb, rowClass, shouldGenerateGridWithoutBaseTable);
            }

            foreach (var variable in GetVariables().Where(var => var.IsUsedInWebPanelGrid()))
            {
                variable.AppendConditionalCellClassCode(sb, rowClass, shouldGenerateGridWithoutBaseTable);
            }
        }

        public void RulesCode(StringBuilder sb)
        {
            // Prompt rules are emitted only for grid variables that have a prompt; a null prompt
            // emits nothing.
            foreach (CommonVariable variable in this.GetVariables().Where(var => var.IsUsedInWebPanelGrid()))
            {
                CommonPromptInItem prompt = variable.GetPrompt();
                prompt?.RulesCode(variable.VariableName, sb);
            }

        }

        #endregion Public Methods

        #region resumen de la definicion

        public bool HasContextualHelp
        {
            // True when any IBaseItem has a non-empty contextual help value.
            get { return this.IItems.OfType<IBaseItem>().Any(item => !String.IsNullOrEmpty(item.GetContextualHelpValue())); }
        }

        #endregion
        
        #region VisualizationMethods
        
        

        public bool GridContainsColumnFilters()
        {
            // False when there is no related filter.
            return GetRelatedFilter()?.ContainsColumnFilters() ?? false;
        }

        public static string GetColumnFilterSectionsControlName()
        {
            // Fixed name of the outer section that AppendColumnFilterSections opens around all
            // per-column filter sections.
            return "ColumnFiltersSection";
        }
        public static string GetColumnFiltersSectionControlName(IStandardGridItem item)
        {
            // Each column supplies its own filter section name, so names stay unique per column.
            return item.GetColumnFiltersSectionControlName();
        }

        #endregion

        #region ContentGrid

        public Artech.Genexus.Common.Objects.Image GetButtonImage()
        {
            // The button image comes from the global settings of the owning instance's model, not
            // the Model property, so a model set through the setter is not used here.
            return GlobalSettings.GetGridViewImage(GetIK2BInstance().Model);
        }

        #endregion

        #region ContentGridElement

        /// <summary>
        /// The grid view never has security, and GetOnActiveViewSecurityCondition correspondingly
        /// returns null.
        /// </summary>
        public bool HasSecurity => false;

        public string GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        public string GetContainerControlName()
        {
            return ControlNames.GetMainGridContainer(GetCode());
        }

        public IEnumerable<string> GetControlsRelatedToGridView()
        {
            // Returns null, not an empty sequence, when there is no grid object element.
            return GetGridGenerationHelper()?.GridRelatedControls(false);
        }
        public void AppendOnActiveViewCode(StringBuilder sb)
        {
            GetGridGenerationHelper()?.AppendOnActiveViewCode(sb);
        }

        internal bool ContainsPillsInColumns()
        {
            // True when at least one column that supports pills actually has pills.
            return GetItemsWithPills().Any(i => i.HasPills());
        }

        internal IEnumerable<IDataItemWithPills> GetItemsWithPills()
        {
            // Works on Columns, so action columns are included and column order follows the
            // actions layout.
            return Columns.OfType<IDataItemWithPills>();
        }

        public IEnumerable<IStandardGridColumn> Columns
        {
            // Lists in-grid actions and action groups either before the grid items, for "Left", or
            // after them for any other layout. Union also removes duplicate references.
            get
            {
                IGridSettings props = GetIGridSettings();
                string actionsLayout = props != null ? props.ActionsLayout : "Left";

                CommonActions commonActions = GetRelatedActionsNode();
                // Actions bound to a link attribute are excluded, so only standalone in-grid
                // actions become columns.
                IEnumerable<CommonAction> inGridActions = commonActions?.GetActions().Where(action => action.GetLayout() == "InGrid" && action.LinkAttribute == null) ?? Enumerable.Empty<CommonAction>();
                IEnumerable<CommonActionGroup> inGridActionGroups = commonActions?.GetActionGroups().Where(action => action.GetLayout() == "InGrid") ?? Enumerable.Empty<CommonActionGroup>();
                // Items used in the web panel grid are cast to IStandardGridColumn, so such items
                // must implement that interface as well.
                IEnumerable<IStandardGridColumn> attributes = IItems.Where(iItem => iItem is IStandardGridItem && ((IStandardGridItem)iItem).IsUsedInWebPanelGrid()).Cast<IStandardGridColumn>();
                if (actionsLayout == "Left")
                {
                    return inGridActions.Cast<IStandardGridColumn>().Union(inGridActionGroups).Union(attributes);
                }
                return attributes.Union(inGridActions).Union(inGridActionGroups);
            }
        }

        public void AppendMethodsRelatedToGrid(StringBuilder sb)
        {
            // Appends the row detail expand action's complete event, using this grid and its
            // model.
            Jalnora.SELDAZO.Common.Helpers.RowDetailWebComponentHelper.AppendExpandActionCompleteEvent(this, sb, Model);
        }

        #endregion


        #region IRowDetailWebComponentContainer implementation

        /// <summary>
        /// Fixed control and variable names for the row detail web component. The expand action's
        /// id and name are the same string.
        /// </summary>
        string Jalnora.SELDAZO.Common.Helpers.IRowDetailWebComponentContainer.ExpandActionVariableId => "K2BT_RowDetailExpand";
        string Jalnora.SELDAZO.Common.Helpers.IRowDetailWebComponentContainer.ExpandActionVariableName => "K2BT_RowDetailExpand";
        string Jalnora.SELDAZO.Common.Helpers.IRowDetailWebComponentContainer.WebComponentName => "RowDetailWebComponent";
        string Jalnora.SELDAZO.Common.Helpers.IRowDetailWebComponentContainer.RowDetailSectionName => "RowDetailSection";
        string Jalnora.SELDAZO.Common.Helpers.IRowDetailWebComponentContainer.ExtendedGridUCControlName => "ExtendedGridUC";

        #endregion
    }
}
