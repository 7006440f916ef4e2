/*
 * Defines a grid designer node that lets the user add, choose and remove optional filter rows at
 * run time. It emits both the event and subroutine source and the form markup for those rows. The
 * number of rows equals the node's child count, and each VariableNode child is one selectable
 * filter option, numbered from 1 in child order. Every row owns a combo variable holding the
 * chosen option number plus its own copy of each filter variable. EnabledFilters counts the
 * visible rows, and SelectedOption is scratch storage. Add, AddSavedAdvancedFilter, the per-row
 * delete events and the combo clicks all finish by running ShowEnabledFilters, which rebuilds the
 * combos and sets what is visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the fixed controls, variables and methods with name patterns in which
	// {InternalName} stands for the node's name; the per-row ones are declared at run time by
	// GetDynamicControls, GetDynamicVariables and GetDynamicMethods, using the same row indices
	// that the generated code refers to.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("Group", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Generated, "{InternalName}_ContainerGroup", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Generated, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("AddAction", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Generated, "{InternalName}_AddAction", true)]
	[ControlDef("ContainerTable", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Generated, "{InternalName}_ContainerTable", true)]
	[ControlDef("HeaderSection", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Generated, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Generated, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Generated, "{InternalName}_EmptyStateTextblock", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Generated, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Generated, "{InternalName}_EnabledFilters", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_{InternalName}_ToggleSection'", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Group caption for the non-collapsible layouts; when unset, its default comes from
		// GetDefaultValue.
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
				SetPropertyValue("Title", value);
			}
		}

		// Text of the row shown only while no filter row is enabled; null or empty leaves out both
		// that row and the code that toggles it.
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
				SetPropertyValue("EmptyStateText", value);
			}
		}

		// Supplies defaults from the web panel designer settings for Title and EmptyStateText
		// only; any other property gets null.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "Title")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			}
			else if (propertyName == "EmptyStateText")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
			}
			else
			{
				value = null;
			}
	
			// Returns true only when a value was found, so a null setting counts as having no
			// default.
			return (value != null);
		}

		// Stops at the first failing check and returns false, so at most one error message is
		// added per call.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// Assumes the node sits under a BaseGridNode; SDT grids are rejected here.
			if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		#region Dynamic Variables

		// Declares one generated variable per row, FilterOption_1 up to FilterOption_N, where N is
		// the child count; with no children the collection is empty.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> res = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				res.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Generated, GetVariableNamePatternForFilterOption(i), true));
			}
			return res;
		}

		// Lazy iterator: variables are built only as the caller enumerates, and none at all when
		// there are no children; all of them are of type INT.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				Variable formVar = new Variable(varPart);
				formVar.Type = eDBType.INT;

				// The internal ids passed here ("EnabledFilters", "SelectedOption",
				// "FilterOption_i") have to match the ids used by the VariableDef attributes and
				// by GetDynamicVariables.
				yield return new FormVariable(formVar, "EnabledFilters");

				formVar = new Variable(varPart);
				formVar.Type = eDBType.INT;

				yield return new FormVariable(formVar, "SelectedOption");

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					formVar = new Variable(varPart);
					formVar.Type = eDBType.INT;
					// Each row's option variable gets its ControlType property set to 0 before it
					// is returned.
					formVar.SetPropertyValue("ControlType", 0);

					yield return new FormVariable(formVar, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		#endregion
		#region Methods

		// Two events per row: the delete action's event and the click on that row's option combo;
		// for 3 children that is six methods.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> result = new Collection<MethodDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, GetEventNamePatternForDeleteEvent(i), true));
				result.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, GetEventNamePatternForClickEvent(i), true));
			}

			return result;
		}

		// Finds the row whose delete or click id matches, so that each dynamic method is produced
		// on request; ids that match no row fall through to the base class, which covers the
		// statically declared methods.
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
					// Every row's click event has the same body, so the row index isn't needed
					// here.
					return GenerateFilterOptionClickEvent();
				}
			}

			return base.GetMethod(method);
		}

		// No parameters are generated for any method of this node.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		// Emits code that first clears every filter's main variable (False for Boolean-based ones,
		// SetEmpty otherwise), then copies each row's value into the main variable of the option
		// chosen in that row, so the grid filters on the row values.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();

			for (int i = 0; i < optionalFilters.Length; i++)
			{
				VariableNode optionalFilter = optionalFilters[i];

				// A missing BasedOn reference is handled by the SetEmpty branch.
				if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine(string.Concat("&", optionalFilter.GetEffectiveVariableName(), " = False"));
				}
				else
				{
					sb.AppendLine(string.Concat("&", optionalFilter.GetEffectiveVariableName(), ".SetEmpty()"));
				}
			}

			// For rows j = 1..N one Do Case is emitted over that row's option number; for example,
			// if row 2 has option 3 selected, the third filter's main variable gets row 2's copy
			// of it.
			for (int j = 1; j <= GetOptionalFilterCount(); j++)
			{
				sb.AppendLine("Do Case");
				for (int i = 0; i < optionalFilters.Length; i++)
				{
					VariableNode optionalFilter = optionalFilters[i];

					// Option numbers are 1-based positions in child order; the same numbering is
					// used when the combo items are built.
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), (i + 1)));
					sb.AppendLine(string.Concat("&", optionalFilter.GetEffectiveVariableName(), " = &", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(j))));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Initial state before filter values are applied: no rows enabled, visibility refreshed
		// through ShowEnabledFilters, optionally collapsed, and every row's option reset to 0.
		// Nothing is emitted without children.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine(string.Concat("&", GetVariableNameFromId("EnabledFilters"), " = 0"));
				// ShowEnabledFilters runs with EnabledFilters already at 0, so every filter row is
				// hidden and the Add action shown.
				sb.AppendLine(string.Concat("Do ", GetEventNameFromId("ShowEnabledFilters")));

				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				// The markup always starts in the open state, so any start state other than
				// Expanded has to close the section here.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
				{
					sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
					sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetClosedHeaderSectionClass()));
					sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetClosedHeaderTextblockClass()));
				}

				// 0 is the empty combo item added by AppendFilterOptionVariableInitialization,
				// meaning no option chosen.
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(string.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), " = 0"));
				}
			}
		}

		// For every filter whose main variable already holds a value, emits code that stores its
		// 1-based position in SelectedOption and runs AddSavedAdvancedFilter, which opens a row
		// preloaded with that filter and value.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();

			for (int i = 0; i < optionalFilters.Length; i++)
			{
				VariableNode optionalFilter = optionalFilters[i];

				sb.AppendLine(string.Concat("If not &", optionalFilter.GetEffectiveVariableName(), ".IsEmpty()"));
				// The position i + 1 must use the same child order as AddSavedAdvancedFilter's
				// inner Do Case, which counts options the same way.
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), (i + 1)));
				sb.AppendLine(string.Concat("Do ", GetEventNameFromId("AddSavedAdvancedFilter")));
				sb.AppendLine("EndIf");
			}
		}

		// Body of the ShowEnabledFilters subroutine. The three parts must run in this order: combo
		// rebuild, row visibility, then per-row variable visibility, because the last part reads
		// each row's option after the rebuild may have reset it. Returns null when there are no
		// children.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (GetOptionalFilterCount() > 0)
			{
				VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
				StringBuilder sb = new StringBuilder();

				AppendFilterOptionVariableInitialization(sb, optionalFilters);

                AppendFilterRowVisibilityInitialization(sb);

				AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

				return sb.ToString();
			}

			return null;
		}

		// For each row i, rebuilds its option combo so it lists the empty item plus only options
		// not already chosen in rows 1..i-1, then restores its previous choice if that choice is
		// still free, or resets it to 0 otherwise.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

				// The row's current choice is kept in SelectedOption because Clear() wipes the
				// combo before the choice is restored below.
				sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedOption"), " = &", filterOption));
				sb.AppendLine(string.Concat("&", filterOption, ".Clear()"));
				sb.AppendLine(string.Concat("&", filterOption, ".AddItem(0, \"", settings.AdvancedFilterComboEmptyItemText, "\")"));

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// Row 1 has no earlier rows, so its options are added without a guard; for
					// example, row 3 wraps option 2 in "If <row 1 option> <> 2 and <row 2 option>
					// <> 2".
					if (i > 1)
					{
						string[] conditions = new string[i - 1];
						for (int k = 1; k < i; k++)
						{
							conditions[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), (j + 1));
						}
						sb.AppendLine(string.Concat("If ", string.Join(" and ", conditions)));
					}

					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOption, (j + 1), optionalFilters[j].GetDescriptionValue()));

					if (i > 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				// A choice duplicated by an earlier row is dropped: the guard checks the saved
				// choice against every earlier row's option.
				if (i > 1)
				{
					string[] conditions = new string[i - 1];
					for (int k = 1; k < i; k++)
					{
						conditions[k - 1] = string.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), " <> &", GetVariableNameFromId("SelectedOption"));
					}
					sb.AppendLine(string.Concat("If ", string.Join(" and ", conditions)));
				}

				// Row 1 always gets back its previous choice; for later rows this line sits inside
				// the If guard and the Else branch resets the row to 0.
				sb.AppendLine(string.Concat("&", filterOption, " = &", GetVariableNameFromId("SelectedOption")));

				if (i > 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine(string.Concat("&", filterOption, " = 0"));
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Do Case branch for each possible EnabledFilters value from 0 to N, spelling
		// out explicit True or False visibility for every row.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
            sb.AppendLine("Do Case");
			for (int filterCount = 0; filterCount <= GetOptionalFilterCount(); filterCount++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));

				if (HasEmptyStateText())
				{
					// bool.ToString() gives "True" or "False", which are written straight into the
					// generated code; the empty-state row shows only for a count of 0.
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (filterCount == 0).ToString()));
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(i)), (i <= filterCount).ToString()));
				}

				// Row i is visible when i is at most the count. The Add action hides once all N
				// rows are in use; for example, with N = 3 and a count of 2, rows 1 and 2 show,
				// row 3 hides and Add stays visible.
				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != filterCount).ToString()));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, hides every filter variable's copy in that row, then shows only the copy
		// matching the chosen option; option 0 matches no Case, so the row shows only its combo.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode variable in optionalFilters)
				{
					// Hiding every copy first is what clears a copy left visible by an earlier
					// choice in the same row.
					sb.AppendLine(string.Concat("&", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), ".Visible = False"));
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode variable = optionalFilters[j];

					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), (j + 1)));
					// Reloads the item list of the chosen Select-type filter before showing it, so
					// the list reflects current data each time the subroutine runs.
					AppendRefreshFilterDynamicContent(variable, i, sb);
					sb.AppendLine(string.Concat("&", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), ".Visible = True"));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Only for Select or DynamicSelect controls: emits code that reloads the item list of the
		// filter's copy in the given row while keeping its current value; other control types and
		// filters without control info produce nothing.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();

			if (controlInfo != null && (controlInfo.ControlType == LanviRaControlType_Enum.Select || controlInfo.ControlType == LanviRaControlType_Enum.DynamicSelect))
			{
				string optionalFilterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

				sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), " = &", optionalFilterVariable));
				sb.AppendLine(string.Concat("&", optionalFilterVariable, ".Clear()"));

				if (controlInfo.EmptyItem)
				{
					// The empty item's value is nullvalue of the variable itself, so it matches
					// the variable's type.
					sb.AppendLine(string.Concat("&", optionalFilterVariable, ".AddItem(nullvalue(&", optionalFilterVariable, "), \"", controlInfo.EmptyItemText, "\")"));
				}

				// Items come either from a For Each over the item value and description
				// attributes, or from a loop over the data provider's output items; any other
				// source only clears the list and restores the value.
				if (controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
				{
					Jalnora.Genexus.Common.Objects.Attribute attItemValues = controlInfo.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Jalnora.Genexus.Common.Objects.Attribute attItemDescriptions = controlInfo.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

					sb.AppendLine("For Each");
					if (controlInfo.SortDescriptions)
					{
						sb.AppendLine(string.Concat("order ", attItemDescriptions.Name));
					}

					if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
					{
						// Conditions are split on ';', trimmed, and empty parts dropped, so "A >
						// 1; ;B = 2" emits "where A > 1" and "where B = 2".
						foreach (string condition in controlInfo.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
						{
							sb.AppendLine("where " + condition);
						}
					}

					// Non-string descriptions are converted with ToString() because the item text
					// is written as a string.
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attItemDescriptions.Type))
					{
						sb.AppendLine(string.Concat("&", optionalFilterVariable, ".AddItem(", attItemValues.Name, ",", attItemDescriptions.Name, ")"));
					}
					else
					{
						sb.AppendLine(string.Concat("&", optionalFilterVariable, ".AddItem(", attItemValues.Name, ",", attItemDescriptions.Name, ".ToString())"));
					}
					sb.AppendLine("EndFor");
				}
				else if (controlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
				{
					// The description item is looked up in the provider's OutputSDT structure only
					// to decide whether ToString() is needed.
					DataProvider dataProvider = (DataProvider)var.GetValuesDataProvider();
					string dataProviderItem = var.GetVariableNameFromId("ControlInfoDataProviderItem");
					string itemDescription = var.GetDataProviderItemDescription();
					string itemValue = var.GetDataProviderItemValue();

					Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
					Jalnora.Genexus.Common.Parts.SDT.SDTItem descriptionItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)outputSdt.SDTStructure.Root.GetItem(itemDescription);

                    // The provider is called by its qualified name, with the parameter text taken
                    // from the filter variable node.
                    sb.AppendLine(string.Format("For &{0} in {1}({2})", dataProviderItem, dataProvider.QualifiedName, var.GetDataProviderParameters()));

					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
					{
						sb.AppendLine(string.Concat("&", optionalFilterVariable, ".AddItem(&", dataProviderItem, ".", itemValue, ",&", dataProviderItem, ".", itemDescription, ")"));
					}
					else
					{
						sb.AppendLine(string.Concat("&", optionalFilterVariable, ".AddItem(&", dataProviderItem, ".", itemValue, ",&", dataProviderItem, ".", itemDescription, ".ToString())"));
					}
					sb.AppendLine("EndFor");
				}

				sb.AppendLine(string.Concat("&", optionalFilterVariable, " = &", var.GetEffectiveVariableName()));
			}
		}

		// Body of the Add event: a Do Case on EnabledFilters that enables the next row, resets its
		// option to 0 and clears that row's copies of every filter, then runs ShowEnabledFilters.
		// Returns null when there are no children.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
            if (GetOptionalFilterCount() > 0)
            {
                int filterCount = GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");
                // Branches run for counts 0..N-1; for example, with a count of 1 the count becomes
                // 2 and row 2 is reset.
                for (int i = 0; i < filterCount; i++)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), (i + 1)));
                    sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                    foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                    {
                        if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                        {
                            sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                        else
                        {
                            sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                    }
                }
                // Any count already at or above N is clamped to N, so Add never enables more rows
                // than exist.
                sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine("EndCase");
                sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

                return sb.ToString();
            }

            return null;
        }

		// Body of AddSavedAdvancedFilter: like Add, but the new row's option is taken from
		// SelectedOption and that filter's row copy is filled from its main variable. The caller
		// must set SelectedOption first, as the code from
		// AppendAfterFilterValueChangeInitializationCode does.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			int filterCount = GetOptionalFilterCount();

			if (filterCount == 0)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();

			// With CollapsedByDefault the section is opened so that a row restored from a saved
			// value is visible; the other start states are left as they are.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.CollapsedByDefault)
			{
				sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
				sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetOpenHeaderSectionClass()));
				sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetOpenHeaderTextblockClass()));
			}

			sb.AppendLine("Do Case");
			for (int i = 0; i < filterCount; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), (i + 1)));
				// The row's combo is set directly from SelectedOption; ShowEnabledFilters then
				// keeps that choice unless an earlier row already uses the same option.
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				// The option counter follows GetChildrenByType order, so SelectedOption k copies
				// the k-th filter's main variable into its row copy.
				sb.AppendLine("Do Case");
				int option = 1;
				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
					sb.AppendLine(string.Concat("&", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)), " = &", var.GetEffectiveVariableName()));
					option++;
				}
				sb.AppendLine("EndCase");
			}

			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
			sb.AppendLine("EndCase");

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
		}
        		
		// Delete event for a row: decrements EnabledFilters and shifts every later row up by one,
		// copying both the option and all filter copies. It then clears row N, refreshes
		// visibility and appends the grid's refresh call, so the grid is filtered again without
		// the removed row.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

			int filterCount = GetOptionalFilterCount();

			// For N = 3 and row 1: row 1 takes row 2, row 2 takes row 3, then row 3 is cleared;
			// deleting row 3 skips the loop and only clears row 3.
			for (int i = row; i < filterCount; i++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			// Row N is cleared regardless of which row was deleted, because after the shift its
			// contents also sit in row N-1.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))));

			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
				}
			}

			// ShowEnabledFilters must run after the shift so that combos and visibility match the
			// moved values.
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			// The refresh call is emitted last, after the row state has been rebuilt.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			grid.AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// A click on any row's combo reruns ShowEnabledFilters, so the matching filter copy
		// appears and later rows drop the newly chosen option.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		// Body of the ToggleSection event: flips the inner table's visibility and swaps the header
		// section and textblock between their open and closed classes. Returns null when
		// collapsible filters are turned off.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();
				
				// The current visibility of the inner table is what decides the direction of the
				// toggle.
				sb.AppendLine(string.Concat("If ", GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
				sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
				sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetClosedHeaderSectionClass()));
				sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetClosedHeaderTextblockClass()));
				sb.AppendLine("Else");
				sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
				sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetOpenHeaderSectionClass()));
				sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetOpenHeaderTextblockClass()));
				sb.AppendLine("EndIf");

				return sb.ToString();
			}
			
			return null;
		}

        #endregion
        #region IWebFormGenerator

		// Builds the form markup: a titled group holding an inner table with the optional
		// empty-state row, one row per child, and the Add row. With no children an empty string is
		// returned and nothing is emitted.
		public string GetWebForm(WebFormPart webFormPart)
		{
            if (GetOptionalFilterCount() > 0)
            {
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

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

				// Every row is emitted up front; at run time ShowEnabledFilters hides the ones
				// beyond EnabledFilters.
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					AppendHTMLFormForFilterRow(sb, i, settings);
				}

				AppendHTMLFormForAddButtonRow(sb, settings);

				sb.Append(WebForm.EndTable());

				sb.Append(WebForm.EndGroup());

				return sb.ToString();
			}

			return string.Empty;
		}

		// Emits one nested table per row: a delete action (an image when a remove image is
		// configured, else a button bound to the row's delete event), the option combo, then one
		// cell holding the row's copy of each filter, visibility being left to ShowEnabledFilters.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
				sb.Append(WebForm.BeginTableRow());
					sb.Append(WebForm.BeginTableCell());

						if (settings.RemoveFilterActionImage != null)
						{
							Dictionary<string, object> img = new Dictionary<string, object>();
							img["alt"] = settings.RemoveFilterActionAlternateText;
							sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, img));
						}
						else
						{
							sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
						}

					sb.Append(WebForm.EndTableCell());
					sb.Append(WebForm.BeginTableCell());

						Dictionary<string, object> controlProps = new Dictionary<string, object>();

						sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, controlProps));

					sb.Append(WebForm.EndTableCell());

						// A Select or DynamicSelect filter is emitted as a combo box with its
						// data-source properties removed; its items are filled instead by the code
						// from AppendRefreshFilterDynamicContent.
						foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
						{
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
		
		// Add row: an image with alternate text when an add image is configured, otherwise a
		// captioned button, both bound to the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> img;

			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
				if (settings.AddFilterActionImage != null)
				{
					img = new Dictionary<string, object>();
					img["alt"] = settings.AddFilterActionAlternateText;
					sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, img));
				}
				else
				{
					sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
				}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

        #endregion
        #region IAbstractWebFormGenerator

        // Two dynamic controls per row, the row table and its delete action, using the same ids
        // that the markup and the visibility code refer to.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controlsCollection = new Collection<ControlDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controlsCollection.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Generated, GetControlNamePatternForFilterRow(i), true));
                controlsCollection.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Generated, GetControlNamePatternForDeleteAction(i), true));
            }

            return controlsCollection;
        }

		// Builds the abstract layout counterpart of GetWebForm. With collapsible filters enabled
		// the content sits under a clickable header; otherwise it sits in a titled group. Returns
		// an empty string when there are no children.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if(GetOptionalFilterCount() > 0)
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder sb = new StringBuilder();

				// The header always starts with the open classes;
				// AppendBeforeFilterValueChangeInitializationCode closes it at run time when the
				// start state requires that.
				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

						sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
						sb.Append(WebLayoutHelper.BeginTableRow());
						sb.Append(WebLayoutHelper.BeginTableCell());

							Dictionary<string, object> varProps = new Dictionary<string, object>();
							// Clicking the header textblock fires ToggleSection; its text is the
							// title from the designer settings.
							varProps["Event"] = GetEventNameFromId("ToggleSection");

							sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, varProps));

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
					// Without collapsing, the group carries the node's Title.
					sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));

					AppendAdvancedFiltersContent(settings, sb);

					sb.Append(WebLayoutHelper.EndGroup());
				}

				return sb.ToString();
			}

			return string.Empty;
		}

		// Inner table named GroupInnerTable, the control that ToggleSection shows and hides:
		// optional empty-state row, one row per child, then the Add row.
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

		// Abstract layout version of AppendHTMLFormForFilterRow; the image variant carries its
		// event, alt text and title in the property dictionary, and the combo is given "None" as
		// its label position.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

						if (settings.RemoveFilterActionImage != null)
						{
							Dictionary<string, object> img = new Dictionary<string, object>();
							img["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
							img["alt"] = settings.RemoveFilterActionAlternateText;
							img["title"] = settings.RemoveFilterActionTooltip;

							sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), img));
						}
						else
						{
							sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
						}

					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.BeginTableCell());

						Dictionary<string, object> controlProps = new Dictionary<string, object>();
						
						controlProps["labelPosition"] = "None";

						sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, String.Empty, null, controlProps));

					sb.Append(WebLayoutHelper.EndTableCell());

						foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
						{
							Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();

							var.AppendAbstractSpecificProperties(varProps, "None", null);

							TransformDynamicControlInfoToStatic(varProps);

							sb.Append(WebLayoutHelper.BeginTableCell());
							sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, String.Empty, null, varProps));
							sb.Append(WebLayoutHelper.EndTableCell());
						}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Turns a Select control type into ComboBox and a DynamicSelect control type into
		// DynamicCombobox, and only when one of those conversions happened strips the data-source
		// properties. Other control types, or a missing ControlType key, leave the dictionary
		// untouched.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool found = false;

				// The is-int checks skip a ControlType stored as some other type instead of
				// throwing on the cast.
				if ((varProps["ControlType"] is int) && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.Select) // Static (SELECT)
				{
					found = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox; // Static (Combo Box)
				}
				if ((varProps["ControlType"] is int) && ((int)varProps["ControlType"] == (int) LanviRaControlType_Enum.DynamicSelect)) // Dynamic Select
				{
					found = true;
					varProps["ControlType"] = (int) LanviRaControlType_Enum.DynamicCombobox; // Dynamic Combo Box
				}

				if (found)
				{
					// These keys describe where the control would load its own items; removing
					// them leaves the item list to the generated refresh code.
					string[] toDelete = {"DataSourceFrom", "DataProvider",	"DataProviderParameters", "ControlItemValues", "ControlItemDescription",
						"DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"	};

					// The matching keys are copied to an array first because removing from a
					// Dictionary while enumerating its Keys throws.
					foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(key);
					}
				}
			}
		}
		
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> img;

			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
				if (settings.AddFilterActionImage != null)
				{
					img = new Dictionary<string, object>();
					img["alt"] = settings.AddFilterActionAlternateText;
					img["title"] = settings.AddFilterActionTooltip;
					img["eventGX"] = GetEventNameFromId("Add");

					sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), img));
				}
				else
				{
					sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
				}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}
		
		// Open and closed class pairs for the collapsible header; the toggle, the initialization
		// and AddSavedAdvancedFilter all swap between them.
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
        #region Private Methods

		// Null and empty both count as having no empty-state text.
		private bool HasEmptyStateText()
		{
			return !String.IsNullOrEmpty(EmptyStateText);
		}

		// Internal id and name pattern methods come in pairs; in the pattern formats the doubled
		// braces produce a literal {InternalName}, so row 2's table pattern is
		// "{InternalName}_AdvancedFilterRow2".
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
		
		// Row indices are 1-based throughout, so FilterOption_1 is the first row's combo.
		private string GetVariableInternalIdForFilterOption(int i)
		{
			return string.Format("FilterOption_{0}", i);
		}

		private string GetVariableNamePatternForFilterOption(int i)
		{
			return string.Format("{{InternalName}}_FilterOption{0}", i);
		}

		// The click event is keyed to the row's option variable: for row 1 the pattern is
		// "&{InternalName}_FilterOption1.Click".
		private string GetEventInternalIdForClickEvent(int i)
		{
			return string.Format("FilterOption{0}_Click", i);
		}

		private string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		// The delete event's pattern is quoted like the static user events, for example
		// "'E_{InternalName}_DeleteRow2'" for row 2.
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// Counts every child, not only VariableNode children, and this count sets the number of
		// rows, combos and dynamic members throughout.
		internal int GetOptionalFilterCount()
		{
			return (Children.Count);
		}
		
		public override int GetHelpPageId()
		{
			return 20593;
		}

        #endregion
    }
}
