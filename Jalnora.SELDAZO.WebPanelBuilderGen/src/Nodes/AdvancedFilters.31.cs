/*
 * Generates the design-time pieces of an advanced-filters block inside a grid: variables, events,
 * controls, form markup and event code. In the running form, the user adds filter rows, picks
 * which filter each row uses from a combo, and removes rows. The number of rows N equals the
 * number of child nodes, and each child VariableNode is one filter whose per-row copies are
 * reached by id. The GetDynamic* methods declare numbered ids (1..N) that GetVariables, GetMethod
 * and the form builders later resolve through the GetVariableNameFromId, GetEventNameFromId and
 * GetControlNameFromId lookups. The generated code shares two kinds of state: a count of enabled
 * rows in EnabledFilters and each row's chosen option in a FilterOption variable. Every change
 * ends by running ShowEnabledFilters, and the grid node calls the internal Append* methods to add
 * reset, restore and refresh code to its own events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the members that do not depend on the row count; their
	// "{InternalName}" patterns are expanded per node. The numbered per-row members come from
	// GetDynamicVariables, GetDynamicMethods and GetDynamicControls.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("HeaderSection", ControlType_Enum.GXHTML, ControlVisibilityType_Enum.Protected, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.GXHTML, ControlVisibilityType_Enum.Protected, "{InternalName}_HeaderTextblock", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Protected, "{InternalName}_EnabledFilters", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.GXHTML, ControlVisibilityType_Enum.Protected, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("ContainerTable", ControlType_Enum.GXHTML, ControlVisibilityType_Enum.Protected, "{InternalName}_ContainerTable", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}_ToggleSection'", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}_AddFilter'", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Protected, "{InternalName}_SelectedOption", true)]
	[ControlDef("Group", ControlType_Enum.GXHTML, ControlVisibilityType_Enum.Protected, "{InternalName}_ContainerGroup", true)]
	[ControlDef("AddAction", ControlType_Enum.GXHTML, ControlVisibilityType_Enum.Protected, "{InternalName}_AddAction", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.GXHTML, ControlVisibilityType_Enum.Protected, "{InternalName}_GroupInnerTable", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_{InternalName}_AddSavedFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_{InternalName}_ShowEnabledFilters'", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Type given to every variable that GetVariables creates: EnabledFilters, SelectedOption
		// and each FilterOption variable.
		private const eDBType FilterVariableType = (eDBType)4;
		// Compared with the type a filter's BasedOn resolves to. On a match, a row value is reset
		// by assigning False; otherwise it is reset with SetEmpty().
		private const eDBType BooleanType = (eDBType)15;
		// Level used for both validation errors raised by InternalValidateData.
		private const MessageLevel ValidationErrorLevel = (MessageLevel)1;
		// One of the two data-source kinds that AppendRefreshFilterDynamicContent can refill a
		// combo from. Any other kind leaves the items cleared, except for the optional empty item.
		private const ATT.DataSourceFrom_Enum DataSourceFromAttributes = (ATT.DataSourceFrom_Enum)0;
		private const ATT.DataSourceFrom_Enum DataSourceFromDataProvider = (ATT.DataSourceFrom_Enum)1;

		// Caption of the group in the HTML form and in the non-collapsible abstract form. The
		// collapsible header uses the settings' title instead of this property.
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition()]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		// When this is null or empty, both forms omit the empty-state text block and no visibility
		// code is generated for it.
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition()]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { this.SetPropertyValue("EmptyStateText", value); }
		}

		// For Title and EmptyStateText, the default comes from the web panel designer settings.
		// The method returns true only for a non-null result, so an unknown property name or an
		// unset setting gives false with value null.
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

		// Stops at the first rule that fails, so at most one error is added per call. The root
		// form must report HasSmoothUX, and the enclosing grid must not be an SDT grid.
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
			if (!webForm.HasSmoothUX())
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth,
							ValidationErrorLevel, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid,
							ValidationErrorLevel, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		#region Dynamic Variables
		// Declares one FilterOption variable per row. With three children the ids are
		// FilterOption_1..FilterOption_3 and the name patterns are
		// {InternalName}_FilterOption1..3. These ids must match the ones GetVariables yields and
		// the generated code refers to.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> caVars = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				caVars.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Protected, this.GetVariableNamePatternForFilterOption(i), true));
			}

			return caVars;
		}

		// This is an iterator, so the variables are built lazily when enumerated. With no children
		// it yields nothing, in step with the empty forms. Otherwise it yields EnabledFilters,
		// then SelectedOption, then one FilterOption variable per row.
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				Variable enabledFiltersVar = new Variable(varPart)
				{
					Type = FilterVariableType
				};

				yield return new FormVariable(enabledFiltersVar, "EnabledFilters");

				Variable decVar = new Variable(varPart)
				{
					Type = FilterVariableType
				};

				yield return new FormVariable(decVar, "SelectedOption");

				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					Variable attVar = new Variable(varPart)
					{
						Type = FilterVariableType
					};

					// Only the per-row FilterOption variables get ControlType set here;
					// EnabledFilters and SelectedOption keep their defaults.
					attVar.SetPropertyValue("ControlType", 0);

					yield return new FormVariable(attVar, this.GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		#endregion

		#region Dynamic Methods
		// Each row gets a delete user event and a Click event on its own FilterOption variable.
		// GetMethod maps both back to their generated bodies by internal id.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> caMethods = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				caMethods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, this.GetEventNamePatternForDeleteEvent(i), true));
				caMethods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, this.GetEventNamePatternForClickEvent(i), true));
			}
			return caMethods;
		}

		// Scans rows 1..N for the method's id. A delete id returns that row's delete body. A click
		// id returns the same ShowEnabledFilters call whatever the row. Any id that matches no
		// row, including those declared by the class attributes, is handed to the base
		// implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == this.GetEventInternalIdForDeleteEvent(i))
				{
					return GenerateDeleteFilterRowEvent(i);
				}
				else if (method.InternalId == this.GetEventInternalIdForClickEvent(i))
				{
					return this.GenerateFilterOptionClickEvent();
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

		#endregion

		#region Generation Functionality

		// Body of the subroutine that the add event, delete events, click events, saved-filter
		// restore and start code all call. It emits three parts in order: rebuild each row's combo
		// without options already taken by earlier rows, show exactly the first EnabledFilters
		// rows, then show and refill only the filter variable each row has selected. Returns null
		// when there are no children.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (this.GetOptionalFilterCount() <= 0)
			{
				return null;
			}

			// Child order fixes the option numbers: the j-th VariableNode is option j+1 in every
			// combo item and Case branch. All generators here rely on enumerating the children in
			// that same order.
			VariableNode[] caVars = this.GetChildrenByType<VariableNode>().ToArray();

			StringBuilder result = new StringBuilder();
			AppendFilterOptionVariableInitialization(result, caVars);
			AppendFilterRowVisibilityInitialization(result);
			AppendFilterVariableVisibilityInitialization(result, caVars);

			return result.ToString();
		}

		#region Appending File Generation Functionality

		// Regenerates the items of one filter's per-row variable when that filter uses a combo box
		// or check box. A filter with no ControlInfoNode, or with another control type, appends
		// nothing. The generated code copies the row's value into the filter's main variable,
		// clears and refills the items, then copies the value back, so the current selection
		// survives the refill.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode cinfo = var.GetChildByType<ControlInfoNode>();
			if (cinfo == null)
			{
				return;
			}

			if (cinfo.ControlType != LanviRaControlType_Enum.ComboBox && cinfo.ControlType != LanviRaControlType_Enum.CheckBox)
			{
				return;
			}

			string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + rowVariable);
			sb.AppendLine("&" + rowVariable + ".Clear()");
			if (cinfo.EmptyItem)
			{
				// The empty item uses the row variable's null value as its key and EmptyItemText
				// as its caption.
				sb.AppendLine("&" + rowVariable + ".AddItem(nullvalue(&" + rowVariable + "), \"" + cinfo.EmptyItemText + "\")");
			}

			ATT.DataSourceFrom_Enum from = cinfo.DataSourceFrom;
			if (from == DataSourceFromAttributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute valuesAtt = cinfo.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descriptionsAtt = cinfo.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				// Builds a For Each over the attribute pair, ordered by the descriptions attribute
				// when SortDescriptions is set. Each ';'-separated condition becomes its own where
				// line, and blank pieces are dropped, so "A > 1; ;B = 2" gives two where lines.
				sb.AppendLine("For Each");
				if (cinfo.SortDescriptions)
				{
					sb.AppendLine("order " + descriptionsAtt.Name);
				}

				if (cinfo.Conditions != null && cinfo.Conditions.Data != null)
				{
					IEnumerable<string> conditions = cinfo.Conditions.Data.Split(new char[] { ';' })
									.Select(s => s.Trim())
									.Where(s => !string.IsNullOrEmpty(s));

					foreach (string condition in conditions)
					{
						sb.AppendLine("where " + condition);
					}
				}

				// A description attribute that is not a string type gets .ToString() appended
				// inside the generated AddItem call.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAtt.Type))
				{
					sb.AppendLine("&" + rowVariable + ".AddItem(" + valuesAtt.Name + "," + descriptionsAtt.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + rowVariable + ".AddItem(" + valuesAtt.Name + "," + descriptionsAtt.Name + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}
			else if (from == DataSourceFromDataProvider)
			{
				// The description field's type is found by comparing its name, case-insensitively,
				// with the root items of the data provider's output SDT. That type decides whether
				// ToString() is needed. Any Parameters text is trimmed and placed inside the
				// call's parentheses; without it the call has empty parentheses.
				DataProvider dp = (DataProvider)cinfo.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				string item = cinfo.GetVariableNameFromId("DataProviderSdtItem");

				Jalnora.Genexus.Common.Objects.SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				SDTItem sdtItem = (SDTItem)outputSdt.SDTStructure.Root.Items
								.FirstOrDefault(i => i.Name.ToLower() == cinfo.DataProviderItemDescriptions.ToLower());

				if (cinfo.Parameters != null && cinfo.Parameters.Data != null)
				{
					sb.AppendLine("For &" + item + " in " + dp.Name + "(" + cinfo.Parameters.Data.Trim() + ")");
				}
				else
				{
					sb.AppendLine("For &" + item + " in " + dp.Name + "()");
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtItem.Type))
				{
					sb.AppendLine("&" + rowVariable + ".AddItem(&" + item + "." + cinfo.DataProviderItemValues + ",&" + item + "." + cinfo.DataProviderItemDescriptions + ")");
				}
				else
				{
					sb.AppendLine("&" + rowVariable + ".AddItem(&" + item + "." + cinfo.DataProviderItemValues + ",&" + item + "." + cinfo.DataProviderItemDescriptions + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}

			// Copies back the value saved before Clear() so the row keeps its selection after its
			// items are rebuilt.
			sb.AppendLine("&" + rowVariable + " = &" + var.GetEffectiveVariableName());
		}

		// Emits code that moves the rows' values into the filters' main variables. First every
		// main variable is reset, so a filter chosen in no row ends up empty. Then for each row,
		// the option chosen there copies that row's value into the matching main variable. Example
		// with two filters: if FilterOption2 = 1, the first filter's main variable takes its row 2
		// value. If two rows hold the same option, the later row's value wins.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] caOptionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode var in caOptionalFilters)
			{
				// Boolean-based filters are reset to False. All others, including filters with no
				// BasedOn, are reset with SetEmpty().
				if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == BooleanType)
				{
					sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
				}
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < caOptionalFilters.Length; j++)
				{
					VariableNode var2 = caOptionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + var2.GetEffectiveVariableName() + " = &" + var2.GetVariableNameFromId(var2.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits the initial state: zero enabled rows, a ShowEnabledFilters call, then every
		// FilterOption set to 0. With no children nothing is emitted. When collapsible filters are
		// generated and the start state is anything but Opened, the inner table is hidden and both
		// header classes are switched to their closed versions.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (GetOptionalFilterCount() <= 0)
			{
				return;
			}

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Opened)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
			}
		}

		// For each filter whose main variable is not empty, sets SelectedOption to that filter's
		// 1-based position and calls AddSavedAdvancedFilter, which appends a row for it. Rows are
		// therefore rebuilt in child order. A blank line is emitted even when there are no
		// children.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] caOptionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

			int i = 0;
			foreach (VariableNode var in caOptionalFilters)
			{
				sb.AppendLine("If not &" + var.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
				i++;
			}
		}

		// For each row i, rebuilds the FilterOption combo. It adds item 0 with the settings' empty
		// text, then one item per filter, guarded so options already chosen in rows 1..i-1 are
		// skipped. SelectedOption is used as scratch: it holds the row's previous choice, which is
		// restored only if no earlier row holds the same option; otherwise the row falls back to
		// 0. Row 1 has no guards.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOption);
				sb.AppendLine("&" + filterOption + ".Clear()");
				sb.AppendLine("&" + filterOption + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					if (i != 1)
					{
						// Example for row 3 and option 2: the guard is "If &..FilterOption1 <> 2
						// and &..FilterOption2 <> 2", so option 2 appears only if neither earlier
						// row chose it.
						string[] comboboxConditions = new string[i - 1];
						for (int count = 1; count < i; count++)
						{
							comboboxConditions[count - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(count)), j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", comboboxConditions));
					}

					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOption, j + 1, optionalFilters[j].GetDescriptionValue()));

					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				if (i != 1)
				{
					string[] selectedConditions = new string[i - 1];
					for (int count = 1; count < i; count++)
					{
						selectedConditions[count - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(count)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", selectedConditions));
				}

				sb.AppendLine("&" + filterOption + " = &" + GetVariableNameFromId("SelectedOption"));

				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + filterOption + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each EnabledFilters value k from 0 to N. In case k, rows 1..k are
		// visible and later rows hidden, the empty-state block shows only when k = 0, and the add
		// action hides once k = N. Example with N = 2 and k = 1: row 1 True, row 2 False, add
		// action True. bool.ToString() yields the "True" and "False" literals used in the
		// generated code.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			int count, actualOptionOptional;
			sb.AppendLine("Do Case");
			for (actualOptionOptional = 0; actualOptionOptional <= GetOptionalFilterCount(); actualOptionOptional++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), actualOptionOptional));

				if (this.HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (actualOptionOptional == 0).ToString()));
				}

				for (count = 1; count <= GetOptionalFilterCount(); count++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(count)), (count <= actualOptionOptional).ToString()));
				}

				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != actualOptionOptional).ToString()));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, first hides every filter's variable for that row. It then shows only the
		// variable whose option number matches the row's FilterOption, refilling its items just
		// before. A row with option 0 matches no Case, so none of its filter variables is visible.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode variable in optionalFilters)
				{
					sb.AppendLine("&" + variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode optionalFilter = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					this.AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}
		#endregion

		#region Add, Events and Subroutines

		// Add event. When the current count k is below N, it sets EnabledFilters to k+1, sets the
		// new row's option to 0 and resets every filter value in that row, so a row reused after a
		// delete starts empty. A count at or above N is clamped to N, so no row is added. The
		// event always ends by calling ShowEnabledFilters.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (this.GetOptionalFilterCount() <= 0)
			{
				return null;
			}

			int filterOptionalCount = this.GetOptionalFilterCount();
			StringBuilder result = new StringBuilder();

			result.AppendLine("Do Case");

			for (int count = 0; count < filterOptionalCount; count++)
			{
				result.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), count));
				result.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), count + 1));
				result.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(count + 1))));
				foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
				{
					string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count + 1));
					if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == BooleanType)
					{
						result.AppendLine(string.Format("&{0} = False", rowVariable));
					}
					else
					{
						result.AppendLine(string.Format("&{0}.SetEmpty()", rowVariable));
					}
				}
			}
			result.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterOptionalCount));
			result.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterOptionalCount));
			result.AppendLine("EndCase");

			result.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return result.ToString();
		}

		// Works like the add event, but the new row's option comes from SelectedOption, so callers
		// must set SelectedOption first. After the row's values are reset, the selected filter's
		// main variable is copied into that row. With collapsible filters whose start state is
		// OpenedWithFilters, the section is opened and its header classes set to open.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			int filterOptionalCount = this.GetOptionalFilterCount();
			StringBuilder result = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenedWithFilters)
			{
				result.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				result.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				result.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}

			result.AppendLine("Do Case");
			for (int row = 0; row < filterOptionalCount; row++)
			{
				result.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), row));
				result.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), row + 1));
				result.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row + 1)), GetVariableNameFromId("SelectedOption")));

				foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
				{
					string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row + 1));
					if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == BooleanType)
					{
						result.AppendLine(string.Format("&{0} = False", rowVariable));
					}
					else
					{
						result.AppendLine(string.Format("&{0}.SetEmpty()", rowVariable));
					}
				}

				// Only the branch whose position equals SelectedOption copies a value; the other
				// filters keep the reset value emitted just above.
				result.AppendLine("Do Case");
				int i = 1;
				foreach (VariableNode var2 in this.GetChildrenByType<VariableNode>())
				{
					result.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), i));
					result.AppendLine("&" + var2.GetVariableNameFromId(var2.GetVariableInternalIdForOptionalFilter(row + 1)) + " = &" + var2.GetEffectiveVariableName());
					i++;
				}
				result.AppendLine("EndCase");
			}

			result.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterOptionalCount));
			result.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterOptionalCount));
			result.AppendLine("EndCase");
			result.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return result.ToString();
		}

		// Removes row 'row' by decrementing EnabledFilters and shifting every later row down one
		// place, both its option and each filter value. The last row, N, is then cleared. Example
		// with N = 3 deleting row 1: row 1 takes row 2, row 2 takes row 3, and row 3 gets option 0
		// and empty values. ShowEnabledFilters then rebuilds combos and visibility, and the grid
		// appends its refresh call.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			int i;
			StringBuilder result = new StringBuilder();

			result.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

			i = GetOptionalFilterCount();
			for (int count = row; count < i; count++)
			{
				result.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(count)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(count + 1))));
				foreach (VariableNode var2 in this.GetChildrenByType<VariableNode>())
				{
					result.AppendLine(string.Format("&{0} = &{1}", var2.GetVariableNameFromId(var2.GetVariableInternalIdForOptionalFilter(count)), var2.GetVariableNameFromId(var2.GetVariableInternalIdForOptionalFilter(count + 1))));
				}
			}

			result.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))));

			foreach (VariableNode var3 in this.GetChildrenByType<VariableNode>())
			{
				string rowVariable = var3.GetVariableNameFromId(var3.GetVariableInternalIdForOptionalFilter(i));
				if (var3.BasedOn.GeteDBType(FormDesignerPart.Model) == BooleanType)
				{
					result.AppendLine(string.Format("&{0} = False", rowVariable));
				}
				else
				{
					result.AppendLine(string.Format("&{0}.SetEmpty()", rowVariable));
				}
			}
			result.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			BaseGridNode grid = GetParent<BaseGridNode>();
			grid.AppendGridRefreshCallAfterFilterChange(result);

			return result.ToString();
		}

		// Changing any row's option reruns the whole subroutine, because that choice changes which
		// options later rows' combos may offer.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		// Flips GroupInnerTable's visibility and swaps both header classes between their open and
		// closed versions. Returns null when collapsible filters are not generated.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder result = new StringBuilder();

				result.AppendLine("If " + GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				result.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				result.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
				result.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
				result.AppendLine("Else");
				result.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				result.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				result.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
				result.AppendLine("EndIf");

				return result.ToString();
			}

			return null;
		}

		#endregion

		#endregion

		#region Helper Methods

		// Theme class names for the collapsible header. The abstract form starts with the open
		// pair, and the generated code switches between the two pairs.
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

		// Shared by both form builders and by the visibility code, so the empty-state control is
		// generated and addressed only when it exists in the form.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		// Internal id of a row's nested table, which the row-visibility code toggles.
		private string GetControlInternalIdForFilterRow(int i)
		{
			return string.Format("AdvancedFilterRow_{0}", i);
		}

		// "{{" in string.Format produces a literal "{", so row 3 gives
		// "{InternalName}_AdvancedFilterRow3", a pattern expanded like those in the class
		// attributes.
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

		// The FilterOption_i id is shared by the variable declaration, GetVariables, the form
		// markup and every Case on a row's option.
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

		// Names the Click event of the row's FilterOption variable itself, whereas the delete
		// pattern names a quoted user event.
		private string GetEventNamePatternForClickEvent(int i)
		{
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

		// Row count N equals the number of children, so a block with three filter children offers
		// at most three rows at once.
		internal int GetOptionalFilterCount()
		{
			return Children.Count;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20593;
		}

		#region Generation Helper Methods

		// Each row is a nested table named after AdvancedFilterRow_i. It holds a delete action (an
		// image when one is configured, otherwise a button), the row's FilterOption combo, then
		// one cell per filter with that filter's row variable. Every filter variable is laid out
		// in every row; the generated visibility code decides which one shows.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> imageProps = new Dictionary<string, object>();
				imageProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProps));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.BeginTableCell());
			Dictionary<string, object> optionProps = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, optionProps));
			sb.Append(WebForm.EndTableCell());

			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				// Labels are hidden, and combo box or check box controls are switched to static
				// kinds with their item sources removed; at runtime their items come from the
				// generated refresh code.
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, (ControlInfo)null, varProps));
				sb.Append(WebForm.EndTableCell());
			}
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Same row structure for the abstract layout. Here the delete image carries its event, alt
		// text and title in the properties dictionary, and the option combo's label is also
		// hidden.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> imageProps = new Dictionary<string, object>();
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
			sb.Append(WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> optionProps = new Dictionary<string, object>();
			optionProps["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (ControlInfo)null, optionProps));
			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, (ControlInfo)null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// The AddAction control is a button when no image is configured, otherwise an image with
		// alt text and tooltip. Either one raises the Add event, and its visibility is set by the
		// row-visibility code.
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
				Dictionary<string, object> imageProps = new Dictionary<string, object>();
				imageProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageProps));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Abstract-layout version of the add row. The image's alt text, title and event are passed
		// through the properties dictionary.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> imageProps = new Dictionary<string, object>();
				imageProps["alt"] = settings.AddFilterActionAlternateText;
				imageProps["title"] = settings.AddFilterActionTooltip;
				imageProps["eventGX"] = GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imageProps));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		#endregion

		#region Dynamic Controls

		// Per row, declares the row table and its delete action with the same id and pattern
		// helpers the form builders use, so the names there resolve.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> caControls = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				caControls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.OWS, ControlVisibilityType_Enum.Protected, this.GetControlNamePatternForFilterRow(i), true));
				caControls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.OWS, ControlVisibilityType_Enum.Protected, this.GetControlNamePatternForDeleteAction(i), true));
			}
			return caControls;
		}

		#endregion

		// HTML form: a group captioned with Title, the GroupInnerTable, an optional empty-state
		// row, N filter rows and the add row. Returns an empty string when there are no children,
		// matching GetVariables yielding nothing. No collapsible header is produced here, unlike
		// the abstract form.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() <= 0)
			{
				return string.Empty;
			}

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder result = new StringBuilder();

			result.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
			result.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));

			if (HasEmptyStateText())
			{
				result.Append(WebForm.BeginTableRow());
				result.Append(WebForm.BeginTableCell());
				result.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				result.Append(WebForm.EndTableCell());
				result.Append(WebForm.EndTableRow());
			}

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				this.AppendHTMLFormForFilterRow(result, i, settings);
			}

			this.AppendHTMLFormForAddButtonRow(result, settings);

			result.Append(WebForm.EndTable());
			result.Append(WebForm.EndGroup());

			return result.ToString();
		}

		// With collapsible filters, wraps the content in ContainerTable under a HeaderSection
		// whose text block raises ToggleSection and uses the settings' title; both start with the
		// open classes. Without collapsible filters, the content goes in a group captioned with
		// Title. Any initial closing comes from the generated start code, not the layout.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() <= 0)
			{
				return string.Empty;
			}

			WebPanelDesignerSettings settings = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());

			StringBuilder result = new StringBuilder();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				result.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
				result.Append(WebLayoutHelper.BeginTableRow());
				result.Append(WebLayoutHelper.BeginTableCell());

				result.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				result.Append(WebLayoutHelper.BeginTableRow());
				result.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> headerProps = new Dictionary<string, object>();
				headerProps["Event"] = GetEventNameFromId("ToggleSection");
				result.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, headerProps));

				result.Append(WebLayoutHelper.EndTableCell());
				result.Append(WebLayoutHelper.EndTableRow());
				result.Append(WebLayoutHelper.EndTable());

				result.Append(WebLayoutHelper.EndTableCell());
				result.Append(WebLayoutHelper.EndTableRow());
				result.Append(WebLayoutHelper.BeginTableRow());
				result.Append(WebLayoutHelper.BeginTableCell());

				AppendAdvancedFiltersContent(settings, result);

				result.Append(WebLayoutHelper.EndTableCell());
				result.Append(WebLayoutHelper.EndTableRow());
				result.Append(WebLayoutHelper.EndTable());
			}
			else
			{
				result.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
				AppendAdvancedFiltersContent(settings, result);
				result.Append(WebLayoutHelper.EndGroup());
			}

			return result.ToString();
		}

		// Shared content for both abstract layouts. The GroupInnerTable name must match the
		// control that the toggle and start code show and hide.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));

			if (this.HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			for (int optionalCount = 1; optionalCount <= GetOptionalFilterCount(); optionalCount++)
			{
				AppendAbstractFormForFilterRow(sb, optionalCount, settings);
			}

			this.AppendAbstractFormForAddButtonRow(sb, settings);

			sb.Append(WebLayoutHelper.EndTable());
		}

		#region AbstractGenerator

		// Turns a ComboBox control type into Edit and a CheckBox into RadioButton, then removes
		// the item-source keys listed below. A missing ControlType key, a value that is not Int32,
		// or any other control type leaves the dictionary unchanged.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool found = false;
				if ((varProps["ControlType"] is Int32) && ((Int32)varProps["ControlType"] == (int)LanviRaControlType_Enum.ComboBox))
				{
					found = true;
					varProps["ControlType"] = (Int32)LanviRaControlType_Enum.Edit;
				}
				if ((varProps["ControlType"] is Int32) && ((Int32)varProps["ControlType"] == (int)LanviRaControlType_Enum.CheckBox))
				{
					found = true;
					varProps["ControlType"] = (Int32)LanviRaControlType_Enum.RadioButton;
				}
				if (found)
				{
					string[] toDelete = new string[] {"DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues","ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier",
																	"ControlWhere", "ControlRestrictedBy", "FilterOperator","ControlSortDescription"};
					// The keys are copied with ToArray() before removing, because a Dictionary
					// cannot be changed while its key collection is being enumerated.
					foreach (string k in varProps.Keys. ToArray().Where(k => toDelete.Contains(k)))
					{
						varProps.Remove(k);
					}
				}
			}
		}

		#endregion
	}
}
