/*
 * Builds the advanced-filter section of a grid's web panel: a stack of filter rows, each letting
 * the user pick one of the node's child variables and enter a value for it. One row exists per
 * child (GetOptionalFilterCount), and for every row the node declares its own option variable, row
 * table, delete action, delete event and click event. It also emits the event code that drives
 * them. The counter variable EnabledFilters and the per-row option variables are the shared state:
 * Add and AddSavedAdvancedFilter grow the counter, the delete events shift rows up, and
 * ShowEnabledFilters rebuilds combos and visibility from that state. AppendGridRefreshCode then
 * copies each row's value into the matching main filter variable before the grid reloads.
 */
using System;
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
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Internal, "{InternalName}_EnabledFilters", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_EmptyStateTextblock", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Internal, "{InternalName}_SelectedOption", true)]
	[MethodDef("Add", MethodType_Enum.Web, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Developer, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[ControlDef("AddAction", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_AddAction", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Web, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ToggleSection'", true)]
	[ControlDef("ContainerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerTable", true)]
	[ControlDef("Group", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerGroup", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_GroupInnerTable", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Developer, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddSavedFilter'", true)]
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class AdvancedFilters : BaseDesignerNode, IDynamicMethodsGenerator, IDynamicVariablesGenerator, IDynamicControlsGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator
	{
		// Designer-editable header caption; when unset, GetDefaultValue supplies the
		// settings-level AdvancedFiltersTitle.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Text shown while no filter row is enabled; an empty value suppresses the empty-state
		// textblock in both forms and in the visibility code (see HasEmptyStateText).
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		// Supplies defaults for Title and EmptyStateText from the web panel designer settings. It
		// returns true only when a non-null value was found, so a null setting or any other
		// property name reports that no default exists.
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

		// Accepts the node only when the root form has the smooth UX and the parent grid is not an
		// SDT grid; each failing case adds one error located at this node and returns false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				return true;
			}
			output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
			return false;
		}

		// Declares one internal option variable per filter row, named from the same id and pattern
		// helpers that GetVariables, the forms and the generated code use, so the ids must stay in
		// step across all of them.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> vars = new Collection<VariableDefAttribute>();
			for (int x = 1; x <= GetOptionalFilterCount(); x++)
			{
				vars.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(x), VariableVisibilityType_Enum.Internal, GetVariableNamePatternForFilterOption(x), true));
			}
			return vars;
		}

		// Supplies the variable types for the declared variables, but only when the node has
		// children. With no children nothing is yielded and the other generators also emit nothing
		// or null.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Children.Count > 0)
			{
				Variable filtersNBR = new Variable(varPart);
				filtersNBR.Type = eDBType.NUMERIC;
				yield return new FormVariable(filtersNBR, "EnabledFilters");

				Variable varOption = new Variable(varPart);
				varOption.Type = eDBType.NUMERIC;
				yield return new FormVariable(varOption, "SelectedOption");

				for (int x = 1; x <= GetOptionalFilterCount(); x++)
				{
					Variable filterRowLink = new Variable(varPart);
					filterRowLink.Type = eDBType.NUMERIC;
					// The per-row option variable gets its ControlType property set to 0 here; the
					// item list for it is built at run time by
					// AppendFilterOptionVariableInitialization.
					filterRowLink.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(filterRowLink, GetVariableInternalIdForFilterOption(x));
				}
			}
		}

		// Declares two events per row: a delete event fired by the row's delete action, and a
		// click event bound to the row's option variable through the name pattern. With 3 children
		// this yields 6 method definitions.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
			for (int x = 1; x <= GetOptionalFilterCount(); x++)
			{
				methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(x), MethodType_Enum.Web, MethodVisibilityType_Enum.Internal, GetEventNamePatternForDeleteEvent(x), true));
				methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(x), MethodType_Enum.Web, MethodVisibilityType_Enum.Internal, GetEventNamePatternForClickEvent(x), true));
			}
			return methods;
		}

		// Maps the dynamic event ids back to code by scanning rows 1..N. A delete id yields
		// row-specific shifting code, while every row's click id yields the same call to
		// ShowEnabledFilters; ids that match no row fall through to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int x = 1; x <= GetOptionalFilterCount(); x++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(x))
				{
					return GenerateDeleteFilterRowEvent(x);
				}
				if (method.InternalId == GetEventInternalIdForClickEvent(x))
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

		// Emits code that turns the row state into values of the main filter variables. First
		// every main variable is reset (booleans to False, others via SetEmpty) so variables no
		// longer chosen in any row stop filtering.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] allFilterVariables = GetChildrenByType<VariableNode>().ToArray();

			for (int index = 0; index < allFilterVariables.Length; index++)
			{
				VariableNode v = allFilterVariables[index];
				if (v.BasedOn != null && v.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine(string.Format("&{0} = False", v.GetEffectiveVariableName()));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", v.GetEffectiveVariableName()));
				}
			}

			// Then, for each row x, a Do Case on that row's option value copies the chosen
			// variable's row-x copy into its main variable. Option k selects the k-th child
			// VariableNode, e.g. if row 2 has option 3, the third variable receives its row-2
			// value. The child order must match the order used to number combo items.
			for (int x = 1; x <= GetOptionalFilterCount(); x++)
			{
				sb.AppendLine("Do Case");
				for (int index2 = 0; index2 < allFilterVariables.Length; index2++)
				{
					VariableNode v2 = allFilterVariables[index2];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(x)), index2 + 1));
					sb.AppendLine(string.Format("&{0} = &{1}", v2.GetEffectiveVariableName(), v2.GetVariableNameFromId(v2.GetVariableInternalIdForOptionalFilter(x))));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits start-up code: counter set to 0, ShowEnabledFilters called, and every row's option
		// reset to 0. Nothing is emitted when the node has no children.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("EnabledFilters")));
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

				// When collapsible filters are on and the start state is anything but Open, the
				// inner table starts hidden and both header controls get the closed theme classes,
				// matching what ToggleSection produces when it collapses the section.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("GroupInnerTable")));
					sb.AppendLine(string.Format("{0}.Class = ThemeClass:{1}", GetControlNameFromId("HeaderSection"), GetClosedHeaderSectionClass()));
					sb.AppendLine(string.Format("{0}.Class = ThemeClass:{1}", GetControlNameFromId("HeaderTextblock"), GetClosedHeaderTextblockClass()));
				}

				for (int x = 1; x <= GetOptionalFilterCount(); x++)
				{
					sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(x))));
				}
			}
		}

		// Emits code that reopens a row for every main filter variable that already holds a value.
		// SelectedOption is set to that variable's 1-based position before AddSavedAdvancedFilter
		// runs, because that subroutine reads it to pick the row's option and the value to copy.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] allFilterVariables = GetChildrenByType<VariableNode>().ToArray();
			for (int index = 0; index < allFilterVariables.Length; index++)
			{
				VariableNode v = allFilterVariables[index];
				sb.AppendLine(string.Format("If not &{0}.IsEmpty()", v.GetEffectiveVariableName()));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), index + 1));
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("AddSavedAdvancedFilter")));
				sb.AppendLine("EndIf");
			}
		}

		// Builds the ShowEnabledFilters subroutine body. The order matters: option combos are
		// rebuilt first (which may reset a duplicate choice to 0), then rows are shown or hidden
		// from the counter, then value controls are shown from the possibly adjusted option
		// values. Returns null with no children.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (Children.Count > 0)
			{
				VariableNode[] allFilterVariables = GetChildrenByType<VariableNode>().ToArray();

				StringBuilder sb = new StringBuilder();
				AppendFilterOptionVariableInitialization(sb, allFilterVariables);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, allFilterVariables);
				return sb.ToString();
			}
			return null;
		}

		// Rebuilds each row's option combo at run time. The row's current value is parked in
		// SelectedOption before Clear, since Clear would otherwise lose it; SelectedOption is
		// therefore overwritten by this code.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i2 = 1; i2 <= GetOptionalFilterCount(); i2++)
			{
				string optionVariableName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i2));
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId("SelectedOption"), optionVariableName));
				sb.AppendLine(string.Format("&{0}.Clear()", optionVariableName));
				// Item 0 is the empty choice, using the configured empty-item text; options 1..M
				// follow, one per child variable in child order.
				sb.AppendLine(string.Format("&{0}.AddItem(0, \"{1}\")", optionVariableName, settings.AdvancedFilterComboEmptyItemText));

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// From row 2 on, each option is wrapped in an If that excludes values picked
					// in earlier rows. E.g. for row 3 and option 2 the condition reads "&Opt1 <> 2
					// and &Opt2 <> 2", so an option can be chosen in only one row at a time.
					if (i2 != 1)
					{
						string[] result = new string[i2 - 1];
						for (int i = 1; i < i2; i++)
						{
							result[i - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1);
						}
						sb.AppendLine(string.Format("If {0}", string.Join(" and ", result)));
					}
					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", optionVariableName, j + 1, optionalFilters[j].Description));
					if (i2 != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				// The parked value is restored only if no earlier row already holds it; otherwise
				// the row falls back to 0. Row 1 has no earlier rows and always gets its value
				// back.
				if (i2 != 1)
				{
					string[] result = new string[i2 - 1];
					for (int i = 1; i < i2; i++)
					{
						result[i - 1] = string.Format("&{0} <> &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId("SelectedOption"));
					}
					sb.AppendLine(string.Format("If {0}", string.Join(" and ", result)));
					sb.AppendLine(string.Format("&{0} = &{1}", optionVariableName, GetVariableNameFromId("SelectedOption")));
					sb.AppendLine("Else");
					sb.AppendLine(string.Format("&{0} = 0", optionVariableName));
					sb.AppendLine("EndIf");
				}
				else
				{
					sb.AppendLine(string.Format("&{0} = &{1}", optionVariableName, GetVariableNameFromId("SelectedOption")));
				}
			}
		}

		// Emits one Case per possible counter value 0..N. For counter x, rows 1..x are visible and
		// the rest hidden, the empty-state text shows only when x is 0, and the add action hides
		// once x reaches N. E.g. with N = 3 and x = 2, rows 1 and 2 show, row 3 hides, and the add
		// action stays visible.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (int x = 0; x <= GetOptionalFilterCount(); x++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), x));

				if (HasEmptyStateText())
				{
					// The C# bool is formatted into the generated line, so it appears as True or
					// False.
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), x == 0));
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(i)), i <= x));
				}

				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), GetOptionalFilterCount() != x));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, every variable's row copy is first hidden and then the Case matching the
		// row's option shows just that one. When the option is 0, no Case matches and all copies
		// in the row stay hidden.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int x = 1; x <= GetOptionalFilterCount(); x++)
			{
				VariableNode[] allVariables = optionalFilters;
				for (int index = 0; index < allVariables.Length; index++)
				{
					VariableNode v = allVariables[index];
					sb.AppendLine(string.Format("&{0}.Visible = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(x))));
				}

				sb.AppendLine("Do Case");
				for (int index = 0; index < optionalFilters.Length; index++)
				{
					VariableNode v = optionalFilters[index];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(x)), index + 1));
					// Dynamic combo or list content is refreshed before the control is shown, so
					// the list reflects current data each time ShowEnabledFilters runs.
					AppendRefreshFilterDynamicContent(v, x, sb);
					sb.AppendLine(string.Format("&{0}.Visible = True", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(x))));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits code that refills the item list of a dynamic combo or list box row copy; any other
		// control type, or a variable without control info, emits nothing.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return;
			}
			if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicListBox)
			{
				return;
			}

			string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			// The row's current value is saved in the main variable around the Clear and refill,
			// then copied back at the end, so the user's selection survives the rebuild. The main
			// variable's prior value is overwritten here.
			sb.AppendLine(string.Format("&{0} = &{1}", var.GetEffectiveVariableName(), filterVariableName));
			sb.AppendLine(string.Format("&{0}.Clear()", filterVariableName));
			if (controlInfo.EmptyItem)
			{
				// When an empty item is configured, it is added first with the variable's null
				// value as its key.
				sb.AppendLine(string.Format("&{0}.AddItem(nullvalue(&{0}), \"{1}\")", filterVariableName, controlInfo.EmptyItemText));
			}

			ATT.DataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
			// For an attribute source, a For Each loop adds one item per record using the values
			// attribute as key and the descriptions attribute as text.
			if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute valuesAttribute = controlInfo.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descriptionsAttribute = controlInfo.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				sb.AppendLine("For Each");
				if (controlInfo.SortDescriptions)
				{
					sb.AppendLine("order " + descriptionsAttribute.Name);
				}
				// Conditions are split on ';', trimmed, and blank pieces dropped, each becoming
				// its own where line. E.g. "A > 1; ; B = 2" yields "where A > 1" and "where B =
				// 2".
				if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
				{
					IEnumerable<string> whereClauses = controlInfo.Conditions.Data.Split(new char[] { ';' })
						.Select(s => s.Trim())
						.Where(s => !string.IsNullOrEmpty(s));
					foreach (string s2 in whereClauses)
					{
						sb.AppendLine("where " + s2);
					}
				}
				// Non-string descriptions are wrapped in ToString() so AddItem always receives
				// text.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAttribute.Type))
				{
					sb.AppendLine(string.Format("&{0}.AddItem({1},{2})", filterVariableName, valuesAttribute.Name, descriptionsAttribute.Name));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.AddItem({1},{2}.ToString())", filterVariableName, valuesAttribute.Name, descriptionsAttribute.Name));
				}
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				// For a data provider source, the item is found among the root items of the
				// provider's output SDT by a case-insensitive match on the description field name;
				// its type decides whether ToString() is appended.
				DataProvider dataProvider = controlInfo.DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
				string sdtItemVariableName = controlInfo.GetVariableNameFromId("DataProviderSdtItem");
				SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
				SDTItem key = outputSdt.SDTStructure.Root.Items.FirstOrDefault((IStructureItem i) => i.Name.ToLower() == controlInfo.DataProviderItemDescriptions.ToLower()) as SDTItem;

				// Configured parameters are passed trimmed inside the call parentheses; without
				// them the provider is called with an empty argument list.
				if (controlInfo.Parameters != null && controlInfo.Parameters.Data != null)
				{
					sb.AppendLine(string.Format("For &{0} in {1}({2})", sdtItemVariableName, dataProvider.Name, controlInfo.Parameters.Data.Trim()));
				}
				else
				{
					sb.AppendLine(string.Format("For &{0} in {1}()", sdtItemVariableName, dataProvider.Name));
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(key.Type))
				{
					sb.AppendLine(string.Format("&{0}.AddItem(&{1}.{2},&{1}.{3})", filterVariableName, sdtItemVariableName, controlInfo.DataProviderItemValues, controlInfo.DataProviderItemDescriptions));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.AddItem(&{1}.{2},&{1}.{3}.ToString())", filterVariableName, sdtItemVariableName, controlInfo.DataProviderItemValues, controlInfo.DataProviderItemDescriptions));
				}
				sb.AppendLine("EndFor");
			}

			sb.AppendLine(string.Format("&{0} = &{1}", filterVariableName, var.GetEffectiveVariableName()));
		}

		// Builds the Add event. For counter value i below N it moves the counter to i + 1 and
		// clears the newly opened row: its option goes to 0 and each variable's copy for that row
		// is reset (booleans to False, others via SetEmpty).
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (Children.Count > 0)
			{
				int maximumFilterCount = GetOptionalFilterCount();
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");
				for (int i = 0; i < maximumFilterCount; i++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
					sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

					foreach (VariableNode v in GetChildrenByType<VariableNode>())
					{
						if (v.BasedOn != null && v.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
						{
							sb.AppendLine(string.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
						else
						{
							sb.AppendLine(string.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
					}
				}
				// A final Case clamps the counter to N, so pressing Add with every row already
				// open leaves the state unchanged. ShowEnabledFilters then redraws. E.g. N = 2 and
				// counter 1 gives counter 2 with row 2 cleared.
				sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), maximumFilterCount));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), maximumFilterCount));
				sb.AppendLine("EndCase");
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
				return sb.ToString();
			}
			return null;
		}


		// Builds the subroutine that opens a row for a saved value. Like Add it advances the
		// counter and clears the new row, but it sets the row's option to SelectedOption and
		// copies the matching main variable into that row's copy.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			int maximumFilterCount = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			// The section is opened only when collapsible filters are on and the start state is
			// exactly Closed; this reverses the hiding emitted at start-up so restored filters are
			// visible.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
			{
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("GroupInnerTable")));
				sb.AppendLine(string.Format("{0}.Class = ThemeClass:{1}", GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.AppendLine(string.Format("{0}.Class = ThemeClass:{1}", GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass()));
			}

			sb.AppendLine("Do Case");
			for (int i = 0; i < maximumFilterCount; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

				foreach (VariableNode v in GetChildrenByType<VariableNode>())
				{
					if (v.BasedOn != null && v.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				// The inner Do Case numbers variables from 1 in child order, the same numbering
				// used for combo items and AppendAfterFilterValueChangeInitializationCode.
				sb.AppendLine("Do Case");
				int index = 1;
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), index));
					sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)), var.GetEffectiveVariableName()));
					index++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), maximumFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), maximumFilterCount));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Builds a row's delete event: the counter drops by one and each later row is copied one
		// step up. E.g. deleting row 1 with N = 3 copies row 2 into row 1 and row 3 into row 2.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

			int maximumFilterCount = GetOptionalFilterCount();
			for (int x = row; x < maximumFilterCount; x++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(x)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(x + 1))));
				foreach (VariableNode v in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(x)), v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(x + 1))));
				}
			}

			// The last row N is then emptied, since after the shift its contents are duplicated in
			// row N − 1.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(maximumFilterCount))));
			foreach (VariableNode v in GetChildrenByType<VariableNode>())
			{
				if (v.BasedOn != null && v.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine(string.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(maximumFilterCount))));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(maximumFilterCount))));
				}
			}

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			// After the panel is redrawn, the parent grid adds its own refresh call so the removed
			// filter stops applying.
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// Every row's option click shares this body: it only reruns ShowEnabledFilters, which
		// refreshes other rows' choices and the shown value control.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		// Builds the header click event that flips the inner table's visibility and swaps header
		// classes between open and closed. Returns null when collapsible filters are disabled.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine(String.Format("If {0}.Visible = True", GetControlNameFromId("GroupInnerTable")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("GroupInnerTable")));
				sb.AppendLine(String.Format("{0}.Class = ThemeClass:{1}", GetControlNameFromId("HeaderSection"), GetClosedHeaderSectionClass()));
				sb.AppendLine(String.Format("{0}.Class = ThemeClass:{1}", GetControlNameFromId("HeaderTextblock"), GetClosedHeaderTextblockClass()));
				sb.AppendLine("Else");
				sb.AppendLine(String.Format("{0}.Visible = True", GetControlNameFromId("GroupInnerTable")));
				sb.AppendLine(String.Format("{0}.Class = ThemeClass:{1}", GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.AppendLine(string.Format("{0}.Class = ThemeClass:{1}", GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass()));
				sb.AppendLine("EndIf");

				return sb.ToString();
			}
			return null;
		}

		// Produces the plain web form: a titled group holding the inner table, the optional
		// empty-state row, one row per filter, then the add row. Returns an empty string with no
		// children.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (Children.Count > 0)
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));
				if (HasEmptyStateText())
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

		// Lays out one filter row as a nested table named by row: delete action, option combo,
		// then one cell per child variable holding that variable's copy for this row.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());

			// A configured image is used for the delete action with its alternate text and
			// tooltip; otherwise a captioned button is used. Either way it is wired to this row's
			// delete event.
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> actionProps = new Dictionary<string, object>();
				actionProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, actionProps));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());

			Dictionary<string, object> varProps = new Dictionary<string, object>();
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, varProps));

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

			foreach (VariableNode v in GetChildrenByType<VariableNode>())
			{
				// Each variable's own properties are reused for its row copy, with the label
				// hidden and any dynamic item-source settings stripped by
				// TransformDynamicControlInfoToStatic.
				varProps = v.GetPropertiesForAttributesSectionVariable();
				v.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}

		// Adds the row with the add action, as a button when no image is configured, otherwise as
		// an image with alternate text and tooltip. Both are wired to the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> actionProps = new Dictionary<string, object>();
				actionProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, actionProps));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}

		// Declares the per-row table and delete action controls; their ids must match the names
		// used by the forms and by AppendFilterRowVisibilityInitialization.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
			for (int x = 1; x <= GetOptionalFilterCount(); x++)
			{
				controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(x), ControlType_Enum.Developer, ControlVisibilityType_Enum.Internal, GetControlNamePatternForFilterRow(x), true));
				controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(x), ControlType_Enum.Developer, ControlVisibilityType_Enum.Internal, GetControlNamePatternForDeleteAction(x), true));
			}
			return controls;
		}

		// Produces the abstract layout. With collapsible filters, a container table holds a header
		// section whose textblock fires ToggleSection, above the filter content; otherwise the
		// content sits in a titled group. The header always starts with the open classes, and the
		// start-up code closes it when configured.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Children.Count > 0)
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();
				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> textblockProps = new Dictionary<string, object>();
					textblockProps["Event"] = GetEventNameFromId("ToggleSection");
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, textblockProps));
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

		// Shared content for both abstract layouts: the inner table, named so ToggleSection and
		// start-up code can hide it, with the empty-state row, the filter rows and the add row.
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

		// Abstract counterpart of AppendHTMLFormForFilterRow. Here the image delete action
		// receives its event, alternate text and tooltip through the properties dictionary rather
		// than as arguments.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> actionProps = new Dictionary<string, object>();
				actionProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				actionProps["alt"] = settings.RemoveFilterActionAlternateText;
				actionProps["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), actionProps));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> varProps = new Dictionary<string, object>();
			varProps["labelPosition"] = "None";
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, varProps));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			foreach (VariableNode v in GetChildrenByType<VariableNode>())
			{
				varProps = v.GetPropertiesForAttributesSectionVariable();
				v.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// When ControlType is 4 it becomes 0, and when it is 7 it becomes 6; after either change,
		// the listed data-source keys are removed. Other values, or a dictionary without
		// ControlType, are left untouched.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool changeApplied = false;
				// The 4 case is tested first and writes 0, so the 7 check that follows cannot
				// match it; each value is remapped at most once.
				if (((int)varProps["ControlType"]) == 4)
				{
					changeApplied = true;
					varProps["ControlType"] = 0;
				}
				if (((int)varProps["ControlType"]) == 7)
				{
					changeApplied = true;
					varProps["ControlType"] = 6;
				}

				if (changeApplied)
				{
					string[] toDelete = { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };

					// The matching keys are copied into an array before removal, since removing
					// entries while enumerating Keys directly would invalidate the enumerator.
					foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(k);
					}
				}
			}
		}

		// Abstract counterpart of AppendHTMLFormForAddButtonRow; the image variant carries its
		// event through the eventGX property.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> actionProps = new Dictionary<string, object>();
				actionProps["alt"] = settings.AddFilterActionAlternateText;
				actionProps["title"] = settings.AddFilterActionTooltip;
				actionProps["eventGX"] = GetEventNameFromId("Add");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), actionProps));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// The closed and open class pairs are used together by the start-up code, ToggleSection,
		// AddSavedAdvancedFilter and the abstract header; renaming one requires matching theme
		// classes.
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
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		// Internal ids and name patterns come in pairs per row number. The doubled braces yield a
		// literal placeholder, e.g. row 2 gives "{InternalName}_AdvancedFilterRow2".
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

		// The click event name is built on the row's option variable, e.g.
		// "&{InternalName}_FilterOption2.Click", which binds the event to that row's combo.
		private string GetEventInternalIdForClickEvent(int i)
		{
			return string.Format("FilterOption{0}_Click", i);
		}

		private string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		// Delete ids are what GetMethod scans for to route an event back to
		// GenerateDeleteFilterRowEvent with its row number.
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// Counts every child, while the code loops over GetChildrenByType<VariableNode>; row
		// numbers and option numbers line up only when every child is a VariableNode.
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
