/*
 * Builds the advanced filter panel that sits inside a grid in the web panel designer. The panel
 * has one row per child filter variable. Each row has a delete action, a combo that picks which
 * filter it shows, and its own row copy of every filter variable. The node declares its runtime
 * variables, controls and events for each row, writes both an HTML form and a responsive layout
 * form, and returns the event and subroutine code as text. At runtime, &EnabledFilters counts the
 * visible rows, FilterOption i holds the 1-based index of the filter chosen in row i (0 for none),
 * and &SelectedOption is scratch space. Most generated events end with ShowEnabledFilters, which
 * rebuilds the combos and visibility from that state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the fixed variables, controls and subroutines that all rows share; the row-specific
	// ones come from GetDynamicVariables, GetDynamicMethods and GetDynamicControls, and GetMethod
	// and GetVariables match their ids back. Validation needs a Smooth UX web form and an
	// enclosing grid that is not an SDT grid.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]

	[ControlDef("GroupInnerTable", ControlType_Enum.HorizontalAlignment, ControlVisibilityType_Enum.NotAccessibleFromEvents, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("Group", ControlType_Enum.HorizontalAlignment, ControlVisibilityType_Enum.NotAccessibleFromEvents, "{InternalName}_ContainerGroup", true)]
	[ControlDef("ContainerTable", ControlType_Enum.HorizontalAlignment, ControlVisibilityType_Enum.NotAccessibleFromEvents, "{InternalName}_ContainerTable", true)]
	[ControlDef("HeaderSection", ControlType_Enum.HorizontalAlignment, ControlVisibilityType_Enum.NotAccessibleFromEvents, "{InternalName}_HeaderSection", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.HorizontalAlignment, ControlVisibilityType_Enum.NotAccessibleFromEvents, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("AddAction", ControlType_Enum.HorizontalAlignment, ControlVisibilityType_Enum.NotAccessibleFromEvents, "{InternalName}_AddAction", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.HorizontalAlignment, ControlVisibilityType_Enum.NotAccessibleFromEvents, "{InternalName}_HeaderTextblock", true)]

	[VariableDef("SelectedOption", VariableVisibilityType_Enum.NotAccessibleFromEvents, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.NotAccessibleFromEvents, "{InternalName}_EnabledFilters", true)]

	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
	internal class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// ControlType property values. Each FilterOption variable is made a plain combo, and
		// TransformDynamicControlInfoToStatic maps the two dynamic types to their static
		// counterparts, 4 to 0 and 7 to 6.
		private const int ComboBoxControlType = 0;
		private const int DynamicComboBoxControlType = 4;
		private const int HTMLListBoxControlType = 6;
		private const int DynamicListBoxControlType = 7;

		// Caption of the group in both forms and text of the collapsible header; when it is unset,
		// GetDefaultValue supplies the designer setting.
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinitionAttribute]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		// Text shown while no filter rows are enabled; when it is null or empty, HasEmptyStateText
		// is false and neither the textblock nor its visibility code is generated.
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { this.SetPropertyValue("EmptyStateText", value); }
		}

		// Takes the defaults for Title and EmptyStateText from the web panel designer settings and
		// returns true only when that setting is non-null, so a null setting leaves the property
		// without a default. Any other property name gives false with value null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					value = ((FormDesignerPart)(base.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>()
						.AdvancedFiltersTitle;
					return value != null;
				case "EmptyStateText":
					value = ((FormDesignerPart)(base.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>()
						.AdvancedFiltersEmptyStateText;
					return value != null;
			}

			value = null;
			return false;
		}

		// Stops at the first failing check and reports one error positioned on this node. The form
		// must use Smooth UX, and then the enclosing grid must not be an SDT grid.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!(((FormDesignerPart)(this.FormDesignerPart)).RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		// Declares one FilterOption variable per row, numbered from 1. With three children the ids
		// are FilterOption_1 to FilterOption_3 and the name patterns are
		// {InternalName}_FilterOption1 to 3.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			var result = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				result.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i),
					VariableVisibilityType_Enum.NotAccessibleFromEvents,
					GetVariableNamePatternForFilterOption(i), true));
			}

			return result;
		}

		// Creates the real variables behind the declared ids, all of them integers, and only when
		// the node has children. EnabledFilters and SelectedOption come first, then one
		// combo-typed FilterOption per row whose value is the 1-based index of the chosen filter.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Children.Count > 0)
			{
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.INT;

				yield return new FormVariable(variable, "EnabledFilters");

				variable = new Variable(varPart);
				variable.Type = eDBType.INT;

				yield return new FormVariable(variable, "SelectedOption");

				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					variable = new Variable(varPart);
					variable.Type = eDBType.INT;
					variable.SetPropertyValue("ControlType", ComboBoxControlType);

					yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Declares two events per row: a delete event named 'E_{InternalName}_DeleteRow{i}', and
		// the Click event of that row's FilterOption combo.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			var result = new Collection<MethodDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				result.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i),
					MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
					GetEventNamePatternForDeleteEvent(i), true));
				result.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i),
					MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
					GetEventNamePatternForClickEvent(i), true));
			}

			return result;
		}

		// Resolves row event ids by scanning rows 1 to N. A delete id returns code that removes
		// that row, a click id returns the shared ShowEnabledFilters call, and any other id is
		// passed to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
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

		// No method of this node takes parameters, and KeepUserParameters returns false, so
		// user-edited parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Writes refresh code in two stages. First every filter variable is reset, to False when
		// it is based on a Boolean and with SetEmpty otherwise. Then, for each row, a Do Case
		// copies that row's copy into the filter variable its FilterOption selects. Because the
		// reset comes first, a filter that no row selects is left empty. Example with filters A
		// and B: row 1 set to 2 emits a case for value 2 that assigns B from B's row-1 copy.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			KBModel model = ((FormDesignerPart)(base.FormDesignerPart)).Model;
			VariableNode[] variables = GetChildrenByType<VariableNode>().ToArray();

			foreach (VariableNode optionalFilter in variables)
			{
				// BasedOn is null-checked here, so a variable without a base gets SetEmpty instead
				// of False.
				if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(model) == eDBType.Boolean)
				{
					sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + ".SetEmpty()");
				}
			}

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");

				for (int j = 0; j < variables.Length; j++)
				{
					VariableNode filterVariable = variables[j];

					// Case values are 1-based positions in the order of the child VariableNodes,
					// which is the same numbering AppendFilterOptionVariableInitialization uses
					// for combo items.
					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (j + 1));
					sb.AppendLine("&" + filterVariable.GetEffectiveVariableName() + " = &" + filterVariable.GetVariableNameFromId(filterVariable.GetVariableInternalIdForOptionalFilter(i)));
				}

				sb.AppendLine("EndCase");
			}
		}

		// Code placed before the saved grid state is loaded. With at least one row, it starts with
		// zero enabled rows and runs ShowEnabledFilters to hide them all. When collapsible filters
		// are generated and the start state is not Open, it also hides the inner table and
		// switches the header to the closed classes, so the section starts collapsed.
		internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
		{
			if (GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

				var settings = ((FormDesignerPart)(base.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();

				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
				}
			}
		}

		// Code placed after the saved state is loaded. Each filter variable that came back
		// non-empty is added again as a new row by setting SelectedOption to its 1-based position
		// and running AddSavedAdvancedFilter. With filters A, B and C where only A and C hold
		// values, rows 1 and 2 end up showing A and C.
		internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] variables = GetChildrenByType<VariableNode>().ToArray();

			for (int i = 0; i < variables.Length; i++)
			{
				sb.AppendLine("If not &" + variables[i].GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = " + (i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Body of the ShowEnabledFilters subroutine; it is null when there are no rows. The order
		// matters: combos are rebuilt first so their values are final, then row visibility follows
		// &EnabledFilters, then each row shows only the variable its combo selects.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			VariableNode[] variables;
			StringBuilder sb;

			if (GetOptionalFilterCount() > 0)
			{
				variables = GetChildrenByType<VariableNode>().ToArray();

				sb = new StringBuilder();

				AppendFilterOptionVariableInitialization(sb, variables);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, variables);

				return sb.ToString();
			}

			return null;
		}

		// For each row i, this saves the current choice in &SelectedOption, rebuilds the combo
		// with item 0 (the empty-item text) plus one item per filter, and then restores the
		// choice. Rows after the first list only the filters that no earlier row has chosen. Such
		// a row is reset to 0 if an earlier row already holds its choice. Example with three
		// filters and row 1 on 2: row 2 offers 0, 1 and 3, and a row 2 value of 2 becomes 0.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)(base.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				string filterOptionName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOptionName);
				sb.AppendLine("&" + filterOptionName + ".Clear()");
				sb.AppendLine("&" + filterOptionName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// Row 1 lists every filter. Later rows wrap each AddItem in an If that
					// excludes the values picked in rows 1 to i-1; row 3 checks, before item 2,
					// that FilterOption1 and FilterOption2 are both not 2.
					if (i != 1)
					{
						string[] optionConditions = new string[i - 1];

						for (int k = 1; k < i; k++)
						{
							optionConditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> " + (j + 1);
						}

						sb.AppendLine("If " + string.Join(" and ", optionConditions));
					}

					sb.AppendLine("&" + filterOptionName +
						".AddItem(" +
						(j + 1) +
						", " +
						"\"" + optionalFilters[j].Description + "\"" + ")");

					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				// Row 1 has no earlier rows to clash with, so its choice is always restored as it
				// was.
				if (i == 1)
				{
					sb.AppendLine("&" + filterOptionName + " = &" + GetVariableNameFromId("SelectedOption"));
				}
				else
				{
					string[] conditions = new string[i - 1];

					for (int k = 1; k < i; k++)
					{
						conditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}

					sb.AppendLine("If " + string.Join(" and ", conditions));
					sb.AppendLine("&" + filterOptionName + " = &" + GetVariableNameFromId("SelectedOption"));
					sb.AppendLine("Else");
					sb.AppendLine("&" + filterOptionName + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Writes one Case for each possible count c, from 0 to N, of enabled rows. For a given c,
		// rows 1 to c are visible, the empty-state text is visible only when c is 0, and the add
		// action is visible only while c is below N. Example with N=2 and c=1: row 1 True, row 2
		// False, add action True. The C# bools print as True or False.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");

			for (int visibleFiltersCount = 0; visibleFiltersCount <= this.GetOptionalFilterCount(); visibleFiltersCount++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + visibleFiltersCount);

				if (HasEmptyStateText())
				{
					sb.AppendLine(GetControlNameFromId("EmptyStateTextblock") + ".Visible = " +
						(visibleFiltersCount == 0));
				}

				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(GetControlNameFromId(GetControlInternalIdForFilterRow(i)) +
						".Visible = " + (i <= visibleFiltersCount));
				}

				sb.AppendLine(GetControlNameFromId("AddAction") + ".Visible = " + (GetOptionalFilterCount() != visibleFiltersCount));
			}

			sb.AppendLine("EndCase");
		}

		// For each row, hides every row copy, then uses a Do Case on the row's FilterOption to
		// reload dynamic items and show the copy of the selected filter. An option of 0 matches no
		// case, so the row shows only its combo and its delete action.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode variable in optionalFilters)
				{
					sb.AppendLine("&" + variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					var filterVariable = optionalFilters[j];

					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (j + 1));
					AppendRefreshFilterDynamicContent(filterVariable, i, sb);
					sb.AppendLine("&" + filterVariable.GetVariableNameFromId(filterVariable.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}

				sb.AppendLine("EndCase");
			}
		}

		// Reloads the items of a dynamic combo or dynamic list box for one row's copy. Other
		// control types, and variables without a ControlInfoNode, get nothing. The row's value is
		// parked in the filter variable before Clear and written back at the end, so the selection
		// survives the reload; the filter variable is left holding the row's value.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode info = var.GetChildByType<ControlInfoNode>();

			if (info == null)
			{
				return;
			}

			if (info.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox &&
				info.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
			{
				return;
			}

			KBModel model = ((FormDesignerPart)(base.FormDesignerPart)).Model;
			string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);

			//Remove existing items
			sb.AppendLine("&" + filterVariableName + ".Clear()");

			if (info.EmptyItem)
			{
				// The empty item's value is the nullvalue of the row variable, so it has the
				// variable's own type.
				sb.AppendLine("&" + filterVariableName + ".AddItem(nullvalue(&" + filterVariableName + "), \"" + info.EmptyItemText + "\")");
			}

			ATT.DataSourceFrom_Enum dataSourceFrom = info.DataSourceFrom;

			// For an attribute source, emits a For Each that is ordered by the description
			// attribute when SortDescriptions is set, with one where line per condition separated
			// by semicolons. Example: 'A > 1; ;B = 2' gives 'where A > 1' and 'where B = 2', and
			// the blank entry is dropped.
			if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute valuesAttribute = info.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descriptionsAttribute = info.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");

				if (info.SortDescriptions)
				{
					sb.AppendLine("order " + descriptionsAttribute.Name);
				}

				if (info.Conditions != null && info.Conditions.Data != null)
				{
					IEnumerable<string> conditions = info.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));

					foreach (string condition in conditions)
					{
						sb.AppendLine("where " + condition);
					}
				}

				// Description attributes that are not of a string type get .ToString(), so the
				// item description is text.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAttribute.Type))
				{
					sb.AppendLine("&" + filterVariableName + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariableName + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)((Jalnora.Architecture.Common.Objects.KBObjectReference)info.DataProvider).GetKBObject(
					model);
				string dataProviderSdtItem = info.GetVariableNameFromId("DataProviderSdtItem");
				Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				SDTItem sdtItem = (SDTItem)outputSdt.SDTStructure.Root.Items.FirstOrDefault(item => item.Name.ToLower() == info.DataProviderItemDescriptions.ToLower());

				if (info.Parameters != null && info.Parameters.Data != null)
				{
					sb.AppendLine("For &" + dataProviderSdtItem + " in " + dataProvider.Name + "(" + info.Parameters.Data.Trim() + ")");
				}
				else
				{
					sb.AppendLine("For &" + dataProviderSdtItem + " in " + dataProvider.Name + "()");
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtItem.Type))
				{
					sb.AppendLine("&" + filterVariableName + ".AddItem(&" + dataProviderSdtItem + "." + info.DataProviderItemValues +
						",&" + dataProviderSdtItem + "." + info.DataProviderItemDescriptions + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariableName + ".AddItem(&" + dataProviderSdtItem + "." + info.DataProviderItemValues +
						",&" + dataProviderSdtItem + "." + info.DataProviderItemDescriptions + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}

			sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
		}

		// Body of the Add event; it is null when there are no rows. Each Case for a count i below
		// N enables row i+1, sets its combo to 0 and clears all of its row copies. The last Case
		// only clamps a count at or above N back to N. Example with N=3 and &EnabledFilters at 1:
		// the count becomes 2 and FilterOption2 becomes 0. ShowEnabledFilters then shows the new
		// row.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			int optionalFilterCount;
			StringBuilder sb;

			if (GetOptionalFilterCount() > 0)
			{
				KBModel model = ((FormDesignerPart)(base.FormDesignerPart)).Model;
				optionalFilterCount = GetOptionalFilterCount();
				sb = new StringBuilder();

				sb.AppendLine("Do Case");

				for (int i = 0; i < optionalFilterCount; i++)
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
					sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)) + " = 0");

					foreach (VariableNode optionalFilter in this.GetChildrenByType<VariableNode>())
					{
						if (optionalFilter.BasedOn.GeteDBType(model) == eDBType.Boolean)
						{
							sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(
								optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
						}
						else
						{
							sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(
								optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
						}
					}
				}

				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " +
					optionalFilterCount);
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " +
					optionalFilterCount);

				sb.AppendLine("EndCase");

				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

				return sb.ToString();
			}

			return null;
		}

		// Body of AddSavedAdvancedFilter, which runs once per non-empty filter after state load
		// with &SelectedOption already set. Like the Add event, it enables the next row and clears
		// that row's copies, but it sets the row's combo to &SelectedOption and copies that
		// filter's current value into the row's copy. When collapsible filters start
		// OpenIfFiltered, it first opens the section so the restored filter can be seen. Unlike
		// Add, it is generated even with no rows, and then only the clamp case remains.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)(base.FormDesignerPart)).
				GetSettingsProperties<WebPanelDesignerSettings>();

			KBModel model = ((FormDesignerPart)(base.FormDesignerPart)).Model;
			int optionalFilterCount = GetOptionalFilterCount();
			var sb = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenIfFiltered)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}

			sb.AppendLine("Do Case");

			for (int i = 0; i < optionalFilterCount; i++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)) + " = &" + GetVariableNameFromId("SelectedOption"));

				foreach (VariableNode optionalFilter in this.GetChildrenByType<VariableNode>())
				{
					if (optionalFilter.BasedOn.GeteDBType(model) == eDBType.Boolean)
					{
						sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
					}
					else
					{
						sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
					}
				}

				sb.AppendLine("Do Case");

				// j numbers the filters 1 to count in child order, matching the combo item values.
				int j = 1;

				foreach (VariableNode optionalFilter in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("SelectedOption") +  " = " + (j++));
					
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + optionalFilter.GetEffectiveVariableName());
				}
				sb.AppendLine("EndCase");
			}

			sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + optionalFilterCount);

			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + optionalFilterCount);

			sb.AppendLine("EndCase");

			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

			return sb.ToString();
		}

		// Code for deleting row 'row'. It decrements &EnabledFilters, then shifts every later row
		// up one place by copying the option and row copies of row i+1 into row i, then clears the
		// last row, N, so no stale value stays behind. Example with N=3, deleting row 1: row 1
		// takes row 2, row 2 takes row 3, and row 3 gets option 0 and empty copies. Last, it runs
		// ShowEnabledFilters and appends the parent grid's refresh call after the filter change.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			int optionalFilterCount;
			StringBuilder sb;

			KBModel model = ((FormDesignerPart)(base.FormDesignerPart)).Model;

			sb = new StringBuilder();

			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " -= 1");

			optionalFilterCount = GetOptionalFilterCount();

			for (int i = row; i < optionalFilterCount; i++)
			{
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)));

				foreach (VariableNode variable in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine("&" + variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)) + " = &" + variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1)));
				}
			}

			sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount)) + " = 0");

			foreach (VariableNode variable in GetChildrenByType<VariableNode>())
			{
				if (variable.BasedOn.GeteDBType(model) == eDBType.Boolean)
				{
					sb.AppendLine("&" + variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(optionalFilterCount)) + " = False");
				}
				else
				{
					sb.AppendLine("&" + variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(optionalFilterCount)) + ".SetEmpty()");
				}
			}

			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

			BaseGridNode parent = GetParent<BaseGridNode>();
			parent.AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// A change to a row's combo only rebuilds the combo lists and visibility; no grid refresh
		// is appended here.
		private string GenerateFilterOptionClickEvent()
		{
			return "Do " + GetEventNameFromId("ShowEnabledFilters");
		}

		// Body of ToggleSection, generated only when collapsible filters are on. It flips the
		// visibility of GroupInnerTable and swaps the header section and header textblock between
		// the Open and Closed theme classes.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (((FormDesignerPart)(base.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>()
				.GenerateCollapsibleAdvancedFilters)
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

			return null;
		}

		// HTML form: a group captioned with Title, holding GroupInnerTable with an optional
		// empty-state row, one row per filter row and a final add row. It returns an empty string
		// when there are no rows. Unlike GetAbstractWebForm, it never has a collapsible header.
		public string GetWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings;
			StringBuilder sb;

			if (GetOptionalFilterCount() > 0)
			{
				settings = ((FormDesignerPart)(base.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();
				sb = new StringBuilder();

				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(
						GetControlNameFromId("Group"),
						settings.AdvancedFilterGroupClass,
						Title
					)
				);

				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(
						GetControlNameFromId("GroupInnerTable"),
						null
					)
				);

				if (HasEmptyStateText())
				{
					sb.Append(
						Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow()
					);
					sb.Append(
						Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell()
					);

					sb.Append(
						Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(
							GetControlNameFromId("EmptyStateTextblock"),
							settings.AdvancedFiltersEmptyStateClass,
							EmptyStateText
						)
					);

					sb.Append(
						Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell()
					);
					sb.Append(
						Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow()
					);
				}

				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					this.AppendHTMLFormForFilterRow(sb, i, settings);
				}

				AppendHTMLFormForAddButtonRow(sb, settings);

				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.EndTable()
				);

				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.EndGroup()
				);

				return sb.ToString();
			}

			return string.Empty;
		}

		// One filter row: a nested table named for row i that holds the delete action, the row's
		// FilterOption combo, and one cell per filter variable's copy for row i. Every copy is
		// written out; ShowEnabledFilters decides at runtime which one is visible.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i,
			WebPanelDesignerSettings settings)
		{
			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow()
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell()
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(
					GetControlNameFromId(GetControlInternalIdForFilterRow(i)),
					settings.AdvancedFilterRowClass
				)
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow()
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell()
			);

			// Uses an image, wired to the row's delete event and given by the image's entity key,
			// when a remove image is configured; otherwise it uses a button with the configured
			// caption.
			if (settings.RemoveFilterActionImage != null)
			{
				var attribs1 = new Dictionary<string, object>();
				attribs1["alt"] = settings.RemoveFilterActionAlternateText;

				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.Image(
						GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
						settings.RemoveFilterActionClass,
						settings.RemoveFilterActionImage.EntityKey.ToString(),
						GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)),
						settings.RemoveFilterActionTooltip,
						attribs1
					)
				);
			}
			else
			{
				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.Button(
						GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
						settings.RemoveFilterActionClass,
						settings.RemoveFilterActionCaption,
						GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))
					)
				);
			}

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell()
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell()
			);

			var attribs = new Dictionary<string, object>();

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.Variable(
					GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
					settings.AdvancedFilterComboClass,
					null,
					attribs
				)
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell()
			);

			foreach (VariableNode filterVariable in this.GetChildrenByType<VariableNode>())
			{
				// Each copy takes the filter variable's own layout properties, with no label, and
				// with dynamic list types turned into static ones.
				var varProps = filterVariable.GetPropertiesForAttributesSectionVariable();

				filterVariable.AppendAbstractSpecificProperties(varProps);

				varProps["labelPosition"] = "None";

				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell()
				);

				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.Variable(
						filterVariable.GetVariableNameFromId(
							filterVariable.GetVariableInternalIdForOptionalFilter(i)),
						null,
						null,
						varProps
					)
				);

				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell()
				);
			}

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow()
			);
			
			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.EndTable()
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell()
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow()
			);

		}

		// Add row with an image or a button wired to the Add event, depending on whether an add
		// image is configured.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb,
			WebPanelDesignerSettings settings)
		{
			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow()
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell()
			);

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> attribs = new Dictionary<string, object>();
				attribs["alt"] = settings.AddFilterActionAlternateText;

				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.Image(
						GetControlNameFromId("AddAction"),
						settings.AddFilterActionClass,
						settings.AddFilterActionImage.EntityKey.ToString(),
						GetEventNameFromId("Add"),
						settings.AddFilterActionTooltip,
						attribs
					)
				);
			}
			else
			{
				sb.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.Button(
						GetControlNameFromId("AddAction"),
						settings.AddFilterActionClass,
						settings.AddFilterActionCaption,
						GetEventNameFromId("Add"),
						null
					)
				);
			}

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell()
			);

			sb.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow()
			);
		}

		// Per-row controls: the row table and the delete action, both declared as Table controls.
		// For row 2 these are AdvancedFilterRow_2, named {InternalName}_AdvancedFilterRow2, and
		// DeleteAction_2.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> result = new Collection<ControlDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				result.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i),
					ControlType_Enum.Table,
					ControlVisibilityType_Enum.NotAccessibleFromEvents,
					GetControlNamePatternForFilterRow(i), true));
				result.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i),
					ControlType_Enum.Table,
					ControlVisibilityType_Enum.NotAccessibleFromEvents,
					GetControlNamePatternForDeleteAction(i), true));
			}

			return result;
		}

		// Responsive layout form; it is empty when there are no rows. With collapsible filters,
		// the content sits under a ContainerTable whose first row is the HeaderSection, with a
		// HeaderTextblock that raises ToggleSection. The header is always written with the open
		// classes, and the closed state is applied by the code placed before the grid state is
		// loaded. Without collapsible filters, the content is wrapped in a captioned group.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings;
			StringBuilder sb;
			Dictionary<string, object> attribs;

			if (GetOptionalFilterCount() > 0)
			{
				settings = ((FormDesignerPart)(base.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();
				sb = new StringBuilder();

				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(
							null,
							GetControlNameFromId("ContainerTable"),
							null
						)
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(
							null,
							GetControlNameFromId("HeaderSection"),
							GetOpenHeaderSectionClass()
						)
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()
					);

					attribs = new Dictionary<string, object>();
					attribs["Event"] = GetEventNameFromId("ToggleSection");

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(
							GetControlNameFromId("HeaderTextblock"),
							GetOpenHeaderTextblockClass(),
							Title,
							attribs
						)
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()
					);

					AppendAdvancedFiltersContent(settings, sb);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow()
					);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable()
					);
				}
				else
				{
					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(
							GetControlNameFromId("Group"),
							settings.AdvancedFilterGroupClass,
							Title
						)
					);

					AppendAdvancedFiltersContent(settings, sb);

					sb.Append(
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup()
					);
				}

				return sb.ToString();
			}

			return string.Empty;
		}

		// Content shared by both layout variants: GroupInnerTable holding the optional empty-state
		// row, the filter rows and the add row. ToggleSection and the start-state code hide and
		// show this same GroupInnerTable.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(
					null,
					GetControlNameFromId("GroupInnerTable"),
					null
				)
			);

			if (HasEmptyStateText())
			{
				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow()
				);
				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()
				);

				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(
						GetControlNameFromId("EmptyStateTextblock"),
						settings.AdvancedFiltersEmptyStateClass,
						EmptyStateText
					)
				);

				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()
				);

				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow()
				);
			}

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				this.AppendAbstractFormForFilterRow(sb, i, settings);
			}

			AppendAbstractFormForAddButtonRow(sb, settings);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable()
			);
		}

		// Layout version of AppendHTMLFormForFilterRow. Here the image's event, alt text and
		// tooltip go through the attribute dictionary as eventGX, alt and title, and the combo is
		// given labelPosition None.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i,
			WebPanelDesignerSettings settings)
		{
			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow()
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(
					GetControlNameFromId(GetControlInternalIdForFilterRow(i)),
					settings.AdvancedFilterRowClass
				)
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow()
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()
			);

			if (settings.RemoveFilterActionImage != null)
			{
				var attribs1 = new Dictionary<string, object>();
				attribs1["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				attribs1["alt"] = settings.RemoveFilterActionAlternateText;
				attribs1["title"] = settings.RemoveFilterActionTooltip;

				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(
						GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
						settings.RemoveFilterActionClass,
						settings.RemoveFilterActionImage.EntityKey.ToString(),
						attribs1
					)
				);
			}
			else
			{
				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(
						GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
						settings.RemoveFilterActionClass,
						settings.RemoveFilterActionCaption,
						GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))
					)
				);
			}

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()
			);

			var attribs = new Dictionary<string, object>();
			attribs["labelPosition"] = "None";

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(
					GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
					settings.AdvancedFilterComboClass,
					string.Empty,
					null,
					attribs
				)
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()
			);

			foreach (VariableNode filterVariable in this.GetChildrenByType<VariableNode>())
			{
				var varProps = filterVariable.GetPropertiesForAttributesSectionVariable();

				filterVariable.AppendAbstractSpecificProperties(varProps);

				varProps["labelPosition"] = "None";

				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()
				);

				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(
						filterVariable.GetVariableNameFromId(
							filterVariable.GetVariableInternalIdForOptionalFilter(i)),
						null,
						string.Empty,
						null,
						varProps
					)
				);

				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()
				);
			}

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow()
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable()
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow()
			);
		}

		// Turns a dynamic combo (4) into a plain combo (0) and a dynamic list box (7) into an HTML
		// list box (6). When either change happens, it also removes the data source keys, so the
		// form carries no dynamic loading and the items come from the code written by
		// AppendRefreshFilterDynamicContent. A bag without a ControlType key is left unchanged.
		// The value must be a boxed int, or the cast throws.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool changed = false;
				if ((int)varProps["ControlType"] == DynamicComboBoxControlType)
				{
					changed = true;
					varProps["ControlType"] = ComboBoxControlType;
				}

				if ((int)varProps["ControlType"] == DynamicListBoxControlType)
				{
					changed = true;
					varProps["ControlType"] = HTMLListBoxControlType;
				}

				if (changed)
				{
					string[] toDelete = new string[] {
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
					// from a Dictionary while enumerating its Keys would throw.
					foreach (string s in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(s);
					}
				}
			}
		}


		// Layout add row; the image variant carries the Add event as eventGX, together with alt
		// and title.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb,
			WebPanelDesignerSettings settings)
		{
			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow()
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()
			);

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> attribs = new Dictionary<string, object>();
				attribs["alt"] = settings.AddFilterActionAlternateText;
				attribs["title"] = settings.AddFilterActionTooltip;
				attribs["eventGX"] = GetEventNameFromId("Add");

				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(
						GetControlNameFromId("AddAction"),
						settings.AddFilterActionClass,
						settings.AddFilterActionImage.EntityKey.ToString(),
						attribs
					)
				);
			}
			else
			{
				sb.Append(
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(
						GetControlNameFromId("AddAction"),
						settings.AddFilterActionClass,
						settings.AddFilterActionCaption,
						GetEventNameFromId("Add"),
						null
					)
				);
			}

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()
			);

			sb.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow()
			);
		}


		// Theme class names for the collapsed and expanded header. The layout, the start-state
		// code, AddSavedAdvancedFilter and ToggleSection all use them, so they must agree.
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
		
		// Both forms and the row visibility code test this, so the empty-state textblock and the
		// code that shows or hides it appear together or not at all.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		// Builds the id and name pattern for each row i. Doubled braces escape string.Format, so
		// row 2 gives '{InternalName}_AdvancedFilterRow2', keeping the same {InternalName} token
		// that the attribute-declared names use. Declaration in the GetDynamic methods and lookup
		// in GetMethod and GetVariables rely on these ids being identical.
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
			// Names the combo variable's own Click event; for row 2 this is
			// '&{InternalName}_FilterOption2.Click'.
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			// For row 3 this gives 'E_{InternalName}_DeleteRow3' in quotes, the same quoted style
			// as the attribute-declared events.
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}
		
		// Number of filter rows, equal to the node's child count; the row ids are numbered from 1
		// to this value.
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
