/*
 * Builds the optional-filter area of a web panel that sits over a grid. It declares the per-row
 * variables, controls and events, writes the event and subroutine code that keeps the rows
 * consistent at runtime, and renders the form markup in both a classic and a responsive layout.
 * There is one filter row per child node. Row i owns a combo variable, where 0 means no filter and
 * j+1 means the j-th VariableNode child, plus one row variable for each filter child. A counter
 * variable tracks how many rows are visible. The Add, delete, click and saved-filter code all
 * update these variables and then call the ShowEnabledFilters subroutine, which rebuilds the combo
 * items, the row visibility and the per-row filter visibility. The internal Append* methods emit
 * the grid-side code: the before-load part resets the counter to 0, the after-load part reopens
 * rows for saved filter values, and the refresh part copies the chosen row values back into each
 * filter's own variable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using ATT = Artech.Genexus.Common.Properties.ATT;
using Helpers = Jalnora.SELDAZO.Common.Helpers.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare the fixed controls, events, subroutines and variables that every
    // instance gets. Their name patterns expand {InternalName} per instance, and the
    // GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId calls below refer to them
    // by the first attribute argument, such as "EnabledFilters" or "GroupInnerTable". The per-row
    // items are added separately through the IDynamic* implementations further down.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("HeaderSection", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection")]
    [ControlDef("HeaderTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock")]
    [ControlDef("GroupInnerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable")]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock")]
    [ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup")]
    [ControlDef("ContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable")]
    [ControlDef("AddAction", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction")]

    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'")]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption")]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters")]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'")]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'")]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'")]

    internal class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        // Caption of the classic group and of the non-collapsible responsive group. When it is
        // unset, GetDefaultValue supplies the designer settings' AdvancedFiltersTitle.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return GetPropertyValue<string>(nameof(Title)); }
            set { SetPropertyValue(nameof(Title), value); }
        }

        // Text shown in its own row while no filter row is enabled. A null or empty value removes
        // both that markup row and its visibility line in the generated code, because both check
        // HasEmptyStateText.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>(nameof(EmptyStateText)); }
            set { SetPropertyValue(nameof(EmptyStateText), value); }
        }

        // Supplies defaults for Title and EmptyStateText from the web panel designer settings; any
        // other property name leaves value null. It returns true only when a non-null value was
        // found, so a null setting counts as having no default.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case nameof(Title):
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
                    break;
                case nameof(EmptyStateText):
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
                    break;
            }

            return value != null;
        }

        // Rejects the node unless the root form uses the smooth UX and the enclosing grid is not
        // an SDT grid. Each failing check adds one error positioned at this node and returns at
        // once, so at most one error is reported per validation.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }



        #region Dynamic content

        // Declares one combo variable per row, FilterOption_1 to FilterOption_N, where N is the
        // child count; with no children the collection is empty. These ids must match the ones
        // GetVariables creates and the ones every later lookup through
        // GetVariableInternalIdForFilterOption uses.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> vars = new Collection<VariableDefAttribute>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                vars.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(i)));
            }

            return vars;
        }

        // Creates the numeric variables behind the static and dynamic VariableDefs: the
        // visible-row counter, the SelectedOption holder and one combo per row. It yields nothing
        // when there are no children. As an iterator, the body runs only while the caller
        // enumerates the result.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.GetOptionalFilterCount() <= 0)
                yield break;

            var v = new Variable(varPart);
            v.Type = eDBType.NUMERIC;
            yield return new FormVariable(v, "EnabledFilters");

            v = new Variable(varPart);
            v.Type = eDBType.NUMERIC;
            yield return new FormVariable(v, "SelectedOption");

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                v = new Variable(varPart);
                v.Type = eDBType.NUMERIC;
                v.SetPropertyValue("ControlType", 0);
                yield return new FormVariable(v, GetVariableInternalIdForFilterOption(i));
            }
        }

        // Adds two events per row: a user event named from the 'E_..._DeleteRow{i}' pattern, and
        // the Click event of that row's combo variable. GetMethod maps both kinds back to their
        // generated bodies by internal id.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(i)));
                methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(i)));
            }

            return methods;
        }

        // Scans the rows for a matching dynamic id. A delete id yields the row-specific shift
        // code, while the combo click of every row gets the same body, which only reruns
        // ShowEnabledFilters. Ids that match no row, including the static methods marked with
        // BaseDesignerNodeMethodImplementer below, fall through to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == this.GetEventInternalIdForDeleteEvent(i))
                    return GenerateDeleteFilterRowEvent(i);
                else if (method.InternalId == this.GetEventInternalIdForClickEvent(i))
                    return GenerateFilterOptionClickEvent();
            }

            return base.GetMethod(method);
        }

        // No parameters are declared for any of the generated methods.
        public string GetMethodParameters(MethodDefAttribute method) => null;

        // User-edited parameters are not kept for any of these methods.
        public bool KeepUserParameters(MethodDefAttribute methodDef) => false;

        // Emits refresh code that rebuilds each filter's own variable from the rows. First every
        // filter variable is reset: SetEmpty when BasedOn is null or not Boolean, False otherwise.
        // Then one Do Case per row copies in the row variable of whichever filter that row
        // selects. Example with filters A and B and two rows: row 1 on option 2 copies row 1's B
        // variable into B, and row 2 on option 0 matches no Case, so A stays empty.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode filter in optionalFilters)
            {
                if (filter.BasedOn is null || filter.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                {
                    sb.AppendLine($"&{filter.GetEffectiveVariableName()}.SetEmpty()");
                }
                else
                {
                    sb.AppendLine($"&{filter.GetEffectiveVariableName()} = False");
                }
            }

            // Rows are emitted in order 1..N, so each row's copy runs after the ones for earlier
            // rows.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode filter = optionalFilters[j];
                    // The option value j+1 is the 1-based position of the filter among the
                    // VariableNode children. AppendFilterOptionVariableInitialization uses the
                    // same numbering for the combo items, so both must walk the children in the
                    // same order.
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine($"&{filter.GetEffectiveVariableName()} = &{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i))}");
                }

                sb.AppendLine("EndCase");
            }
        }

        // Only when rows exist, emits code that resets the counter to 0 and runs
        // ShowEnabledFilters, so every row starts hidden and every combo is filled. When
        // collapsible filters are enabled and the start state is anything other than Expanded, the
        // inner table is hidden and the header takes the closed classes. This overrides the open
        // classes that GetAbstractWebForm renders initially.
        internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

                var s = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                if (s.GenerateCollapsibleAdvancedFilters && s.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
                {
                    sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
                    sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
                }
            }
        }

        // For every filter whose own variable is not empty, emits code that sets SelectedOption to
        // the filter's 1-based position and calls AddSavedAdvancedFilter, which opens the next row
        // for that filter. Example with filters A, B and C where only A and C hold values: rows 1
        // and 2 come up showing A and then C. Rows fill from row 1 only because the before-load
        // code has already set the counter to 0.
        internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();

            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode filter = optionalFilters[i];
                sb.AppendLine("If not &" + filter.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Body of the ShowEnabledFilters subroutine; null when there are no rows. The order
        // matters: the combos are rebuilt first so that the row and filter visibility blocks read
        // the final, deduplicated option values.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
                StringBuilder code = new StringBuilder();
                AppendFilterOptionVariableInitialization(code, optionalFilters);
                AppendFilterRowVisibilityInitialization(code);
                AppendFilterVariableVisibilityInitialization(code, optionalFilters);
                return code.ToString();
            }

            return null;
        }

        // For each row, emits code that stashes the current choice in SelectedOption, clears the
        // combo and adds item 0 with the configured empty text, then adds one item per filter.
        // From row 2 on, each filter's item is wrapped in a condition that no earlier row already
        // selected it. Example with three filters, row 3: the item for filter 2 is added only If
        // &Opt1 <> 2 and &Opt2 <> 2. SelectedOption is overwritten here, so any code that reads it
        // must set it again after calling ShowEnabledFilters.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

                sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOption);
                sb.AppendLine($"&{filterOption}.Clear()");
                sb.AppendLine($"&{filterOption}.AddItem(0, \"{settings.AdvancedFilterComboEmptyItemText}\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    if (i > 1)
                    {
                        string[] comparisons = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            comparisons[k - 1] = string.Format(CultureInfo.InvariantCulture, "&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }

                        sb.AppendLine("If " + String.Join(" and ", comparisons));
                    }

                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "&{0}.AddItem({1}, \"{2}\")", filterOption, j + 1, optionalFilters[j].Description));

                    if (i > 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // Row 1 always gets its stashed choice back. A later row gets it back only if no
                // earlier row now holds the same value, and otherwise falls back to 0, so one
                // filter never stays selected in two rows. Example: rows 1 and 2 are on 1 and 2,
                // and the user switches row 1 to 2; row 2 then resets to 0.
                if (i == 1)
                {
                    sb.AppendLine("&" + filterOption + " = &" + GetVariableNameFromId("SelectedOption"));
                }
                else
                {
                    string[] comparisons = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        comparisons[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
                    }

                    sb.AppendLine("If " + String.Join(" and ", comparisons));
                    sb.AppendLine("&" + filterOption + " = &" + GetVariableNameFromId("SelectedOption"));
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOption + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Do Case over counter values 0..N, giving N+1 cases. For value k, rows 1..k are
        // visible and rows above k are hidden, the empty-state text is visible only at 0, and the
        // add action is hidden once k equals N. Example with N = 3 and k = 2: rows 1 and 2 are
        // shown, row 3 is hidden and the add action is still visible.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");

            for (int rowIndex = 0; rowIndex <= GetOptionalFilterCount(); rowIndex++)
            {
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), rowIndex));

                if (HasEmptyStateText())
                {
                    // bool.ToString() produces "True" or "False", which the generated code uses
                    // directly as its Boolean literals.
                    sb.AppendLine($"{GetControlNameFromId("EmptyStateTextblock")}.Visible = {(rowIndex == 0).ToString()}");
                }

                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine($"{GetControlNameFromId(GetControlInternalIdForFilterRow(j))}.Visible = {(j <= rowIndex).ToString()}");
                }

                sb.AppendLine($"{GetControlNameFromId("AddAction")}.Visible = {(GetOptionalFilterCount() != rowIndex).ToString()}");
            }

            sb.AppendLine("EndCase");
        }

        // For each row, first emits code that hides that row's variable for every filter. It then
        // adds a Do Case on the row's combo that refreshes and shows only the selected filter's
        // variable. Option 0 matches no Case, so an empty row leaves all its filter variables
        // hidden.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode filter = optionalFilters[j];
                    sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i))}.Visible = False");
                }

                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode filter = optionalFilters[j];
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
                    this.AppendRefreshFilterDynamicContent(filter, i, sb);
                    sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i))}.Visible = True");
                }

                sb.AppendLine("EndCase");
            }
        }

        // Acts only when the filter's ControlInfoNode is a dynamic combo box or list box, and then
        // emits code that reloads the row variable's items at runtime. The filter's own variable
        // holds the row's value while the item list is cleared and refilled, and the value is
        // copied back at the end. In the form markup these controls are declared static through
        // TransformDynamicControlInfoToStatic, so this code is what fills their items. Other
        // control types emit nothing.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
            if (ci != null &&
                (ci.ControlType == ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox ||
                ci.ControlType == ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
            {
                string optionalVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

                sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalVariable);
                sb.AppendLine($"&{optionalVariable}.Clear()");
                // The optional empty item uses the variable's null value as its key and the
                // configured empty-item text as its label.
                if (ci.EmptyItem)
                {
                    sb.AppendLine($"&{optionalVariable}.AddItem(nullvalue(&{optionalVariable}), \"{ci.EmptyItemText}\")");
                }

                ATT.DataSourceFrom_Enum dataSourceFrom = ci.DataSourceFrom;
                // With an attributes source, emits a For Each that adds the values attribute as
                // key and the description attribute as text. It is ordered by the description when
                // SortDescriptions is set, and gets one where line per non-empty, trimmed,
                // ';'-separated condition. For example, "A > 1; ;B = 2" yields two where lines.
                if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = ci.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    Jalnora.Genexus.Common.Objects.Attribute attDescr = ci.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                    sb.AppendLine("For Each");
                    if (ci.SortDescriptions)
                    {
                        sb.AppendLine("order " + attDescr.Name);
                    }

                    if (ci.Conditions != null && ci.Conditions.Data != null)
                    {
                        foreach (string whereClause in ci.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                        {
                            sb.AppendLine("where " + whereClause);
                        }
                    }

                    // Description attributes of non-string types are converted with ToString()
                    // before being used as item text.
                    if (Helpers.IsStringDataType(attDescr.Type))
                    {
                        sb.AppendLine($"&{optionalVariable}.AddItem({att.Name},{attDescr.Name})");
                    }
                    else
                    {
                        sb.AppendLine($"&{optionalVariable}.AddItem({att.Name},{attDescr.Name}.ToString())");
                    }

                    sb.AppendLine("EndFor");
                }
                else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                {
                    // With a data provider source, emits a loop over the provider's output through
                    // the ControlInfoNode's item variable, passing the trimmed parameter text
                    // unchanged. The description field is found among the output SDT's root items
                    // by case-insensitive name, and its type decides whether ToString() is added.
                    DataProvider dp = (DataProvider)ci.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                    string collectionItemVarName = ci.GetVariableNameFromId("DataProviderSdtItem");
                    Jalnora.Genexus.Common.Objects.SDT outputSdt = dp.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                    Jalnora.Genexus.Common.Parts.SDT.SDTItem outputItem =
                        (Jalnora.Genexus.Common.Parts.SDT.SDTItem)outputSdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());
                    if (ci.Parameters != null && ci.Parameters.Data != null)
                    {
                        sb.AppendLine($"For &{collectionItemVarName} in {dp.Name}({ci.Parameters.Data.Trim()})");
                    }
                    else
                    {
                        sb.AppendLine($"For &{collectionItemVarName} in {dp.Name}()");
                    }

                    if (Helpers.IsStringDataType(outputItem.Type))
                    {
                        sb.AppendLine($"&{optionalVariable}.AddItem(&{collectionItemVarName}.{ci.DataProviderItemValues},&{collectionItemVarName}.{ci.DataProviderItemDescriptions})");
                    }
                    else
                    {
                        sb.AppendLine($"&{optionalVariable}.AddItem(&{collectionItemVarName}.{ci.DataProviderItemValues},&{collectionItemVarName}.{ci.DataProviderItemDescriptions}.ToString())");
                    }

                    sb.AppendLine("EndFor");
                }

                // Puts the stashed row value back after the reload, so the row keeps its selection
                // when that value is still among the new items.
                sb.AppendLine("&" + optionalVariable + " = &" + var.GetEffectiveVariableName());
            }
        }

        // Body of the Add event. For each counter value j below N, it raises the counter to j+1,
        // sets the newly opened row's combo to 0 and empties every filter's variable for that row,
        // using False for Boolean-based filters. The final Case clamps any counter at or above N
        // back to N, so clicking add with every row open changes nothing before ShowEnabledFilters
        // redraws. Example with N = 2 and counter 1: the counter becomes 2 and row 2's combo
        // becomes 0. Returns null when there are no rows.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            StringBuilder code;

            if (this.GetOptionalFilterCount() > 0)
            {
                int i = GetOptionalFilterCount();
                code = new StringBuilder();
                code.AppendLine("Do Case");
                for (int j = 0; j < i; j++)
                {
                    code.AppendLine(string.Format(CultureInfo.InvariantCulture, "Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), j));
                    code.AppendLine(string.Format(CultureInfo.InvariantCulture, "&{0} = {1}", GetVariableNameFromId("EnabledFilters"), j + 1));
                    code.AppendLine(string.Format(CultureInfo.InvariantCulture, "&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j + 1))));

                    foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
                    {
                        if (filter.BasedOn is null || filter.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                        {
                            code.AppendLine(string.Format(CultureInfo.InvariantCulture, "&{0}.SetEmpty()", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(j + 1))));
                        }
                        else
                        {
                            code.AppendLine(string.Format(CultureInfo.InvariantCulture, "&{0} = False", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(j + 1))));
                        }
                    }
                }

                code.AppendLine(string.Format(CultureInfo.InvariantCulture, "Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), i));
                code.AppendLine(string.Format(CultureInfo.InvariantCulture, "&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                code.AppendLine("EndCase");
                code.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
            }
            else
            {
                return null;
            }

            return code.ToString();
        }

        // Subroutine that opens the next row for a saved filter. It works like the Add event, but
        // sets the new row's combo to SelectedOption and copies the matching filter's own variable
        // into that row's variable. When collapsible filters start as ExpandedIfFiltered, it also
        // shows the inner table with the open classes, so restoring a saved filter expands the
        // section. Callers must set SelectedOption first, as the after-load code does.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int totalFilters = this.GetOptionalFilterCount();
            StringBuilder code = new StringBuilder();

            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.ExpandedIfFiltered)
            {
                code.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                code.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
                code.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
            }

            code.AppendLine("Do Case");
            for (int i = 0; i < totalFilters; i++)
            {
                code.AppendLine($"Case &{this.GetVariableNameFromId("EnabledFilters")} = {i}");
                code.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} = {i + 1}");
                code.AppendLine($"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = &{this.GetVariableNameFromId("SelectedOption")}");

                foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
                {
                    if (filter.BasedOn is null || filter.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                    {
                        code.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
                    }
                    else
                    {
                        code.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
                    }
                }

                // The inner Do Case numbers the filters from 1 in child order, matching the combo
                // values used everywhere else.
                code.AppendLine("Do Case");
                int j = 1;
                foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
                {
                    code.AppendLine($"Case &{this.GetVariableNameFromId("SelectedOption")} = {j}");
                    code.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))} = &{filter.GetEffectiveVariableName()}");
                    j++;
                }

                code.AppendLine("EndCase");
            }

            code.AppendLine($"Case &{this.GetVariableNameFromId("EnabledFilters")} >= {totalFilters}");
            code.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} = {totalFilters}");
            code.AppendLine("EndCase");
            code.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

            return code.ToString();
        }

        // Body of the delete event for one row. It decrements the counter, shifts every later row
        // up by one (its combo and each filter's row variable), clears the last row, redraws, and
        // then appends the grid's refresh call. Example with N = 3, deleting row 1: Opt1 = Opt2,
        // Opt2 = Opt3, and row 3 is cleared, so the remaining filters keep their order. Deleting
        // row N skips the shift loop and only clears row N.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder code = new StringBuilder();
            code.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} -= 1");

            int filterCount = this.GetOptionalFilterCount();
            for (int i = row; i < filterCount; i++)
            {
                code.AppendLine(string.Format(CultureInfo.InvariantCulture, "&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
                {
                    code.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i))} = &{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))}");
                }
            }

            // The last slot is always cleared after the shift, because its content has moved up a
            // row or, when row N itself is deleted, is being removed.
            code.AppendLine(string.Format(CultureInfo.InvariantCulture, "&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))));
            foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
            {
                if (filter.BasedOn is null || filter.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                {
                    code.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(filterCount))}.SetEmpty()");
                }
                else
                {
                    code.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(filterCount))} = False");
                }
            }

            code.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
            // The grid refresh call comes last, so at runtime it runs after the rows have been
            // compacted and redrawn.
            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(code);
            return code.ToString();
        }

        // A combo change only needs a redraw. ShowEnabledFilters removes the new choice from later
        // rows' combos and resets any later row that held it.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
        }

        // Body of ToggleSection when collapsible filters are enabled: it flips the inner table's
        // visibility and swaps the header section and textblock between the open and closed theme
        // classes. Returns null when collapsible filters are disabled.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder code = new StringBuilder();
                code.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                code.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                code.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = " + "ThemeClass:" + this.GetClosedHeaderSectionClass());
                code.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = " + "ThemeClass:" + this.GetClosedHeaderTextblockClass());
                code.AppendLine("Else");
                code.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                code.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = " + "ThemeClass:" + this.GetOpenHeaderSectionClass());
                code.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = " + "ThemeClass:" + this.GetOpenHeaderTextblockClass());
                code.AppendLine("EndIf");

                return code.ToString();
            }

            return null;
        }

        #endregion

        #region HTML

        // Classic markup: a titled group around a table holding the optional empty-state row, one
        // row per child and the add row. It is an empty string when there are no children. All N
        // rows are always rendered; which of them show is decided at runtime by
        // ShowEnabledFilters.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() <= 0)
                return string.Empty;

            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder code = new StringBuilder();

            code.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
            code.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                code.Append(WebForm.BeginTableRow());
                code.Append(WebForm.BeginTableCell());
                code.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                code.Append(WebForm.EndTableCell());
                code.Append(WebForm.EndTableRow());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendHTMLFormForFilterRow(code, i, settings);
            }

            AppendHTMLFormForAddButtonRow(code, settings);

            code.Append(WebForm.EndTable());
            code.Append(WebForm.EndGroup());
            return code.ToString();
        }

        // Renders one filter row as a nested table named after the row. It holds the delete
        // action, the row's combo, and one cell per filter child with that filter's row variable.
        // The delete action is an image when a remove image is configured and a button otherwise,
        // and both are bound to the row's delete event.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> varProps, imageProps;

            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());

            // Remove filter action
            sb.Append(WebForm.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProps));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebForm.EndTableCell());

            // Optional parameter
            sb.Append(WebForm.BeginTableCell());
            varProps = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, varProps));
            sb.Append(WebForm.EndTableCell());

            // Optional filters
            foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
            {
                // Each filter's row variable takes over the filter's attribute-section properties.
                // Its label is then hidden, and a dynamic control type is turned into its static
                // form, because the generated ShowEnabledFilters code loads its items.
                Dictionary<string, object> varVars = filter.GetPropertiesForAttributesSectionVariable();
                filter.AppendAbstractSpecificProperties(varVars);
                varVars["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(varVars);

                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i)), null, null, varVars));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Classic add row: an image with alternate text and tooltip when an add image is
        // configured, otherwise a captioned button; both are bound to the Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageProps));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        #endregion

        #region Abstract HTML

        // Declares the per-row row table and delete action, both of type Edit and named by
        // pattern. Row 2, for example, gives ids AdvancedFilterRow_2 and DeleteAction_2, which the
        // markup and visibility code look up by the same ids.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controlDef = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                controlDef.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Edit, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i)));
                controlDef.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Edit, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i)));
            }

            return controlDef;
        }

        // Responsive markup; an empty string when there are no children. With collapsible filters,
        // a container table holds a header whose textblock raises ToggleSection and starts with
        // the open classes, above the filters content. This header text comes from the settings'
        // AdvancedFiltersTitle rather than from Title. Without collapsible filters, a titled group
        // wraps the same content.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetOptionalFilterCount() <= 0)
                return string.Empty;

            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder code = new StringBuilder();

            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                code.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                code.Append(WebLayoutHelper.BeginTableRow());
                code.Append(WebLayoutHelper.BeginTableCell());

                code.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                code.Append(WebLayoutHelper.BeginTableRow());
                code.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> headerTextblockProperties = new Dictionary<string, object>();
                headerTextblockProperties["Event"] = this.GetEventNameFromId("ToggleSection");
                code.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, headerTextblockProperties));
                code.Append(WebLayoutHelper.EndTableCell());
                code.Append(WebLayoutHelper.EndTableRow());
                code.Append(WebLayoutHelper.EndTable());

                code.Append(WebLayoutHelper.EndTableCell());
                code.Append(WebLayoutHelper.EndTableRow());
                code.Append(WebLayoutHelper.BeginTableRow());
                code.Append(WebLayoutHelper.BeginTableCell());
                this.AppendAdvancedFiltersContent(settings, code);
                code.Append(WebLayoutHelper.EndTableCell());
                code.Append(WebLayoutHelper.EndTableRow());
                code.Append(WebLayoutHelper.EndTable());
            }
            else
            {
                code.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                this.AppendAdvancedFiltersContent(settings, code);
                code.Append(WebLayoutHelper.EndGroup());
            }

            return code.ToString();
        }

        // Shared inner table for both responsive branches. Its name must match the
        // "GroupInnerTable" control that the toggle, before-load and saved-filter code show and
        // hide.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                this.AppendAbstractFormForFilterRow(sb, i, settings);
            }

            this.AppendAbstractFormForAddButtonRow(sb, settings);
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Responsive counterpart of AppendHTMLFormForFilterRow. Here the delete image carries its
        // event through the eventGX property and its tooltip through title, and the combo's label
        // is hidden explicitly.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // Remove filter action
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                imageProps["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                imageProps["alt"] = settings.RemoveFilterActionAlternateText;
                imageProps["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebLayoutHelper.EndTableCell());

            // Optional parameter
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> varProps = new Dictionary<string, object>();
            varProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, varProps));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varVars = filter.GetPropertiesForAttributesSectionVariable();
                filter.AppendAbstractSpecificProperties(varVars);
                varVars["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(varVars);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varVars));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // When ControlType is a dynamic combo box or list box, rewrites it to the static kind and
        // removes the data-source keys, leaving the items to the code from
        // AppendRefreshFilterDynamicContent. Dictionaries without ControlType, and other control
        // types, are left unchanged. The matching keys are copied to an array before removal,
        // because removing entries while enumerating Keys would throw.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool transform = false;
                if ((int)varProps["ControlType"] == (int)ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox)
                {
                    transform = true;
                    varProps["ControlType"] = (int)ControlInfoNode.LanviRaControlType_Enum.ComboBox;
                }

                if ((int)varProps["ControlType"] == (int)ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
                {
                    transform = true;
                    varProps["ControlType"] = (int)ControlInfoNode.LanviRaControlType_Enum.ListBox;
                }

                if (transform)
                {
                    string[] toDelete = new string[] { "DataSourceFrom",
                                                       "DataProvider",
                                                       "DataProviderParameters",
                                                       "ControlItemValues",
                                                       "ControlItemDescription",
                                                       "DPItemValuesFieldSpecifier",
                                                       "DPItemDescriptionFieldSpecifier",
                                                       "ControlWhere",
                                                       "ControlRestrictedBy",
                                                       "FilterOperator",
                                                       "ControlSortDescription" };
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // Responsive add row: an image carrying the Add event through eventGX plus alt and title,
        // or a captioned button bound to the same event.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> imageProps;

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.AddFilterActionAlternateText;
                imageProps["title"] = settings.AddFilterActionTooltip;
                imageProps["eventGX"] = this.GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imageProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        #endregion

        #region Private methods

        // Theme classes for the collapsed and expanded header. The open pair is what the
        // responsive markup renders initially; ToggleSection, the before-load code and the
        // saved-filter subroutine switch between the two pairs.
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

        // True for non-null, non-empty text. Both the markup and the row-visibility code check it,
        // so the empty-state textblock is never referenced unless it was rendered.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(this.EmptyStateText);
        }

        // Internal id of row i's table, for example "AdvancedFilterRow_2". GetDynamicControls
        // declares it and the markup and visibility code look it up.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "AdvancedFilterRow_{0}", i);
        }

        // The doubled braces produce a literal {InternalName} placeholder: i = 2 yields
        // "{InternalName}_AdvancedFilterRow2".
        private string GetControlNamePatternForFilterRow(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "{{InternalName}}_AdvancedFilterRow{0}", i);
        }

        // Internal id of row i's delete action, such as "DeleteAction_3"; used by
        // GetDynamicControls and by both markup variants.
        private string GetControlInternalIdForDeleteAction(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "DeleteAction_{0}", i);
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "{{InternalName}}_DeleteAction{0}", i);
        }

        // Internal id of row i's combo variable. It is shared by GetDynamicVariables, GetVariables
        // and every generated line that reads or writes a row's choice.
        private string GetVariableInternalIdForFilterOption(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "FilterOption_{0}", i);
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "{{InternalName}}_FilterOption{0}", i);
        }

        // Id of row i's combo Click event. Its name pattern binds the event to the Click of that
        // row's combo variable.
        private string GetEventInternalIdForClickEvent(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "FilterOption{0}_Click", i);
        }

        private string GetEventNamePatternForClickEvent(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "&{{InternalName}}_FilterOption{0}.Click", i);
        }

        // Id of row i's delete event. GetMethod matches on it, and both markup variants bind the
        // delete action to its event name.
        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return string.Format(CultureInfo.InvariantCulture, "'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // The number of rows is the total child count, not only the VariableNode children. Every
        // per-row loop, declaration and markup row in this class uses it.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }

        #endregion

        #region IWebFormElement

        public override int GetHelpPageId() => 20593;

        #endregion
    }
}
