/*
 * Generates a designer node that renders a panel of optional filter rows. Its child variable nodes
 * are the filters a user can pick, and the child count sets how many rows exist. From that count
 * it declares per-row variables, controls and events, emits form markup in two layouts, and writes
 * event and subroutine source text into StringBuilders. At runtime, EnabledFilters holds the
 * number of visible rows, FilterOption_i holds the 1-based index of the filter chosen in row i (0
 * for none), and each child has one value copy per row. Add, AddSavedAdvancedFilter and the delete
 * events change this state and then run ShowEnabledFilters, which rebuilds combos and visibility;
 * the parent grid node calls the internal Append methods to splice initialization and refresh code
 * into its own events.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.ObjectModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using System.Text;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the fixed variables, methods and controls; each name pattern carries
	// the {InternalName} placeholder, so two instances of the node on one form get distinct names.
	// Per-row members that depend on the child count are not declared here but by
	// GetDynamicVariables, GetDynamicMethods and GetDynamicControls below.
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", isRequired: true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", isRequired: true )]
	[MethodDef("Add", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", isRequired: true)]
	[ControlDef("HeaderSection", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", isRequired: true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", isRequired: true)]
	[ControlDef("ContainerTable", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", isRequired: true)]
	[NodeDefinition("AdvancedFilters", false, "AdvancedFilters", InternalNameVisible = false)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", isRequired: true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Block, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", isRequired: true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Block, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", isRequired: true)]
	[MethodDef("ToggleSection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", isRequired: true)]
	[ControlDef("AddAction", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", isRequired: true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", isRequired: true)]
	[ControlDef("Group", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", isRequired: true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Stored in the node's property bag under the key "Title"; the default value comes from
		// GetDefaultValue, which reads it from the web panel designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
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

		// When this resolves to null or empty, HasEmptyStateText is false and the empty-state row
		// and its visibility lines are left out.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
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

		// Both known property names take their default from the web panel designer settings of the
		// owning form part. The return value is true only when that setting is non-null, so a null
		// setting means no default. Any other property name sets value to null and returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
				{
					WebPanelDesignerSettings webPanelDesignerSettings = (WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelDesignerSettings.AdvancedFiltersTitle;
					break;
				}
				case "EmptyStateText":
				{
					WebPanelDesignerSettings webPanelDesignerSettings = (WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelDesignerSettings.AdvancedFiltersEmptyStateText;
					break;
				}
				default:
					value = null;
					break;
			}
			return value != null;
		}

		// Runs two checks in order, and the first failure stops validation. The root form must use
		// smooth UX, and the enclosing grid must not be an SDT grid. A failure adds an error
		// positioned at this node and returns false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!(base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			if (base.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Adds one FilterOption_i variable definition per row, for i from 1 through the child
		// count. For example, 3 children give FilterOption_1 to FilterOption_3 with patterns
		// {InternalName}_FilterOption1 to 3. With no children the collection is empty.
		public IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> variableDefAttributeCollection = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				variableDefAttributeCollection.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(i), isRequired: true));
			}
			return variableDefAttributeCollection;
		}

		// With no children this yields nothing, so no variables are created even for the
		// attribute-declared EnabledFilters and SelectedOption. Otherwise it yields all numeric
		// variables: the row counter, the scratch selection index, and one option variable per
		// row.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (GetOptionalFilterCount() <= 0)
			{
				yield break;
			}
			yield return new FormVariable(new Variable(varPart)
			{
				Type = eDBType.NUMERIC
			}, "EnabledFilters");
			yield return new FormVariable(new Variable(varPart)
			{
				Type = eDBType.NUMERIC
			}, "SelectedOption");
			for (int j = 1; j <= GetOptionalFilterCount(); j++)
			{
				Variable variable = new Variable(varPart)
				{
					Type = eDBType.NUMERIC
				};
				// Each per-row option variable gets ControlType 0 before it is yielded; its combo
				// items are not set here but are added at runtime by the ShowEnabledFilters code.
				variable.SetPropertyValue("ControlType", 0);
				yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(j));
			}
		}

		// Declares two subroutines per row: a delete event named 'E_{InternalName}_DeleteRow{i}'
		// and a click handler on the row's option variable, &{InternalName}_FilterOption{i}.Click.
		// The internal ids built here must match the ones GetMethod compares against.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> collection = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				collection.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(i), isRequired: true));
				collection.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(i), isRequired: true));
			}
			return collection;
		}

		// Scans every row to match a dynamic method id. A delete id gets a body specific to that
		// row, while every click id gets the same one-line body. Any id that matches neither goes
		// to the base implementation.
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

		// Generated methods take no parameter list.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Parameters a user may have typed on these methods are not kept when the code is
		// regenerated.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Called by the grid to feed the filters into its query variables. First it resets every
		// child's main variable, then for each row it emits a Do Case on that row's option index
		// that copies the row's value into the chosen child's main variable. For example, with 2
		// children and FilterOption1 = 2, the second child's main variable gets its row-1 copy.
		// Rows are emitted in order, so a later row assigning the same child would overwrite an
		// earlier one.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] array = base.GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode variableNode in array)
			{
				// Boolean-based variables are reset with False, and every other variable,
				// including one with no BasedOn reference, is reset with SetEmpty().
				if (variableNode.BasedOn != null && (variableNode.BasedOn as BasedOnReference).GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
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
				for (int j = 0; j < array.Length; j++)
				{
					VariableNode variableNode2 = array[j];
					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (j + 1));
					sb.AppendLine("&" + variableNode2.GetEffectiveVariableName() + " = &" + variableNode2.GetVariableNameFromId(variableNode2.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits nothing when there are no children. It resets the row counter to 0 and runs
		// ShowEnabledFilters, so all rows and filter inputs are hidden and only the empty-state
		// text and Add action stay visible. It then zeroes every row's option index.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (GetOptionalFilterCount() <= 0)
			{
				return;
			}
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			WebPanelDesignerSettings webPanelDesignerSettings = (WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// The group starts collapsed for any start state other than Open. The same closed
			// class names are used by the toggle event, so the header looks the same as after a
			// user collapses it.
			if (webPanelDesignerSettings.GenerateCollapsibleAdvancedFilters && webPanelDesignerSettings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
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

		// Rebuilds rows from saved values: for each child whose main variable is not empty, it
		// sets SelectedOption to that child's 1-based index and runs AddSavedAdvancedFilter. Saved
		// filters therefore reappear in child order, one row each. With no children, only the
		// blank line is emitted.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] array = base.GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < array.Length; i++)
			{
				VariableNode variableNode = array[i];
				sb.AppendLine("If not &" + variableNode.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = " + (i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Returns null when there are no children. Otherwise it emits three blocks in a fixed
		// order. The combo rebuild comes first because it may reset a duplicate option to 0, and
		// the last block decides which input each row shows from those final option values.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			VariableNode[] varChildes = base.GetChildrenByType<VariableNode>().ToArray();
			StringBuilder sb = new StringBuilder();
			if (GetOptionalFilterCount() > 0)
			{
				AppendFilterOptionVariableInitialization(sb, varChildes);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, varChildes);
				return sb.ToString();
			}
			return null;
		}

		// For each row, the current option value is saved in SelectedOption, the combo is cleared
		// and refilled, and then the value is restored. Rows after the first offer a child only
		// when no earlier row has chosen it. SelectedOption serves as scratch here, so it does not
		// keep a caller's value across a ShowEnabledFilters call.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings webPanelDesignerSettings = (WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
				// Item 0 carries the settings' empty-item text, which is why 0 means "no filter
				// chosen" throughout the generated code.
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + webPanelDesignerSettings.AdvancedFilterComboEmptyItemText + "\")");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					if (i == 1)
					{
						sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(" + (j + 1) + ", \"" + optionalFilters[j].GetDescriptionValue() + "\")");
					}
					else
					{
						// Builds the guard for item j+1 in row i from every earlier row. For
						// example, with i = 3 and j = 0 it emits "If &<opt1> <> 1 and &<opt2> <>
						// 1". Row 1 needs no guard because there is no earlier row.
						string[] array = new string[i - 1];
						for (int k = 1; k <= i - 1; k++)
						{
							array[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> " + (j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", array));
						sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(" + (j + 1) + ", \"" + optionalFilters[j].GetDescriptionValue() + "\")");
						sb.AppendLine("EndIf");
					}
				}
				if (i == 1)
				{
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId("SelectedOption"));
				}
				else
				{
					// The saved value is restored only if no earlier row now holds it; otherwise
					// the row falls back to 0. For example, if rows 1 and 2 both held 2, row 2 is
					// reset to 0.
					string[] array2 = new string[i - 1];
					for (int l = 1; l <= i - 1; l++)
					{
						array2[l - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(l)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", array2));
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId("SelectedOption"));
					sb.AppendLine("Else");
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each possible row count, from 0 through N inclusive (N+1 cases). In
		// case i, rows 1 to i are visible, the empty-state text shows only at 0, and the Add
		// action hides only when i equals N. For example, with N = 2 and EnabledFilters = 1, row 1
		// shows, row 2 hides, and Add shows.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (int i = 0; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
				if (HasEmptyStateText())
				{
					// Concatenating a C# bool writes "True" or "False" into the generated line.
					sb.AppendLine(GetControlNameFromId("EmptyStateTextblock") + ".Visible = " + (i == 0));
				}
				for (int j = 1; j <= GetOptionalFilterCount(); j++)
				{
					sb.AppendLine(GetControlNameFromId(GetControlInternalIdForFilterRow(j)) + ".Visible = " + (j <= i));
				}
				sb.AppendLine(GetControlNameFromId("AddAction") + ".Visible = " + (GetOptionalFilterCount() != i));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, every child's per-row input is hidden first, and then the Do Case shows
		// only the input of the chosen child. When the option is 0, no Case matches and the row
		// shows the combo with no input beside it.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode variableNode in optionalFilters)
				{
					sb.AppendLine("&" + variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}
				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode variableNode2 = optionalFilters[j];
					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (j + 1));
					// Runs before the input is made visible, so combo or list children get their
					// items refilled for this row.
					AppendRefreshFilterDynamicContent(variableNode2, i, sb);
					sb.AppendLine("&" + variableNode2.GetVariableNameFromId(variableNode2.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Acts only on children whose control info is a dynamic combo box or dynamic list box, and
		// does nothing for any other child. The row's value is parked in the child's main variable
		// while the items are cleared and refilled, then copied back. As a result, the generated
		// code leaves the child's main variable equal to this row's value.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode childByType = var.GetChildByType<ControlInfoNode>();
			if (childByType == null || (childByType.ControlType != LanviRaControlType_Enum.DynamicComboBox && childByType.ControlType != LanviRaControlType_Enum.DynamicListBox))
			{
				return;
			}
			string optionalFilterName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalFilterName);
			sb.AppendLine("&" + optionalFilterName + ".Clear()");
			if (childByType.EmptyItem)
			{
				// The optional empty item uses the null value of the per-row variable as its key,
				// with the configured empty-item text.
				sb.AppendLine("&" + optionalFilterName + ".AddItem(nullvalue(&" + optionalFilterName + "), \"" + childByType.EmptyItemText + "\")");
			}
			// With the Attributes source, a For Each loop adds value/description attribute pairs,
			// ordered by the description attribute when SortDescriptions is set and filtered by
			// the control's conditions.
			if (childByType.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				Artech.Genexus.Common.Objects.Attribute attribute = childByType.ItemValues.GetTypedObject(base.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
				Artech.Genexus.Common.Objects.Attribute attribute2 = childByType.ItemDescriptions.GetTypedObject(base.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
				sb.AppendLine("For Each");
				if (childByType.SortDescriptions)
				{
					sb.AppendLine("order " + attribute2.Name);
				}
				ConditionsHelper.AppendConditionsInForEach(sb, ConditionsHelper.GetConditionList(childByType.Conditions?.Data));
				// A string description is passed as is, and any other type is wrapped in
				// .ToString() in the generated code.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attribute2.Type))
				{
					sb.AppendLine("&" + optionalFilterName + ".AddItem(" + attribute.Name + "," + attribute2.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + optionalFilterName + ".AddItem(" + attribute.Name + "," + attribute2.Name + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}
			else if (childByType.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				// With the DataProvider source, the generated code loops over the provider's
				// output with the child's ControlInfoDataProviderItem variable. The description
				// item's type is looked up on the root of the provider's output SDT to decide
				// whether ToString() is needed.
				DataProvider dataProvider = var.GetValuesDataProvider().GetKBObject(base.Model) as DataProvider;
				string itemVariableName = var.GetVariableNameFromId("ControlInfoDataProviderItem");
				string dataProviderItemDescription = var.GetDataProviderItemDescription();
				string dataProviderItemValue = var.GetDataProviderItemValue();
				SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(base.FormDesignerPart.Model) as SDT;
				SDTItem sDTItem = (SDTItem)outputSdt.SDTStructure.Root.GetItem(dataProviderItemDescription);
				sb.AppendLine("For &" + itemVariableName + " in " + dataProvider.QualifiedName + "(" + var.GetDataProviderParameters() + ")");
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sDTItem.Type))
				{
					sb.AppendLine("&" + optionalFilterName + ".AddItem(&" + itemVariableName + "." + dataProviderItemValue + ",&" + itemVariableName + "." + dataProviderItemDescription + ")");
				}
				else
				{
					sb.AppendLine("&" + optionalFilterName + ".AddItem(&" + itemVariableName + "." + dataProviderItemValue + ",&" + itemVariableName + "." + dataProviderItemDescription + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}
			sb.AppendLine("&" + optionalFilterName + " = &" + var.GetEffectiveVariableName());
		}

		// Returns null when there are no children. The Do Case on the current row count opens the
		// next row: from i it moves to i+1, zeroes that row's option, and empties every child's
		// copy for it. A count at or above N is clamped to N, and ShowEnabledFilters then redraws.
		// For example, with N = 2 and EnabledFilters = 1, the count becomes 2 and row 2 is
		// cleared.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (GetOptionalFilterCount() > 0)
			{
				int optionalFilterCount = GetOptionalFilterCount();
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("Do Case");
				for (int i = 0; i < optionalFilterCount; i++)
				{
					stringBuilder.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
					stringBuilder.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
					stringBuilder.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)) + " = 0");
					foreach (VariableNode item in GetChildrenByType<VariableNode>())
					{
						if (item.BasedOn != null && (item.BasedOn as BasedOnReference).GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
						{
							stringBuilder.AppendLine("&" + item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
						}
						else
						{
							stringBuilder.AppendLine("&" + item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
						}
					}
				}
				stringBuilder.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + optionalFilterCount);
				stringBuilder.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + optionalFilterCount);
				stringBuilder.AppendLine("EndCase");
				stringBuilder.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
				return stringBuilder.ToString();
			}
			return null;
		}

		// Works like the Add event, but the new row's option is set to SelectedOption and the
		// selected child's copy for that row is filled from its main variable. The caller must set
		// SelectedOption first, as AfterFilterValueChange does. For example, SelectedOption = 2
		// with EnabledFilters = 0 gives count 1, FilterOption1 = 2, and the second child's row-1
		// copy takes its main value.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings webPanelDesignerSettings = (WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int optionalFilterCount = GetOptionalFilterCount();
			StringBuilder stringBuilder = new StringBuilder();
			// The group is forced open only when the start state is Closed, so a restored filter
			// is not hidden inside a collapsed section.
			if (webPanelDesignerSettings.GenerateCollapsibleAdvancedFilters && webPanelDesignerSettings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
			{
				stringBuilder.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				stringBuilder.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
				stringBuilder.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
			}
			stringBuilder.AppendLine("Do Case");
			for (int i = 0; i < optionalFilterCount; i++)
			{
				stringBuilder.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
				stringBuilder.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
				stringBuilder.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)) + " = &" + GetVariableNameFromId("SelectedOption"));
				foreach (VariableNode item in GetChildrenByType<VariableNode>())
				{
					if (item.BasedOn != null && (item.BasedOn as BasedOnReference).GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
					{
						stringBuilder.AppendLine("&" + item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
					}
					else
					{
						stringBuilder.AppendLine("&" + item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
					}
				}
				stringBuilder.AppendLine("Do Case");
				// The counter numbers children from 1 in GetChildrenByType order. This matches the
				// item numbering in the combo rebuild, which relies on that call returning
				// children in the same order every time.
				int option = 1;
				foreach (VariableNode item2 in GetChildrenByType<VariableNode>())
				{
					stringBuilder.AppendLine("Case &" + GetVariableNameFromId("SelectedOption") + " = " + option);
					stringBuilder.AppendLine("&" + item2.GetVariableNameFromId(item2.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + item2.GetEffectiveVariableName());
					option++;
				}
				stringBuilder.AppendLine("EndCase");
			}
			stringBuilder.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + optionalFilterCount);
			stringBuilder.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + optionalFilterCount);
			stringBuilder.AppendLine("EndCase");
			stringBuilder.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			return stringBuilder.ToString();
		}

		// Decrements the row count and shifts every later row up by one, copying both the option
		// index and each child's per-row value. It then clears the last row, redraws, and asks the
		// grid to force a refresh so the query reflects the removal. For example, deleting row 1
		// of 3 copies row 2 to 1 and row 3 to 2, then clears row 3. Deleting row N skips the
		// shift.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " -= 1");
			int optionalFilterCount = GetOptionalFilterCount();
			for (int i = row; i < optionalFilterCount; i++)
			{
				stringBuilder.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)));
				foreach (VariableNode item in GetChildrenByType<VariableNode>())
				{
					stringBuilder.AppendLine("&" + item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i)) + " = &" + item.GetVariableNameFromId(item.GetVariableInternalIdForOptionalFilter(i + 1)));
				}
			}
			stringBuilder.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount)) + " = 0");
			foreach (VariableNode item2 in GetChildrenByType<VariableNode>())
			{
				if (item2.BasedOn != null && (item2.BasedOn as BasedOnReference).GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
				{
					stringBuilder.AppendLine("&" + item2.GetVariableNameFromId(item2.GetVariableInternalIdForOptionalFilter(optionalFilterCount)) + " = False");
				}
				else
				{
					stringBuilder.AppendLine("&" + item2.GetVariableNameFromId(item2.GetVariableInternalIdForOptionalFilter(optionalFilterCount)) + ".SetEmpty()");
				}
			}
			stringBuilder.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			GetParent<BaseGridNode>().AppendForceRefreshAfterFilterValueChange(stringBuilder);
			return stringBuilder.ToString();
		}

		// Every row shares this body. Re-running ShowEnabledFilters after a choice changes updates
		// the other rows' combo exclusions and shows the chosen input.
		private string GenerateFilterOptionClickEvent()
		{
			return "Do " + GetEventNameFromId("ShowEnabledFilters");
		}

		// Returns null when collapsible filters are off. Otherwise the generated code flips the
		// inner table's visibility and swaps both header classes between their open and closed
		// names.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (((WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("If " + GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				stringBuilder.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				stringBuilder.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
				stringBuilder.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
				stringBuilder.AppendLine("Else");
				stringBuilder.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				stringBuilder.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
				stringBuilder.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
				stringBuilder.AppendLine("EndIf");
				return stringBuilder.ToString();
			}
			return null;
		}

		// Returns an empty string when there are no children. The group, titled with Title, wraps
		// an inner table that holds an optional empty-state row, one row per filter, and the Add
		// row. The control names used here must match those referenced by the generated events.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() <= 0)
			{
				return string.Empty;
			}
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
			stringBuilder.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));
			if (HasEmptyStateText())
			{
				stringBuilder.Append(WebForm.BeginTableRow());
				stringBuilder.Append(WebForm.BeginTableCell());
				stringBuilder.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				stringBuilder.Append(WebForm.EndTableCell());
				stringBuilder.Append(WebForm.EndTableRow());
			}
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				AppendHTMLFormForFilterRow(stringBuilder, i, settings);
			}
			AppendHTMLFormForAddButtonRow(stringBuilder, settings);
			stringBuilder.Append(WebForm.EndTable());
			stringBuilder.Append(WebForm.EndGroup());
			return stringBuilder.ToString();
		}

		// Each row is a nested table named after the row's dynamic control. Its cells hold the
		// delete action, the option combo, and one cell per child holding that child's per-row
		// variable. An image delete action is used when an image is configured, otherwise a
		// button, and both fire the row's delete event.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				imageProperties["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProperties));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.BeginTableCell());
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, dictionary));
			sb.Append(WebForm.EndTableCell());
			foreach (VariableNode variableNode in GetChildrenByType<VariableNode>())
			{
				// Starts from the child's own variable properties with no label, then strips the
				// dynamic data-source settings so the per-row copy carries none.
				Dictionary<string, object> propertiesForAttributesSectionVariable = variableNode.GetPropertiesForAttributesSectionVariable();
				variableNode.AppendAbstractSpecificProperties(propertiesForAttributesSectionVariable, "None", null);
				TransformDynamicControlInfoToStatic(propertiesForAttributesSectionVariable);
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)), null, (ControlInfo)null, propertiesForAttributesSectionVariable));
				sb.Append(WebForm.EndTableCell());
			}
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Uses a button unless an Add image is configured; both forms fire the Add event, and the
		// control is named AddAction so the visibility code can hide it when all rows are open.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, dictionary));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Declares two table-typed controls per row: the row container and the delete action.
		// Their ids must match those used by the form builders and the visibility code.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> collection = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				collection.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Table, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i), isRequired: true));
				collection.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Table, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i), isRequired: true));
			}
			return collection;
		}

		// Builds the layout form and returns an empty string when there are no children. When
		// collapsible, the header text block fires ToggleSection and always starts with the open
		// classes; a closed start is applied at runtime by the before-filter initialization code.
		// Otherwise a plain group titled with Title wraps the content.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() <= 0)
			{
				return string.Empty;
			}
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["Event"] = GetEventNameFromId("ToggleSection");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, dictionary));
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

		// Shared by both layout variants, so the inner table named GroupInnerTable exists in
		// either case. The toggle and initialization code rely on that name.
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

		// Layout counterpart of the form row. Here the image's event, alt text and tooltip are
		// passed through dictionary keys ("eventGX", "alt", "title"), and the combo's label is
		// hidden with labelPosition "None".
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> dictionary = null;
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				dictionary = new Dictionary<string, object>();
				dictionary["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				dictionary["alt"] = settings.RemoveFilterActionAlternateText;
				dictionary["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), dictionary));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			dictionary = new Dictionary<string, object>();
			dictionary["labelPosition"] = "None";
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (ControlInfo)null, dictionary));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			foreach (VariableNode variableNode in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> propertiesForAttributesSectionVariable = variableNode.GetPropertiesForAttributesSectionVariable();
				variableNode.AppendAbstractSpecificProperties(propertiesForAttributesSectionVariable, "None", null);
				TransformDynamicControlInfoToStatic(propertiesForAttributesSectionVariable);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, (ControlInfo)null, propertiesForAttributesSectionVariable));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// Rewrites only a boxed int ControlType: 4 becomes 0 and 7 becomes 6. Whenever one of
		// these rewrites happens, every listed data-source key present is removed. Any other
		// value, a non-int value, or a missing key leaves the dictionary untouched.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool flag = false;
				// The "is int" test comes before the cast so a non-int value skips the rewrite
				// instead of failing the unboxing cast.
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 4)
				{
					flag = true;
					varProps["ControlType"] = 0;
				}
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 7)
				{
					flag = true;
					varProps["ControlType"] = 6;
				}
				if (flag)
				{
					string[] toDelete = new string[11]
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
					// The matching keys are copied to an array first, because removing entries
					// while enumerating a Dictionary's Keys throws.
					string[] array = varProps.Keys.Where((string k) => toDelete.Contains(k)).ToArray();
					foreach (string key in array)
					{
						varProps.Remove(key);
					}
				}
			}
		}

		// Layout counterpart of the Add row. The image variant carries its event through the
		// "eventGX" key, while the button takes the event directly.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> dictionary = null;
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				dictionary = new Dictionary<string, object>();
				dictionary["alt"] = settings.AddFilterActionAlternateText;
				dictionary["title"] = settings.AddFilterActionTooltip;
				dictionary["eventGX"] = GetEventNameFromId("Add");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), dictionary));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// The four class-name helpers are shared by the layout builder, the toggle event and both
		// initialization paths, so an open or closed look stays the same wherever it is set.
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

		// Decides both whether the empty-state row is rendered and whether ShowEnabledFilters
		// emits its visibility line. The two must agree, so the generated code never references a
		// control the form lacks.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		// Internal ids are lookup keys and patterns are name templates. For example, row 2 gives
		// id "AdvancedFilterRow_2" and pattern "{InternalName}_AdvancedFilterRow2".
		private string GetControlInternalIdForFilterRow(int i)
		{
			return $"AdvancedFilterRow_{i}";
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			return $"{{InternalName}}_AdvancedFilterRow{i}";
		}

		// Row 2 gives id "DeleteAction_2" and pattern "{InternalName}_DeleteAction2"; the same id
		// is used in both form builders and in GetDynamicControls.
		private string GetControlInternalIdForDeleteAction(int i)
		{
			return $"DeleteAction_{i}";
		}

		private string GetControlNamePatternForDeleteAction(int i)
		{
			return $"{{InternalName}}_DeleteAction{i}";
		}

		// Row 2 gives id "FilterOption_2" and pattern "{InternalName}_FilterOption2"; every
		// generated reference to a row's option index goes through this id.
		private string GetVariableInternalIdForFilterOption(int i)
		{
			return $"FilterOption_{i}";
		}

		private string GetVariableNamePatternForFilterOption(int i)
		{
			return $"{{InternalName}}_FilterOption{i}";
		}

		// The click pattern targets the option variable's Click event, so it must build the same
		// variable name as the FilterOption pattern above.
		private string GetEventInternalIdForClickEvent(int i)
		{
			return $"FilterOption{i}_Click";
		}

		private string GetEventNamePatternForClickEvent(int i)
		{
			return $"&{{InternalName}}_FilterOption{i}.Click";
		}

		// Row 2 gives id "DeleteRow_2" and pattern "'E_{InternalName}_DeleteRow2'"; GetMethod maps
		// the id back to its row by comparing it for each row in turn.
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return $"DeleteRow_{i}";
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return $"'E_{{InternalName}}_DeleteRow{i}'";
		}

		// Counts every child, while the per-filter loops iterate
		// GetChildrenByType<VariableNode>(). Row counts and option indexes therefore line up only
		// while all children are variable nodes. Loop conditions call this method again on each
		// pass.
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
