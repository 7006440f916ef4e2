/*
 * Generates the event code and the form layouts for an advanced-filters block that sits under a
 * grid node, where the user picks filter variables into a fixed set of rows at runtime. The number
 * of rows equals the node's child count. Each row owns a numeric option variable that holds the
 * 1-based position of the chosen VariableNode child, or 0 for none, plus its own copy of every
 * filter variable. Static members are declared by attributes and per-row members by the
 * GetDynamic* methods. The generated Add, saved-filter add, delete and option-click code all end
 * by running ShowEnabledFilters, which rebuilds the option combos and the visibility of rows and
 * filter variables. The internal Append* helpers emit code that moves values between the row
 * copies and each filter's main variable around a grid refresh and at start-up.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers.Search;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.RefactoringHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Common.Helpers.Resources;
using Artech.Common.Location;
using Artech.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop.ChildNodeInsertionDialog;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.SettingsItem;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Resource;

#endregion Using directives

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Static members every instance gets: EnabledFilters counts the rows currently shown,
	// SelectedOption carries an option number between generated routines, and the controls name
	// the group, its collapsible header, the inner table, the empty-state text and the Add action.
	// Each name pattern is expanded from {InternalName}; per-row members come from
	// GetDynamicVariables, GetDynamicMethods and GetDynamicControls.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Internal, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Internal, "{InternalName}_EnabledFilters", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddSavedFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ToggleSection'", true)]
	[ControlDef("HeaderSection", ControlType_Enum.NotSet, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.NotSet, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.NotSet, ControlVisibilityType_Enum.Internal, "{InternalName}_GroupInnerTable", true)]	
	[ControlDef("EmptyStateTextblock", ControlType_Enum.NotSet, ControlVisibilityType_Enum.Internal, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("AddAction", ControlType_Enum.NotSet, ControlVisibilityType_Enum.Internal, "{InternalName}_AddAction", true)]
	[ControlDef("Group", ControlType_Enum.NotSet, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerGroup", true)]
	[ControlDef("ContainerTable", ControlType_Enum.NotSet, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerTable", true)]	
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IAbstractWebFormGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator
	{
		#region Properties

		// Caption of the non-collapsible filter group; GetDefaultValue resolves its default from
		// AdvancedFiltersTitle in the web panel designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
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

		// Text shown while no row is enabled; when null or empty, HasEmptyStateText is false and
		// the empty-state textblock is left out of both forms and of the visibility code.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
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

		#endregion Properties

		// Supplies designer-setting defaults for the two properties. It returns true only when a
		// non-null value was found, so a null setting counts as no default and any other property
		// name yields false with value null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
					break;
				case "EmptyStateText":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
					break;
				default:
					value = null;
					break;
			}
			return value != null;
		}

		// Stops at the first failing rule and reports one error positioned at this node: the root
		// web form must use the smooth UX, and the parent grid must not be an SDT grid.
		// GetParent<BaseGridNode>() is dereferenced directly, so the node must sit under a grid.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX() == false)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		// Declares one option variable per row, numbered from 1; with three children this yields
		// FilterOption_1 to FilterOption_3 with name patterns "{InternalName}_FilterOption1" to
		// "{InternalName}_FilterOption3". GetVariables and all generated code refer to these same
		// internal ids.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> dynamicVariables = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				dynamicVariables.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Internal, this.GetVariableNamePatternForFilterOption(i), true));
			}
			return dynamicVariables;
		}

		// Yields nothing when there are no children. Otherwise it yields the two static numeric
		// variables, then one numeric option variable per row. The string given to each
		// FormVariable is the internal id declared by the VariableDef attributes or by
		// GetDynamicVariables.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Children.Count > 0)
			{
				Variable filterDeclaredVar = new Variable(varPart);
				filterDeclaredVar.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				yield return new FormVariable(filterDeclaredVar, "EnabledFilters");

				Variable selectedVar = new Variable(varPart);
				selectedVar.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				yield return new FormVariable(selectedVar, "SelectedOption");

				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					Variable newVar = new Variable(varPart);

					newVar.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
					// Each row's option variable gets ControlType set to 0; its item list is
					// filled at runtime by the Clear and AddItem lines that ShowEnabledFilters
					// emits.
					newVar.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(newVar, this.GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Declares two events per row, a delete event and a Click event on that row's option
		// variable, so N rows give 2N dynamic methods. GetMethod matches the same internal ids to
		// produce their bodies.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> dynamicMethods = new Collection<MethodDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				dynamicMethods.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, this.GetEventNamePatternForDeleteEvent(i), true));
				dynamicMethods.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, this.GetEventNamePatternForClickEvent(i), true));
			}
			return dynamicMethods;
		}

		// Scans rows from 1 upward for a matching dynamic id. For example, DeleteRow_2 returns the
		// delete body for row 2, while any FilterOption{i}_Click returns the same body whatever
		// the row. Ids that match no row, such as the static Add or ToggleSection, go to the base
		// implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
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

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		
		#region Helper methods for grid refresh

		// Emits code that first resets every filter's main variable, then copies in, row by row,
		// the value from the row copy of whichever filter that row selected. Example: if
		// FilterOption_2 holds 3, the third VariableNode child's main variable receives its row-2
		// copy. A row whose option is 0 matches no Case, and its filters keep the reset value.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
			VariableNode dynamicVar;

			foreach (VariableNode var in optionalFilters)
			{
				// Filters based on a boolean type are reset with a False assignment; every other
				// type, and any filter without BasedOn, uses SetEmpty().
				if (var.BasedOn != null && var.BasedOn.GeteDBType(((FormDesignerPart)this.FormDesignerPart).Model) == Jalnora.Genexus.Common.eDBType.BOOLEAN)
				{
					sb.AppendLine($"&{var.GetEffectiveVariableName()} = False");
				}
				else
				{
					sb.AppendLine($"&{var.GetEffectiveVariableName()}.SetEmpty()");
				}
			}

			for (int row = 1; row <= this.GetOptionalFilterCount(); row++)
			{
				sb.AppendLine("Do Case");

				for (int i = 0; i < optionalFilters.Length; i++)
				{
					dynamicVar = optionalFilters[i];
					// Option numbers are the 1-based positions in optionalFilters, the same
					// numbering used when the combos are filled, so array index i pairs with
					// option i + 1.
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row)), i + 1));
					sb.AppendLine($"&{dynamicVar.GetEffectiveVariableName()} = &{dynamicVar.GetVariableNameFromId(dynamicVar.GetVariableInternalIdForOptionalFilter(row))}");
				}

				sb.AppendLine("EndCase");
			}
		}

		// Emits start-up code only when children exist. It zeroes EnabledFilters and runs
		// ShowEnabledFilters. It collapses the group when collapsible filters start in any state
		// other than Open. Finally it sets every row's option variable to 0.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (this.Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} = 0");
				sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");

				#region Header Section/Title Generation

				WebPanelDesignerSettings properties = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				// Collapsing hides the inner table and switches the header section and textblock
				// to their Close classes. GetAbstractWebForm draws them with the Open classes, so
				// the closed look is applied here at runtime.
				if (properties.GenerateCollapsibleAdvancedFilters
					&& properties.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = False");
					sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetClosedHeaderSectionClass()}");
					sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetClosedHeaderTextblockClass()}");
				}

				#endregion Header Section/Title Generation

				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					sb.AppendLine($"&{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i))} = 0");
				}
			}
		}

		// Emits code that adds a preselected row, through AddSavedAdvancedFilter, for each filter
		// whose main variable already holds a value. Example: with children A, B and C and only B
		// set, SelectedOption becomes 2 and one row showing B is added. There is no child check
		// here; with no VariableNode children only a blank line is emitted.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

			VariableNode dynamicVar;

			for (int i = 0; i < optionalFilters.Length; i++)
			{
				dynamicVar = optionalFilters[i];

				sb.AppendLine($"If not &{dynamicVar.GetEffectiveVariableName()}.IsEmpty()");
				sb.AppendLine($"&{this.GetVariableNameFromId("SelectedOption")} = {i + 1}");
				sb.AppendLine($"Do {this.GetEventNameFromId("AddSavedAdvancedFilter")}");
				sb.AppendLine("EndIf");
			}
		}

		#region SubMethods

		// Body of the ShowEnabledFilters subroutine; returns null when there are no children. The
		// three steps run in this order: the option combos are rebuilt first, so the later Case
		// statements test the selections as corrected there.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (this.Children.Count > 0)
			{
				VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

				StringBuilder sb = new StringBuilder();

				AppendFilterOptionVariableInitialization(sb, optionalFilters);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

				return sb.ToString();
			}
			return null;
		}

		#region Auxiliar methods

		// For each row i, emits code that parks the current selection in SelectedOption, clears
		// the combo and adds item 0 with the configured empty text. It then adds one item per
		// filter, numbered from 1 and labelled with the filter's description. Row 1 always lists
		// every filter. For row 3 and option 2, the guard reads "If &<row 1 option> <> 2 and &<row
		// 2 option> <> 2".
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}",
					this.GetVariableNameFromId("SelectedOption"),
					this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))));
				sb.AppendLine(string.Format("&{0}.Clear()", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))));
				sb.AppendLine(string.Format("&{0}.AddItem(0, \"{1}\")",
					this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
					settings.AdvancedFilterComboEmptyItemText));

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// An option chosen in a previous row is not offered again
					if (i != 1)
					{
						var notChosenConditions = new string[i - 1];
						for (int k = 1; k < i; k++)
						{
							notChosenConditions[k - 1] = string.Format("&{0} <> {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", notChosenConditions));
					}

					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")",
						this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
						j + 1,
						optionalFilters[j].GetDescriptionValue()));

					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				// The parked selection is restored only when no earlier row holds the same number;
				// otherwise the row falls back to 0. Example: if row 1 is changed to 4 while row 2
				// already held 4, row 2 is reset to 0 and must be chosen again.
				if (i != 1)
				{
					var uniqueStringList = new string[i - 1];
					for (int k = 1; k < i; k++)
					{
						uniqueStringList[k - 1] = $"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> &{this.GetVariableNameFromId("SelectedOption")}";
					}
					sb.AppendLine("If " + string.Join(" and ", uniqueStringList));
				}

				sb.AppendLine(string.Format("&{0} = &{1}",
					this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
					this.GetVariableNameFromId("SelectedOption")));

				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))));
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each possible EnabledFilters value from 0 to N inclusive. In case i,
		// rows 1 to i are shown and the rest hidden, the empty-state text shows only for 0, and
		// the Add action hides once i equals N. Example with N = 3 and EnabledFilters = 2: rows 1
		// and 2 shown, row 3 hidden, Add shown. bool.ToString() writes True or False into each
		// line.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			
			for (int i = 0; i <= this.GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
				if (this.HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
				}
				for (int j = 1; j <= this.GetOptionalFilterCount(); j++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (this.GetOptionalFilterCount() != i).ToString()));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, every filter's row copy is hidden first. A Case on the row's option then
		// refreshes the chosen filter's combo items and shows only that copy. An option of 0
		// matches no Case, which leaves only the combo and the delete action visible in that row.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode var in optionalFilters)
				{
					sb.AppendLine(string.Format("&{0}.Visible = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))));
				}

				sb.AppendLine("Do Case");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode dynamicVar = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));

					this.AppendRefreshFilterDynamicContent(dynamicVar, i, sb);
					sb.AppendLine(string.Format("&{0}.Visible = True", dynamicVar.GetVariableNameFromId(dynamicVar.GetVariableInternalIdForOptionalFilter(i))));
				}

				sb.AppendLine("EndCase");
			}
		}

		// Only combo-box and multiple-combo-box filters are refreshed; other control types, and
		// filters without a ControlInfoNode, emit nothing. The row value is parked in the filter's
		// main variable while the item list is cleared and rebuilt, then copied back. This keeps
		// the selection through the rebuild and leaves the main variable holding that row's value.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfoNode = var.GetChildByType<ControlInfoNode>();

			if (controlInfoNode != null
				&& (controlInfoNode.ControlType == LanviRaControlType_Enum.Combo_Box || controlInfoNode.ControlType == LanviRaControlType_Enum.Multiple_Combo_Box))
			{
				sb.AppendLine(string.Format("&{0} = &{1}", var.GetEffectiveVariableName(), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row))));

				// clean the combobox values
				sb.AppendLine(string.Format("&{0}.Clear()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row))));
				if (controlInfoNode.EmptyItem)
				{
					// The empty item's value is nullvalue of the same variable, and its label is
					// EmptyItemText.
					sb.AppendLine(string.Format("&{0}.AddItem(nullvalue(&{0}), \"{1}\")", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)), controlInfoNode.EmptyItemText));
				}

				// Attributes reads items with a For Each over attributes, and DataProvider iterates the
				// provider's output collection. Any other source adds no items beyond the optional
				// empty item.
				Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum dataSourceFrom = controlInfoNode.DataSourceFrom;
				// define the combo box values
				if (dataSourceFrom == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.Attributes)
				{
					// ItemValues and ItemDescriptions are resolved to attributes in the model and
					// used as they are. The generated For Each adds one item per record, with the
					// value taken from valuesAtt and the label from descriptionsAtt.
					var valuesAtt = controlInfoNode.ItemValues.GetTypedObject(((FormDesignerPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;
					var descriptionsAtt = controlInfoNode.ItemDescriptions.GetTypedObject(((FormDesignerPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;

					sb.AppendLine("For Each");

					// With SortDescriptions set, the loop is ordered by the description attribute;
					// otherwise no order line is written.
					if (controlInfoNode.SortDescriptions)
					{
						sb.AppendLine("order " + descriptionsAtt.Name);
					}

					if (controlInfoNode.Conditions != null && controlInfoNode.Conditions.Data != null)
					{
						// Conditions are semicolon-separated; each piece is trimmed and empty
						// pieces are dropped, so "A > 1; ;B = 2" becomes two where lines.
						string[] conditions = controlInfoNode.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToArray();

						foreach (string condition in conditions)
						{
							sb.AppendLine("where " + condition);
						}
					}
					
					// Non-string descriptions are wrapped in ToString(), so AddItem always gets
					// text as its label.
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAtt.Type))
					{
						sb.AppendLine(string.Format("&{0}.AddItem({1},{2})",
							var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)),
							valuesAtt.Name,
							descriptionsAtt.Name));
					} 
					else
					{
						sb.AppendLine(string.Format("&{0}.AddItem({1},{2}.ToString())",
							var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)),
							valuesAtt.Name,
							descriptionsAtt.Name));
					}

					sb.AppendLine("EndFor");
				}
				else if (dataSourceFrom == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider)
				{
					// The data provider, its output item variable and its value and description
					// field names all come from the filter's VariableNode. The description field's
					// type is looked up in the root of the provider's OutputSDT structure to
					// decide whether ToString() is needed.
					DataProvider dataProvider = var.GetValuesDataProvider().GetKBObject(this.Model) as DataProvider;

					string dataProviderItemVar = var.GetVariableNameFromId("ControlInfoDataProviderItem");
					string descriptionsVar = var.GetDataProviderItemDescription();
					string valuesVar = var.GetDataProviderItemValue();
					SDTItem outputItem = (SDTItem)(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model) as SDT).SDTStructure.Root.GetItem(descriptionsVar);

					// The generated loop walks the provider's output, called with the configured
					// parameters, and adds one item per element.
					sb.AppendLine(string.Format("For &{0} in {1}({2})", dataProviderItemVar, dataProvider.QualifiedName, var.GetDataProviderParameters()));
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(outputItem.Type))
					{
						sb.AppendLine(string.Format("&{0}.AddItem(&{1}.{2},&{1}.{3})",
							var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)),
							dataProviderItemVar,
							valuesVar,
							descriptionsVar));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.AddItem(&{1}.{2},&{1}.{3}.ToString())",
							var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)),
							dataProviderItemVar,
							valuesVar,
							descriptionsVar));
					}
					sb.AppendLine("EndFor");
				}
				// end define the combo box items

				sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)), var.GetEffectiveVariableName()));
			}
		}

		#endregion Auxiliar methods

		// Body of the Add event; returns null when there are no children. The Do Case matches the
		// current EnabledFilters value i from 0 to N−1, raises it to i + 1 and clears the new row:
		// its option goes to 0 and every filter's row copy is reset. Example with N = 2 and
		// EnabledFilters = 1: the count becomes 2 and row 2 is cleared.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			int numberOfOptionalFilters = this.GetOptionalFilterCount();
			if (this.Children.Count > 0)
			{
				StringBuilder sb = new StringBuilder();

				#region Create the new row

				sb.AppendLine("Do Case");

				for (int i = 0; i < numberOfOptionalFilters; i++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
					sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
					sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

					foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
					{
						if (filter.BasedOn != null && filter.BasedOn.GeteDBType(((FormDesignerPart)this.FormDesignerPart).Model) == Jalnora.Genexus.Common.eDBType.BOOLEAN)
						{
							sb.AppendLine(string.Format("&{0} = False", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
						else
						{
							sb.AppendLine(string.Format("&{0}.SetEmpty()", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
					}
				}

				// Catch-all case for EnabledFilters at or above N: the count is pinned to N and no
				// row is cleared, so Add with every row open changes nothing.
				sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfOptionalFilters));
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfOptionalFilters));
				sb.AppendLine("EndCase");

				#endregion Create the new row

				sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
				
				return sb.ToString();
			}
			return null;
		}
		
		// Adds a row preselected to SelectedOption; the start-up code from
		// AppendAfterFilterValueChangeInitializationCode calls it for saved values. It mirrors the
		// Add event, but sets the new row's option to SelectedOption and copies the chosen
		// filter's main variable into its row copy through a nested Case. When collapsible filters
		// start closed, the group is opened first. With no children, only the clamp Case and the
		// ShowEnabledFilters call are emitted.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			int numberOfOptionalFilters = this.GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters 
				&& settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Close)
			{
				sb.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("GroupInnerTable")));
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetOpenHeaderTextblockClass()}");
			}

			#region Create the new row

			sb.AppendLine("Do Case");

			for (int i = 0; i < numberOfOptionalFilters; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
				// If SelectedOption is already held by an earlier row, the following
				// ShowEnabledFilters resets this new row to 0.
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));

				foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
				{
					if (filter.BasedOn != null && filter.BasedOn.GeteDBType(((FormDesignerPart)this.FormDesignerPart).Model) == Jalnora.Genexus.Common.eDBType.BOOLEAN)
					{
						sb.AppendLine(string.Format("&{0} = False", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				sb.AppendLine("Do Case");

				// j counts the filters from 1 in the same child order used to number the combo
				// items, so Case SelectedOption = j selects the j-th filter.
				int j = 0;
				foreach (VariableNode filter in this.GetChildrenByType<VariableNode>())
				{
					j = j + 1;
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), j));
					sb.AppendLine(string.Format("&{0} = &{1}", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1)), filter.GetEffectiveVariableName()));
				}

				sb.AppendLine("EndCase");
			}

			sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfOptionalFilters));
			sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfOptionalFilters));
			sb.AppendLine("EndCase");
			
			#endregion Create the new row

			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Body of a row's delete event. It decrements EnabledFilters, moves every later row up by
		// one (its option and all filter row copies), then clears the last row. Example with N =
		// 3, deleting row 1: row 1 takes row 2, row 2 takes row 3, and row 3 becomes 0 and empty.
		// Deleting row N skips the loop and only clears that row. It then reruns
		// ShowEnabledFilters and lets the parent grid node append its code for a filter change.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

			int numberOfOptionalFilters = this.GetOptionalFilterCount();

			for (int i = row; i < numberOfOptionalFilters; i++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

				foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)), v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(numberOfOptionalFilters))));

			foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
			{
				if (v.BasedOn != null && v.BasedOn.GeteDBType(((FormDesignerPart)this.FormDesignerPart).Model) == Jalnora.Genexus.Common.eDBType.BOOLEAN)
				{
					sb.AppendLine(string.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(numberOfOptionalFilters))));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(numberOfOptionalFilters))));
				}
			}

			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
			this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// A change in any row's option only needs the combos and visibility recomputed, so that
		// later rows stop offering the newly chosen filter.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
		}

		// Body of ToggleSection; returns null unless collapsible filters are enabled. It flips the
		// inner table's visibility and swaps the header section and textblock between the Open and
		// Close classes. These are the same class pairs used at start-up and in
		// AddSavedAdvancedFilter.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			
			if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();
				
				sb.AppendLine($"If {this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = False");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetClosedHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetClosedHeaderTextblockClass()}");

				sb.AppendLine("Else");
				sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetOpenHeaderTextblockClass()}");

				sb.AppendLine("EndIf");
				
				return sb.ToString();
			}
			return null;
		}

		// Builds the web form: a group captioned by Title around the inner table, with an optional
		// empty-state row, one row per filter slot and the Add row. Returns an empty string when
		// there are no children. Every row is always written; the runtime code decides which ones
		// are visible.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));
				if (this.HasEmptyStateText())
				{
					sb.Append(WebForm.BeginTableRow());
					sb.Append(WebForm.BeginTableCell());
					sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
					sb.Append(WebForm.EndTableCell());
					sb.Append(WebForm.EndTableRow());
				}

				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					this.AppendHTMLFormForFilterRow(sb, i, settings);
				}

				this.AppendHTMLFormForAddButtonRow(sb, settings);

				sb.Append(WebForm.EndTable());
				sb.Append(WebForm.EndGroup());
				return sb.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Append the HTML form for a row that contains an optional filter.
		/// </summary>
		/// <param name="sb">Actual StringBuilder for the form</param>
		/// <param name="i">Actual filter number</param>
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			// Each filter row is its own table, named by the row's dynamic control id. It holds
			// the delete action, the option combo and one cell per filter's row copy. The delete
			// action is an image when RemoveFilterActionImage is set and a button otherwise; both
			// use the row's delete event.
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> dynamicVarProps2 = new Dictionary<string, object>();
				dynamicVarProps2["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, dynamicVarProps2));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.BeginTableCell());

			Dictionary<string, object> dynamicVarProps = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, dynamicVarProps));

			sb.Append(WebForm.EndTableCell());

			foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
			{
				// Each filter's cell takes the properties used for the attributes-section
				// variable, with label position None. Any combo definition is then converted by
				// TransformDynamicControlInfoToStatic.
				Dictionary<string, object> varProps = v.GetPropertiesForAttributesSectionVariable();
				v.AppendAbstractSpecificProperties(varProps, "None", null);
				TransformDynamicControlInfoToStatic(varProps);
				
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
				sb.Append(WebForm.EndTableCell());
			}

			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// The Add row shows an image when AddFilterActionImage is set and a button otherwise; both
		// use the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> dynamicVarProps = new Dictionary<string, object>();
				dynamicVarProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, dynamicVarProps));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Declares two Web_Metadata controls per row: the row table and its delete action. The
		// form and the visibility code use these same internal ids; with N = 2 there are four
		// controls.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> dynamicControls = new Collection<ControlDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				dynamicControls.Add(new ControlDefAttribute(this.GetControlInternalIdForFilterRow(i), ControlType_Enum.Web_Metadata, ControlVisibilityType_Enum.Internal, this.GetControlNamePatternForFilterRow(i), true));
				dynamicControls.Add(new ControlDefAttribute(this.GetControlInternalIdForDeleteAction(i), ControlType_Enum.Web_Metadata, ControlVisibilityType_Enum.Internal, this.GetControlNamePatternForDeleteAction(i), true));
			}
			return dynamicControls;
		}

		// Builds the abstract layout. With collapsible filters, a container table holds a header
		// row above the filter content, and the header textblock raises ToggleSection. Otherwise a
		// plain group captioned by Title holds the content. Returns an empty string when there are
		// no children.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

					// Header Section
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> props = new Dictionary<string, object>();
					props["Event"] = this.GetEventNameFromId("ToggleSection");
					// The header text is the settings title, not the node's Title property, which
					// is used only for the non-collapsible group.
					sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, props));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndTable());

					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());

					// Advanced Filters
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					this.AppendAdvancedFiltersContent(settings, sb);
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndTable());
				}
				else
				{
					sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
					this.AppendAdvancedFiltersContent(settings, sb);
					sb.Append(WebLayoutHelper.EndGroup());
				}
				return sb.ToString();
			}
			return string.Empty;
		}
		
		// Shared by both abstract layouts; it writes the rows in the same order as GetWebForm.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));
			if (this.HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				this.AppendAbstractFormForFilterRow(sb, i, settings);
			}
			this.AppendAbstractFormForAddButtonRow(sb, settings);
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Abstract counterpart of the HTML filter row. The delete image carries its event,
		// alternate text and tooltip in the property dictionary under eventGX, alt and title. The
		// option combo is given labelPosition None.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> dynamicVarProps2 = new Dictionary<string, object>();
				dynamicVarProps2["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				dynamicVarProps2["alt"] = settings.RemoveFilterActionAlternateText;
				dynamicVarProps2["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), dynamicVarProps2));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> dynamicVarProps = new Dictionary<string, object>();
			dynamicVarProps["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, dynamicVarProps));

			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = v.GetPropertiesForAttributesSectionVariable();
				v.AppendAbstractSpecificProperties(varProps, "None", null);
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}
		
		/// <summary>
		/// Transforms the ControlInfoDynamic properties to embed into the static Control Info
		/// </summary>
		/// <param name="varProps">The dictionary containing the Control Info properties.</param>
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			// Acts only when the properties hold an int ControlType. Combo_Box becomes DDO_Title
			// and Multiple_Combo_Box becomes TextBox; after either change, the data-source,
			// restriction and sort keys are removed from the dictionary. For these two types, the
			// item lists are produced by the generated code in AppendRefreshFilterDynamicContent.
			if (varProps.ContainsKey("ControlType"))
			{
				bool hasChanged = false;
				if (varProps["ControlType"] is int intVal && intVal == (int)LanviRaControlType_Enum.Combo_Box)
				{
					hasChanged = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.DDO_Title;
				}

				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.Multiple_Combo_Box)
				{
					hasChanged = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.TextBox;
				}

				if (hasChanged)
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

					// The matching keys are copied into an array before removal, because removing
					// from a Dictionary while enumerating its Keys throws.
					foreach (var k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(k);
					}
				}
			}
		}
		
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> dynamicVarProps = new Dictionary<string, object>();
				dynamicVarProps["alt"] = settings.AddFilterActionAlternateText;
				dynamicVarProps["title"] = settings.AddFilterActionTooltip;
				dynamicVarProps["eventGX"] = this.GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), dynamicVarProps));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// These four fixed class names pair the Open and Close styles of the header section and
		// textblock; every piece of toggling code takes them from these helpers.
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
			return !string.IsNullOrEmpty(this.EmptyStateText);
		}

		// The id and pattern helpers come in pairs. Ids are what GetMethod and the Get*NameFromId
		// calls match on. Patterns escape their braces, so i = 2 gives
		// "{InternalName}_AdvancedFilterRow2" with the placeholder kept for later expansion.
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
			// Names the Click event of a row's option variable; with i = 2 it gives
			// "&{InternalName}_FilterOption2.Click".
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

		internal int GetOptionalFilterCount()
		{
			// The row count is the total number of child nodes, not only VariableNode children;
			// every per-row loop, declaration and Case range uses this value.
			return this.Children.Count;
		}

		#endregion SubMethods

		#endregion Helper methods for grid refresh

		public override int GetHelpPageId()
		{
			return 20593;
		}
	}
}
