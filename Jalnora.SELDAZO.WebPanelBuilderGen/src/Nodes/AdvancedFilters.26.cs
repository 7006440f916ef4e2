/*
 * Generates the event code, variables, controls and form markup for an advanced-filters panel. The
 * panel has one filter row for each child node, because GetOptionalFilterCount returns
 * Children.Count, and each row shows one of the child VariableNode filters. At runtime the rows
 * share a few generated variables: EnabledFilters counts the shown rows, FilterOption_n holds the
 * filter picked in row n, and SelectedOption carries a choice between steps. The Add,
 * saved-filter, delete and combo-click events all change these variables and then call
 * ShowEnabledFilters, which rebuilds the combos and decides what is visible. GetWebForm and
 * GetAbstractWebForm emit the same rows in two layouts, and the internal Append methods give the
 * enclosing grid code fragments to place around filter changes and refreshes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare the fixed members. Every {InternalName} placeholder is replaced
    // with the node's internal name. Controls, variables and events that exist once per filter row
    // are added separately by GetDynamicControls, GetDynamicVariables and GetDynamicMethods.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
    [MethodDef("Add", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]

    [ControlDef("Group", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("AddAction", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", true)]

    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IVariablesGenerator, IDynamicVariablesGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IDynamicMethodsGenerator, IWebFormGenerator, IDynamicControlsGenerator
    {
        #region Node properties

        // Stored in the property bag under "Title". When it is unset, GetDefaultValue supplies the
        // settings value. Only the group layouts show it; the collapsible header uses the settings
        // title.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // When this is null or empty, HasEmptyStateText is false. The empty-state textblock is
        // then left out of both forms, and its visibility lines are left out of
        // ShowEnabledFilters.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        #endregion

        #region Default values

        // Returns true only when the settings gave a non-null value. For example, an unset
        // AdvancedFiltersTitle or any other property name leaves value null, and the method
        // returns false.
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

        #endregion

        #region Validation

        // Checks two restrictions in order, and the first one that fails adds a single error and
        // stops. Both errors are positioned on this node.
        protected override bool InternalValidateData(OutputMessages output)
        {
            #region Restriction : Only generate for web forms, in smooth

            // The root element must be a WebFormNode, and HasSmoothUX must report true for it. The
            // cast happens only after the type test succeeds.
            if (!(FormDesignerPart.RootElement is WebFormNode && ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX()))
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            #endregion

            #region Restrictions: Cannot be inside an SDT Grid

            // Reads the grid type of the nearest enclosing BaseGridNode. SDT grids are rejected.
            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            #endregion

            return true;
        }

        #endregion

        #region Variables Methods

        // Returns one FilterOption_n variable definition per row. For example, three children give
        // FilterOption_1 to FilterOption_3, named {InternalName}_FilterOption1 to
        // {InternalName}_FilterOption3.
        public System.Collections.Generic.ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> dynamicDefs = new Collection<VariableDefAttribute>();

            for (int optionalFilterIndex = 1; optionalFilterIndex <= GetOptionalFilterCount(); optionalFilterIndex++)
            {
                dynamicDefs.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(optionalFilterIndex), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(optionalFilterIndex), true));
            }

            return dynamicDefs;
        }

        // This is a lazy iterator, and it yields nothing when there are no rows. Otherwise it
        // yields the two fixed integers, EnabledFilters and SelectedOption, and then one integer
        // per row under the same FilterOption_n ids that GetDynamicVariables declares.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (GetOptionalFilterCount() > 0)
            {
                // EnabledFilters 
                Variable enabledFiltersVar = new Variable(varPart);
                enabledFiltersVar.Type = eDBType.INT;
                yield return new FormVariable(enabledFiltersVar, "EnabledFilters");

                // SelectedOption
                Variable selectedOptionVar = new Variable(varPart);
                selectedOptionVar.Type = eDBType.INT;
                yield return new FormVariable(selectedOptionVar, "SelectedOption");

                // DynamicSelectedOptions
                for (int optionalFilterIndex = 1; optionalFilterIndex <= GetOptionalFilterCount(); optionalFilterIndex++)
                {
                    Variable dynamicVarShadow = new Variable(varPart);
                    dynamicVarShadow.Type = eDBType.INT;
                    // Each row's option variable gets ControlType 0. Its items are not stored
                    // here; the code from AppendFilterOptionVariableInitialization adds them at
                    // runtime.
                    dynamicVarShadow.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(dynamicVarShadow, GetVariableInternalIdForFilterOption(optionalFilterIndex));
                }
            }
        }

        #endregion

        #region Methods

        // Declares two events per row: the delete event of the row's remove action and the click
        // event of the row's option combo. Three rows therefore give six entries.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> dynamicMethods = new Collection<MethodDefAttribute>();

            for (int optionalFilterIndex = 1; optionalFilterIndex <= GetOptionalFilterCount(); optionalFilterIndex++)
            {
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(optionalFilterIndex), MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(optionalFilterIndex), true));
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(optionalFilterIndex), MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(optionalFilterIndex), true));
            }

            return dynamicMethods;
        }

        // Compares the requested internal id with each row's delete and click ids. A delete id
        // gets code specific to its row, while every click id gets the same body. Ids that match
        // no row go to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int filterIndex = 1; filterIndex <= GetOptionalFilterCount(); filterIndex++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(filterIndex))
                {
                    return GenerateDeleteFilterRowEvent(filterIndex);
                }

                if (method.InternalId == GetEventInternalIdForClickEvent(filterIndex))
                {
                    return GenerateFilterOptionClickEvent();
                }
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

        // Emits two blocks. The first resets every filter's main variable. The second copies, for
        // each row, the row variable of the filter picked in that row into the filter's main
        // variable. For example, with filters A and B and row 1 set to 2, the code assigns the
        // main B variable from B's row-1 variable. Filters picked in no row stay reset.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFiltersVars = GetChildrenByType<VariableNode>().ToArray();

            for (int i = 0; i < optionalFiltersVars.Length; i++)
            {
                VariableNode currOptionalFilterVar = optionalFiltersVars[i];
                // Boolean-based variables are set to False and all others call SetEmpty(). The
                // Add, saved-filter and delete code makes the same split.
                if (currOptionalFilterVar.BasedOn != null && currOptionalFilterVar.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                    sb.AppendLine("&" + currOptionalFilterVar.GetEffectiveVariableName() + " = False");
                else
                    sb.AppendLine("&" + currOptionalFilterVar.GetEffectiveVariableName() + ".SetEmpty()");
            }

            for (int optionalFilterIndex = 1; optionalFilterIndex <= GetOptionalFilterCount(); optionalFilterIndex++)
            {
                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFiltersVars.Length; i++)
                {
                    VariableNode currOptionalFilterVar = optionalFiltersVars[i];
                    // An option value is the filter's 1-based position in the VariableNode
                    // children. This numbering matches the AddItem values in
                    // AppendFilterOptionVariableInitialization, so reordering the children changes
                    // which value means which filter.
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterIndex)), i + 1));
                    sb.AppendLine("&" + currOptionalFilterVar.GetEffectiveVariableName() + " = &" + currOptionalFilterVar.GetVariableNameFromId(currOptionalFilterVar.GetVariableInternalIdForOptionalFilter(optionalFilterIndex)));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits nothing when there are no rows. Otherwise it sets EnabledFilters to 0, runs
        // ShowEnabledFilters, optionally collapses the section, and then zeroes every row's option
        // variable. All of this happens in that order.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (GetOptionalFilterCount() > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");

                #region ShowEnabledFilters cycle

                sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

                #endregion
                #region CollapsibleAdvancedFilters

                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // The section starts collapsed whenever collapsible filters are on and the start
                // state is anything other than Expanded. Collapsing hides the inner table and
                // switches the header to the closed theme classes.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
                {
                    sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                    sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                }

                #endregion
                #region Reset Filter Selection Variables

                for (int optionalFilterIndex = 1; optionalFilterIndex <= GetOptionalFilterCount(); optionalFilterIndex++)
                {
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterIndex)) + " = 0");
                }

                #endregion
            }
        }

        // For each filter whose main variable is not empty, stores the filter's 1-based position
        // in SelectedOption and runs AddSavedAdvancedFilter. This recreates one shown row per
        // non-empty filter, in child order.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();

            #region Set Selected Option and add the saved filter

            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFilter = optionalFilters[i];
                sb.AppendLine("If not &" + optionalFilter.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }

            #endregion
        }

        #region Event: ShowEnabledFilters

        // Builds the ShowEnabledFilters subroutine in three stages: rebuild every row's option
        // combo, set which rows are visible, then show each row's picked filter variable. The
        // stages are emitted in that order. The method returns null when there are no rows.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (GetOptionalFilterCount() > 0)
            {
                VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
                StringBuilder sb = new StringBuilder();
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

        // For each row, saves the current pick in SelectedOption, clears the combo, and adds item
        // 0 with the configured empty text. It then adds every filter that no earlier row has
        // picked and restores the saved pick if it is still free, or sets 0 otherwise. For
        // example, with three filters and row 1 set to 2, row 2 offers 0, 1 and 3, and an earlier
        // pick of 2 in row 2 falls back to 0.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                string filterOptionVar = GetVariableNameFromId(GetVariableInternalIdForFilterOption(row));

                // SelectedOption is reused as scratch space for each row. After the subroutine it
                // holds the prior pick of the last row.
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOptionVar);
                sb.AppendLine("&" + filterOptionVar + ".Clear()");
                sb.AppendLine("&" + filterOptionVar + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    // Row 1 has no earlier rows, so every filter is added without a guard.
                    if (row != 1)
                    {
                        string[] filters = new string[row - 1];
                        for (int previousRow = 1; previousRow < row; previousRow++)
                        {
                            // Builds one "<> option" test per earlier row, joined with "and". For
                            // row 3 and option 2 the test reads: &FilterOption1 <> 2 and
                            // &FilterOption2 <> 2.
                            filters[previousRow - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(previousRow)), i + 1);
                        }
                        sb.AppendLine("If " + string.Join(" and ", filters));
                    }

                    // The item value is the 1-based filter position, and the item text is the
                    // filter's description value.
                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionVar, i + 1, optionalFilters[i].GetDescriptionValue()));

                    if (row != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // This guard checks whether any earlier row now holds the saved pick. If one does,
                // the Else branch below resets this row to 0, so that no two rows show the same
                // filter.
                if (row != 1)
                {
                    string[] filters = new string[row - 1];
                    for (int previousRow = 1; previousRow < row; previousRow++)
                    {
                        filters[previousRow - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(previousRow)) + " <> &" + GetVariableNameFromId("SelectedOption");
                    }
                    sb.AppendLine("If " + string.Join(" and ", filters));
                }

                sb.AppendLine("&" + filterOptionVar + " = &" + GetVariableNameFromId("SelectedOption"));

                if (row != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOptionVar + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each EnabledFilters value from 0 to N. In case k, rows 1 to k are
        // visible, the empty text is visible only when k is 0, and AddAction is hidden only when k
        // equals N. For example, with N=2 and k=1, row 1 is True, row 2 is False and AddAction is
        // True. Values outside 0 to N match no case.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int activeFilterRows = 0; activeFilterRows <= GetOptionalFilterCount(); activeFilterRows++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), activeFilterRows));
                if (HasEmptyStateText())
                {
                    // bool.ToString() yields "True" or "False", which are emitted directly as
                    // literals in the generated code.
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (activeFilterRows == 0).ToString()));
                }
                for (int currRow = 1; currRow <= GetOptionalFilterCount(); currRow++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(currRow)), (currRow <= activeFilterRows).ToString()));
                }
                sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != activeFilterRows).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, first hides every filter's row variable. It then shows only the variable
        // picked in that row's combo, after refreshing the variable's item list. A pick of 0
        // matches no Case, so the row keeps every variable hidden.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                foreach (VariableNode optionalFilter in optionalFilters)
                {
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = False");
                }

                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    VariableNode currOptionalFilterVar = optionalFilters[i];
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row)), i + 1));
                    AppendRefreshFilterDynamicContent(currOptionalFilterVar, row, sb);
                    sb.AppendLine("&" + currOptionalFilterVar.GetVariableNameFromId(currOptionalFilterVar.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Acts only on filters whose control info is a DynamicCombo or DynamicListBox. It keeps
        // the row's current value in the filter's main variable, clears the list, optionally adds
        // an empty item, reloads the items, and then copies the value back. The main variable is
        // overwritten along the way, and AppendGridRefreshCode reassigns it later.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
            if (ci != null && (ci.ControlType == LanviRaControlType_Enum.DynamicCombo || ci.ControlType == LanviRaControlType_Enum.DynamicListBox))
            {
                KBModel model = FormDesignerPart.Model;
                string filterRowVar = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

                sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterRowVar);
                sb.AppendLine("&" + filterRowVar + ".Clear()");

                #region Add Empty item

                // The empty item takes the null value of the row variable's type and uses the
                // configured empty item text.
                if (ci.EmptyItem)
                {
                    sb.AppendLine("&" + filterRowVar + ".AddItem(nullvalue(&" + filterRowVar + "), \"" + ci.EmptyItemText + "\")");
                }

                #endregion

                ATT.DataSourceFrom_Enum dataSourceFrom = ci.DataSourceFrom;
                // Only attribute and data-provider sources add items. Any other source still
                // produces the clear step and the final restore.
                if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                {
                    #region Basic DynamicCombo items configuration

                    // The value and description references are resolved to attributes in the
                    // model. Their names are then used inside the generated For Each.
                    Jalnora.Genexus.Common.Objects.Attribute att = ci.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                    Jalnora.Genexus.Common.Objects.Attribute del = ci.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                    sb.AppendLine("For Each");

                    // Sorting uses the description attribute.
                    if (ci.SortDescriptions)
                    {
                        sb.AppendLine("order " + del.Name);
                    }

                    #endregion

                    #region Filter from Default Filters

                    // The conditions text is split on ';', each part is trimmed, and empty parts
                    // are dropped. For example, "A>1; ;B=2" gives "where A>1" and "where B=2".
                    if (ci.Conditions != null && ci.Conditions.Data != null)
                    {
                        foreach (string condition in ci.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                        {
                            sb.AppendLine("where " + condition);
                        }
                    }

                    #endregion

                    // A description attribute that is not a string is passed through .ToString()
                    // in the AddItem call.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(del.Type))
                    {
                        sb.AppendLine("&" + filterRowVar + ".AddItem(" + att.Name + "," + del.Name + ")");
                    }
                    else
                    {
                        sb.AppendLine("&" + filterRowVar + ".AddItem(" + att.Name + "," + del.Name + ".ToString())");
                    }

                    sb.AppendLine("EndFor");
                }
                else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                {
                    // Loops over the output of a call to the data provider, using the control
                    // info's DataProviderSdtItem variable as the loop variable.
                    Jalnora.Genexus.Common.Objects.DataProvider dp = (Jalnora.Genexus.Common.Objects.DataProvider)ci.DataProvider.GetKBObject(model);
                    string dpSDT = ci.GetVariableNameFromId("DataProviderSdtItem");

                    Jalnora.Genexus.Common.Objects.SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                    // Finds the root-level item of the output SDT whose name matches
                    // DataProviderItemDescriptions, ignoring case. The item is used only to read
                    // its type for the ToString decision.
                    SDTItem item = (SDTItem)((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items.FirstOrDefault(i => i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());

                    #region Configure DynamicCombo items source

                    // The parameter text is trimmed and placed as it is between the parentheses of
                    // the call. Without it the call is made with no arguments.
                    if (ci.Parameters != null && ci.Parameters.Data != null)
                    {
                        sb.AppendLine("For &" + dpSDT + " in " + dp.Name + "(" + ci.Parameters.Data.Trim() + ")");
                    }
                    else
                    {
                        sb.AppendLine("For &" + dpSDT + " in " + dp.Name + "()");
                    }

                    #endregion

                    #region Add Data Provider Items

                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(item.Type))
                    {
                        sb.AppendLine("&" + filterRowVar + ".AddItem(&" + dpSDT + "." + ci.DataProviderItemValues + ",&" + dpSDT + "." + ci.DataProviderItemDescriptions + ")");
                    }
                    else
                    {
                        sb.AppendLine("&" + filterRowVar + ".AddItem(&" + dpSDT + "." + ci.DataProviderItemValues + ",&" + dpSDT + "." + ci.DataProviderItemDescriptions + ".ToString())");
                    }

                    sb.AppendLine("EndFor");

                    #endregion
                }

                // Copies the saved value back into the row variable after the list has been
                // rebuilt.
                sb.AppendLine("&" + filterRowVar + " = &" + var.GetEffectiveVariableName());
            }
        }

        #endregion

        #region Event: AddAdvancedFilter

        // Builds the Add event. Case k, for k from 0 to N-1, raises EnabledFilters to k+1, sets
        // row k+1's combo to 0, and resets each filter's variable in that row. ShowEnabledFilters
        // then runs. For example, with N=3 and EnabledFilters=1, the new row 2 starts with no
        // filter picked and empty values. The method returns null when there are no rows.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (GetOptionalFilterCount() > 0)
            {
                int optionalFilterCount = GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");

                for (int row = 0; row < optionalFilterCount; row++)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), row));
                    sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), row + 1));
                    sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row + 1))));

                    foreach (VariableNode optionalFilterVar in GetChildrenByType<VariableNode>())
                    {
                        if (optionalFilterVar.BasedOn != null && optionalFilterVar.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                            sb.AppendLine(string.Format("&{0} = False", optionalFilterVar.GetVariableNameFromId(optionalFilterVar.GetVariableInternalIdForOptionalFilter(row + 1))));
                        else
                            sb.AppendLine(string.Format("&{0}.SetEmpty()", optionalFilterVar.GetVariableNameFromId(optionalFilterVar.GetVariableInternalIdForOptionalFilter(row + 1))));
                    }
                }
                // This final Case covers full and out-of-range counts and clamps EnabledFilters to
                // N, so Add does nothing once all rows are shown.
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

        #endregion

        #region Subroutine: AddSavedAdvancedFilter

        // Works like Add, except that the new row's combo takes SelectedOption and the picked
        // filter's row variable takes its main value. There is no zero-row guard, so with no rows
        // only the ">= 0" clamp and the ShowEnabledFilters call are emitted.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int optionalFilterCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            #region Collapsible Advanced Filters

            // The section is expanded here only when the start state is exactly Collapsed. A
            // restored filter then shows in an open section.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
            {
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
            }

            #endregion

            sb.AppendLine("Do Case");
            for (int row = 0; row < optionalFilterCount; row++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), row));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), row + 1));
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row + 1)), GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
                {
                    if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                        sb.AppendLine(string.Format("&{0} = False", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(row + 1))));
                    else
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(row + 1))));
                }

                #region Save Point (Restore selected filter)

                // Option numbers count the VariableNode children in order, which is the same
                // numbering as the combo items. The picked filter's new row variable is copied
                // from its main variable, which the after-initialization code found non-empty.
                sb.AppendLine("Do Case");
                int option = 1;
                foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(row + 1)) + " = &" + optionalFilter.GetEffectiveVariableName());
                    option++;
                }
                sb.AppendLine("EndCase");

                #endregion
            }
            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");

            sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

            return sb.ToString();
        }

        #endregion

        #region Event: RemoveOptionalFilter

        // Deleting row r lowers EnabledFilters, shifts rows r+1 to N down by one (the combo and
        // every filter's row variable), and then clears row N. For example, deleting row 1 of 3
        // copies row 2 into row 1 and row 3 into row 2, then clears row 3. The event ends with
        // ShowEnabledFilters and the parent grid's refresh call.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

            int optionalFilterCount = GetOptionalFilterCount();

            // Now we need to shift all the variables one place to the left...
            for (int filterIndex = row; filterIndex < optionalFilterCount; filterIndex++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterIndex)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterIndex + 1))));
                foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(filterIndex)), optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(filterIndex + 1))));
                }
            }

            // Row N is cleared every time. When the deleted row is N itself, the shift loop runs
            // zero times and this step alone empties the row.
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));
            foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
            {
                if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                    sb.AppendLine(string.Format("&{0} = False", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
                else
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
            }
            sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

            // Among the events here, only delete appends the grid's after-change refresh call, so
            // that removing a filter takes effect on the grid.
            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        #endregion

        #region Event: Abstract Filter Change

        // Every row's combo click only runs ShowEnabledFilters. This refreshes the option lists of
        // later rows and the visible filter variable; the grid is not refreshed.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + GetEventNameFromId("ShowEnabledFilters");
        }

        #endregion

        #region Event: ToggleSection

        // Returns null when collapsible filters are off. Otherwise it flips the inner table's
        // visibility and swaps the header section and textblock between the open and closed theme
        // classes.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();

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

        #endregion

        #region WebForm

        // Returns an empty string when there are no rows. Otherwise it nests a titled group around
        // the inner table. The table holds an optional empty-state row, one row per filter and a
        // final Add row.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();

            sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
            {
                sb.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));
                {
                    if (HasEmptyStateText())
                    {
                        sb.Append(WebForm.BeginTableRow());
                        {
                            sb.Append(WebForm.BeginTableCell());
                            {
                                sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                            }
                            sb.Append(WebForm.EndTableCell());
                        }
                        sb.Append(WebForm.EndTableRow());
                    }

                    // Rows are numbered from 1 so that they line up with the FilterRow,
                    // DeleteAction and FilterOption ids.
                    for (int i = 1; i <= GetOptionalFilterCount(); i++)
                    {
                        AppendHTMLFormForFilterRow(sb, i, settings);
                    }
                    AppendHTMLFormForAddButtonRow(sb, settings);
                }
                sb.Append(WebForm.EndTable());
            }
            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        // Each filter row is its own table, named by the row's control. Its cells hold a delete
        // action, the option combo, and one cell for every filter's row variable. All filter
        // variables are emitted, and ShowEnabledFilters decides at runtime which one is visible.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> filterOptionProperties = null;
            Dictionary<string, object> deletePropertiesForFilterRow = null;

            sb.Append(WebForm.BeginTableRow());
            {
                sb.Append(WebForm.BeginTableCell());
                {
                    sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
                    {
                        sb.Append(WebForm.BeginTableRow());
                        {
                            sb.Append(WebForm.BeginTableCell());
                            {
                                // An image with alt text is emitted when a remove image is
                                // configured. Otherwise a captioned button is emitted. Both are
                                // wired to this row's delete event.
                                if (settings.RemoveFilterActionImage != null)
                                {
                                    deletePropertiesForFilterRow = new Dictionary<string, object>();
                                    deletePropertiesForFilterRow["alt"] = settings.RemoveFilterActionAlternateText;
                                    sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, deletePropertiesForFilterRow));
                                }
                                else
                                {
                                    sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
                                }
                            }
                            sb.Append(WebForm.EndTableCell());

                            sb.Append(WebForm.BeginTableCell());
                            {
                                filterOptionProperties = new Dictionary<string, object>();
                                sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, filterOptionProperties));
                            }
                            sb.Append(WebForm.EndTableCell());

                            foreach (VariableNode var in GetChildrenByType<VariableNode>())
                            {
                                // Starts from the filter's attributes-section properties plus its
                                // abstract-specific ones and removes the label. Dynamic control
                                // types are then turned into static ones, and the items come from
                                // the code emitted by AppendRefreshFilterDynamicContent.
                                Dictionary<string, object> attributesPropertiesForFilterRow = var.GetPropertiesForAttributesSectionVariable();
                                var.AppendAbstractSpecificProperties(attributesPropertiesForFilterRow);
                                attributesPropertiesForFilterRow["labelPosition"] = "None";
                                TransformDynamicControlInfoToStatic(attributesPropertiesForFilterRow);

                                sb.Append(WebForm.BeginTableCell());
                                {
                                    sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, (ControlInfo)null, attributesPropertiesForFilterRow));
                                }
                                sb.Append(WebForm.EndTableCell());
                            }
                        }
                        sb.Append(WebForm.EndTableRow());
                    }
                    sb.Append(WebForm.EndTable());
                }
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
        }

        // Emits the last table row with the AddAction control wired to the Add event. It is an
        // image when one is configured and a captioned button otherwise.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> addPropertiesForFilterRow = null;

            sb.Append(WebForm.BeginTableRow());
            {
                sb.Append(WebForm.BeginTableCell());
                {
                    if (settings.AddFilterActionImage != null)
                    {
                        addPropertiesForFilterRow = new Dictionary<string, object>();
                        addPropertiesForFilterRow["alt"] = settings.AddFilterActionAlternateText;
                        sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, addPropertiesForFilterRow));
                    }
                    else
                    {
                        sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
                    }
                }
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
        }

        #endregion

        #region Abstract WebForm

        // Declares two controls per row: the row table and its delete action. For example, row 2
        // gives {InternalName}_AdvancedFilterRow2 and {InternalName}_DeleteAction2.
        public System.Collections.Generic.IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> dynamicDefs = new Collection<ControlDefAttribute>();

            for (int optionalFilterIndex = 1; optionalFilterIndex <= GetOptionalFilterCount(); optionalFilterIndex++)
            {
                dynamicDefs.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(optionalFilterIndex), ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(optionalFilterIndex), true));
                dynamicDefs.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(optionalFilterIndex), ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(optionalFilterIndex), true));
            }

            return dynamicDefs;
        }

        // Returns an empty string when there are no rows. With collapsible filters it builds a
        // container table with a header row and a content row, and clicking the header textblock
        // fires ToggleSection. Without them it builds a titled group. The header always starts
        // with the open classes, and a collapsed start comes from the runtime code in
        // AppendBeforeFilterValueChangeInitializationCode.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();

            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        {
                            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                            {
                                sb.Append(WebLayoutHelper.BeginTableRow());
                                {
                                    sb.Append(WebLayoutHelper.BeginTableCell());
                                    {
                                        Dictionary<string, object> groupProperties = new Dictionary<string, object>();
                                        groupProperties["Event"] = GetEventNameFromId("ToggleSection");
                                        // The header text is read from the settings title, not
                                        // from the node's Title property.
                                        sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, groupProperties));
                                    }
                                    sb.Append(WebLayoutHelper.EndTableCell());
                                }
                                sb.Append(WebLayoutHelper.EndTableRow());
                            }
                            sb.Append(WebLayoutHelper.EndTable());
                        }
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    sb.Append(WebLayoutHelper.EndTableRow());

                    sb.Append(WebLayoutHelper.BeginTableRow());
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        {
                            AppendAdvancedFiltersContent(settings, sb);
                        }
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
                sb.Append(WebLayoutHelper.EndTable());
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                {
                    AppendAdvancedFiltersContent(settings, sb);
                }
                sb.Append(WebLayoutHelper.EndGroup());
            }

            return sb.ToString();
        }

        // Builds the inner responsive table that both abstract layouts share. Its named
        // GroupInnerTable is the control that ToggleSection and the collapse code hide and show.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));
            {
                if (HasEmptyStateText())
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        {
                            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                        }
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    sb.Append(WebLayoutHelper.EndTableRow());
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    AppendAbstractFormForFilterRow(sb, i, settings);
                }
                AppendAbstractFormForAddButtonRow(sb, settings);
            }
            sb.Append(WebLayoutHelper.EndTable());
        }

        // This is the abstract-layout version of a filter row. For the image delete action, the
        // event, alt text and tooltip go into the property dictionary under "eventGX", "alt" and
        // "title". The combo is emitted with an empty caption and no label.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> filterOptionProperties = null;
            Dictionary<string, object> deletePropertiesForFilterRow = null;

            sb.Append(WebLayoutHelper.BeginTableRow());
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                {
                    sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
                    {
                        sb.Append(WebLayoutHelper.BeginTableRow());
                        {
                            sb.Append(WebLayoutHelper.BeginTableCell());
                            {
                                if (settings.RemoveFilterActionImage != null)
                                {
                                    deletePropertiesForFilterRow = new Dictionary<string, object>();
                                    deletePropertiesForFilterRow["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                                    deletePropertiesForFilterRow["alt"] = settings.RemoveFilterActionAlternateText;
                                    deletePropertiesForFilterRow["title"] = settings.RemoveFilterActionTooltip;
                                    sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), deletePropertiesForFilterRow));
                                }
                                else
                                {
                                    sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
                                }
                            }
                            sb.Append(WebLayoutHelper.EndTableCell());

                            sb.Append(WebLayoutHelper.BeginTableCell());
                            {
                                filterOptionProperties = new Dictionary<string, object>();
                                filterOptionProperties["labelPosition"] = "None";
                                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (ControlInfo)null, filterOptionProperties));
                            }
                            sb.Append(WebLayoutHelper.EndTableCell());

                            foreach (VariableNode var in GetChildrenByType<VariableNode>())
                            {
                                Dictionary<string, object> attributesPropertiesForFilterRow = var.GetPropertiesForAttributesSectionVariable();
                                var.AppendAbstractSpecificProperties(attributesPropertiesForFilterRow);
                                attributesPropertiesForFilterRow["labelPosition"] = "None";
                                TransformDynamicControlInfoToStatic(attributesPropertiesForFilterRow);

                                sb.Append(WebLayoutHelper.BeginTableCell());
                                {
                                    sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, (ControlInfo)null, attributesPropertiesForFilterRow));
                                }
                                sb.Append(WebLayoutHelper.EndTableCell());
                            }
                        }
                        sb.Append(WebLayoutHelper.EndTableRow());
                    }
                    sb.Append(WebLayoutHelper.EndTable());
                }
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // When ControlType is the int 4, it becomes 0, and when it is 7, it becomes 6. Only after
        // such a change are the listed data-source keys removed. For example, {ControlType:7,
        // DataProvider:x, Class:y} becomes {ControlType:6, Class:y}. Any other value or type is
        // left untouched.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool changed = false;
                // The two checks run one after the other. A value changed from 4 to 0 cannot then
                // match 7.
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 4)
                {
                    changed = true;
                    varProps["ControlType"] = 0;
                }
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 7)
                {
                    changed = true;
                    varProps["ControlType"] = 6;
                }

                if (changed)
                {
                    string[] toDelete =
                    {
                        "DataSourceFrom",
                        "DataProvider",
                        "DataProviderParameters",
                        "ControlItemValues",
                        "ControlItemDescription",
                        "DPItemValuesFieldSpecifier",
                        "DPItemDescriptionFieldSpecifier",
                        "ControlWhere",
                        "ControlRestrictedBy",
                        "FilterOperator",
                        "ControlSortDescription"
                    };

                    // The matching keys are copied with ToArray first, because removing entries
                    // from a Dictionary while enumerating its Keys throws
                    // InvalidOperationException.
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // This is the abstract-layout version of the Add row. For the image variant, the Add event
        // goes into the properties as "eventGX", together with the alt text and tooltip.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> addPropertiesForFilterRow = null;

            sb.Append(WebLayoutHelper.BeginTableRow());
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                {
                    if (settings.AddFilterActionImage != null)
                    {
                        addPropertiesForFilterRow = new Dictionary<string, object>();
                        addPropertiesForFilterRow["alt"] = settings.AddFilterActionAlternateText;
                        addPropertiesForFilterRow["title"] = settings.AddFilterActionTooltip;
                        addPropertiesForFilterRow["eventGX"] = GetEventNameFromId("Add");
                        sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), addPropertiesForFilterRow));
                    }
                    else
                    {
                        sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
                    }
                }
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // These four theme class names are used by the abstract header, ToggleSection, the
        // saved-filter expand and the initial collapse. A renamed class must change in all of
        // those places together.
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

        // This single test decides whether the empty-state textblock exists in both forms and
        // whether ShowEnabledFilters sets its visibility.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        #region Method Names

        // Each id helper must produce the same string when a row item is declared and when it is
        // looked up later. GetMethod, for example, compares method ids with these values.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return string.Format("AdvancedFilterRow_{0}", i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            // Doubled braces escape to a literal {InternalName}. For row 3 the result is
            // {InternalName}_AdvancedFilterRow3, and the placeholder is filled in later.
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

        private string GetEventNamePatternForClickEvent(int i)
        {
            // Ties the click event to the row's combo variable. For row 2 the result is
            // &{InternalName}_FilterOption2.Click.
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            // For row 1 the result is the quoted event name 'E_{InternalName}_DeleteRow1'. The
            // forms use the same name to wire the delete action.
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        #endregion

        // The row count is the number of all children. Option numbering and filter variables come
        // only from the VariableNode children, so the two counts agree only when every child is a
        // VariableNode.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }

        #endregion

        #endregion

        // Returns a fixed help page id for this node.
        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
