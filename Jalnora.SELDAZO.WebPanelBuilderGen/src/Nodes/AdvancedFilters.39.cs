/*
 * Generates an advanced-filters panel for a grid in a web panel designer. It declares hidden
 * variables, controls and events, writes the bodies of those events as procedural code text, and
 * writes both the web form markup and the abstract layout markup. The number of filter rows equals
 * the node's child count. Each row has a combo variable FilterOption_i that holds the 1-based
 * index of the child filter chosen for it, plus one row-specific variable per child VariableNode.
 * EnabledFilters counts the visible rows and SelectedOption carries a chosen index between
 * routines. The Add, AddSavedAdvancedFilter and DeleteRow routines update these and then run
 * ShowEnabledFilters, which rebuilds the combo items, row visibility and variable visibility,
 * while the internal Append methods write fragments into a caller's StringBuilder.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare only the fixed, count-independent items, each named from an
    // {InternalName} pattern. Per-row variables, controls and events depend on the child count, so
    // they are produced by GetDynamicVariables, GetDynamicControls and GetDynamicMethods instead.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Hidden, "{InternalName}_EnabledFilters", individualGeneration: true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Hidden, "{InternalName}_SelectedOption", individualGeneration: true)]
    [ControlDef("AddAction", ControlType_Enum.Template, ControlVisibilityType_Enum.Hidden, "{InternalName}_AddAction")]
    [ControlDef("ContainerTable", ControlType_Enum.Template, ControlVisibilityType_Enum.Hidden, "{InternalName}_ContainerTable")]
    [ControlDef("Group", ControlType_Enum.Template, ControlVisibilityType_Enum.Hidden, "{InternalName}_ContainerGroup")]
    [ControlDef("GroupInnerTable", ControlType_Enum.Template, ControlVisibilityType_Enum.Hidden, "{InternalName}_GroupInnerTable")]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Template, ControlVisibilityType_Enum.Hidden, "{InternalName}_EmptyStateTextblock")]
    [ControlDef("HeaderSection", ControlType_Enum.Template, ControlVisibilityType_Enum.Hidden, "{InternalName}_HeaderSection")]
    [ControlDef("HeaderTextblock", ControlType_Enum.Template, ControlVisibilityType_Enum.Hidden, "{InternalName}_HeaderTextblock")]
    [MethodDef("ToggleSection", MethodType_Enum.Dependant, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}_ToggleSection'")]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Independant, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}_ShowEnabledFilters'")]
    [MethodDef("Add", MethodType_Enum.Dependant, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}_AddFilter'")]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Independant, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}_AddSavedFilter'")]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        #region Properties
        // Both text properties live in the node's property bag. GetDefaultValue below supplies a
        // settings-based value for each of these two property names.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // When this is null or empty, HasEmptyStateText is false. Neither layout then emits the
        // empty-state textblock, and ShowEnabledFilters emits no visibility line for it, so the
        // generated code never refers to a control that was not laid out.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }
        #endregion

        #region Methods

        // Only "Title" and "EmptyStateText" are resolved, both from WebPanelDesignerSettings. Any
        // other name gives null. The result is true only when a non-null value was found, so a
        // null setting also reports no default.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
                    break;
                case "EmptyStateText":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
                    break;
                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        // The checks run in order, and the first failure adds one error positioned at this node
        // and returns false. At most one message is added per call. The grid check needs this node
        // to sit under a BaseGridNode, because GetParent<BaseGridNode>() is dereferenced directly.
        protected override bool InternalValidateData(OutputMessages output)
        {
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;

            if (!webFormNode.HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // Grids of type SDTGrid are rejected even when the form uses Smooth UX.
            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Produces one hidden combo variable per row, numbered from 1. For example, with 3
        // children this gives ids FilterOption_1 to FilterOption_3 and name patterns
        // {InternalName}_FilterOption1 to {InternalName}_FilterOption3.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variableDefs = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variableDefs.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Hidden, GetVariableNamePatternForFilterOption(i), true));
            }
            return variableDefs;
        }

        // Nothing is yielded for a node without children. Otherwise EnabledFilters, SelectedOption
        // and every row combo are integer variables. A combo value 0 means no filter is chosen,
        // and j+1 means the j-th VariableNode child is chosen.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Children.Count > 0)
            {
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(new Variable(varPart) { Type = eDBType.INT }, "EnabledFilters");
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(new Variable(varPart) { Type = eDBType.INT }, "SelectedOption");
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    Variable filterOption = new Variable(varPart) { Type = eDBType.INT };
                    filterOption.SetPropertyValue("ControlType", 0);
                    yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(filterOption, GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        // Each row gets two dependent events: a delete event and a click event on its combo. For
        // row 2 these are DeleteRow_2, named 'E_{InternalName}_DeleteRow2', and
        // FilterOption2_Click, named &{InternalName}_FilterOption2.Click.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methodDefs = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methodDefs.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Dependant, MethodVisibilityType_Enum.Hidden, GetEventNamePatternForDeleteEvent(i)));
                methodDefs.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Dependant, MethodVisibilityType_Enum.Hidden, GetEventNamePatternForClickEvent(i)));
            }
            return methodDefs;
        }

        // Matches the requested id against every row's delete and click ids. Delete events get
        // code specific to their row. Click events share one body whatever the row. Ids that match
        // no row fall through to the base implementation.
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

        // Dynamic events take no parameters, and any parameters the user added are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Writes code that first resets every child filter's effective variable, then copies each
        // row's value into the filter that row has chosen. Resetting first leaves any filter
        // chosen in no row empty, or False for booleans. A null BasedOn is treated as non-boolean.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode v in optionalFilters)
            {
                if (v.BasedOn == null || v.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                {
                    sb.AppendLine($@"&{v.GetEffectiveVariableName()}.SetEmpty()");
                }
                else
                {
                    sb.AppendLine($@"&{v.GetEffectiveVariableName()} = False");
                }
            }
            // For each row, a Do Case on the row combo assigns the chosen filter's row variable to
            // that filter's effective variable. For example, with children A and B, when row 1's
            // combo is 2, &B receives B's row-1 variable. A later row overwrites an earlier one
            // for the same filter.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode var = optionalFilters[j];
                    // The case values j+1 must follow the same child order as the combo items
                    // added in AppendFilterOptionVariableInitialization, so both places enumerate
                    // GetChildrenByType<VariableNode>() in the same way.
                    sb.AppendLine($@"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
                    sb.AppendLine($@"&{var.GetEffectiveVariableName()} = &{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits nothing for a node without children. Otherwise it sets EnabledFilters to 0 and
        // runs ShowEnabledFilters so that every filter row is hidden. When collapsible filters are
        // enabled with any start state other than Expanded, it also hides the inner table and
        // applies the closed header classes. Finally it zeroes every row combo.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine($@"&{GetVariableNameFromId("EnabledFilters")} = 0");
                sb.AppendLine($@"Do {GetEventNameFromId("ShowEnabledFilters")}");

                WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
                {
                    sb.AppendLine($@"{GetControlNameFromId("GroupInnerTable")}.Visible = False");
                    sb.AppendLine($@"{GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetClosedHeaderSectionClass()}");
                    sb.AppendLine($@"{GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetClosedHeaderTextblockClass()}");
                }
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine($@"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = 0");
                }
            }
        }

        // For each child filter whose effective variable already holds a value, the emitted code
        // sets SelectedOption to that filter's 1-based index and runs AddSavedAdvancedFilter,
        // which adds one visible row per filled filter. With no children only a blank line is
        // written.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] vars = GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < vars.Length; i++)
            {
                sb.AppendLine($@"If not &{vars[i].GetEffectiveVariableName()}.IsEmpty()");
                sb.AppendLine($@"&{GetVariableNameFromId("SelectedOption")} = {i + 1}");
                sb.AppendLine($@"Do {GetEventNameFromId("AddSavedAdvancedFilter")}");
                sb.AppendLine("EndIf");
            }
        }

        // Builds the ShowEnabledFilters body in a fixed order: combo items and values first, then
        // row visibility from EnabledFilters, then which filter variable each row shows, which
        // depends on the combo values set in the first step. It returns null for a node without
        // children.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (Children.Count > 0)
            {
                var optionalFilters = GetChildrenByType<VariableNode>().ToArray();
                StringBuilder sb = new StringBuilder();
                AppendFilterOptionVariableInitialization(sb, optionalFilters);
                AppendFilterRowVisibilityInitialization(sb);
                AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
                return sb.ToString();
            }
            return null;
        }

        // For each row, the emitted code saves the current combo value in SelectedOption, clears
        // the combo and adds the empty item 0. It then adds one item per filter, so that later
        // rows omit filters already chosen by earlier rows. Rows are processed from 1 upwards, so
        // each row sees the already-corrected values of the rows above it.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine($"&{GetVariableNameFromId("SelectedOption")} = &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}");
                sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}.Clear()");
                sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}.AddItem(0, \"{settings.AdvancedFilterComboEmptyItemText}\")");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // Row 1 has no earlier rows and lists every filter unconditionally. From row 2
                    // on, each item is wrapped in an If asking that no earlier row equals that
                    // index, for example "If &Opt1 <> 3 and &Opt2 <> 3" for item 3 in row 3.
                    if (i != 1)
                    {
                        string[] ifCases = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            ifCases[k - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> {j + 1}";
                        }
                        sb.AppendLine($@"If {string.Join(" and ", ifCases)}");
                    }
                    sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}.AddItem({(j + 1)}, \"{optionalFilters[j].Description}\")");
                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }
                // Row 1 always gets its saved value back. A later row keeps its saved value only
                // if no earlier row holds it, and is otherwise reset to 0. For example, with rows
                // 1 and 2 both on 2, row 2 loses item 2 and its value becomes 0.
                if (i == 1)
                {
                    sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{GetVariableNameFromId("SelectedOption")}");
                }
                else
                {
                    string[] doCaseConditions = new string[i - 1];
                    for (int j = 1; j < i; j++)
                    {
                        doCaseConditions[j - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(j))} <> &{GetVariableNameFromId("SelectedOption")}";
                    }
                    sb.AppendLine($@"If {string.Join(" and ", doCaseConditions)}");
                    sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{GetVariableNameFromId("SelectedOption")}");
                    sb.AppendLine($"Else");
                    sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = 0");
                    sb.AppendLine($"EndIf");
                }
            }
        }

        // Emits N+1 cases, for EnabledFilters from 0 to N. In case i, rows 1 to i are shown, the
        // empty-state text is shown only for 0, and AddAction is hidden only when i equals N. For
        // N=2 and EnabledFilters=1, row 1 is True, row 2 is False and AddAction is True. Values
        // above N match no case, which is why the Add routines clamp the counter to N.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
                if (HasEmptyStateText())
                {
                    sb.AppendLine($@"{GetControlNameFromId("EmptyStateTextblock")}.Visible = {(i == 0).ToString()}");
                }
                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    // bool.ToString() yields "True" or "False", and these words are written
                    // directly as literals in the generated code.
                    sb.AppendLine($@"{GetControlNameFromId(GetControlInternalIdForFilterRow(j))}.Visible = {(j <= i).ToString()}");
                }
                sb.AppendLine($@"{GetControlNameFromId("AddAction")}.Visible = {(!(GetOptionalFilterCount() == i)).ToString()}");
            }
            sb.AppendLine("EndCase");
        }

        // For each row, every filter's row variable is hidden first, and then only the one
        // matching the combo value is shown. A combo value of 0 matches no case, so the row shows
        // no filter input. The chosen filter's dynamic items are refreshed just before it becomes
        // visible.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                var vars = optionalFilters;
                for (int k = 0; k < vars.Length; k++)
                {
                    sb.AppendLine($"&{vars[k].GetVariableNameFromId(vars[k].GetVariableInternalIdForOptionalFilter(i))}.Visible = False");
                }
                sb.AppendLine($"Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    sb.AppendLine($"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
                    AppendRefreshFilterDynamicContent(optionalFilters[j], i, sb);
                    sb.AppendLine($"&{optionalFilters[j].GetVariableNameFromId(optionalFilters[j].GetVariableInternalIdForOptionalFilter(i))}.Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Applies only to children whose ControlInfoNode is a dynamic combobox or dynamic radio,
        // and returns at once for anything else. The filter's effective variable holds the row
        // value while the items are cleared and rebuilt, and the last line restores it. For a data
        // source other than Attributes or DataProvider, only the empty item is added between the
        // save and the restore.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
            if (ci == null || (ci.ControlType != LanviRaControlType_Enum.DynamicCombobox && ci.ControlType != LanviRaControlType_Enum.DynamicRadio))
                return;
            string rowVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
            sb.AppendLine($"&{var.GetEffectiveVariableName()} = &{rowVariableName}");
            sb.AppendLine($"&{rowVariableName}.Clear()");
            if (ci.EmptyItem)
            {
                sb.AppendLine($"&{rowVariableName}.AddItem(nullvalue(&{rowVariableName}), \"{ci.EmptyItemText}\")");
            }
            DataSourceFrom_Enum dataSourceFrom = ci.DataSourceFrom;
            // An attribute source becomes a For Each over the values and descriptions attributes.
            // It is ordered by the description attribute when SortDescriptions is set, filtered by
            // the conditions, and each item's description is converted with ToString() unless its
            // type is a string type.
            if (dataSourceFrom == DataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute valuesAttribute = ci.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute descriptionsAttribute = ci.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                sb.AppendLine("For Each");
                if (ci.SortDescriptions)
                {
                    sb.AppendLine($"order {descriptionsAttribute.Name}");
                }
                if (ci.Conditions != null && ci.Conditions.Data != null)
                {
                    // Conditions are split on ';', trimmed, and empty pieces are dropped. For
                    // example "A > 1; ; B = 2" gives the two lines "where A > 1" and "where B =
                    // 2".
                    foreach (string where in ci.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine($"where {where}");
                    }
                }
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAttribute.Type))
                {
                    sb.AppendLine($"&{rowVariableName}.AddItem({valuesAttribute.Name},{descriptionsAttribute.Name})");
                }
                else
                {
                    sb.AppendLine($"&{rowVariableName}.AddItem({valuesAttribute.Name},{descriptionsAttribute.Name}.ToString())");
                }
                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == DataSourceFrom_Enum.DataProvider)
            {
                // A data provider source loops over the provider's output using the
                // ControlInfoNode's DataProviderSdtItem variable. The string-type test uses the
                // root item of the output SDT whose name equals DataProviderItemDescriptions,
                // compared in lower case. Parameters, when present, are trimmed and passed as
                // written.
                DataProvider dp = (DataProvider)ci.DataProvider.GetKBObject(FormDesignerPart.Model);
                string sdtItem = ci.GetVariableNameFromId("DataProviderSdtItem");
                SDT sdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
                StructureItem<SDTLevelEntity> root = (StructureItem<SDTLevelEntity>)((SDTStructurePart)sdt.SDTStructure).Root;
                SDTItem mainCollectionItem = (SDTItem)root.Items.FirstOrDefault(i => i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());
                if (ci.Parameters != null && ci.Parameters.Data != null)
                {
                    sb.AppendLine($@"For &{sdtItem} in {dp.Name}({ci.Parameters.Data.Trim()})");
                }
                else
                {
                    sb.AppendLine($@"For &{sdtItem} in {dp.Name}()");
                }
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(mainCollectionItem.Type))
                {
                    sb.AppendLine($@"&{rowVariableName}.AddItem(&{sdtItem}.{ci.DataProviderItemValues},&{sdtItem}.{ci.DataProviderItemDescriptions})");
                }
                else
                {
                    sb.AppendLine($@"&{rowVariableName}.AddItem(&{sdtItem}.{ci.DataProviderItemValues},&{sdtItem}.{ci.DataProviderItemDescriptions}.ToString())");
                }
                sb.AppendLine($"EndFor");
            }
            sb.AppendLine($"&{rowVariableName} = &{var.GetEffectiveVariableName()}");
        }

        #region Add Events
        // Each case i from 0 to N-1 raises EnabledFilters to i+1, sets the newly shown row's combo
        // to 0 and clears every filter's variable for that row, so the new row starts blank. A
        // counter already at N or above is clamped to N. ShowEnabledFilters then redraws
        // everything. For example, with N=3 and EnabledFilters=1, the counter becomes 2 and row 2
        // is reset.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (Children.Count > 0)
            {
                int nFilters = GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"Do Case");
                for (int i = 0; i < nFilters; i++)
                {
                    sb.AppendLine($@"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
                    sb.AppendLine($@"&{GetVariableNameFromId("EnabledFilters")} = {i + 1}");
                    sb.AppendLine($@"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = 0");
                    foreach (VariableNode v in GetChildrenByType<VariableNode>())
                    {
                        if (v.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                        {
                            sb.AppendLine($@"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
                        }
                        else
                        {
                            sb.AppendLine($@"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
                        }
                    }
                }
                sb.AppendLine($@"Case &{GetVariableNameFromId("EnabledFilters")} >= {nFilters}");
                sb.AppendLine($@"&{GetVariableNameFromId("EnabledFilters")} = {nFilters}");
                sb.AppendLine("EndCase");
                sb.AppendLine($@"Do {GetEventNameFromId("ShowEnabledFilters")}");
                return sb.ToString();
            }
            return null;
        }

        // Works like Add, but the new row's combo takes SelectedOption, and after every row
        // variable is cleared, only the selected filter's row variable receives that filter's
        // effective value. If collapsible filters start Collapsed, the group is opened first. For
        // example, SelectedOption=2 with EnabledFilters=0 gives row 1 the second filter and its
        // current value.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int nFilters = GetOptionalFilterCount();

            StringBuilder sb = new StringBuilder();
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
            {
                sb.AppendLine($@"{GetControlNameFromId("GroupInnerTable")}.Visible = True");
                sb.AppendLine($@"{GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetOpenHeaderSectionClass()}");
                sb.AppendLine($@"{GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetOpenHeaderTextblockClass()}");
            }
            sb.AppendLine("Do Case");
            for (int i = 0; i < nFilters; i++)
            {
                sb.AppendLine($@"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
                sb.AppendLine($@"&{GetVariableNameFromId("EnabledFilters")} = {i + 1}");
                sb.AppendLine($@"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = &{GetVariableNameFromId("SelectedOption")}");
                foreach (VariableNode v in GetChildrenByType<VariableNode>())
                {
                    if (v.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                    {
                        sb.AppendLine($@"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
                    }
                    else
                    {
                        sb.AppendLine($@"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
                    }
                }
                sb.AppendLine($"Do Case");
                // j counts from 1 in child order, so the case values match the combo item values
                // and the index that AppendAfterFilterValueChangeInitializationCode places in
                // SelectedOption.
                int j = 1;
                foreach (VariableNode v in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine($@"Case &{GetVariableNameFromId("SelectedOption")} = {j++}");
                    sb.AppendLine($@"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))} = &{v.GetEffectiveVariableName()}");
                }
                sb.AppendLine($@"EndCase");
            }
            sb.AppendLine($@"Case &{GetVariableNameFromId("EnabledFilters")} >= {nFilters}");
            sb.AppendLine($@"&{GetVariableNameFromId("EnabledFilters")} = {nFilters}");
            sb.AppendLine($"EndCase");
            sb.AppendLine($@"Do {GetEventNameFromId("ShowEnabledFilters")}");
            return sb.ToString();
        }

        // Deleting row r lowers the counter, then copies each row i+1 into row i for i from r to
        // N-1. The copy goes in ascending order so that no row is overwritten before it has been
        // copied. The last row's combo is then zeroed and its variables cleared. With N=3 and r=1,
        // rows 2 and 3 move up and row 3 is blanked. With r=N only the blanking runs.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($@"&{GetVariableNameFromId("EnabledFilters")} -= 1");
            for (int i = row; i < GetOptionalFilterCount(); i++)
            {
                sb.AppendLine($@"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))}");
                foreach (VariableNode v in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine($@"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i))} = &{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))}");
                }
            }
            sb.AppendLine($@"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(GetOptionalFilterCount()))} = 0");

            foreach (VariableNode v in GetChildrenByType<VariableNode>())
            {
                if (v.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                {
                    sb.AppendLine($@"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(GetOptionalFilterCount()))}.SetEmpty()");
                }
                else
                {
                    sb.AppendLine($@"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(GetOptionalFilterCount()))} = False");
                }
            }

            sb.AppendLine($@"Do {GetEventNameFromId("ShowEnabledFilters")}");

            // After the visibility refresh, the parent grid appends its own code for a filter
            // change, so a deleted row also triggers that grid code.
            BaseGridNode grid = GetParent<BaseGridNode>();
            grid.AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // Changing a row's combo only re-runs ShowEnabledFilters, which reorders the item lists
        // and swaps the visible filter input. No grid code is added here.
        private string GenerateFilterOptionClickEvent()
        {
            return $@"Do {GetEventNameFromId("ShowEnabledFilters")}";
        }

        /* Call:  Do ToggleSection  (when clicking on header section)
         * If GroupInnerTable.Visible = True
         *          GroupInnerTable.Visible = False
         *          HeaderSection.Class = ThemeClass:Section_LineSeparatorClose
         *          HeaderTextblock.Class = ThemeClass:TextBlock_LineSeparatorClose
         * Else
         *          GroupInnerTable.Visible = True
         *          HeaderSection.Class = ThemeClass:Section_LineSeparatorOpen
         *          HeaderTextblock.Class = ThemeClass:TextBlock_LineSeparatorOpen
         * EndIf
         */
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            // Returns null when collapsible filters are disabled. The open and closed class names
            // it applies are the same helpers used by initialization, saved-filter restore and the
            // abstract layout, so the header state stays consistent.
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($@"If {GetControlNameFromId("GroupInnerTable")}.Visible = True");
                sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = False");
                sb.AppendLine($@"{GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetClosedHeaderSectionClass()}");
                sb.AppendLine($@"{GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetClosedHeaderTextblockClass()}");
                sb.AppendLine($"Else");
                sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = True");
                sb.AppendLine($@"{GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetOpenHeaderSectionClass()}");
                sb.AppendLine($@"{GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetOpenHeaderTextblockClass()}");
                sb.AppendLine($"EndIf");
                return sb.ToString();
            }
            return null;
        }

        // These four theme class names come in open/closed pairs for the header section and header
        // textblock. Every place that sets or tests the collapsed state goes through them.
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

        // The web form is a titled group around GroupInnerTable. It holds an optional empty-state
        // row, one row per filter and a final add-button row, and it returns an empty string when
        // there are no children. Unlike the abstract form, it never lays out a collapsible header.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (Children.Count > 0)
            {
                WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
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
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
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

        // Each row is a nested table named after the row control, which is the control that
        // ShowEnabledFilters shows or hides. It holds the delete action wired to that row's delete
        // event, the option combo, and one cell for every child filter's row variable. All filter
        // inputs exist in every row, and visibility decides which one appears.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            // A configured image takes precedence over a button, and the image's alt text is
            // passed through the custom properties.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<String, Object> customProperties = new Dictionary<string, object>();
                customProperties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, customProperties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            Dictionary<String, Object> optionProps = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, optionProps));
            sb.Append(WebForm.EndTableCell());
            foreach (VariableNode v in GetChildrenByType<VariableNode>())
            {
                Dictionary<String, Object> varProps = v.GetPropertiesForAttributesSectionVariable();
                v.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                // Dynamic controls are laid out as static ones because their items are filled by
                // the generated refresh code rather than by the control itself.
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // The add action is wired to the Add event. ShowEnabledFilters hides it once
        // EnabledFilters reaches the row count.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<String, Object> customProperties = new Dictionary<string, object>();
                customProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, customProperties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }
        #endregion

        // Each row gets two generated hidden controls: the row table and its delete action. For
        // row 2 these are AdvancedFilterRow_2, named {InternalName}_AdvancedFilterRow2, and
        // DeleteAction_2, named {InternalName}_DeleteAction2.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controlDefs = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controlDefs.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Generated, ControlVisibilityType_Enum.Hidden, GetControlNamePatternForFilterRow(i), true));
                controlDefs.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Generated, ControlVisibilityType_Enum.Hidden, GetControlNamePatternForDeleteAction(i), true));
            }
            return controlDefs;
        }

        #region Abstract Web Form
        // With collapsible filters, the layout is a container table whose first row is a header
        // section holding a textblock whose Event property names ToggleSection, and whose second
        // row holds the content. The header is always laid out with the open classes, and a
        // collapsed start state is applied later by the before-initialization code. Without
        // collapsible filters, the content sits in a titled group.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (Children.Count > 0)
            {
                WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();

                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());

                    Dictionary<String, Object> customProperties = new Dictionary<string, object>();
                    customProperties["Event"] = GetEventNameFromId("ToggleSection");
                    sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, customProperties));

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

        // The content table must be named from GroupInnerTable, because the toggle, initialization
        // and saved-filter code change that control's visibility.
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
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }
            AppendAbstractFormForAddButtonRow(sb, settings);
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Mirrors the web form row. Here an image action receives its event, alt text and tooltip
        // as eventGX, alt and title custom properties, and the combo's label is suppressed with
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
                Dictionary<String, Object> customProperties = new Dictionary<string, object>();
                customProperties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                customProperties["alt"] = settings.RemoveFilterActionAlternateText;
                customProperties["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), customProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<String, Object> optionProps = new Dictionary<string, object>();
            optionProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, optionProps));
            sb.Append(WebLayoutHelper.EndTableCell());
            foreach (VariableNode v in GetChildrenByType<VariableNode>())
            {
                Dictionary<String, Object> varProps = v.GetPropertiesForAttributesSectionVariable();
                v.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // When the ControlType entry is DynamicCombobox or DynamicRadio, it is replaced by
        // Combobox or Radio and the data-source keys are removed. Any other control type leaves
        // the dictionary unchanged. After the first test rewrites the value, the second test no
        // longer matches it.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool hasToRemoveProperties = false; 
                if ((int) varProps["ControlType"] == (int) LanviRaControlType_Enum.DynamicCombobox)
                {
                    hasToRemoveProperties = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.Combobox;
                }
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicRadio)
                {
                    hasToRemoveProperties = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.Radio;
                }

                if (hasToRemoveProperties)
                {
                    var toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    // The matching keys are copied with ToArray before any removal, because
                    // removing entries from a Dictionary while enumerating its Keys would throw.
                    foreach (var k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(k);
                    }
                }
            }
        }

        // Matches the web form add row, but an image action gets its alt text, tooltip and eventGX
        // through custom properties rather than through separate arguments.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<String, Object> customProperties = new Dictionary<string, object>();
                customProperties["alt"] = settings.AddFilterActionAlternateText;
                customProperties["title"] = settings.AddFilterActionTooltip;
                customProperties["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), customProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }
        #endregion

        #region Helpers
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        #region Naming convention
        // Internal ids use an underscore before the row number. Name patterns double the braces so
        // that string.Format leaves {InternalName} in place. For i=2,
        // "{{InternalName}}_AdvancedFilterRow{0}" becomes "{InternalName}_AdvancedFilterRow2".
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

        // The click pattern points at the Click event of the same variable that
        // GetVariableNamePatternForFilterOption names, so the two formats must stay in step.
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
        #endregion

        // The row count is the total number of children, and it drives every per-row loop. With no
        // children, most generators here return null or an empty string.
        internal int GetOptionalFilterCount()
        {
            return Children.Count;
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 20593;
        }
        #endregion
    }
}
