/*
 * Builds an "advanced filters" block that lets the user pick, row by row, which optional filter to
 * apply, and produces both its form markup and the GeneXus variables, subroutines and events that
 * drive it at run time. A concrete subclass supplies the title, the empty-state text and the child
 * items; every CommonFilterAttribute child is one selectable filter, and the number of such
 * children is also the number of filter rows. DefineVariables declares the per-row option
 * variables and the shared counters. ToHtml or ToAbstractLayout emit controls whose names must
 * match those referenced by the generated code. The show-enabled-filters subroutine is the hub
 * that the add, delete, option-click, saved-filter and initialization code all call to rebuild
 * combos and visibility.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using VariableDefinition = LanviRa.Utils.VariableDefinition;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    /// <summary>
    /// Base for the advanced-filters block; the helper accessors it uses assume the concrete
    /// subclass also implements IK2BInstanceElement and returns its filter children from GetIItems.
    /// </summary>
    public abstract class CommonAdvancedFilters : IItemContainer, ILayoutGenerator, ITabularSectionComponent
    {
        protected abstract string GetTitle();
        protected abstract string GetEmptyStateText();
        /// <summary>
        /// Every CommonFilterAttribute in this list becomes both a selectable filter option and an
        /// extra filter row; other item types are ignored by this class.
        /// </summary>
        public abstract IList<IElementRelativePositionItem> GetIItems();

        public string GetResponsiveSizesDescription() => "Advanced Filters";

        /// <summary>
        /// The "as" cast yields null if the subclass does not implement IK2BInstanceElement, so
        /// .Instance would throw; every settings lookup and model access here goes through this
        /// call.
        /// </summary>
        private IK2BInstance GetIK2BInstance() => (this as IK2BInstanceElement).Instance;

        /// <summary>
        /// Always returns a new empty list, so the block contributes no line separators of its own.
        /// </summary>
        public IEnumerable<CommonLineSeparator> GetLineSeparators() => new List<CommonLineSeparator>();

		#region Variables and Form

        /// <summary>
        /// Adds to varDefinitions every variable the generated code below reads or writes; it must
        /// run before that code is compiled, or references such as
        /// &amp;AdvancedFilter_EnabledFilters would be undefined.
        /// </summary>
        internal void DefineVariables(IDictionary<string, string> varDefinitions)
        {
            KBModel kb = GetIK2BInstance().Model;
            // Each filter declares its own per-row variables, and is told the row count so it can
            // create one copy per row.
            foreach (CommonFilterAttribute filter in this.GetCommonFilterAttributeChildren())
            {
                filter.DefineVariables(varDefinitions, GetOptionalFilterCount());

                // Enumerated-domain filters may need extra search variables; these are added
                // beside the filter's own definitions.
                var extraVariableDefinitions = ConditionsHelper.GetEnumeratedDomainStringSearchVariables(kb, filter.K2BItemName, filter.ConditionAttributes);

                foreach (VariableDefinition variableDefinition in extraVariableDefinitions)
                {
                    Helper.AddVariable(varDefinitions, variableDefinition);
                }
            }

            // One 4-digit numeric option variable per row, for example with three filters
            // AdvancedFilters_FilterOption1 to AdvancedFilters_FilterOption3; its value is 0 for
            // no selection or the 1-based index of the chosen filter.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                Dictionary<string, object> defaultValue = new Dictionary<string, object>();
                // Default ControlType property passed through to the variable definition.
                defaultValue["ControlType"] = 0;

                Helper.AddVariable(varDefinitions, GetVariableNameForFilterOption(i), Artech.Genexus.Common.Helpers.Variables.Basic(GetVariableNameForFilterOption(i), LanviRa.Utils.Variables.DefaultDescription, eDBType.NUMERIC, 4, 0, false, defaultValue));
            }

            // Holds how many rows are currently shown, from 0 up to the filter count.
            Helper.AddVariable(varDefinitions, "AdvancedFilter_EnabledFilters", Artech.Genexus.Common.Helpers.Variables.Basic("AdvancedFilter_EnabledFilters", LanviRa.Utils.Variables.DefaultDescription, eDBType.NUMERIC, 4, 0, false, null));
            // Scratch variable for passing a filter index into the generated subroutines and for
            // keeping a row's choice while its combo is rebuilt.
            Helper.AddVariable(varDefinitions, "AdvancedFilter_SelectedOption", Artech.Genexus.Common.Helpers.Variables.Basic("AdvancedFilter_SelectedOption", LanviRa.Utils.Variables.DefaultDescription, eDBType.NUMERIC, 4, 0, false, null));
        }

        #region HTML
        /// <summary>
        /// Renders the block as web-form markup: a titled group holding an optional empty-state
        /// text, one row per filter and a final add-action row. Initial visibility is not set here;
        /// the show-enabled-filters subroutine toggles it at run time.
        /// </summary>
        public string ToHtml(ItemInForm itemInForm)
        {
            var settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
            StringBuilder sb = new StringBuilder();
            sb.Append(WebForm.BeginGroup(GetGroupControlName(), settings.GetPropertyValue<string>("AdvancedFilterGroupClass"), GetTitle()));
            sb.Append(WebForm.BeginTable(GetGroupInnerTableControlName()));

            // The empty-state text block is emitted only when the subclass returns non-empty text,
            // and the generated visibility code checks the same condition so it never refers to a
            // control that was not emitted.
            if (HasEmptyStateText())
            {
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetEmptyStateTextblockControlName(), settings.GetPropertyValue<string>("AdvancedFiltersEmptyStateClass"), GetEmptyStateText()));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
            }

            // Rows are numbered from 1 so their control and variable names line up with the
            // generated event code.
            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                AppendHTMLFormForFilterRow(sb, row, settings);
            }

            AppendHTMLFormForAddButtonRow(sb, settings);

            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        /// <summary>
        /// Emits one filter row as a nested table: the delete action, the option combo, then one
        /// cell per filter holding that filter's control for row i. Only the filter matching the
        /// row's option is made visible at run time.
        /// </summary>
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, SELDAZOGeneralSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameForFilterRow(i), settings.GetPropertyValue<string>("AdvancedFilterRowClass")));
            sb.Append(WebForm.BeginTableRow());

            sb.Append(WebForm.BeginTableCell());
            KBObjectReference deleteImage = settings.GetPropertyValue<KBObjectReference>("RemoveFilterActionImage");
            // A configured image becomes a clickable image wired to the row's delete event;
            // without one a captioned button with the same name and event is used.
            if (deleteImage != null)
            {
                var properties = new Dictionary<string, object>();
                properties["alt"] = settings.GetPropertyValue<string>("RemoveFilterActionAlternateText");

                sb.Append(WebForm.Image(GetControlNameForDeleteAction(i), settings.GetPropertyValue<string>("RemoveFilterActionClass"), deleteImage.EntityKey.ToString(), GetEventNameForDeleteEvent(i), settings.GetPropertyValue<string>("RemoveFilterActionTooltip"), properties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameForDeleteAction(i), settings.GetPropertyValue<string>("RemoveFilterActionClass"), settings.GetPropertyValue<string>("RemoveFilterActionCaption"), GetEventNameForDeleteEvent(i)));
            }
            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> optionalParms = new Dictionary<string, object>();
            // Hides the combo's label so the row shows only the control itself.
            optionalParms["labelPosition"] = "None";
            sb.Append(WebForm.Variable(GetVariableNameForFilterOption(i), settings.GetPropertyValue<string>("AdvancedFilterComboClass"), null, optionalParms));
            sb.Append(WebForm.EndTableCell());

            // One cell per filter, in the same order as the option indices, so option n
            // corresponds to the n-th filter here.
            foreach (CommonFilterAttribute filter in this.GetCommonFilterAttributeChildren())
            {
                sb.Append(WebForm.BeginTableCell());
                sb.Append(filter.GenerateHTMLAdvancedFiltersControlForRow(i));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.EndTableRow());
        }

        /// <summary>
        /// Emits the row holding the add-filter action, as an image when one is configured and as a
        /// captioned button otherwise; both carry the same control name, which the visibility code
        /// hides once every row is in use.
        /// </summary>
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, SELDAZOGeneralSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            KBObjectReference addImage = settings.GetPropertyValue<KBObjectReference>("AddFilterActionImage");
            if (addImage == null)
            {
                sb.Append(WebForm.Button(GetAddActionControlName(), settings.GetPropertyValue<string>("AddFilterActionClass"), settings.GetPropertyValue<string>("AddFilterActionCaption"), GetAddFilterEventName()));
            }
            else
            {
                var properties = new Dictionary<string, object>();
                properties["alt"] = settings.GetPropertyValue<string>("AddFilterActionAlternateText");
                sb.Append(WebForm.Image(GetAddActionControlName(), settings.GetPropertyValue<string>("AddFilterActionClass"), addImage.EntityKey.ToString(), GetAddFilterEventName(), settings.GetPropertyValue<string>("AddFilterActionTooltip"), properties));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }
        #endregion

        #region Generator

        /// <summary>
        /// Abstract-layout counterpart of ToHtml. When the collapsible setting is off the content
        /// sits in a titled group; when it is on, a header row with a clickable title text block
        /// sits above the content, and the toggle event and initialization code switch the inner
        /// table's visibility and the header classes.
        /// </summary>
        public string ToAbstractLayout(ItemInForm itemInForm)
        {
            var settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
            StringBuilder sb = new StringBuilder();
            
            if (!settings.GetPropertyValue<bool>("GenerateCollapsibleAdvancedFilters"))
            {
                sb.Append(WebLayoutHelper.BeginGroup(GetGroupControlName(), settings.GetPropertyValue<string>("AdvancedFilterGroupClass"), GetTitle()));
                AppendAdvancedFiltersContent(settings, sb);
                sb.Append(WebLayoutHelper.EndGroup());
            }
            else
            {
                // Outer container table whose first row is the header section and whose second row
                // holds the filter content.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetContainerTableControlName()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetHeaderSectionControlName(), GetOpenHeaderSectionClass()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> properties = new Dictionary<string, object>();
                // Clicking the header text fires the toggle event generated by
                // GenerateToggleFilterSectionEvent.
                properties["Event"] = GetToggleSectionEventName();
                sb.Append(WebLayoutHelper.TextBlock(GetHeaderTextblockControlName(), GetOpenHeaderTextblockClass(), GetTitle(), properties));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                AppendAdvancedFiltersContent(settings, sb);

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Shared by both layout branches; the inner table name it uses is the control that the
        /// collapsing code shows and hides.
        /// </summary>
        private void AppendAdvancedFiltersContent(SELDAZOGeneralSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetGroupInnerTableControlName()));
            
            if (HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(GetEmptyStateTextblockControlName(), settings.GetPropertyValue<string>("AdvancedFiltersEmptyStateClass"), GetEmptyStateText()));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                AppendFilterRow(sb, row, settings);
            }

            AppendAddButtonRow(sb, settings);

            sb.Append(WebLayoutHelper.EndTable());
        }

        /// <summary>
        /// Layout version of a filter row; unlike the HTML variant, the image's event, alternate
        /// text and tooltip are passed through the properties dictionary under "eventGX", "alt" and
        /// "title".
        /// </summary>
        private void AppendFilterRow(StringBuilder sb, int i, SELDAZOGeneralSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameForFilterRow(i), settings.GetPropertyValue<string>("AdvancedFilterRowClass")));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            KBObjectReference deleteImage = settings.GetPropertyValue<KBObjectReference>("RemoveFilterActionImage");
            if (deleteImage != null)
            {
                var properties = new Dictionary<string, object>();
                
                properties["eventGX"] =  GetEventNameForDeleteEvent(i);
                properties["alt"] = settings.GetPropertyValue<string>("RemoveFilterActionAlternateText");
                properties["title"] =settings.GetPropertyValue<string>("RemoveFilterActionTooltip");

                sb.Append(WebLayoutHelper.Image(GetControlNameForDeleteAction(i), settings.GetPropertyValue<string>("RemoveFilterActionClass"), deleteImage.EntityKey.ToString(), properties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameForDeleteAction(i), settings.GetPropertyValue<string>("RemoveFilterActionClass"), settings.GetPropertyValue<string>("RemoveFilterActionCaption"), GetEventNameForDeleteEvent(i)));
            }
            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> optionalParms = new Dictionary<string, object>();
            optionalParms["labelPosition"] = "None";
            // Passes an empty string and null in the positions that are left unset in this call.
            sb.Append(WebLayoutHelper.Variable(GetVariableNameForFilterOption(i), settings.GetPropertyValue<string>("AdvancedFilterComboClass"), string.Empty, null, optionalParms));
            sb.Append(WebLayoutHelper.EndTableCell());

            // Filter cells follow the same order as the option indices used by the generated Case
            // statements.
            foreach (CommonFilterAttribute filter in GetCommonFilterAttributeChildren())
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(filter.GenerateAdvancedFiltersControlForRow(i));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        /// <summary>
        /// Layout version of the add-action row; with an image the click event goes through the
        /// "eventGX" property, otherwise it is the button's own event argument.
        /// </summary>
        private void AppendAddButtonRow(StringBuilder sb, SELDAZOGeneralSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            KBObjectReference addImage = settings.GetPropertyValue<KBObjectReference>("AddFilterActionImage");
            if (addImage == null)
            {
                sb.Append(WebLayoutHelper.Button(GetAddActionControlName(), settings.GetPropertyValue<string>("AddFilterActionClass"), settings.GetPropertyValue<string>("AddFilterActionCaption"), GetAddFilterEventName()));
            }
            else
            {
                var properties = new Dictionary<string, object>();
                properties["alt"] = settings.GetPropertyValue<string>("AddFilterActionAlternateText");
                properties["title"] =settings.GetPropertyValue<string>("AddFilterActionTooltip");
                properties["eventGX"] = GetAddFilterEventName();

                sb.Append(WebLayoutHelper.Image(GetAddActionControlName(), settings.GetPropertyValue<string>("AddFilterActionClass"), addImage.EntityKey.ToString(), properties));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }
        #endregion
        #endregion

		#region Subroutines and Events

		/// <summary>
		/// Generates the central subroutine that every add, delete, option-click, saved-filter and
		/// initialization path calls. It first rebuilds each row's combo, then sets row visibility
		/// from the enabled count, then shows only the selected filter's variable in each row; the
		/// combos must be settled before the per-row variable visibility reads the option values.
		/// </summary>
		public void GenerateShowEnabledFiltersSubroutine(StringBuilder sb)
        {
            CommonFilterAttribute[] filters = GetCommonFilterAttributeChildren().ToArray();

            sb.AppendLine(string.Format("Sub {0}", GetShowEnabledFiltersEventName()));

            AppendFilterOptionVariableInitialization(sb, filters);

            AppendFilterRowVisibilityInitialization(sb);

            AppendFilterVariableVisibilityInitialization(sb, filters);

            sb.AppendLine("EndSub");
        }

        /// <summary>
        /// Rebuilds every row's option combo so a filter chosen in an earlier row cannot be chosen
        /// again in a later one. For each row the current value is saved in
        /// &amp;AdvancedFilter_SelectedOption, the combo is cleared and refilled with item 0 plus
        /// each filter index not taken above, and the saved value is restored only if no earlier
        /// row holds it, otherwise reset to 0.
        /// </summary>
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, CommonFilterAttribute[] optionalFilters)
        {
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
            string emptyItemText = settings.GetPropertyValue<string>("AdvancedFilterComboEmptyItemText");

            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                // Must be saved before Clear(), which removes the items that the value refers to.
                sb.AppendLine("&AdvancedFilter_SelectedOption = &" + GetVariableNameForFilterOption(row));

                sb.AppendLine("&" + GetVariableNameForFilterOption(row) + ".Clear()");
                // Item 0 is the "no filter chosen" entry; its caption comes from the general
                // settings.
                sb.AppendLine("&" + GetVariableNameForFilterOption(row) + ".AddItem(0, \"" + emptyItemText + "\")");

                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    // Row 1 has no earlier rows, so all filters are offered without a condition.
                    if (row != 1)
                    {
                        var conditions = new string[row - 1];

                        for (int j = 1; j < row; j++)
                        {
                            // For example, in row 3 filter index 2 is offered only under "If
                            // &AdvancedFilters_FilterOption1 <> 2 and
                            // &AdvancedFilters_FilterOption2 <> 2".
                            conditions[j - 1] = $"&{GetVariableNameForFilterOption(j)} <> {i + 1}";
                        }

                        sb.AppendLine("If " + string.Join(" and ", conditions));
                    }

                    // The item caption is the filter's resolved description, delimited as a
                    // literal in the generated code.
                    sb.AppendLine($"&{GetVariableNameForFilterOption(row)}.AddItem({i + 1}, {(DynamicDescriptionResolver.GetDescriptionValue(optionalFilters[i].GetDescription(), GetIK2BInstance().Model)).DelimitText()})");

                    if (row != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // Restores the saved choice only if no earlier row now holds the same value; for
                // row 2 the test is "&AdvancedFilters_FilterOption1 <>
                // &AdvancedFilter_SelectedOption", and otherwise the row falls back to 0.
                if (row != 1)
                {
                    var conditions = new string[row - 1];

                    for (int i = 1; i < row; i++)
                    {
                        conditions[i - 1] = "&" + GetVariableNameForFilterOption(i) + " <> &AdvancedFilter_SelectedOption";
                    }

                    sb.AppendLine("If " + string.Join(" and ", conditions));
                }

                sb.AppendLine("&" + GetVariableNameForFilterOption(row) + " = &AdvancedFilter_SelectedOption");

                if (row != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + GetVariableNameForFilterOption(row) + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        /// <summary>
        /// Emits a Case for every possible enabled count from 0 to N, including 0. With N = 2 and
        /// count 1: the empty-state text is hidden, row 1 is visible, row 2 is hidden and the add
        /// action stays visible because 2 != 1; at count 2 the add action is hidden.
        /// </summary>
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", "AdvancedFilter_EnabledFilters", i));

                if (HasEmptyStateText())
                {
                    // C# formats the bool as True or False, which is written straight into the
                    // generated assignment.
                    sb.AppendLine(GetEmptyStateTextblockControlName() + ".Visible = " + (i == 0));
                }

                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(GetControlNameForFilterRow(j) + ".Visible = " + (j <= i));
                }
                
                sb.AppendLine(GetAddActionControlName() + ".Visible = " + (GetOptionalFilterCount() != i));
            }

            sb.AppendLine("EndCase");
        }

        /// <summary>
        /// For each row, first hides every filter's variable for that row, then a Case on the row's
        /// option shows only the chosen filter's variable; option 0 matches no Case, so the row
        /// shows only its combo.
        /// </summary>
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb,
            CommonFilterAttribute[] optionalFilters)
        {
            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                foreach (CommonFilterAttribute filter in optionalFilters)
                {
                    sb.AppendLine("&" + filter.GetVariableNameForOptionalFilterRow(row) + ".Visible = False");
                }

                sb.AppendLine("Do Case");

                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    var filter = optionalFilters[i];

                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameForFilterOption(row), i + 1));

                    // The chosen filter's combo or radio items are rebuilt before it is made
                    // visible, so dynamic values are refreshed each time the subroutine runs.
                    AppendRefreshFilterDynamicContent(filter, row, sb);
                    
                    sb.AppendLine("&" + filter.GetVariableNameForOptionalFilterRow(row) + ".Visible = True");
                }

                sb.AppendLine("EndCase");
            }
        }

        /// <summary>
        /// Regenerates the item list of a combo-box or radio-button filter for one row, keeping its
        /// current value. The value is parked in the filter's main variable, the row variable is
        /// cleared and refilled from the configured source, then restored; other control types, or
        /// a null control info, produce no code.
        /// </summary>
        private void AppendRefreshFilterDynamicContent(CommonFilterAttribute var, int row, StringBuilder sb)
        {
            var pi = var.GetControlInfo();

            if (pi != null)
            {
                if (pi.ControlType == LanviRaControlType_Enum.ComboBox ||
                    pi.ControlType == LanviRaControlType_Enum.RadioButton)
                {
                    sb.AppendLine("&" + var.K2BItemName + " = &" + var.GetVariableNameForOptionalFilterRow(row));
                    sb.AppendLine("&" + var.GetVariableNameForOptionalFilterRow(row) + ".Clear()");

                    // Adds a null-valued first item with the configured caption only when the
                    // control info asks for an empty item.
                    if (pi.EmptyItem == true)
                    {
                        sb.AppendLine("&" + var.GetVariableNameForOptionalFilterRow(row) + ".AddItem(nullvalue(&" +
                                     var.GetVariableNameForOptionalFilterRow(row) + "), " +
                                     pi.EmptyItemText.DelimitText() + ")");
                    }

                    switch (pi.DataSourceFrom)
                    {
                        // Values and descriptions come from attributes read in a For Each,
                        // optionally ordered by the description attribute and filtered by the
                        // configured conditions.
                        case ControlDataSourceFrom_Enum.ControlInfoAttributes:
                            Attribute itemValues = pi.GetItemValuesAttribute();
                            Attribute itemDescriptions = pi.GetItemDescriptionsAttribute();

                            sb.AppendLine("For Each");

                            if (pi.SortDescriptions)
                            {
                                sb.AppendLine("order " + itemDescriptions.Name);
                            }

                            sb.AppendConditionsInForEach(ConditionsHelper.GetConditionList(pi.Conditions?.Data));
                            
                            // Non-string descriptions are converted with ToString() because item
                            // captions are text.
                            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescriptions.Type))
                            {
                                sb.AppendLine("&" + var.GetVariableNameForOptionalFilterRow(row) + ".AddItem(" +
                                              itemValues.Name + "," + itemDescriptions.Name + ")");
                            }
                            else
                            {
                                sb.AppendLine("&" + var.GetVariableNameForOptionalFilterRow(row) + ".AddItem(" +
                                              itemValues.Name + "," + itemDescriptions.Name + ".ToString())");
                            }
                            sb.AppendLine("EndFor");
                            break;

                        // Values come from iterating a data provider's output; the description
                        // field's type is read from the output SDT structure so the same
                        // string-or-ToString choice can be made.
                        case ControlDataSourceFrom_Enum.DataProvider:
                            DataProvider values = var.GetValuesDataProvider();
                            string valuesItemVarName = var.GetDataProviderItemVariableName();
                            string valuesField = var.GetDataProviderItemValue();
                            string descriptionField = var.GetDataProviderItemDescription();
                            Artech.Genexus.Common.Parts.SDT.SDTItem descriptionAttributeObj =
                                (values.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(GetIK2BInstance().Model) as SDT)
                                .SDTStructure.Root.GetItem(descriptionField) as Artech.Genexus.Common.Parts.SDT.SDTItem;

                            sb.AppendLine($"For &{valuesItemVarName} in {values.QualifiedName}({var.GetDataProviderParameters()})");

                            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttributeObj.Type))
                            {
                                sb.AppendLine("&" + var.GetVariableNameForOptionalFilterRow(row) + ".AddItem(&" +
                                              valuesItemVarName + "." + valuesField + ",&" + valuesItemVarName + "." +
                                              descriptionField + ")");
                            }
                            else
                            {
                                sb.AppendLine("&" + var.GetVariableNameForOptionalFilterRow(row) + ".AddItem(&" +
                                              valuesItemVarName + "." + valuesField + ",&" + valuesItemVarName + "." +
                                              descriptionField + ".ToString())");
                            }

                            sb.AppendLine("EndFor");
                            break;
                    }

                    // Restores the value parked at the start; if it is no longer among the items
                    // the row shows whatever the control does with an unmatched value.
                    sb.AppendLine("&" + var.GetVariableNameForOptionalFilterRow(row) + " = &" + var.K2BItemName);
                }
            }
        }

        /// <summary>
        /// Generates the add-filter event: for each count i below N it moves to i + 1 and resets
        /// the newly revealed row's option to 0 and its filter variables to empty (booleans to
        /// False). A count already at N or above is clamped to N. With N = 2 and count 1, the count
        /// becomes 2 and row 2 is cleared.
        /// </summary>
        public void GenerateAddFilterEvent(StringBuilder sb)
        {
            sb.AppendLine(string.Format("Event {0}", GetAddFilterEventName()));

            int numberFilterRows = GetOptionalFilterCount();

            sb.AppendLine("Do Case");

            for (int i = 0; i < numberFilterRows; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", "AdvancedFilter_EnabledFilters", i));
                sb.AppendLine(string.Format("&{0} = {1}", "AdvancedFilter_EnabledFilters", i + 1));

                sb.AppendLine(string.Format("&{0} = 0", GetVariableNameForFilterOption(i + 1)));

                foreach (CommonFilterAttribute filter in this.GetCommonFilterAttributeChildren())
                {
                    // Boolean variables are set to False explicitly; all other types use
                    // SetEmpty().
                    if (filter.TypeInfo.Type == eDBType.BOOLEAN)
                    {
                        sb.AppendLine(string.Format("&{0} = False", filter.GetVariableNameForOptionalFilterRow(i + 1)));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", filter.GetVariableNameForOptionalFilterRow(i + 1)));
                    }
                }
            }

            sb.AppendLine(string.Format("Case &{0} >= {1}", "AdvancedFilter_EnabledFilters", numberFilterRows));
            sb.AppendLine(string.Format("&{0} = {1}", "AdvancedFilter_EnabledFilters", numberFilterRows));

            sb.AppendLine("EndCase");

            // Refreshes combos and visibility so the new row appears with its options filtered.
            sb.AppendLine(string.Format("Do {0}", GetShowEnabledFiltersEventName()));

            sb.AppendLine("EndEvent");
        }

        /// <summary>
        /// Generates a subroutine that opens one more row pre-filled with a known filter and value.
        /// The caller must set &amp;AdvancedFilter_SelectedOption to the filter's 1-based index
        /// beforehand; the filter's main variable supplies the value copied into the new row.
        /// </summary>
        public void GenerateAddSavedFilterSubroutine(StringBuilder sb)
        {
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);

            sb.AppendLine("Sub " + GetAddSavedFilterSubroutineName());

            // When the block is collapsible and starts collapsed, it is expanded so the restored
            // filter is visible.
            if (settings.GetPropertyValue<bool>("GenerateCollapsibleAdvancedFilters") &&
                settings.GetPropertyValue<CollapsibleAdvancedFiltersStartState_Enum>("CollapsibleAdvancedFiltersStartState") == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
            {
                sb.AppendLine(GetGroupInnerTableControlName() + ".Visible = True");
                sb.AppendLine(GetHeaderSectionControlName() + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetHeaderTextblockControlName() + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
            }

            int numberFilterRows = GetOptionalFilterCount();

            sb.AppendLine("Do Case");

            for (int i = 0; i < numberFilterRows; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", "AdvancedFilter_EnabledFilters", i));
                sb.AppendLine(string.Format("&{0} = {1}", "AdvancedFilter_EnabledFilters", i + 1));

                // The new row's option is the passed index instead of 0 as in the add event.
                sb.AppendLine("&" + GetVariableNameForFilterOption(i + 1) + " = &AdvancedFilter_SelectedOption");

                foreach (CommonFilterAttribute filter in this.GetCommonFilterAttributeChildren())
                {
                    if (filter.TypeInfo.Type == eDBType.BOOLEAN)
                    {
                        sb.AppendLine("&" + filter.GetVariableNameForOptionalFilterRow(i + 1) + " = False");
                    }
                    else
                    {
                        sb.AppendLine("&" + filter.GetVariableNameForOptionalFilterRow(i + 1) + ".SetEmpty()");
                    }
                }

                sb.AppendLine("Do Case");
                int typeCount = 1;
                // typeCount follows the filter order, so Case n copies the n-th filter's main
                // variable into its row-(i + 1) variable; for example with SelectedOption 2 the
                // second filter's value is copied.
                foreach (CommonFilterAttribute filter in this.GetCommonFilterAttributeChildren())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", "AdvancedFilter_SelectedOption", typeCount));
                    sb.AppendLine("&" + filter.GetVariableNameForOptionalFilterRow(i + 1) + " = &" + filter.K2BItemName);

                    typeCount++;
                }

                sb.AppendLine("EndCase");
            }

            // With every row already in use the count is clamped to N and no row is filled.
            sb.AppendLine(string.Format("Case &{0} >= {1}", "AdvancedFilter_EnabledFilters", numberFilterRows));
            sb.AppendLine(string.Format("&{0} = {1}", "AdvancedFilter_EnabledFilters", numberFilterRows));

            sb.AppendLine("EndCase");

            sb.AppendLine("Do " + GetShowEnabledFiltersEventName());

            sb.AppendLine("EndSub");
        }

        /// <summary>
        /// Emits one delete event per row, from 1 to N.
        /// </summary>
        public void GenerateDeleteFilterRowEvents(bool automaticRefresh, StringBuilder sb)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                GenerateDeleteFilterRowEvent(automaticRefresh, i, sb);
            }
        }

        /// <summary>
        /// Generates the delete event for one row: the enabled count drops by one, rows below move
        /// up one place, the last row is cleared, the block is refreshed and the grid goes back to
        /// its first page.
        /// </summary>
        public void GenerateDeleteFilterRowEvent(bool automaticRefresh, int row, StringBuilder sb)
        {
            sb.AppendLine(string.Format("Event {0}", GetEventNameForDeleteEvent(row)));

            sb.AppendLine(string.Format("&{0} -= 1", "AdvancedFilter_EnabledFilters"));

            int numberFilterRows = GetOptionalFilterCount();

            // For example with N = 3 and row 1: row 1 takes row 2's option and values, row 2 takes
            // row 3's; deleting row N skips this loop and only clears row N.
            for (int i = row; i < numberFilterRows; i++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameForFilterOption(i), GetVariableNameForFilterOption(i + 1)));

                foreach (CommonFilterAttribute filter in this.GetCommonFilterAttributeChildren())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", filter.GetVariableNameForOptionalFilterRow(i), filter.GetVariableNameForOptionalFilterRow(i + 1)));
                }
            }

            // The last row is emptied after the shift so its old contents do not linger as a
            // duplicate.
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameForFilterOption(numberFilterRows)));

            foreach (CommonFilterAttribute filter in this.GetCommonFilterAttributeChildren())
            {
                if (filter.TypeInfo.Type == eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Format("&{0} = False", filter.GetVariableNameForOptionalFilterRow(numberFilterRows)));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", filter.GetVariableNameForOptionalFilterRow(numberFilterRows)));
                }
            }

            sb.AppendLine(string.Format("Do {0}", GetShowEnabledFiltersEventName()));
            // Paging resets because the filter set changed; this assumes the host defines
            // &CurrentPage and a control named Grid.
            sb.AppendLine(string.Format("&{0} = 1", "CurrentPage"));
            sb.AppendLine("Grid.FirstPage()");

            sb.AppendLine("EndEvent");
        }

        /// <summary>
        /// Emits one click event per row's option combo, each of which simply reruns the
        /// show-enabled-filters subroutine.
        /// </summary>
        public void GenerateFilterOptionClickEvents(StringBuilder sb)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                GenerateFilterOptionClickEvent(sb, i);
            }
        }

        /// <summary>
        /// Changing one row's choice must rebuild later rows' combos, which exclude it, and switch
        /// which filter variable is shown.
        /// </summary>
        private void GenerateFilterOptionClickEvent(StringBuilder sb, int row)
        {
            sb.AppendLine(string.Format("Event {0}", GetFilterOptionClickEvent(row)));

            sb.AppendLine(string.Format("Do {0}", GetShowEnabledFiltersEventName()));

            sb.AppendLine("EndEvent");
        }

        /// <summary>
        /// Returns start-up code: no rows enabled, the block refreshed, the section collapsed
        /// unless the start state is Open, then every row option set to 0.
        /// </summary>
        public string GenerateAdvancedFiltersInitialization()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine();

            sb.AppendLine("&AdvancedFilter_EnabledFilters = 0");

            sb.AppendLine("Do " + GetShowEnabledFiltersEventName());

            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);

            // Any start state other than Open starts collapsed here, while the saved-filter
            // subroutine expands only for Collapsed.
            if (settings.GetPropertyValue<bool>("GenerateCollapsibleAdvancedFilters") &&
                settings.GetPropertyValue<CollapsibleAdvancedFiltersStartState_Enum>("CollapsibleAdvancedFiltersStartState") != CollapsibleAdvancedFiltersStartState_Enum.Open)
            {
                sb.AppendLine(GetGroupInnerTableControlName() + ".Visible = False");
                sb.AppendLine(GetHeaderSectionControlName() + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(GetHeaderTextblockControlName() + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("&" + GetVariableNameForFilterOption(i) + " = 0");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns code that moves row values into the filters' main variables before the grid
        /// loads. All main variables are cleared first, then for each row the Case on its option
        /// copies that row's variable into the chosen filter's main variable, and finally each
        /// filter adds its own refresh code.
        /// </summary>
        public string GenerateAdvancedFiltersGridRefreshCode()
        {
            StringBuilder sb = new StringBuilder();

            CommonFilterAttribute[] optionalFilters = this.GetCommonFilterAttributeChildren().ToArray();

            for (int i = 0; i < optionalFilters.Length; i++)
            {
                CommonFilterAttribute filter = optionalFilters[i];

                if (filter.TypeInfo.Type == eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Format("&{0} = False", filter.K2BItemName));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", filter.K2BItemName));
                }
            }

            // Filters not chosen in any row keep their cleared value; if two rows held the same
            // option the later row would win, though the combos exclude options already taken by
            // earlier rows.
            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                sb.AppendLine("Do Case");

                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    CommonFilterAttribute filter = optionalFilters[i];

                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameForFilterOption(row), i + 1));

                    sb.AppendLine(string.Format("&{0} = &{1}", filter.K2BItemName, filter.GetVariableNameForOptionalFilterRow(row)));
                }

                sb.AppendLine("EndCase");
            }

            foreach (CommonFilterAttribute filter in optionalFilters)
            {
                filter.AppendGridRefreshCode(sb);
            }

            return sb.ToString();
        }

		/// <summary>
		/// Appends code that, for each filter whose main variable is not empty, opens a row for it
		/// through the saved-filter subroutine, passing its 1-based index in
		/// &amp;AdvancedFilter_SelectedOption.
		/// </summary>
		public void AppendAdvancedFiltersAfterFilterValueChangeCode(StringBuilder sb)
        {
            var optionalFilters = this.GetCommonFilterAttributeChildren().ToArray();

            for (int i = 0; i < optionalFilters.Length; i++)
            {
                var filter = optionalFilters[i];

                sb.AppendLine(string.Format("If not &{0}.IsEmpty()", filter.K2BItemName));

                sb.AppendLine(string.Format("&{0} = {1}", "AdvancedFilter_SelectedOption", i + 1));

                sb.AppendLine(string.Format("Do {0}", GetAddSavedFilterSubroutineName()));

                sb.AppendLine("EndIf");
            }
        }

        /// <summary>
        /// Emits the header toggle event only when collapsible filters are enabled; otherwise the
        /// header text block it targets is not generated.
        /// </summary>
        public void GenerateToggleFilterSectionEvent(StringBuilder sb)
        {
            if( SELDAZOGeneralSettings.Get(this.GetIK2BInstance().Model).GetPropertyValue<bool>("GenerateCollapsibleAdvancedFilters"))
            {
                sb.AppendLine("Event " + GetToggleSectionEventName());
                // Visibility of the inner table is the state: open hides it and applies the closed
                // classes, closed shows it and applies the open classes.
                sb.AppendLine("If " + GetGroupInnerTableControlName() + ".Visible = True");
                sb.AppendLine(GetGroupInnerTableControlName() + ".Visible = False");
                sb.AppendLine(GetHeaderSectionControlName() + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(GetHeaderTextblockControlName() + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
                sb.AppendLine("Else");
                sb.AppendLine(GetGroupInnerTableControlName() + ".Visible = True");
                sb.AppendLine(GetHeaderSectionControlName() + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetHeaderTextblockControlName() + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");
                sb.AppendLine("EndEvent");
            }
        }

        /// <summary>
        /// Style class names used as literals by the header toggle, initialization and saved-filter
        /// code.
        /// </summary>
        private string GetClosedHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorClose";
        }

        private string GetClosedHeaderSectionClass()
        {
            return "Section_LineSeparatorClose";
        }

        private string GetOpenHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorOpen";
        }

        private string GetOpenHeaderSectionClass()
        {
            return "Section_LineSeparatorOpen";
        }

		#endregion

        #region Controls

        private string GetContainerTableControlName()
        {
            return "AdvancedFilters_ContainerTable";
        }

        private string GetHeaderSectionControlName()
        {
            return "AdvancedFilters_HeaderSection";
        }

        private string GetHeaderTextblockControlName()
        {
            return "AdvancedFilters_HeaderTextblock";
        }

        private string GetEmptyStateTextblockControlName()
        {
            return "AdvancedFilters_EmptyStateTextblock";
        }

        private string GetGroupInnerTableControlName()
        {
            return "AdvancedFilters_GroupInnerTable";
        }

        /// <summary>
        /// Event names are wrapped in single quotes as user-defined GeneXus events.
        /// </summary>
        private string GetToggleSectionEventName()
        {
            return "'E_AdvancedFilter_ToggleSection'";
        }

        private string GetGroupControlName()
        {
            return "AdvancedFilters_ContainerGroup";
        }

        /// <summary>
        /// Row number i is appended directly, so rows give AdvancedFilters_FilterOption1,
        /// AdvancedFilters_FilterOption2 and so on.
        /// </summary>
        private string GetVariableNameForFilterOption(int i)
        {
            return string.Format("AdvancedFilters_FilterOption{0}", i);
        }

        private string GetControlNameForDeleteAction(int i)
        {
            return string.Format("AdvancedFilters_DeleteAction{0}", i);
        }

        private string GetEventNameForDeleteEvent(int i)
        {
            return string.Format("'E_AdvancedFilters_DeleteRow{0}'", i);
        }

        private string GetControlNameForFilterRow(int i)
        {
            return string.Format("AdvancedFilters_AdvancedFilterRow{0}", i);
        }

        private string GetAddFilterEventName()
        {
            return "'E_AdvancedFilter_AddFilter'";
        }

        private string GetAddActionControlName()
        {
            return "AdvancedFilter_AddAction";
        }

        private string GetShowEnabledFiltersEventName()
        {
            return "'E_AdvancedFilter_ShowEnabledFilters'";
        }

		/// <summary>
		/// Names the Click event of a row's option variable rather than of a separate control.
		/// </summary>
		private string GetFilterOptionClickEvent(int row)
        {
            return string.Format("&AdvancedFilters_FilterOption{0}.Click", row);
        }

        private string GetAddSavedFilterSubroutineName()
        {
            return "'E_AdvancedFilters_AddSavedFilter'";
        }
        #endregion

        #region Public Helpers

        /// <summary>
        /// Counts CommonFilterAttribute children; this is both the number of filters and the number
        /// of rows, so 0 filters means no rows and an add action hidden from the start.
        /// </summary>
        public int GetOptionalFilterCount()
        {
            return this.GetIItems().Count(element => element is CommonFilterAttribute);
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Both renderings and the visibility code check this before touching the empty-state text
        /// block.
        /// </summary>
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(GetEmptyStateText());
        }

        /// <summary>
        /// Keeps GetIItems order, which fixes the 1-based option index of each filter throughout
        /// the generated code.
        /// </summary>
        private IEnumerable<CommonFilterAttribute> GetCommonFilterAttributeChildren()
        {
            return this.GetIItems().Where(e => e is CommonFilterAttribute).Cast<CommonFilterAttribute>();
        }
        #endregion
    }
}
