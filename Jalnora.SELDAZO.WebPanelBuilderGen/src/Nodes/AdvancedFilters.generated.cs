/*
 * Generates the designer artifacts and the runtime script for an advanced-filters block in a web
 * panel. Each child filter variable can be shown in one of N slot rows, where N is the child
 * count, and the user picks the filter a row shows from that slot's combo. The class attributes
 * and the GetDynamic* methods declare the fixed and per-slot variables, controls and events.
 * GetWebForm and GetAbstractWebForm emit the layout, and the Generate* and Append* methods emit
 * script. The generated code shares state through the EnabledFilters row count, the SelectedOption
 * scratch index and the FilterOption_i slot values, and most events end by running
 * ShowEnabledFilters, which rebuilds the combos and visibility from that state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Fixed members this node contributes, each named by a pattern whose {InternalName}
    // placeholder is filled per instance. EnabledFilters holds how many slot rows are visible, and
    // SelectedOption is a scratch option index passed between the generated subroutines. The
    // per-slot rows, delete actions, combos and events come from the GetDynamic* methods further
    // down.
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.InternalUse, "{InternalName}_EnabledFilters", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.InternalUse, "{InternalName}_SelectedOption", true)]
    [ControlDef("Group", ControlType_Enum.Group , ControlVisibilityType_Enum.InternalUse, "{InternalName}_ContainerGroup", true) ]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Reference , MethodVisibilityType_Enum.InternalUse, "'E_{InternalName}_AddSavedFilter'", true) ]
    [MethodDef("ToggleSection", MethodType_Enum.Event , MethodVisibilityType_Enum.InternalUse, "'E_{InternalName}_ToggleSection'", true) ]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Reference , MethodVisibilityType_Enum.InternalUse, "'E_{InternalName}_ShowEnabledFilters'", true) ]
    [ControlDef("HeaderTextblock", ControlType_Enum.Group , ControlVisibilityType_Enum.InternalUse, "{InternalName}_HeaderTextblock", true) ]
    [MethodDef("Add", MethodType_Enum.Event , MethodVisibilityType_Enum.InternalUse, "'E_{InternalName}_AddFilter'", true) ]
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("HeaderSection", ControlType_Enum.Group , ControlVisibilityType_Enum.InternalUse, "{InternalName}_HeaderSection", true) ]
    [ControlDef("AddAction", ControlType_Enum.Group , ControlVisibilityType_Enum.InternalUse, "{InternalName}_AddAction", true) ]
    [ControlDef("GroupInnerTable", ControlType_Enum.Group , ControlVisibilityType_Enum.InternalUse, "{InternalName}_GroupInnerTable", true) ]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Group , ControlVisibilityType_Enum.InternalUse, "{InternalName}_EmptyStateTextblock", true) ]
    [ControlDef("ContainerTable", ControlType_Enum.Group , ControlVisibilityType_Enum.InternalUse, "{InternalName}_ContainerTable", true) ]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        public AdvancedFilters(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        #region Properties

        // Caption of the titled group, or the text of the collapsible header. When unset,
        // GetDefaultValue supplies the designer-wide setting.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Message shown only while no slot row is enabled. A null or empty value removes the
        // empty-state textblock from both forms and from the row-visibility script.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        #endregion

        #region Methods

        // Falls back to the web panel designer settings for Title and EmptyStateText. It returns
        // false for any other property name, and also when the setting itself is null, so the
        // caller can tell that no default was found.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
            }

            else if (propertyName == "EmptyStateText")
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
            }

            else 
            {
                value = null;
            }

            return value != null;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            WebFormNode webform = this.FormDesignerPart.RootElement as WebFormNode;
            // The block needs a root WebFormNode with smooth UX enabled. The error is reported
            // against this node, and validation stops before the grid check.
            if (webform == null || !webform.HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // Slot rows are rejected when the parent grid's type is SDTGrid.
            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            return true;
        }

        // Declares one combo variable per slot, FilterOption_1 through FilterOption_N. These IDs
        // must match the ones GetVariables and the script generators use. With no children the
        // list is empty.
        public IEnumerable<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variables.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.InternalUse, this.GetVariableNamePatternForFilterOption(i), true));
            }

            return variables;
        }

        // Supplies typed definitions for two numeric state variables and one numeric combo per
        // slot. Nothing is yielded when there are no children, so EnabledFilters and
        // SelectedOption get no definition from here in that case.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.GetOptionalFilterCount() <= 0)
            {
                yield break;
            }

            Variable vr = new Variable(varPart);
            // EnabledFilters is numeric because the generated code compares it with slot counts
            // and increments or decrements it.
            vr.Type = eDBType.NUMERIC;
            yield return new FormVariable(vr, "EnabledFilters");

            vr = new Variable(varPart);
            vr.Type = eDBType.NUMERIC;
            yield return new FormVariable(vr, "SelectedOption");

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                vr = new Variable(varPart);
                vr.Type = eDBType.NUMERIC;
                // Each slot variable gets ControlType 0 before it is yielded. Its items are not
                // fixed here; they are rebuilt at runtime by the code ShowEnabledFilters emits.
                vr.SetPropertyValue("ControlType", 0);
                yield return new FormVariable(vr, this.GetVariableInternalIdForFilterOption(i));
            }
        }

        // For each slot i, declares a DeleteRow_i event fired by the row's delete action and a
        // FilterOption_i Click event on the slot combo. GetMethod below generates both bodies.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, this.GetEventNamePatternForDeleteEvent(i), true));
                methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, this.GetEventNamePatternForClickEvent(i), true));
            }

            return methods;
        }

        // Matches dynamic event IDs by scanning slots 1..N. A delete ID gets the shift-down code
        // for its row. A click ID only reruns ShowEnabledFilters, so the other combos and the
        // shown filter variable follow the new choice. Every other ID, including the
        // attribute-declared ones, goes to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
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

        // No parameters are declared for any generated method, and KeepUserParameters below
        // reports that user-edited parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Emits the code that copies slot values back into each child's own filter variable before
        // the grid refreshes. Every child variable is reset first (boolean ones to False, others
        // through SetEmpty), so a filter not chosen in any slot ends up empty.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] vars = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < vars.Length; i++)
            {
                VariableNode variable = vars[i];
                if (variable.BasedOn != null && variable.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    // Boolean variables are reset to False rather than SetEmpty. The same split
                    // recurs wherever this class blanks a variable.
                    sb.AppendLine(String.Concat("&", variable.GetEffectiveVariableName(), " = False"));
                }
                else
                {
                    sb.AppendLine(String.Concat("&", variable.GetEffectiveVariableName(), ".SetEmpty()"));
                }
            }

            // For each slot, a Do Case maps the slot's option number k to the k-th VariableNode
            // child. Example: with FilterOption1 = 2, the second child's variable receives its
            // slot-1 copy. A slot holding 0 matches no case and copies nothing. If two slots held
            // the same option, the later slot's assignment would be the value left.
            for (int filteroption = 1; filteroption <= this.GetOptionalFilterCount(); filteroption++)
            {
                sb.AppendLine("Do Case");
                for (int i = 0; i < vars.Length; i++)
                {
                    VariableNode variable = vars[i];
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filteroption)), (i + 1)));

                    sb.AppendLine( String.Concat("&", variable.GetEffectiveVariableName(), " = &", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(filteroption))));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits start-up code that begins with no rows enabled. EnabledFilters is set to 0,
        // ShowEnabledFilters runs to apply that visibility, and then every slot combo is reset to
        // 0. Nothing is emitted when there are no children.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.GetOptionalFilterCount() <= 0)
            {
                return;
            }

            sb.AppendLine();
            sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("EnabledFilters"), " = 0"));
            sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("ShowEnabledFilters")));

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // Collapses the inner table and applies the closed header classes when collapsible
            // filters are on and the start state is anything other than Open. The abstract form
            // always renders the open classes, so this code is what makes a closed start take
            // effect.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
            {
                sb.AppendLine(String.Concat(this.GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", this.GetClosedHeaderSectionClass()));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", this.GetClosedHeaderTextblockClass()));
            }

            for (int filterOptionValue = 1; filterOptionValue <= GetOptionalFilterCount(); filterOptionValue++)
            {
                sb.AppendLine(String.Concat("&", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterOptionValue)), " = 0"));
            }
        }

        // Emits code that restores filters which already hold a value. For each non-empty child
        // variable, SelectedOption is set to the child's 1-based position and
        // AddSavedAdvancedFilter adds a row showing it. Example: with children A, B and C and only
        // C filled, one row is added with option 3. Without VariableNode children only a blank
        // line is emitted.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] variables = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < variables.Length; i++)
            {
                VariableNode variable = variables[i];

                sb.AppendLine(String.Concat("If not &", variable.GetEffectiveVariableName(), ".IsEmpty()"));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("AddSavedAdvancedFilter")));
                sb.AppendLine("EndIf");
            }
        }

        // Body of the ShowEnabledFilters subroutine that the other events call after they change
        // state. It runs three passes in this order: rebuild each slot's combo and fix its value,
        // set row visibility from EnabledFilters, then show the single filter variable each slot
        // selects. Returns null when there are no children.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.GetOptionalFilterCount() <= 0)
            {
                return null;
            }

            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

            StringBuilder sb = new StringBuilder();
            this.AppendFilterOptionVariableInitialization(sb, optionalFilters);
            this.AppendFilterRowVisibilityInitialization(sb);
            this.AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

            return sb.ToString();
        }

        // For each slot, rebuilds the combo so it lists only options that no earlier slot holds.
        // It then restores the slot's previous value only if that value is still free.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters) 
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            
            for (int filteroption = 1; filteroption <= this.GetOptionalFilterCount(); filteroption++)
            {
                // The slot's current value is parked in SelectedOption before Clear empties the
                // combo. The rebuilt list always starts with item 0, which carries the configured
                // empty-item text.
                sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedOption"), " = &", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filteroption))));
                sb.AppendLine(String.Concat("&", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filteroption)), ".Clear()"));
                sb.AppendLine(String.Concat("&", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filteroption)), ".AddItem(0, \"", settings.AdvancedFilterComboEmptyItemText, "\")"));

                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    // Slot 1 lists every child. For slot k > 1, each AddItem is wrapped in a
                    // condition over slots 1..k-1. Example: for slot 3, option 2 is added only
                    // when FilterOption1 <> 2 and FilterOption2 <> 2, using the slots' generated
                    // names.
                    if (filteroption != 1)
                    {
                        string[] usedOptions = new string[filteroption - 1];
                        for (int previousOption = 1; previousOption < filteroption; previousOption++)
                        {
                            usedOptions[previousOption - 1] = String.Format("&{0} <> {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(previousOption)), i + 1);
                        }
                        // The conditions are joined with " and ", so all earlier slots must differ
                        // from the candidate option.
                        sb.AppendLine(String.Concat("If ", String.Join(" and ", usedOptions)));
                    }

                    // Item values are 1-based child positions, the same numbering
                    // AppendGridRefreshCode and the visibility cases rely on. The item text is the
                    // child's description value.
                    sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filteroption)), i + 1, optionalFilters[i].GetDescriptionValue()));

                    if (filteroption != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // Restores the parked value only when no earlier slot already holds it; otherwise
                // the slot drops to 0. Example: if FilterOption1 = 2 and slot 2 held 2 before,
                // slot 2 becomes 0, so one filter cannot appear in two rows. Slot 1 always gets
                // its parked value back.
                if (filteroption != 1)
                {
                    string[] disabledFilters = new string[filteroption - 1];
                    for (int previousOption = 1; previousOption < filteroption; previousOption++)
                    {
                        disabledFilters[previousOption - 1] = String.Concat("&", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(previousOption)), " <> &", this.GetVariableNameFromId("SelectedOption"));
                    }
                    sb.AppendLine(String.Concat("If ", String.Join(" and ", disabledFilters)));
                }

                sb.AppendLine(String.Concat("&", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filteroption)), " = &", this.GetVariableNameFromId("SelectedOption")));

                if (filteroption != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine(String.Concat("&", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filteroption)), " = 0"));
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one case for each possible EnabledFilters value from 0 to N, which is N + 1 cases,
        // showing rows 1..i and hiding the rest. Example: with N = 3 and EnabledFilters = 1, row 1
        // is shown, rows 2 and 3 are hidden, and the add action is shown.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int i = 0; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));

                if (HasEmptyStateText())
                {
                    // The empty-state text shows only when no row is enabled. The line is skipped
                    // entirely when no text is set, matching the forms, which then omit the
                    // textblock.
                    sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), ((i == 0) ? "True" : "False")));
                }
                                
                for(int controlIndex = 1; controlIndex <= this.GetOptionalFilterCount(); controlIndex++)
                {
                    sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId(GetControlInternalIdForFilterRow(controlIndex)), ((controlIndex <= i) ? "True" : "False")));
                }

                // The add action is hidden once all N rows are shown, because every slot is then
                // in use.
                sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), ((this.GetOptionalFilterCount() == i) ? "False" : "True")));
            }
            sb.AppendLine("EndCase");
        }

        // For each slot, the code first hides every child's copy for that slot. A Do Case on the
        // slot's combo then shows only the selected child's copy, after refreshing its data-source
        // items. A slot at 0 leaves all its copies hidden.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters) 
        {
            for (int filteroption = 1; filteroption <= this.GetOptionalFilterCount(); filteroption++)
            {
                foreach (VariableNode optionalFilter in optionalFilters)
                {
                    sb.AppendLine(String.Concat("&", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(filteroption)), ".Visible = False"));
                }

                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    VariableNode optionalFilter = optionalFilters[i];
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filteroption)), i + 1));
                    AppendRefreshFilterDynamicContent(optionalFilter, filteroption, sb);
                    // The selected copy is made visible after its items are reloaded, so it never
                    // shows an item list from before the rebuild.
                    sb.AppendLine( String.Concat("&", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(filteroption)), ".Visible = True"));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits code that reloads a slot copy's items at runtime, but only for data-source combo
        // and data-source multi-selection controls. The forms turn these controls into static ones
        // (see TransformDynamicControlInfoToStatic), so this code is what supplies their items.
        // Other control types, or a variable without a ControlInfoNode, emit nothing.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
            if (controlInfo == null)
            {
                return;
            }

            if (controlInfo.ControlType != LanviRaControlType_Enum.DataSourceComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DataSourceMultiSelectionList)
            {
                return;
            }

            string optionalFilterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            // The slot copy's value is held in the child's own variable while Clear runs and is
            // written back at the end, so the user's choice survives the rebuild.
            sb.AppendLine(String.Concat("&", var.GetEffectiveVariableName(), " = &", optionalFilterVariable));
            sb.AppendLine(String.Concat("&", optionalFilterVariable, ".Clear()"));

            if (controlInfo.EmptyItem)
            {
                // Optional leading empty item, whose value is nullvalue of the slot copy and whose
                // text is the control's configured text.
                sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(nullvalue(&", optionalFilterVariable, "), \"", controlInfo.EmptyItemText, "\")"));
            }

            ControlDataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;

            if (dataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                // Attribute source: item values and descriptions come from the two attributes
                // configured on the control, resolved against the model. A For Each loop then adds
                // one item per record.
                Artech.Genexus.Common.Objects.Attribute itemValueAtt = controlInfo.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
                Artech.Genexus.Common.Objects.Attribute itemDescAtt = controlInfo.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");

                if (controlInfo.SortDescriptions)
                {
                    // Records are ordered by the description attribute when the control asks for
                    // sorted descriptions.
                    sb.AppendLine(String.Concat("order ", itemDescAtt.Name));
                }

                if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
                {
                    // The conditions text is split on semicolons, each part is trimmed, and blank
                    // parts are dropped. Example: "A > 1; ;B = 2" yields two where lines.
                    foreach (string condition in controlInfo.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine(String.Concat("where ", condition));
                    }
                }

                // Descriptions that are not strings are converted with ToString() in the generated
                // call, and string descriptions are passed as they are. The data-provider branch
                // applies the same rule.
                if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescAtt.Type))
                {
                    sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(", itemValueAtt.Name, ",", itemDescAtt.Name, ".ToString())"));
                }
                else
                {
                    sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(", itemValueAtt.Name, ",", itemDescAtt.Name, ")"));
                }

                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == ControlDataSourceFrom_Enum.DataProvider && var.GetValuesDataProvider()?.GetKBObject(this.Model) is DataProvider dp
                && dp.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(this.FormDesignerPart.Model) is Artech.Genexus.Common.Objects.SDT outputSdt)
            {
                // The data-provider source is used only when both the provider and its OutputSDT
                // resolve; otherwise no items are added, but the value is still restored. Each
                // result item is read through the ControlInfoDataProviderItem variable, using the
                // configured value and description field names.
                string dpItem = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                string dpItemDesc = var.GetDataProviderItemDescription();
                string dpItemValue = var.GetDataProviderItemValue();

                // The description item is fetched from the output SDT's root only to test its type
                // below.
                SDTItem itemDesc = (SDTItem)outputSdt.SDTStructure.Root.GetItem(dpItemDesc);

                // The provider is called with the variable's configured parameters, and the loop
                // walks its result.
                sb.AppendLine(String.Format("For &{0} in {1}({2})", dpItem, dp.QualifiedName, var.GetDataProviderParameters()));

                if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDesc.Type))
                {
                    sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(&", dpItem, ".", dpItemValue, ",&", dpItem, ".", dpItemDesc, ".ToString())"));
                }
                else
                { 
                    sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(&", dpItem, ".", dpItemValue, ",&", dpItem, ".", dpItemDesc, ")"));
                }

                sb.AppendLine("EndFor");
            }

            // Writes the held value back after the list is rebuilt.
            sb.AppendLine( String.Concat("&", optionalFilterVariable, " = &", var.GetEffectiveVariableName()));
        }


        // Body of the add-action event. A Do Case over the current EnabledFilters value i, for i
        // from 0 to N-1, enables row i+1, sets its combo to 0 and clears that slot's copy of every
        // child, so a reused row starts blank. Example: with N = 3 and EnabledFilters = 1, the
        // count becomes 2 and FilterOption2 becomes 0.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.GetOptionalFilterCount() <= 0)
            {
                return null;
            }

            int optionalFilterCount = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Do Case");
            for (int i = 0; i < optionalFilterCount; i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                foreach (VariableNode variable in this.GetChildrenByType<VariableNode>())
                {
                    if (variable.BasedOn != null && variable.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                    {
                        sb.AppendLine(String.Format("&{0} = False", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                    else
                    {
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }
            }
            // Any value at or above N is clamped to N, so the count never exceeds the number of
            // rows. ShowEnabledFilters then applies the new count.
            sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
                        
            return sb.ToString();
        }

        // Same row-enabling steps as the add event, except that the new row's combo takes
        // SelectedOption and the matching child's current value is copied into the new slot.
        // Callers must set SelectedOption to the child's 1-based position first, as
        // AppendAfterFilterValueChangeInitializationCode does. Returns null when there are no
        // children.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            if (this.GetOptionalFilterCount() <= 0)
            {
                return null;
            }

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int optionalFilterCount = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // The section is reopened here only when the start state is Closed, so a restored
            // filter is not left hidden inside a collapsed block.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
            {
                sb.AppendLine(String.Concat(this.GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", this.GetOpenHeaderSectionClass()));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", this.GetOpenHeaderTextblockClass()));
            }

            sb.AppendLine("Do Case");
            for (int i = 0; i < optionalFilterCount; i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                // The new row shows the option the caller chose, rather than 0 as in the add
                // event.
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode variable in this.GetChildrenByType<VariableNode>())
                {
                    if (variable.BasedOn != null && variable.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                    {
                        sb.AppendLine(String.Format("&{0} = False", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                    else
                    {
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }

                // The inner case numbers children from 1 in GetChildrenByType order, the same
                // order the callers use to set SelectedOption.
                sb.AppendLine("Do Case");
                int ind = 1;
                foreach (VariableNode variable in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), ind));
                    sb.AppendLine(String.Concat("&", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1)), " = &", variable.GetEffectiveVariableName()));
                    ind++;
                }
                sb.AppendLine("EndCase");
            }

            sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
            return sb.ToString();
        }

        // Body of the DeleteRow_row event. It decrements EnabledFilters, shifts slots row+1..N
        // down by one (the combo value and every child's copy), and then blanks the last slot.
        // Example: with N = 3, deleting row 1 gives slot 1 the old slot 2, slot 2 the old slot 3,
        // and slot 3 the value 0. Deleting row 3 skips the shift and only blanks slot 3.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

            int optionalFilterCount = this.GetOptionalFilterCount();
            for (int i = row; i < optionalFilterCount; i++)
            {
                // Each shift step copies slot i+1 into slot i in increasing order, so each source
                // is read before it is overwritten.
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                foreach (VariableNode variable in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("&{0} = &{1}", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }
            // After the shift the last slot is always a duplicate or unused, so it is reset to 0
            // and its copies are emptied.
            sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));

            foreach (VariableNode variable in this.GetChildrenByType<VariableNode>())
            {
                if (variable.BasedOn != null && variable.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine(String.Format("&{0} = False", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
                }
                else
                {
                    sb.AppendLine(String.Format("&{0}.SetEmpty()", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
                }
            }
            // After the rows are reshown, the parent grid's forced-refresh code is appended so the
            // grid reflects the removed filter.
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
            this.GetParent<BaseGridNode>().AppendForceRefreshAfterFilterValueChange(sb);
            return sb.ToString();
        }

        // A click on a slot combo only reruns ShowEnabledFilters, which recomputes the other
        // slots' lists and the filter variable shown in each row.
        private string GenerateFilterOptionClickEvent()
        {
            return String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
        }

        // Toggle event for the collapsible header. It flips GroupInnerTable's visibility and swaps
        // the header section and textblock between the closed and open classes. Returns null when
        // collapsible filters are off.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent() 
        {
            var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                var sb = new StringBuilder();
                sb.AppendLine(String.Concat("If ", this.GetControlNameFromId("GroupInnerTable"), ".Visible = True"));

                sb.AppendLine(String.Concat(this.GetControlNameFromId("GroupInnerTable"), ".Visible = False"));

                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", this.GetClosedHeaderSectionClass()));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", this.GetClosedHeaderTextblockClass()));

                sb.AppendLine("Else");
                sb.AppendLine(String.Concat(this.GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", this.GetOpenHeaderSectionClass()));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", this.GetOpenHeaderTextblockClass()));

                sb.AppendLine("EndIf");

                return sb.ToString();
            }

            return null;
        }

        // Builds the classic web form: a titled group holding GroupInnerTable, an optional
        // empty-state row, one row per slot and the add-action row. Returns an empty string when
        // there are no children. This layout has no collapsible header.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder html = new StringBuilder();
            html.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
            html.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                html.Append(WebForm.BeginTableRow());
                html.Append(WebForm.BeginTableCell());
                html.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                html.Append(WebForm.EndTableCell());
                html.Append(WebForm.EndTableRow());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendHTMLFormForFilterRow(html, i, settings);
            }

            AppendHTMLFormForAddButtonRow(html, settings);
            html.Append(WebForm.EndTable());            
            html.Append(WebForm.EndGroup());


            return html.ToString();
        }   
     
        // One slot row: an inner table named after the row control that the visibility script
        // toggles. It holds the delete action, the slot combo, and one cell per child for that
        // child's copy in this slot.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> varProps;

            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());

            sb.Append(WebForm.BeginTableCell());
            // An image action is used when an image is configured, and a captioned button
            // otherwise. Either one fires this row's DeleteRow event.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> deleteActionProps = new Dictionary<string, object>();
                deleteActionProps["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, deleteActionProps));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, new Dictionary<string, object>()));
            sb.Append(WebForm.EndTableCell());
            
            foreach (VariableNode variable in this.GetChildrenByType<VariableNode>())
            {
                // Each slot copy takes the child's attribute-section properties with label
                // position None, and its data-source settings are turned static.
                varProps = variable.GetPropertiesForAttributesSectionVariable();
                variable.AppendAbstractSpecificProperties(varProps, "None", null);
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Turns a data-source combo or data-source multi-selection list into its plain counterpart
        // and strips the data-source keys from the property bag. The slot copies then get their
        // items at runtime from the code AppendRefreshFilterDynamicContent emits. Other control
        // types, and bags without a ControlType key, are left unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool transformToEdit = false;
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DataSourceComboBox) {
                    transformToEdit = true; varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;}

                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DataSourceMultiSelectionList) { 
                    transformToEdit = true; varProps["ControlType"] = (int)LanviRaControlType_Enum.MultiSelectionList; }

                if (transformToEdit) {
                string[] toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", 
                                            "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", 
                                            "FilterOperator", "ControlSortDescription" }; 

                    // The matching keys are copied to an array first, because removing entries
                    // from a Dictionary while enumerating its Keys throws.
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                        varProps.Remove(key);
                }
            }
        }

        // Add-action row, an image or a captioned button that fires the Add event. Its AddAction
        // name is what the visibility script hides once every row is shown.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> addActionProps;
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            { 
                addActionProps = new Dictionary<string, object>();
                addActionProps["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, addActionProps));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // For each slot i, declares the AdvancedFilterRow_i and DeleteAction_i controls used by
        // the forms and the visibility script. Both are declared with type Row.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Row, ControlVisibilityType_Enum.InternalUse, GetControlNamePatternForFilterRow(i), true));
                controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Row, ControlVisibilityType_Enum.InternalUse, GetControlNamePatternForDeleteAction(i), true));
            }

            return controls;
        }

        // Builds the responsive layout. With collapsible filters on, a ContainerTable holds a
        // header section whose textblock fires ToggleSection, always rendered with the open
        // classes, followed by the content. Otherwise the content sits in a titled group. Returns
        // an empty string when there are no children.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder html = new StringBuilder();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                html.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                html.Append(WebLayoutHelper.BeginTableRow());
                html.Append(WebLayoutHelper.BeginTableCell());
                html.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                html.Append(WebLayoutHelper.BeginTableRow());
                html.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> headerProperties = new Dictionary<string, object>();
                headerProperties["Event"] = this.GetEventNameFromId("ToggleSection");
                html.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), Title, headerProperties));
                html.Append(WebLayoutHelper.EndTableCell());
                html.Append(WebLayoutHelper.EndTableRow());
                html.Append(WebLayoutHelper.EndTable());
                html.Append(WebLayoutHelper.EndTableCell());
                html.Append(WebLayoutHelper.EndTableRow());
                html.Append(WebLayoutHelper.BeginTableRow());
                html.Append(WebLayoutHelper.BeginTableCell());
                AppendAdvancedFiltersContent(settings, html);
                html.Append(WebLayoutHelper.EndTableCell());
                html.Append(WebLayoutHelper.EndTableRow());
                html.Append(WebLayoutHelper.EndTable());
            }
            else
            {
                html.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                AppendAdvancedFiltersContent(settings, html);
                html.Append(WebLayoutHelper.EndGroup());
            }

            return html.ToString();
        }

        // Shared content: GroupInnerTable, which ToggleSection and the start-up code show or hide,
        // holding the optional empty-state row, the N slot rows and the add row.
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

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            AppendAbstractFormForAddButtonRow(sb, settings);
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Responsive counterpart of AppendHTMLFormForFilterRow. Here the image action carries its
        // event in the eventGX property and its tooltip as title.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings) 
        {
            Dictionary<string, object> varProps;
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> actionImageProperties = new Dictionary<string, object>();
                actionImageProperties["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                actionImageProperties["alt"] = settings.RemoveFilterActionAlternateText;
                actionImageProperties["title"] = settings.RemoveFilterActionTooltip;

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), actionImageProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> comboProps = new Dictionary<string, object>();
            // The slot combo is rendered without a label.
            comboProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, comboProps));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode variable in this.GetChildrenByType<VariableNode>())
            {
                varProps = variable.GetPropertiesForAttributesSectionVariable();
                variable.AppendAbstractSpecificProperties(varProps, "None", null);
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());                
                sb.Append(WebLayoutHelper.Variable(variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Responsive add-action row. As with the delete action, an image passes the Add event
        // through eventGX, and a button passes it as an argument.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings) 
        {
            Dictionary<string, object> actionImageProperties;
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                actionImageProperties = new Dictionary<string, object>();
                actionImageProperties["alt"] = settings.AddFilterActionAlternateText;
                actionImageProperties["title"] = settings.AddFilterActionTooltip;

                actionImageProperties["eventGX"] = this.GetEventNameFromId("Add");

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), actionImageProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        #endregion

        #region Helper Methods
        
        // Style class names swapped by the toggle, start-up and saved-filter code. The open pair
        // is also what the abstract form renders at first.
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

        // Drives the empty-state row in both forms and the empty-state visibility line in
        // ShowEnabledFilters.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(this.EmptyStateText);
        }

        // Internal IDs and name patterns for the per-slot members. Doubled braces in String.Format
        // produce a literal placeholder, so GetControlNamePatternForFilterRow(2) returns
        // {InternalName}_AdvancedFilterRow2. IDs put an underscore before the number and patterns
        // do not, and each ID must be paired with its own pattern in the GetDynamic* declarations.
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

        // The click pattern names the slot variable's Click event: slot 1 gives
        // &{InternalName}_FilterOption1.Click.
        private string GetEventNamePatternForClickEvent(int i)
        {
            return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return String.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            // Delete events follow the quoted user-event form also used in the class attributes,
            // for example 'E_{InternalName}_DeleteRow3' for slot 3.
            return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }
               
        // The slot count N is the number of child nodes. Every per-slot declaration, loop and
        // layout row in this class is sized by it.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count ; 
        }

        public override int GetHelpPageId()
        {
            return 20593;
        }

        #endregion
    }
}
