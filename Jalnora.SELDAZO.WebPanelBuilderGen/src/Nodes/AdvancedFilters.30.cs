/*
 * Generates everything a web panel needs for a block of advanced filters whose children are the
 * filterable variables: the classic web form and the responsive layout, the per-row variables,
 * controls and events, and the event and subroutine code. With N counted as the node's children,
 * the block has N rows, and each row offers the same N options. Each row has a FilterOption combo
 * whose value (1..N, 0 for none) picks which child's row variable is shown, plus a delete action.
 * EnabledFilters counts the visible rows, and SelectedOption is scratch storage. Add, delete,
 * option click and saved-filter restore all end by calling the ShowEnabledFilters subroutine,
 * which rebuilds the combos and visibility. Grid-refresh code copies each row's chosen value back
 * into the children's main variables.
 */
using System;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Text;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.Genexus.Common.Objects;
using System.Collections.Generic;
using Jalnora.Genexus.Common.Parts.SDT;
using System.Linq;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.Genexus.Common.Parts;
using System.Collections.ObjectModel;
using Jalnora.SELDAZO.Common;
using System.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Owl;
using LanviRa.Utils.CodeParser;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the fixed controls, variables and methods, with names built from the
	// {InternalName} pattern. The per-row ones are added by GetDynamicVariables, GetDynamicMethods
	// and GetDynamicControls. Generated code finds any of them only through the ids used here, via
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("ContainerTable", default(ControlType_Enum), ControlVisibilityType_Enum.Design, "{InternalName}_ContainerTable", true)]
    [ControlDef("HeaderSection", default(ControlType_Enum), ControlVisibilityType_Enum.Design, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", default(ControlType_Enum), ControlVisibilityType_Enum.Design, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("EmptyStateTextblock", default(ControlType_Enum), ControlVisibilityType_Enum.Design, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("GroupInnerTable", default(ControlType_Enum), ControlVisibilityType_Enum.Design, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("AddAction", default(ControlType_Enum), ControlVisibilityType_Enum.Design, "{InternalName}_AddAction", true)]
    [ControlDef("Group", default(ControlType_Enum), ControlVisibilityType_Enum.Design, "{InternalName}_ContainerGroup", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Design, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Design, "{InternalName}_EnabledFilters", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Design, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Design, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Design, "'E_{InternalName}_AddFilter'", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Caption of the group in the non-collapsible layouts. Its default comes from
		// GetDefaultValue. The collapsible header in GetAbstractWebForm shows the settings'
		// AdvancedFiltersTitle instead of this value.
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get
			{
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}

		// When this is null or empty, HasEmptyStateText is false, so neither form emits the
		// empty-state row and the generated visibility code never touches its textblock.
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
            get
            {
                return GetPropertyValue<string>("EmptyStateText");
            }
            set
            {
                SetPropertyValue("EmptyStateText", value);
            }
		}

		// Supplies defaults for Title and EmptyStateText from the web panel designer settings. It
		// returns true only when a non-null value was found, so a null setting or any other
		// property name yields false with value null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
					break;
				case "EmptyStateText":
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
					break;
				default:
					value = null;
					break;
			}
			return value != null;
		}

		// Advanced filters compile only when the root form uses smooth UX and the parent grid is
		// not an SDT grid. Each failure adds a DoNotCompile error positioned at this node and
		// returns false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
			{
				if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)//If SDT Grid
				{
					output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.DoNotCompile, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
				return true;
			}
			output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.DoNotCompile, new IPosition[] { new FormDesignerPosition(this) }));
			return false;
		}

		// Declares one combo variable per row, numbered 1..N; for example, N = 3 gives ids
		// FilterOption_1..FilterOption_3 named {InternalName}_FilterOption1..3. GetVariables and
		// all code generation look these up by the same ids.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Design, GetVariableNamePatternForFilterOption(i), true));
			}
			return variables;
		}

		// Iterator that yields nothing when there are no children; otherwise it yields
		// EnabledFilters, SelectedOption and one FilterOption per row, all numeric. A fresh
		// Variable is created for each yield, so nothing is shared between them.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable v;
			if (GetOptionalFilterCount() > 0)
			{
				v = new Variable(varPart);
				v.Type = eDBType.NUMERIC;
				yield return new FormVariable(v, "EnabledFilters");
				v = new Variable(varPart);
				v.Type = eDBType.NUMERIC;
				yield return new FormVariable(v, "SelectedOption");
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					v = new Variable(varPart);
					v.Type = eDBType.NUMERIC;
					// Only the per-row combo variables get a ControlType property set here.
					v.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(v, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Adds two events per row: a user event 'E_{InternalName}_DeleteRow{i}' handled by
		// GenerateDeleteFilterRowEvent, and the combo's own Click event. For example, N = 2 yields
		// four methods.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Design, GetEventNamePatternForDeleteEvent(i), true));
				methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Design, GetEventNamePatternForClickEvent(i), true));
			}
			return methods;
		}

		// Resolves the per-row ids by scanning rows 1..N. A delete id returns code specific to its
		// row, while every click id returns the same body. Any other id, including the statically
		// declared methods, is left to the base implementation.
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

		// No generated method takes parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters are not kept for any method.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Emits grid-refresh code. First, every child's main variable is reset: Boolean-based to
		// False, anything else to SetEmpty. Then, for each row, a Do Case on that row's
		// FilterOption copies the row variable of the chosen child (option k is the k-th child,
		// 1-based) into that child's main variable. For example, if row 1 has option 2, the second
		// child's main variable receives its row-1 value. Option 0 matches no Case, so that row
		// contributes nothing.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] vars = GetChildrenByType<VariableNode>().ToArray();
			VariableNode var;
			//Reset the filter variables
			for (int i = 0; i < vars.Length; i++)
			{
				var = vars[i];
				// A child with no BasedOn, or with a non-Boolean type, is cleared with SetEmpty
				// instead of False.
				if (var.BasedOn != null && var.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) == eDBType.BOOLEAN)
				{
					sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
					continue;
				}
				sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
			}
			// The inner loop uses vars, so option numbers follow the child order returned by
			// GetChildrenByType, the same order the combos are filled in.
			for (int opt = 1; opt <= GetOptionalFilterCount(); opt++)
			{
				sb.AppendLine("Do Case");
				for (int i = 0; i < vars.Length; i++)
				{
					var = vars[i];
					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(opt)) + " = " + (i + 1).ToString());
					sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(opt)));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits initialization code only when there are children. It zeroes EnabledFilters and
		// runs ShowEnabledFilters. When collapsible filters are enabled and the start state is
		// anything but Expanded, it hides the inner table and applies the closed header classes.
		// Finally it zeroes every row's FilterOption.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{

			WebPanelDesignerSettings settings;
			if (GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&"+ GetVariableNameFromId("EnabledFilters") +" = 0");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
				settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
				{
					sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
				}
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) +" = 0");
				}
			}
		}

		// For each child i whose main variable is not empty, the emitted code sets SelectedOption
		// to i+1 and calls AddSavedAdvancedFilter, which fills the next free row. For example,
		// with children A, B and C where only C has a value, row 1 is restored with option 3
		// holding C's value.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] vars = GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < vars.Length; i++)
			{
				sb.AppendLine("If not &" + vars[i].GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = " + (i+1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Builds the ShowEnabledFilters body, or returns null with no children. The combos are
		// rebuilt first, so each FilterOption holds its final, de-duplicated value before the row
		// and variable visibility Cases read it.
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
			return null;
		}

		// For each row i, the emitted code: stores the current selection in SelectedOption; clears
		// the combo; adds the empty item with value 0; adds option j+1 for each child. From row 2
		// on, an option is added only if no earlier row holds it. The selection is then restored,
		// or reset to 0 if an earlier row already took it. Rows are processed top-down, so earlier
		// rows win. For example, with children A and B where row 1 selects 2, row 2 offers only A,
		// and a row-2 value of 2 becomes 0.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings;
			settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			string[] conds;
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// Row 1 has no earlier rows, so it needs no guard; an empty conds array would
					// otherwise produce a bare "If".
					if (i != 1)
					{
						//Only the options not selected in the previous rows
						conds = new string[i - 1];
						// For row i = 3 and option j+1 = 1, this builds "&X_FilterOption1 <> 1 and
						// &X_FilterOption2 <> 1".
						for (int k = 1; k < i; k++)
						{
							conds[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> " + (j + 1).ToString();
						}
						sb.AppendLine("If " + string.Join(" and ", conds));
					}
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(" + (j + 1).ToString() + ", \"" + optionalFilters[j].GetDescriptionValue() + "\")");
					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}
				// Same guard as above, but it compares earlier rows against the saved selection
				// rather than against a literal option number.
				if (i != 1)
				{
					conds = new string[i - 1];
					for (int k = 1; k < i; k++)
					{
						conds[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", conds));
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

		// Emits one Case for each EnabledFilters value from 0 to N, N+1 Cases in all. For value v,
		// rows 1..v are visible, the empty-state text shows only at 0, and the Add action hides
		// once v equals N. For example, with N = 2 and v = 1, row 1 is True, row 2 is False and
		// AddAction is True. The bool ToString values "True" and "False" are written straight into
		// the generated code.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			int optionalFilterCount = GetOptionalFilterCount();
			sb.AppendLine("Do Case");
			for (int i = 0; i <= optionalFilterCount; i++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
				if (HasEmptyStateText())
				{
					sb.AppendLine(GetControlNameFromId("EmptyStateTextblock") + ".Visible = " + (i == 0).ToString());
				}
				for (int currRow = 1; currRow <= optionalFilterCount; currRow++)
				{
					sb.AppendLine(GetControlNameFromId(GetControlInternalIdForFilterRow(currRow)) + ".Visible = " + (currRow <= i).ToString());
				}
				sb.AppendLine(GetControlNameFromId("AddAction") + ".Visible = " + (optionalFilterCount != i).ToString());
			}
			sb.AppendLine("EndCase");
		}

		// For each row, every child's row variable is first hidden; then a Do Case on the row's
		// FilterOption shows only the chosen child's variable, after reloading its items. A row
		// with option 0 matches no Case and so shows no filter variable.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			//Filter Variable visibility
			VariableNode var;
			for (int opt = 1; opt <= GetOptionalFilterCount(); opt++)
			{
				//Hide all filters of the row
				VariableNode[] vars = optionalFilters;
				for (int i = 0; i < vars.Length; i++)
				{
					var = vars[i];
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(opt)) + ".Visible = False");
				}
				sb.AppendLine("Do Case");
				for (int selectedOption = 0; selectedOption < optionalFilters.Length; selectedOption++)
				{
					var = optionalFilters[selectedOption];
					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(opt)) + " = " + (selectedOption + 1));
					AppendRefreshFilterDynamicContent(var, opt, sb);
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(opt)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Acts only on children whose control info is a DynamicComboBox or DynamicListBox; other
		// children get no code. The emitted code saves the row value into the child's main
		// variable, which serves as temporary storage, then clears the row combo and optionally
		// adds the empty item. It reloads items from attributes or from a data provider and copies
		// the saved value back, so the selection survives the reload.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode info = var.GetChildByType<ControlInfoNode>();
			string optionFilterVariable;
			string optionFilterVariableDataProvider;
			DataSourceFrom_Enum dsf;
			Attribute dpItemValues;
			Attribute dpItemDescription;
			DataProvider dp;
			SDT outputSdt;
			SDTItem descriptionItem;
			KBModel model;

			// A child without a ControlInfoNode is skipped here.
			if (info != null && (info.ControlType == LanviRaControlType_Enum.DynamicComboBox || info.ControlType == LanviRaControlType_Enum.DynamicListBox))
			{
				model = ((FormDesignerPart)FormDesignerPart).Model;
				optionFilterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
				sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionFilterVariable);
				sb.AppendLine("&" + optionFilterVariable + ".Clear()");
				if (info.EmptyItem)
				{
					sb.AppendLine("&" + optionFilterVariable + ".AddItem(nullvalue(&" + optionFilterVariable + "), \"" + info.EmptyItemText + "\")");
				}

				dsf = info.DataSourceFrom;
				if (dsf == DataSourceFrom_Enum.Attributes)
				{
					// In the attribute path, the values and descriptions are resolved as
					// Attributes from the model. The description's type decides whether
					// ".ToString()" is appended, since non-string descriptions need converting to
					// text.
					dpItemValues = info.ItemValues.GetTypedObject(model) as Attribute;
					dpItemDescription = info.ItemDescriptions.GetTypedObject(model) as Attribute;
					sb.AppendLine("For Each");
					if (info.SortDescriptions)
					{
						// With SortDescriptions set, the For Each is ordered by the description
						// attribute.
						sb.AppendLine("order " + dpItemDescription.Name);
					}
					if (info.Conditions != null && info.Conditions.Data != null)
					{
						// Conditions are split on ';', trimmed, and empty pieces are dropped. For
						// example, "A > 1; ; B = 2" yields two where lines.
						foreach (string s in info.Conditions.Data.Split(';').Select(x => x.Trim()).Where(x => !String.IsNullOrEmpty(x)))
							sb.AppendLine("where " + s);
					}
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(dpItemDescription.Type))
					{
						sb.AppendLine("&" + optionFilterVariable + ".AddItem(" + dpItemValues.Name + "," + dpItemDescription.Name + ")");
					}
					else
					{
						sb.AppendLine("&" + optionFilterVariable + ".AddItem(" + dpItemValues.Name + "," + dpItemDescription.Name + ".ToString())");
					}
					sb.AppendLine("EndFor");
				}
				else if (dsf == DataSourceFrom_Enum.DataProvider)
				{
					// In the data-provider path, the loop variable is the ControlInfoNode's
					// DataProviderSdtItem variable. The Parameters text, trimmed, is placed
					// verbatim between the provider's parentheses.
					dp = (DataProvider)info.DataProvider.GetKBObject(model);
					optionFilterVariableDataProvider = info.GetVariableNameFromId("DataProviderSdtItem");
					outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
					// Looks up the description item among the root items of the provider's output
					// SDT, matching names case-insensitively through ToLower. Its type chooses the
					// ToString branch below.
					descriptionItem = (SDTItem)((IEnumerable<IStructureItem>)((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items).FirstOrDefault(item => item.Name.ToLower() == info.DataProviderItemDescriptions.ToLower());
					if (info.Parameters != null && info.Parameters.Data != null)
					{
						sb.AppendLine("For &" + optionFilterVariableDataProvider + " in " + dp.Name + "(" + info.Parameters.Data.Trim() + ")");
					}
					else
					{
						sb.AppendLine("For &" + optionFilterVariableDataProvider + " in " + dp.Name + "()");
					}
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
					{
						sb.AppendLine("&" + optionFilterVariable + ".AddItem(&" + optionFilterVariableDataProvider + "." + info.DataProviderItemValues + ",&" + optionFilterVariableDataProvider + "." + info.DataProviderItemDescriptions + ")");
					}
					else
					{
						sb.AppendLine("&" + optionFilterVariable + ".AddItem(&" + optionFilterVariableDataProvider + "." + info.DataProviderItemValues + ",&" + optionFilterVariableDataProvider + "." + info.DataProviderItemDescriptions + ".ToString())");
					}
					sb.AppendLine("EndFor");
				}
				// Restores the value saved before the Clear, so the selection survives the reload.
				sb.AppendLine("&" + optionFilterVariable + " = &" + var.GetEffectiveVariableName());
			}
		}

		// Add event body, or null with no children. For each current count r below N, a Case
		// raises EnabledFilters to r+1 and resets the new row's option to 0 and its row variables:
		// Boolean-based to False, anything else to SetEmpty. A final Case caps any count of N or
		// more at N. For example, with N = 3 and EnabledFilters = 1, the count becomes 2 and
		// FilterOption2 becomes 0.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (GetOptionalFilterCount() > 0)
			{
				int maxFilters = GetOptionalFilterCount();
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Do Case");
				for (int rowNumber = 0; rowNumber < maxFilters; rowNumber++)
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + rowNumber);
					sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (rowNumber + 1).ToString());
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(rowNumber + 1)) + " = 0");
					foreach (VariableNode var in GetChildrenByType<VariableNode>())
					{
						if (var.BasedOn == null || var.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) != eDBType.BOOLEAN)
						{
							sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(rowNumber + 1)) + ".SetEmpty()");
							continue;
						}
						sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(rowNumber + 1)) + " = False");
					}
				}
				// This Case catches a full or out-of-range count, so Add never exceeds N rows.
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + maxFilters);
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + maxFilters);
				sb.AppendLine("EndCase");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
				return sb.ToString();
			}
			return null;
		}

		// Like the Add event, but the new row takes SelectedOption and receives the chosen child's
		// main-variable value. The emitted code first expands the section when collapsible filters
		// start Collapsed. Unlike the other generators, it returns code even with no children,
		// leaving only the ">= 0" Case.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			int maxFilters = GetOptionalFilterCount();
            StringBuilder sb;
			sb = new StringBuilder();
			int opt = 0;
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}
			sb.AppendLine("Do Case");
			for (int rowNumber = 0; rowNumber < maxFilters; rowNumber++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + rowNumber);
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (rowNumber + 1).ToString());
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(rowNumber + 1)) + " = &" + GetVariableNameFromId("SelectedOption"));
				foreach (var varNode in GetChildrenByType<VariableNode>())
				{
					if (varNode.BasedOn == null || varNode.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) != eDBType.BOOLEAN)
					{
						sb.AppendLine("&" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(rowNumber + 1)) + ".SetEmpty()");
						continue;
					}
					sb.AppendLine("&" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(rowNumber + 1)) + " = False");
				}
				sb.AppendLine("Do Case");
				// opt restarts at 1 for every row so the Case numbers match the option values j+1
				// given to the combo items, in the same child order.
				opt = 1;
				foreach (var varNode in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("SelectedOption") + " = " + opt);
					sb.AppendLine("&" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(rowNumber + 1)) + " = &" + varNode.GetEffectiveVariableName());
					opt++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + maxFilters);
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + maxFilters);
			sb.AppendLine("EndCase");
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

			return sb.ToString();
		}

		// Delete event for one row. The emitted code lowers EnabledFilters, shifts every later row
		// up by one (option and each child's row variable), and then clears row N. It reruns
		// ShowEnabledFilters and lets the parent grid append its refresh call. For example, with N
		// = 3, deleting row 1 gives row1←row2, row2←row3, and row 3 cleared; deleting row N only
		// clears row N.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb;
			sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " -= 1");
			int maxRows = GetOptionalFilterCount();
			for (int currentRow = row; currentRow < maxRows; currentRow++)
			{
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(currentRow)) + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(currentRow + 1)));
				foreach (VariableNode varNode in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine("&" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(currentRow)) + " = &" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(currentRow + 1)));
				}
			}
			// Clears the last row rather than the last enabled one; rows past EnabledFilters are
			// already hidden by the visibility Case.
			sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(maxRows)) + " = 0");
			foreach (VariableNode varNode in GetChildrenByType<VariableNode>())
			{
				if (varNode.BasedOn == null || varNode.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) != eDBType.BOOLEAN)
				{
					sb.AppendLine("&" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(maxRows)) + ".SetEmpty()");
					continue;
				}
				sb.AppendLine("&" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(maxRows)) + " = False");
			}
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		// Shared by every row's combo click. Rerunning ShowEnabledFilters removes the new choice
		// from the other rows' combos and shows the matching filter variable.
		private string GenerateFilterOptionClickEvent()
		{
			return "Do " + GetEventNameFromId("ShowEnabledFilters");
		}

		// Returns null when collapsible filters are off. Otherwise the emitted code toggles the
		// inner table's visibility and swaps the header section and textblock classes between the
		// open and closed pairs.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb;
				sb = new StringBuilder();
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

		// Classic web form markup, or an empty string with no children. The structure is: a group
		// titled with Title, an inner table, the optional empty-state row, one row per filter, and
		// the Add row. This form has no collapsible header; only GetAbstractWebForm emits one.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			WebPanelDesignerSettings settings;
			int rowNumber;
			if (GetOptionalFilterCount() > 0)
			{
				settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				sb = new StringBuilder();
				sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
				sb.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));
				//Empty state row
				if (HasEmptyStateText())
				{
					sb.Append(WebForm.BeginTableRow());
					sb.Append(WebForm.BeginTableCell());
					sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
					sb.Append(WebForm.EndTableCell());
					sb.Append(WebForm.EndTableRow());
				}
				//Rows with the user filters
				for (rowNumber = 1; rowNumber <= GetOptionalFilterCount(); rowNumber++)
				{
					AppendHTMLFormForFilterRow(sb, rowNumber, settings);
				}
				//Add button row
				AppendHTMLFormForAddButtonRow(sb, settings);
				sb.Append(WebForm.EndTable());
				sb.Append(WebForm.EndGroup());
				return sb.ToString();
			}
			return string.Empty;
		}

		// Each filter row is a nested table named by the row's control id. It holds the delete
		// action, which is an image when the settings give one and a button otherwise, both
		// raising the row's delete event. Next come the option combo and one cell per child with
		// that child's row variable, with the label hidden and dynamic control info turned static.
		// Every child appears in every row; the generated visibility code shows one at a time.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> imageProps;
			Dictionary<string, object> varProps;
			//Filter row
			sb.Append(WebForm.BeginTableRow() + WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			//Remove Filter
			if (settings.RemoveFilterActionImage != null)
			{
				imageProps = new Dictionary<string, object>();
				imageProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProps));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());
			//Optional Filter Value
			sb.Append(WebForm.BeginTableCell());
			varProps = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, varProps));
			sb.Append(WebForm.EndTableCell());
			//Actual Filter
			foreach(VariableNode variable in GetChildrenByType<VariableNode>())
			{
				// The child's own properties are reused so the row variable looks like the child,
				// and the control-type rewrite then strips its data-source settings.
				varProps = variable.GetPropertiesForAttributesSectionVariable();
				variable.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
				sb.Append(WebForm.EndTableCell());
			}
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// The Add row holds an image when the settings give one and a button otherwise; either
		// raises the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> imageProps = new Dictionary<string, object>();
			//Add Image row
			sb.Append(WebForm.BeginTableRow() + WebForm.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				imageProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageProps));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add")));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Declares two controls per row: the row table AdvancedFilterRow_i and the delete action
		// DeleteAction_i. The forms and the visibility code find them by these ids.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.Design, GetControlNamePatternForFilterRow(i), true));
				controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.Design, GetControlNamePatternForDeleteAction(i), true));
			}
			return controls;
		}

		// Responsive layout, or an empty string with no children. With collapsible filters, a
		// container table holds a header row and a content row. The header textblock raises
		// ToggleSection, shows the settings' title, and always starts with the open classes; any
		// initial collapse is applied at runtime by the code from
		// AppendBeforeFilterValueChangeInitializationCode. Without collapsing, the content sits in
		// a group titled with Title.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			WebPanelDesignerSettings Settings;
			Dictionary<string, object> boundItems;
			if (GetOptionalFilterCount() > 0)
			{
				Settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				sb = new StringBuilder();
				if (Settings.GenerateCollapsibleAdvancedFilters)
				{
					//Container table
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
					//Header row
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					boundItems = new Dictionary<string, object>();
					boundItems["Event"] = GetEventNameFromId("ToggleSection");
					sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Settings.AdvancedFiltersTitle, boundItems));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndTable());
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					//Content row
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					AppendAdvancedFiltersContent(Settings, sb);
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndTable());
				}
				else
				{
					sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Settings.AdvancedFilterGroupClass, Title));
					AppendAdvancedFiltersContent(Settings, sb);
					sb.Append(WebLayoutHelper.EndGroup());
				}
				return sb.ToString();
			}
			return string.Empty;
		}

		// Same content structure as the classic form: the inner table named GroupInnerTable (the
		// target of the toggle and collapse code), the optional empty-state row, the N filter rows
		// and the Add row.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			//Group Inner table
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));
			if (HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			//Filter rows
			for (int rowNumber = 1; rowNumber <= GetOptionalFilterCount(); rowNumber++)
			{
				//Row
				AppendAbstractFormForFilterRow(sb, rowNumber, settings);
			}
			//Add button row
			AppendAbstractFormForAddButtonRow(sb, settings);
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Responsive version of AppendHTMLFormForFilterRow. Here the image's event, alt and title
		// all go through imageProps under "eventGX", "alt" and "title", and the combo's label is
		// hidden explicitly.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> varProps;
			Dictionary<string, object> imageProps;
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			//Container for each filter
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			//Remove filter icon
			if (settings.RemoveFilterActionImage != null)
			{
				imageProps = new Dictionary<string, object>();
				imageProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				imageProps["alt"] = settings.RemoveFilterActionAlternateText;
				imageProps["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageProps));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			//Filter option combo
			sb.Append(WebLayoutHelper.BeginTableCell());
			varProps = new Dictionary<string, object>();
			varProps["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, varProps));
			sb.Append(WebLayoutHelper.EndTableCell());
			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			//Close
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		//Turns dynamic controls into static ones
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool transform = false;
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 4)
				{
					transform = true;
					varProps["ControlType"] = 0;
				}
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 7)
				{
					transform = true;
					varProps["ControlType"] = 6;
				}
				if (transform)
				{
					string[] toDelete = new string[] {"DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues",
						"ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator",
						"ControlSortDescription"};
					// The keys are copied with ToArray before removing, because removing from the
					// dictionary while enumerating Keys would throw InvalidOperationException.
					foreach(string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray()) //Remove unnecesarry properties for static controls
					{
						varProps.Remove(key);
					}
				}
			}
		}

		// Responsive Add row. An image carries alt, title and the Add event in its props, while a
		// button takes the event directly.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> imageProps;
			//Add icon
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				imageProps = new Dictionary<string, object>();
				imageProps["alt"] = settings.AddFilterActionAlternateText;
				imageProps["title"] = settings.AddFilterActionTooltip;
				imageProps["eventGX"] = GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imageProps));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add")));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// These four fixed theme class names form the open and closed pairs used by ToggleSection,
		// the initial collapse and the expand in AddSavedAdvancedFilter; changing one affects all
		// three.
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

		// Ids use an underscore before the row number, while name patterns do not. For example,
		// row 2 gives id "AdvancedFilterRow_2" and name "{InternalName}_AdvancedFilterRow2". Only
		// the ids are used for lookups.
		private string GetControlInternalIdForFilterRow(int i)
		{
			return "AdvancedFilterRow_" + i;
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			return "{InternalName}_AdvancedFilterRow" + i;
		}

		private string GetControlInternalIdForDeleteAction(int i)
		{
			return "DeleteAction_" + i;
		}

		private string GetControlNamePatternForDeleteAction(int i)
		{
			return "{InternalName}_DeleteAction" + i;
		}

		// Row combo variable: id "FilterOption_i" and name "{InternalName}_FilterOption{i}". The
		// click event pattern below refers to this same name.
		private string GetVariableInternalIdForFilterOption(int i)
		{
			return "FilterOption_" + i;
		}

		private string GetVariableNamePatternForFilterOption(int i)
		{
			return "{InternalName}_FilterOption" + i;
		}

		// The click event is bound to the combo variable's own Click, so its name pattern starts
		// with "&".
		private string GetEventInternalIdForClickEvent(int i)
		{
			return "FilterOption" + i + "_Click";
		}

		private string GetEventNamePatternForClickEvent(int i)
		{
			return "&{InternalName}_FilterOption" + i + ".Click";
		}

		// The delete event is a quoted user event; for example, row 3 gives
		// "'E_{InternalName}_DeleteRow3'".
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return "DeleteRow_" + i;
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return "'E_{InternalName}_DeleteRow" + i + "'";
		}

		// Counts all children. This one number sets both how many rows are generated and the upper
		// bound on the option values.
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
