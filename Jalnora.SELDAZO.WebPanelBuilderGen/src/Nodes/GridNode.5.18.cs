/*
 * Generates the source text for a grid node in a web panel designer. The class attributes declare
 * the grid's controls, variables and methods, each with a name template containing {InternalName}.
 * The methods marked BaseDesignerNodeMethodImplementer return the body text for the method of the
 * same name, or null when their conditions are not met. The HideShowColumns body makes every
 * listed column visible, saves the grid configuration, and then hides each saved column whose
 * ShowAttribute is False. GetMethod intercepts only SwitchToGridView and hands every other method
 * to the base class.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Parts.Subtypes;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils.Extensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Several of these name templates embed {InternalName} (for example
	// "ExportToCsv_{InternalName}"), so each grid's controls, variables and events get names that
	// carry that grid's InternalName.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",
		typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

	[ControlDef("ExportToCsvControl", ControlType_Enum.PatternType, ControlVisibilityType_Enum.dsgn_rt, "ExportToCsv_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.PatternType, ControlVisibilityType_Enum.dsgn_rt, "ImportFromCsvControl_{InternalName}")]

	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.WithValue, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.WithValue, "ExcelErr_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.PatternType, ControlVisibilityType_Enum.dsgn_rt, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.PatternType, ControlVisibilityType_Enum.dsgn_rt, "Export_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.PatternType, ControlVisibilityType_Enum.dsgn_rt, "ExtendedGridUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.PatternType, ControlVisibilityType_Enum.dsgn_rt, "ExtendedGridUC_{InternalName}")]
	
	[VariableDef("GridOrder", VariableVisibilityType_Enum.WithValue, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.WithValue, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.WithValue, "GridOrders_{InternalName}", true)]

	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.WithValue, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.WithValue, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.WithValue, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.WithValue, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.WithValue, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.WithValue, "FreezeColumnTitles_{InternalName}", true)]

	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.PatternType, ControlVisibilityType_Enum.dsgn_rt, "FreezeColumnTitlesContainer_{InternalName}")]



	[MethodDef("ApplyGridConfiguration", MethodType_Enum.PatternType, MethodVisibilityType_Enum.rt, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.PatternType, MethodVisibilityType_Enum.rt, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.PatternType, MethodVisibilityType_Enum.dsgn, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventTrigger, MethodVisibilityType_Enum.rt, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.PatternType, MethodVisibilityType_Enum.rt, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventTrigger, MethodVisibilityType_Enum.rt, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventTrigger, MethodVisibilityType_Enum.rt, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventTrigger, MethodVisibilityType_Enum.dsgn_rt, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EventTrigger, MethodVisibilityType_Enum.rt, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.EventTrigger, MethodVisibilityType_Enum.rt, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.EventTrigger, MethodVisibilityType_Enum.rt, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EventTrigger, MethodVisibilityType_Enum.rt, "'ExportToCsv_{InternalName}'", true)]

	[ControlDef("SelectColumns", ControlType_Enum.PatternType, ControlVisibilityType_Enum.dsgn_rt, "SELDAZOSelectColumns{InternalName}")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Builds the body of the HideShowColumns method as generated text, or returns null when
		// runtime column selection is off or ShouldGenerateRuntimeColumnSelection returns false.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			IEnumerable<AttributeNode> attributes;
			IEnumerable<VariableNode> externalVariables;
			IEnumerable<SDTVariableNode> sdtVariables;

			// The && short-circuits, so ShouldGenerateRuntimeColumnSelection runs only when
			// runtime column selection is allowed. The three out collections are read only inside
			// the branch, where both conditions have returned true.
			if (GetAllowRuntimeColumnSelectionValue()
			    && ShouldGenerateRuntimeColumnSelection(out attributes, out externalVariables, out sdtVariables))
			{
				StringBuilder showSb = new StringBuilder();

				// The root WebFormNode provides the names of the GridColumn and GridConfiguration
				// variables that the generated loop and Case lines refer to.
				WebFormNode webForm = WebFormModel.RootNode as WebFormNode;

				showSb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

				StringBuilder hideSb = new StringBuilder();

				foreach (AttributeNode attribute in attributes)
				{
					showSb.AppendLine(ControlNameHelper.GetControlName(attribute.Attribute, WebFormModel.KBObject) + ".Visible = true");

					// In a free-style grid, the generated code also sets the attribute's
					// IsVisibleVariable, alongside the control's Visible property.
					if (IsFreeStyleGrid())
					{
						showSb.AppendLine("&" + attribute.GetPropertyValue("IsVisibleVariable") + " = true");
					}

					hideSb.AppendLine("Case &" + webForm.GetPropertyValue("GridColumn") + ".AttributeName =!\"" + attribute.Name + "\"");
					hideSb.AppendLine(ControlNameHelper.GetControlName(attribute.Attribute, WebFormModel.KBObject) + ".Visible = False");

					if (IsFreeStyleGrid())
					{
						hideSb.AppendLine("&" + attribute.GetPropertyValue("IsVisibleVariable") + " = false");
					}
				}

				foreach (VariableNode variable in externalVariables)
				{
					// For variables, the Visible line is built as "&" plus the node's Variable
					// value.
					showSb.AppendLine("&" + variable.Variable + ".Visible = true");

					if (IsFreeStyleGrid())
					{
						showSb.AppendLine("&" + variable.GetPropertyValue("IsVisibleVariable") + " = true");
					}

					hideSb.AppendLine("Case &" + webForm.GetPropertyValue("GridColumn") + ".AttributeName =!\"&" + variable.Name + "\"");
					hideSb.AppendLine("&" + variable.Variable + ".Visible = False");

					if (IsFreeStyleGrid())
					{
						hideSb.AppendLine("&" + variable.GetPropertyValue("IsVisibleVariable") + " = false");
					}
				}

				foreach (SDTVariableNode sdtVariable in sdtVariables)
				{
					showSb.AppendLine(sdtVariable.GetPropertyValue<string>("Variable") + ".Visible = true");

					if (IsFreeStyleGrid())
					{
						showSb.AppendLine("&" + sdtVariable.GetPropertyValue("IsVisibleSDTVariable") + " = true");
					}

					hideSb.AppendLine("Case &" + webForm.GetPropertyValue("GridColumn") + ".AttributeName =!\"SDT:" + sdtVariable.Name + "\"");
					hideSb.AppendLine(sdtVariable.GetPropertyValue<string>("Variable") + ".Visible = False");

					if (IsFreeStyleGrid())
					{
						hideSb.AppendLine("&" + sdtVariable.GetPropertyValue("IsVisibleSDTVariable") + " = false");
					}
				}

				// The save call is written after every column has been made visible and before the
				// loop that reads GridColumns from the configuration variable.
				showSb.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + CodeName + "\",&" + webForm.GetPropertyValue("GridConfiguration") + ", false)");

				showSb.AppendLine("For &" + webForm.GetPropertyValue("GridColumn") + " in &" + webForm.GetPropertyValue("GridConfiguration") + ".GridColumns");
				showSb.AppendLine("If &" + webForm.GetPropertyValue("GridColumn") + ".ShowAttribute = False");
				showSb.AppendLine("Do Case");
				showSb.Append(hideSb.ToString());
				showSb.AppendLine("EndCase");
				showSb.AppendLine("EndIf");
				showSb.AppendLine("EndFor");

				return showSb.ToString();
			}

			return null;
		}

		// Generated only for grids that are not free-style, and only when runtime column selection
		// is allowed and ShouldGenerateAllowRuntimeColumnSelection agrees. Otherwise the method
		// returns null.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (GetAllowRuntimeColumnSelectionValue() && !IsFreeStyleGrid() && ShouldGenerateAllowRuntimeColumnSelection())
			{
				StringBuilder selectSb = new StringBuilder();
				selectSb.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + CodeName + "\")");
				// Append is used instead of AppendLine, so the body ends with "refresh" and has no
				// trailing line break.
				selectSb.Append("refresh");
				return selectSb.ToString();
			}

			return null;
		}

		// When AllowSelection and GenerateOnLineActivateEvent are both set, the method returns an
		// empty string, not null. This distinguishes the enabled case from the null returned
		// otherwise.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
				return string.Empty;
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
				return "Do {0}".FormatWith(GetMethodCallableName("OnLineActivateSubroutine"));
			return null;
		}

		// SwitchToGridView gets special handling: it returns null unless IsCount() is true, and
		// otherwise yields the switch code. Every other method is passed to base.GetMethod.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name == "SwitchToGridView")
			{
				if (!this.IsCount())
					return null;
				return GenerateSwitchGridViewCode();
			}

			return base.GetMethod(method);
		}

		// Delegates to the child GridColumnsNode, passing the content view name derived from
		// CodeName and the grid's available content view options. It returns null when the grid
		// has no GridColumnsNode child.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
			if (gridColumns != null)
			{
				StringBuilder sb = new StringBuilder();
				gridColumns.AddSwitchGridViewCode(NameHelper.GetContentViewName(CodeName), this.GetAvailableContentViewOptions(), sb);
				return sb.ToString();
			}

			return null;
		}
	}
}
