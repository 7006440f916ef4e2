/*
 * Builds a filter panel for a grid in which the end user adds, picks and removes filter rows while
 * the page runs. Each child variable node is one optional filter, and the number of rows equals
 * the number of children. Every row has an integer option combo, a delete control and click and
 * delete events, and every child filter supplies its own per-row variable, so each row holds a
 * copy of every filter but shows only the selected one. The generated Add, AddSavedAdvancedFilter,
 * delete and click code share two integer variables: EnabledFilters, the visible row count, and
 * SelectedOption, a scratch value. Each of these routines ends by running ShowEnabledFilters. The
 * internal Append methods produce no routine of their own; they write fragments into a caller's
 * StringBuilder, while GetWebForm and GetAbstractWebForm emit the two layout forms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the fixed members, whose generated names are built from the
    // {InternalName} placeholder. The numbered per-row members are added at generation time by
    // GetDynamicVariables, GetDynamicControls and GetDynamicMethods: the option variables, the row
    // and delete controls, and the delete and click events. Their ids must stay in step with the
    // private id helpers at the end of the class.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
    [ControlDef("Group", ControlType_Enum.Void, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Void, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Void, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Void, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("AddAction", ControlType_Enum.Void, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Void, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Void, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        // Caption of the non-collapsible group in both layout forms. Its default comes from
        // settings through GetDefaultValue. The collapsible header in GetAbstractWebForm reads the
        // settings title directly instead of this property.
        [BaseDesignerNodeDefaultValueResolverAttribute(null)]
        [NodePropertyDefinition]
        public string Title
        {
            get
            {
                return GetPropertyValue<string>("Title");
            }
            set
            {
                SetPropertyValue("Title", value);
            }
        }

        // When this is null or empty, HasEmptyStateText is false. In that case neither layout
        // emits the empty-state textblock, and the row-visibility code emits no visibility line
        // for it.
        [BaseDesignerNodeDefaultValueResolverAttribute(null)]
        [NodePropertyDefinition]
        public string EmptyStateText
        {
            get
            {
                return GetPropertyValue<string>("EmptyStateText");
            }
            set
            {
                SetPropertyValue("EmptyStateText", value);
            }
        }

        // Supplies defaults for the two properties from the web panel designer settings. It
        // returns true only when the setting isn't null, so a null setting leaves the property
        // without a default. Any other property name gets null and false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
                return value != null;
            }
            else
            {
                if (propertyName == "EmptyStateText")
                {
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
                    return value != null;
                }
                else
                {
                    value = null;
                    return false;
                }
            }
        }

        // Validation stops at the first failed rule, so a panel that breaks both rules reports
        // only the smooth-UX error. The code assumes the form root is a WebFormNode and that a
        // BaseGridNode ancestor exists, because both results are used without a check.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            else
            {
                if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        // Adds one private variable definition per row, numbered from 1. With three children this
        // yields FilterOption_1 to FilterOption_3, named from the pattern
        // "{InternalName}_FilterOption1" and onward.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> dynamicVariables = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicVariables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(i), true));
            }
            return dynamicVariables;
        }

        // Gives the types of the declared variables: EnabledFilters, SelectedOption and one option
        // variable per row, all INT. It yields nothing when there are no children, matching the
        // layout methods, which emit nothing then. As an iterator, the body runs only when the
        // result is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Children.Count > 0)
            {
                Variable variable = new Variable(varPart);
                variable.Type = eDBType.INT;
                yield return new FormVariable(variable, "EnabledFilters");

                variable = new Variable(varPart);
                variable.Type = eDBType.INT;
                yield return new FormVariable(variable, "SelectedOption");

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    variable = new Variable(varPart);
                    variable.Type = eDBType.INT;
                    // Only the per-row option variables get ControlType set here; the two counter
                    // variables keep their default properties.
                    variable.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        // Adds two events per row: DeleteRow_i, which the row's delete control raises, and
        // FilterOption{i}_Click, whose pattern names the option combo's own Click event.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> dynamicMethods = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(i), true));
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(i), true));
            }
            return dynamicMethods;
        }

        // Resolves dynamic method ids by scanning rows 1 to N. A delete id gets code built for its
        // own row number. Every click id gets the same body, because a combo change is handled
        // entirely by ShowEnabledFilters rebuilding all rows. Any other id goes to the base
        // implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                {
                    return GenerateDeleteFilterRowEvent(i);
                }
                if (method.InternalId == GetEventInternalIdForClickEvent(i))
                {
                    return GenerateFilterOptionClickEvent();
                }
            }
            return base.GetMethod(method);
        }

        // Generated methods take no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters the user added to these methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Writes code that turns the row UI into values of each filter's main variable. It first
        // resets every main variable: to False when the filter is based on a boolean type,
        // otherwise with SetEmpty. This way, a filter that no row selects carries no value. Then,
        // for each row, a Do Case on that row's option copies the row's copy into the filter it
        // selects. For example, with filters A and B and FilterOption_1 = 2, &B gets B's row-1
        // variable and A stays empty. Option 0 matches no Case, so an unselected row contributes
        // nothing.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            // The array fixes the child order, so position j+1 in the Case lines means the same
            // filter as the option numbers used in the combos.
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode optionalFilter in optionalFilters)
            {
                // A filter without BasedOn is treated as non-boolean and reset with SetEmpty.
                if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = False");
                }
                else
                {
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + ".SetEmpty()");
                }
            }

            // If two rows held the same option, the later row's Case would overwrite the earlier
            // one. ShowEnabledFilters resets duplicates to 0, so this doesn't happen after it
            // runs.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = &" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)));
                }

                sb.AppendLine("EndCase");
            }
        }

        // Emits code only when there are children. It sets the row count to 0 and runs
        // ShowEnabledFilters, so every row hides and only the add action, plus the empty-state
        // text if any, remains. When collapsible filters are on and the start state isn't
        // AlwaysOpened, the section also starts closed, using the closed header classes. Finally,
        // every row's option is set to 0.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if ((Children.Count > 0))
            {
                sb.AppendLine();
                sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine(string.Concat("Do ", GetEventNameFromId("ShowEnabledFilters")));
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.AlwaysOpened)
                {
                    sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                    sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetClosedHeaderSectionClass()));
                    sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetClosedHeaderTextblockClass()));
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // For each filter, in child order, whose main variable isn't empty, it sets SelectedOption
        // to the filter's 1-based position and runs AddSavedAdvancedFilter, which appends a row
        // and copies the value into it. For example, with filters A, B and C and only A and C set,
        // this gives row 1 with option 1 and row 2 with option 3. That subroutine counts up from
        // EnabledFilters, so the count must start at 0, as the Before fragment sets it.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFilter = optionalFilters[i];
                sb.AppendLine("If not &" + optionalFilter.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Builds a Do Case on EnabledFilters for each value from 0 to N-1. The case raises the
        // count by one and prepares the newly shown row, number count+1: its option goes to 0 and
        // every filter's copy for it is reset, so a row left over from earlier use starts blank.
        // For example, with N=3 and count 1, the count becomes 2, FilterOption_2 becomes 0 and the
        // row-2 copies are cleared. The Case for values of N or more pins the count at N, so it
        // never passes the number of rows. Returns null, meaning no event body, when there are no
        // children.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            int optionalFilterCount = GetOptionalFilterCount();
            if ((optionalFilterCount > 0))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");
                for (int i = 0; (i < optionalFilterCount); i++)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                    foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
                    {
                        if (optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                        {
                            sb.AppendLine(string.Format("&{0} = False", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                        else
                        {
                            sb.AppendLine(string.Format("&{0}.SetEmpty()", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                    }
                }

                sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
                sb.AppendLine("EndCase");
                sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
                return sb.ToString();
            }
            return null;
        }

        // Appends a row the same way the Add event does, but sets the new row's option to
        // SelectedOption and copies the matching filter's main variable into that row's copy. When
        // collapsible filters start IsOpened, the section is opened first so restored filters are
        // visible. Callers must set SelectedOption beforehand. The trailing ShowEnabledFilters
        // reuses SelectedOption as scratch, so its value doesn't survive the call.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int filters = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();
            if ((settings.GenerateCollapsibleAdvancedFilters && (settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.IsOpened)))
            {
                sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetOpenHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetOpenHeaderTextblockClass()));
            }

            sb.AppendLine("Do Case");
            for (int filter = 0; (filter < filters); filter++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), filter));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), (filter + 1)));
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filter + 1)), GetVariableNameFromId("SelectedOption")));
                foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
                {
                    if ((optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN))
                    {
                        sb.AppendLine(string.Format("&{0} = False", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter((filter + 1)))));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter((filter + 1)))));
                    }
                }

                // Inside the nested Do Case, option numbers follow child order from 1, the same
                // numbering the combo items and the After fragment use.
                sb.AppendLine("Do Case");
                int option = 1;
                foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter((filter + 1))) + " = &" + optionalFilter.GetEffectiveVariableName());
                    option++;
                }

                sb.AppendLine("EndCase");
            }

            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filters));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filters));
            sb.AppendLine("EndCase");
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            return sb.ToString();
        }

        // Removes a row by shifting every later row up one place: for i from row to N-1, row i
        // takes row i+1's option and all its filter copies. Row N is then cleared: option 0 and
        // copies reset. For example, with N=3, deleting row 1 gives row1←row2 and row2←row3,
        // clears row 3, and the count goes from 3 to 2. Deleting row N skips the loop and only
        // clears that row.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            // The count drops first. The shift and clear steps don't read it, and
            // ShowEnabledFilters then hides the now-unused last row.
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));
            int filters = GetOptionalFilterCount();
            for (int i = row; (i < filters); i++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption((i + 1)))));
                foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter((i + 1)))));
                }
            }

            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filters))));
            foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
            {
                if (optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Format("&{0} = False", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(filters))));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(filters))));
                }
            }

            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            // After the rows are rebuilt, the grid parent adds its refresh call, so the grid is
            // reloaded without the removed filter.
            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // Only reruns ShowEnabledFilters. That makes other rows' combos drop or regain the chosen
        // option and shows the selected filter's control in the changed row.
        private string GenerateFilterOptionClickEvent()
        {
            return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
        }

        // Opens or closes the section according to the inner table's current visibility, switching
        // both header classes at the same time. Returns null when collapsible filters are off,
        // when GetAbstractWebForm places no header textblock to raise this event.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Concat("If ", GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetClosedHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetClosedHeaderTextblockClass()));
                sb.AppendLine("Else");
                sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetOpenHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetOpenHeaderTextblockClass()));
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        // Rebuilds, in this order, the option combos, the row visibility and the per-row filter
        // visibility. The combos go first because the last step reads the options after duplicates
        // are reset. Returns null when there are no children.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if ((Children.Count > 0))
            {
                VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
                StringBuilder sb = new StringBuilder();
                AppendFilterOptionVariableInitialization(sb, optionalFilters);
                AppendFilterRowVisibilityInitialization(sb);
                AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
                return sb.ToString();
            }
            return null;
        }

        // For each row i, the current value is saved into SelectedOption, and the combo is cleared
        // and given item 0 with the empty text. It then gets one item per filter, numbered j+1,
        // with that filter's description. From row 2 on, an item is added only if no earlier row
        // holds it, so a filter can be chosen in at most one row. The saved value is restored only
        // if no earlier row holds it; otherwise the row falls back to 0. For example, if rows 1
        // and 2 both hold 2, row 1 keeps 2, while row 2 offers 0, 1 and 3 and becomes 0.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            for (int i = 1; (i <= GetOptionalFilterCount()); i++)
            {
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
                // The empty-item text from settings is placed between quotes in the generated code
                // as it stands.
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");
                for (int j = 0; (j < optionalFilters.Length); j++)
                {
                    if ((i != 1))
                    {
                        // Builds one condition for each earlier row k from 1 to i-1, joined with
                        // "and". For row 3 and filter 2, this gives a test that both option 1 and
                        // option 2 differ from 2.
                        string[] availableItemConditions = new string[i - 1];
                        for (int k = 1; (k < i); k++)
                        {
                            availableItemConditions[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }

                        sb.AppendLine("If " + string.Join(" and ", availableItemConditions));
                    }

                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), (j + 1), optionalFilters[j].GetDescriptionValue()));

                    if ((i != 1))
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                if ((i != 1))
                {
                    string[] selectedOptionConditions = new string[i - 1];
                    for (int k = 1; (k < i); k++)
                    {
                        selectedOptionConditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
                    }

                    sb.AppendLine("If " + string.Join(" and ", selectedOptionConditions));
                }

                // Row 1 has no earlier rows, so it always restores its saved value and needs no If
                // or Else.
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId("SelectedOption"));

                if ((i != 1))
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Builds a Do Case on EnabledFilters with one Case for each count from 0 to N. Row i is
        // visible when i is less than or equal to the count, the empty-state text only at 0, and
        // the add action everywhere except when the count equals N. bool.ToString gives "True" or
        // "False", which go into the generated code as literals. For example, with N=2 and count
        // 1, row 1 is True, row 2 False and the add action True. A count outside 0 to N matches no
        // Case.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int numberOfVisibleFilters = 0; (numberOfVisibleFilters <= GetOptionalFilterCount()); numberOfVisibleFilters++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), numberOfVisibleFilters));
                if (HasEmptyStateText())
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (numberOfVisibleFilters == 0).ToString()));
                }

                for (int i = 1; (i <= GetOptionalFilterCount()); i++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(i)), (i <= numberOfVisibleFilters).ToString()));
                }

                sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != numberOfVisibleFilters).ToString()));
            }

            sb.AppendLine("EndCase");
        }

        // For each row, it first hides every filter's copy, then shows only the copy whose 1-based
        // child position equals the row option. Option 0 leaves all copies hidden. Dynamic item
        // lists are refreshed just before the selected copy is shown.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; (i <= GetOptionalFilterCount()); i++)
            {
                foreach (VariableNode hiddenFilter in optionalFilters)
                {
                    sb.AppendLine("&" + hiddenFilter.GetVariableNameFromId(hiddenFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
                }

                sb.AppendLine("Do Case");
                for (int j = 0; (j < optionalFilters.Length); j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }

                sb.AppendLine("EndCase");
            }
        }

        // Acts only on a filter whose control info is a DynamicComboBox or DynamicListBox. The row
        // copy's value is parked in the filter's main variable while the item list is cleared and
        // refilled, then copied back, so the main variable still holds that row's value afterward.
        // Items come either from a For Each over attributes or from a For loop over a data
        // provider's output.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
            if (((controlInfo != null)
                        && (controlInfo.ControlType == LanviRaControlType_Enum.DynamicComboBox || controlInfo.ControlType == LanviRaControlType_Enum.DynamicListBox)))
            {
                string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
                sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
                sb.AppendLine("&" + filterVariableName + ".Clear()");
                if (controlInfo.EmptyItem)
                {
                    // The optional empty item takes the null value of the variable's own type as
                    // its value, with the caption from the control info.
                    sb.AppendLine("&" + filterVariableName + ".AddItem(nullvalue(&" + filterVariableName + "), \"" + controlInfo.EmptyItemText + "\")");
                }

                if ((controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes))
                {
                    // Both references are expected to resolve to attributes, because their names
                    // and type are read below without a check.
                    Jalnora.Genexus.Common.Objects.Attribute attValues = controlInfo.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    Jalnora.Genexus.Common.Objects.Attribute attDescriptions = controlInfo.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    sb.AppendLine("For Each");
                    // When SortDescriptions is set, the For Each is ordered by the description
                    // attribute.
                    if ((controlInfo.SortDescriptions))
                    {
                        sb.AppendLine(string.Concat("order ", attDescriptions.Name));
                    }

                    if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
                    {
                        // The conditions text is split on ';', each piece is trimmed and blanks
                        // are dropped. For example, "A > 1; ;B = 2" yields two where lines.
                        foreach (string condition in controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                        {
                            sb.AppendLine(string.Concat("where ", condition));
                        }
                    }

                    // A description attribute that isn't a string type is converted with
                    // ToString() in the generated code, so every item gets a text description.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attDescriptions.Type))
                    {
                        sb.AppendLine("&" + filterVariableName + ".AddItem(" + attValues.Name + "," + attDescriptions.Name + ")");
                    }
                    else
                    {
                        sb.AppendLine("&" + filterVariableName + ".AddItem(" + attValues.Name + "," + attDescriptions.Name + ".ToString())");
                    }

                    sb.AppendLine("EndFor");
                }
                else if ((controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider))
                {
                    // The loop variable is the filter's ControlInfoDataProviderItem. The
                    // description item is looked up in the provider's OutputSDT structure only to
                    // decide whether ToString() is needed, so the provider is expected to
                    // reference an SDT that contains that item.
                    Jalnora.Genexus.Common.Objects.DataProvider dataProvider = ((Jalnora.Genexus.Common.Objects.DataProvider)(var.GetValuesDataProvider()));
                    string recordName = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                    string recordDescription = var.GetDataProviderItemDescription();
                    string recordValue = var.GetDataProviderItemValue();
                    SDTItem selectedDescriptionItemInDataProvider = ((SDTItem)((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(recordDescription)));
                    sb.AppendLine(string.Format("For &{0} in {1}({2})", recordName, dataProvider.QualifiedName, var.GetDataProviderParameters()));
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(selectedDescriptionItemInDataProvider.Type))
                    {
                        sb.AppendLine("&" + filterVariableName + ".AddItem(&" + recordName + "." + recordValue + ",&" + recordName + "." + recordDescription + ")");
                    }
                    else
                    {
                        sb.AppendLine("&" + filterVariableName + ".AddItem(&" + recordName + "." + recordValue + ",&" + recordName + "." + recordDescription + ".ToString())");
                    }

                    sb.AppendLine("EndFor");
                }

                // Restores the row copy's value after its list is refilled. A value missing from
                // the new list is still assigned.
                sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
            }
        }

        // Edits a filter's property bag in place before its per-row copy is laid out. A boxed int
        // ControlType of 4 becomes 0, and 7 becomes 6. Only when one of these remaps happened are
        // the listed data-source keys removed. Any other value, a missing key or a ControlType
        // that isn't a boxed int leaves the bag unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool transformed = false;
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 4)
                {
                    transformed = true;
                    varProps["ControlType"] = 0;
                }

                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 7)
                {
                    transformed = true;
                    varProps["ControlType"] = 6;
                }

                if (transformed)
                {
                    string[] toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    // ToArray takes a snapshot of the matching keys before any removal, because
                    // removing entries while enumerating the Keys view would make the enumerator
                    // throw.
                    foreach (string key in varProps.Keys.Where(x => toDelete.Contains(x)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // Emits the HTML form: a group titled with Title holds the GroupInnerTable, which the
        // collapse code shows and hides. Inside it come an optional empty-state row, one row per
        // filter and the add-action row. Every row is always emitted, and the generated
        // ShowEnabledFilters code hides the rows beyond the current count. Returns an empty string
        // when there are no children.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if ((Children.Count > 0))
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                sb.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));
                if (HasEmptyStateText())
                {
                    sb.Append(WebForm.BeginTableRow());
                    sb.Append(WebForm.BeginTableCell());
                    sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                    sb.Append(WebForm.EndTableCell());
                    sb.Append(WebForm.EndTableRow());
                }

                for (int i = 1; (i <= GetOptionalFilterCount()); i++)
                {
                    AppendHTMLFormForFilterRow(sb, i, settings);
                }

                AppendHTMLFormForAddButtonRow(sb, settings);
                sb.Append(WebForm.EndTable());
                sb.Append(WebForm.EndGroup());
                return sb.ToString();
            }
            return string.Empty;
        }

        // Lays out one row as a nested table named by the row control id and styled with the row
        // class. The first cell holds the delete action: an image with alt text when an image is
        // configured, otherwise a button, and both raise DeleteRow_i. The next cell holds the
        // option combo, followed by one cell per filter copy.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> removeFilterButtonProperties = new Dictionary<string, object>();
                removeFilterButtonProperties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, removeFilterButtonProperties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> varProps = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, varProps));
            sb.Append(WebForm.EndTableCell());
            foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
            {
                // Each copy starts from the filter's own attributes-section and abstract
                // properties. Its label is turned off, and TransformDynamicControlInfoToStatic
                // strips the dynamic data-source settings.
                Dictionary<string, object> optionalFilterProps = optionalFilter.GetPropertiesForAttributesSectionVariable();
                optionalFilter.AppendAbstractSpecificProperties(optionalFilterProps);
                optionalFilterProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(optionalFilterProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), null, (ControlInfo)null, optionalFilterProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // The add action is an image with alt text when an image is configured, otherwise a
        // button, and both raise the Add event. Its AddAction id is the control that
        // row-visibility code hides once every row is in use.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (!(settings.AddFilterActionImage == null))
            {
                Dictionary<string, object> addFilterActionProperties = new Dictionary<string, object>();
                addFilterActionProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, addFilterActionProperties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Adds two dynamic controls per row, AdvancedFilterRow_i and DeleteAction_i, whose names
        // the layout methods look up through the same helpers.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> dynamicControls = new Collection<ControlDefAttribute>();
            for (int i = 1; (i <= GetOptionalFilterCount()); i++)
            {
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i), true));
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i), true));
            }

            return dynamicControls;
        }

        // With collapsible filters, it emits an outer ContainerTable holding a header row and a
        // content row. The header row's HeaderSection table holds HeaderTextblock, whose Event
        // property raises ToggleSection. Header section and textblock start with the open classes,
        // and the Before fragment closes them at runtime unless the start state is AlwaysOpened.
        // Without collapsible filters, the content sits in a group titled with Title.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if ((Children.Count > 0))
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    Dictionary<string, object> headerSectionEventProperties = new Dictionary<string, object>();
                    headerSectionEventProperties["Event"] = GetEventNameFromId("ToggleSection");
                    // The header text comes from the settings title, not from the Title property.
                    sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, headerSectionEventProperties));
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
                else
                {
                    sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                    AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndGroup());
                }

                return sb.ToString();
            }
            return string.Empty;
        }

        // Shared by both branches, the content is the GroupInnerTable with the optional
        // empty-state row, one row per filter and the add-action row. The toggle, the Before
        // fragment and AddSavedAdvancedFilter change its Visible by this id.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));
            if (HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; (i <= GetOptionalFilterCount()); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            AppendAbstractFormForAddButtonRow(sb, settings);
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Matches the HTML row structure. The differences are that the image's event and tooltip
        // go in as eventGX and title properties rather than arguments, and that the combo gets
        // labelPosition None.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> removeFilterButtonProperties = new Dictionary<string, object>();
                // The image helper here takes no event argument, so the delete event is attached
                // through this property.
                removeFilterButtonProperties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                removeFilterButtonProperties["alt"] = settings.RemoveFilterActionAlternateText;
                removeFilterButtonProperties["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), removeFilterButtonProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> filterOptionProps = new Dictionary<string, object>();
            filterOptionProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (ControlInfo)null, filterOptionProps));
            sb.Append(WebLayoutHelper.EndTableCell());
            foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = optionalFilter.GetPropertiesForAttributesSectionVariable();
                optionalFilter.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, (ControlInfo)null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Matches the HTML add row, with the image's event and tooltip passed as eventGX and title
        // properties.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (!(settings.AddFilterActionImage == null))
            {
                Dictionary<string, object> addFilterActionProperties = new Dictionary<string, object>();
                addFilterActionProperties["alt"] = settings.AddFilterActionAlternateText;
                addFilterActionProperties["title"] = settings.AddFilterActionTooltip;
                addFilterActionProperties["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), addFilterActionProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // The four class names appear both in the abstract layout and in generated code. Layout
        // and AddSavedAdvancedFilter use the open pair; the Before fragment uses the closed pair;
        // the toggle switches between the two. Renaming one means changing every use together.
        private string GetClosedHeaderTextblockClass()
        {
            return ("TextBlock_LineSeparatorClose");
        }

        private string GetClosedHeaderSectionClass()
        {
            return ("Section_LineSeparatorClose");
        }

        private string GetOpenHeaderTextblockClass()
        {
            return ("TextBlock_LineSeparatorOpen");
        }

        private string GetOpenHeaderSectionClass()
        {
            return ("Section_LineSeparatorOpen");
        }

        // This is the single test that decides whether the empty-state textblock and its
        // visibility line are emitted.
        private bool HasEmptyStateText()
        {
            return !(string.IsNullOrEmpty(EmptyStateText));
        }

        // Each helper pair gives an internal id and a name pattern for row i. In the patterns,
        // "{{" and "}}" are format escapes that leave a literal {InternalName} placeholder. For
        // example, row 2 gives "AdvancedFilterRow_2" and "{InternalName}_AdvancedFilterRow2".
        // GetMethod and the FromId lookups compare against these ids, so a format change must
        // match everywhere.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return (string.Format("AdvancedFilterRow_{0}", i));
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return (string.Format("{{InternalName}}_AdvancedFilterRow{0}", i));
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            return (string.Format("DeleteAction_{0}", i));
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return (string.Format("{{InternalName}}_DeleteAction{0}", i));
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            return (string.Format("FilterOption_{0}", i));
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return (string.Format("{{InternalName}}_FilterOption{0}", i));
        }

        private string GetEventInternalIdForClickEvent(int i)
        {
            return (string.Format("FilterOption{0}_Click", i));
        }

        // Unlike the delete pattern, this one names the option variable's Click event with a
        // leading & rather than a quoted event name.
        private string GetEventNamePatternForClickEvent(int i)
        {
            return (string.Format("&{{InternalName}}_FilterOption{0}.Click", i));
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return (string.Format("DeleteRow_{0}", i));
        }

        // The delete pattern is a quoted user event name that includes the row number.
        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return (string.Format("'E_{{InternalName}}_DeleteRow{0}'", i));
        }

        // The row count is the number of children. Every numbered loop runs from 1 to this count,
        // and option values 1 to N map to children in GetChildrenByType order.
        internal int GetOptionalFilterCount()
        {
            return Children.Count;
        }

        public override int GetHelpPageId()
        {
            return 20593;
        }

    }
}
