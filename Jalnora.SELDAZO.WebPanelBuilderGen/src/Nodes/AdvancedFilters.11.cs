/*
 * Generates a panel of optional filter rows for a grid: the user adds rows, picks in each row's
 * combo which child filter variable that row edits, and removes rows again. The number of rows
 * equals the number of children. For each row the node declares a combo variable, a row table, a
 * delete control, and delete and click events, all named from the row number. The generated event
 * code keeps shared state in EnabledFilters (rows shown) and SelectedOption (the option being
 * placed), and every add, delete or click ends by calling ShowEnabledFilters, which rebuilds the
 * combos and the visibility. Two layout builders emit the same structure, and the initialization
 * and grid-refresh helpers copy values between each row's variables and the children's own
 * variables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts.WorkWith;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Structure;
using Artech.Architecture.UI.Framework.AddNew;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Static members of the node, each with a name pattern containing {InternalName}. The per-row
    // members are added by GetDynamicVariables, GetDynamicMethods and GetDynamicControls. The
    // internal ids declared here, such as "EnabledFilters", "Add" and "GroupInnerTable", are the
    // keys the generator methods pass to GetVariableNameFromId, GetControlNameFromId and
    // GetEventNameFromId. Renaming one means changing both the attribute and every lookup.
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.OnlyBehind, "{InternalName}_EnabledFilters", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.OnlyBehind, "{InternalName}_SelectedOption", true)]
    [ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.OnlyBehind, "{InternalName}_ContainerGroup", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Private, MethodVisibilityType_Enum.OnlyBehind, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyBehind, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Private, MethodVisibilityType_Enum.OnlyBehind, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.OnlyBehind, "{InternalName}_HeaderTextblock", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyBehind, "'E_{InternalName}_AddFilter'", true)]
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("HeaderSection", ControlType_Enum.Group, ControlVisibilityType_Enum.OnlyBehind, "{InternalName}_HeaderSection", true)]
    [ControlDef("AddAction", ControlType_Enum.Group, ControlVisibilityType_Enum.OnlyBehind, "{InternalName}_AddAction", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.OnlyBehind, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.OnlyBehind, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.OnlyBehind, "{InternalName}_ContainerTable", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        // Caption of the group or of the collapsible header. For this property GetDefaultValue
        // returns the AdvancedFiltersTitle setting.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text of the row shown while no filter row is enabled. When it is null or empty, the text
        // block is neither laid out nor referenced in the visibility code (see HasEmptyStateText).
        // For this property GetDefaultValue returns the AdvancedFiltersEmptyStateText setting.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        // Supplies defaults for the two text properties from the designer settings. The result is
        // true only when a non-null value was found. An unknown property name, or a setting that
        // is null, yields false with value set to null.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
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

        // Rejects the node unless the root web form uses smooth UX and the enclosing grid is not
        // an SDT grid. The checks run in that order. The first failure adds one error located at
        // this node and returns false, so at most one message is produced.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            return true;
        }

        // Declares one FilterOption_i variable per row, for i from 1 to the child count, with the
        // pattern {InternalName}_FilterOptionI. These ids must match the ones GetVariables yields
        // and the ones the generated code looks up. With three children it declares FilterOption_1
        // to FilterOption_3; with none, it returns an empty collection.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> dynamicVariables = new Collection<VariableDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicVariables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i),
                                                              VariableVisibilityType_Enum.OnlyBehind, GetVariableNamePatternForFilterOption(i), true));
            }

            return dynamicVariables;
        }

        // Yields the actual variables only when the node has children. It first yields the two
        // numeric state variables, then one numeric variable per row whose control type is set to
        // ComboBox, so each row shows a drop-down of filter choices. The second argument of each
        // FormVariable is the internal id that links the variable to its declaration. Because this
        // is an iterator, nothing is built until the result is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Children.Count > 0)
            {
                var activeFilters = new Variable(varPart);
                activeFilters.Type = eDBType.NUMERIC;
                yield return new FormVariable(activeFilters, "EnabledFilters");

                var selectedOption = new Variable(varPart);
                selectedOption.Type = eDBType.NUMERIC;
                yield return new FormVariable(selectedOption, "SelectedOption");

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    var filterOption = new Variable(varPart);
                    filterOption.Type = eDBType.NUMERIC;
                    filterOption.SetPropertyValue("ControlType", (int)LanviRaControlType_Enum.ComboBox);
                    yield return new FormVariable(filterOption, GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        // Declares two events per row: a delete event named 'E_{InternalName}_DeleteRowI' and a
        // Click event on the row's combo variable. GetMethod maps both ids back to their
        // generators. Any change to the id format must therefore go through the helpers in the
        // names region.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> dynamicMethods = new Collection<MethodDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i),
                                                       MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyBehind, GetEventNamePatternForDeleteEvent(i), true));
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i),
                                                       MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyBehind, GetEventNamePatternForClickEvent(i), true));
            }

            return dynamicMethods;
        }

        // Resolves per-row event bodies by testing each row number against both dynamic id forms.
        // Ids that match neither form, including the static ones, fall through to the base class.
        // Example: the id "DeleteRow_2" matches at i = 2 and returns the delete code for row 2.
        // Every click event returns the same body, which only calls ShowEnabledFilters, so the row
        // number is not used there.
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

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Emits code that rebuilds each child filter variable from the rows. First every child
        // variable is reset, booleans to False and all others with SetEmpty, so a filter that no
        // row has chosen ends up empty. Then, for each row, a Do Case on that row's option copies
        // the row's variable for the chosen child into the child's own variable.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            // A child's position in this array, plus one, is the option value it has in the
            // combos. The other generators in this class number children in the same enumeration
            // order, which keeps option numbers consistent between them.
            VariableNode[] optionalFilters = Enumerable.ToArray<VariableNode>(GetChildrenByType<VariableNode>());

            foreach (var optionalFilterVariable in optionalFilters)
            {
                // BasedOn is checked for null before its type is read. Boolean variables are reset
                // to False and all others with SetEmpty, the same split that the add and delete
                // events use.
                if (optionalFilterVariable.BasedOn != null && optionalFilterVariable.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine("&" + optionalFilterVariable.GetEffectiveVariableName() + " = False");
                }
                else
                {
                    sb.AppendLine("&" + optionalFilterVariable.GetEffectiveVariableName() + ".SetEmpty()");
                }
            }

            // Example with children A and B and two rows: if FilterOption_1 = 2 and FilterOption_2
            // = 0, only the Case for B in the first block matches, so B gets row 1's value and A
            // stays empty. If two rows held the same option, the later row's value would win,
            // because its block is emitted later.
            for (int currentFilterOptionNumber = 1; currentFilterOptionNumber <= GetOptionalFilterCount(); currentFilterOptionNumber++)
            {
                sb.AppendLine("Do Case");

                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    var currentFilter = optionalFilters[i];

                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(currentFilterOptionNumber)), i + 1));
                    sb.AppendLine("&" + currentFilter.GetEffectiveVariableName() + " = &" + currentFilter.GetVariableNameFromId(currentFilter.GetVariableInternalIdForOptionalFilter(currentFilterOptionNumber)));
                }

                sb.AppendLine("EndCase");
            }
        }

        // Emits the part of the initialization that runs before filter values change. It sets the
        // row count to zero, redraws through ShowEnabledFilters, optionally collapses the section,
        // and zeroes every row's option. Nothing is emitted when the node has no children, because
        // GetVariables then creates none of the variables this code names.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.Children.Count <= 0)
            {
                return;
            }

            sb.AppendLine();
            sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
            sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // The section is collapsed when collapsible filters are generated and the start state
            // is anything other than Open. The closed CSS classes are put on the header so its
            // look matches the hidden body.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetClosedHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetClosedHeaderTextblockClass());
            }

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
            }
        }

        // Emits code that recreates one row for each child filter variable that already holds a
        // value. It puts the child's option number in SelectedOption and calls
        // AddSavedAdvancedFilter, which opens the next row with that option and copies the value
        // in. Example: with children A, B and C and only C non-empty, SelectedOption becomes 3 and
        // one row is added for C. Unlike the before part, this emits its blank line even when
        // there are no children.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();

            VariableNode[] optionalFilters = Enumerable.ToArray(this.GetChildrenByType<VariableNode>());

            for (int i = 0; i < optionalFilters.Length; i++)
            {
                sb.AppendLine("If not &" + optionalFilters[i].GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = " + (i + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Body of ShowEnabledFilters, the routine every other event ends with. Its three parts
        // must run in this order. The combos are rebuilt first, so options taken by earlier rows
        // are gone. Row visibility then follows from EnabledFilters, and per-row variable
        // visibility follows from the rebuilt options. Returns null when there are no children.
        [BaseDesignerNodeMethodImplementerAttribute("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (Children.Count > 0)
            {
                VariableNode[] optionalFilters = Enumerable.ToArray<VariableNode>(GetChildrenByType<VariableNode>());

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

        // For each row i, emits code that rebuilds the row's combo and keeps its selection while
        // that selection is still allowed. The current value is saved in SelectedOption before
        // Clear runs. Then item 0 is added, followed by one item per child. For rows after the
        // first, a child is offered only if no earlier row already has it selected.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            //Filter Option Initialization of Variables
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
                // Item 0 carries the empty-item text from the settings. The value 0 is what the
                // other routines treat as no filter chosen for a row.
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // Example with children A, B and C and row 1 set to 2: row 2's combo gets
                    // items 0, 1 (A) and 3 (C), each guarded by a line such as If
                    // &..._FilterOption1 <> 2. Row 3 gets two conditions joined by and, one for
                    // each of rows 1 and 2.
                    if (i != 1)
                    {
                        string[] conditions = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            conditions[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }

                        sb.AppendLine("If " + string.Join(" and ", conditions));
                    }

                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), (j + 1), optionalFilters[j].GetDescriptionValue()));

                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // The saved selection is restored only if no earlier row now holds the same value;
                // otherwise the row falls back to 0, the empty item. Row 1 has no earlier rows, so
                // its value is restored without a guard.
                if (i != 1)
                {
                    string[] selectedConditions = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        selectedConditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
                    }

                    sb.AppendLine("If " + string.Join(" and ", selectedConditions));
                }

                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId("SelectedOption"));

                if (i != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each possible EnabledFilters value, from 0 up to the child count
        // inclusive. In case i, rows 1 to i are visible and the rest are hidden. The empty-state
        // text shows only at 0, and the add action is hidden once every row is in use. Example
        // with three children and EnabledFilters = 2: rows 1 and 2 are visible, row 3 is hidden,
        // and the add action is visible.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");

            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));

                if (HasEmptyStateText())
                {
                    sb.AppendLine(this.GetControlNameFromId("EmptyStateTextblock") + ".Visible = " + (i == 0 ? "True" : "False"));
                }

                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(this.GetControlNameFromId(GetControlInternalIdForFilterRow(j)) + ".Visible = " + ((j <= i) ? "True" : "False"));
                }

                sb.AppendLine(GetControlNameFromId("AddAction") + ".Visible = " + (GetOptionalFilterCount() != i ? "True" : "False"));
            }

            sb.AppendLine("EndCase");
        }

        // For each row, first hides every child's row variable. Then a Do Case on the row's option
        // shows only the chosen child's variable, after refreshing its dynamic list. A row whose
        // option is 0 matches no Case, so all its variables stay hidden. Example: row 2 with
        // option 1 shows the first child's row-2 variable and keeps the others hidden.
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
                    var currentFilter = optionalFilters[i];

                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row)), i + 1));

                    AppendRefreshFilterDynamicContent(currentFilter, row, sb);

                    sb.AppendLine("&" + currentFilter.GetVariableNameFromId(currentFilter.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = True");
                }

                sb.AppendLine("EndCase");
            }
        }

        // Emits code that refills the item list of one row variable at run time. This happens only
        // for children whose control info is a dynamic combo box or a dynamic radio button; for
        // other controls the method returns without emitting anything. The list comes either from
        // attributes read with a For Each or from the items of a data provider. Any other source
        // yields just the two copy lines.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode cinode = var.GetChildByType<ControlInfoNode>();

            if (cinode == null || (cinode.ControlType != LanviRaControlType_Enum.DynamicComboBox && cinode.ControlType != LanviRaControlType_Enum.DynamicRadioButton))
            {
                return;
            }

            string optionalFilterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            // The row value is parked in the child's own variable before Clear and copied back at
            // the end, so the user's choice survives the rebuild of the list.
            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalFilterVariableName);
            sb.AppendLine("&" + optionalFilterVariableName + ".Clear()");

            if (cinode.EmptyItem)
            {
                // The empty item uses the null value of the variable's type as its key and the
                // configured text as its description.
                sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(nullvalue(&" + optionalFilterVariableName + "), \"" + cinode.EmptyItemText + "\")");
            }

            ControlDataSourceFrom_Enum dataSource = cinode.DataSourceFrom;

            if (dataSource == ControlDataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute itemValue = cinode.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute itemDescription = cinode.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");

                if (cinode.SortDescriptions)
                {
                    sb.AppendLine("order " + itemDescription.Name);
                }

                if (cinode.Conditions != null && cinode.Conditions.Data != null)
                {
                    // The conditions are one string split on semicolons. Each piece is trimmed,
                    // empty pieces are dropped, and every remaining piece becomes its own where
                    // line. Example: "A > 1; ;B = 2" gives where A > 1 and where B = 2.
                    foreach (string condition in cinode.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine("where " + condition);
                    }
                }

                // When the description attribute is not of a string type, ToString is appended so
                // AddItem receives text.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescription.Type))
                {
                    sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(" + itemValue.Name + "," + itemDescription.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(" + itemValue.Name + "," + itemDescription.Name + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }
            else if (dataSource == ControlDataSourceFrom_Enum.DataProvider)
            {
                // The iterator is the child's ControlInfoDataProviderItem variable. The
                // description field is looked up in the root of the provider's output SDT only to
                // decide whether ToString is needed, the same choice the attribute case makes.
                DataProvider dp = var.GetValuesDataProvider().GetKBObject(this.Model) as DataProvider;
                string dataProviderIterator = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                string dataProviderItemDescription = var.GetDataProviderItemDescription();
                string dataProviderItemValue = var.GetDataProviderItemValue();

                SDTItem item = (SDTItem)(dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(dataProviderItemDescription);

                sb.AppendLine(string.Format("For &{0} in {1}({2})", dataProviderIterator, dp.QualifiedName, var.GetDataProviderParameters()));

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(item.Type))
                {
                    sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(&" + dataProviderIterator + "." + dataProviderItemValue + ",&" + dataProviderIterator + "." + dataProviderItemDescription + ")");
                }
                else
                {
                    sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(&" + dataProviderIterator + "." + dataProviderItemValue + ",&" + dataProviderIterator + "." + dataProviderItemDescription + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }

            sb.AppendLine("&" + optionalFilterVariableName + " = &" + var.GetEffectiveVariableName());
        }

        // Body of the Add event. A Do Case on EnabledFilters finds the current count i, from 0 to
        // count minus 1, and raises it to i+1. It then sets the new row's option to 0 and empties
        // that row's variable for every child. The final Case clamps the count at the number of
        // children, so clicking add with every row shown changes nothing. Example with two
        // children and EnabledFilters = 1: it becomes 2, FilterOption_2 becomes 0, and each
        // child's row-2 variable is emptied. Returns null when there are no children.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.Children.Count > 0)
            {
                int optionalFilterCount = GetOptionalFilterCount();

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");

                for (int i = 0; i < optionalFilterCount; i++)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                    foreach (VariableNode var in GetChildrenByType<VariableNode>())
                    {
                        if (var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                        {
                            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
                        }
                        else
                        {
                            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
                        }
                    }
                }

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

        // Body of AddSavedAdvancedFilter. It works like the Add event, except that the new row
        // takes its option from SelectedOption and takes the chosen child's value from the child's
        // own variable instead of staying empty. It expects the caller to have set SelectedOption
        // first, as the after-change initialization code does.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int childrenCount = GetOptionalFilterCount();

            StringBuilder sb = new StringBuilder();

            // Only the Closed start state forces the section open here, so restored filters are
            // visible. The before-change code, by contrast, collapses the section for any state
            // other than Open.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");

            for (int i = 0; i < childrenCount; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    if (var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                    {
                        sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
                    }
                    else
                    {
                        sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
                    }
                }

                // Inner case: SelectedOption n picks the n-th child, counting from 1 in
                // enumeration order, and copies that child's own value into its variable for the
                // new row. Example: SelectedOption = 2 with new row 3 copies the second child's
                // value into its row-3 variable.
                sb.AppendLine("Do Case");
                int index = 1;

                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), index));
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
                    index++;
                }

                sb.AppendLine("EndCase");
            }

            // Clamps the count at the child count. With no children the outer Do Case holds only
            // this Case, which sets EnabledFilters to 0.
            sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), childrenCount));
            sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), childrenCount));
            sb.AppendLine("EndCase");

            sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

            return sb.ToString();
        }

        // Body of the delete event for one row. It lowers EnabledFilters by one and shifts every
        // later row up: row i takes the option and child values of row i+1, for i from the deleted
        // row to count minus 1. The last row is then cleared (option 0, values emptied or set to
        // False), because its contents now live one row higher. Example with three children and
        // row 1 deleted: row 1 gets row 2, row 2 gets row 3, and row 3 is cleared.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));
            int optionalFiltersCount = GetOptionalFilterCount();

            for (int i = row; i < optionalFiltersCount; i++)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)));

                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)));
                }
            }

            sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFiltersCount)) + " = 0");

            foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFiltersCount)) + ".SetEmpty()");
                }
                else
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFiltersCount)) + " = False");
                }
            }

            // After the redraw, the parent grid appends its refresh call, so the grid is refreshed
            // with the remaining rows' filters.
            sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + GetEventNameFromId("ShowEnabledFilters");
        }

        // Body of ToggleSection, emitted only when collapsible filters are generated. Based on the
        // inner table's current visibility, it flips that visibility and swaps the header classes
        // between the open and closed pairs. It returns null otherwise.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if (((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetClosedHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetClosedHeaderTextblockClass());
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");

                return sb.ToString();
            }

            return null;
        }

        // Builds the form layout with the WebForm helpers. One group titled with Title surrounds
        // the inner table, which holds the optional empty-state row, one row per child and the add
        // row. This layout has no collapsible header, unlike GetAbstractWebForm. With no children
        // it returns an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));

                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

                if (HasEmptyStateText())
                {
                    sb.Append(WebForm.BeginTableRow());
                    sb.Append(WebForm.BeginTableCell());
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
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
            else
            {
                return string.Empty;
            }
        }

        // Lays out row i as its own table, named by the row's dynamic control id, so the
        // visibility code can hide the whole row at once. Its cells hold the delete action, the
        // row's combo, and one cell per child with that child's row-i variable. At run time only
        // the chosen child's variable is made visible.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            // When the settings provide an image, the delete action is an image with the alternate
            // text passed in its properties; otherwise it is a button with the caption. Either way
            // it is bound to the row's delete event.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                imageProperties["alt"] = settings.RemoveFilterActionAlternateText;

                sb.Append(WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProperties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> filterOptionProperties = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, filterOptionProperties));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                // Each child's row variable takes the child's own display properties with no
                // label. A dynamic control is turned into its static form here, because the
                // variable's list is filled by the generated code.
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps, "None", null);

                TransformDynamicControlInfoToStatic(varProps);

                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> addActionImageProperties = new Dictionary<string, object>();
                addActionImageProperties["alt"] = settings.AddFilterActionAlternateText;

                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, addActionImageProperties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Declares two controls per row: the row table and the delete action, with the patterns
        // {InternalName}_AdvancedFilterRowI and {InternalName}_DeleteActionI. These ids must match
        // the ones used in the layout and visibility code.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> dynamicControls = new Collection<ControlDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i),
                                                            ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyBehind, GetControlNamePatternForFilterRow(i), true));

                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i),
                                                            ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyBehind, GetControlNamePatternForDeleteAction(i), true));
            }

            return dynamicControls;
        }

        // Builds the abstract layout with WebLayoutHelper. When collapsible filters are generated,
        // a container table holds a header table whose text block shows Title and raises
        // ToggleSection, and the filter content sits in the next row. Otherwise the content is
        // wrapped in a titled group, as in GetWebForm. The header is laid out with the open
        // classes; run-time code may switch them to the closed ones.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();

                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());

                    //Advanced filter header start
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));

                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());

                    Dictionary<string, object> toggleEventProperties = new Dictionary<string, object>();
                    toggleEventProperties["Event"] = GetEventNameFromId("ToggleSection");

                    sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), this.Title, toggleEventProperties));

                    sb.Append(WebLayoutHelper.EndTableCell());

                    sb.Append(WebLayoutHelper.EndTableRow());

                    sb.Append(WebLayoutHelper.EndTable());
                    //Advanced filter header end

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
                    // Begin of Group definition
                    sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                    AppendAdvancedFiltersContent(settings, sb);

                    sb.Append(WebLayoutHelper.EndGroup());
                    // End of Group definition 
                }

                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        // Content shared by both abstract variants: the inner table named GroupInnerTable, which
        // ToggleSection and the initialization code hide and show. It holds the empty-state row,
        // the filter rows and the add row.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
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

        // Abstract counterpart of AppendHTMLFormForFilterRow. Here the image's event, alternate
        // text and tooltip go in its property dictionary. The combo is laid out with labelPosition
        // None, so only the drop-down shows.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> deleteFilterActionProperties = new Dictionary<string, object>();
                deleteFilterActionProperties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                deleteFilterActionProperties["alt"] = settings.RemoveFilterActionAlternateText;
                deleteFilterActionProperties["title"] = settings.RemoveFilterActionTooltip;

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), deleteFilterActionProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> filterOptionProperties = new Dictionary<string, object>();
            filterOptionProperties["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, filterOptionProperties));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps, "None", null);

                TransformDynamicControlInfoToStatic(varProps);

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Rewrites a row variable's control properties in place. A dynamic combo box becomes a
        // combo box, a dynamic radio button becomes a radio button, and the data-source keys are
        // then removed. The row variables carry a static list whose items are added by the code
        // that AppendRefreshFilterDynamicContent emits. A ControlType that is not an int, or is
        // neither dynamic type, leaves the dictionary unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool isDynamicControl = false;

                if (((varProps["ControlType"] is int) && ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicComboBox)))
                {
                    isDynamicControl = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
                }

                if (((varProps["ControlType"] is int) && ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicRadioButton)))
                {
                    isDynamicControl = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.RadioButton;
                }

                if (isDynamicControl)
                {
                    var toDelete = new string[] {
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

                    // The matching keys are copied to an array first, because removing entries
                    // while enumerating the dictionary's keys would throw.
                    foreach (string k in varProps.Keys.Where(x => toDelete.Contains(x)).ToArray())
                    {
                        varProps.Remove(k);
                    }
                }
            }
        }

        // Add action of the abstract layout: an image or a button bound to the Add event, built
        // like the row's delete action. Its control id AddAction is the one the row-visibility
        // code hides once every row is used.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> addFilterActionProperties = new Dictionary<string, object>();
                addFilterActionProperties["alt"] = settings.AddFilterActionAlternateText;
                addFilterActionProperties["title"] = settings.AddFilterActionTooltip;
                addFilterActionProperties["eventGX"] = GetEventNameFromId("Add");

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), addFilterActionProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Header class pairs for the collapsible section. ToggleSection and the before-change
        // initialization use the closed pair. ToggleSection, AddSavedAdvancedFilter and the
        // abstract layout use the open pair.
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

        // Gates both the empty-state layout and its visibility lines, so the text block is
        // referenced only when it exists.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(this.EmptyStateText);
        }

        #region Control/Variable/Event Names/Ids

        // The id and name helpers keep each per-row id and pattern in one place. The doubled
        // braces are escapes in string.Format, so GetControlNamePatternForFilterRow(2) yields
        // {InternalName}_AdvancedFilterRow2 and leaves the placeholder for later substitution.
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

        private string GetEventNamePatternForClickEvent(int i)
        {
            // The click pattern names the Click event of the row's combo variable, which is why it
            // starts with an ampersand.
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

        // The number of rows is the total child count, not just the count of variable children.
        // Row numbers run from 1 to this value in every loop of this class.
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
