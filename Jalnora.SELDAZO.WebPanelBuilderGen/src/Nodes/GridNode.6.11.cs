/*
 * Declares, through class attributes, the variables, controls and events tied to one web-panel
 * grid, and builds the program code for several of those events and subroutines. Each generator
 * returns code text when the grid's settings call for the feature, and null when they do not. The
 * hide/show columns generator fills two buffers in one pass over the selectable columns. One makes
 * every column visible, and the other holds Case branches that hide a column again. It then places
 * the branches inside a loop over the saved grid configuration. GetMethod handles
 * "SwitchToGridView" itself and passes every other method to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template embeds {InternalName}, which keeps the generated variable, control and
	// event names of one grid apart from those of another grid on the same panel.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Assigned, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Assigned, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Assigned, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Standard, ControlVisibilityType_Enum.Assigned, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Assigned, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.Assigned, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Assigned, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Assigned, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Assigned, "Export_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid",typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Assigned, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Assigned, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Assigned, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Assigned, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Assigned, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Assigned, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Assigned, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Assigned, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.GeneratesEventCode, MethodVisibilityType_Enum.Assigned, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.GeneratesEventCode, MethodVisibilityType_Enum.Assigned, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.GeneratesEventCode, MethodVisibilityType_Enum.Assigned, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.GeneratesEventCode, MethodVisibilityType_Enum.Assigned, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Standard, ControlVisibilityType_Enum.Assigned, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.GeneratesEventCode, MethodVisibilityType_Enum.DontShow, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.GeneratesEventCode, MethodVisibilityType_Enum.Assigned, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.GeneratesSubroutineCode, MethodVisibilityType_Enum.Assigned, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.GeneratesSubroutineCode, MethodVisibilityType_Enum.SubroutineInEventCode, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.GeneratesEventCode, MethodVisibilityType_Enum.Assigned, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.GeneratesSubroutineCode, MethodVisibilityType_Enum.Assigned, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.GeneratesEventCode, MethodVisibilityType_Enum.Assigned, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.GeneratesSubroutineCode, MethodVisibilityType_Enum.Assigned, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.Assigned, "ExtendedGridUC_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Both gates must pass: runtime column selection must be allowed, and
		// ShouldGenerateRuntimeColumnSelection must return true. The out collections are read only
		// after that second check succeeds.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			if (GetAllowRuntimeColumnSelectionValue())
			{
				IEnumerable<AttributeNode> attributes;
				IEnumerable<VariableNode> variables;
				IEnumerable<SDTVariableNode> sdtVariables;
				if (ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out sdtVariables))
				{
					StringBuilder code = new StringBuilder();
					WebFormNode webForm = this.Instance.Root as WebFormNode;
					code.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
					// Collects one Case branch per column. These branches are emitted later
					// between "Do Case" and "EndCase", so a column runs only the branch whose key
					// matches its saved name.
					StringBuilder codeElse = new StringBuilder();

					// Attribute columns are keyed by their bare internal name. For an attribute
					// CustomerName, the branch reads Case &<GridColumn>.AttributeName =
					// !"CustomerName". Variables add an "&" prefix and SDT members add "SDT:", and
					// these keys must match the names stored in the saved configuration.
					foreach (var att in attributes)
					{
						code.AppendLine(WebPanelGeneratorHelper.GetAttributeControlName(att.Attribute, this.Instance.Model) + ".Visible = true");
						// The .NET Core target also keeps a separate visibility flag variable per
						// column, set alongside the control's Visible property in both the show
						// and hide paths.
						if (WebPanelGeneratorHelper.IsGXNetCore(this))
						{
							code.AppendLine("&" + att.GetPropertyValueAsStringNullOrEmpty("IsVisibleVariable") + " = true");
						}
						codeElse.AppendLine("Case &" + webForm.GetPropertyValueAsStringNullOrEmpty("GridColumn") + ".AttributeName =!\"" + att.InternalName + "\"");
						codeElse.AppendLine(WebPanelGeneratorHelper.GetAttributeControlName(att.Attribute, this.Instance.Model) + ".Visible = False");
						if (WebPanelGeneratorHelper.IsGXNetCore(this))
						{
							codeElse.AppendLine("&" + att.GetPropertyValueAsStringNullOrEmpty("IsVisibleVariable") + " = false");
						}
					}
					// Variable columns use VarName for the control but InternalName for the match
					// key. The two names can differ, so the key is built from InternalName
					// prefixed with "&".
					foreach (var var in variables)
					{
						code.AppendLine("&" + var.VarName + ".Visible = true");
						if (WebPanelGeneratorHelper.IsGXNetCore(this))
						{
							code.AppendLine("&" + var.GetPropertyValueAsStringNullOrEmpty("IsVisibleVariable") + " = true");
						}
						codeElse.AppendLine("Case &" + webForm.GetPropertyValueAsStringNullOrEmpty("GridColumn") + ".AttributeName =!\"&" + var.InternalName + "\"");
						codeElse.AppendLine("&" + var.VarName + ".Visible = False");
						if (WebPanelGeneratorHelper.IsGXNetCore(this))
						{
							codeElse.AppendLine("&" + var.GetPropertyValueAsStringNullOrEmpty("IsVisibleVariable") + " = false");
						}
					}
					foreach (var satellite in sdtVariables)
					{
						// The SDT column's "Variable" property value is written as-is, with no "&"
						// prepended. By contrast, the visibility flag below does get the "&"
						// prefix.
						code.AppendLine(satellite.GetPropertyValue("Variable") + ".Visible = true");
						if (WebPanelGeneratorHelper.IsGXNetCore(this))
						{
							code.AppendLine("&" + satellite.GetPropertyValueAsStringNullOrEmpty("IsVisibleSDTVariable") + " = true");
						}
						codeElse.AppendLine("Case &" + webForm.GetPropertyValueAsStringNullOrEmpty("GridColumn") + ".AttributeName =!\"SDT:" + satellite.InternalName + "\"");
						codeElse.AppendLine(satellite.GetPropertyValue("Variable") + ".Visible = False");
						if (WebPanelGeneratorHelper.IsGXNetCore(this))
						{
							codeElse.AppendLine("&" + satellite.GetPropertyValueAsStringNullOrEmpty("IsVisibleSDTVariable") + " = false");
						}
					}
					// Order matters in the generated code. Every column has already been set
					// visible above, then the configuration is saved and reloaded into the
					// configuration variable. Only after that does the loop hide the columns
					// marked ShowAttribute = False. A column missing from the configuration
					// therefore stays visible.
					code.AppendLine("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"" + this.Name + "\",&" + webForm.GetPropertyValueAsStringNullOrEmpty("GridConfiguration") + ", false)");
					code.AppendLine("For &" + webForm.GetPropertyValueAsStringNullOrEmpty("GridColumn") + " in &" + webForm.GetPropertyValueAsStringNullOrEmpty("GridConfiguration") + ".GridColumns");
					code.AppendLine("If &" + webForm.GetPropertyValueAsStringNullOrEmpty("GridColumn") + ".ShowAttribute = False");
					code.AppendLine("Do Case");
					// The Case branches collected in codeElse are inserted here, so the hide logic
					// for every column sits in a single Do Case inside the loop.
					code.AppendLine(codeElse.ToString());
					code.AppendLine("EndCase");
					code.AppendLine("EndIf");
					code.AppendLine("EndFor");

					return code.ToString();
				}
			}
			return null;
		}

		// The popup column picker is generated only for targets other than .NET Core, and only
		// when ShouldGenerateAllowRuntimeColumnSelection agrees. All other cases return null.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (GetAllowRuntimeColumnSelectionValue())
			{
				if (!WebPanelGeneratorHelper.IsGXNetCore(this) && ShouldGenerateAllowRuntimeColumnSelection())
				{
					StringBuilder code = new StringBuilder();
					code.AppendLine("SELDAZOSelectColumns.Popup(&Pgmname,!\"" + this.Name + "\")");
					// The generated refresh follows the popup call, so the grid is redrawn after
					// the user's column choice returns.
					code.AppendLine("refresh");
					return code.ToString();
				}
			}
			return null;
		}

		// Uses the same two conditions as GenerateOnLineActivateEventCode, so the event and the
		// subroutine it calls are produced together or not at all. When enabled, the result here
		// is an empty string rather than null.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (this.AllowSelection && GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (this.AllowSelection && GenerateOnLineActivateEvent)
			{
				// The event body is a single Do statement. Its target is the text GetMethod
				// returns for the OnLineActivateSubroutine method declared on this class.
				return "Do {0}".Fmt(GetMethod("OnLineActivateSubroutine"));
			}
			return null;
		}

		// "SwitchToGridView" has no BaseDesignerNodeMethodImplementer attribute, so it is
		// dispatched here. It is gated by AllowToggleGrid and returns null when toggling is off.
		// Every other method falls through to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name == "SwitchToGridView")
			{
				if (this.AllowToggleGrid)
				{
					return GenerateSwitchGridViewCode();
				}
				return null;
			}
			return base.GetMethod(method);
		}

		// Delegates the code to the GridColumnsNode child, passing the quoted grid name and the
		// available content view options. Returns null when the grid has no such child.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
			if (gridColumns != null)
			{
				var builder = new StringBuilder();
				gridColumns.AddSwitchGridViewCode(WebPanelGeneratorHelper.QuoteString(this.Name), this.GetAvailableContentViewOptions(), builder);
				return builder.ToString();
			}
			return null;
		}
	}
}
