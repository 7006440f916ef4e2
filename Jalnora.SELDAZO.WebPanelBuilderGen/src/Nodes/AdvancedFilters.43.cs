/*
 * Generates an advanced-filters block for a grid: a set of rows, each pairing a combo that picks
 * one optional filter with one input per optional filter, plus an add action and optional
 * empty-state text. The number of rows equals the number of child nodes, so every per-row
 * variable, control and event is built for indexes 1 to that count by the id and name-pattern
 * helpers at the end of the class. Generated event code shares state: EnabledFilters counts
 * visible rows, SelectedOption carries an option being placed, and each row's FilterOption
 * variable holds the chosen filter's 1-based position among the VariableNode children. The Add,
 * saved-filter, delete and combo-click events all run ShowEnabledFilters, which rebuilds combos
 * and visibility from that state. Two layouts with the same row structure are emitted, a web form
 * through WebForm and an abstract form through WebLayoutHelper.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Common.Diagnostics;
    using Artech.Common.Framework;
    using Artech.Common.Framework.Commands;
    using Artech.Common.Framework.Selection;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Location;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Entities;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.SDT;
    using Artech.Genexus.Common.Properties.ATT;
    using Artech.Genexus.Common.Types;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Artech.Udm.Framework;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using LanviRa.Utils;
    using Artech.Udm.Framework.References;
    using Artech.Common.Framework.Resources;
    using System.Text;
    using System.Linq;
    using Artech.Common.Helpers;
    using Artech.Architecture.UI.Framework.Helpers;
    using Jalnora.SELDAZO.Common.Helpers;
    using System.Text.RegularExpressions;
    using LanviRa.Resources;
    
    // Each attribute declares one fixed control, variable or event whose name pattern contains the
    // {InternalName} placeholder. The per-row items (row tables, delete actions, option combos,
    // delete and click events) are not declared here but produced at runtime by
    // GetDynamicControls, GetDynamicVariables and GetDynamicMethods, because their number follows
    // the child count.
    [ControlDef("HeaderTextblock", ControlType_Enum.Auto, ControlVisibilityType_Enum.Auto, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Auto, ControlVisibilityType_Enum.Auto, "{InternalName}_HeaderSection", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Auto, "{InternalName}_EnabledFilters", true)]
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Auto, ControlVisibilityType_Enum.Auto, "{InternalName}_EmptyStateTextblock", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Auto, MethodVisibilityType_Enum.Auto, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.EndEvent, MethodVisibilityType_Enum.Auto, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Auto, "{InternalName}_SelectedOption", true)]
    [MethodDef("Add", MethodType_Enum.Auto, MethodVisibilityType_Enum.Auto, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.EndEvent, MethodVisibilityType_Enum.Auto, "'E_{InternalName}_AddSavedFilter'", true)]
    [ControlDef("AddAction", ControlType_Enum.Auto, ControlVisibilityType_Enum.Auto, "{InternalName}_AddAction", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Auto, ControlVisibilityType_Enum.Auto, "{InternalName}_ContainerTable", true)]
    [ControlDef("Group", ControlType_Enum.Auto, ControlVisibilityType_Enum.Auto, "{InternalName}_ContainerGroup", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Auto, ControlVisibilityType_Enum.Auto, "{InternalName}_GroupInnerTable", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        // Caption of the filters group in the grouped layouts, and text of the clickable header
        // textblock in the collapsible abstract layout. GetDefaultValue answers for this property
        // name with AdvancedFiltersTitle from the web panel designer settings.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]        
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text of the EmptyStateTextblock. When null or empty, HasEmptyStateText is false and
        // neither layout gets the textblock row, and ShowEnabledFilters emits no visibility line
        // for it.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]        
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        // Supplies setting-based defaults for Title and EmptyStateText only; any other name sets
        // value to null and returns false. The result is true whenever the setting is non-null, so
        // an empty string from the settings still counts as a found default.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
                    break;
                case "EmptyStateText":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
                    break;
                default:
                    value = null;
                    break;
            }
            return value != null;
        }

        // Checks run in order and the first failure adds a single error positioned at this node
        // and returns false, so at most one message is produced. The form's root must report
        // Smooth UX, and the parent grid must not be an SDT grid.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error,
                    new FormDesignerPosition(this)));
                return false;
            }
            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error,
                    new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        // Declares one combo variable per row. With three children this yields FilterOption_1 to
        // FilterOption_3 with patterns {InternalName}_FilterOption1 to
        // {InternalName}_FilterOption3; GetVariables must yield a typed variable under each of
        // these ids.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variableCollection = new System.Collections.ObjectModel.Collection<VariableDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variableCollection.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Auto,
                    GetVariableNamePatternForFilterOption(i), true));
            }
            return variableCollection;
        }

        // Lazily yields the typed variables behind the declared ids; with no children nothing is
        // yielded. EnabledFilters and SelectedOption are plain INT counters, while each row combo
        // is INT and also gets ControlType set to 0. The ids passed to FormVariable must match
        // those in the class attributes and in GetDynamicVariables.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            AdvancedFilters advancedFilterNode = this;
            if (advancedFilterNode.Children.Count > 0)
            {
                Variable var = new Variable(varPart);
                var.Type = eDBType.INT;
                yield return new FormVariable(var, "EnabledFilters");

                var = new Variable(varPart);
                var.Type = eDBType.INT;
                yield return new FormVariable(var, "SelectedOption");

                for (int i = 1; i <= advancedFilterNode.GetOptionalFilterCount(); i++)
                {
                    var = new Variable(varPart);
                    var.Type = eDBType.INT;
                    var.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(var, advancedFilterNode.GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        // Declares two events per row: a user event for the delete action and the Click event of
        // that row's combo variable. For row 2 the patterns are 'E_{InternalName}_DeleteRow2' and
        // &{InternalName}_FilterOption2.Click; GetMethod supplies their bodies.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methodCollection = new System.Collections.ObjectModel.Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methodCollection.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Auto, MethodVisibilityType_Enum.Auto,
                    GetEventNamePatternForDeleteEvent(i), true));
                methodCollection.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Auto, MethodVisibilityType_Enum.Auto,
                    GetEventNamePatternForClickEvent(i), true));
            }
            return methodCollection;
        }

        // Resolves bodies for the dynamic events by matching the internal id against every row
        // index. A delete id gets a body specific to its row, while every click id gets the same
        // body; ids matching no row, including the fixed events, are passed to base.GetMethod.
        public override string GetMethod(MethodDefAttribute method)
        {
            int i;
            for (i = 1; i <= GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                    return GenerateDeleteFilterRowEvent(i);
                else if (method.InternalId == GetEventInternalIdForClickEvent(i))
                    return GenerateFilterOptionClickEvent();                    
            }
            return base.GetMethod(method);
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Writes the refresh-time copy from the row inputs into each filter's own variable. First
        // every filter variable is reset, then each row gets a Do Case on its combo. With filters
        // A and B and two rows, row 1 emits Case &FilterOption1 = 1 copying A's row-1 input into
        // &A and Case &FilterOption1 = 2 copying B's row-1 input into &B. A row whose combo is 0
        // matches no Case, so that filter stays reset.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode optionalFilter in optionalFilters)
            {
                // A null BasedOn is treated like any non-Boolean type and gets SetEmpty; only
                // Boolean filters are reset to False.
                if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                {
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = False");
                }
                else
                {
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + ".SetEmpty()");
                }
            }
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                int k = 0;
                foreach (VariableNode optionalFilter in optionalFilters)
                {
                    // k + 1 is the filter's 1-based position among the VariableNode children, the
                    // same value the combo items are given in
                    // AppendFilterOptionVariableInitialization.
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), (k + 1)));
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = &" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)));
                    k++;
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits nothing when there are no children. Otherwise starts with no visible rows and runs
        // ShowEnabledFilters, then in collapsible mode hides the inner table and applies the
        // closed classes for any start state other than Open, and finally writes 0 into every row
        // combo.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (GetOptionalFilterCount() > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

                var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                // The abstract form renders the header with the open classes, so this runtime code
                // is what makes the section start closed.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                {
                    sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                    sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // Restores filters that already hold values into rows. For each filter whose own variable
        // is not empty, SelectedOption is set to its 1-based position and AddSavedAdvancedFilter
        // places it in the next row. With filters A, B, C where only B and C are set, the calls
        // use 2 then 3 and fill rows 1 and 2. The leading blank line is written even when there
        // are no children.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
            int i = 0;
            foreach (VariableNode optionalFilter in optionalFilters)
            {
                sb.AppendLine("If not &" + optionalFilter.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), (i + 1)));
                sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
                i++;
            }
        }

        // Body of the ShowEnabledFilters event, or null with no children. The three parts run in
        // this order: combos are rebuilt first, so the row visibility and input visibility that
        // follow read the final combo values.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (GetOptionalFilterCount() > 0)
            {
                VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
                var sb = new StringBuilder();
                AppendFilterOptionVariableInitialization(sb, optionalFilters);
                AppendFilterRowVisibilityInitialization(sb);
                AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // Rebuilds each row's combo while keeping its value. The current value is saved in
        // SelectedOption, the combo is cleared, the empty item 0 is added, then one item per
        // filter. For rows after the first, an item is added only if no earlier row has chosen it,
        // and the saved value is restored only if no earlier row holds it, otherwise the row falls
        // back to 0. SelectedOption is overwritten here, so code that needs it reads it before
        // running ShowEnabledFilters.
        void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine($"&{GetVariableNameFromId("SelectedOption")} = &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}");
                sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}.Clear()");
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, " + "\"" + settings.AdvancedFilterComboEmptyItemText + "\")");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // Row 1 has no earlier rows, so it receives every item with no surrounding If.
                    if (i != 1)
                    {
                        string[] items = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            // Builds one inequality per earlier row. For row 3 and the second
                            // filter this gives If &FilterOption1 <> 2 and &FilterOption2 <> 2, so
                            // a filter picked in row 1 or 2 is not offered again in row 3.
                            items[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }
                        sb.AppendLine("If " + string.Join(" and ", items));
                    }
                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1, optionalFilters[j].Description));
                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }
                if (i != 1)
                {
                    string[] itemValues = new string[i - 1];
                    for (int j = 1; j < i; j++)
                    {
                        itemValues[j - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(j))} <> &{GetVariableNameFromId("SelectedOption")}";
                    }
                    // Same idea for the restored value: the saved choice stays only if no earlier
                    // row holds it. If rows 1 and 2 both held 2, row 2 is reset to 0.
                    sb.AppendLine("If " + string.Join(" and ", itemValues));
                }
                sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{GetVariableNameFromId("SelectedOption")}");
                if (i != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case per possible EnabledFilters value from 0 to the row count. Rows 1 to i
        // are shown and the rest hidden. With three rows and EnabledFilters = 2, rows 1 and 2 are
        // visible, row 3 hidden and the add action visible; at 3 the add action is hidden. Values
        // outside 0 to the count match no Case and change nothing.
        void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
                if (HasEmptyStateText())
                {
                    // bool.ToString gives True or False, which is written directly as the literal
                    // in the generated code; the empty-state text shows only when no row is
                    // enabled.
                    sb.AppendLine($"{GetControlNameFromId("EmptyStateTextblock")}.Visible = {(i == 0).ToString()}");
                }
                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine($"{GetControlNameFromId(GetControlInternalIdForFilterRow(j))}.Visible = {(j <= i).ToString()}");
                }
                sb.AppendLine($"{GetControlNameFromId("AddAction")}.Visible = {(GetOptionalFilterCount() != i).ToString()}");
            }
            sb.AppendLine("EndCase");
        }

        // For each row, hides every filter input, then a Do Case on the row's combo shows only the
        // chosen filter's input after refreshing its dynamic list. A combo value of 0 matches no
        // Case, leaving the whole row without a visible input.
        void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode var in optionalFilters)
                {
                    sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}.Visible = False");
                }
                sb.AppendLine("Do Case");
                int j = 0;
                foreach (VariableNode var in optionalFilters)
                {
                    sb.AppendLine($"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
                    AppendRefreshFilterDynamicContent(var, i, sb);
                    sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}.Visible = True");
                    j++;
                }
                sb.AppendLine("EndCase");
            }
        }

        // Refills the item list of one row input for filters whose control is a dynamic lookup or
        // dynamic combo; other controls, or a missing ControlInfoNode, emit nothing. The row value
        // is first saved into the filter's own variable and written back at the end, so the
        // selection survives clearing and repopulating the list.
        void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom;
            Jalnora.Genexus.Common.Objects.Attribute descr, value;
            DataProvider dataProvider;
            string SDTName;
            SDTItem outputItemStructure;
            ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
            if (ci == null || (ci.ControlType != LanviRaControlType_Enum.LookUpDynamic && ci.ControlType != LanviRaControlType_Enum.ComboBoxDynamic))
            {
                return;
            }
            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)));
            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".Clear()");
            // The optional empty item uses nullvalue of the row input as its value and
            // EmptyItemText as its caption.
            if (ci.EmptyItem)
            {
                sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row))}.AddItem(nullvalue(&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row))}), \"{ci.EmptyItemText}\")");
            }
            dataSourceFrom = ci.DataSourceFrom;
            switch (dataSourceFrom)
            {
                case DataSourceFrom_Enum.Attributes:
                    value = ci.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    descr = ci.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    sb.AppendLine("For Each");
                    if (ci.SortDescriptions)
                    {
                        sb.AppendLine("order " + descr.Name);
                    }
                    if (ci.Conditions != null && ci.Conditions.Data != null)
                    {
                        // Conditions are split on semicolons, trimmed, and empty pieces dropped,
                        // each becoming its own where line. A value such as A > 1; ; B = 2 yields
                        // two where lines.
                        foreach (string condition in ci.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                        {
                            sb.AppendLine("where " + condition);
                        }
                    }
                    // Item descriptions must be text, so non-string description attributes get a
                    // ToString() call in the emitted AddItem.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descr.Type))
                    {
                        sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(" + value.Name + "," + descr.Name + ")");
                    }
                    else
                    {
                        sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(" + value.Name + "," + descr.Name + ".ToString())");
                    }
                    sb.AppendLine("EndFor");
                    break;
                case DataSourceFrom_Enum.DataProvider:
                    dataProvider = (DataProvider)ci.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                    SDTName = ci.GetVariableNameFromId("DataProviderSdtItem");
                    // The description field's type is found by looking up the data provider's
                    // output SDT root items by name, ignoring case, so that the same string check
                    // as for attributes can be applied.
                    outputItemStructure = (SDTItem)(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());

                    // Parameters, when present, are passed trimmed inside the call; otherwise the
                    // data provider is called with empty parentheses.
                    if (ci.Parameters != null && ci.Parameters.Data != null)
                    {
                        sb.AppendLine("For &" + SDTName + " in " + dataProvider.Name + "(" + ci.Parameters.Data.Trim() + ")");
                    }
                    else
                    {
                        sb.AppendLine("For &" + SDTName + " in " + dataProvider.Name + "()");
                    }

                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(outputItemStructure.Type))
                    {
                        sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row))}.AddItem(&{SDTName}.{ci.DataProviderItemValues},&{SDTName}.{ci.DataProviderItemDescriptions})");
                    }
                    else
                    {
                        sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row))}.AddItem(&{SDTName}.{ci.DataProviderItemValues},&{SDTName}.{ci.DataProviderItemDescriptions}.ToString())");
                    }
                    sb.AppendLine("EndFor");
                    break;
                // Other data sources emit no loop, so the list keeps only the optional empty item
                // before the saved value is restored.
                default:
                    break;
            }
            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + " = &" + var.GetEffectiveVariableName());
        }

        // Body of the Add event, or null with no children. A Do Case on EnabledFilters moves from
        // i to i + 1 and empties the new row: its combo becomes 0 and each filter input is reset,
        // Boolean ones to False. With two rows and EnabledFilters = 1, it becomes 2, FilterOption2
        // is 0 and row-2 inputs are emptied.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (GetOptionalFilterCount() > 0)
            {
                int optionalFilterCount = GetOptionalFilterCount();
                var sb = new StringBuilder();
                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilterCount; i++)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                    foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                    {
                        if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                        {
                            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
                        }
                        else
                        {
                            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
                        }
                    }
                }
                // A count already at or above the number of rows is clamped to that number, so
                // extra Add calls never go past the last row.
                sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
                sb.AppendLine("EndCase");
                sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // Body of the subroutine that restores one saved filter into the next row, using
        // SelectedOption as the filter's position. Unlike the Add event it is produced with no
        // children too, in which case the Do Case holds only the clamp branch. With EnabledFilters
        // 0 and SelectedOption 3, it becomes 1, FilterOption1 becomes 3, row-1 inputs are emptied
        // and the third filter's row-1 input takes that filter's own variable.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int optionalFilterCount = GetOptionalFilterCount();
            var sb = new StringBuilder();
            // Only a Closed start state reopens the section here, so restored filters are visible
            // without the user expanding it.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
            {
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetOpenHeaderSectionClass()}");
                sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetOpenHeaderTextblockClass()}");
            }
            sb.AppendLine("Do Case");
            for (int i = 0; i < optionalFilterCount; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));
                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                    {
                        sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
                    }
                    else
                    {
                        sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
                    }
                }
                // Inner Do Case copies only the selected filter's own value into its row input;
                // the others remain emptied.
                sb.AppendLine("Do Case");
                int j = 1;
                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), j));
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
                    j++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");
            sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
            return sb.ToString();
        }

        // Removes one row by shifting later rows up. EnabledFilters is decremented, each row from
        // the deleted one to the last defined row takes the combo value and inputs of the next
        // row, and the last row is emptied. With three rows and row 1 deleted, FilterOption1 takes
        // FilterOption2, FilterOption2 takes FilterOption3 and FilterOption3 becomes 0; deleting
        // row 3 skips the shift.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " -= 1");
            int optionalFilterCount = GetOptionalFilterCount();
            for (int i = row; i < optionalFilterCount; i++)
            {
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)));
                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)));
                }
            }
            sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount)) + " = 0");
            foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilterCount)) + " = False");
                }
                else
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilterCount)) + ".SetEmpty()");
                }
            }
            sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
            // Refresh call is appended after ShowEnabledFilters because removing a row changes
            // which filter values apply; the Add event does not refresh since a new row holds
            // option 0 and contributes nothing.
            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // Every row combo shares this body: changing a choice only rebuilds combos and visibility,
        // with no grid refresh.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + GetEventNameFromId("ShowEnabledFilters");
        }

        // Body of the header click event when collapsible filters are enabled, otherwise null.
        // Flips the inner table's visibility and swaps the header section and textblock between
        // the open and closed classes.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                var sb = new StringBuilder();
                sb.AppendLine("If " + GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // Returns an empty string with no children. Builds a group titled with Title around the
        // inner table, the optional empty-state row, one row per index and the add row. All rows
        // are always rendered; which ones show is decided at runtime by ShowEnabledFilters. This
        // layout has no collapsible header.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() > 0)
            {
                var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                var companion = new StringBuilder();
                companion.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                companion.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));

                if (HasEmptyStateText())
                {
                    companion.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
                    companion.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
                    companion.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                    companion.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                    companion.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    AppendHTMLFormForFilterRow(companion, i, settings);
                }

                AppendHTMLFormForAddButtonRow(companion, settings);

                companion.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
                companion.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
                return companion.ToString();
            }
            return string.Empty;

        }

        // Each row is a nested table named after the row id, with a cell for the delete action, a
        // cell for the option combo and one cell per filter input. The delete action is an image
        // when a remove image is configured, otherwise a button, and both fire that row's delete
        // event.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            var variableProperties = new System.Collections.Generic.Dictionary<string, object>();
            var anchorProperties = new System.Collections.Generic.Dictionary<string, object>();

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                anchorProperties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, anchorProperties));
            }
            else
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, variableProperties));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

            // Every filter gets an input in every row; only the one matching the combo is made
            // visible at runtime. Labels are suppressed and dynamic list settings are stripped
            // before rendering.
            foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
            {
                var varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
            return;
        }

        // Add row: an image when an add image is configured, otherwise a button, both firing the
        // Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            var anchorProperties = new System.Collections.Generic.Dictionary<string, object>();

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                anchorProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, anchorProperties));
            }
            else
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), (System.Collections.Generic.Dictionary<string, object>)null));
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
            return;
        }


        // Declares two controls per row, the row table and the delete action, whose ids are what
        // GetControlNameFromId receives in the form and event code.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controlCollection = new System.Collections.ObjectModel.Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controlCollection.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Table, ControlVisibilityType_Enum.Auto,
                    GetControlNamePatternForFilterRow(i), true));
                controlCollection.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Table, ControlVisibilityType_Enum.Auto,
                    GetControlNamePatternForDeleteAction(i), true));
            }
            return controlCollection;
        }

        // Returns an empty string with no children. In collapsible mode a ContainerTable holds a
        // header row, whose textblock fires ToggleSection and starts with the open classes, and a
        // content row; otherwise the content sits inside a group titled with Title. The content is
        // the same in both cases.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() > 0)
            {
                var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                var companion = new StringBuilder();

                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                    var props = new System.Collections.Generic.Dictionary<string, object>();
                    props["Event"] = GetEventNameFromId("ToggleSection");

                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, props));
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                    AppendAdvancedFiltersContent(settings, companion);

                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                }
                else
                {
                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));

                    AppendAdvancedFiltersContent(settings, companion);

                    companion.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
                }
                return companion.ToString();
            }
            return string.Empty;
        }

        // Shared content of both abstract layouts: the GroupInnerTable that ToggleSection and the
        // initialization code show or hide, holding the optional empty-state row, all filter rows
        // and the add row.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            AppendAbstractFormForAddButtonRow(sb, settings);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
        }

        // Abstract counterpart of AppendHTMLFormForFilterRow with the same cells. The image action
        // receives its event, tooltip and alternate text through the properties dictionary as
        // eventGX, title and alt, and the option combo is rendered with labelPosition None.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            var variableProperties = new System.Collections.Generic.Dictionary<string, object>();
            var anchorProperties = new System.Collections.Generic.Dictionary<string, object>();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                anchorProperties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                anchorProperties["title"] = settings.RemoveFilterActionTooltip;
                anchorProperties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), anchorProperties));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            variableProperties["labelPosition"] = "None";
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, variableProperties));

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            foreach (var var in base.GetChildrenByType<VariableNode>())
            {
                var varProps = var.GetPropertiesForAttributesSectionVariable();

                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
        }

        // Turns a dynamic lookup or dynamic combo into its static form and removes its data-source
        // keys, since the list items for those types are written by the code from
        // AppendRefreshFilterDynamicContent. Without a ControlType key, or with another type, the
        // dictionary is left unchanged. Keys are copied with ToArray before removal because
        // removing from a dictionary while enumerating its Keys throws.
        private void TransformDynamicControlInfoToStatic(System.Collections.Generic.Dictionary<string, object> varProps)
        {
            if(varProps.ContainsKey("ControlType"))
            {
                bool transformedToStatic = false;
                if((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.LookUpDynamic)
                {
                    transformedToStatic = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.LookUp;
                }
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.ComboBoxDynamic)
                {
                    transformedToStatic = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
                }
                if (transformedToStatic)
                {
                    string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters",
                        "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier",
                    "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"};
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            var anchorProperties = new System.Collections.Generic.Dictionary<string, object>();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                anchorProperties["eventGX"] = GetEventNameFromId("Add");
                anchorProperties["title"] = settings.AddFilterActionTooltip;
                anchorProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), anchorProperties));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), (System.Collections.Generic.Dictionary<string, object>)null));
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            return;
        }

        // These four class names are written after ThemeClass: in toggle, initialization and
        // saved-filter code, and the open pair also sets the header's initial classes in the
        // abstract form, so all places stay consistent only if these values match the theme.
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

        // Null and empty are treated alike: either one leaves out the empty-state textblock in
        // both layouts and its visibility lines.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        // Ids and name patterns come in pairs: the id is what the name lookups receive, the
        // pattern is what the dynamic definition declares. For row 2 the row table id is
        // AdvancedFilterRow_2 and its pattern {InternalName}_AdvancedFilterRow2; doubled braces in
        // the format string give literal braces.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return string.Format("AdvancedFilterRow_{0}", i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            return string.Format("DeleteAction_{0}", i);
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return string.Format("{{InternalName}}_DeleteAction{0}", i);
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            return string.Format("FilterOption_{0}", i);
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return string.Format("{{InternalName}}_FilterOption{0}", i);
        }

        private string GetEventInternalIdForClickEvent(int i)
        {
            return string.Format("FilterOption{0}_Click", i);
        }

        // Unlike the delete event's quoted user event name, this pattern starts with & because it
        // names the Click event of the row's combo variable.
        private string GetEventNamePatternForClickEvent(int i)
        {
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // Counts all child nodes and is recomputed on every call, so adding a child adds a row
        // with its combo, controls and events everywhere at once.
        internal int GetOptionalFilterCount()
        {
            return base.Children.Count;
        }

        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
