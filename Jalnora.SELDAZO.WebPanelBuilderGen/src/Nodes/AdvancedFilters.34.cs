/*
 * Generates an advanced-filters block for a web panel grid. The block is a set of numbered rows,
 * and in each row the user picks one of this node's child filter variables from a combo and then
 * edits that filter's per-row variable. The row count equals the number of children. For each row
 * the node declares a combo variable, a row container, a delete action and two events, and it
 * emits both the form markup (classic table form or responsive layout) and the event and
 * subroutine source. Runtime state lives in generated variables: EnabledFilters counts the shown
 * rows, SelectedOption holds a scratch option index, and FilterOption_i holds row i's chosen
 * option (0 for none). The Add, delete, saved-filter and combo-click code all finish by running
 * ShowEnabledFilters, which rebuilds combo items and visibility from that state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Fixed members that every instance declares. Each name pattern keeps the {InternalName}
    // placeholder, so the node's internal name prefixes the generated control, variable and event
    // names. Per-row members (row containers, delete actions, FilterOption_i variables, delete and
    // click events) are not listed here because their count depends on the children.
    // GetDynamicControls, GetDynamicVariables and GetDynamicMethods add them instead.
    [NodeDefinitionAttribute("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters"
        , typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDefAttribute("HeaderTextblock", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PublicEditable,
        "{InternalName}_HeaderTextblock", true)]
    [ControlDefAttribute("HeaderSection", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PublicEditable,
        "{InternalName}_HeaderSection", true)]
    [ControlDefAttribute("Group", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PublicEditable,
        "{InternalName}_ContainerGroup", true)]
    [ControlDefAttribute("GroupInnerTable", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PublicEditable,
        "{InternalName}_GroupInnerTable", true)]
    [ControlDefAttribute("ContainerTable", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PublicEditable,
        "{InternalName}_ContainerTable", true)]
    [ControlDefAttribute("AddAction", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PublicEditable,
        "{InternalName}_AddAction", true)]
    [ControlDefAttribute("EmptyStateTextblock", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PublicEditable,
        "{InternalName}_EmptyStateTextblock", true)]
    [VariableDefAttribute("EnabledFilters", VariableVisibilityType_Enum.PublicEditable,
        "{InternalName}_EnabledFilters", true)]
    [VariableDefAttribute("SelectedOption", VariableVisibilityType_Enum.PublicEditable,
        "{InternalName}_SelectedOption", true)]
    [MethodDefAttribute("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicEditable,
        "'E_{InternalName}_ToggleSection'", true)]
    [MethodDefAttribute("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicEditable,
        "'E_{InternalName}_AddFilter'", true)]
    [MethodDefAttribute("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicEditable,
        "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDefAttribute("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicEditable,
        "'E_{InternalName}_AddSavedFilter'", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator,
        IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator,
        IVariablesGenerator, IWebFormGenerator
    {
        // Caption of the group in the non-collapsible layouts. When it is unset, GetDefaultValue
        // supplies AdvancedFiltersTitle from the web panel designer settings.
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolverAttribute(null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text shown while no filter row is enabled. When it is null or empty, HasEmptyStateText
        // is false and neither the empty-state textblock nor its visibility lines are generated.
        // Its default comes from the settings through GetDefaultValue.
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolverAttribute(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        #region INodeGetDefaultValue Members

        // Supplies defaults for Title and EmptyStateText from the web panel designer settings. The
        // return value tells whether a default exists: an unknown property name, or a settings
        // value that is null, gives false with value set to null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
                    break;
                case "EmptyStateText":
                    value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
                    break;
                default:
                    value = null;
                    break;
            }
            return value != null;
        }

        #endregion

        #region Validation

        // Rejects the node unless the root web form uses Smooth UX and the enclosing grid is not
        // an SDT grid. The checks run in that order and return at the first failure, so each call
        // adds at most one error.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #endregion


        #region IDynamicVariablesGenerator Members

        // Declares one combo variable per filter row, numbered from 1, with the internal id
        // FilterOption_i. With three children this gives FilterOption_1 to FilterOption_3, the
        // same ids that GetVariables and the code generators resolve later.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> advFiltersContainerChildren = new Collection<VariableDefAttribute>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                advFiltersContainerChildren.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i),
                    VariableVisibilityType_Enum.PublicEditable, this.GetVariableNamePatternForFilterOption(i), true));
            }

            return advFiltersContainerChildren;
        }

        #endregion

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Variables are produced only when the node has children. With no children the block
            // has no rows, and nothing is emitted.
            if (this.Children.Count > 0)
            {
                yield return new FormVariable(
                    new Variable(varPart)
                    {
                        Type = eDBType.NUMERIC
                    }, "EnabledFilters");

                yield return new FormVariable(
                    new Variable(varPart)
                    {
                        Type = eDBType.NUMERIC
                    }, "SelectedOption");

                // Each row's combo is numeric because it holds either a 1-based option index or 0
                // for no option.
                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    Variable filterOption = new Variable(varPart);
                    filterOption.Type = eDBType.NUMERIC;
                    filterOption.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(filterOption, this.GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        #endregion

        #region IMethodsGenerator/IDynamicMethodsGenerator Members

        // Declares two events per row: the delete event bound to the row's delete action, and the
        // Click event of the row's combo. GetMethod matches their internal ids to choose the
        // generator.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> retDynMethods = new Collection<MethodDefAttribute>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                retDynMethods.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event,
                    MethodVisibilityType_Enum.PublicEditable, this.GetEventNamePatternForDeleteEvent(i), true));
                retDynMethods.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), MethodType_Enum.Event,
                    MethodVisibilityType_Enum.PublicEditable, this.GetEventNamePatternForClickEvent(i), true));
            }

            return retDynMethods;
        }

        // Resolves the per-row events by rebuilding each row's internal ids and comparing them
        // with the requested one. A DeleteRow_i match generates the delete code for that row. A
        // FilterOption{i}_Click match for any row gives the same ShowEnabledFilters call. Any
        // other method, including the fixed ones from the class attributes, goes to the base
        // implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == this.GetEventInternalIdForDeleteEvent(i))
                {
                    return this.GenerateDeleteFilterRowEvent(i);
                }
                if (method.InternalId == this.GetEventInternalIdForClickEvent(i))
                {
                    return this.GenerateFilterOptionClickEvent();
                }
            }
            return base.GetMethod(method);
        }

        // None of the generated methods takes extra parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are not kept for these methods.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        // Emits code that turns the row state into values on the real filter variables before the
        // grid is refreshed. First every filter variable is reset: Boolean-based ones to False,
        // all others to empty. Then, for each row, a Do Case on that row's combo copies the row's
        // per-filter variable into the chosen filter's variable.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            // Taken once as an array so that the case value j + 1 follows child order in every
            // row's Do Case.
            VariableNode[] optionalFilterVars = this.GetChildrenByType<VariableNode>().ToArray();

            foreach (VariableNode v in optionalFilterVars)
            {
                if (v.BasedOn != null && v.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                {
                    sb.AppendLine("&" + v.GetEffectiveVariableName() + " = False");
                }
                else
                {
                    sb.AppendLine("&" + v.GetEffectiveVariableName() + ".SetEmpty()");
                }
            }

            // Case values are option positions. With options A and B in child order,
            // FilterOption_1 = 2 copies B's row-1 variable into B. A combo at 0 matches no case,
            // so that row sets no filter.
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");

                for (int j = 0; j < optionalFilterVars.Length; j++)
                {
                    VariableNode v = optionalFilterVars[j];

                    // Child order gives the 1-based option index, the same numbering that
                    // AppendFilterOptionVariableInitialization uses for combo items.
                    sb.AppendLine(String.Format("Case &{0} = {1}",
                        this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine("&" + v.GetEffectiveVariableName() + " = &" +
                        v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits the starting state of the block, only when it has children. No rows are enabled,
        // ShowEnabledFilters runs to apply that, the collapsible section may be closed, and every
        // row's combo is set to 0.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

                WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // In collapsible mode, any start state other than Open hides the inner table and
                // switches both header classes to the closed names, the same lines as the closing
                // branch of GenerateToggleSectionEvent.
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    CollapsibleAdvancedFiltersStartState_Enum startState = settings.CollapsibleAdvancedFiltersStartState;
                    if (startState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                    {
                        sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                        sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
                        sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
                    }
                }

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    // Every combo starts at 0 (no option), so the next ShowEnabledFilters run
                    // shows no per-row filter variable in any row.
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // Restores saved filter values. For each option whose filter variable is not empty, it
        // stores the option's 1-based index in SelectedOption and runs AddSavedAdvancedFilter,
        // which opens a new row for that option. With options A, B and C where only B and C hold
        // values, two rows are added, B first and then C, in child order.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilterVars = this.GetChildrenByType<VariableNode>().ToArray();

            for (int i = 0; i < optionalFilterVars.Length; i++)
            {
                VariableNode v = optionalFilterVars[i];
                sb.AppendLine("If not &" + v.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Body of the ShowEnabledFilters subroutine. The combo step must come first because it can
        // reset a row's combo to 0, and the variable-visibility step reads the combos. Row
        // visibility depends only on EnabledFilters. Returns null when there are no children, so
        // no body is generated.
        [BaseDesignerNodeMethodImplementerAttribute("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.Children.Count > 0)
            {
                VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
                StringBuilder sb = new StringBuilder();

                AppendFilterOptionVariableInitialization(sb, optionalFilters);

                AppendFilterRowVisibilityInitialization(sb);

                AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

                return sb.ToString();
            }
            return null;
        }

        // For each row b, rebuilds the combo's items so that an option taken by an earlier row is
        // not offered, then restores the row's previous choice if it is still allowed. The old
        // value is saved in SelectedOption before Clear and assigned back afterwards, so
        // SelectedOption is overwritten once per row.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            string selectedOption = this.GetVariableNameFromId("SelectedOption");

            //b contains the control indexes, begins with 1
            for (int b = 1; b <= this.GetOptionalFilterCount(); b++)
            {
                string filterOption = this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(b));

                sb.AppendLine("&" + selectedOption + " = &" + filterOption);
                sb.AppendLine("&" + filterOption + ".Clear()");
                // Item 0 is the empty choice, captioned from the settings. Real options use
                // indexes starting at 1.
                sb.AppendLine("&" + filterOption + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int c = 0; c < optionalFilters.Length; c++)
                {
                    //Options already chosen in previous rows are not offered again
                    if (b != 1)
                    {
                        // One condition per earlier row. For row 3 and option index 2, the guard
                        // requires both row 1's and row 2's combo variables to differ from 2, so
                        // row 3 offers option 2 only if neither holds it.
                        string[] comparisonConditions = new string[b - 1];
                        for (int d = 1; d < b; d++)
                        {
                            comparisonConditions[d - 1] = String.Format("&{0} <> {1}",
                                this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(d)), c + 1);
                        }
                        sb.AppendLine("If " + String.Join(" and ", comparisonConditions));
                    }
                    // The item key is the 1-based option index and the caption is the filter
                    // variable's Description. For rows after the first, this line sits inside the
                    // If guard above.
                    sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", filterOption, c + 1, optionalFilters[c].Description));
                    if (b != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // Row 1 has no earlier rows, so its old choice is always restored. A later row
                // keeps its old choice only if no earlier row now holds the same value; otherwise
                // it falls back to 0. For example, if the user switches row 1 to option 2 while
                // row 2 holds 2, row 2 becomes 0.
                if (b == 1)
                {
                    sb.AppendLine("&" + filterOption + " = &" + selectedOption);
                }
                else
                {
                    string[] innerRestrictions = new string[b - 1];
                    for (int a = 1; a < b; a++)
                    {
                        innerRestrictions[a - 1] = "&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(a)) + " <> &" + selectedOption;
                    }
                    sb.AppendLine("If " + String.Join(" and ", innerRestrictions));
                    sb.AppendLine("&" + filterOption + " = &" + selectedOption);
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOption + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits a Do Case over EnabledFilters for every value from 0 to the row count. In each
        // case the empty-state text shows only at 0, rows 1 to EnabledFilters show and later rows
        // hide, and the add action hides once all rows are shown. With three rows and
        // EnabledFilters = 2, rows 1 and 2 are visible, row 3 is hidden and the add action is
        // visible.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int i = 0; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));

                if (this.HasEmptyStateText())
                {
                    // bool.ToString gives True or False, which is written directly into the
                    // generated assignment.
                    sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
                }

                for (int j = 1; j <= this.GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(String.Format("{0}.Visible = {1}",
                        this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
                }

                sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (this.GetOptionalFilterCount() != i).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, hides the row variable of every option, then uses a Do Case on the row's
        // combo to refresh and show only the chosen option's variable. A combo at 0 matches no
        // case, which leaves the row with only its delete action and combo.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int c = 1; c <= this.GetOptionalFilterCount(); c++)
            {
                foreach (VariableNode v in optionalFilters)
                {
                    sb.AppendLine("&" + v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(c)) + ".Visible = False");
                }

                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    VariableNode filter = optionalFilters[i];
                    sb.AppendLine(String.Format("Case &{0} = {1}",
                        this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(c)), i + 1));

                    // The refresh is placed inside the case, so refill code runs only for the
                    // option the row has selected.
                    AppendRefreshFilterDynamicContent(filter, c, sb);

                    sb.AppendLine("&" + filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(c)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        /// <summary>
        /// Refills the items of a dynamic or radio button filter shown in the given row,
        /// keeping the value the filter had before.
        /// </summary>
        /// <param name="var">The filter variable whose row control must be refilled</param>
        /// <param name="row">The filter row</param>
        ///<param name="sb">StringBuilder where the code must be appended</param>
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            // Only filters whose control info is Dynamic or RadioButton get refill code. A filter
            // without control info, or with any other control type, adds nothing.
            ControlInfoNode cin = var.GetChildByType<ControlInfoNode>();

            if (cin == null)
            {
                return;
            }

            LanviRaControlType_Enum ct = cin.ControlType;

            if (ct != LanviRaControlType_Enum.Dynamic && ct != LanviRaControlType_Enum.RadioButton)
            {
                return;
            }

            // The filter's own variable holds the row value while the row variable's items are
            // cleared and refilled, and the value is copied back at the end. As a result, this
            // code overwrites the filter variable.
            string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + rowVariable);
            sb.AppendLine("&" + rowVariable + ".Clear()");

            // The optional empty item uses the row variable's null value as its key and the
            // configured empty-item text as its caption.
            if (cin.EmptyItem)
            {
                sb.AppendLine("&" + rowVariable + ".AddItem(nullvalue(&" + rowVariable + "), \"" + cin.EmptyItemText + "\")");
            }
            DataSourceFrom_Enum from = cin.DataSourceFrom;

            // Attribute source: emits a For Each that adds value and description attribute pairs.
            // It is ordered by the description attribute when SortDescriptions is set.
            if (from == DataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute attValues =
                    cin.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute attDesc =
                    cin.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");

                if (cin.SortDescriptions)
                {
                    sb.AppendLine("order " + attDesc.Name);
                }

                // Conditions are split on semicolons and trimmed, blanks are dropped, and each one
                // becomes a where clause. For example, "A > 1; ; B < 5" yields two where lines.
                if (cin.Conditions != null && cin.Conditions.Data != null)
                {
                    IEnumerable<string> conditions = cin.Conditions.Data.Split(';')
                        .Select(condition => condition.Trim())
                        .Where(condition => !String.IsNullOrEmpty(condition));
                    foreach (string condition in conditions)
                    {
                        sb.AppendLine("where " + condition);
                    }
                }

                // A description of non-string type is converted with ToString, so each item's
                // description is text.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attDesc.Type))
                {
                    sb.AppendLine("&" + rowVariable + ".AddItem(" + attValues.Name + "," + attDesc.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + rowVariable + ".AddItem(" + attValues.Name + "," + attDesc.Name + ".ToString())");
                }
                sb.AppendLine("EndFor");
            }
            else if (from == DataSourceFrom_Enum.Provider)
            {
                // Provider source: the loop walks the data provider's result through the control
                // info's DataProviderSdtItem variable. The provider's OutputSDT property gives the
                // output SDT. Its root-level item whose name matches DataProviderItemDescriptions,
                // compared case-insensitively, decides whether the description needs ToString.
                Jalnora.Genexus.Common.Objects.DataProvider extDataProvider =
                    (Jalnora.Genexus.Common.Objects.DataProvider)cin.DataProvider.GetKBObject(FormDesignerPart.Model);

                string dataProviderSdtItem = cin.GetVariableNameFromId("DataProviderSdtItem");

                Jalnora.Genexus.Common.Objects.SDT outputSdt =
                    extDataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

                SDTItem descriptionItem = (SDTItem)((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items
                    .FirstOrDefault(i => i.Name.ToLower() == cin.DataProviderItemDescriptions.ToLower());

                // Configured parameters are passed after trimming. Without them, the provider is
                // called with an empty argument list.
                if (cin.Parameters != null && cin.Parameters.Data != null)
                {
                    sb.AppendLine("For &" + dataProviderSdtItem + " in " + extDataProvider.Name + "(" + cin.Parameters.Data.Trim() + ")");
                }
                else
                {
                    sb.AppendLine("For &" + dataProviderSdtItem + " in " + extDataProvider.Name + "()");
                }

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
                {
                    sb.AppendLine("&" + rowVariable + ".AddItem(&" + dataProviderSdtItem + "." + cin.DataProviderItemValues + ",&" + dataProviderSdtItem + "." + cin.DataProviderItemDescriptions + ")");
                }
                else
                {
                    sb.AppendLine("&" + rowVariable + ".AddItem(&" + dataProviderSdtItem + "." + cin.DataProviderItemValues + ",&" + dataProviderSdtItem + "." + cin.DataProviderItemDescriptions + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }

            sb.AppendLine("&" + rowVariable + " = &" + var.GetEffectiveVariableName());
        }
        #region Methods code generation

        // Body of the Add event. A Do Case on EnabledFilters, for each value from 0 to count - 1,
        // increments it, sets the newly shown row's combo to 0 and clears that row's variable for
        // every option, so a reused row starts blank. Values at or above the count are clamped to
        // the count. With three rows and EnabledFilters = 1, the code sets it to 2 and resets row
        // 2. Returns null when there are no children.
        [BaseDesignerNodeMethodImplementerAttribute("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.Children.Count > 0)
            {
                int filterCount = this.GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");
                for (int row = 0; row < filterCount; row++)
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), row));
                    sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), row + 1));
                    sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row + 1))));
                    foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
                    {
                        // A variable with no BasedOn is cleared with SetEmpty.
                        if (v.BasedOn == null || v.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                        {
                            sb.AppendLine(String.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(row + 1))));
                        }
                        else
                        {
                            sb.AppendLine(String.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(row + 1))));
                        }
                    }
                }
                sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine("EndCase");
                // Runs after the case so that the new row's visibility, combo items and hidden
                // option variables are all brought up to date.
                sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

                return sb.ToString();
            }
            return null;
        }

        // Body of AddSavedAdvancedFilter, which expects SelectedOption to hold a 1-based option
        // index. It works like the Add event, but the new row's combo is set to SelectedOption and
        // the chosen option's current value is copied into its row variable, so a saved value
        // appears in the new row.
        [BaseDesignerNodeMethodImplementerAttribute("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            int filterOptionsCount = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();
            // When collapsible filters start closed only until a saved filter exists, adding a
            // saved filter opens the section and applies the open header classes.
            if (settings.GenerateCollapsibleAdvancedFilters
                && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.ClosedWithSavedFilter)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int row = 0; row < filterOptionsCount; row++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), row));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), row + 1));
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row + 1)),
                    this.GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
                {
                    if (v.BasedOn == null || v.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                    {
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(row + 1))));
                    }
                    else
                    {
                        sb.AppendLine(String.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(row + 1))));
                    }
                }

                // A nested Do Case picks which option's value to copy. optionIndex follows child
                // order, which matches the numbering used for combo items.
                sb.AppendLine("Do Case");
                int optionIndex = 1;
                foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), optionIndex));
                    sb.AppendLine("&" + v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(row + 1)) + " = &" + v.GetEffectiveVariableName());
                    optionIndex++;
                }
                sb.AppendLine("EndCase");
            }
            // Same clamp as in the Add event: EnabledFilters at or above the row count is set to
            // the count.
            sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), filterOptionsCount));
            sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), filterOptionsCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }
        #endregion


        #region IWebFormGenerator/IAbstractWebFormGenerator Members

        // Declares a row container and a delete action for each row, both typed as groups, with
        // the ids AdvancedFilterRow_i and DeleteAction_i. The form generators look up these same
        // ids to name the controls.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> retDynControls = new Collection<ControlDefAttribute>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                retDynControls.Add(new ControlDefAttribute(this.GetControlInternalIdForFilterRow(i),
                    ControlType_Enum.Group,
                    ControlVisibilityType_Enum.PublicEditable, this.GetControlNamePatternForFilterRow(i), true));
                retDynControls.Add(new ControlDefAttribute(this.GetControlInternalIdForDeleteAction(i),
                    ControlType_Enum.Group,
                    ControlVisibilityType_Enum.PublicEditable, this.GetControlNamePatternForDeleteAction(i), true));
            }

            return retDynControls;
        }

        // Classic form output: a titled group holding the inner table, with the optional
        // empty-state row, every filter row and the add-action row. All rows are rendered, and
        // ShowEnabledFilters decides which ones show at runtime. Returns an empty string when
        // there are no children.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();

                sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

                if (this.HasEmptyStateText())
                {
                    sb.Append(WebForm.BeginTableRow());
                    sb.Append(WebForm.BeginTableCell());
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                    sb.Append(WebForm.EndTableCell());
                    sb.Append(WebForm.EndTableRow());
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    this.AppendHTMLFormForFilterRow(sb, i, settings);
                }

                this.AppendHTMLFormForAddButtonRow(sb, settings);

                sb.Append(WebForm.EndTable());

                sb.Append(WebForm.EndGroup());

                return sb.ToString();
            }

            return String.Empty;
        }

        // One filter row: a nested table named after the row's container control, holding the
        // delete action, the row's combo, and one cell per option with that option's row variable.
        // All option variables are placed side by side, and ShowEnabledFilters leaves at most the
        // chosen one visible.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(
                this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());

            sb.Append(WebForm.BeginTableCell());
            // When an image is configured, the delete action renders as an image with alternate
            // text and tooltip; otherwise it is a captioned button. Either way it fires this row's
            // delete event.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> actionProps = new Dictionary<string, object>();
                actionProps["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)),
                    settings.RemoveFilterActionClass,
                    settings.RemoveFilterActionImage.EntityKey.ToString(),
                    this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)),
                    settings.RemoveFilterActionTooltip,
                    actionProps));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)),
                    settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());

            Dictionary<string, object> comboProps = new Dictionary<string, object>();
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.Variable(
                this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)),
                settings.AdvancedFilterComboClass,
                (ControlInfo)null,
                comboProps));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode filter in GetChildrenByType<VariableNode>())
            {
                // Each option cell starts from the filter variable's own properties. The label is
                // hidden, and any Dynamic or RadioButton data-source setup is stripped, because
                // items for those types are filled by the generated refresh code.
                Dictionary<string, object> varProps = filter.GetPropertiesForAttributesSectionVariable();
                filter.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(
                filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i)),
                null,
                (ControlInfo)null,
                varProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Rewrites control properties in place: Dynamic becomes Edit and RadioButton becomes
        // ComboBox, and for either one the data-source keys listed below are removed. The
        // ControlType value must be a boxed int, or the cast throws. Dictionaries without
        // ControlType, or with other control types, are left unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool isDynOrRadio = false;
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.Dynamic)
                {
                    isDynOrRadio = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.Edit;
                }
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.RadioButton)
                {
                    isDynOrRadio = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
                }

                if (isDynOrRadio)
                {
                    string[] toDelete = { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues",
                                          "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier",
                                          "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"};

                    // Keys are copied into an array before removal because a dictionary cannot be
                    // modified while its key collection is being enumerated.
                    string[] keysToRemove = varProps.Keys.Where(k => toDelete.Contains(k)).ToArray();

                    foreach (string key in keysToRemove)
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // Add-action row: an image with alternate text and tooltip when an image is configured,
        // otherwise a captioned button. Both fire the Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> addActionProps;
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                addActionProps = new Dictionary<string, object>();
                addActionProps["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass,
                    settings.AddFilterActionImage.EntityKey.ToString(),
                    this.GetEventNameFromId("Add"),
                    settings.AddFilterActionTooltip,
                    addActionProps
                ));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass,
                    settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Responsive layout output. In collapsible mode, a container table holds a header section
        // above the filter content; its textblock fires ToggleSection, starts with the open
        // classes and takes its caption from the settings title. Otherwise the content sits in a
        // group captioned with Title. Returns an empty string when there are no children.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();

                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());

                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    Dictionary<string, object> headerTextblockProps = new Dictionary<string, object>();
                    // Clicking the header textblock runs the ToggleSection event, whose body comes
                    // from GenerateToggleSectionEvent.
                    headerTextblockProps["Event"] = this.GetEventNameFromId("ToggleSection");
                    sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(),
                        settings.AdvancedFiltersTitle, headerTextblockProps));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());

                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    this.AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());
                }
                else
                {
                    sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                    this.AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndGroup());
                }

                return sb.ToString();
            }

            return string.Empty;
        }

        // Content shared by both responsive variants: the inner table named GroupInnerTable, which
        // the toggle and start-state code show and hide, containing the empty-state row, the
        // filter rows and the add row.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

            if (this.HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"),
                    settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            this.AppendAbstractFormForAddButtonRow(sb, settings);

            sb.Append(WebLayoutHelper.EndTable());
        }

        // Responsive counterpart of AppendHTMLFormForFilterRow. Here the image variant carries its
        // event, alternate text and tooltip in the property dictionary, and the combo's label is
        // hidden.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> actionProps = new Dictionary<string, object>();
                actionProps["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
                actionProps["alt"] = settings.RemoveFilterActionAlternateText;
                actionProps["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)),
                    settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), actionProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)),
                    settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> comboProps = new Dictionary<string, object>();
            comboProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)),
                settings.AdvancedFilterComboClass, string.Empty, (ControlInfo)null, comboProps));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode filter in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = filter.GetPropertiesForAttributesSectionVariable();
                filter.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i)),
                    null, string.Empty, (ControlInfo)null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Responsive add-action row. As with the row delete action, the image's event is passed as
        // the eventGX property.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> addActionProps = new Dictionary<string, object>();
                addActionProps["alt"] = settings.AddFilterActionAlternateText;
                addActionProps["title"] = settings.AddFilterActionTooltip;
                addActionProps["eventGX"] = this.GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass,
                    settings.AddFilterActionImage.EntityKey.ToString(), addActionProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass,
                    settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Changing a row's combo only reruns ShowEnabledFilters, which rebuilds the other rows'
        // items and shows the chosen option's variable. No grid refresh is emitted here.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
        }

        // Body of ToggleSection: flips the inner table's visibility and switches both header
        // classes between the closed and open names. Returns null when collapsible filters are
        // off, so no body is generated.
        [BaseDesignerNodeMethodImplementerAttribute("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");

                return sb.ToString();
            }

            return null;
        }

        // Body of one row's delete event. It decrements EnabledFilters, moves every later row's
        // combo and option values one row up, empties the last row, reruns ShowEnabledFilters and
        // then appends the grid's refresh call. With three rows, deleting row 1 copies row 2 into
        // row 1 and row 3 into row 2, then clears row 3.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb;
            int cnt, filterCount;

            sb = new StringBuilder();

            sb.AppendLine(String.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

            filterCount = GetOptionalFilterCount();

            // Shift the following rows one position up
            for (cnt = row; cnt < filterCount; cnt++)
            {
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(cnt)),
                    this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(cnt + 1))));
                foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("&{0} = &{1}", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(cnt)),
                        v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(cnt + 1))));
                }
            }

            // The last row is cleared in every case, including when it is the deleted row itself
            // and the shift loop above does not run.
            sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(filterCount))));
            foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
            {
                if (v.BasedOn == null || v.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                {
                    sb.AppendLine(String.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(filterCount))));
                }
                else
                {
                    sb.AppendLine(String.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(filterCount))));
                }
            }
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

            // Refresh grid result according to modified filters
            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        #endregion

        #region Replaceable parts

        // Theme class names for the collapsible header. The closed pair is applied by the toggle
        // and start-state code; the open pair by the responsive layout, the toggle and the
        // saved-filter code.
        private string GetClosedHeaderTextblockClass() { return "TextBlock_LineSeparatorClose"; }
        private string GetClosedHeaderSectionClass() { return "Section_LineSeparatorClose"; }
        private string GetOpenHeaderTextblockClass() { return "TextBlock_LineSeparatorOpen"; }
        private string GetOpenHeaderSectionClass() { return "Section_LineSeparatorOpen"; }

        // Null and empty text both count as absent, in which case no empty-state control or
        // visibility line is generated.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(this.EmptyStateText);
        }
        #endregion

        // Internal ids and name patterns for the per-row members. Ids are what lookups compare.
        // Patterns use doubled braces so that String.Format emits a literal {InternalName} for
        // later substitution; for example, row 2 gives {InternalName}_AdvancedFilterRow2. The id
        // used in a declaration and the id used in a lookup must be built by the same helper, or
        // GetMethod and the name lookups will not match.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return String.Format("AdvancedFilterRow_{0}", i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return String.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            return String.Format("DeleteAction_{0}", i);
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return String.Format("{{InternalName}}_DeleteAction{0}", i);
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            return String.Format("FilterOption_{0}", i);
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return String.Format("{{InternalName}}_FilterOption{0}", i);
        }

        private string GetEventInternalIdForClickEvent(int i)
        {
            return String.Format("FilterOption{0}_Click", i);
        }

        private string GetEventNamePatternForClickEvent(int i)
        {
            // The click pattern names the combo variable's Click event,
            // &{InternalName}_FilterOption{i}.Click, rather than a quoted user event.
            return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return String.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            // The delete pattern is a quoted user event; for example, row 3 gives
            // 'E_{InternalName}_DeleteRow3'.
            return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }


        // The row count equals the number of children, so each row loop runs from 1 to this count.
        // Option indexes follow the VariableNode children in order, and each option can be chosen
        // in at most one row.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }

        #region BaseDesignerNode Members

        public override int GetHelpPageId()
        {
            return 20593;
        }
        #endregion
    }

}
