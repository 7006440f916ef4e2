/*
 * Produces generated source text for the Grid node's runtime grid customization: loading a saved
 * grid configuration, syncing and hiding columns, a column-selection popup, an on-line-activate
 * hook and the toggle-view method. Each generator returns a block of code when its conditions hold
 * and null when they fail. ApplyGridConfiguration ties the parts together by emitting "Do" calls
 * to other generated subroutines (LoadAvailableColumns, ApplyFreezeColumnTitles, HideShowColumns).
 * It and HideShowColumns share the web form's GridConfiguration variable, and HideShowColumns also
 * uses its GridColumn variable. The methods bound by BaseDesignerNodeMethodImplementer are matched
 * to the MethodDef entries on the class by their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents the "Grid" node.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteUserAndExecuteStartInserted, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Image, ControlVisibilityType_Enum.ExecuteStartInserted, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExecuteUser, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteStartInserted, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Image, ControlVisibilityType_Enum.ExecuteStartInserted, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Image, ControlVisibilityType_Enum.ExecuteStartInserted, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Image, ControlVisibilityType_Enum.ExecuteStartInserted, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Image, ControlVisibilityType_Enum.ExecuteStartInserted, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Image, ControlVisibilityType_Enum.ExecuteStartInserted, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExecuteStartInserted, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteStartInserted, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteStartInserted, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteStartInserted, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteStartInserted, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteStartInserted, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExecuteStartInserted, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExecuteStartInserted, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteStartInserted, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ExecuteStartInserted, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ExecuteStartInserted, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ExecuteStartInserted, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ExecuteStartInserted, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ExecuteStartInserted, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ExecuteStartInserted, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Image, ControlVisibilityType_Enum.ExecuteStartInserted, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.ExecuteStartInserted, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ExecuteStartInserted, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.ExecuteStartInserted, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ExecuteStartInserted, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ExecuteStartInserted, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ExecuteStartInserted, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region GridConfiguration

		// Builds the ApplyGridConfiguration subroutine body, or returns null when no grid
		// configuration is wanted. The steps run in this order: load available columns, load the
		// saved configuration, apply frozen titles, copy the saved column order, then hide and
		// show columns. HideShowColumns comes last because it walks GridConfiguration.GridColumns,
		// and that variable is passed to the load call beforehand.
		[BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ApplyGridConfiguration()
		{
			if (ShouldGenerateGridConfiguration())
			{
				// Assumes WebForm is a WebFormNode; if it is not, webForm is null and the
				// GridConfiguration access below throws.
				WebFormNode webForm = this.WebForm as WebFormNode;

				StringBuilder sbCode = new StringBuilder();

				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					sbCode.AppendLine("Do " + Expr(this, "LoadAvailableColumns"));
				}

				// InternalName is written as a literal prefixed with "!". For InternalName "Grid1"
				// this emits SELDAZOLoadGridConfiguration.Call(&Pgmname,!"Grid1",&X), where X is
				// the text SeeNode returns for the configuration variable.
				sbCode.AppendLine("SELDAZOLoadGridConfiguration.Call(&Pgmname,!\"" + InternalName + "\",&" + SeeNode(webForm.GridConfiguration) + ")");

				if (ShouldGenerateFreezeColumnTitles())
				{
					sbCode.AppendLine("Do " + Expr(this, "ApplyFreezeColumnTitles"));
				}
				// Only the effective value Yes copies the stored GridColumnsOrder into the node's
				// SelectedColumnOrder variable; any other value emits nothing here.
				if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
				{
					sbCode.AppendLine("&" + SeeNode(this.SelectedColumnOrder) + " = &" + SeeNode(webForm.GridConfiguration) + ".GridColumnsOrder");
				}
				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					sbCode.AppendLine("Do " + Expr(this, "HideShowColumns"));
				}

				return sbCode.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateHideShowColumnsMethod()
		{
			// Builds HideShowColumns only when runtime column selection is on and
			// ShouldGenerateRuntimeColumnSelection supplies the non-hot attributes, variables and
			// SDT variables. The first part of the output sets every such column visible again.
			// The second part saves the configuration and then hides the columns whose saved
			// ShowAttribute is False.
			if (this.GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> notHotAttributes, out IEnumerable<VariableNode> notHotVariables, out IEnumerable<SDTVariableNode> notHotSDTVariables))
			{
				WebFormNode webForm = this.WebForm as WebFormNode;

				StringBuilder sbCode = new StringBuilder();
				sbCode.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
				// Gathers one Case branch per column, kept apart so the branches can be placed
				// inside the Do Case block after the visibility reset and the save.
				StringBuilder sbHideColumns = new StringBuilder();

				foreach (AttributeNode attribute in notHotAttributes)
				{
					sbCode.AppendLine($"{ColumnName(attribute, webForm.Grid)}.Visible = true");

					// When the extended grid user control is generated, each column's IsVisible
					// variable is kept in step with the control's Visible property, both here and
					// in the hide branch below.
					if (ShouldGenerateExtendedGridUC())
					{
						sbCode.AppendLine($"&{attribute.IsVisibleVariable} = true");
					}

					// Attribute columns match AttributeName by plain column name. Variable columns
					// below match it with a leading "&", and SDT columns with a leading "SDT:". So
					// a variable whose ColumnName is "Total" only matches a saved AttributeName of
					// "&Total".
					sbHideColumns.AppendLine("Case &" + SeeNode(webForm.GridColumn) + ".AttributeName =!\"" + ColumnName(attribute) + "\"");
					sbHideColumns.AppendLine($"{ColumnName(attribute, webForm.Grid)}.Visible = False");

					if (ShouldGenerateExtendedGridUC())
					{
						sbHideColumns.AppendLine($"&{attribute.IsVisibleVariable} = false");
					}
				}
				// Variables are addressed through NameVariable with a leading "&" rather than
				// through ColumnName with the grid, as attributes are.
				foreach (VariableNode variable in notHotVariables)
				{
					sbCode.AppendLine($"&{variable.NameVariable}.Visible = true");

					if (ShouldGenerateExtendedGridUC())
					{
						sbCode.AppendLine($"&{variable.IsVisibleVariable} = true");
					}

					sbHideColumns.AppendLine("Case &" + SeeNode(webForm.GridColumn) + ".AttributeName =!\"&" + ColumnName(variable) + "\"");
					sbHideColumns.AppendLine($"&{variable.NameVariable}.Visible = False");

					if (ShouldGenerateExtendedGridUC())
					{
						sbHideColumns.AppendLine($"&{variable.IsVisibleVariable} = false");
					}
				}
				// SDT columns take their visibility control from the wrapped Variable and their
				// flag from IsVisibleSDTVariable.
				foreach (var sdtVariable in notHotSDTVariables)
				{
					sbCode.AppendLine($"&{sdtVariable.Variable.NameVariable}.Visible = true");

					if (ShouldGenerateExtendedGridUC())
					{
						sbCode.AppendLine($"&{sdtVariable.IsVisibleSDTVariable} = true");
					}

					sbHideColumns.AppendLine("Case &" + SeeNode(webForm.GridColumn) + ".AttributeName =!\"SDT:" + ColumnName(sdtVariable) + "\"");
					sbHideColumns.AppendLine($"&{sdtVariable.Variable.NameVariable}.Visible = False");

					if (ShouldGenerateExtendedGridUC())
					{
						sbHideColumns.AppendLine($"&{sdtVariable.IsVisibleSDTVariable} = false");
					}
				}

				// The configuration is saved after every non-hot column has been made visible and
				// before the hide loop reads GridColumns.
				sbCode.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + InternalName + "\",&" + SeeNode(webForm.GridConfiguration) + ", false)");

				// Emits a loop over the saved columns that runs the Do Case only for entries whose
				// ShowAttribute is False. If there are no non-hot columns, the Do Case holds no
				// branches and nothing is hidden.
				sbCode.AppendLine("For &" + SeeNode(webForm.GridColumn) + " in &" + SeeNode(webForm.GridConfiguration) + ".GridColumns");
				sbCode.AppendLine("If &" + SeeNode(webForm.GridColumn) + ".ShowAttribute = False");
				sbCode.AppendLine("Do Case");
				sbCode.AppendLine(sbHideColumns.ToString());
				sbCode.AppendLine("EndCase");
				sbCode.AppendLine("EndIf");
				sbCode.AppendLine("EndFor");

				return sbCode.ToString();
			}
			return null;
		}

		#endregion

		#region SelectColumns

		// Emits a popup call for the column selector followed by "refresh". This happens only when
		// runtime column selection is allowed and wanted and the extended grid user control is not
		// generated; otherwise it returns null.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateSelectColumnsMethod()
		{
			if (this.GetAllowRuntimeColumnSelectionValue() && !ShouldGenerateExtendedGridUC() && ShouldGenerateAllowRuntimeColumnSelection())
			{
				StringBuilder sbCode = new StringBuilder();

				sbCode.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + InternalName + "\")");

				sbCode.AppendLine("refresh");

				return sbCode.ToString();
			}
			return null;
		}

		#endregion

        #region OnLineActivateEvent

        // When the event is enabled this returns an empty string rather than null, so the
        // subroutine exists with an empty body. That keeps the "Do" emitted by
        // GenerateOnLineActivateEventCode pointing at a subroutine that exists.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
                return String.Empty;

            return null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateOnLineActivateEventCode()
        {
            // Uses the same condition as the subroutine generator, so the call is emitted exactly
            // when its target subroutine is.
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Format("Do {0}", this.Expr("OnLineActivateSubroutine"));

            return null;
        }
        #endregion

        #region GetMethod

        // Intercepts SwitchToGridView and passes every other method definition on to the base
        // class.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name == "SwitchToGridView")
			{
				// When the toggle-view flag is off, this returns null without consulting the base
				// class for SwitchToGridView.
				if (this.GenerateToggleContentViewMethod)
					return this.GenerateSwitchGridViewCode();

				return null;
			}
			return base.GetMethod(method);
		}
		#endregion

	}
}
