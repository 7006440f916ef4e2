using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node that represents the whole Advanced Filters section of a Table Panel designer.
	/// </summary>
	[NodeDefinition("AdvancedFilters", false,
		"LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef("Add", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("ToggleSection", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
	[MethodDef("ShowEnabledFilters", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("AddSavedAdvancedFilter", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]
	[ControlDef("ContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", true)]
	[ControlDef("Group", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", true)]
	[ControlDef("HeaderTextblock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("HeaderSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", true)]
	[ControlDef("GroupInnerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("EmptyStateTextblock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("AddAction", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", true)]
	[VariableDef("EnabledFilters", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", true)]
	[VariableDef("SelectedOption", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, 
		IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		#region Properties

		/// <summary>
		/// Gets or sets the section's title.
		/// </summary>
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
				this.SetPropertyValue("Title", value);
			}
		}

		/// <summary>
		/// Gets or sets the text shown when no filter is enabled.
		/// </summary>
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
				this.SetPropertyValue("EmptyStateText", value);
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Gets the default value of a designer node property.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="properties"> The properties of the node. </param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// Both defaults come from the panel designer settings. Any other property has no
			// default, so the method returns false.
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			switch (propertyName)
			{
				case "Title":
					value = settings.AdvancedFiltersTitle;
					break;
				case "EmptyStateText":
					value = settings.AdvancedFiltersEmptyStateText;
					break;
				default:
					value = null;
					break;
			}
			// A null setting also counts as having no default.
			return (value != null);
		}

		/// <summary>
		/// Perform the custom validation code for the node.
		/// </summary>
		/// <param name="output"></param>
		/// <returns></returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Advanced Filters only supports Smooth panels
			WebFormNode webformNode = this.FormDesignerPart.RootElement as WebFormNode;
			// The Smooth UX check returns before the grid check, so at most one error is reported.
			if (!webformNode.HasSmoothUX())
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			// Advanced Filters not supported in SDT Grids
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the node's dynamic variables.
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				// The internal ids built here must match the ones used in GetVariables and in the
				// name lookups. The doubled braces in the patterns produce a literal
				// {InternalName}.
				variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(i), true));
			}
			return variables;
		}

		/// <summary>
		/// Gets the node's variables.
		/// </summary>
		/// <returns> The variables to be generated. </returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// With no child filters, the section generates nothing: no variables here, an empty
			// form, and null event bodies.
			if (this.Children.Count <= 0)
			{
				yield break;
			}

			Variable numberOfEnabledFilters = new Variable(varPart);
			numberOfEnabledFilters.Type = eDBType.NUMERIC;
			yield return new FormVariable(numberOfEnabledFilters, "EnabledFilters");

			Variable selectedOption = new Variable(varPart);
			selectedOption.Type = eDBType.NUMERIC;
			yield return new FormVariable(selectedOption, "SelectedOption");

			// Each row's option variable is a numeric read-only combobox whose values are 0 or 1
			// to count. The per-row filter value variables are not created here.
			for (int i = 1; i <= this.GetOptionalFilterCount(); ++i)
			{
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", (int)LanviRaControlType_Enum.ReadOnlyCombobox);
				yield return new FormVariable(variable, this.GetVariableInternalIdForFilterOption(i));
			}
		}

		/// <summary>
		/// Gets the node's dynamic methods.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				// Each row gets its own delete event and its own option-click event. GetMethod
				// resolves both kinds by comparing these internal ids.
				methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(i), true));
				methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(i), true));
			}

			return methods;
		}

		/// <summary>
		/// Gets the method implementation with the specified signature.
		/// </summary>
		/// <param name="method"> The method's signature. </param>
		/// <returns> </returns>
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				// These internal ids must match the ones produced in GetDynamicMethods. Otherwise
				// the lookup falls through to the base implementation.
				if (method.InternalId == this.GetEventInternalIdForDeleteEvent(i))
				{
					return this.GenerateDeleteFilterRowEvent(i);
				}
				else if (method.InternalId == this.GetEventInternalIdForClickEvent(i))
				{
					return this.GenerateFilterOptionClickEvent();
				}
			}

			return base.GetMethod(method);
		}

		/// <summary>
		/// Gets the method parameters with the specified signature.
		/// </summary>
		/// <param name="method"> The method's signature. </param>
		/// <returns> </returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Gets a value that indicates whether the parameters included for the specified method should be kept.
		/// </summary>
		/// <param name="methodDef"> The method's signature. </param>
		/// <returns> </returns>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// The generated handlers take no parameters, so any parameters the user has added are
			// always discarded.
			return false; //always override user parameters
		}

		/// <summary>
		/// Generates the grid's refresh code (it is called by it's grid node)
		/// </summary>
		/// <param name="sb">a StringBuilder</param>
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

			//for each optional filter, clear its value
			for (int i = 0; i < optionalFilters.Length; i++)
			{
				VariableNode variableNode = optionalFilters[i];
				// Boolean variables are reset to False rather than SetEmpty(). This BasedOn check
				// is the only place where a null BasedOn is tolerated; the other reset loops call
				// BasedOn directly.
				if (variableNode.BasedOn != null && variableNode.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
					sb.AppendLine("&" + variableNode.GetEffectiveVariableName() + " = False");
				else
					sb.AppendLine("&" + variableNode.GetEffectiveVariableName() + ".SetEmpty()");
			}

			//for each filter row
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");

				//for each optional filter
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode variableNode = optionalFilters[j];

					// Row i feeds a filter's main variable only when the row's combo holds that
					// filter's option value (j + 1). For example, with 3 filters and
					// &FilterOption2 = 3, the third filter's main variable receives its row-2
					// variable. The combo logic keeps an option out of more than one row, so each
					// main variable is written at most once.
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + variableNode.GetEffectiveVariableName() + " = &" + variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)));
				}

				sb.AppendLine("EndCase");
			}
		}

		/// <summary>
		/// Gets the code corresponding to the Advanced Filters part executed before the filter values change.
		/// </summary>
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (this.Children.Count <= 0)
			{
				return;
			}

			// The section starts with no rows enabled. Saved filter values are brought back
			// afterwards by the after-change code, one row at a time.
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// Any start state other than Opened begins collapsed. With OpenedWithFilters, the
			// section is reopened only when a saved filter is restored.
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

		/// <summary>
		/// Gets the code corresponding to the Advanced Filters part executed after the filter values change.
		/// </summary>
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < optionalFilters.Length; i++)
			{
				// Filters are restored in child order, and each non-empty one takes the next free
				// row with option i + 1.
				VariableNode variableNode = optionalFilters[i];

				sb.AppendLine("If not &" + variableNode.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		
		/// <summary>
		/// Gets the AddSavedFilter subroutine's body.
		/// </summary>
		/// <returns> </returns>
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			int count = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			// Open the section when a saved filter is restored
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenedWithFilters)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}

			// The outer Case puts the restored filter in the first free row. When &EnabledFilters
			// = i, row i + 1 is filled. For example, with 3 rows and 1 already enabled, row 2
			// receives &SelectedOption and &EnabledFilters becomes 2.
			sb.AppendLine("Do Case");

			// Add the saved filter in the next free row
			for (int i = 0; i < count; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));

				// The target row's variables are cleared before the selected filter's value is
				// copied in, so values left from an earlier use of the row do not show through.
				foreach (VariableNode variableNode in GetChildrenByType<VariableNode>())
				{
					if (variableNode.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
					{
						sb.AppendLine(string.Format("&{0} = False", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				sb.AppendLine("Do Case");
				// The option numbers here follow the child order from 1 to count, matching the
				// numbers given to the combo items and the numbers used in the refresh code.
				// Reordering the children changes which option maps to which filter.
				int option = 1;
				foreach (VariableNode variableNode in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), option));
					sb.AppendLine("&" + variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + variableNode.GetEffectiveVariableName());
					option++;
				}
				sb.AppendLine("EndCase");
			}

			// All rows are already in use
			sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), count));
			sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), count));
			sb.AppendLine("EndCase");

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			return sb.ToString();
		}

		/// <summary>
		/// Gets the DeleteFilter event's handler code.
		/// </summary>
		/// <returns> </returns>
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

			int optionsCount = this.GetOptionalFilterCount();
			// Move each optional filter up 1 row to take the place of deleted row
			for (int i = row; i < optionsCount; i++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
				foreach (VariableNode variableNode in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)), variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			// The last enabled option must also be reset
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionsCount))));

			// The last filter's options must then be cleared to prevent filter duplication
			foreach (VariableNode variableNode in GetChildrenByType<VariableNode>())
			{
				if (variableNode.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(optionsCount))));
				}
				else
				{
					sb.AppendLine(string.Format("&{0} = False", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(optionsCount))));
				}
			}

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			// Removing a row changes the active filters, so the grid refresh is appended after the
			// rows are redrawn.
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		/// <summary>
		/// Gets the FilterOptionX_Click event's handler code.
		/// </summary>
		/// <returns> </returns>
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
		}

		/// <summary>
		/// Gets the show enabled filters subroutine's body.
		/// </summary>
		/// <returns> </returns>
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (this.Children.Count <= 0)
			{
				return null;
			}

			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

			StringBuilder sb = new StringBuilder();
			AppendFilterOptionVariableInitialization(sb, optionalFilters);
			AppendFilterRowVisibilityInitialization(sb);
			AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

			return sb.ToString();
		}

		/// <summary>
		/// Appends the content that initializes the variables for each optional filter that should be rendered.
		/// These variables are used to populate the Selected options combo box.
		/// </summary>
		/// <param name="sb"> The string builder used to append the generated code. </param>
		/// <param name="optionalFilters"> The list of optional filters. </param>
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string optionVariable = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

				// Keep the selected option while the combo is rebuilt
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + optionVariable);

				// Clear options to prevent dupes
				sb.AppendLine("&" + optionVariable + ".Clear()");
				// Item 0 is the empty choice. Zero means "no filter selected" everywhere else in
				// this class.
				sb.AppendLine("&" + optionVariable + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// Row 1 offers every filter. Row i offers only the filters that rows 1 to i -
					// 1 have not chosen. For example, row 3 adds option 2 only under "If
					// &FilterOption1 <> 2 and &FilterOption2 <> 2".
					if (i != 1)
					{
						// Only offer the filters not selected in the previous rows
						string[] conditions = new string[i - 1];
						for (int k = 1; k < i; k++)
						{
							conditions[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", conditions));
					}

					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", optionVariable, j + 1, optionalFilters[j].GetDescriptionValue()));

					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				if (i == 1) //The first variable value can always be restored
				{
					sb.AppendLine("&" + optionVariable + " = &" + this.GetVariableNameFromId("SelectedOption"));
				}
				else
				{
					// Restore the selected option only if no previous row uses it
					string[] conditions = new string[i - 1];
					for (int k = 1; k < i; k++)
					{
						conditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", conditions));
					sb.AppendLine("&" + optionVariable + " = &" + this.GetVariableNameFromId("SelectedOption"));
					sb.AppendLine("Else");
					sb.AppendLine("&" + optionVariable + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		/// <summary>
		/// Appends the content that show/hides the filter rows.
		/// </summary>
		/// <param name="sb"> The string builder used to append the generated code. </param>
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			// n >= 0 enabled filters
			for (int i = 0; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));

				// The visibility line for the empty-state textblock is written only when that
				// textblock is also placed on the form, so the generated code never refers to a
				// control that does not exist.
				if (HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
				}

				for (int j = 1; j <= GetOptionalFilterCount(); j++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
				}

				// For example, with 3 rows and &EnabledFilters = 3, the add action is hidden. With
				// 0 to 2 rows enabled, it is shown.
				sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString())); //Add action is going to be visible if not all are visible.
			}
			sb.AppendLine("EndCase");
		}

		/// <summary>
		/// Appends the content that show/hides filter variables.
		/// </summary>
		/// <param name="sb"> The string builder used to append the generated code. </param>
		/// <param name="optionalFilters"> The list of optional filters. </param>
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode variableNode in optionalFilters)
				{
					// All of a row's filter variables are hidden first. The Case that follows then
					// shows only the one matching the row's selected option.
					sb.AppendLine("&" + variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				//For each optional filter
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode variableNode = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					// The dynamic content of the chosen filter's combo or tree is reloaded before
					// the variable is made visible.
					AppendRefreshFilterDynamicContent(variableNode, i, sb);
					sb.AppendLine("&" + variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		/// <summary>
		/// Appends the code that is used to dynamically populate the filter's option combo.
		/// </summary>
		/// <param name="var"> </param>
		/// <param name="row"> </param>
		/// <param name="sb"> </param>
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
			// Only filters shown as a combobox or a treeview have runtime-loaded items. Every
			// other control type is left as it is.
			if (ci == null)
			{
				return;
			}
			if (ci.ControlType != LanviRaControlType_Enum.Combobox && ci.ControlType != LanviRaControlType_Enum.Treeview)
			{
				return;
			}

			KBModel model = this.FormDesignerPart.Model;
			string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			// Keep the current value while the options are reloaded
			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + rowVariable);
			sb.AppendLine("&" + rowVariable + ".Clear()");
			if (ci.EmptyItem)
			{
				sb.AppendLine("&" + rowVariable + ".AddItem(nullvalue(&" + rowVariable + "), \"" + ci.EmptyItemText + "\")");
			}

			ATT.DataSourceFrom_Enum dataSourceFrom = ci.DataSourceFrom;
			if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute itemValAttribute = ci.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute itemDescrAttribute = ci.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				sb.AppendLine("For Each");
				if (ci.SortDescriptions)
				{
					sb.AppendLine("order " + itemDescrAttribute.Name);
				}
				if (ci.Conditions != null && ci.Conditions.Data != null)
				{
					// Conditions are separated by ';'. Each piece is trimmed, and empty pieces are
					// skipped, so "A = 1; ;B = 2" yields two where clauses.
					foreach (string condition in ci.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine("where " + condition);
					}
				}
				// Descriptions that are not strings are converted with ToString(), because the
				// combo's item description is text.
				if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescrAttribute.Type))
				{
					sb.AppendLine("&" + rowVariable + ".AddItem(" + itemValAttribute.Name + "," + itemDescrAttribute.Name + ".ToString())");
				}
				else
				{
					sb.AppendLine("&" + rowVariable + ".AddItem(" + itemValAttribute.Name + "," + itemDescrAttribute.Name + ")");
				}
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				Jalnora.Genexus.Common.Objects.DataProvider dataprovider = (Jalnora.Genexus.Common.Objects.DataProvider)ci.DataProvider.GetKBObject(model);
				string sdtItemVariable = ci.GetVariableNameFromId("DataProviderSdtItem");
				SDT outputSdt = dataprovider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				// The description field is looked up in the output SDT's top-level items without
				// regard to letter case.
				SDTItem descriptionItem = (SDTItem)((IEnumerable<IStructureItem>)((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items).FirstOrDefault((IStructureItem i) => i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());

				if (ci.Parameters != null && ci.Parameters.Data != null)
				{
					sb.AppendLine("For &" + sdtItemVariable + " in " + dataprovider.Name + "(" + ci.Parameters.Data.Trim() + ")");
				}
				else
				{
					sb.AppendLine("For &" + sdtItemVariable + " in " + dataprovider.Name + "()");
				}

				// As in the attribute branch, descriptions that are not strings are converted to
				// text before they are added.
				if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
				{
					sb.AppendLine("&" + rowVariable + ".AddItem(&" + sdtItemVariable + "." + ci.DataProviderItemValues + ",&" + sdtItemVariable + "." + ci.DataProviderItemDescriptions + ".ToString())");
				}
				else
				{
					sb.AppendLine("&" + rowVariable + ".AddItem(&" + sdtItemVariable + "." + ci.DataProviderItemValues + ",&" + sdtItemVariable + "." + ci.DataProviderItemDescriptions + ")");
				}
				sb.AppendLine("EndFor");
			}

			sb.AppendLine("&" + rowVariable + " = &" + var.GetEffectiveVariableName());
		}
		#endregion

		#region Event Handlers generation

		/// <summary>
		/// Gets the AddFilter event's handler code.
		/// </summary>
		/// <returns> </returns>
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (this.Children.Count <= 0)
			{
				return null;
			}

			int optionsCount = this.GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Do Case");
			// Pressing Add enables the next row with no filter selected (option 0) and its
			// variables cleared. For example, with &EnabledFilters = 1, row 2 is enabled and the
			// counter becomes 2.
			for (int i = 0; i < optionsCount; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				// Enable the next row, with no filter selected and its values cleared
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

				foreach (VariableNode variableNode in GetChildrenByType<VariableNode>())
				{
					if (variableNode.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
					{
						sb.AppendLine(string.Format("&{0} = False", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}
			}
			// All rows are already enabled
			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionsCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionsCount));
			sb.AppendLine("EndCase");

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			return sb.ToString();
		}

		/// <summary>
		/// Gets the ToggleSection event's handler code.
		/// </summary>
		/// <returns> </returns>
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();
				// The toggle uses the inner table's visibility as the open or closed state, and
				// swaps the header classes to match.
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

		#endregion

		#region Web Form Generation

		/// <summary>
		/// Gets the Advanced Filters section fragment of a panel's web form.
		/// </summary>
		/// <returns> </returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
				{
					sb.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));

					// This condition must match the one in
					// AppendFilterRowVisibilityInitialization, which sets the visibility of this
					// textblock.
					if (HasEmptyStateText()) //Display the emptystate textblock only if it has at least 1 caracterer.
					{
						sb.Append(WebForm.BeginTableRow());
						{
							sb.Append(WebForm.BeginTableCell());
							{
								sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
							}
							sb.Append(WebForm.EndTableCell());
						}
						sb.Append(WebForm.EndTableRow());
					}

					for (int i = 1; i <= GetOptionalFilterCount(); i++)
					{
						AppendHTMLFormForFilterRow(sb, i, settings);
					}

					AppendHTMLFormForAddButtonRow(sb, settings);
					sb.Append(WebForm.EndTable());
				}
				sb.Append(WebForm.EndGroup());
				return sb.ToString();
			}
			else
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Appends the web form of a filter row.
		/// </summary>
		/// <param name="sb"> The string builder used to append the generated code. </param>
		/// <param name="i"> The row number. </param>
		/// <param name="settings"> The settings for the current form being edited. </param>
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			{
				sb.Append(WebForm.BeginTableCell());
				{
					sb.Append(WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
					{
						sb.Append(WebForm.BeginTableRow());
						{
							//---- Remove Action
							sb.Append(WebForm.BeginTableCell());
							{
								// Without an image, the remove action becomes a button that uses
								// the caption setting. With an image, it becomes a clickable image
								// with alt text.
								if (settings.RemoveFilterActionImage != null)
								{
									Dictionary<string, object> props = new Dictionary<string, object>();
									props["alt"] = settings.RemoveFilterActionAlternateText;
									sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, props));
								}
								else
								{
									sb.Append(WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
								}
							}
							sb.Append(WebForm.EndTableCell());

							//---- Filter option combo
							sb.Append(WebForm.BeginTableCell());
							{
								sb.Append(WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, new Dictionary<string, object>()));
							}
							sb.Append(WebForm.EndTableCell());

							//---- Filters' variables
							foreach (VariableNode variableNode in GetChildrenByType<VariableNode>())
							{
								Dictionary<string, object> varProps = variableNode.GetPropertiesForAttributesSectionVariable();
								variableNode.AppendAbstractSpecificProperties(varProps);
								// The row has no labels, so the filter's own label is hidden in
								// every row.
								varProps["labelPosition"] = "None";
								TransformDynamicControlInfoToStatic(varProps);

								sb.Append(WebForm.BeginTableCell());
								{
									sb.Append(WebForm.Variable(variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)), null, (ControlInfo)null, varProps));
								}
								sb.Append(WebForm.EndTableCell());
							}
						}
						sb.Append(WebForm.EndTableRow());
					}
					sb.Append(WebForm.EndTable());
				}
				sb.Append(WebForm.EndTableCell());
			}
			sb.Append(WebForm.EndTableRow());
		}

		/// <summary>
		/// Appends the web form of the add filter action.
		/// </summary>
		/// <param name="sb"> The string builder used to append the generated code. </param>
		/// <param name="settings"> The settings for the current form being edited. </param>
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			{
				sb.Append(WebForm.BeginTableCell());
				{
					if (settings.AddFilterActionImage != null)
					{
						Dictionary<string, object> props = new Dictionary<string, object>();
						props["alt"] = settings.AddFilterActionAlternateText;
						sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, props));
					}
					else
					{
						sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
					}
				}
				sb.Append(WebForm.EndTableCell());
			}
			sb.Append(WebForm.EndTableRow());
		}

		/// <summary>
		/// Gets the node's dynamic controls.
		/// </summary>
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				// Each row needs a dynamic container control, which the row visibility code
				// toggles, and a delete action control, which is bound to that row's delete event.
				controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DynamicControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i), true));
				controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DynamicControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i), true));
			}
			return controls;
		}

		#endregion

		#region Abstract Web Form Generation

		/// <summary>
		/// Gets the Advanced Filters section fragment of a panel's abstract web form.
		/// </summary>
		/// <returns> </returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				// With the collapsible layout, the header starts with the open classes. Any closed
				// start state is applied at run time by the initialization code.
				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
					{
						sb.Append(WebLayoutHelper.BeginTableRow());
						{
							sb.Append(WebLayoutHelper.BeginTableCell());
							{
								// Header
								sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
								{
									sb.Append(WebLayoutHelper.BeginTableRow());
									{
										sb.Append(WebLayoutHelper.BeginTableCell());
										{
											Dictionary<string, object> props = new Dictionary<string, object>();
											props["Event"] = this.GetEventNameFromId("ToggleSection");
											sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, props));
										}
										sb.Append(WebLayoutHelper.EndTableCell());
									}
									sb.Append(WebLayoutHelper.EndTableRow());
								}
								sb.Append(WebLayoutHelper.EndTable());
							}
							sb.Append(WebLayoutHelper.EndTableCell());
						}
						sb.Append(WebLayoutHelper.EndTableRow());

						sb.Append(WebLayoutHelper.BeginTableRow());
						{
							sb.Append(WebLayoutHelper.BeginTableCell());
							{
								AppendAdvancedFiltersContent(settings, sb);
							}
							sb.Append(WebLayoutHelper.EndTableCell());
						}
						sb.Append(WebLayoutHelper.EndTableRow());
					}
					sb.Append(WebLayoutHelper.EndTable());
				}
				else
				{
					sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
					{
						AppendAdvancedFiltersContent(settings, sb);
					}
					sb.Append(WebLayoutHelper.EndGroup());
				}
				return sb.ToString();
			}
			else
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Appends the inner table with the empty state text, the filter rows and the add action.
		/// </summary>
		/// <param name="settings"> The settings for the current form being edited. </param>
		/// <param name="sb"> The string builder used to append the generated code. </param>
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));

			if (HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				{
					sb.Append(WebLayoutHelper.BeginTableCell());
					{
						sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
					}
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				AppendAbstractFormForFilterRow(sb, i, settings);
			}

			AppendAbstractFormForAddButtonRow(sb, settings);
			sb.Append(WebLayoutHelper.EndTable());
		}

		/// <summary>
		/// Appends the abstract web form of a filter row.
		/// </summary>
		/// <param name="sb"> The string builder used to append the generated code. </param>
		/// <param name="i"> The row number. </param>
		/// <param name="settings"> The settings for the current form being edited. </param>
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				{
					sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
					{
						sb.Append(WebLayoutHelper.BeginTableRow());
						{
							//---- Remove Action
							sb.Append(WebLayoutHelper.BeginTableCell());
							{
								if (settings.RemoveFilterActionImage != null)
								{
									Dictionary<string, object> props = new Dictionary<string, object>();
									// In the abstract form, an image action has its event passed
									// in props under "eventGX" instead of as an argument.
									props["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
									props["alt"] = settings.RemoveFilterActionAlternateText;
									props["title"] = settings.RemoveFilterActionTooltip;
									sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), props));
								}
								else
								{
									sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
								}
							}
							sb.Append(WebLayoutHelper.EndTableCell());

							//---- Filter option combo
							sb.Append(WebLayoutHelper.BeginTableCell());
							{
								Dictionary<string, object> comboProps = new Dictionary<string, object>();
								comboProps["labelPosition"] = "None";
								sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (ControlInfo)null, comboProps));
							}
							sb.Append(WebLayoutHelper.EndTableCell());

							//---- Filters' variables
							foreach (VariableNode variableNode in GetChildrenByType<VariableNode>())
							{
								Dictionary<string, object> varProps = variableNode.GetPropertiesForAttributesSectionVariable();
								variableNode.AppendAbstractSpecificProperties(varProps);
								varProps["labelPosition"] = "None";
								TransformDynamicControlInfoToStatic(varProps);

								sb.Append(WebLayoutHelper.BeginTableCell());
								{
									sb.Append(WebLayoutHelper.Variable(variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)), null, String.Empty, (ControlInfo)null, varProps));
								}
								sb.Append(WebLayoutHelper.EndTableCell());
							}
						}
						sb.Append(WebLayoutHelper.EndTableRow());
					}
					sb.Append(WebLayoutHelper.EndTable());
				}
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		/// <summary>
		/// Changes variable's type including static data providers to primitive ones (Read only combos, tree views and text blocks)
		/// </summary>
		/// <param name="varProps"></param>
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			// In case variable doesn't support dynamic data sources then we change de data type to either textblock, images or tree (readonly)
			if (varProps.ContainsKey("ControlType"))
			{
				bool changed = false;
				if ((varProps["ControlType"] is Int32) && ((Int32)varProps["ControlType"]) == ((int)LanviRaControlType_Enum.Combobox))
				{
					changed = true;
					varProps["ControlType"] = ((int)LanviRaControlType_Enum.ReadOnlyCombobox);
				}
				// This second check reads the value after the first check may have changed it.
				// ReadOnlyCombobox is not Treeview, so a value is never converted twice.
				if ((varProps["ControlType"] is Int32) && ((Int32)varProps["ControlType"]) == ((int)LanviRaControlType_Enum.Treeview))
				{
					changed = true;
					varProps["ControlType"] = ((int)LanviRaControlType_Enum.ReadOnlyTreeview);
				}
				if (changed)
				{
					string[] toDelete = new string[]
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

					// remove all dynamic data source references, just in case any is present
					foreach (string k in varProps.Keys.Where(k => toDelete.Contains<string>(k)).ToArray())
						varProps.Remove(k);
				}
			}
		}

		/// <summary>
		/// Appends the abstract web form of the add filter action.
		/// </summary>
		/// <param name="sb"> The string builder used to append the generated code. </param>
		/// <param name="settings"> The settings for the current form being edited. </param>
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				{
					if (settings.AddFilterActionImage != null)
					{
						Dictionary<string, object> props = new Dictionary<string, object>();
						props["alt"] = settings.AddFilterActionAlternateText;
						props["title"] = settings.AddFilterActionTooltip;
						props["eventGX"] = this.GetEventNameFromId("Add");
						sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), props));
					}
					else
					{
						sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
					}
				}
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		#endregion


		#region Methods

		/// <summary>
		/// Gets the 'closed' state CSS class identifier for the header's textblock.
		/// </summary>
		/// <returns> </returns>
		private string GetClosedHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorClose";
		}

		/// <summary>
		/// Gets the 'closed' state CSS class identifier for the header's section.
		/// </summary>
		/// <returns> </returns>
		private string GetClosedHeaderSectionClass()
		{
			return "Section_LineSeparatorClose";
		}

		/// <summary>
		/// Gets the 'opened' state CSS class identifier for the header's textblock.
		/// </summary>
		/// <returns> </returns>
		private string GetOpenHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorOpen";
		}

		/// <summary>
		/// Gets the 'opened' state CSS class identifier for the header's section.
		/// </summary>
		/// <returns> </returns>
		private string GetOpenHeaderSectionClass()
		{
			return "Section_LineSeparatorOpen";
		}

		private bool HasEmptyStateText()
		{
			return !String.IsNullOrEmpty(this.EmptyStateText);
		}

		/// <summary>
		/// Returns rows control variable
		/// </summary>
		/// <returns></returns>
		/// <param name="i"></param>
		private string GetControlInternalIdForFilterRow(int i)
		{
			// These ids must stay identical to the ones used when the controls are declared and
			// when they are looked up by name.
			return string.Format("AdvancedFilterRow_{0}", i);
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
		}

		/// <summary>
		/// Gets the delete action control for a given row
		/// </summary>
		/// <returns></returns>
		/// <param name="i"></param>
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

		// The number of filter rows always equals the number of child nodes, so each row can hold
		// any one of the optional filters. Every per-row loop in this class runs from 1 to this
		// count, and the option values run from 1 to the same count.
		internal int GetOptionalFilterCount()
		{
			return this.Children.Count;
		}

		#endregion

		#region IHelpableNode Members

		public override int GetHelpPageId()
		{
			return 20593;
		}

		#endregion
	}
}
