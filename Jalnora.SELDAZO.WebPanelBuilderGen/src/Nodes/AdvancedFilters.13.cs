/*
 * Designer node that turns a list of optional filter variables into rows a user can add, remove
 * and pick a filter for at runtime, and generates both the form layout and the event code behind
 * it. The node's child count fixes the number of rows; each row i gets a FilterOption_i choice
 * variable, a row container, a delete action and its own delete and click events, declared through
 * the dynamic generator interfaces and resolved in GetMethod. Runtime state lives in generated
 * variables: EnabledFilters counts visible rows, SelectedOption is a scratch value passed between
 * subroutines, and each row option holds 0 for none or the 1-based position of a child filter. The
 * Add, saved-filter, delete-row and option-click code all end by running ShowEnabledFilters, which
 * rebuilds every row's option list, row visibility and shown filter variable from that state. The
 * internal Append methods emit code the grid uses to move row values into and out of each filter's
 * main variable.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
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
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Fixed controls, variables and methods shared by every instance. The per-row ones depend on
    // the child count, so GetDynamicControls, GetDynamicVariables and GetDynamicMethods declare
    // them instead.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("ContainerTable", ControlType_Enum.STATIC, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_ContainerTable", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.STATIC, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("AddAction", ControlType_Enum.STATIC, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_AddAction", true)]
    [ControlDef("HeaderSection", ControlType_Enum.STATIC, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.STATIC, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("Group", ControlType_Enum.STATIC, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_ContainerGroup", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.HIDDEN, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.HIDDEN, "{InternalName}_EnabledFilters", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.STATIC, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_EmptyStateTextblock", true)]
    [MethodDef("Add", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.HIDDEN, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.HIDDEN, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'E_{InternalName}_ToggleSection'", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue,
                                                     IAbstractWebFormGenerator,
                                                     IDynamicMethodsGenerator,
                                                     IMethodsGenerator,
                                                     IDynamicControlsGenerator,
                                                     IDynamicVariablesGenerator,
                                                     IVariablesGenerator,
                                                     IWebFormGenerator
    {

        #region Properties
        // Group caption above the rows and, in the collapsible layout, the clickable header text.
        // The attribute default is null; the value used when unset comes from GetDefaultValue,
        // which reads the designer settings.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text of a textblock that is visible only while no row is enabled. When it is null or
        // empty, HasEmptyStateText is false, and neither the form nor the event code mentions the
        // EmptyStateTextblock control.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }
        #endregion

        // Supplies defaults for Title and EmptyStateText from the form's WebPanelDesignerSettings.
        // It returns true only when a value was found. Any other property name, or a null setting,
        // leaves value null and returns false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Title")
                value = (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
            else if (propertyName == "EmptyStateText")
                value = (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
            return value != null;
        }


        #region Validations
        // Emits a warning and stops at the first rule that fails: the form must use the smooth UX,
        // and the enclosing grid must not be an SDT grid. The grid check reads the nearest
        // BaseGridNode ancestor, so the node is expected to sit below one.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(global::LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            else if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(global::LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }
        #endregion

        #region IDynamicVariablesGenerator Members


        // Declares one hidden FilterOption_i variable per row, with i running from 1 to the child
        // count. With three children it declares FilterOption_1 to FilterOption_3, named by the
        // patterns {InternalName}_FilterOption1 to 3. These ids must match the ones GetVariables
        // yields and the generated code refers to.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.HIDDEN, GetVariableNamePatternForFilterOption(i), true));
            }

            return variables;
        }

        #endregion

        #region IVariablesGenerator Members

        // Yields the variables only when the node has children; with none, both form builders
        // return an empty string and the Append emitters other than the after-change one write
        // nothing. All the variables are numeric: EnabledFilters holds the number of visible rows,
        // SelectedOption carries an option number between subroutines, and each FilterOption_i
        // holds 0 or a child filter's 1-based position.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Children.Count > 0)
            {
                Variable var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                yield return new FormVariable(var, "EnabledFilters");

                var = new Variable(varPart);
                var.Type = eDBType.NUMERIC;
                yield return new FormVariable(var, "SelectedOption");

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    var = new Variable(varPart);
                    var.Type = eDBType.NUMERIC;
                    // Only the row option variables get ControlType set to 0; the two scalar
                    // variables above are left with their defaults.
                    // AppendFilterOptionVariableInitialization fills these variables with AddItem
                    // calls at runtime.
                    var.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(var, GetVariableInternalIdForFilterOption(i));
                }
            }
        }
        #endregion

        #region IDynamicMethodsGenerator
        // Adds two hidden events per row: a delete event named 'E_{InternalName}_DeleteRow<i>',
        // and the click event of that row's FilterOption variable. GetMethod recognises the same
        // internal ids when it builds their bodies.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, GetEventNamePatternForDeleteEvent(i), true));
                methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, GetEventNamePatternForClickEvent(i), true));
            }
            return methods;
        }

        // Matches the requested id against each row's delete and click ids. A delete event gets
        // code specific to its row, while every click event shares one body. Ids this loop does
        // not build, such as the attribute-declared methods, fall through to the base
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
        #endregion

        #region IMethodGenerator

        // Generated events and subroutines declare no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters a user typed on these methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region Methods codegeneration
        // Emits code for the grid refresh in two steps. It first resets each child filter's main
        // variable, using False for boolean-based filters and SetEmpty otherwise. For each row it
        // then copies that row's variable for the chosen filter into the main variable. With
        // filters A and B and FilterOption_1 = 2, row 1's Do Case runs its Case 2 branch and sets
        // &B from B's row-1 variable. ShowEnabledFilters keeps the nonzero row options distinct,
        // so at most one row feeds each main variable.
        internal void AppendGridRefreshCode(System.Text.StringBuilder sb)
        {
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode var in optionalFilters)
            {
                // Because of the BasedOn null check, a filter without a base type is reset with
                // SetEmpty.
                if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
                    continue;
                }
                sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
            }

            // Every row gets its own Do Case, even rows that are not enabled. An option of 0
            // matches no Case, so a row with no filter chosen leaves the main variables as they
            // were reset above.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode var = optionalFilters[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits startup code before filter values change, and only when the node has children. The
        // code sets EnabledFilters to 0 and runs ShowEnabledFilters, so the row visibility for
        // zero rows applies. It then collapses the section unless the settings ask for an expanded
        // start, and sets each row option to 0.
        internal void AppendBeforeFilterValueChangeInitializationCode(System.Text.StringBuilder sb)
        {
            if (this.Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                // Collapsing hides GroupInnerTable and switches both header controls to the closed
                // style classes. This is the same state the If branch of
                // GenerateToggleSectionEvent produces, so the first header click reopens the
                // section.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
                {
                    sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetClosedHeaderSectionClass());
                    sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetClosedHeaderTextblockClass());
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // Emits code that runs after filter values are set. For each child filter whose main
        // variable is not empty, it stores the filter's 1-based position in SelectedOption and
        // runs AddSavedAdvancedFilter, which opens a row for that filter and copies the value in.
        // With filters A, B and C where only A and C have values, rows 1 and 2 end up holding
        // options 1 and 3. It does not check for children; with none it appends only a blank line.
        internal void AppendAfterFilterValueChangeInitializationCode(System.Text.StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode var = optionalFilters[i];
                sb.AppendLine("If not &" + var.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Body of the ShowEnabledFilters subroutine, which every row-changing event calls. The
        // generated code runs three steps in order: rebuild each row's option list, set row and
        // action visibility from EnabledFilters, then show in each row only the variable of its
        // chosen filter. It returns null when there are no children, so no body is produced.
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

        // For each row i, the emitted code saves the current choice in SelectedOption, clears the
        // list and adds item 0 with the settings' empty text. It then lists only the filters not
        // chosen in an earlier row. Row 1 lists every filter, while in row i item j+1 is wrapped
        // in an If that tests it against rows 1 to i-1. With filters A, B and C and row 1 set to
        // 2, row 2 offers only 0, 1 and 3. The saved choice is then restored, or reset to 0 if an
        // earlier row already holds it, so nonzero options never repeat.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            string[] conditions;

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
                sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
                sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    if (i == 1)
                    {
                        sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1, optionalFilters[j].GetDescriptionValue()));
                    }
                    else
                    {
                        // conditions holds one test per earlier row, and the tests are joined with
                        // and. For i = 3 and filter 2 this gives If &<FilterOption_1 name> <> 2
                        // and &<FilterOption_2 name> <> 2.
                        conditions = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            conditions[k - 1] = string.Format("&{0} <> {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }

                        sb.AppendLine("If " + string.Join(" and ", conditions));
                        sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1, optionalFilters[j].GetDescriptionValue()));
                        sb.AppendLine("EndIf");
                    }
                }

                // Row 1 has no earlier rows to collide with, so its saved choice is always put
                // back.
                if (i == 1)
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId("SelectedOption"));
                }
                else
                {
                    // The restore test compares earlier rows with the saved value. Rows are
                    // emitted top-down, so when this test runs, each earlier row already holds its
                    // final value.
                    conditions = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        conditions[k - 1] = "&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
                    }
                    sb.AppendLine("If " + string.Join(" and ", conditions));
                    sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId("SelectedOption"));
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each possible EnabledFilters value, from 0 to the child count. In
        // Case i, rows 1 to i are visible and the rest hidden, the empty-state textblock shows
        // only for 0, and AddAction hides once every row is visible. With three rows and
        // EnabledFilters = 2, rows 1 and 2 show, row 3 hides and the add action stays visible.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");

            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));

                if (this.HasEmptyStateText())
                {
                    // bool.ToString gives True or False, which is written straight into the
                    // generated assignment.
                    sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
                }

                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
                }

                sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
            }

            sb.AppendLine("EndCase");
        }

        /// <summary>
        /// For each filter row, hides the variables of all optional filters and then,
        /// for the option selected in that row, renders its dynamic content and makes it visible
        /// </summary>
        /// <param name="sb">The StringBuilder to write the generated code in</param>
        /// <param name="optionalFilters">All optional filters variables in the current AdvancedFilter node</param>
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            VariableNode[] vars;
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                // vars is the same array as optionalFilters. The first loop hides every filter's
                // row-i variable, so only the chosen one becomes visible in the Do Case below, and
                // a row with option 0 shows none.
                vars = optionalFilters;
                for (int j = 0; j < vars.Length; j++)
                {
                    VariableNode var = vars[j];
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
                }

                sb.AppendLine("Do Case");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode var = optionalFilters[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    // A dynamic combo or radio filter gets its items reloaded before its variable
                    // is made visible.
                    AppendRefreshFilterDynamicContent(var, i, sb);
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }

                sb.AppendLine("EndCase");
            }
        }

        // Emits code that refills the row copy of a dynamic combo box or radio button; that copy
        // is laid out as a static control by TransformDynamicControlInfoToStatic. Other control
        // types, or a missing ControlInfoNode, emit nothing. The current row value is parked in
        // the filter's main variable while the list is cleared and refilled, then copied back. The
        // user's choice therefore survives the reload, and the main variable keeps that value
        // afterwards.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, System.Text.StringBuilder sb)
        {
            ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();

            if (controlInfo == null || (controlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicRadioButton))
            {
                return;
            }

            string filterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariable);
            sb.AppendLine("&" + filterVariable + ".Clear()");

            // The empty item's key is the null value of the row variable's own type, and its text
            // comes from the control info.
            if (controlInfo.EmptyItem)
            {
                sb.AppendLine("&" + filterVariable + ".AddItem(nullvalue(&" + filterVariable + "), \"" + controlInfo.EmptyItemText + "\")");
            }

            ControlDataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;

            // For the attribute source, the code runs a For Each over the value attribute, ordered
            // by the description attribute when SortDescriptions is set. ItemValues and
            // ItemDescriptions are cast to attributes and used without a null check, so both must
            // resolve in the model.
            if (dataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute valueAttribute = controlInfo.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = controlInfo.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");
                if (controlInfo.SortDescriptions)
                {
                    sb.AppendLine("order " + descriptionAttribute.Name);
                }

                if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
                {
                    // Conditions are separated by semicolons. Blank pieces are dropped and each
                    // remaining piece becomes its own where line, so 'A > 1; ; B = 2' gives two
                    // where clauses.
                    IEnumerable<string> conditions = controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
                    foreach (string condition in conditions)
                    {
                        sb.AppendLine("where " + condition);
                    }
                }

                // A description attribute whose type is not a string is passed through ToString in
                // the AddItem call.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttribute.Type))
                {
                    sb.AppendLine("&" + filterVariable + ".AddItem(" + valueAttribute.Name + "," + descriptionAttribute.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + filterVariable + ".AddItem(" + valueAttribute.Name + "," + descriptionAttribute.Name + ".ToString())");
                }
                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                // For the data provider source, the code loops over the provider's output with the
                // item variable the VariableNode declares, using its configured value and
                // description fields. The output SDT is read only to get the description item's
                // type, which decides whether ToString is added. The cast to DataProvider and the
                // SDT lookups assume the references resolve.
                DataProvider dataProvider = (DataProvider)var.GetValuesDataProvider();
                string itemVariable = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                string itemDescription = var.GetDataProviderItemDescription();
                string itemValue = var.GetDataProviderItemValue();

                SDTItem descriptionItem = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(itemDescription) as SDTItem;
                sb.AppendLine(string.Format("For &{0} in {1}({2})", itemVariable, dataProvider.QualifiedName, var.GetDataProviderParameters()));
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
                {
                    sb.AppendLine("&" + filterVariable + ".AddItem(&" + itemVariable + "." + itemValue + ",&" + itemVariable + "." + itemDescription + ")");
                }
                else
                {
                    sb.AppendLine("&" + filterVariable + ".AddItem(&" + itemVariable + "." + itemValue + ",&" + itemVariable + "." + itemDescription + ".ToString())");
                }
                sb.AppendLine("EndFor");
            }

            sb.AppendLine("&" + filterVariable + " = &" + var.GetEffectiveVariableName());
        }

        // Body of the Add event, or null when there are no rows. Case EnabledFilters = i enables
        // row i+1: the count becomes i+1, that row's option resets to 0, and its variable for
        // every filter is reset (False for boolean, SetEmpty otherwise). With three rows and
        // EnabledFilters = 1, row 2 is opened and cleared. The final Case clamps any count at or
        // above the total to the total. ShowEnabledFilters then refreshes the lists and
        // visibility.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            StringBuilder sb;

            if (this.GetOptionalFilterCount() > 0)
            {
                int totalFilters = GetOptionalFilterCount();
                sb = new StringBuilder();

                sb.AppendLine("Do Case");

                for (int i = 0; i < totalFilters; i++)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                    foreach (VariableNode item in this.GetChildrenByType<VariableNode>())
                    {
                        // Unlike AppendGridRefreshCode, this code reads BasedOn without a null
                        // check, so each child filter is expected to have one here.
                        if (item.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                        {
                            sb.AppendLine(string.Format("&{0} = False", item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                        else
                        {
                            sb.AppendLine(string.Format("&{0}.SetEmpty()", item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                    }
                }

                sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), totalFilters));
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), totalFilters));

                sb.AppendLine("EndCase");

                sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

                return sb.ToString();
            }

            return null;
        }

        // Body of AddSavedAdvancedFilter, which the after-change code runs with SelectedOption
        // already set to a filter's position. When the collapsible layout starts Collapsed, it
        // first opens the section. Case EnabledFilters = i opens row i+1 with that filter chosen
        // and clears the row's variables. An inner Do Case on SelectedOption then copies the
        // filter's main variable into its row-(i+1) variable. The clamp Case and the closing
        // ShowEnabledFilters call work as in GenerateAddFilterEvent.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int optionalFilterCount = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // Only the Collapsed start state is checked here.
            // AppendBeforeFilterValueChangeInitializationCode collapses the section for any start
            // state other than Expanded.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");

            for (int i = 0; i < optionalFilterCount; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode item in this.GetChildrenByType<VariableNode>())
                {
                    if (item.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                    {
                        sb.AppendLine(string.Format("&{0} = False", item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }

                sb.AppendLine("Do Case");

                // k numbers the VariableNode children from 1 in enumeration order, as the option
                // values do, so Case k copies the k-th filter's main variable.
                int k = 1;
                foreach (VariableNode item in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), k++));
                    sb.AppendLine("&" + item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + item.GetEffectiveVariableName());
                }

                sb.AppendLine("EndCase");
            }

            sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");

            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Body of the delete event for one row. EnabledFilters drops by one, each later row moves
        // up one place with its option and all its filter variables, and the last row is cleared.
        // With four rows and row 2 deleted, rows 3 and 4 move to 2 and 3, and row 4 is reset.
        // ShowEnabledFilters then rebuilds the lists and visibility, and the grid's refresh call
        // is appended after a filter change.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

            int optionalFilterCount = GetOptionalFilterCount();

            // Deleting the last row skips this loop, so only the clearing below runs.
            for (int i = row; i < optionalFilterCount; i++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                foreach (VariableNode item in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i)), item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }

            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));

            foreach (VariableNode item in this.GetChildrenByType<VariableNode>())
            {
                if (item.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Format("&{0} = False", item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
                }
            }

            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        // Every row's click event shares this body. Rerunning ShowEnabledFilters makes later rows
        // drop the newly chosen filter from their lists and swaps which filter variable the
        // clicked row shows.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
        }

        // Body of ToggleSection, or null when collapsible filters are off. It uses
        // GroupInnerTable's current visibility as the state, flips it, and swaps the header
        // section and textblock between the open and closed style classes.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            bool collapsible = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters;

            if (collapsible)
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

        #endregion

        #region WebForms Generation

        // Builds the form markup: a group titled with Title around GroupInnerTable, which holds
        // the optional empty-state row, one row per child and the add row. It returns an empty
        // string when there are no children. This layout has no HeaderSection or ContainerTable;
        // only GetAbstractWebForm builds the collapsible header.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

                if (this.HasEmptyStateText())
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    AppendHTMLFormForFilterRow(sb, i, settings);
                }

                AppendHTMLFormForAddButtonRow(sb, settings);

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

                return sb.ToString();
            }

            return string.Empty;
        }

        // Builds row i. A nested table named after the row's container control holds the delete
        // action, the FilterOption_i choice, and one cell per child filter with its row-i
        // variable. The delete action is an image when the settings give one, otherwise a button,
        // and both raise the row's delete event. Every filter's cell is emitted, and
        // ShowEnabledFilters decides at runtime which one is visible.
        private void AppendHTMLFormForFilterRow(System.Text.StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> varProps;
            Dictionary<string, object> imageProps;
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            if ((settings.RemoveFilterActionImage != null))
            {
                imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.RemoveFilterActionAlternateText;

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProps));
            }
            else
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            varProps = new Dictionary<string, object>();
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                // Takes the child's own control properties with no label, then turns dynamic
                // controls into static ones, because code from AppendRefreshFilterDynamicContent
                // fills the row copy.
                varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps, "None", null);
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
        }

        // Builds the add row: an image or, when the settings give none, a button, and both raise
        // the Add event. ShowEnabledFilters hides the action once every row is enabled.
        private void AppendHTMLFormForAddButtonRow(System.Text.StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            Dictionary<string, object> imageProps;
            if ((settings.AddFilterActionImage != null))
            {
                imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.AddFilterActionAlternateText;

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageProps));
            }
            else
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
        }
        #endregion

        #region IDynamicControlsGenerator

        // Declares, for each row, its container AdvancedFilterRow_i and its delete action
        // DeleteAction_i, both as hidden containers. These are the ids the form builders and
        // ShowEnabledFilters refer to.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.HIDDEN, GetControlNamePatternForFilterRow(i), true));
                controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.CONTAINER, ControlVisibilityType_Enum.HIDDEN, GetControlNamePatternForDeleteAction(i), true));
            }

            return controls;
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        // Builds the layout form. With collapsible filters it nests a ContainerTable: its first
        // row holds HeaderSection with the Title textblock wired to ToggleSection, and its second
        // row holds the filter content. Both header controls start with the open classes, and the
        // startup code switches them to closed when the settings ask. Without collapsing it uses a
        // titled group. It returns an empty string when there are no children.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                    Dictionary<string, object> controlProps = new Dictionary<string, object>();
                    controlProps["Event"] = GetEventNameFromId("ToggleSection");
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), Title, controlProps));

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                }
                else
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                    AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
                }

                return sb.ToString();
            }

            return string.Empty;
        }

        // Content shared by both layouts: GroupInnerTable, whose visibility the toggle and startup
        // code switch, holding the empty-state row, the filter rows and the add row.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));
            if (this.HasEmptyStateText())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

        // Layout counterpart of AppendHTMLFormForFilterRow. An image action takes its event, alt
        // and title through the properties dictionary, while a button takes the event directly.
        // The option choice is placed with no label.
        private void AppendAbstractFormForFilterRow(System.Text.StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> varProps;
            Dictionary<string, object> imageProps;
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            if ((settings.RemoveFilterActionImage != null))
            {
                imageProps = new Dictionary<string, object>();
                imageProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                imageProps["alt"] = settings.RemoveFilterActionAlternateText;
                imageProps["title"] = settings.RemoveFilterActionTooltip;

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageProps));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            varProps = new Dictionary<string, object>();
            varProps["labelPosition"] = "None";
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps, "None", null);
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

        // Rewrites a dynamic combo box or radio button to its static kind and removes the
        // data-source keys, such as data provider, item value and description sources, where
        // conditions and sort option. The row control then no longer loads its own items; code
        // from AppendRefreshFilterDynamicContent fills it instead. A ControlType that is missing,
        // not an int, or of another kind leaves the dictionary unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool transformed = false;
                if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == (int)LanviRaControlType_Enum.DynamicComboBox)
                {
                    transformed = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
                }

                if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == (int)LanviRaControlType_Enum.DynamicRadioButton)
                {
                    transformed = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.RadioButton;
                }

                if (transformed)
                {
                    string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    // The matching keys are copied with ToArray first, because removing entries
                    // while enumerating Keys would throw.
                    foreach (string key in varProps.Keys.Where((k) => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // Layout counterpart of AppendHTMLFormForAddButtonRow. The image variant carries its Add
        // event in the eventGX property.
        private void AppendAbstractFormForAddButtonRow(System.Text.StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> imageProps;
            if ((settings.AddFilterActionImage != null))
            {
                imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.AddFilterActionAlternateText;
                imageProps["title"] = settings.AddFilterActionTooltip;
                imageProps["eventGX"] = this.GetEventNameFromId("Add");
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imageProps));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
        }
        #endregion

        #region GetName Helpers
        // These style class names are used by the startup, saved-filter and toggle code and by the
        // collapsible header. The open pair is set at layout time, and the closed pair is applied
        // at runtime when the section collapses.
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

        #endregion

        #region Helpers
        // True for any non-empty EmptyStateText. It decides whether the empty-state row is laid
        // out and whether ShowEnabledFilters sets that textblock's visibility.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        #endregion


        #region Naming Helpers
        // Internal ids are the keys passed to the GetControlNameFromId, GetVariableNameFromId and
        // GetEventNameFromId lookups, while the name patterns carry {InternalName}. Each id
        // builder must stay in step with its pattern builder and with the dynamic declarations.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return string.Format("AdvancedFilterRow_{0}", i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            // Doubled braces in string.Format give literal braces, so row 2 yields
            // '{InternalName}_AdvancedFilterRow2'.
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
            // The click event name is the row's FilterOption variable followed by .Click; row 3
            // gives '&{InternalName}_FilterOption3.Click'.
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            // The name is a quoted user event; row 1 gives 'E_{InternalName}_DeleteRow1' inside
            // single quotes.
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }
        #endregion

        #region Helpers

        // The row count is the count of all children, and every per-row loop uses it. Option
        // numbers and the per-filter loops use only the VariableNode children.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 20593;
        }

    }
}
