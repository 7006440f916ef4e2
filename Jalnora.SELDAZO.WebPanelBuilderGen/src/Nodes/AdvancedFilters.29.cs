/*
 * Builds the generated declarations, event code and form layout for a panel in which the user
 * adds, picks and removes filter rows. There is one row per child of this node, and one selectable
 * filter per VariableNode child. Rows are numbered from 1 and share runtime state through three
 * kinds of variables: EnabledFilters counts the visible rows, each FilterOption_i combo holds the
 * 1-based filter chosen in row i (0 for none), and SelectedOption is scratch storage. The Add,
 * DeleteRow, option Click and AddSavedAdvancedFilter events change that state and then run
 * ShowEnabledFilters, which rebuilds the combos and the row and input visibility. The internal
 * Append methods emit text for callers to splice into refresh and filter initialization code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Composite.Node;
using Artech.Genexus.Common.Properties;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The string ids passed to GetVariableNameFromId, GetEventNameFromId and GetControlNameFromId
	// below are the first arguments of these class attributes, or of the per-row attributes built
	// by the GetDynamic methods. The name patterns carry an {InternalName} placeholder, so each
	// instance of the node gets its own member names.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Protected, "{InternalName}_SelectedOption")]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Protected, "{InternalName}_EnabledFilters")]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Run, MethodVisibilityType_Enum.Protected, "'E_{InternalName}_ShowEnabledFilters'")]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Run, MethodVisibilityType_Enum.Protected, "'E_{InternalName}_AddSavedFilter'")]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected,"'E_{InternalName}_AddFilter'")]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}_ToggleSection'")]
	[ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "{InternalName}_ContainerGroup")]
	[ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "{InternalName}_ContainerTable")]
	[ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "{InternalName}_HeaderSection")]
	[ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "{InternalName}_HeaderTextblock")]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "{InternalName}_EmptyStateTextblock")]
    [ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "{InternalName}_GroupInnerTable")]
	[ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "{InternalName}_AddAction")]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IWebFormGenerator, IDynamicVariablesGenerator, IDynamicControlsGenerator, IAbstractWebFormGenerator, IDynamicMethodsGenerator
    {
        // Caption of the group layouts; GetDefaultValue answers for this name with the
        // AdvancedFiltersTitle setting. The collapsible header in GetAbstractWebForm reads that
        // setting directly instead of this property.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text of EmptyStateTextblock. When it is null or empty, HasEmptyStateText is false:
        // neither form layout emits the text block, and ShowEnabledFilters emits no visibility
        // assignment for it.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }
        // Defaults for Title and EmptyStateText come from the panel's WebPanelDesignerSettings.
        // True is returned only when that setting is non-null. Any other property name, or a null
        // setting, gives value null and a false result.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
                return value != null;
            }
            else if (propertyName == "EmptyStateText")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
                return value != null;
            }

            value = null;
            return false;
        }
		// Two checks run in order: the root WebFormNode must report HasSmoothUX, and the enclosing
		// BaseGridNode must not be an SDT grid. The first failing check adds one Warning-level
		// message positioned at this node and returns false without running the second, so at most
		// one message is added per call.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            if (!(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Adds one FilterOption_i combo variable per row, with i from 1 to the child count. With 3
        // children, the ids are FilterOption_1 to FilterOption_3 and the patterns are
        // {InternalName}_FilterOption1 to 3. With no children the collection is empty.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> dynamicVars = new Collection<VariableDefAttribute>();

            int optionalFilterCount = GetOptionalFilterCount();
            for (int i = 1; i <= optionalFilterCount; i++)
            {
                dynamicVars.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Protected, GetVariableNamePatternForFilterOption(i)));
            }

            return dynamicVars;
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Nothing is declared when there are no rows, which matches GetWebForm and
            // GetAbstractWebForm returning an empty string in that case. EnabledFilters and
            // SelectedOption therefore exist only alongside at least one row.
            if (GetOptionalFilterCount() <= 0)
            {
                yield break;
            }

            // EnabledFilters holds how many rows are visible. The generated Add and
            // AddSavedAdvancedFilter code keeps it between 0 and the row count by clamping at the
            // row count.
            Variable varEnabledFilters = new Variable(varPart);
            varEnabledFilters.Type = eDBType.INT;
            yield return new FormVariable(varEnabledFilters, "EnabledFilters");

            //SelectedOption Var
            Variable varSelectedOption = new Variable(varPart);
            // SelectedOption is scratch state. ShowEnabledFilters uses it to hold a row's pick
            // while that row's combo is rebuilt, and the after-change initialization sets it to a
            // filter index before calling AddSavedAdvancedFilter.
            varSelectedOption.Type = eDBType.INT;
            yield return new FormVariable(varSelectedOption, "SelectedOption");

            // Each row's option variable is an integer shown as a combo. Its items are added at
            // runtime by ShowEnabledFilters: 0 means no filter and j+1 means the j-th VariableNode
            // child.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                Variable var = new Variable(varPart);
                var.Type = eDBType.INT;
                var.SetPropertyValue("ControlType", (int)LanviRaControlType_Enum.Combo);
                yield return new FormVariable(var, GetVariableInternalIdForFilterOption(i));
            }
        }

        // Adds two events per row. DeleteRow_i is a user event named like
        // 'E_{InternalName}_DeleteRow2'. FilterOptioni_Click is bound to the Click of that row's
        // combo variable. GetMethod resolves both by rebuilding these same ids.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> dynamicMethods = new Collection<MethodDefAttribute>();

            int optionalFilterCount = GetOptionalFilterCount();
            for (int i = 1; i <= optionalFilterCount; i++)
            {
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, GetEventNamePatternForDeleteEvent(i)));
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, GetEventNamePatternForClickEvent(i)));
            }

            return dynamicMethods;
        }

        // Scans rows 1 to N for a matching id. Delete events get a row-specific body, while every
        // click event gets the same one-line body. Ids not produced here, such as the fixed
        // MethodDef members, go to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            int optionalFilterCount = GetOptionalFilterCount();
            for (int i = 1; i <= optionalFilterCount; i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                {
                    return GenerateDeleteFilterRowEvent(i);
                }
                else if (method.InternalId == GetEventInternalIdForClickEvent(i))
                {
                    return GenerateFilterOptionClickEvent();
                }
            }

            return base.GetMethod(method);
        }
        // None of this node's methods take parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are not kept for any of these methods.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // The emitted code first resets the own variable of every filter, then, for each row,
        // copies that row's input into the variable of the filter chosen there. A row at option 0
        // matches no Case, so its input is ignored. A filter chosen in no row stays empty or
        // False. Example with filters A and B: if row 2's option is 2, the Case for value 2
        // assigns B's row-2 input to B's own variable.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFilter = optionalFilters[i];

                // Filters based on a Boolean type are reset by assigning False; the rest use
                // SetEmpty(). The same split is used wherever row inputs are cleared in the events
                // below.
                if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(model) == eDBType.Boolean)
                {
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = False");
                    continue;
                }

                sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + ".SetEmpty()");
            }

            // There is one Do Case per row. j+1 is the combo value that
            // AppendFilterOptionVariableInitialization gives the j-th filter, so both loops must
            // walk the VariableNode children in the same order.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];

                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = &" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)));
                }

                sb.AppendLine("EndCase");
            }
        }

        // Startup code is emitted only when rows exist. It sets EnabledFilters to 0 and runs
        // ShowEnabledFilters, which hides every row and shows the add action and any empty-state
        // text. Then, if collapsible filters are on and the start state is not Expanded, it hides
        // the inner table and applies the closed header classes. Every row option is zeroed after
        // that call.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
                {
                    sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
                    sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // For each filter whose own variable already holds a value, the code sets SelectedOption
        // to the filter's 1-based position and runs AddSavedAdvancedFilter, which appends one row
        // for it. Example with filters A, B and C, only A and C set, and EnabledFilters at 0: row
        // 1 gets option 1 and row 2 gets option 3. A blank line is emitted even when there are no
        // filters.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFilter = optionalFilters[i];

                sb.AppendLine("If not &" + optionalFilter.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Returns the body of the ShowEnabledFilters subroutine, or null when there are no rows.
        // Three steps run in order. First, every row's combo is rebuilt and its value settled.
        // Second, row, empty-state and add-action visibility are set from EnabledFilters. Third,
        // each row shows only the input of its chosen filter. The third step reads option values
        // that the first step may have reset to 0.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

                StringBuilder sb = new StringBuilder();

                this.AppendFilterOptionVariableInitialization(sb, optionalFilters);
                this.AppendFilterRowVisibilityInitialization(sb);
                this.AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

                return sb.ToString();
            }

            return null;
        }

        // For each row i, the current pick is saved in SelectedOption and the combo is cleared. It
        // is then refilled with item 0, using the empty text from the settings, plus one item per
        // filter, and finally the pick is restored. From row 2 on, a filter's item is offered only
        // when no earlier row picked it. Example: rows 1 and 2 both hold 2 after the user changes
        // row 1; row 2 loses item 2 and falls back to 0.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    if (i != 1)
                    {
                        // Row i gets i-1 conditions joined by "and". For i = 3 and the first
                        // filter, it compares FilterOption1 and FilterOption2 each against 1, so
                        // item 1 is added only if neither earlier row holds it.
                        string[] options = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            options[k - 1] = String.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }
                        sb.AppendLine("If " + string.Join(" and ", options));
                    }

                    sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1, optionalFilters[j].GetDescriptionValue()));

                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // Row 1 has no earlier rows, so every item is offered and its saved pick is always
                // restored.
                if (i == 1)
                {
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId("SelectedOption"));
                    continue;
                }

                // A later row keeps its saved pick only when it differs from every earlier row's
                // value. Otherwise it is set to 0, which also hides all its inputs in the third
                // step of ShowEnabledFilters.
                string[] assignations = new string[i - 1];
                for (int k = 1; k < i; k++)
                {
                    assignations[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
                }
                sb.AppendLine("If " + string.Join(" and ", assignations));
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId("SelectedOption"));
                sb.AppendLine("Else");
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                sb.AppendLine("EndIf");
            }
        }

        // One Case is emitted for each EnabledFilters value from 0 to N, giving N+1 cases. In case
        // i, rows 1 to i are visible and the rest hidden. The empty-state text shows only at 0,
        // and the add action hides only when all N rows are shown. Example: with N = 3 and
        // EnabledFilters = 2, rows 1 and 2 show, row 3 hides, and the add action shows.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));

                if (this.HasEmptyStateText())
                {
                    // bool.ToString() yields "True" or "False", which is written straight into the
                    // generated assignment.
                    sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
                }

                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
                }

                sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, every filter's row input is hidden first. A Do Case on the row's option
        // then shows only the chosen one, so option 0 leaves the row with no visible input.
        // Dynamic item lists are refreshed just before the chosen input is made visible.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode optionalFilter in optionalFilters)
                {
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
                }

                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];

                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
                    AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Code is emitted only for a filter whose ControlInfoNode child uses DynamicCombo or
        // DynamicRadioButton; any other case returns without adding anything. The row input's
        // value is parked in the filter's own variable and the list is cleared. The list may get
        // an empty item valued nullvalue of the input, and is then refilled. Finally the parked
        // value is assigned back, so the selection survives the rebuild.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
            if (controlInfo == null)
            {
                return;
            }

            if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicCombo && controlInfo.ControlType != LanviRaControlType_Enum.DynamicRadioButton)
            {
                return;
            }

            KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
            string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
            sb.AppendLine("&" + filterVariableName + ".Clear()");
            if (controlInfo.EmptyItem)
            {
                sb.AppendLine("&" + filterVariableName + ".AddItem(nullvalue(&" + filterVariableName + "), \"" + controlInfo.EmptyItemText + "\")");
            }

            // A DataSourceFrom other than Attributes or KBObject emits no fill loop. The list then
            // holds at most the empty item when the parked value is restored.
            ATT.DataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
            if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                // For the attribute source, ItemValues and ItemDescriptions resolve to attributes,
                // and the loop adds one item per record. Records are ordered by the description
                // attribute when SortDescriptions is set.
                Jalnora.Genexus.Common.Objects.Attribute attValues = controlInfo.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute attDescriptions = controlInfo.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");
                if (controlInfo.SortDescriptions)
                {
                    sb.AppendLine("order " + attDescriptions.Name);
                }

                if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
                {
                    // Conditions are separated by semicolons, and each trimmed, non-blank piece
                    // becomes its own where line. "A > 1; ; B = 2" yields "where A > 1" and "where
                    // B = 2".
                    IEnumerable<string> filters = controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));

                    foreach (string filter in filters)
                    {
                        sb.AppendLine("where " + filter);
                    }
                }

                // Descriptions that are not string-typed get .ToString() in the generated AddItem,
                // so the item text is a string either way.
                if (Helpers.IsStringDataType(attDescriptions.Type))
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(" + attValues.Name + "," + attDescriptions.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(" + attValues.Name + "," + attDescriptions.Name + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == ATT.DataSourceFrom_Enum.KBObject)
            {
                // For the data-provider source, the provider's OutputSDT root items are searched
                // for the description field by comparing lowercased names. The match is used only
                // to choose between the plain and ToString() forms of AddItem. The loop variable
                // is the control info's DataProviderSdtItem variable.
                Jalnora.Genexus.Common.Objects.DataProvider provider = (Jalnora.Genexus.Common.Objects.DataProvider)controlInfo.DataProvider.GetKBObject(model);
                string provIterator = controlInfo.GetVariableNameFromId("DataProviderSdtItem");

                Jalnora.Genexus.Common.Objects.SDT outputSdt = provider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                SDTItem sdtItem = (SDTItem)((IEnumerable<IStructureItem>)outputSdt.SDTStructure.Root.Items).FirstOrDefault(i => i.Name.ToLower() == controlInfo.DataProviderItemDescriptions.ToLower());

                // Parameters text is trimmed and placed inside the call parentheses as written.
                // Without it, the provider is called with empty parentheses.
                if (controlInfo.Parameters != null && controlInfo.Parameters.Data != null)
                {
                    sb.AppendLine("For &" + provIterator + " in " + provider.Name + "(" + controlInfo.Parameters.Data.Trim() + ")");
                }
                else
                {
                    sb.AppendLine("For &" + provIterator + " in " + provider.Name + "()");
                }

                if (Helpers.IsStringDataType(sdtItem.Type))
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(&" + provIterator + "." + controlInfo.DataProviderItemValues + ",&" + provIterator + "." + controlInfo.DataProviderItemDescriptions + ")");
                }
                else
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(&" + provIterator + "." + controlInfo.DataProviderItemValues + ",&" + provIterator + "." + controlInfo.DataProviderItemDescriptions + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }

            sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
        }

        // Returns the body of the Add event, or null when there are no rows. For each current
        // EnabledFilters value i from 0 to N-1, it moves to i+1 and clears the new row: option 0
        // and every filter's row input emptied. Example: with N = 2 and EnabledFilters = 1, it
        // becomes 2 and row 2 is cleared before ShowEnabledFilters runs.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
                int optionalFilterCount = this.GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilterCount; i++)
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                    foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
                    {
                        if (varNode.BasedOn != null && varNode.BasedOn.GeteDBType(model) == eDBType.Boolean)
                        {
                            sb.AppendLine(String.Format("&{0} = False", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i + 1))));
                            continue;
                        }
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }
                // When every row is already shown, EnabledFilters is held at N, so pressing add
                // again changes nothing but the display refresh.
                sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
                sb.AppendLine("EndCase");

                sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

                return sb.ToString();
            }

            return null;
        }

        // Appends one row the way the Add event does, but the row's option is set to
        // SelectedOption and the chosen filter's own variable is copied into that row's input.
        // Unlike GenerateAddFilterEvent it does not return null for zero rows. With N = 0 the
        // outer Case holds only the clamp branch, which sets EnabledFilters to 0.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
            int optionalFilterCount = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            //Show filter
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.EnableLastFilter)
            {
                // Only in the EnableLastFilter start state does adding a saved filter expand the
                // section and apply the open header classes. This undoes the collapse that the
                // before-change initialization applies in that state.
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int i = 0; i < optionalFilterCount; i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

                //Set Empty for variables
                foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
                {
                    // Every filter's input in the new row is cleared before the nested Case fills
                    // the selected one. Values left by an earlier use of the row therefore do not
                    // stay in its hidden inputs.
                    if (varNode.BasedOn != null && varNode.BasedOn.GeteDBType(model) == eDBType.Boolean)
                    {
                        sb.AppendLine(String.Format("&{0} = False", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i + 1))));
                        continue;
                    }
                    sb.AppendLine(String.Format("&{0}.SetEmpty()", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i + 1))));
                }

                // Option numbers start at 1 and follow the VariableNode child order, matching the
                // combo values j+1. SelectedOption 2 copies the second filter's own variable into
                // its row input.
                sb.AppendLine("Do Case");
                int option = 1;
                foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine("&" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + varNode.GetEffectiveVariableName());
                    option++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");

            sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Removes row `row` by shifting every later row up one: at each j, the option and every
        // filter input take the values from j+1. EnabledFilters drops by one and visibility is
        // refreshed. The parent grid then appends its refresh call. Example: with N = 3 and row =
        // 2, row 2 takes row 3's values and row 3 is emptied. Deleting row N skips the shift.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

            int optionalFilterCount = this.GetOptionalFilterCount();
            for (int j = row; j < optionalFilterCount; j++)
            {
                sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(j + 1))));

                foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("&{0} = &{1}", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(j)), varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(j + 1))));
                }
            }
            // The last row, not row EnabledFilters, is emptied, because after the shift it always
            // holds a copy of the row before it, or is the deleted row itself.
            sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));

            foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
            {
                if (varNode.BasedOn != null && varNode.BasedOn.GeteDBType(model) == eDBType.Boolean)
                {
                    sb.AppendLine(String.Format("&{0} = False", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
                    continue;
                }
                sb.AppendLine(String.Format("&{0}.SetEmpty()", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
            }

            sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        // Every row's option click only reruns ShowEnabledFilters. That rebuilds the later combos
        // so they stop offering the new pick, and swaps which input the row shows.
        private string GenerateFilterOptionClickEvent()
        {
            return String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
        }

        // Returns the body of the header click event, or null when collapsible filters are off. It
        // flips GroupInnerTable visibility and switches both header controls between the open and
        // closed theme classes, so the classes follow the visibility.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");
                return sb.ToString();
            }

            return null;
        }

        // The non-abstract layout is always a group captioned with Title around the inner table.
        // Inside are the optional empty-state row, one row per child and the add-action row. It
        // has no collapsible header. It returns an empty string, not null, when there are no rows.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.GetOptionalFilterCount() <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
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

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                this.AppendHTMLFormForFilterRow(sb, i, settings);
            }

            //Add Button
            this.AppendHTMLFormForAddButtonRow(sb, settings);

            sb.Append(WebForm.EndTable());

            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        // Each row is its own nested table named by the dynamic AdvancedFilterRow_i control, which
        // the generated visibility code shows and hides. The cells are the delete action, the
        // option combo, and one cell per filter holding its row input. ShowEnabledFilters later
        // hides all but the chosen input.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());

            //Delete action
            sb.Append(WebForm.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> htmlProps = new Dictionary<string, object>();
                htmlProps["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, htmlProps));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());

            //Filter option
            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> comboProps = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, comboProps));
            sb.Append(WebForm.EndTableCell());

            //Filter setup
            Dictionary<string, object> varProps;
            foreach (VariableNode optionalFilter in this.GetChildrenByType<VariableNode>())
            {
                // Each row input takes the filter variable's layout properties and has its label
                // removed. Dynamic controls are converted to static ones, because
                // AppendRefreshFilterDynamicContent fills their lists in generated code.
                varProps = optionalFilter.GetPropertiesForAttributesSectionVariable();
                optionalFilter.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // The add action is an image when an image is set, carrying the alternate text as alt, and
        // a plain button otherwise. Both raise the Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> htmlProps = new Dictionary<string, object>();
                htmlProps["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, htmlProps));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.EndTableRow());
        }

        // Adds two controls per row: AdvancedFilterRow_i, the row's table, and DeleteAction_i, its
        // delete image or button. With 2 rows the patterns are {InternalName}_AdvancedFilterRow1,
        // {InternalName}_DeleteAction1, {InternalName}_AdvancedFilterRow2 and
        // {InternalName}_DeleteAction2.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> dynamicControls = new Collection<ControlDefAttribute>();

            int optionalFilterCount = GetOptionalFilterCount();
            for (int i = 1; i <= optionalFilterCount; i++)
            {
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Protected, GetControlNamePatternForFilterRow(i)));
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Protected, GetControlNamePatternForDeleteAction(i)));
            }

            return dynamicControls;
        }

        // When collapsible filters are off, this layout uses a group captioned with Title, as
        // GetWebForm does. When they are on, it builds ContainerTable with a header section above
        // the content. The header's text block raises ToggleSection and shows the
        // AdvancedFiltersTitle setting rather than Title.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetOptionalFilterCount() <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();

            //Collapsible Header section
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                // The header starts with the open classes in the layout, and generated startup
                // code may switch it to the closed ones.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                //Header start
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> props = new Dictionary<string, object>();
                props["Event"] = GetEventNameFromId("ToggleSection");
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, props));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                //Header end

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

        // GroupInnerTable holds everything that collapsing hides: the empty-state row, the filter
        // rows and the add action. The header stays outside it and remains clickable.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            //Filters
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));
            if (this.HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                this.AppendAbstractFormForFilterRow(sb, i, settings);
            }

            //Add Button
            this.AppendAbstractFormForAddButtonRow(sb, settings);
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Cell order matches the HTML row. In this layout an image action gets its event, alt and
        // title through the eventGX, alt and title properties instead of separate arguments, and
        // the option combo is given labelPosition None.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            //Delete action
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> htmlProps = new Dictionary<string, object>();
                htmlProps["eventGX"] = GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
                htmlProps["alt"] = settings.RemoveFilterActionAlternateText;
                htmlProps["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), htmlProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());

            //Filter option
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> comboProps = new Dictionary<string, object>();
            comboProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, comboProps));
            sb.Append(WebLayoutHelper.EndTableCell());

            //Filter setup
            Dictionary<string, object> varProps;
            foreach (VariableNode optionalFilter in this.GetChildrenByType<VariableNode>())
            {
                varProps = optionalFilter.GetPropertiesForAttributesSectionVariable();
                optionalFilter.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Changes DynamicCombo to Combo and DynamicRadioButton to RadioButtonVertical, then drops
        // the listed data-source keys. Dictionaries without ControlType, or holding another type
        // or a non-int value, are left unchanged. The `is int` checks run first so a non-int value
        // never reaches the cast.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool doTransform = false;
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicCombo)
                {
                    doTransform = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.Combo;
                }

                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicRadioButton)
                {
                    doTransform = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.RadioButtonVertical;
                }

                if (doTransform)
                {
                    string[] toDelete = new string[]
                    {
                        "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription",
                        "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator",
                        "ControlSortDescription"
                    };
                    // Keys are copied with ToArray first, because removing from a Dictionary while
                    // enumerating its Keys throws InvalidOperationException.
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // The image form passes alt, title and eventGX as properties. The button form takes the
        // Add event name directly.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> htmlProps = new Dictionary<string, object>();
                htmlProps["alt"] = settings.AddFilterActionAlternateText;
                htmlProps["title"] = settings.AddFilterActionTooltip;
                htmlProps["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), htmlProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }

            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // The four theme class names come in open and closed pairs for the header section and its
        // text block. The open pair is used in the layout and on expand, the closed pair on
        // collapse.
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

        // Null and empty both count as having no empty-state text.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(this.EmptyStateText);
        }

        // Per-row ids and name patterns use the 1-based row number. Doubled braces in the format
        // string produce a literal {InternalName}, so row 2 gives
        // "{InternalName}_AdvancedFilterRow2".
        private string GetControlInternalIdForFilterRow(int i)
        {
            return String.Format("AdvancedFilterRow_{0}", i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return String.Format( "{{InternalName}}_AdvancedFilterRow{0}", i);
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            return String.Format("DeleteAction_{0}", i);
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return String.Format("{{InternalName}}_DeleteAction{0}", i);
        }

        // GetDynamicVariables registers this id, and every lookup of a row's option variable
        // rebuilds it the same way.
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
            // The pattern names the Click event of the row's combo variable, for example
            // "&{InternalName}_FilterOption3.Click".
            return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return String.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // The row count is the number of child nodes of any type, while the per-filter loops
        // enumerate only the VariableNode children.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }

        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
