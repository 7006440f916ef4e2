/*
 * Generates the designer output for an advanced-filters panel inside a grid: variable, control and
 * event declarations, generated event and subroutine source text, and two web-form layouts (the
 * classic form and the abstract, responsive one). The panel has N numbered rows, where N is this
 * node's child count. Each row has an option combo (FilterOption_i) that picks one child
 * VariableNode by its 1-based position, plus one per-row variable for every child. EnabledFilters
 * holds how many rows are shown, and SelectedOption is a shared scratch value. The Add,
 * saved-filter, delete-row and option-click code each end by calling the ShowEnabledFilters
 * subroutine, which rebuilds the combos and the row and variable visibility from those variables.
 * The collapsible header comes from the designer settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties.ATT;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare only the fixed members: the Add and ToggleSection events, the
	// AddSavedAdvancedFilter and ShowEnabledFilters subroutines, the EnabledFilters and
	// SelectedOption variables, and the header, group and table controls. Each name pattern holds
	// an {InternalName} placeholder. Per-row members are added separately by GetDynamicVariables,
	// GetDynamicMethods and GetDynamicControls, because their count depends on the number of
	// children.
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Add", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PRIVATE, "'E_{InternalName}_AddFilter'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ToggleSection", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PRIVATE, "'E_{InternalName}_ToggleSection'", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.PRIVATE, "{InternalName}_EnabledFilters", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.PRIVATE, "{InternalName}_SelectedOption", true)]
	[ControlDef("HeaderSection", ControlType_Enum.STATIC, ControlVisibilityType_Enum.PRIVATE, "{InternalName}_HeaderSection", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.STATIC, ControlVisibilityType_Enum.PRIVATE, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.STATIC, ControlVisibilityType_Enum.PRIVATE, "{InternalName}_HeaderTextblock", true)]
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ContainerTable", ControlType_Enum.STATIC, ControlVisibilityType_Enum.PRIVATE, "{InternalName}_ContainerTable", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("AddSavedAdvancedFilter", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SUBROUTINE, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PRIVATE, "'E_{InternalName}_AddSavedFilter'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ShowEnabledFilters", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SUBROUTINE, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PRIVATE, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[ControlDef("Group", ControlType_Enum.STATIC, ControlVisibilityType_Enum.PRIVATE, "{InternalName}_ContainerGroup", true)]
	[ControlDef("AddAction", ControlType_Enum.STATIC, ControlVisibilityType_Enum.PRIVATE, "{InternalName}_AddAction", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.STATIC, ControlVisibilityType_Enum.PRIVATE, "{InternalName}_GroupInnerTable", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{	
		#region Properties

		// Caption of the classic group and of the non-collapsible abstract group. When the
		// property has no value, GetDefaultValue supplies AdvancedFiltersTitle from the settings.
		// The collapsible header textblock reads settings.AdvancedFiltersTitle directly and does
		// not use this property.
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}
		
		// When this is null or empty, HasEmptyStateText is false. Both layouts then omit the
		// empty-state textblock, and ShowEnabledFilters emits no visibility lines for it.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return this.GetPropertyValue<string>("EmptyStateText"); }
			set { this.SetPropertyValue("EmptyStateText", value); }
		}		
				
		#endregion
		
		#region Overrides
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			
			                                                           // Returns true only when the matching setting is
			                                                           // non-null. Unknown property names, or a setting
			                                                           // that is null, give false with value null.
			                                                           switch(propertyName)
			                                                           {
				case "Title":
					value = ((WebPanelDesignerSettings) FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
					break;
				case "EmptyStateText":
					value = ((WebPanelDesignerSettings) FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
					break;
				default:
					value = null;
					break;
			}

			return value != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The checks run in order and stop at the first failure. Each failure adds an error
			// positioned at this node. The panel needs a smooth-UX root form, and it needs a
			// parent grid that is not an SDT grid.
			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, Jalnora.Common.Diagnostics.MessageLevel.Error,
				                           new FormDesignerPosition(this)));
				return false;
			}

			if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, Jalnora.Common.Diagnostics.MessageLevel.Error,
				                           new FormDesignerPosition(this)));
				return false;
			}
			
			return true;
		}
		#endregion
		
		#region DynamicVariables
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// One option variable per row. For example, three children give internal ids
			// FilterOption_1 to FilterOption_3 with name patterns {InternalName}_FilterOption1 to
			// {InternalName}_FilterOption3.
			var result = new Collection<VariableDefAttribute>();
			for (int i=1; i <= this.GetOptionalFilterCount(); i++)
			{
				result.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.PRIVATE,
				                                          this.GetVariableNamePatternForFilterOption(i), true));
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields nothing when there are no children. Otherwise it yields two integer
			// variables, EnabledFilters and SelectedOption, followed by one integer option
			// variable per row. Only the per-row option variables also get ControlType set to 0.
			// The method is an iterator, so this runs only when the caller enumerates it.
			if (this.GetOptionalFilterCount() <= 0)
				yield break;
			var enabledFiltersVariable = new Variable(varPart);
			enabledFiltersVariable.Type = eDBType.INT;
			yield return new FormVariable(enabledFiltersVariable, "EnabledFilters");
			var selectedOptionVariable = new Variable(varPart);
			selectedOptionVariable.Type = eDBType.INT;
			yield return new FormVariable(selectedOptionVariable, "SelectedOption");
			for (int i=1; i <= this.GetOptionalFilterCount(); i++)
			{
				var variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				variable.SetPropertyValue("ControlType", 0);
				yield return new FormVariable(variable, this.GetVariableInternalIdForFilterOption(i));
			}
		}
		#endregion
		
		#region DynamicMethods
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute> GetDynamicMethods()
		{
			// Two events per row. The delete event is a user event named from
			// 'E_{InternalName}_DeleteRow{i}'. The click event is the Click event of that row's
			// option variable.
			var result = new Collection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute>();
			for (int i=1; i <= this.GetOptionalFilterCount(); i++)
			{
				result.Add(new Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PRIVATE,
				                                                                    this.GetEventNamePatternForDeleteEvent(i), true));
				result.Add(new Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PRIVATE,
				                                                                    this.GetEventNamePatternForClickEvent(i), true));				
			}
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string  GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method) 
		{
			// Per-row methods are matched by internal id. A delete event gets a body specific to
			// its row, while every option Click event gets the same one-line body. Any id that
			// matches no row is handed to the base implementation.
			for (int i=1; i <= this.GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == this.GetEventInternalIdForDeleteEvent(i))
				{
					return this.GenerateDeleteFilterRowEvent(i);
				}
				if (method.InternalId == this.GetEventInternalIdForClickEvent(i))
				{
					return this.GenerateFilterOptionClickEvent();
				}				
			}
			return base.GetMethod(method);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			// Generated methods take no parameters.
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
		{
			// Returning false means parameters a user typed into these methods are not kept.
			return false;
		}
		#endregion
		
		#region GridRefresh
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			// Recomputes each child's main variable from the rows. First every main variable is
			// reset: SDT-based ones are assigned False and all others get SetEmpty(). Then each
			// row's option value copies the matching child's row variable into that child's main
			// variable. The BasedOn null check exists only here; the Add, saved-filter and delete
			// generators cast BasedOn without it.
			var varNodes = this.GetChildrenByType<VariableNode>().ToArray();
			foreach (var varNode in varNodes)
			{
				if (varNode.BasedOn != null && ((BasedOnReference) varNode.BasedOn).GeteDBType(this.FormDesignerPart.Model) == eDBType.SDT)
					sb.AppendLine("&" + varNode.GetEffectiveVariableName() + " = False");
				else
					sb.AppendLine("&" + varNode.GetEffectiveVariableName() + ".SetEmpty()");
			}

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < varNodes.Length; j++)
				{
					var varNode = varNodes[j];
					// Case values are 1-based child positions (j + 1), matching the AddItem values
					// built for the option combos. Option 0 is the empty item and matches no case,
					// so that row contributes nothing. Example: with children A and B, row 2 set
					// to 2 emits "&B = &" followed by B's row-2 variable.
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + varNode.GetEffectiveVariableName() + " = &" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}
		#endregion
		
		#region BeforeFilterValueChange

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			// Emits nothing when there are no children. Otherwise it zeroes EnabledFilters and
			// calls ShowEnabledFilters, so every row starts hidden. It may then collapse the
			// section, and finally zeroes every row's option variable.
			if (this.GetOptionalFilterCount() <= 0)
				return;
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
			sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
			var settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			
			// The section starts collapsed for every start state except Expanded. In the
			// ExpandedIfFiltersApplied case, GenerateAddSavedFilterSubroutine reopens it once a
			// saved filter is restored.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
			{
				sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
				sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
			}
			
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
			}
		}
		
		#endregion
		
		#region AfterFilterValueChange
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			// Restores saved filters into rows. For each child whose main variable is not empty,
			// it sets SelectedOption to that child's 1-based position and calls
			// AddSavedAdvancedFilter, which fills the next free row. Example: children A, B and C,
			// with only B and C non-empty, fill rows 1 and 2 with options 2 and 3.
			var varNodes = this.GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < varNodes.Length; i++)
			{
				sb.AppendLine("If not &" + varNodes[i].GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}
		#endregion
		#region AddSavedAdvancedFilter
		// The body is built in three steps, always in this order: rebuild the option combos, set
		// row visibility from EnabledFilters, then show only the chosen variable in each row.
		// Returns null when there are no children.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{		                                
			if (GetOptionalFilterCount() > 0)
			{
				var varNodes = this.GetChildrenByType<VariableNode>().ToArray();
				var sb = new StringBuilder();
				AppendFilterOptionVariableInitialization(sb, varNodes);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, varNodes);
				return sb.ToString();
			}
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			// Rebuilds each row's combo while keeping its current value where still allowed. The
			// current value is stashed in SelectedOption, so SelectedOption is overwritten for
			// every row. The combo is then cleared and refilled: an empty item with value 0 and
			// the settings text, then each child as value i+1 with its description.
			var settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			for (int j = 1; j <= this.GetOptionalFilterCount(); j++)
			{
				string optionVariable = this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(j));
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + optionVariable);
				sb.AppendLine("&" + optionVariable + ".Clear()");
				sb.AppendLine("&" + optionVariable + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");
				for (int i=0; i < optionalFilters.Length; i++)
				{
					if (j != 1)
					{
						// For rows after the first, each child is added only if no earlier row
						// already picked it. Example for row 3 and child 2: "If &FilterOption1 <>
						// 2 and &FilterOption2 <> 2" (shown with the option variables' generated
						// names).
						string[] conditions = new string[j - 1];
						for (int k = 1; k < j; k++)
						{
							conditions[k - 1] = string.Format("&{0} <> {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k)), i + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", conditions));
					}
					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", optionVariable, i+1, optionalFilters[i].GetDescriptionValue()));
					if (j != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				// Row 1 always gets its stashed value back. A later row gets it back only if no
				// earlier row holds the same option; otherwise the row resets to 0, which is the
				// empty item.
				if (j == 1)
				{
					sb.AppendLine("&" + optionVariable + " = &" + this.GetVariableNameFromId("SelectedOption"));
				}
				else
				{
					string[] filterItems = new string[j - 1];
					for (int k = 1; k < j; k++)
					{
						filterItems[k - 1] = "&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", filterItems));
					sb.AppendLine("&" + optionVariable + " = &" + this.GetVariableNameFromId("SelectedOption"));
					sb.AppendLine("Else");
					sb.AppendLine("&" + optionVariable + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			// Emits one case for each EnabledFilters value from 0 to N, so N+1 cases in total. Row
			// j is visible when j <= value, the empty-state text only at 0, and the Add action
			// only while value < N. bool.ToString yields "True" or "False". Example with N = 2 and
			// value 1: row 1 True, row 2 False, Add True.
			sb.AppendLine("Do Case");
			for (int i = 0; i <= this.GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
				if (HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i==0).ToString()));
				}
				for (int j  = 1; j <= this.GetOptionalFilterCount(); j++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
			}
			sb.AppendLine("EndCase");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			// For each row, every child's row variable is first hidden. Then only the variable of
			// the child selected in that row's option is refreshed and made visible. With option
			// 0, no case matches and the whole row stays without a visible variable.
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode varNode in optionalFilters)
				{
					sb.AppendLine("&" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}
				sb.AppendLine("Do Case");
				for (int j=0; j < optionalFilters.Length; j++)
				{
					VariableNode variableNode = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j+1));
					AppendRefreshFilterDynamicContent(variableNode, i, sb);
					sb.AppendLine("&" + variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendRefreshFilterDynamicContent(VariableNode variableNode, int row, StringBuilder sb)
		{
			// Acts only on children whose ControlInfoNode is DynamicCombo or DynamicAutocomplete;
			// any other child or missing control info emits nothing. The row's value is saved in
			// the child's main variable before the item list is cleared, refilled and the value
			// restored, so the main variable is overwritten. The optional empty item uses
			// nullvalue of the row variable.
			var controlInfo = variableNode.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
				return;
			if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicCombo && controlInfo.ControlType != LanviRaControlType_Enum.DynamicAutocomplete)
				return;

			string filterVariable = variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(row));
			sb.AppendLine("&" + variableNode.GetEffectiveVariableName() + " = &" + filterVariable);
			sb.AppendLine("&" + filterVariable + ".Clear()");
			if (controlInfo.EmptyItem)
			{
				sb.AppendLine("&" + filterVariable + ".AddItem(nullvalue(&" + filterVariable + "), \"" + controlInfo.EmptyItemText + "\")");
			}
				
			var dataSourceFrom = controlInfo.DataSourceFrom;
			if (dataSourceFrom == DataSourceFrom_Enum.Attributes)
			{
				// Items come from a For Each over the value and description attributes. Ordering
				// is by description when SortDescriptions is set. Conditions are split on ';',
				// trimmed, and empty pieces dropped, so "A > 1; ;B = 2" yields two where lines. A
				// description attribute that is not a string type is wrapped in ToString().
				var attribute = ((BasedOnReference)controlInfo.ItemValues).GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				var description = ((BasedOnReference)controlInfo.ItemDescriptions).GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				sb.AppendLine("For Each");
				if (controlInfo.SortDescriptions)
				{
					sb.AppendLine("order " + description.Name);
				}
				if (controlInfo.Conditions != null && ((ParseableString) controlInfo.Conditions).Data != null)
				{
					foreach (var _condition in ((ParseableString) controlInfo.Conditions).Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine("where " + _condition);
					}
				}
				
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(description.Type))
				{
					sb.AppendLine("&" + filterVariable + ".AddItem(" + attribute.Name + "," + description.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariable + ".AddItem(" + attribute.Name + "," + description.Name + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == DataSourceFrom_Enum.DataProvider)
			{
				// Items come from iterating the data provider's output into the ControlInfoNode's
				// DataProviderSdtItem variable. Parameters are trimmed and placed inside the
				// call's parentheses; without them the call is empty (). The description item is
				// found among the output SDT root-level items by case-insensitive name, only to
				// decide whether ToString() is needed.
				var dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)controlInfo.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				string sdtItemVariable = controlInfo.GetVariableNameFromId("DataProviderSdtItem");
				var outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				var descriptionItem = (SDTItem)((IEnumerable<IStructureItem>)((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items).FirstOrDefault(i => i.Name.ToLower() == controlInfo.DataProviderItemDescriptions.ToLower());

				if (controlInfo.Parameters != null && ((ParseableString) controlInfo.Parameters).Data != null)
				{
					sb.AppendLine("For &" + sdtItemVariable + " in " + dataProvider.Name + "(" + ((ParseableString) controlInfo.Parameters).Data.Trim() + ")");
				}
				else
				{
					sb.AppendLine("For &" + sdtItemVariable + " in " + dataProvider.Name + "()");
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
				{
					sb.AppendLine("&" + filterVariable + ".AddItem(&" + sdtItemVariable + "." + controlInfo.DataProviderItemValues + ",&" + sdtItemVariable + "." + controlInfo.DataProviderItemDescriptions + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariable + ".AddItem(&" + sdtItemVariable + "." + controlInfo.DataProviderItemValues + ",&" + sdtItemVariable + "." + controlInfo.DataProviderItemDescriptions + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}

			sb.AppendLine("&" + filterVariable + " = &" + variableNode.GetEffectiveVariableName());
		}

		#endregion
		
		#region AddFilter
		// The Add event shows one more row. Case k, for k from 0 to N-1, raises EnabledFilters to
		// k+1, sets that row's option to 0 and clears every child's row variable for it, using
		// False for SDT-based children and SetEmpty() for the rest. The ">= N" case clamps the
		// count at N. Example: N = 2 and EnabledFilters = 1 give EnabledFilters = 2 and
		// FilterOption_2 = 0.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (GetOptionalFilterCount() > 0)
			{
				int count = GetOptionalFilterCount();
				var sb = new StringBuilder();
				sb.AppendLine("Do Case");
				for (int i=0; i < count; i++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
					sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i+1));
					sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i+1))));
					foreach(var varNode in this.GetChildrenByType<VariableNode>())
					{
						if (((BasedOnReference) varNode.BasedOn).GeteDBType(this.FormDesignerPart.Model) == eDBType.SDT)
							sb.AppendLine(string.Format("&{0} = False", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i+1))));
						else
							sb.AppendLine(string.Format("&{0}.SetEmpty()", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i+1))));
					}
				}
				sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), count));
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), count));
				sb.AppendLine("EndCase");
				sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
				return sb.ToString();
			}
	
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			// Same row-adding steps as the Add event, but the new row's option takes
			// SelectedOption, and the selected child's main variable is copied into its row
			// variable. If every row is already used, the clamp case adds nothing. With
			// ExpandedIfFiltersApplied on a collapsible panel, it first reopens the section.
			var settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int count = GetOptionalFilterCount();
			if (count <= 0)
				return null;
			var sb = new StringBuilder();
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.ExpandedIfFiltersApplied)
			{
				sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}
			sb.AppendLine("Do Case");
			for (int i = 0; i < count; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));
				foreach (var varNode in this.GetChildrenByType<VariableNode>())
				{
					if (((BasedOnReference) varNode.BasedOn).GeteDBType(this.FormDesignerPart.Model) == eDBType.SDT)
						sb.AppendLine(string.Format("&{0} = False", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i + 1))));
					else
						sb.AppendLine(string.Format("&{0}.SetEmpty()", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
				sb.AppendLine("Do Case");
				// Positions count from 1 in child order, the same numbering that
				// AppendAfterFilterValueChangeInitializationCode puts in SelectedOption.
				int option = 1;
				foreach (var varNode in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), option));
					sb.AppendLine("&" + varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + varNode.GetEffectiveVariableName());
					option++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), count));
			sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), count));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
			return sb.ToString();
		}
		#endregion
		
		#region DeleteFilter
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateDeleteFilterRowEvent(int row)
		{
			// Removing a row shifts every later row up by one, so the shown rows stay contiguous.
			// The option and every child's row variable move from row i+1 to row i, and then the
			// last row N is cleared. Example with N = 3 and row 1 deleted: FO1 = FO2, FO2 = FO3,
			// FO3 = 0. When the row is N, the shift loop is empty and only the clear runs. The
			// parent grid's refresh call is appended last.
			var sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));
			
			int count = this.GetOptionalFilterCount();
			for (int i=row; i < count; i++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i+1))));
				
				foreach (var varNode in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i)), varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i+1))));
				}
			}

			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(count))));
			foreach (var varNode in this.GetChildrenByType<VariableNode>())
			{
				if (((BasedOnReference) varNode.BasedOn).GeteDBType(this.FormDesignerPart.Model) == eDBType.SDT)
					sb.AppendLine(string.Format("&{0} = False", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(count))));
				else
					sb.AppendLine(string.Format("&{0}.SetEmpty()", varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(count))));
			}

			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
			this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}
		
		#endregion
		
		#region Click
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateFilterOptionClickEvent()
		{
			// Rerunning ShowEnabledFilters after an option changes removes that option from later
			// rows' combos and shows the newly chosen variable.
			return string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
		}
		#endregion
		
		#region ToggleSection
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			// Returns null unless collapsible advanced filters are enabled. The generated code
			// flips GroupInnerTable visibility and swaps the header section and textblock between
			// their open and closed theme classes.
			var settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{				
					var result = new StringBuilder();
				
					result.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
					result.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					result.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
					result.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
					result.AppendLine("Else");
					result.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
					result.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
					result.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
					result.AppendLine("EndIf");
					return result.ToString();
			}
			
			return null;

		}
		#endregion
		
		#region Web Form Properties
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
		  // The classic layout is empty when there are no children. Otherwise it is a group
		  // captioned with Title, holding an inner table with an optional empty-state row, one row
		  // per filter row and a final Add row. Every row and variable is always emitted; runtime
		  // visibility comes from ShowEnabledFilters.
		  if (GetOptionalFilterCount() <= 0)
			return string.Empty;
		  var settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
		  var sb = new StringBuilder();
		  sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title ));
		  sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"),null ));
		  
		  if (this.HasEmptyStateText())
		  {
			
			sb.Append(WebForm.BeginTableRow());
			
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
			sb.Append(WebForm.EndTableCell());
			
			sb.Append(WebForm.EndTableRow());
		  }
		  for (int i=1; i <= this.GetOptionalFilterCount(); i++)
		  {
			AppendHTMLFormForFilterRow(sb, i, settings);
		  }
		  AppendHTMLFormForAddButtonRow(sb, settings);
		  sb.Append(WebForm.EndTable());
		  
		  sb.Append(WebForm.EndGroup());
		  return sb.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			// Each row is a nested table named by its AdvancedFilterRow_i control. Its cells hold
			// the delete action, then the option combo, then one cell per child's row variable.
			// The delete action is an image with alt text when RemoveFilterActionImage is set, and
			// a captioned button otherwise; both fire that row's delete event.
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass ));
			sb.Append(WebForm.BeginTableRow());

			sb.Append(WebForm.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{				
				Dictionary<string, object> eventBtnProps = new Dictionary<string, object>();
				eventBtnProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, eventBtnProps));
			}
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.BeginTableCell());
			Dictionary<string, object> optionProps = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, optionProps));
			sb.Append(WebForm.EndTableCell());

			foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
			{
				// Each row variable takes the child's own display properties without a label, and
				// has its dynamic control type turned into a static one, since ShowEnabledFilters
				// fills the items at runtime.
				var varProps = varNode.GetPropertiesForAttributesSectionVariable();
				varNode.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
				sb.Append(WebForm.EndTableCell());
			}
	
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			// The Add action is an image with alt text and tooltip when AddFilterActionImage is
			// set, and a captioned button otherwise; both fire the Add event.
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
				Dictionary<string, object> eventBtnProps = new Dictionary<string, object>();
				eventBtnProps["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, eventBtnProps));
            }
            else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}
		#endregion

		#region DynamicControls
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			// Two dynamic controls per row: the row table, which ShowEnabledFilters shows and
			// hides, and the delete action.
			ICollection<ControlDefAttribute> result = new Collection<ControlDefAttribute>();
			for (int i=1; i <= this.GetOptionalFilterCount(); i++)
			{
				result.Add(new ControlDefAttribute(this.GetControlInternalIdForFilterRow(i), ControlType_Enum.DYNAMIC, ControlVisibilityType_Enum.PRIVATE,
				                                   this.GetControlNamePatternForFilterRow(i), true));
				result.Add(new ControlDefAttribute(this.GetControlInternalIdForDeleteAction(i), ControlType_Enum.DYNAMIC, ControlVisibilityType_Enum.PRIVATE,
				                                   this.GetControlNamePatternForDeleteAction(i), true));
			}
			return result;
		}
		#endregion
		
		#region Variables
		// Theme classes for the collapsible header. The closed pair is set when collapsing; the
		// open pair is set when expanding and is also the initial class in the abstract layout.
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetClosedHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorClose";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetClosedHeaderSectionClass()
		{
			return "Section_LineSeparatorClose";
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetOpenHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorOpen";
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetOpenHeaderSectionClass()
		{
			return "Section_LineSeparatorOpen";
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasEmptyStateText()
		{
			return (!string.IsNullOrEmpty(this.EmptyStateText));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetControlInternalIdForFilterRow(int i)
		{
			// The internal id and name-pattern helpers below are all keyed by the unpadded row
			// number. The doubled braces give a literal placeholder, so row 2 yields id
			// AdvancedFilterRow_2 and pattern {InternalName}_AdvancedFilterRow2.
			return string.Format("AdvancedFilterRow_{0}", i);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetControlNamePatternForFilterRow(int i)
		{
			return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetControlInternalIdForDeleteAction(int i)
		{
			return string.Format("DeleteAction_{0}", i);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetControlNamePatternForDeleteAction(int i)
		{
			return string.Format("{{InternalName}}_DeleteAction{0}", i);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetVariableInternalIdForFilterOption(int i)
		{
			return string.Format("FilterOption_{0}", i);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetVariableNamePatternForFilterOption(int i)
		{
			// Must follow the same pattern as the option variable's name, since the Click event
			// pattern refers to &{InternalName}_FilterOption{i}.
			return string.Format("{{InternalName}}_FilterOption{0}", i);
		}
		

				
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetEventInternalIdForClickEvent(int i)
		{
			return string.Format("FilterOption{0}_Click", i);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetEventNamePatternForClickEvent(int i)
		{
			// Names the Click event of row i's option variable, for example
			// &{InternalName}_FilterOption3.Click.
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetEventNamePatternForDeleteEvent(int i)
		{
			// A quoted user event name, for example 'E_{InternalName}_DeleteRow2', which the
			// delete action controls fire.
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}
		#endregion
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetOptionalFilterCount()
		{
			// The row count equals the number of children of any type. Every per-row loop in this
			// class uses this value as its bound.
			return this.Children.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20593;
		}

		#region AbstractWebForm
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Returns an empty string with no children. When collapsible, the content sits under a
			// header section whose textblock fires ToggleSection and starts with the open classes;
			// runtime code may collapse it later. Otherwise the content goes in a group captioned
			// with Title.
			if (GetOptionalFilterCount() <= 0)
				return string.Empty;
			var settings =(WebPanelDesignerSettings) FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			var sb = new StringBuilder();
		if(settings.GenerateCollapsibleAdvancedFilters)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			var eventProps = new Dictionary<string, object>();
			eventProps["Event"] = this.GetEventNameFromId("ToggleSection");
			sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, eventProps));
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
			sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title ));
			AppendAdvancedFiltersContent(settings, sb);
			sb.Append(WebLayoutHelper.EndGroup());
		}
		  return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			// Shared by both abstract variants: an optional empty-state row, one row per filter
			// row, and the Add row, all inside the GroupInnerTable that ToggleSection shows and
			// hides.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));
			if (this.HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			for (int i=1; i <= this.GetOptionalFilterCount(); i++)
			{
				AppendAbstractFormForFilterRow(sb, i, settings);
			}
			AppendAbstractFormForAddButtonRow(sb, settings);
			sb.Append(WebLayoutHelper.EndTable());
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			// Same structure as the classic row. Here the image action carries its event, alt text
			// and tooltip as "eventGX", "alt" and "title" properties, and the option combo has
			// labelPosition None.
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass ));
			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
				Dictionary<string, object> eventBtnProps=new Dictionary<string, object>();
				eventBtnProps["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
				eventBtnProps["alt"] = settings.RemoveFilterActionAlternateText;
				eventBtnProps["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), eventBtnProps));
			}
            else
            {
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> optionProps = new Dictionary<string, object>();
			optionProps["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, optionProps));
			sb.Append(WebLayoutHelper.EndTableCell());
			
			foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = varNode.GetPropertiesForAttributesSectionVariable();
				varNode.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebLayoutHelper.BeginTableCell());			
				sb.Append(WebLayoutHelper.Variable(varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
	
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			// Converts only integer ControlType values: DynamicCombo becomes SelectCombo and
			// DynamicAutocomplete becomes TextAutocomplete. After either conversion, the
			// data-source keys are removed, because the items are filled by generated code
			// instead. The keys are copied with ToArray before removal, since changing a
			// dictionary while enumerating its Keys throws.
			if (varProps.ContainsKey("ControlType"))
			{
				var isSDT = false;
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicCombo)
				{
					isSDT = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.SelectCombo;
				}
				
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicAutocomplete)
				{
					isSDT = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.TextAutocomplete;
				}
				if (isSDT)
				{
					var toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"};
					foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray()) varProps.Remove(k);
				}
			}
		}			

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			// Abstract Add row: the image passes its event, alt text and tooltip as properties,
			// and the button takes the Add event directly.
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{				
				Dictionary<string, object> eventBtnProps=new Dictionary<string, object>();
				eventBtnProps["alt"] = settings.AddFilterActionAlternateText;
				eventBtnProps["title"] = settings.AddFilterActionTooltip;
				eventBtnProps["eventGX"] = this.GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), eventBtnProps));
			}
			else
            {
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}
		#endregion
	}
}
