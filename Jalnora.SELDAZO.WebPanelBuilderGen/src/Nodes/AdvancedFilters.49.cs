/*
 * Generates the runtime code and form markup for an advanced filters panel of a web panel grid.
 * The number of filter rows equals the node's child count. Each row holds a delete action, an
 * option combo that picks one child filter, and a cell for every child filter, of which at most
 * one is shown. Row slots are numbered 1..count and options are 1-based positions among the
 * VariableNode children, with 0 meaning no choice. Two numeric variables carry the state:
 * EnabledFilters holds how many rows are in use, and SelectedOption is a scratch slot. Every
 * generated event that changes rows ends with Do ShowEnabledFilters, which rebuilds the combos and
 * sets which rows and cells are visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the fixed variables, events, subroutines and controls by internal id,
	// each with a name pattern containing {InternalName}; the per-row members are declared
	// separately by the GetDynamic* methods below.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Internal, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Internal, "{InternalName}_EnabledFilters", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ToggleSection'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddSavedFilter'", true)]
	[ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_AddAction", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerGroup", true)]
	[ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerTable", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_EmptyStateTextblock", true)]
	internal class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IVariablesGenerator, IDynamicMethodsGenerator, IDynamicControlsGenerator, IWebFormGenerator, IAbstractWebFormGenerator, IDynamicVariablesGenerator, IMethodsGenerator
	{
        // Caption of the group or collapsible header; GetDefaultValue supplies
        // AdvancedFiltersTitle from the designer settings for this property name.
        [BaseDesignerNodeDefaultValueResolver]
        [NodePropertyDefinition]
		public string Title
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Title"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Title", value); }
		}

        // Text of the empty-state textblock; an empty value removes that textblock from both forms
        // and from the visibility code.
        [BaseDesignerNodeDefaultValueResolver]
        [NodePropertyDefinition]
		public string EmptyStateText
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("EmptyStateText"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("EmptyStateText", value); }
		}
        
        // Answers defaults only for Title and EmptyStateText, reading them from
        // WebPanelDesignerSettings; any other name yields null, and the result is true only when a
        // non-null value was found.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "Title")
			{
				value = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
			}
			else if (propertyName == "EmptyStateText")
			{
				value = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
			}
			else
			{
				value = null;
			}

			return value != null;
		}

        // Stops at the first failed check, adding one error positioned at this node: the root form
        // must use smooth UX, and the enclosing grid must not be an SDT grid.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // Assumes the node sits under a BaseGridNode; GenerateDeleteFilterRowEvent relies on
            // the same parent.
            if (base.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Declares one option variable per row, numbered from 1; with three children this yields
        // FilterOption_1..FilterOption_3, the same ids GetVariables and the generated code resolve
        // by name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            var vars = new Collection<VariableDefAttribute>();

            int count = GetOptionalFilterCount();
            for (int i = 1; i <= count; i++)
            {
                vars.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Internal, GetVariableNamePatternForFilterOption(i), true));
            }

            return vars;
        }

        // Lazy iterator that yields nothing when there are no children; otherwise it yields
        // EnabledFilters, SelectedOption and one numeric option variable per row, each tagged with
        // the internal id used elsewhere.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            AdvancedFilters filters = this;
            Variable var;

            if (filters.Children.Count > 0)
            {
                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                yield return new FormVariable(var, "EnabledFilters");

                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                yield return new FormVariable(var, "SelectedOption");

                int i = 1;
                // The count is re-read on each pass, so a child list that changes while the
                // sequence is enumerated changes how many option variables come out.
                while (i <= filters.GetOptionalFilterCount())
                {
                    var = new Variable(varPart);
                    var.Type = eDBType.NUMERIC;
                    var.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(var, filters.GetVariableInternalIdForFilterOption(i));

                    i++;
                }
            }
        }

        // Adds two events per row: a user event bound to that row's delete action, and the Click
        // event of that row's option variable.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            var methods = new Collection<MethodDefAttribute>();

            int count = GetOptionalFilterCount();
            for (int i = 1; i <= count; i++)
            {
                methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, GetEventNamePatternForDeleteEvent(i), true));
                methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, GetEventNamePatternForClickEvent(i), true));
            }

            return methods;
        }

        // Maps a dynamic event id back to its row by scanning 1..count; delete events need the row
        // number, while every option Click shares one body, and any id not matched is passed to
        // the base implementation.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            int i;
            for (i = 1; i <= GetOptionalFilterCount(); i++)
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

            return (string)base.GetMethod(method);
        }

        // Dynamic events get no parameter list.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Generated events never keep parameters the user typed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

        // Emits code that copies the visible rows into the children's own filter variables. All of
        // them are first reset (Boolean ones to False, others with SetEmpty). Each row then gets a
        // Do Case on its option. For example, with children A and B, row 1 becomes Case
        // &FilterOption1 = 1 assigning A's row-1 value to A, and Case = 2 doing the same for B. A
        // row whose option is 0 matches no case, so that filter stays empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] variables = GetChildrenByType<VariableNode>().ToArray();

            foreach (VariableNode var in variables)
            {
                if (var.BasedOn != null && var.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) == eDBType.Boolean)
                    sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), " = False"));
                else
                    sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), ".SetEmpty()"));
            }

            int i;
            for (i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < variables.Length; j++)
                {
                    VariableNode var = variables[j];
                    // The Case value j + 1 matches the option number that
                    // AppendFilterOptionVariableInitialization gives the same child.
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), " = &", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits code that puts the panel into a no-rows state: EnabledFilters is set to 0 and
        // ShowEnabledFilters runs, which hides every row. Nothing is emitted without children.
        // When collapsible filters are on and the start state is not IsOpen, the inner table is
        // hidden and both header controls get the closed classes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
        {
            if (((BaseDesignerNode)this).Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("EnabledFilters"), " = 0"));
                sb.AppendLine(string.Concat("Do ", GetEventNameFromId("ShowEnabledFilters")));

                var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                if (settings.GenerateCollapsibleAdvancedFilters == true && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.IsOpen)
                {
                    sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                    sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetClosedHeaderSectionClass()));
                    sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetClosedHeaderTextblockClass()));
                }
            }
        }

        // Emits one block per child in order: if that child's own variable is not empty,
        // SelectedOption gets the child's 1-based position and AddSavedAdvancedFilter appends a
        // row for it. For example, with children A, B and C where only B and C hold values, rows 1
        // and 2 end up with options 2 and 3.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();

            var variables = GetChildrenByType<VariableNode>().ToArray();

            for (int i = 0; i < variables.Length; ++i)
            {
                VariableNode var = variables[i];

                sb.AppendLine(string.Format("If not &{0}.IsEmpty()", var.GetEffectiveVariableName()));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine(string.Concat("Do ", GetEventNameFromId("AddSavedAdvancedFilter")));
                sb.AppendLine("EndIf");
            }
        }

        // Body of the ShowEnabledFilters subroutine, built from three passes in fixed order:
        // combos are rebuilt first so their values are final before the visibility cases test
        // them. It returns null when there are no children.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (Children.Count > 0)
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

        // Rebuilds each row's option combo top-down so that no filter is offered in two rows. A
        // row's current choice is saved in SelectedOption before the item list is rebuilt, because
        // that choice is restored afterwards. Item 0 uses the configured empty-item text. Options
        // 1..n follow, and for rows after the first each option is wrapped in an If that excludes
        // options taken by earlier rows.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(row));

                sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedOption"), " = &", filterOption));
                sb.AppendLine(string.Concat("&", filterOption, ".Clear()"));
                sb.AppendLine(string.Concat("&", filterOption, ".AddItem(0, \"", settings.AdvancedFilterComboEmptyItemText, "\")"));

                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    // Row 1 has no earlier rows, so it is offered every option without conditions.
                    if (row != 1)
                    {
                        string[] conditions = new string[row - 1];
                        for (int j = 1; j < row; j++)
                        {
                            // For row 3 and option 2 this builds two terms, FilterOption1 <> 2 and
                            // FilterOption2 <> 2, which are joined with "and" below.
                            conditions[j - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), i + 1);
                        }
                        sb.AppendLine(string.Concat("If ", string.Join(" and ", conditions)));
                    }

                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOption, i + 1, optionalFilters[i].Description));

                    if (row != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // The restored choice is kept only if no earlier row holds it; otherwise the row
                // falls back to 0. For example, if row 3 held 2 while row 1 now holds 2, row 3
                // becomes 0 and its filter cell is hidden by the later pass.
                if (row != 1)
                {
                    string[] conditions = new string[row - 1];
                    for (int j = 1; j < row; j++)
                    {
                        conditions[j - 1] = string.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), " <> &", GetVariableNameFromId("SelectedOption"));
                    }
                    sb.AppendLine(string.Concat("If ", string.Join(" and ", conditions)));
                    sb.AppendLine(string.Concat("&", filterOption, " = &", GetVariableNameFromId("SelectedOption")));
                    sb.AppendLine("Else");
                    sb.AppendLine(string.Concat("&", filterOption, " = 0"));
                    sb.AppendLine("EndIf");
                }
                else
                {
                    sb.AppendLine(string.Concat("&", filterOption, " = &", GetVariableNameFromId("SelectedOption")));
                }
            }
        }

        // Emits one Case for every possible EnabledFilters value from 0 to count. Rows 1..k are
        // shown and the rest hidden, the empty-state textblock is shown only for 0, and the Add
        // action is hidden once every row is in use. With count 3 and k 2, rows 1 and 2 are
        // visible, row 3 is hidden and Add is visible. Values outside 0..count match no case and
        // change nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");

            for (int enabledFilters = 0; enabledFilters <= GetOptionalFilterCount(); enabledFilters++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), enabledFilters));

                if (HasEmptyStateText())
                {
                    // bool.ToString produces True or False, which is written straight into the
                    // generated assignment.
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (enabledFilters == 0).ToString()));
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(i)), (i <= enabledFilters).ToString()));
                }

                sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (!(GetOptionalFilterCount() == enabledFilters)).ToString()));
            }

            sb.AppendLine("EndCase");
        }

        // For each row, every child's row variable is hidden first, then a Do Case on that row's
        // option refreshes the chosen child's items and shows only that one. Option 0 matches no
        // case, so the row shows no filter cell.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                foreach (VariableNode variable in optionalFilters)
                {
                    sb.AppendLine(string.Concat("&", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(row)), ".Visible = False"));
                }

                sb.AppendLine("Do Case");

                for (int i = 0; i < optionalFilters.Length; ++i)
                {
                    VariableNode variable = optionalFilters[i];
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row)), i + 1));
                    AppendRefreshFilterDynamicContent(variable, row, sb);
                    sb.AppendLine(string.Concat("&", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(row)), ".Visible = True"));
                }

                sb.AppendLine("EndCase");
            }
        }

        // Reloads the item list of one child's row variable, only when the child has a
        // ControlInfoNode of type DynamicComboBox or DynamicListBox. The current row value is
        // parked in the child's effective variable while the list is cleared and refilled, then
        // copied back at the end. That effective variable is overwritten here, and
        // AppendGridRefreshCode assigns it again before the grid uses it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
            if (ci == null)
                return;

            if (ci.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox && ci.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
                return;

            string optionalFilterName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), " = &", optionalFilterName));
            sb.AppendLine(string.Concat("&", optionalFilterName, ".Clear()"));

            if (ci.EmptyItem)
            {
                // The optional empty item takes the null value of the variable's own type as its
                // value.
                sb.AppendLine(string.Concat("&", optionalFilterName, ".AddItem(nullvalue(&", optionalFilterName, "), \"", ci.EmptyItemText, "\")"));
            }

            DataSourceFrom_Enum dsFrom = ci.DataSourceFrom;

            // The attribute source emits a For Each that adds one item per record, using the value
            // attribute and the description attribute.
            if (dsFrom == DataSourceFrom_Enum.Attributes)
            {
                Attribute attrValue = ci.ItemValues.GetTypedObject(((FormDesignerPart)FormDesignerPart).Model) as Attribute;
                Attribute attrDesc = ci.ItemDescriptions.GetTypedObject(((FormDesignerPart)FormDesignerPart).Model) as Attribute;

                sb.AppendLine("For Each");

                if (ci.SortDescriptions)
                {
                    // Records are ordered by the description attribute only when SortDescriptions
                    // is set.
                    sb.AppendLine(string.Concat("order ", attrDesc.Name));
                }

                if (ci.Conditions != null && ci.Conditions.Data != null)
                {
                    // Conditions are split on semicolons, trimmed and emptied parts dropped, each
                    // becoming its own where line; "A > 1; ; B = 2" yields two where lines.
                    foreach (string condition in ci.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine(string.Concat("where ", condition));
                    }
                }

                // A description that is not of a string type is added with ToString(), since the
                // item text must be a string.
                if (Helpers.IsStringDataType(attrDesc.Type))
                {
                    sb.AppendLine(string.Concat("&", optionalFilterName, ".AddItem(", attrValue.Name, ",", attrDesc.Name, ")"));
                }
                else
                {
                    sb.AppendLine(string.Concat("&", optionalFilterName, ".AddItem(", attrValue.Name, ",", attrDesc.Name, ".ToString())"));
                }
                sb.AppendLine("EndFor");
            }
            else if (dsFrom == DataSourceFrom_Enum.DataProvider)
            {
                // The data provider source iterates its output with a For in over the provider
                // call, using a per-control item variable.
                DataProvider dataProvider = (DataProvider)ci.DataProvider.GetKBObject(((FormDesignerPart)FormDesignerPart).Model);
                string dpSdtItemName = ci.GetVariableNameFromId("DataProviderSdtItem");
                // The description's type is taken from the first root item of the provider's
                // output SDT whose name equals DataProviderItemDescriptions, compared in lower
                // case.
                SDTItem sdtItem = (SDTItem)(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((FormDesignerPart)FormDesignerPart).Model) as SDT).SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());

                // Parameter text is trimmed and placed inside the call's parentheses; without
                // parameters the call gets an empty pair.
                if (ci.Parameters != null && ci.Parameters.Data != null)
                {
                    sb.AppendLine(string.Concat("For &", dpSdtItemName, " in ", dataProvider.Name, "(", ci.Parameters.Data.Trim(), ")"));
                }
                else
                {
                    sb.AppendLine(string.Concat("For &", dpSdtItemName, " in ", dataProvider.Name, "()"));
                }

                if (Helpers.IsStringDataType(sdtItem.Type))
                {
                    sb.AppendLine(string.Concat("&", optionalFilterName, ".AddItem(&", dpSdtItemName, ".", ci.DataProviderItemValues, ",&", dpSdtItemName, ".", ci.DataProviderItemDescriptions, ")"));
                }
                else
                {
                    sb.AppendLine(string.Concat("&", optionalFilterName, ".AddItem(&", dpSdtItemName, ".", ci.DataProviderItemValues, ",&", dpSdtItemName, ".", ci.DataProviderItemDescriptions, ".ToString())"));
                }
                sb.AppendLine("EndFor");
            }

            sb.AppendLine(string.Concat("&", optionalFilterName, " = &", var.GetEffectiveVariableName()));
        }

        // Body of the Add event, returning null when there are no children. A Do Case on
        // EnabledFilters handles each value k from 0 to count-1 by moving to k+1 and clearing the
        // newly used row: its option becomes 0 and every child's variable for that row is reset.
        // The last case catches values at or above count and clamps them to count, so Add on a
        // full panel adds nothing. ShowEnabledFilters then refreshes everything.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (Children.Count > 0)
            {
                int optionalFilterCount = GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");

                for (int i = 0; i < optionalFilterCount; i++)
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                    foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                    {
                        if (var.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) == eDBType.Boolean)
                            sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        else
                            sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }

                sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
                sb.AppendLine("EndCase");

                sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

                return sb.ToString();
            }

            return null;
        }

        // Body of the AddSavedAdvancedFilter subroutine, driven by SelectedOption, which
        // AppendAfterLoadGridStateInitializationCode sets just before calling it. It appends a row
        // like Add does, but gives the new row option SelectedOption and copies the chosen child's
        // own variable into that row's copy. When collapsible filters start closed, the section is
        // opened first so restored filters are visible.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            int optionalFilterCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.IsClosed)
            {
                sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetOpenHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetOpenHeaderTextblockClass()));
            }

            sb.AppendLine("Do Case");

            for (int i = 0; i < optionalFilterCount; i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    if (var.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) == eDBType.Boolean)
                        sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    else
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                }

                // The inner case numbers children 1..n in the same order
                // AppendAfterLoadGridStateInitializationCode uses, so a saved value lands in the
                // row variable of the right child.
                sb.AppendLine("Do Case");

                int option = 1;
                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine(string.Concat("&", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)), " = &", var.GetEffectiveVariableName()));
                    option++;
                }

                sb.AppendLine("EndCase");
            }

            // When every row is already used, the count is clamped and the restored value is not
            // placed in any row.
            sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");

            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Body of one row's delete event. EnabledFilters drops by one, and rows row+1..count are
        // copied up one slot, both their option and each child's row variable. The last row is
        // then cleared, and shifting has to come first because clearing it earlier would lose its
        // data. For count 3 and row 1, row 1 takes row 2, row 2 takes row 3, and row 3 is reset.
        // Deleting the last row skips the shift.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

            int count = GetOptionalFilterCount();

            for (int i = row; i < count; i++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }

            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(count))));

            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) == eDBType.Boolean)
                    sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count))));
                else
                    sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count))));
            }

            // The visibility refresh runs before the parent grid's refresh call, which is emitted
            // last.
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        // Every option Click shares this body: a changed choice must refresh later rows' combos
        // and which filter cell is shown.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateFilterOptionClickEvent()
        {
            return String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
        }

        // Body of the header toggle, returning null unless collapsible filters are enabled. It
        // flips the inner table's visibility and swaps the header section and textblock between
        // the open and closed classes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                var sb = new StringBuilder();
                sb.AppendLine(string.Concat("If ", GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetClosedHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetClosedHeaderTextblockClass()));
                sb.AppendLine("Else");
                sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetOpenHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetOpenHeaderTextblockClass()));
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }


        // Classic web form markup, returning an empty string without children. A group captioned
        // with Title wraps GroupInnerTable, which holds the optional empty-state row, one row per
        // filter slot and a final add-action row.
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
            if (Children.Count <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();

            sb.Append(
                WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title) +
                WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(
                    WebForm.BeginTableRow() +
                    WebForm.BeginTableCell() +
                    WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText) +
                    WebForm.EndTableCell() +
                    WebForm.EndTableRow()
                );
            }

            int i = 1;
            while (i <= GetOptionalFilterCount())
            {
                AppendHTMLFormForFilterRow(sb, i, settings);
                i++;
            }

            AppendHTMLFormForAddButtonRow(sb, settings);

            sb.Append(
                WebForm.EndTable() +
                WebForm.EndGroup()
                );

            return sb.ToString();
		}

        // Renders one filter slot as a nested table named by that row's control id, so the
        // generated visibility code can show or hide the whole row. The first cell holds the
        // delete action, an image when RemoveFilterActionImage is set and otherwise a button,
        // bound to this row's delete event. The second cell holds the option combo.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(
                WebForm.BeginTableRow() +
                WebForm.BeginTableCell() +
                WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass) +
                WebForm.BeginTableRow() +
                WebForm.BeginTableCell())
            ;

            if (settings.RemoveFilterActionImage != null)
            {
                var imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.RemoveFilterActionAlternateText;

                sb.Append(
                    WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProps)
                );
            }
            else
            {
                sb.Append(
                    WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)))
                );
            }

            sb.Append(
                WebForm.EndTableCell() +
                WebForm.BeginTableCell() +
                WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, new Dictionary<string, object>()) +
                WebForm.EndTableCell()
            );

            // Every child gets a cell in every row; only the one matching the row's option is
            // shown at runtime by ShowEnabledFilters.
            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
		
                varProps["labelPosition"] = "None";

                // The row copy gets no data-source settings; for dynamic combo and list box
                // children its items are loaded by the code that AppendRefreshFilterDynamicContent
                // emits.
                TransformDynamicControlInfoToStatic(varProps);
                
                sb.Append(
                    WebForm.BeginTableCell() +
                    WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps) +
                    WebForm.EndTableCell()
                );
            }

            sb.Append(
                WebForm.EndTableRow() +
                WebForm.EndTable() +
                WebForm.EndTableCell() +
                WebForm.EndTableRow()
            );
        }

        // Renders the final row with the add action, an image when AddFilterActionImage is set and
        // otherwise a button, both bound to the Add event.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(
                WebForm.BeginTableRow() +
                WebForm.BeginTableCell()
            );

            if (settings.AddFilterActionImage != null)
            {
                var properties = new Dictionary<string, object>();
                properties["alt"] = settings.AddFilterActionAlternateText;

                sb.Append(
                    WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"),
                        settings.AddFilterActionTooltip, properties));
            }
            else
            {
                sb.Append(
                    WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null)
                );
            }

            sb.Append(
                WebForm.EndTableCell() +
                WebForm.EndTableRow()
            );
        }

        // Declares two controls per row, the row table and its delete action, whose ids the form
        // builders and ShowEnabledFilters resolve by name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();

            int count = GetOptionalFilterCount();
            for (int i = 1; i <= count; i++)
            {
                controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, GetControlNamePatternForFilterRow(i), true));
                controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, GetControlNamePatternForDeleteAction(i), true));
            }

            return controls;
        }
        
        // Abstract layout markup, returning an empty string without children. With collapsible
        // filters, an outer ContainerTable holds a header section whose textblock fires
        // ToggleSection, followed by a content row, and it always starts with the open classes.
        // Without them, a plain group captioned with Title is used. Both variants share
        // AppendAdvancedFiltersContent.
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            if (Children.Count <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();

            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                var headerProps = new Dictionary<string, object>();
                headerProps["Event"] = GetEventNameFromId("ToggleSection");

                sb.Append(
                    WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null) +
                    WebLayoutHelper.BeginTableRow() +
                    WebLayoutHelper.BeginTableCell() +
                    WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()) +
                    WebLayoutHelper.BeginTableRow() +
                    WebLayoutHelper.BeginTableCell() +
                    WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), this.Title, headerProps) +
                    WebLayoutHelper.EndTableCell() +
                    WebLayoutHelper.EndTableRow() +
                    WebLayoutHelper.EndTable() +
                    WebLayoutHelper.EndTableCell() +
                    WebLayoutHelper.EndTableRow() +
                    WebLayoutHelper.BeginTableRow() +
                    WebLayoutHelper.BeginTableCell()
                    );

                AppendAdvancedFiltersContent(settings, sb);

                sb.Append(
                    WebLayoutHelper.EndTableCell() +
                    WebLayoutHelper.EndTableRow() +
                    WebLayoutHelper.EndTable()
                    );
            }
            else
            {
                sb.Append(
                    WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title)
                    );

                AppendAdvancedFiltersContent(settings, sb);

                sb.Append(
                    WebLayoutHelper.EndGroup()
                    );
            }

            return sb.ToString();
		}

        // Builds GroupInnerTable with the same rows as the classic form: empty state if any, one
        // row per slot, then the add action. ToggleSection and the collapse code hide or show this
        // table by name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(
                WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null)
                );

            if (HasEmptyStateText())
            {
                sb.Append(
                    WebLayoutHelper.BeginTableRow() +
                    WebLayoutHelper.BeginTableCell() +
                    WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText) +
                    WebLayoutHelper.EndTableCell() +
                    WebLayoutHelper.EndTableRow()
                );
            }

            int i = 1;
            while (i <= GetOptionalFilterCount())
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
                i++;
            }

            AppendAbstractFormForAddButtonRow(sb, settings);

            sb.Append(
                WebLayoutHelper.EndTable()
            );
        }

        // Abstract version of a filter row. The event, alt text and tooltip of an image action
        // travel as eventGX, alt and title entries in its property dictionary, and the option
        // combo's label is suppressed with labelPosition None.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(
                WebLayoutHelper.BeginTableRow() +
                WebLayoutHelper.BeginTableCell() +
                WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass) +
                WebLayoutHelper.BeginTableRow() +
                WebLayoutHelper.BeginTableCell()
            );

            if (settings.RemoveFilterActionImage != null)
            {
                var imageProps = new Dictionary<string, object>();
                imageProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                imageProps["alt"] = settings.RemoveFilterActionAlternateText;
                imageProps["title"] = settings.RemoveFilterActionTooltip;

                sb.Append(
                    WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageProps)
                 );
            }
            else
            {
                sb.Append(
                    WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)))
                );
            }

            var optionProps = new Dictionary<string, object>();
            optionProps["labelPosition"] = "None";

            sb.Append(
                WebLayoutHelper.EndTableCell() +
                WebLayoutHelper.BeginTableCell() +
                WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, optionProps) +
                WebLayoutHelper.EndTableCell()
            );

            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);

                sb.Append(
                    WebLayoutHelper.BeginTableCell() +
                    WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps) +
                    WebLayoutHelper.EndTableCell()
                );
            }

            sb.Append(
                WebLayoutHelper.EndTableRow() +
                WebLayoutHelper.EndTable() +
                WebLayoutHelper.EndTableCell() +
                WebLayoutHelper.EndTableRow()
            );
        }

        // Works on the property dictionary of a row copy and acts only when it has a ControlType
        // entry. That value is rewritten from 4 to 0 or from 7 to 6, and after either rewrite the
        // listed data-source keys are dropped. The two checks run in sequence, and 0 never matches
        // the second one, so at most one rewrite happens. ControlType 7 becomes 6 with
        // DataSourceFrom and the other listed keys removed. Any other value leaves the dictionary
        // untouched.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                var transformed = false;
                if ((int)varProps["ControlType"] == 4)
                {
                    transformed = true;
                    varProps["ControlType"] = 0;
                }
                if ((int)varProps["ControlType"] == 7)
                {
                    transformed = true;
                    varProps["ControlType"] = 6;
                }
                if (transformed)
                {
                    // remove properties that do not apply anymore ...
                    var toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues",
                        "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier",
                        "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"
                    };
                    // The matching keys are copied to an array first, because removing entries
                    // while enumerating the dictionary's Keys would throw.
                    foreach (var k in (from k in varProps.Keys where toDelete.Contains(k) select k).ToArray())
                    {
                        varProps.Remove(k);
                    }
                }
            }
        }

        // Abstract add-action row; an image action carries Add through the eventGX entry, while a
        // button gets it as an argument.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(
                WebLayoutHelper.BeginTableRow() +
                WebLayoutHelper.BeginTableCell()
            );

            if (settings.AddFilterActionImage != null)
            {
                var properties = new Dictionary<string, object>();
                properties["alt"] = settings.AddFilterActionAlternateText;
                properties["title"] = settings.AddFilterActionTooltip;
                properties["eventGX"] = GetEventNameFromId("Add");

                sb.Append(
                    WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), properties)
                );
            }
            else
            {
                sb.Append(
                    WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null)
                );
            }

            sb.Append(
                WebLayoutHelper.EndTableCell() +
                WebLayoutHelper.EndTableRow()
            );
        }

        // Open and closed class pairs shared by the abstract header, ToggleSection, the
        // before-load code and AddSavedAdvancedFilter.
        private string GetClosedHeaderTextblockClass() => "TextBlock_LineSeparatorClose";

        private string GetClosedHeaderSectionClass() => "Section_LineSeparatorClose";

        private string GetOpenHeaderTextblockClass() => "TextBlock_LineSeparatorOpen";

        private string GetOpenHeaderSectionClass() => "Section_LineSeparatorOpen";

        // Both form builders and AppendFilterRowVisibilityInitialization use this test, so the
        // EmptyStateTextblock control is referenced only when it is also rendered.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        // Id helpers use an underscore before the row number, while name patterns do not; doubled
        // braces keep {InternalName} literal, so row 2 gives AdvancedFilterRow_2 and
        // {InternalName}_AdvancedFilterRow2.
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

        // The Click pattern names the same variable as the option name pattern, tying the event to
        // that row's combo.
        private string GetEventInternalIdForClickEvent(int i)
        {
            return string.Format("FilterOption{0}_Click", i);
        }

        private string GetEventNamePatternForClickEvent(int i)
        {
            return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return String.Format("DeleteRow_{0}", i);
        }

        // Quoted user event name, the same form as the fixed events in the class attributes.
        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // Counts all children, not only VariableNode ones; this number sets how many rows, option
        // variables, controls and events exist, and zero disables most generation.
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
