/*
 * Generates two things for a filter panel node placed under a grid in a web panel designer: the
 * form markup, and the event and subroutine source that let an end user add, choose and remove
 * filter rows at runtime. The number of rows equals the node's child count. Each row holds a combo
 * variable whose value is the 1-based position of a VariableNode child (0 meaning none), a delete
 * action, and per-row copies of the child variables. Runtime state lives in two generated numeric
 * variables: EnabledFilters, the count of visible rows, and SelectedOption, a scratch value. The
 * Add, AddSavedAdvancedFilter, delete and combo-click code change that state and then run
 * ShowEnabledFilters, which rebuilds the combos, the row visibility and which per-row variable is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Statically declared controls, events, subroutines and variables, named through the
	// {InternalName} patterns. Per-row members depend on the number of children, so they are not
	// listed here. These are the row tables, delete actions, combo variables, and delete and click
	// events, and GetDynamicControls, GetDynamicVariables and GetDynamicMethods supply them.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.OnlyInternal, "{InternalName}_ContainerGroup", true)]
	[ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.OnlyInternal, "{InternalName}_ContainerTable", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.OnlyInternal, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.OnlyInternal, "{InternalName}_HeaderTextblock", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyInternal, "'E_{InternalName}_ToggleSection'", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.OnlyInternal, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.OnlyInternal, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.OnlyInternal, "{InternalName}_AddAction", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyInternal, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyInternal, "'E_{InternalName}_AddSavedFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyInternal, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.OnlyInternal, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.OnlyInternal, "{InternalName}_EnabledFilters", true)]
	internal class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Caption of the group or the collapsible header. GetDefaultValue maps this property name
		// to the AdvancedFiltersTitle designer setting.
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public string Title
		{
			get
			{
				return base.GetPropertyValue<string>("Title");
			}
			set
			{
				base.SetPropertyValue("Title", value);
			}
		}

		// Text of the textblock shown while no row is enabled. A null or empty value removes that
		// textblock from the form and its visibility lines from ShowEnabledFilters, through
		// HasEmptyStateText.
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public string EmptyStateText
		{
			get
			{
				return base.GetPropertyValue<string>("EmptyStateText");
			}
			set
			{
				base.SetPropertyValue("EmptyStateText", value);
			}
		}

		// Maps the two text properties to their designer-setting defaults. Returns true only when
		// a non-null value was found, so an unknown property name, or a setting that is null,
		// yields false with value set to null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Title")
			{
				value = ((WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
			}
			else if (propertyName == "EmptyStateText")
			{
				value = ((WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
			}
			else
			{
				value = null;
			}

			return value != null;
		}

		// Adds a warning and fails validation when the web panel lacks the smooth UX, or when the
		// parent grid is an SDT grid. The first failing check returns at once, so at most one
		// message is added per call.
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
			if (!webFormNode.HasSmoothUX())
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			if (base.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		// Declares one combo variable per row. For three children it yields the ids FilterOption_1
		// to FilterOption_3, named {InternalName}_FilterOption1 to {InternalName}_FilterOption3.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> result = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.OnlyInternal, GetVariableNamePatternForFilterOption(i), true));
			}
			return result;
		}

		// Lazy iterator that yields nothing when there are no children. Otherwise it yields the
		// two numeric state variables, then one numeric combo variable per row, in that order,
		// each a fresh instance bound to the given variables part.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (base.Children.Count <= 0)
			{
				yield break;
			}

			Variable variable = new Variable(varPart);
			variable.Type = eDBType.NUMERIC;
			yield return new FormVariable(variable, "EnabledFilters");

			variable = new Variable(varPart);
			variable.Type = eDBType.NUMERIC;
			yield return new FormVariable(variable, "SelectedOption");

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.NUMERIC;
				// Each row's combo variable gets ControlType 0 before it is yielded.
				variable.SetPropertyValue("ControlType", 0);
				yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
			}
		}

		// Adds two events per row: the user event 'E_{InternalName}_DeleteRow{i}' and the Click
		// event of that row's combo variable. For n rows the collection holds 2n entries, with the
		// delete event before the click event for each row.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> result = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyInternal, GetEventNamePatternForDeleteEvent(i), true));
				result.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyInternal, GetEventNamePatternForClickEvent(i), true));
			}
			return result;
		}

		// Resolves a dynamic event id by scanning rows 1 to n. A delete id gets row-specific
		// shifting code, while every click id gets the same body. Ids that match no row go to the
		// base implementation.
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

		// The dynamic events declared by this node take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method, so user-written parameters are not kept.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Emits refresh code that first resets every main filter variable, then, for each row,
		// copies the chosen option's row copy into that option's main variable. Example: if row
		// 2's combo holds 3, the Case for value 3 assigns the third VariableNode's row-2 copy to
		// that node's main variable. A combo holding 0 matches no Case, so that row contributes no
		// filter.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] variableNodeArray = base.GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode variableNode in variableNodeArray)
			{
				// Variables based on Boolean are reset to False rather than emptied. A variable
				// with no BasedOn falls into the SetEmpty branch.
				if (variableNode.BasedOn != null && variableNode.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine("&" + variableNode.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + variableNode.GetEffectiveVariableName() + ".SetEmpty()");
				}
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < variableNodeArray.Length; j++)
				{
					VariableNode variableNode = variableNodeArray[j];
					// Combo values are 1-based positions in the VariableNode array, hence j + 1.
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + variableNode.GetEffectiveVariableName() + " = &" + variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits code that runs before saved grid state is loaded, and nothing when there are no
		// children. Otherwise it sets EnabledFilters to 0 and runs ShowEnabledFilters, which hides
		// every row so that saved filters are re-added from scratch.
		internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
		{
			if (GetOptionalFilterCount() <= 0)
			{
				return;
			}

			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
			sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

			WebPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				// Any start state other than Open collapses the section here, including
				// OpenIfFiltersApplied. AddSavedAdvancedFilter reopens the section for
				// OpenIfFiltersApplied once a saved filter is added.
				if (settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
					sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
				}
			}
		}

		// Emits code that runs after saved grid state is loaded. For each VariableNode whose main
		// variable is not empty, it sets SelectedOption to that node's 1-based position and calls
		// AddSavedAdvancedFilter to open a row for it. Example: with nodes A, B and C where only C
		// is set, one row opens whose combo holds 3 and whose C copy takes C's value.
		internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] variableNodeArray = base.GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < variableNodeArray.Length; i++)
			{
				sb.AppendLine("If not &" + variableNodeArray[i].GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Builds the ShowEnabledFilters body, or returns null when there are no children. The
		// combos are rebuilt first because the visibility Cases that follow test their values.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			VariableNode[] optionalFilterVariableNodeArray = base.GetChildrenByType<VariableNode>().ToArray();
			if (GetOptionalFilterCount() > 0)
			{
				StringBuilder sb = new StringBuilder();
				AppendFilterOptionVariableInitialization(sb, optionalFilterVariableNodeArray);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, optionalFilterVariableNodeArray);
				return sb.ToString();
			}
			return null;
		}

		// For each row, saves the combo value in SelectedOption, clears and refills the combo,
		// then restores the saved value. Rows after the first list only options not chosen in an
		// earlier row, and a saved value already taken by an earlier row becomes 0. Example: row 1
		// holds 2 and row 2 held 2, so row 2's combo omits option 2 and row 2 is reset to 0.
		// SelectedOption is overwritten here as scratch.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOptionVariable = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOptionVariable);
				sb.AppendLine("&" + filterOptionVariable + ".Clear()");
				// Item 0 is the empty choice. No later Case matches 0, so a row with this value
				// shows no filter variable.
				sb.AppendLine("&" + filterOptionVariable + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				// Only offer options that are not selected in a previous row
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					if (i == 1)
					{
						sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionVariable, j + 1, optionalFilters[j].Description));
					}
					else
					{
						// Example for row 3 and option 2: "If &..._FilterOption1 <> 2 and
						// &..._FilterOption2 <> 2".
						string[] conditions = new string[i - 1];
						for (int k = 1; k < i; k++)
						{
							conditions[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", conditions));
						sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionVariable, j + 1, optionalFilters[j].Description));
						sb.AppendLine("EndIf");
					}
				}

				// The first row has no earlier rows to conflict with, so its saved value is
				// restored without a condition.
				if (i == 1)
				{
					sb.AppendLine("&" + filterOptionVariable + " = &" + GetVariableNameFromId("SelectedOption"));
				}
				else
				{
					string[] conditions = new string[i - 1];
					for (int k = 1; k < i; k++)
					{
						conditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", conditions));
					sb.AppendLine("&" + filterOptionVariable + " = &" + GetVariableNameFromId("SelectedOption"));
					sb.AppendLine("Else");
					sb.AppendLine("&" + filterOptionVariable + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each possible EnabledFilters value k from 0 to n. In the Case for k,
		// rows 1 to k are visible and the rest hidden, the empty-state text shows only for k = 0,
		// and the add action hides once k equals n. Example with n = 3 and k = 2: rows 1 and 2 are
		// True, row 3 is False and the add action is True. Visibility is written with
		// bool.ToString, which gives True or False.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (int enabledFilters = 0; enabledFilters <= GetOptionalFilterCount(); enabledFilters++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), enabledFilters));

				if (HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (enabledFilters == 0).ToString()));
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), (i <= enabledFilters).ToString()));
				}

				sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != enabledFilters).ToString()));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, hides that row's copy of every variable, then shows the copy whose
		// position matches the row's combo value. Dynamic combo or list items are reloaded just
		// before that copy is shown. A combo value of 0 matches no Case, so the row then shows
		// only its combo and delete action.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int selectedFilterOption = 1; selectedFilterOption <= GetOptionalFilterCount(); selectedFilterOption++)
			{
				foreach (VariableNode var in optionalFilters)
				{
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(selectedFilterOption)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode var = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(selectedFilterOption)), j + 1));
					AppendRefreshFilterDynamicContent(var, selectedFilterOption, sb);
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(selectedFilterOption)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Reloads the items of a row's copy when the variable's control info is a dynamic combo
		// box or list box; a missing control info or any other type emits nothing. The row's
		// current value is parked in the main variable while the list is cleared and restored at
		// the end, so the main variable is overwritten with it.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return;
			}
			if (controlInfo.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
			{
				return;
			}

			string optionalFilterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalFilterVariable);
			sb.AppendLine("&" + optionalFilterVariable + ".Clear()");

			if (controlInfo.EmptyItem)
			{
				// The empty item uses the variable's null value as its key and shows the
				// configured empty-item text.
				sb.AppendLine("&" + optionalFilterVariable + ".AddItem(nullvalue(&" + optionalFilterVariable + "), \"" + controlInfo.EmptyItemText + "\")");
			}

			ATT.DataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
			if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute valuesAttribute = controlInfo.ItemValues.GetTypedObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descriptionsAttribute = controlInfo.ItemDescriptions.GetTypedObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");
				// Sorting orders by the description attribute.
				if (controlInfo.SortDescriptions)
				{
					sb.AppendLine("order " + descriptionsAttribute.Name);
				}

				if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
				{
					// Conditions are split on semicolons, trimmed and stripped of blanks, and each
					// becomes a where line. Example: "A > 1; ;B = 2" gives "where A > 1" and
					// "where B = 2".
					foreach (string condition in controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine("where " + condition);
					}
				}

				// Non-string descriptions are converted with ToString so that the item text is a
				// string.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAttribute.Type))
				{
					sb.AppendLine("&" + optionalFilterVariable + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + optionalFilterVariable + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)controlInfo.DataProvider.GetKBObject(base.FormDesignerPart.Model);
				// The loop iterates an SDT item variable, owned by the control info node, over the
				// data provider's output.
				string sdtItemVariable = controlInfo.GetVariableNameFromId("DataProviderSdtItem");
				Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				// The description field is found among the output SDT's top-level items by a
				// case-insensitive name match. Its type only decides whether ToString is appended
				// below.
				SDTItem descriptionItem = (SDTItem)outputSdt.SDTStructure.Root.Items.Cast<IStructureItem>().FirstOrDefault(item => item.Name.ToLower() == controlInfo.DataProviderItemDescriptions.ToLower());

				if (controlInfo.Parameters != null && controlInfo.Parameters.Data != null)
				{
					// The parameter text is trimmed and placed between the parentheses as it
					// stands.
					sb.AppendLine("For &" + sdtItemVariable + " in " + dataProvider.Name + "(" + controlInfo.Parameters.Data.Trim() + ")");
				}
				else
				{
					sb.AppendLine("For &" + sdtItemVariable + " in " + dataProvider.Name + "()");
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
				{
					sb.AppendLine("&" + optionalFilterVariable + ".AddItem(&" + sdtItemVariable + "." + controlInfo.DataProviderItemValues + ",&" + sdtItemVariable + "." + controlInfo.DataProviderItemDescriptions + ")");
				}
				else
				{
					sb.AppendLine("&" + optionalFilterVariable + ".AddItem(&" + sdtItemVariable + "." + controlInfo.DataProviderItemValues + ",&" + sdtItemVariable + "." + controlInfo.DataProviderItemDescriptions + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}

			// Restores the row's saved value once the items have been reloaded.
			sb.AppendLine("&" + optionalFilterVariable + " = &" + var.GetEffectiveVariableName());
		}

		// Builds the Add event, or returns null when there are no children. When EnabledFilters is
		// some k below n, it becomes k + 1 and the newly revealed row k + 1 is reset: its combo
		// goes to 0 and every copy is emptied or set to False. Example with n = 2 and k = 1:
		// EnabledFilters becomes 2 and row 2 is cleared. Any value at or above n is clamped to n,
		// then ShowEnabledFilters refreshes the display.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (GetOptionalFilterCount() <= 0)
			{
				return null;
			}

			int optionalFilterCount = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do Case");
			for (int enabledFilters = 0; enabledFilters < optionalFilterCount; enabledFilters++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), enabledFilters));
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), enabledFilters + 1));
				sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(enabledFilters + 1))));

				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					if (var.BasedOn != null && var.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(enabledFilters + 1))));
						continue;
					}

					sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(enabledFilters + 1))));
				}
			}
			sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Builds the subroutine that opens one row for a saved filter. It works like the Add
		// event, but the new row's combo takes SelectedOption. Through the inner Case, only the
		// selected node's row copy receives that node's main variable value. The caller must set
		// SelectedOption first, as AppendAfterLoadGridStateInitializationCode does.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			int optionalFilterCount = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			// With OpenIfFiltersApplied, adding any saved filter expands the section that the
			// before-load code collapsed.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenIfFiltersApplied)
			{
				sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
				sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
			}

			sb.AppendLine("Do Case");
			for (int i = 0; i < optionalFilterCount; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));

				// Every copy in the new row is cleared first, so no value from an earlier use of
				// that row survives.
				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					if (var.BasedOn != null && var.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
						continue;
					}

					sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
				}

				// j follows the same 1-based option numbering as the combos.
				int j = 1;
				sb.AppendLine("Do Case");
				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), j));
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
					j++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine("EndCase");

			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Builds the delete event for one row: EnabledFilters drops by one, the rows after the
		// deleted one move up, and the last row is cleared. Example with n = 3, deleting row 1:
		// row 1 takes row 2, row 2 takes row 3, and row 3 is reset. Deleting row n skips the shift
		// and only clears row n. The copies run in ascending order, so each source row is read
		// before it is overwritten.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

			int optionalFilterCount = GetOptionalFilterCount();

			for (int index = row; index < optionalFilterCount; index++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(index)), this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(index + 1))));
				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(index)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(index + 1))));
				}
			}

			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));

			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				if (var.BasedOn != null && var.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
					continue;
				}

				sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
			}

			// After the display is rebuilt, the parent grid appends its own code for a filter
			// change.
			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

			base.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// A combo change only re-runs ShowEnabledFilters. That shows the matching variable and
		// removes the new choice from the combos of later rows.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
		}

		// Builds the header click event, which toggles the inner table and swaps the header
		// between its open and closed classes. Returns null when collapsible filters are off.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
				sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
				sb.AppendLine("Else");
				sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
				sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			return null;
		}

		// Builds the web form markup, or an empty string when there are no children. It emits a
		// titled group containing the inner table, an optional empty-state row, one row per filter
		// and the add row. The collapsible header is emitted only by GetAbstractWebForm.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() <= 0)
			{
				return string.Empty;
			}

			WebPanelDesignerSettings settings = ((WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());

			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

			if (HasEmptyStateText())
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

		// Each row is its own nested table named after the row's dynamic control, so one Visible
		// assignment shows or hides the whole row. The delete action is an image when an image is
		// configured, otherwise a button, and either one raises the row's delete event.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> deleteActionProps = new Dictionary<string, object>();
				deleteActionProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, deleteActionProps));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());

			Dictionary<string, object> comboProps = new Dictionary<string, object>();
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, comboProps));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

			// Every VariableNode child gets a cell holding its copy for this row, with the label
			// suppressed and any dynamic control type converted.
			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}

		// The add action is an image when one is configured, otherwise a button, and either one
		// raises the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> buttonProps = new Dictionary<string, object>();
				buttonProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, buttonProps));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}

		// Declares two controls per row, the row table and its delete action, under the same ids
		// the form builders use.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controlList = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				controlList.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.OnlyInternal, GetControlNamePatternForFilterRow(i), true));
				controlList.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.OnlyInternal, GetControlNamePatternForDeleteAction(i), true));
			}
			return controlList;
		}

		// Builds the abstract layout, or an empty string when there are no children. With
		// collapsible filters on, a container table holds a header section whose textblock raises
		// ToggleSection, above a row with the content. Otherwise the content sits in a titled
		// group. The header starts with the open classes, and the before-load code switches it to
		// the closed ones when the start state requires.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() <= 0)
			{
				return string.Empty;
			}

			WebPanelDesignerSettings settings = ((WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());

			StringBuilder sb = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> headerProps = new Dictionary<string, object>();
				headerProps["Event"] = this.GetEventNameFromId("ToggleSection");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, headerProps));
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
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
				AppendAdvancedFiltersContent(settings, sb);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
			}

			return sb.ToString();
		}

		// Content shared by both abstract layouts: the GroupInnerTable that ToggleSection and the
		// start-state code show or hide. It holds the optional empty-state row, one row per filter
		// and the add row.
		private void AppendAdvancedFiltersContent(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

			if (HasEmptyStateText())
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

		// Same structure as AppendHTMLFormForFilterRow, with two differences. The image carries
		// its event, alt text and title as properties, and the combo is emitted with its label
		// hidden and an empty caption.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> deleteActionProps = new Dictionary<string, object>();
				deleteActionProps["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				deleteActionProps["alt"] = settings.RemoveFilterActionAlternateText;
				deleteActionProps["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), deleteActionProps));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> comboProps = new Dictionary<string, object>();
			comboProps["labelPosition"] = "None";
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, comboProps));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// AbstractForm does not contemplate some defined ControlTypes. If such a ControlType is used,
		// that control won't be displayed in the Advanced Filters abstract form.
		// Transform all dynamic control types to static, and remove properties that depend on those ControlTypes.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			// Called for each row variable in both the web form and the abstract form. The stored
			// ControlType value must unbox as int for the comparisons below.
			if (varProps.ContainsKey("ControlType"))
			{
				bool transformed = false;
				// Transform Date variable control from DynamicDate to DATETIME
				if ((int)varProps["ControlType"] == (int)Jalnora.Genexus.Common.CustomTypes.ControlType.DynamicDate)
				{
					transformed = true;
					varProps["ControlType"] = (int)Jalnora.Genexus.Common.CustomTypes.ControlType.DateTime;
				}
				// Transform Slider variable control from DynamicSlider to Slider
				if ((int)varProps["ControlType"] == (int)Jalnora.Genexus.Common.CustomTypes.ControlType.DynamicSlider)
				{
					transformed = true;
					varProps["ControlType"] = (int)Jalnora.Genexus.Common.CustomTypes.ControlType.Slider;
				}

				// Only a converted control loses its data-source keys; unconverted types keep all
				// their properties.
				if (transformed)
				{
					var toDelete = new List<string> { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy","FilterOperator","ControlSortDescription"};
					// The matching keys are copied to an array first, because removing entries
					// while enumerating the dictionary's keys would throw.
					foreach (var k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(k);
					}
				}
			}
		}

		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> buttonProps = new Dictionary<string, object>();
				buttonProps["alt"] = settings.AddFilterActionAlternateText;
				buttonProps["title"] = settings.AddFilterActionTooltip;
				buttonProps["eventGX"] = this.GetEventNameFromId("Add");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), buttonProps));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// Theme class names for the collapsed and expanded header. Every caller that sets the
		// section class also sets the textblock class of the same state.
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

		// Both form builders and ShowEnabledFilters use this gate, so visibility code targets the
		// empty-state textblock only when that textblock was emitted.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		// Dynamic ids put an underscore before the row number, while name patterns do not. Doubled
		// braces in the format produce a literal {InternalName}. Example with i = 2:
		// "AdvancedFilterRow_2" and "{InternalName}_AdvancedFilterRow2".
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

		// The click pattern names the Click event of row i's combo variable.
		private string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		// The delete pattern is quoted, which names a user event.
		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// The number of filter rows equals the count of child nodes. Every row loop here, and
		// every n in the generated Cases, uses this value.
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
