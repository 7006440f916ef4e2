/*
 * Builds a panel of advanced filter rows for a grid and emits both its layout and the event code
 * that runs it. The panel has one row per child node, and each row holds an option variable
 * FilterOption_i (0 for none, otherwise the 1-based position of a child variable) and a per-row
 * copy of every child variable. Three runtime variables are shared by the emitted code:
 * EnabledFilters counts the visible rows, SelectedOption carries a child position between steps,
 * and the FilterOption_i values say which child each row edits. The Add, AddSavedAdvancedFilter,
 * delete-row and option-click events each change those values and then run ShowEnabledFilters.
 * ShowEnabledFilters rebuilds the option lists, the row visibility and the value visibility.
 * AppendGridRefreshCode copies each row's value back into its child's main variable before the
 * grid is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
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
using LanviRa.Resources;

using AttributeVariable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the fixed controls, variables and methods, whose names are built
	// from the node's internal name. The members for each row come from GetDynamicVariables,
	// GetDynamicMethods and GetDynamicControls, and those methods use the id helpers at the end of
	// the class.
	[ControlDef("ContainerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Permanent, "{InternalName}_ContainerTable", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Permanent, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("AddAction", ControlType_Enum.HTML, ControlVisibilityType_Enum.Permanent, "{InternalName}_AddAction", true)]
	[ControlDef("HeaderSection", ControlType_Enum.HTML, ControlVisibilityType_Enum.Permanent, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.HTML, ControlVisibilityType_Enum.Permanent, "{InternalName}_HeaderTextblock", true)]
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("Group", ControlType_Enum.HTML, ControlVisibilityType_Enum.Permanent, "{InternalName}_ContainerGroup", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Permanent, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Permanent, "{InternalName}_EnabledFilters", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.HTML, ControlVisibilityType_Enum.Permanent, "{InternalName}_EmptyStateTextblock", true)]
	[MethodDef("Add", MethodType_Enum.In, MethodVisibilityType_Enum.Permanent, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Out, MethodVisibilityType_Enum.Permanent, "'E_{InternalName}_AddSavedFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Out, MethodVisibilityType_Enum.Permanent, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.In, MethodVisibilityType_Enum.Permanent, "'E_{InternalName}_ToggleSection'", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// This resolver has no fixed default. When no value is set, GetDefaultValue takes the
		// title from the designer settings, and the same path serves EmptyStateText.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		// Returns true only when the designer settings give a non-null text for Title or
		// EmptyStateText. Any other property name leaves value null and returns false, so the
		// caller falls back to its own default.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Title")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			}
			else if (propertyName == "EmptyStateText")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
			}
			return value != null;
		}

		// The smooth-UX check runs first and each failed check returns at once, so at most one
		// error is added per validation. An SDT-based parent grid is rejected even when the form
		// passes the smooth-UX check.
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

		// Declares one FilterOption variable for each row, numbered from 1 to the child count. For
		// example, three children give FilterOption_1 through FilterOption_3, and these must match
		// the ids that GetVariables yields.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> items = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				items.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Permanent, GetVariableNamePatternForFilterOption(i), true));
			}
			return items;
		}

		// This is a lazy iterator, so nothing is built until the caller enumerates it, and a node
		// with no children yields nothing. The variables are all integers: EnabledFilters,
		// SelectedOption, and one FilterOption per row.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			AttributeVariable var;
			if (Children.Count > 0)
			{
				var = new AttributeVariable(varPart);
				var.Type = eDBType.INT;
				yield return new FormVariable(var, "EnabledFilters");
				var = new AttributeVariable(varPart);
				var.Type = eDBType.INT;
				yield return new FormVariable(var, "SelectedOption");
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					var = new AttributeVariable(varPart);
					var.Type = eDBType.INT;
					// Only the per-row option variables get ControlType set to 0; the two shared
					// counters keep whatever the default is.
					var.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(var, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Each row gets a delete event and a click event on its option variable, so n children
		// give 2n dynamic methods, declared in that interleaved order.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> items = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				items.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.In, MethodVisibilityType_Enum.Permanent, GetEventNamePatternForDeleteEvent(i), true));
				items.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.In, MethodVisibilityType_Enum.Permanent, GetEventNamePatternForClickEvent(i), true));
			}
			return items;
		}

		// Finds the method by a linear search over the row ids. A delete id produces code for that
		// row only. A click id produces the same code for every row, because any option change
		// just reruns ShowEnabledFilters. Ids that match no row fall through to the base class.
		public override string GetMethod(MethodDefAttribute method)
		{
			int i;
			for (i = 1; i <= GetOptionalFilterCount(); i++)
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

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Emits the code that turns the row values into the child variables the grid reads. Every
		// child's main variable is reset first, so a child that no row selects ends up empty.
		// Then, for each row, a Do Case on that row's option copies the row's value into the
		// selected child. Example with children A and B: if FilterOption_1 = 2, the code resets A
		// and B and then sets the main variable of B from B's row-1 copy.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] filters = GetChildrenByType<VariableNode>().ToArray();
			int i;
			foreach (VariableNode child in filters)
			{
				// Children based on a Boolean type are reset to False; all others, including those
				// with no BasedOn, are reset with SetEmpty().
				if (child.BasedOn == null || child.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
				{
					sb.AppendLine("&" + child.GetEffectiveVariableName() + ".SetEmpty()");
					continue;
				}
				sb.AppendLine("&" + child.GetEffectiveVariableName() + " = False");
			}
			// The case numbers are j + 1, the same 1-based positions that
			// AppendFilterOptionVariableInitialization adds as combo items. The child order here
			// must therefore match the order used there.
			for (i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				VariableNode value = null;
				for (int j = 0; j < filters.Length; j++)
				{
					value = filters[j];
					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (j + 1));
					sb.AppendLine("&" + value.GetEffectiveVariableName() + " = &" + value.GetVariableNameFromId(value.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Runs only when there are children. It zeroes EnabledFilters, calls ShowEnabledFilters,
		// optionally collapses the section, and then zeroes every row option, in that emitted
		// order. AppendAfterFilterValueChangeInitializationCode can then reopen rows for the
		// filters that hold values.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The section starts collapsed only when collapsible filters are on and the start
				// state is something other than Open. GenerateAddSavedFilterSubroutine later
				// reopens it when the start state is OpenIfFiltersApplied and a saved filter is
				// found.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
				}
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
				}
			}
		}

		// Reopens a row for each child whose main variable is not empty, setting SelectedOption to
		// the child's 1-based position before each call. Example with children A, B and C, where
		// only B and C hold values: AddSavedAdvancedFilter runs with 2 and then with 3, which
		// gives row 1 = B and row 2 = C.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] filters = GetChildrenByType<VariableNode>().ToArray();
			int i;
			for (i = 0; i < filters.Length; i++)
			{
				sb.AppendLine("If not &" + filters[i].GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = " + (i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Returns null when there are no children. Otherwise the order matters: the option lists
		// and values are fixed first, so that the visibility step after them reads the final
		// FilterOption values.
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

		// For each row in turn, rebuilds the option combo so that it leaves out any child already
		// chosen in an earlier row, and then restores the row's previous choice if that choice is
		// still allowed. Because the rows are processed in order, the conditions for row k compare
		// against the values already settled for rows 1 to k - 1.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int index;
			int i;
			for (index = 1; index <= GetOptionalFilterCount(); index++)
			{
				// SelectedOption is used here as scratch storage for the row's current choice,
				// because the next line clears the combo.
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(index)));
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(index)) + ".Clear()");
				// Item 0 is the empty choice, which matches the zero that Add and delete store in
				// a row that has nothing selected.
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(index)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					if (index == 1)
					{
						sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(index)) + ".AddItem(" + (j + 1) + ", \"" + optionalFilters[j].GetDescriptionValue() + "\")");
					}
					else
					{
						// Example for row 3 and child position 2: the emitted condition is
						// "FilterOption_1 <> 2 and FilterOption_2 <> 2", so child 2 is offered in
						// row 3 only when neither earlier row has chosen it.
						string[] emptyCondition = new string[index - 1];
						for (i = 1; i < index; i++)
						{
							emptyCondition[i - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " <> " + (j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", emptyCondition));
						sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(index)) + ".AddItem(" + (j + 1) + ", \"" + optionalFilters[j].GetDescriptionValue() + "\")");
						sb.AppendLine("EndIf");
					}
				}
				// Row 1 always gets its choice back. A later row keeps its choice only if no
				// earlier row holds the same value, and otherwise falls back to 0. For example, if
				// rows 1 and 2 both hold 2, row 2 is reset to 0.
				if (index == 1)
				{
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(index)) + " = &" + GetVariableNameFromId("SelectedOption"));
				}
				else
				{
					string[] nonEmptyCondition = new string[index - 1];
					for (i = 1; i < index; i++)
					{
						nonEmptyCondition[i - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", nonEmptyCondition));
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(index)) + " = &" + GetVariableNameFromId("SelectedOption"));
					sb.AppendLine("Else");
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(index)) + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one case for each possible EnabledFilters value from 0 to the row count, and each
		// case sets every row explicitly. Example with count 3 and EnabledFilters = 2: rows 1 and
		// 2 are visible, row 3 is hidden, the empty-state text is hidden, and AddAction is
		// visible. Only when EnabledFilters equals the count is AddAction hidden. A value outside
		// 0 to the count matches no case and changes nothing.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			int emptyFiltersCount;
			int i;
			sb.AppendLine("Do Case");
			for (emptyFiltersCount = 0; emptyFiltersCount <= GetOptionalFilterCount(); emptyFiltersCount++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + emptyFiltersCount);
				if (HasEmptyStateText())
				{
					// C# bool.ToString() yields "True" or "False", which are written directly as
					// the emitted literals.
					sb.AppendLine(GetControlNameFromId("EmptyStateTextblock") + ".Visible = " + (emptyFiltersCount == 0).ToString());
				}
				for (i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(GetControlNameFromId(GetControlInternalIdForFilterRow(i)) + ".Visible = " + (i <= emptyFiltersCount).ToString());
				}
				sb.AppendLine(GetControlNameFromId("AddAction") + ".Visible = " + (!(GetOptionalFilterCount() == emptyFiltersCount)).ToString());
			}
			sb.AppendLine("EndCase");
		}

		// For each row, all the children's row copies are hidden first, and then only the one
		// picked by FilterOption_i is shown. A row whose option is 0 matches no case, so all its
		// value controls stay hidden.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode variable = optionalFilters[j];
					sb.AppendLine("&" + variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}
				sb.AppendLine("Do Case");
				for (int k = 0; k < optionalFilters.Length; k++)
				{
					VariableNode variable = optionalFilters[k];
					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (k + 1));
					AppendRefreshFilterDynamicContent(variable, i, sb);
					sb.AppendLine("&" + variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Only Combo and RadioButton children are refreshed; any other control type, or a child
		// with no control info, adds nothing. The emitted code keeps the row's value in the
		// child's main variable while it clears and refills the item list, and then copies the
		// value back. The main variable is overwritten as a side effect, and AppendGridRefreshCode
		// later reassigns it.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode control = var.GetChildByType<ControlInfoNode>();
			if (control == null || (control.ControlType != LanviRaControlType_Enum.Combo && control.ControlType != LanviRaControlType_Enum.RadioButton))
			{
				return;
			}
			string filterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariable);
			sb.AppendLine("&" + filterVariable + ".Clear()");
			if (control.EmptyItem)
			{
				// When enabled, the empty item uses the null value of the variable's own type as
				// its key, with the configured text.
				sb.AppendLine("&" + filterVariable + ".AddItem(nullvalue(&" + filterVariable + "), \"" + control.EmptyItemText + "\")");
			}
			ControlDataSourceFrom_Enum from = control.DataSourceFrom;
			if (from == ControlDataSourceFrom_Enum.Attributes)
			{
				// For an attributes source, the item descriptions attribute is used both to sort and to
				// supply the description text. If the description is not a string type, it is
				// converted with ToString().
				Jalnora.Genexus.Common.Objects.Attribute value = control.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute order = control.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				sb.AppendLine("For Each");
				if (control.SortDescriptions)
				{
					sb.AppendLine("order " + order.Name);
				}
				if (control.Conditions != null && control.Conditions.Data != null)
				{
					// The conditions are split on semicolons, trimmed, and blank parts dropped.
					// For example, "a > 1; ;b < 5" gives two where lines.
					foreach (string condition in control.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine("where " + condition);
					}
				}
				// A description attribute that is not of a string type gets .ToString() in the
				// AddItem call, so the item text is always a string.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(order.Type))
				{
					sb.AppendLine("&" + filterVariable + ".AddItem(" + value.Name + "," + order.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariable + ".AddItem(" + value.Name + "," + order.Name + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}
			else if (from == ControlDataSourceFrom_Enum.DataProvider)
			{
				// For a data-provider source, the items are loaded by looping over the provider's
				// output with the child's ControlInfoDataProviderItem variable.
				Jalnora.Genexus.Common.Objects.DataProvider dp = (Jalnora.Genexus.Common.Objects.DataProvider)var.GetValuesDataProvider();
				string fromOption = var.GetVariableNameFromId("ControlInfoDataProviderItem");
				string itemDescription = var.GetDataProviderItemDescription();
				string itemValue = var.GetDataProviderItemValue();
				// The type of the description field is read from the structure of the provider's
				// output SDT, and it decides whether .ToString() is added, just as in the
				// attributes branch.
				SDTStructurePart structure = (dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure;
				SDTItem descriptionItem = (SDTItem)structure.Root.GetItem(itemDescription);
				sb.AppendLine("For &" + fromOption + " in " + dp.QualifiedName + "(" + var.GetDataProviderParameters() + ")");
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
				{
					sb.AppendLine("&" + filterVariable + ".AddItem(&" + fromOption + "." + itemValue + ",&" + fromOption + "." + itemDescription + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariable + ".AddItem(&" + fromOption + "." + itemValue + ",&" + fromOption + "." + itemDescription + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}
			// Restores the value saved before Clear(), so the row keeps its selection after its
			// list is rebuilt.
			sb.AppendLine("&" + filterVariable + " = &" + var.GetEffectiveVariableName());
		}

		// Emits the Add event, which opens the next hidden row. For EnabledFilters = i it sets the
		// count to i + 1, clears row i + 1's option to 0, and empties that row's value copies.
		// Example with count 3 and EnabledFilters = 1: the count becomes 2 and row 2 is cleared.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (Children.Count <= 0)
			{
				return null;
			}
			int count = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do Case");
			int i;
			for (i = 0; i < count; i++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)) + " = 0");
				foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
				{
					// This line reads BasedOn with the same null check used in
					// AppendGridRefreshCode.
					if (optionalFilter.BasedOn == null || optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
					{
						sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
						continue;
					}
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
				}
			}
			// Once all rows are open, this case pins EnabledFilters to the row count, so the value
			// cannot go past the cases that ShowEnabledFilters handles.
			sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + count);
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + count);
			sb.AppendLine("EndCase");
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			return sb.ToString();
		}

		// Opens the next row, just as Add does, but it presets the row's option to SelectedOption
		// and copies the selected child's main variable into that row. The caller must set
		// SelectedOption before calling it, as AppendAfterFilterValueChangeInitializationCode
		// does.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int count = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			// With collapsible filters and the OpenIfFiltersApplied start state, the section is
			// expanded before the row is added. This undoes the collapse that the
			// before-initialization code applied.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenIfFiltersApplied)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
			}
			sb.AppendLine("Do Case");
			for (int i = 0; i < count; i++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)) + " = &" + GetVariableNameFromId("SelectedOption"));
				foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
				{
					if (optionalFilter.BasedOn == null || optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
					{
						sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
						continue;
					}
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
				}
				// All of the row's copies are emptied first, and then only the selected child's
				// copy is filled from its main variable. Example: SelectedOption = 2 copies the
				// second child's main variable into its row copy.
				sb.AppendLine("Do Case");
				int j = 1;
				foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("SelectedOption") + " = " + j);
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + optionalFilter.GetEffectiveVariableName());
					j++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + count);
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + count);
			sb.AppendLine("EndCase");
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			return sb.ToString();
		}

		// Emits the delete event for one row. It decrements EnabledFilters and shifts every later
		// row up by one, including its option and all of its child copies. Then it clears the last
		// row, refreshes the visibility, and lets the parent grid add its refresh call, since the
		// applied filters have changed.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " -= 1");
			int count = GetOptionalFilterCount();
			int i;
			// Example with count 3 and row 1 deleted: row 1 takes row 2's values, row 2 takes row
			// 3's values, and then row 3 is cleared. Deleting the last row skips this loop and
			// only clears that row.
			for (i = row; i < count; i++)
			{
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)));
				foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + " = &" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)));
				}
			}
			// The last row is always reset to option 0 with its copies emptied, or set to False
			// for Boolean children, because after the shift its old content now sits one row
			// higher.
			sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(count)) + " = 0");
			foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
			{
				if (optionalFilter.BasedOn == null || optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
				{
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(count)) + ".SetEmpty()");
					continue;
				}
				sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(count)) + " = False");
			}
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		// Changing a row's option only needs the lists and visibility recomputed, so the same code
		// serves every row.
		private string GenerateFilterOptionClickEvent()
		{
			return "Do " + GetEventNameFromId("ShowEnabledFilters");
		}

		// Returns null unless collapsible filters are enabled. Otherwise it flips
		// GroupInnerTable's visibility and switches both header classes to match the new open or
		// closed state.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			return null;
		}

		// Returns an empty string when there are no children. Otherwise it emits the group, the
		// optional empty-state row, one row for each child count, and the add-action row, in that
		// order. This layout has no collapsible header; only GetAbstractWebForm adds one.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (Children.Count <= 0)
			{
				return string.Empty;
			}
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
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				AppendHTMLFormForFilterRow(sb, i, settings);
			}
			AppendHTMLFormForAddButtonRow(sb, settings);
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndGroup());
			return sb.ToString();
		}

		// Builds one filter row as a nested table: the delete action, the option combo, and then
		// one cell per child variable holding that child's copy for this row. Only the copy chosen
		// by the option is made visible by ShowEnabledFilters at runtime.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			// When a remove image is configured, an image control bound to the row's delete event
			// is used, with alt text set from the settings. Otherwise a captioned button with the
			// same event is used.
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> props = new Dictionary<string, object>();
				props["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, props));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.BeginTableCell());
			Dictionary<string, object> advancedFilterVariableprops = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, advancedFilterVariableprops));
			sb.Append(WebForm.EndTableCell());
			// The child's layout properties are reused with the label hidden, and Combo and
			// RadioButton data-source settings are removed. Their items then come only from
			// AppendRefreshFilterDynamicContent.
			foreach (VariableNode optionalFilterVariable in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = optionalFilterVariable.GetPropertiesForAttributesSectionVariable();
				optionalFilterVariable.AppendAbstractSpecificProperties(varProps, "None", null);
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(optionalFilterVariable.GetVariableNameFromId(optionalFilterVariable.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
				sb.Append(WebForm.EndTableCell());
			}
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// The add action calls the Add event, as an image when one is configured and as a
		// captioned button otherwise.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> props;
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				props = new Dictionary<string, object>();
				props["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, props));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Declares a row table and a delete action for each row. Their ids must match those used
		// in the layout and in the visibility code, or the emitted control names will not resolve.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> items = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				items.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Permanent, GetControlNamePatternForFilterRow(i), true));
				items.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Permanent, GetControlNamePatternForDeleteAction(i), true));
			}
			return items;
		}

		// When collapsible filters are enabled, the content sits under a header section whose
		// textblock runs ToggleSection when clicked, and it starts with the open classes. When
		// they are not, a plain titled group is used. An empty string is returned when there are
		// no children.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Children.Count <= 0)
			{
				return string.Empty;
			}
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props;
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				props = new Dictionary<string, object>();
				props["Event"] = GetEventNameFromId("ToggleSection");
				// The header text comes from the settings title here, not from this node's Title
				// property, which only the group form uses.
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, props));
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

		// Shared by both abstract layouts. The empty-state row appears only when EmptyStateText is
		// non-empty, followed by the filter rows and the add row.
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

		// This is the abstract layout's version of AppendHTMLFormForFilterRow. For the image case,
		// the event, alt text and tooltip all go through the props dictionary instead of through
		// separate arguments.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> props = new Dictionary<string, object>();
				props["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				props["alt"] = settings.RemoveFilterActionAlternateText;
				props["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), props));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> advancedFilterVariableprops = new Dictionary<string, object>();
			// The option combo shows no label, because its row position already identifies it.
			advancedFilterVariableprops["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, advancedFilterVariableprops));
			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (VariableNode optionalFilterVariable in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = optionalFilterVariable.GetPropertiesForAttributesSectionVariable();
				optionalFilterVariable.AppendAbstractSpecificProperties(varProps, "None", null);
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(optionalFilterVariable.GetVariableNameFromId(optionalFilterVariable.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Combo and RadioButton controls keep their control type in the static
		// layout, and their data source properties are removed. The item list is then filled only
		// by the generated event code in AppendRefreshFilterDynamicContent.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool isDynamicControlInfo = false;
				// Both checks read the current value. A Combo keeps its type and does not
				// match the RadioButton test.
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.Combo)
				{
					isDynamicControlInfo = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.Combo;
				}
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.RadioButton)
				{
					isDynamicControlInfo = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.RadioButton;
				}
				if (isDynamicControlInfo)
				{
					string[] toDelete = { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
					// The matching keys are copied to an array first, because removing entries
					// from a Dictionary while enumerating its Keys throws an
					// InvalidOperationException.
					foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(k);
					}
				}
			}
		}

		// This is the abstract layout's version of the add-action row, and it passes the Add event
		// through the eventGX property when an image is used.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> props;
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				props = new Dictionary<string, object>();
				props["alt"] = settings.AddFilterActionAlternateText;
				props["title"] = settings.AddFilterActionTooltip;
				props["eventGX"] = GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), props));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// These four class names form the open and closed pairs for the header section and its
		// textblock. The collapse, the saved-filter reopen, the toggle event and the initial
		// abstract layout all refer to them.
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

		// Both the empty-state row in the layouts and the empty-state visibility lines in
		// ShowEnabledFilters depend on this check, so they appear or disappear together.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(this.EmptyStateText);
		}

		// Each internal id and its name pattern use the same row number in different formats. For
		// example, row 2 gives the id "AdvancedFilterRow_2" and the pattern
		// "{InternalName}_AdvancedFilterRow2".
		private string GetControlInternalIdForFilterRow(int i)
		{
			return "AdvancedFilterRow_" + i;
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			return "{InternalName}" + "_AdvancedFilterRow" + i;
		}

		private string GetControlInternalIdForDeleteAction(int i)
		{
			return "DeleteAction_" + i;
		}

		private string GetControlNamePatternForDeleteAction(int i)
		{
			return "{InternalName}" + "_DeleteAction" + i;
		}

		private string GetVariableInternalIdForFilterOption(int i)
		{
			return "FilterOption_" + i;
		}

		private string GetVariableNamePatternForFilterOption(int i)
		{
			return "{InternalName}" + "_FilterOption" + i;
		}

		// The click event pattern names the Click event of the row's option variable, for example
		// "&{InternalName}_FilterOption2.Click" for row 2.
		private string GetEventInternalIdForClickEvent(int i)
		{
			return "FilterOption" + i + "_Click";
		}

		private string GetEventNamePatternForClickEvent(int i)
		{
			return "&" + "{InternalName}" + "_FilterOption" + i + ".Click";
		}

		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return "DeleteRow_" + i;
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return "'E_" + "{InternalName}" + "_DeleteRow" + i + "'";
		}

		// The row count is the number of children of any type, while the loops that build row
		// content use only VariableNode children. The count and the content agree only when every
		// child is a VariableNode.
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
