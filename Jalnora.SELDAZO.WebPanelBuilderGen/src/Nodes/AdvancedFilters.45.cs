/*
 * Builds a designer node for an advanced filters panel. The panel shows a variable number of
 * filter rows, one row per child node. Each row has a delete action, a combo that picks which
 * child filter variable the row edits, and a per-row copy of every child variable; only the picked
 * copy is made visible. The node declares its per-row variables, controls and events, renders both
 * a classic and a Smooth UX layout, and emits event and subroutine code as text. In that generated
 * code, EnabledFilters holds how many rows are shown and each FilterOption combo holds its row's
 * choice. ShowEnabledFilters rebuilds the combos and visibility after every Add, delete or combo
 * click, and the grid refresh code copies the row values back into the main filter variables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using Icons = LanviRa.Resources.Icons;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The declared ids are fixed names shared by every instance, and "{InternalName}" in each
    // pattern becomes the node's internal name. The per-row variables, controls and events cannot
    // be listed here because their number depends on the child count, so GetDynamicVariables,
    // GetDynamicControls and GetDynamicMethods add them.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons),
         InternalNameVisible = false)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Internal, "{InternalName}_EnabledFilters", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Internal, "{InternalName}_SelectedOption", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerTable", true)]
    [ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerGroup", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_AddAction", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ShowEnabledFilters'", true)]


    public class AdvancedFilters : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, IDynamicMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IAbstractWebFormGenerator
    {
        /// <summary>
        /// Gets or sets the title of the Filters
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return this.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        // Text shown in its own row while no filter row is enabled. When it is null or empty,
        // HasEmptyStateText is false and neither the row nor its visibility toggling is generated.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return this.GetPropertyValue<string>("EmptyStateText"); }
            set { this.SetPropertyValue("EmptyStateText", value); }
        }

        #region INodeGetDefaultValue implementation
        // Supplies defaults for Title and EmptyStateText from the web panel designer settings. It
        // returns true only when a non-null value was found, so a missing setting, or any other
        // property name, reports "no default" and leaves value null.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
            }
            else if (propertyName == "EmptyStateText")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
            }
            else
            {
                value = null;
            }

            return value != null;
        }
        #endregion

        // Rejects the node unless the root web form uses Smooth UX and the enclosing grid is not
        // an SDT grid. It adds one error and stops at the first failed check, so both errors are
        // never reported together.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;

            if (!webFormNode.HasSmoothUX())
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

        #region IDynamicVariablesGenerator
        // Declares one internal variable per filter row, FilterOption_1 through FilterOption_N,
        // where N is the child count. With two children this gives FilterOption_1 and
        // FilterOption_2, with name patterns "{InternalName}_FilterOption1" and
        // "{InternalName}_FilterOption2".
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> result = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                result.Add(new VariableDefAttribute(
                                    this.GetVariableInternalIdForFilterOption(i),
                                    VariableVisibilityType_Enum.Internal,
                                    this.GetVariableNamePatternForFilterOption(i),
                                    true));
            }
            return result;
        }

        // Yields the concrete variables only when the node has children, so an empty node declares
        // nothing. EnabledFilters and SelectedOption are integers; the per-row option variables
        // are integers shown as combo boxes, since their items are the filter indexes 1..M built
        // by ShowEnabledFilters.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Children.Count > 0)
            {
                Variable var = new Variable(varPart);
                var.Type = eDBType.INT;

                yield return new FormVariable(var, "EnabledFilters");

                // A fresh Variable is created for each yield, because every FormVariable needs its
                // own instance and reusing one would share its Type and properties.
                var = new Variable(varPart);
                var.Type = eDBType.INT;

                yield return new FormVariable(var, "SelectedOption");

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    var = new Variable(varPart);
                    var.Type = eDBType.INT;
                    var.SetPropertyValue("ControlType", (int)LanviRaControlType_Enum.ComboBox);
                    yield return new FormVariable(var, this.GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        #endregion
        #region IDynamicMethodsGenerator
        // Declares two events per row: a delete event, quoted as a user event, and the Click event
        // of that row's FilterOption combo. GetMethod later maps the same internal ids back to
        // their code generators.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> result = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                result.Add(new MethodDefAttribute(
                                    this.GetEventInternalIdForDeleteEvent(i),
                                    MethodType_Enum.Event,
                                    MethodVisibilityType_Enum.Internal,
                                    this.GetEventNamePatternForDeleteEvent(i),
                                    true));
                result.Add(new MethodDefAttribute(
                                    this.GetEventInternalIdForClickEvent(i),
                                    MethodType_Enum.Event,
                                    MethodVisibilityType_Enum.Internal,
                                    this.GetEventNamePatternForClickEvent(i),
                                    true));
            }
            return result;
        }
        #endregion

        #region BaseDesignerNode methods overriden
        // Resolves the dynamic per-row events by matching internal ids against each row index. A
        // delete id yields code that removes that specific row, while every combo click yields the
        // same one-line call to ShowEnabledFilters. Any other id falls through to the base
        // implementation, which handles the attribute-declared methods.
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

        public override int GetHelpPageId()
        {
            return 20593;
        }

        // Per-row events take no parameters here, and user-edited parameters are not kept, so the
        // generated signature is always what this node produces.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion
        #region Custom methods
        // Emits code that rebuilds the main filter variables from the rows before the grid
        // reloads. First every main variable is reset: booleans to False, everything else through
        // SetEmpty. Then, for each row i, a Do Case on that row's combo copies the row's copy of
        // the chosen filter back into the main variable.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

            foreach (VariableNode var in optionalFilters)
            {
                if (var.BasedOn != null && var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
                }
                else
                {
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
                }
            }

            // Because the combos never offer a filter that an earlier row already holds, each main
            // variable normally receives at most one row's value. For example, if FilterOption2 is
            // 1, the first child's main variable takes its row-2 copy; filters chosen by no row
            // stay empty.
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode currentVar = optionalFilters[j];

                    // Case values are 1-based child positions that match the item values AddItem
                    // gave the combo. Value 0 is the empty item, matches no case, and so leaves
                    // nothing copied.
                    sb.AppendLine("Case &" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (j + 1));
                    sb.AppendLine("&" + currentVar.GetEffectiveVariableName() + " = &" + currentVar.GetVariableNameFromId(currentVar.GetVariableInternalIdForOptionalFilter(i)));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits the reset that runs before the filter values are reapplied. The order is: set the
        // row count to 0, run ShowEnabledFilters so every row is hidden, collapse the section when
        // collapsible filters do not start Open, then zero every row combo. Nothing is emitted for
        // a node without children.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // The section is emitted open by GetAbstractWebForm, so it only needs closing
                // here. Any start state other than Open, including OpenWhenFiltered, starts
                // closed; AddSavedAdvancedFilter reopens it once a filter is present.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                {
                    sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                    sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                }

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // Emits one block per child filter in child order. Each non-empty main variable gets its
        // 1-based position put into SelectedOption, and AddSavedAdvancedFilter is called to open a
        // new row for it. With filters A, B and C where only B and C hold values, rows 1 and 2 end
        // up showing B and C.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

            for (int i = 0; i < optionalFilters.Length; i++)
            {
                sb.AppendLine("If not &" + optionalFilters[i].GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = " + (i + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Builds the ShowEnabledFilters subroutine body in three steps whose order matters. The
        // first step rebuilds every combo and settles each row's choice. The second shows rows
        // according to EnabledFilters. The third shows only the chosen variable per row, and it
        // reads the combo values that the first step settled. With no children it returns null.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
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

        // For each row i in turn, the current choice is stashed in SelectedOption because Clear
        // empties the combo. The combo is then refilled with item 0, using the configured empty
        // text, plus one item per child filter. From row 2 onward, each item is wrapped in an If
        // that excludes values already held by any earlier row.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
                sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
                sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    if (i != 1)
                    {
                        // For row i there are i-1 conditions, one per earlier row. For row 3 and
                        // the second filter, the generated line is "If &FilterOption1 <> 2 and
                        // &FilterOption2 <> 2", so a filter picked in row 1 or 2 is not offered in
                        // row 3.
                        string[] itemConditions = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            itemConditions[k - 1] = "&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> " + (j + 1);
                        }
                        sb.AppendLine("If " + String.Join(" and ", itemConditions));
                    }

                    sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(" + (j + 1) + ", \"" + optionalFilters[j].Description + "\")");

                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // The stashed choice is restored only if no earlier row now holds the same value;
                // otherwise the row falls back to 0, the empty item. Row 1 has no earlier rows, so
                // it always keeps its value. For example, if rows 1 and 2 both held 2, row 2 is
                // reset to 0.
                if (i != 1)
                {
                    string[] selectedConditions = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        selectedConditions[k - 1] = "&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
                    }
                    sb.AppendLine("If " + String.Join(" and ", selectedConditions));
                }

                sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId("SelectedOption"));

                if (i != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each possible row count i from 0 to N, so N+1 cases in all. The
        // empty-state text is visible only at 0, rows 1..i are visible and the rest hidden, and
        // the add action is hidden once all N rows are shown. With N=3 and EnabledFilters=2, rows
        // 1 and 2 show, row 3 hides, and Add stays visible.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");

            for (int i = 0; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Case &" + this.GetVariableNameFromId("EnabledFilters") + " = " + i);
                if (this.HasEmptyStateText())
                {
                    // C# Boolean.ToString gives "True" or "False", which the generated code uses
                    // directly as its boolean literals.
                    sb.AppendLine(this.GetControlNameFromId("EmptyStateTextblock") + ".Visible = " + (i == 0).ToString());
                }
                for (int j = 1; j <= this.GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(j)) + ".Visible = " + (j <= i).ToString());
                }
                sb.AppendLine(this.GetControlNameFromId("AddAction") + ".Visible = " + (this.GetOptionalFilterCount() != i).ToString());
            }
            sb.AppendLine("EndCase");
        }

        // For each row, every per-row filter variable is hidden first. A Do Case on the row's
        // combo then refreshes and shows only the chosen one, so a row left at 0 shows no filter
        // input at all.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode var in optionalFilters)
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
                }

                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode currentVar = optionalFilters[j];

                    sb.AppendLine("Case &" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (j + 1));
                    AppendRefreshFilterDynamicContent(currentVar, i, sb);
                    sb.AppendLine("&" + currentVar.GetVariableNameFromId(currentVar.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Refills the items of a row's dynamic combo or radio filter; any other control type, or a
        // variable without control info, emits nothing. The row's current value is parked in the
        // main filter variable while the row copy is cleared and refilled, then copied back, so
        // the selection survives the rebuild. This leaves the main variable overwritten, and
        // AppendGridRefreshCode rebuilds it before the grid uses it.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode control = var.GetChildByType<ControlInfoNode>();

            if (control == null || (control.ControlType != LanviRaControlType_Enum.DynamicCombo && control.ControlType != LanviRaControlType_Enum.DynamicRadio))
            {
                return;
            }

            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)));
            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".Clear()");

            if (control.EmptyItem)
            {
                // The empty item's value is nullvalue of the row variable itself, so it matches
                // that variable's type rather than a hard-coded value.
                sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(nullvalue(&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + "), \"" + control.EmptyItemText + "\")");
            }

            ATT.DataSourceFrom_Enum source = control.DataSourceFrom;

            // When the attribute source is used, the emitted code is a For Each over the value and
            // description attributes. It is ordered by the description when the control asks for
            // sorted descriptions, and it gets one where clause per non-blank segment of the
            // conditions text split on ';'. For example, "A > 1; ;B = 2" yields two where lines.
            if (source == ATT.DataSourceFrom_Enum.Attributes)
            {
                Attribute atrDSource = control.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
                Attribute atrDescription = control.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Attribute;

                sb.AppendLine("For Each");

                if (control.SortDescriptions)
                {
                    sb.AppendLine("order " + atrDescription.Name);
                }

                if (control.Conditions != null && control.Conditions.Data != null)
                {
                    IEnumerable<string> conditions = control.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !String.IsNullOrEmpty(s));
                    foreach (string where in conditions)
                    {
                        sb.AppendLine("where " + where);
                    }
                }

                // AddItem takes the description as text, so descriptions whose attribute type is
                // not a string are converted with ToString in the generated code.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(atrDescription.Type))
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(" + atrDSource.Name + "," + atrDescription.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(" + atrDSource.Name + "," + atrDescription.Name + ".ToString())");
                }
                sb.AppendLine("EndFor");
            }
            else if (source == ATT.DataSourceFrom_Enum.DataProvider)
            {
                DataProvider dataProvider = (DataProvider)control.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                string dataProviderSdtItem = control.GetVariableNameFromId("DataProviderSdtItem");
                SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
                SDTItem sdtItem = (SDTItem)outputSdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == control.DataProviderItemDescriptions.ToLower());

                if (control.Parameters != null && control.Parameters.Data != null)
                {
                    sb.AppendLine("For &" + dataProviderSdtItem + " in " + dataProvider.Name + "(" + control.Parameters.Data.Trim() + ")");
                }
                else
                {
                    sb.AppendLine("For &" + dataProviderSdtItem + " in " + dataProvider.Name + "()");
                }

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtItem.Type))
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(&" + dataProviderSdtItem + "." + control.DataProviderItemValues + ",&" + dataProviderSdtItem + "." + control.DataProviderItemDescriptions + ")");
                }
                else
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(&" + dataProviderSdtItem + "." + control.DataProviderItemValues + ",&" + dataProviderSdtItem + "." + control.DataProviderItemDescriptions + ".ToString())");
                }
                sb.AppendLine("EndFor");
            }

            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + " = &" + var.GetEffectiveVariableName());
        }

        // Builds the Add event. Each Case, for a current count i below N, raises the count to i+1,
        // sets the new row's combo to 0 and clears every filter copy in that row. Booleans are set
        // to False because they are reset with False rather than SetEmpty. With N=3 and a current
        // count of 1, the count becomes 2 and row 2 starts blank.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.Children.Count > 0)
            {
                int optionalFilterCount = this.GetOptionalFilterCount();

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");

                for (int i = 0; i < optionalFilterCount; i++)
                {
                    sb.AppendLine("Case &" + this.GetVariableNameFromId("EnabledFilters") + " = " + i);
                    sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)) + " = 0");
                    foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                    {
                        if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                        {
                            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
                        }
                        else
                        {
                            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
                        }
                    }
                }
                // A final case clamps any count at or above N back to N, so a repeated Add on a
                // full panel cannot overshoot. ShowEnabledFilters then runs to rebuild the combos
                // and visibility.
                sb.AppendLine("Case &" + this.GetVariableNameFromId("EnabledFilters") + " >= " + optionalFilterCount);
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = " + optionalFilterCount);
                sb.AppendLine("EndCase");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

                return sb.ToString();
            }
            return null;
        }

        // Builds the subroutine that opens a row for a filter already holding a value, with the
        // caller putting the filter's 1-based position in SelectedOption. It works like Add,
        // except the new row's combo is set to SelectedOption and the main variable's value is
        // copied into that row's matching copy. Unlike the other generators it has no child check;
        // with no children only the ">= 0" case remains, which sets the count to 0.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            int filterCount = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // Only with the OpenWhenFiltered start state does adding a saved filter reopen the
            // collapsed section. An Open start never collapsed it, and the remaining states keep
            // it closed.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenWhenFiltered)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int x = 0; x < filterCount; x++)
            {
                sb.AppendLine("Case &" + this.GetVariableNameFromId("EnabledFilters") + " = " + x);
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = " + (x + 1));
                sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(x + 1)) + " = &" + this.GetVariableNameFromId("SelectedOption"));
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                    {
                        sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(x + 1)) + " = False");
                    }
                    else
                    {
                        sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(x + 1)) + ".SetEmpty()");
                    }
                }
                // After the row is cleared, this inner Do Case picks the single filter matching
                // SelectedOption. The option counter runs in the same child order used to number
                // the combo items, so value k always refers to the k-th VariableNode child.
                sb.AppendLine("Do Case");
                int option = 1;
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine("Case &" + this.GetVariableNameFromId("SelectedOption") + " = " + option);
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(x + 1)) + " = &" + var.GetEffectiveVariableName());
                    option++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine("Case &" + this.GetVariableNameFromId("EnabledFilters") + " >= " + filterCount);
            sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = " + filterCount);
            sb.AppendLine("EndCase");
            sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

            return sb.ToString();
        }

        // Builds the delete event for one row. It lowers the count, shifts every later row up by
        // one (combo value and all filter copies) and then blanks the last row, so the shown rows
        // stay contiguous from row 1. With N=3 and row 1 deleted, row 1 takes row 2's values and
        // row 2 takes row 3's; deleting row 3 skips the shift.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " -= 1");

            int filterCount = this.GetOptionalFilterCount();
            for (int j = row; j < filterCount; j++)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)) + " = &" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(j + 1)));
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(j)) + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(j + 1)));
                }
            }

            // The last row is always blanked after the shift, since its contents now duplicate the
            // previous row or belong to the deleted row.
            sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount)) + " = 0");
            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount)) + " = False");
                }
                else
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount)) + ".SetEmpty()");
                }
            }

            // Visibility is refreshed before the grid refresh call that the parent grid appends,
            // because a removed filter changes the grid's conditions.
            sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
        }

        // Builds the header click event that flips the inner table's visibility and swaps the
        // header section and text block between their open and closed classes. Without collapsible
        // filters in the settings it returns null, and GetAbstractWebForm then emits no header to
        // raise the event.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");

                return sb.ToString();
            }
            return null;
        }
        #endregion

        #region IWebFormGenerator methods
        // Produces the classic web form: a group titled with Title, holding an inner table with
        // the optional empty-state row, N filter rows and the add-action row. It returns an empty
        // string for a node without children. All N rows are emitted, and the generated
        // ShowEnabledFilters decides which ones show.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();

                sb.Append(WebForm.BeginGroup(
                    this.GetControlNameFromId("Group"),
                    settings.AdvancedFilterGroupClass,
                    this.Title));

                sb.Append(WebForm.BeginTable(
                    this.GetControlNameFromId("GroupInnerTable"),
                    null));

                if (this.HasEmptyStateText())
                {
                    sb.Append(WebForm.BeginTableRow());
                    sb.Append(WebForm.BeginTableCell());
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"),
                        settings.AdvancedFiltersEmptyStateClass,
                        this.EmptyStateText));
                    sb.Append(WebForm.EndTableCell());
                    sb.Append(WebForm.EndTableRow());
                }

                int i = 1;

                for (i = 1; i <= this.GetOptionalFilterCount(); i++)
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

        // Each filter row is its own named table, so that ShowEnabledFilters can toggle the whole
        // row. The row holds the delete action, which is an image when the settings provide one
        // and a captioned button otherwise, the row's option combo, and a cell with the row copy
        // of every child filter variable.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)),
                        settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imgProps = new Dictionary<string, object>();
                imgProps["alt"] = settings.RemoveFilterActionAlternateText;

                sb.Append(WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
                            settings.RemoveFilterActionClass,
                            settings.RemoveFilterActionImage.EntityKey.ToString(),
                            this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)),
                            settings.RemoveFilterActionTooltip,
                            imgProps));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
                            settings.RemoveFilterActionClass,
                            settings.RemoveFilterActionCaption,
                            this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());

            Dictionary<string, object> props = new Dictionary<string, object>();

            sb.Append(WebForm.Variable(
                this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)),
                settings.AdvancedFilterComboClass,
                (ControlInfo)null,
                props));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode var2 in this.GetChildrenByType<VariableNode>())
            {
                // Each copy takes the child's own layout properties, but with no label, since the
                // combo next to it already names the filter. Dynamic controls are made static
                // because their items are filled by the generated code from
                // AppendRefreshFilterDynamicContent.
                Dictionary<string, object> props2 = var2.GetPropertiesForAttributesSectionVariable();
                var2.AppendAbstractSpecificProperties(props2);
                props2["labelPosition"] = "None";

                TransformDynamicControlInfoToStatic(props2);

                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(
                    var2.GetVariableNameFromId(var2.GetVariableInternalIdForOptionalFilter(i)),
                    null,
                    (ControlInfo)null,
                    props2));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Emits the add action in the same image-or-button way as the delete action, bound to the
        // Add event. Its visibility is later driven by ShowEnabledFilters, which hides it when
        // every row is shown.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> prop = new Dictionary<string, object>();
                prop["alt"] = settings.AddFilterActionAlternateText;

                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"),
                        settings.AddFilterActionClass,
                        settings.AddFilterActionImage.EntityKey.ToString(),
                        this.GetEventNameFromId("Add"),
                        settings.AddFilterActionTooltip,
                        prop));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"),
                        settings.AddFilterActionClass,
                        settings.AddFilterActionCaption,
                        this.GetEventNameFromId("Add"),
                        null));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        #endregion

        #region IDynamicControlsGenerator Members
        // Declares two dynamic controls per row: the row table and its delete action. Their ids
        // match the ones GetWebForm and GetAbstractWebForm use, for example AdvancedFilterRow_2
        // and DeleteAction_2 for the second row.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> result = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                result.Add(new ControlDefAttribute(
                                     this.GetControlInternalIdForFilterRow(i),
                                     ControlType_Enum.Dynamic,
                                     ControlVisibilityType_Enum.Internal,
                                     this.GetControlNamePatternForFilterRow(i),
                                     true));
                result.Add(new ControlDefAttribute(
                                     this.GetControlInternalIdForDeleteAction(i),
                                     ControlType_Enum.Dynamic,
                                     ControlVisibilityType_Enum.Internal,
                                     this.GetControlNamePatternForDeleteAction(i),
                                     true));
            }
            return result;
        }
        #endregion

        #region IAbstractWebFormGenerator (aka Smooth UX)
        // Produces the Smooth UX layout for a node with children; otherwise it returns an empty
        // string. With collapsible filters it emits a container table with a header section whose
        // text block raises ToggleSection, above a row holding the filter content, and both start
        // with the open classes. Otherwise it wraps the same content in a titled group like the
        // classic form.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();

                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());

                    Dictionary<string, object> props = new Dictionary<string, object>();
                    props["Event"] = this.GetEventNameFromId("ToggleSection");

                    sb.Append(WebLayoutHelper.TextBlock(
                        this.GetControlNameFromId("HeaderTextblock"),
                        GetOpenHeaderTextblockClass(),
                        this.Title,
                        props));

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
                    sb.Append(WebLayoutHelper.BeginGroup(
                        this.GetControlNameFromId("Group"),
                        settings.AdvancedFilterGroupClass,
                        this.Title));

                    this.AppendAdvancedFiltersContent(settings, sb);

                    sb.Append(WebLayoutHelper.EndGroup());
                }

                return sb.ToString();
            }

            return String.Empty;
        }

        // Shared by both Smooth UX variants. GroupInnerTable is the table whose visibility
        // ToggleSection and the initialization code switch, so the empty-state row, filter rows
        // and add row must all sit inside it.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null,
                this.GetControlNameFromId("GroupInnerTable"), null));

            if (this.HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"),
                    settings.AdvancedFiltersEmptyStateClass,
                    this.EmptyStateText));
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

        // Mirrors the classic filter row, except that the image action carries its event, alt text
        // and tooltip in the property bag, and the combo's label is suppressed explicitly.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)),
                        settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imgProps = new Dictionary<string, object>();
                imgProps["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                imgProps["alt"] = settings.RemoveFilterActionAlternateText;
                imgProps["title"] = settings.RemoveFilterActionTooltip;

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
                            settings.RemoveFilterActionClass,
                            settings.RemoveFilterActionImage.EntityKey.ToString(),
                            imgProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
                            settings.RemoveFilterActionClass,
                            settings.RemoveFilterActionCaption,
                            this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());

            Dictionary<string, object> props = new Dictionary<string, object>();
            props["labelPosition"] = "None";

            sb.Append(WebLayoutHelper.Variable(
                this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)),
                settings.AdvancedFilterComboClass,
                string.Empty,
                (ControlInfo)null,
                props));

            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode var2 in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> props2 = var2.GetPropertiesForAttributesSectionVariable();
                var2.AppendAbstractSpecificProperties(props2);
                props2["labelPosition"] = "None";

                TransformDynamicControlInfoToStatic(props2);

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(
                    var2.GetVariableNameFromId(var2.GetVariableInternalIdForOptionalFilter(i)),
                    null,
                    string.Empty,
                    (ControlInfo)null,
                    props2));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Turns a dynamic combo into a plain combo box and a dynamic radio into a plain radio
        // button. When either changes, it also removes the data-source, condition and sorting
        // keys, since those describe how the control loads its own items. The key list is copied
        // with ToArray before removal because a Dictionary cannot be modified while its keys are
        // being enumerated.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool changed = false;
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicCombo)
                {
                    changed = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
                }
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicRadio)
                {
                    changed = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.RadioButton;
                }

                if (changed)
                {
                    string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> prop = new Dictionary<string, object>();
                prop["alt"] = settings.AddFilterActionAlternateText;
                prop["title"] = settings.AddFilterActionTooltip;
                prop["eventGX"] = this.GetEventNameFromId("Add");

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"),
                        settings.AddFilterActionClass,
                        settings.AddFilterActionImage.EntityKey.ToString(),
                        prop));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"),
                        settings.AddFilterActionClass,
                        settings.AddFilterActionCaption,
                        this.GetEventNameFromId("Add"),
                        null));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        #endregion

        #region Helper methods

        // The closed and open class pairs are used together by ToggleSection, the initialization
        // code and AddSavedAdvancedFilter, so renaming one means updating its counterpart in all
        // three.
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

        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(this.EmptyStateText);
        }

        // Internal ids use an underscore before the row number, while name patterns append the
        // number directly after "{InternalName}_". For row 2 the id is AdvancedFilterRow_2 and the
        // pattern is "{InternalName}_AdvancedFilterRow2".
        private string GetControlInternalIdForFilterRow(int i)
        {
            return "AdvancedFilterRow_" + i;
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return "{InternalName}_AdvancedFilterRow" + i;
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            return "DeleteAction_" + i;
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return "{InternalName}_DeleteAction" + i;
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            return "FilterOption_" + i;
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return "{InternalName}_FilterOption" + i;
        }

        private string GetEventInternalIdForClickEvent(int i)
        {
            return "FilterOption" + i + "_Click";
        }

        // The click event is the Click of the row's combo variable, so changing a row's choice
        // reruns ShowEnabledFilters.
        private string GetEventNamePatternForClickEvent(int i)
        {
            return "&{InternalName}_FilterOption" + i + ".Click";
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return "DeleteRow_" + i;
        }

        // Unlike the click pattern, this name is quoted, making each row's delete a user event
        // that the delete image or button raises.
        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return "'E_{InternalName}_DeleteRow" + i + "'";
        }

        // The row count is the number of child nodes of any kind. Every per-row loop in this class
        // runs 1..N over this count, while item numbering and the case values come from the
        // VariableNode children in their order.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }
        #endregion
    }
}
