/*
 * Generates, for an advanced-filter node inside a grid, the web form markup, variables, controls
 * and event code that let a user add, choose, fill and delete filter rows; the number of rows
 * equals the node's child count. Each row i has an option combo whose value 0 means none and j+1
 * means the j-th VariableNode child, plus a per-row copy of every filter variable, while
 * EnabledFilters counts the shown rows and SelectedOption serves as a shared scratch value. The
 * Add, AddSavedAdvancedFilter, DeleteRow and option-click events change these variables and then
 * call ShowEnabledFilters, which rebuilds each combo's items and the visibility of rows. Grid code
 * calls AppendGridRefreshCode to copy the chosen row values into each filter's own variable, and
 * calls the two initialization helpers to reset the rows and then re-add rows for filters that
 * already hold values.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Factories;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the fixed controls, variables and events; every name pattern is
	// prefixed with the node's internal name, and the per-row items are added at design time by
	// the GetDynamic methods below.
	[NodeDefinition("AdvancedFilters",
		false,
		"LanviRa.Resources.Icons, AdvancedFilters",
		typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]

	[ControlDef("ContainerTable", ControlType_Enum.PANEL, ControlVisibilityType_Enum.DesignAndRuntime, "{InternalName}_ContainerTable", needMetadataTranslation: true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.PANEL, ControlVisibilityType_Enum.DesignAndRuntime, "{InternalName}_GroupInnerTable", needMetadataTranslation: true)]
	[ControlDef("AddAction", ControlType_Enum.PANEL, ControlVisibilityType_Enum.DesignAndRuntime, "{InternalName}_AddAction", needMetadataTranslation: true)]
	[ControlDef("HeaderSection", ControlType_Enum.PANEL, ControlVisibilityType_Enum.DesignAndRuntime, "{InternalName}_HeaderSection", needMetadataTranslation: true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.PANEL, ControlVisibilityType_Enum.DesignAndRuntime, "{InternalName}_HeaderTextblock", needMetadataTranslation: true)]
	[ControlDef("Group", ControlType_Enum.PANEL, ControlVisibilityType_Enum.DesignAndRuntime, "{InternalName}_ContainerGroup", needMetadataTranslation: true)]

	[VariableDef("SelectedOption", VariableVisibilityType_Enum.DesignAndRuntime, "{InternalName}_SelectedOption", needMetadataTranslation: true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.DesignAndRuntime, "{InternalName}_EnabledFilters", needMetadataTranslation: true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.PANEL, ControlVisibilityType_Enum.DesignAndRuntime, "{InternalName}_EmptyStateTextblock", true)]
	[MethodDef("Add", MethodType_Enum.EVENT, MethodVisibilityType_Enum.DesignAndRuntime, @"'E_{InternalName}_AddFilter'", needMetadataTranslation: true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.SUB, MethodVisibilityType_Enum.DesignAndRuntime, "'E_{InternalName}_AddSavedFilter'", needMetadataTranslation: true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.SUB, MethodVisibilityType_Enum.DesignAndRuntime, "'E_{InternalName}_ShowEnabledFilters'", needMetadataTranslation: true)]
	[MethodDef("ToggleSection", MethodType_Enum.EVENT, MethodVisibilityType_Enum.DesignAndRuntime, "'E_{InternalName}_ToggleSection'", needMetadataTranslation: true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{

		// Group caption used by the non-collapsible layouts; when unset, GetDefaultValue supplies
		// AdvancedFiltersTitle from the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute((string)null)]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		// Text shown while no filter row is enabled; when it is null or empty, no empty-state
		// textblock is generated in either layout or in ShowEnabledFilters.
		[BaseDesignerNodeDefaultValueResolverAttribute((string)null)]
		[NodePropertyDefinition]
		public string EmptyStateText
		{
			get { return this.GetPropertyValue<string>("EmptyStateText"); }
			set { this.SetPropertyValue("EmptyStateText", value); }
		}

		// Supplies defaults for the two properties above from the web panel designer settings; it
		// returns true only when that setting is non-null, and any other property name yields null
		// and false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value) //From INodeGetDefaultValue
		{
			switch (propertyName)
			{
				case "Title":
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
					break;
				case "EmptyStateText":
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
					break;
				default:
					value = null;
					break;
			}
			return value != null;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// The cast result is used without a null check, so the root element of the form is
			// expected to be a WebFormNode.
			WebFormNode webform = this.FormDesignerPart.RootElement as WebFormNode;
			// Validation stops at the first failure, so only one of the two errors is reported
			// even when both conditions apply.
			if (!webform.HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// A parent BaseGridNode is required here; the same parent is later used by the delete
			// event to append its refresh call.
			if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		//IDynamicVariablesGenerator
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// Declares one option-combo variable per row, numbered from 1; GetVariables creates
			// the matching variables under the same internal ids.
			var res = new System.Collections.ObjectModel.Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				res.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.DesignAndRuntime, GetVariableNamePatternForFilterOption(i), true));
			}
			return res;
		}

		//IVariablesGenerator
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Without children no variables are yielded, consistent with the empty form and the
			// null event bodies returned elsewhere.
			if (this.Children.Count > 0)
			{
				// EnabledFilters holds the count of visible rows, 0 through the child count, and
				// every Do Case block generated below branches on it.
				yield return new FormVariable(new Variable(varPart) {
					Type = eDBType.NUMERIC
				}, "EnabledFilters");
				// SelectedOption is a scratch value: ShowEnabledFilters uses it to remember a
				// combo's value, and AddSavedAdvancedFilter reads it as the chosen option.
				yield return new FormVariable(new Variable(varPart) {
					Type = eDBType.NUMERIC
				}, "SelectedOption");
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					// Each row's option combo is numeric because options are stored as 0 for the
					// empty item and j+1 for the j-th filter variable.
					var v = new Variable(varPart) { Type = eDBType.NUMERIC };
					v.SetPropertyValue("ControlType", (int)Controls.ControlType_Enum.ComboStatic);
					yield return new FormVariable(v, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		//IDynamicMethodsGenerator
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			// Each row gets two events: a delete event tied to its delete action and a click event
			// on its option combo.
			var res = new System.Collections.ObjectModel.Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				res.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.EVENT, MethodVisibilityType_Enum.DesignAndRuntime, GetEventNamePatternForDeleteEvent(i), true));
				res.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.EVENT, MethodVisibilityType_Enum.DesignAndRuntime, GetEventNamePatternForClickEvent(i), true));
			}
			return res;
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			// The dynamic ids are matched by recomputing them for every row; when none match, the
			// base class resolves the static methods declared by the class attributes.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
				{
					// The delete body depends on the row because it shifts only the rows after the
					// deleted one.
					return GenerateDeleteFilterRowEvent(i);
				}
				if (method.InternalId == GetEventInternalIdForClickEvent(i))
				{
					// The click body is the same for every row, since any option change only needs
					// ShowEnabledFilters to run again.
					return GenerateFilterOptionClickEvent();
				}
			}
			return (string)base.GetMethod(method);
		}

		//IMethodsGenerator
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		//IMethodsGenerator
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// First resets every filter variable (Boolean filters to False, all others to empty), then
		// for each row copies the row's value into the filter selected by that row's combo.
		// Example with rows 1 and 2 and filters A and B: if the row 2 combo holds 2, the block for
		// row 2 runs Case option = 2 and assigns row 2's copy of B to B.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			var optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

			foreach (var c in optionalFilters)
			{
				// BasedOn is null-checked here, whereas the Add, saved-filter and delete
				// generators call it without that check.
				if (c.BasedOn != null && c.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine("&" + c.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + c.GetEffectiveVariableName() + ".SetEmpty()");
				}
			}

			// A row whose combo holds 0 matches no case and so contributes no value.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					var v = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + v.GetEffectiveVariableName() + " = &" + v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits the code that runs before saved filter values are applied: zero enabled rows,
		// refresh the display, optionally start collapsed, and set every option combo to 0.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (this.Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

				WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				// The section starts collapsed whenever collapsing is enabled and the configured
				// start state is anything other than Opened.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Opened)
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

		// Emits one check for each filter variable: when the filter already holds a value, its
		// 1-based position goes into SelectedOption and AddSavedAdvancedFilter adds a row showing
		// it. Example: if only the second filter has a value, the code sets SelectedOption to 2
		// and calls the subroutine once.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			// Unlike the other generators this one does not check for children; with none the loop
			// emits nothing beyond the blank line.
			var optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

			for (int i = 0; i < optionalFilters.Length; i++)
			{
				var v = optionalFilters[i];
				sb.AppendLine("If not &" + v.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Body of the ShowEnabledFilters subroutine, called after every change to the rows. It
		// rebuilds the combos first, then row visibility, then which per-row variable is visible,
		// and the last step reads the combo values that the first step may have reset.
		[BaseDesignerNodeMethodImplementerAttribute("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			VariableNode[] optionalFilters;
			StringBuilder sb;

			// Returns null when there are no children, so no subroutine body is produced.
			if (this.GetOptionalFilterCount() > 0)
			{
				optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
				sb = new StringBuilder();

				AppendFilterOptionVariableInitialization(sb, optionalFilters);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

				return sb.ToString();
			}
			return null;
		}

		// For each row i, rebuilds its combo: it remembers the current value, clears the items,
		// adds the empty item 0, then adds each filter j+1 only when no earlier row has already
		// chosen it. Example for row 3 and the first filter: If option1 <> 1 and option2 <> 1,
		// then AddItem(1, description). Row 1 always lists every filter.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string option = this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

				// The current value is held in SelectedOption because Clear() is emitted next and
				// the value is restored after the items are rebuilt.
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + option);
				sb.AppendLine("&" + option + ".Clear()");
				sb.AppendLine("&" + option + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					if (i != 1)
					{
						// Enumerable.Range(1, i - 1) yields the earlier rows 1..i-1, so each
						// condition compares only against rows above the current one.
						sb.AppendLine("If " + string.Join(" and ", Enumerable.Range(1, i - 1).Select(k => string.Format("&{0} <> {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1))));
					}
					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", option, j + 1, optionalFilters[j].GetDescriptionValue()));
					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				if (i != 1)
				{
					// The remembered value is restored only if no earlier row now holds it;
					// otherwise the row falls back to 0, the empty item, so a filter cannot be
					// chosen in two rows.
					sb.AppendLine("If " + string.Join(" and ", Enumerable.Range(1, i - 1).Select(k => "&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + this.GetVariableNameFromId("SelectedOption"))));
				}
				sb.AppendLine("&" + option + " = &" + this.GetVariableNameFromId("SelectedOption"));
				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + option + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one case for every possible EnabledFilters value from 0 to the row count. In the
		// case for value i, rows 1..i are visible, the empty-state textblock shows only for 0, and
		// the add action hides once all rows are shown. Example with 2 rows and value 1: row 1
		// True, row 2 False, add action True.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			int i;

			sb.AppendLine("Do Case");

			for (i = 0; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));

				if (HasEmptyStateText())
				{
					// The bool is formatted by string.Format, so the generated code receives True
					// or False.
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), i == 0));
				}
				for (int j = 1; j <= GetOptionalFilterCount(); j++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(GetControlInternalIdForFilterRow(j)), j <= i));
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), GetOptionalFilterCount() != i));
			}

			sb.AppendLine("EndCase");
		}

		// For each row, hides every filter variable's per-row copy, then shows only the copy
		// matching the row's option; when the combo holds 0 no case matches and the whole row
		// stays without an input.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (var c in optionalFilters)
				{
					sb.AppendLine("&" + c.GetVariableNameFromId(c.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int k = 0; k < optionalFilters.Length; k++)
				{
					var v = optionalFilters[k];
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), k + 1));
					// Items of a dynamic combo or spinner are reloaded before the copy is made
					// visible, so the input shown is current.
					AppendRefreshFilterDynamicContent(v, i, sb);
					sb.AppendLine("&" + v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		/// <param name="var"> The optional filter variable </param>
		/// <param name="row"> The optional filter number </param>
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();

			if (controlInfo == null)
			{
				return;
			}

			switch (controlInfo.ControlType)
			{
				case LanviRaControlType_Enum.FroggerCombo:
				case LanviRaControlType_Enum.FroggerSpinner:
					string optionalFilterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

					sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalFilterVariable);
					sb.AppendLine("&" + optionalFilterVariable + ".Clear()");
					// The empty item uses nullvalue() of the row variable so that picking it
					// leaves the filter empty.
					if (controlInfo.EmptyItem)
					{
						sb.AppendLine("&" + optionalFilterVariable + ".AddItem(nullvalue(&" + optionalFilterVariable + "), \"" + controlInfo.EmptyItemText + "\")");
					}

					switch (controlInfo.DataSourceFrom)
					{
						case ControlDataSourceFrom_Enum.Attributes:
							// The values and descriptions attributes are used without a null
							// check, so both item references must resolve to attributes in the
							// model.
							Jalnora.Genexus.Common.Objects.Attribute valuesAttribute = controlInfo.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
							Jalnora.Genexus.Common.Objects.Attribute descriptionsAttribute = controlInfo.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

							sb.AppendLine("For Each");
							if (controlInfo.SortDescriptions)
							{
								sb.AppendLine("order " + descriptionsAttribute.Name);
							}
							if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
							{
								// Conditions are split on semicolons and trimmed, with blank parts
								// dropped. Example: "A > 1; ;B = 2" emits two where lines, "where
								// A > 1" and "where B = 2".
								foreach (string condition in controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
								{
									sb.AppendLine("where " + condition);
								}
							}
							// Descriptions of a non-string type are passed through ToString()
							// because the item text is a string.
							if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAttribute.Type))
							{
								sb.AppendLine("&" + optionalFilterVariable + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ")");
							}
							else
							{
								sb.AppendLine("&" + optionalFilterVariable + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ".ToString())");
							}
							sb.AppendLine("EndFor");
							break;
						case ControlDataSourceFrom_Enum.DataProvider:
							DataProvider dataProviderValues = (DataProvider)var.GetValuesDataProvider();
							string itemVariable = var.GetVariableNameFromId("ControlInfoDataProviderItem");
							string descriptionInsideDataProviderSDT = var.GetDataProviderItemDescription();
							string valueInsideDataProviderSDT = var.GetDataProviderItemValue();

							// The data provider's OutputSDT is loaded to find the type of the
							// description field, which decides whether ToString() is added below.
							Jalnora.Genexus.Common.Objects.SDT valuesSDT = dataProviderValues.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
							Jalnora.Genexus.Common.Parts.SDT.SDTItem descriptionItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)valuesSDT.SDTStructure.Root.GetItem(descriptionInsideDataProviderSDT);

							// Iterates over the data provider's output, passing the parameters
							// configured on the filter variable, and adds one item per element.
							sb.AppendLine(string.Format("For &{0} in {1}({2})", itemVariable, dataProviderValues.QualifiedName, var.GetDataProviderParameters()));
							if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
							{
								sb.AppendLine("&" + optionalFilterVariable + ".AddItem(&" + itemVariable + "." + valueInsideDataProviderSDT + ",&" + itemVariable + "." + descriptionInsideDataProviderSDT + ")");
							}
							else
							{
								sb.AppendLine("&" + optionalFilterVariable + ".AddItem(&" + itemVariable + "." + valueInsideDataProviderSDT + ",&" + itemVariable + "." + descriptionInsideDataProviderSDT + ".ToString())");
							}
							sb.AppendLine("EndFor");
							break;
						default:
							break;
					}

					sb.AppendLine("&" + optionalFilterVariable + " = &" + var.GetEffectiveVariableName());
					break;
				default:
					break;
			}
		}

		// Body of the Add event. A Do Case on EnabledFilters runs only the case for the current
		// count: it increments the count, sets the new row's combo to 0 and clears that row's
		// copies. Example with 3 rows and EnabledFilters = 1: it becomes 2, option 2 becomes 0,
		// and row 2's copies are emptied.
		[BaseDesignerNodeMethodImplementerAttribute("Add")]
		public string GenerateAddFilterEvent()
		{
			if (this.Children.Count > 0)
			{
				int optionalFiltersCount = GetOptionalFilterCount();
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Do Case");
				for (int i = 0; i < optionalFiltersCount; i++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
					sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
					sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

					// Boolean filters are reset to False and all others to empty, the same rule
					// AppendGridRefreshCode applies to the filters' own variables.
					foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
					{
						if (v.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
						{
							sb.AppendLine(string.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
						else
						{
							sb.AppendLine(string.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
					}
				}
				// When all rows are already shown, this last case only clamps EnabledFilters to
				// the row count, so no further row is added.
				sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFiltersCount));
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFiltersCount));
				sb.AppendLine("EndCase");
				sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

				return sb.ToString();
			}
			return null;
		}

		// Body of the AddSavedAdvancedFilter subroutine, which expects SelectedOption to hold the
		// 1-based index of the filter to add. It works like Add, but sets the new row's combo to
		// SelectedOption and copies that filter's current value into the row.
		[BaseDesignerNodeMethodImplementerAttribute("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			int numberOfFilters;
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			numberOfFilters = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			// Opens the section only when collapsing is on and the start state is exactly Closed,
			// so a saved filter row is visible when added.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
			{
				sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
				sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
			}

			sb.AppendLine("Do Case");

			for (int i = 0; i < numberOfFilters; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));
				foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
				{
					if (v.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				sb.AppendLine("Do Case");
				// The option counter starts at 1 and follows child order, matching the j+1
				// numbering used by the combo items.
				int option = 1;
				foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), option));
					sb.AppendLine("&" + v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + v.GetEffectiveVariableName());
					option++;
				}
				sb.AppendLine("EndCase");
			}
			// With zero rows no per-row case is emitted, and this case only sets EnabledFilters to
			// 0.
			sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfFilters));
			sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfFilters));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Body of the delete event for one row: decrement the count, shift every later row up by
		// one, clear the last row, refresh the display and then the grid. Example with 3 rows and
		// deletion of row 1: option1 takes option2, option2 takes option3 and copies follow; then
		// option3 becomes 0 and row 3's copies are reset. Deleting the last row skips the shift.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

			int count = GetOptionalFilterCount();

			for (int i = row; i < count; i++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
				foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(count))));

			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count))));
				}
				else
				{
					sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count))));
				}
			}

			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

			// After filters change, the parent grid appends its refresh call so results reflect
			// the removed row.
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// Rerunning ShowEnabledFilters when any option combo is clicked refreshes the items
		// offered by every later row and shows the input matching the new choice.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
		}

		// Body of ToggleSection: it flips the inner table's visibility and switches both header
		// classes between open and closed; null when collapsing is disabled.
		[BaseDesignerNodeMethodImplementerAttribute("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				var sb = new StringBuilder();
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
			else
			{
				return null;
			}

		}

		// Builds the HTML form: a group with the node's Title around an inner table holding the
		// optional empty-state row, one row per filter slot and the add row; empty string without
		// children.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				var settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				var res = new StringBuilder();

				res.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
				res.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));

				if (HasEmptyStateText())
				{
					res.Append(WebForm.BeginTableRow());
					res.Append(WebForm.BeginTableCell());
					res.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
					res.Append(WebForm.EndTableCell());
					res.Append(WebForm.EndTableRow());
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					this.AppendHTMLFormForFilterRow(res, i, settings);
				}

				this.AppendHTMLFormForAddButtonRow(res, settings);

				res.Append(WebForm.EndTable());
				res.Append(WebForm.EndGroup());
				return res.ToString();
			}
			return string.Empty;
		}

		// Each filter row is its own table named by the row control, so ShowEnabledFilters can
		// hide the whole row; cells are the delete action, the option combo, then one per-row copy
		// of each filter variable.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());

			sb.Append(WebForm.BeginTableCell());
			// An image is used when the settings provide one, otherwise a captioned button; either
			// fires the row's delete event.
			if (settings.RemoveFilterActionImage != null)
			{
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, new Dictionary<string, object>() {
					{ "alt", settings.RemoveFilterActionAlternateText }
				}));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.BeginTableCell());
			Dictionary<string, object> controlProperties = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, controlProperties));
			sb.Append(WebForm.EndTableCell());

			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				// Label position is forced to None because the option combo beside it already
				// names the filter.
				var.AppendAbstractSpecificProperties(varProps, "None", null); //To force Label None

				// The per-row copies get static control types; items for dynamic combos and
				// spinners are filled by the code from AppendRefreshFilterDynamicContent.
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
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
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, new Dictionary<string, object>() {
					{ "alt", settings.AddFilterActionAlternateText }
				}));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), (Dictionary<string, object>)null));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Declares a row container and a delete action for each row, with the same ids used by the
		// forms and by ShowEnabledFilters.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> res = new System.Collections.ObjectModel.Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				res.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.ACTION_IMAGE, ControlVisibilityType_Enum.DesignAndRuntime, GetControlNamePatternForFilterRow(i), true));
				res.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.ACTION_IMAGE, ControlVisibilityType_Enum.DesignAndRuntime, GetControlNamePatternForDeleteAction(i), true));
			}

			return res;
		}

		// Builds the abstract layout. With collapsing on, a container table holds a header section
		// whose textblock fires ToggleSection, followed by the filters content; otherwise the
		// content sits in a group captioned with the node's Title. Empty string without children.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				sb = new StringBuilder();

				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("ContainerTable"), null));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

					// The header starts with the open classes; the initialization code switches
					// them to the closed classes when the section starts collapsed.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

					var varProps = new System.Collections.Generic.Dictionary<string, object>();
					varProps["Event"] = GetEventNameFromId("ToggleSection");
					// The collapsible header shows the AdvancedFiltersTitle setting rather than
					// the node's Title property.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, varProps));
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
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));

					AppendAdvancedFiltersContent(settings, sb);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
				}
				return sb.ToString();
			}
			return string.Empty;
		}

		// Shared by both abstract layouts: the inner table named GroupInnerTable, which
		// ToggleSection shows and hides, with the empty-state row, the filter rows and the add
		// row.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("GroupInnerTable"), null));

			if (HasEmptyStateText())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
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

		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> deletePropsActions = new Dictionary<string, object>();
				// The abstract image takes its event, alt text and tooltip through the property
				// dictionary.
				deletePropsActions["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				deletePropsActions["alt"] = settings.RemoveFilterActionAlternateText;
				deletePropsActions["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), deletePropsActions));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> varProps = new Dictionary<string, object>();
			// The option combo has no label, matching the forced None label of the filter inputs.
			varProps["labelPosition"] = "None";
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps, "None", null); //To force Label None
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

		// Turns a Spinner into an Edit and a Combo into a static combo, and only when one of these
		// changed removes every data-source key listed below; other control types keep all their
		// properties.
		private void TransformDynamicControlInfoToStatic(System.Collections.Generic.Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool transform = false;
				if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == (int)Controls.ControlType_Enum.Spinner)
				{
					transform = true;
					varProps["ControlType"] = (int)Controls.ControlType_Enum.Edit;
				}
				if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == (int)Controls.ControlType_Enum.Combo)
				{
					transform = true;
					varProps["ControlType"] = (int)Controls.ControlType_Enum.ComboStatic;
				}
				if (transform)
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

					// The matching keys are copied to an array first, because removing from the
					// dictionary while enumerating its Keys would throw.
					foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(k);
					}
				}
			}
		}

		// Emits the add row with either an image or a captioned button wired to the Add event; its
		// control is hidden by ShowEnabledFilters once every row is shown.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> addPropsActions;

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			if (settings.AddFilterActionImage != null)
			{
				addPropsActions = new Dictionary<string, object>();
				addPropsActions["alt"] = settings.AddFilterActionAlternateText;
				addPropsActions["title"] = settings.AddFilterActionTooltip;
				addPropsActions["eventGX"] = GetEventNameFromId("Add");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), addPropsActions));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), (Dictionary<string, object>)null));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// The open and closed class names must stay in step with those used by the toggle event,
		// the initialization code and the abstract header.
		private string GetClosedHeaderTextblockClass() { return "TextBlock_LineSeparatorClose"; }

		private string GetClosedHeaderSectionClass() { return "Section_LineSeparatorClose"; }

		private string GetOpenHeaderTextblockClass() { return "TextBlock_LineSeparatorOpen"; }

		private string GetOpenHeaderSectionClass() { return "Section_LineSeparatorOpen"; }

		// Decides whether the empty-state textblock exists; the visibility code checks the same
		// condition so it never refers to a missing control.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(this.EmptyStateText);
		}

		// Internal ids and name patterns come in pairs; the doubled braces in the patterns become
		// literal braces. Example for row 2: internal id AdvancedFilterRow_2 and pattern
		// {InternalName}_AdvancedFilterRow2.
		private string GetControlInternalIdForFilterRow(int i)
		{
			return string.Format("AdvancedFilterRow_{0}", i);
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
		}

		// Example for row 2: DeleteAction_2 with the name pattern {InternalName}_DeleteAction2.
		private string GetControlInternalIdForDeleteAction(int i)
		{
			return string.Format("DeleteAction_{0}", i);
		}

		private string GetControlNamePatternForDeleteAction(int i)
		{
			return string.Format("{{InternalName}}_DeleteAction{0}", i);
		}

		// Example for row 1: FilterOption_1 with the name pattern {InternalName}_FilterOption1.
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

		// The click event is named after the row's option combo variable, for example
		// &{InternalName}_FilterOption3.Click for row 3.
		private string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		// Delete events are user events in quotes, for example 'E_{InternalName}_DeleteRow2' for
		// row 2.
		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// The row count is the number of children of any type, while the combo options and per-row
		// copies are built from the VariableNode children.
		internal int GetOptionalFilterCount()
		{
			return this.Children.Count;
		}

		#region HelpID

		public override int GetHelpPageId()
		{
			return 20593;
		}

		#endregion
	}
}
