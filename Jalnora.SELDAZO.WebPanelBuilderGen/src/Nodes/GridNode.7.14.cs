/*
 * Generates the event and subroutine code for a web panel grid node. The class attributes declare
 * the grid's variables, controls, events and subroutines as name templates, and the public methods
 * return the body text for some of them. Each generator first checks the grid's settings and
 * returns null when they rule the code out; otherwise it builds the text with a StringBuilder.
 * GetMethod handles only SwitchToGridView itself and passes every other definition to the base
 * class.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.Text;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.Common.Interop;

	// Every name template embeds {InternalName}, so several grids on one form get distinct names:
	// a grid named Orders yields GridOrders_Orders from the GridOrders template. The MethodDef
	// names match the strings in the BaseDesignerNodeMethodImplementer attributes below, which
	// pair each definition with its generator.
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.AccessibleFromInheritors, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.AccessibleFromInheritors, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.AccessibleFromInheritors, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.AccessibleFromInheritors, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.AccessibleFromInheritors, "GridMetadata_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), ManagesChildrenSet = true, InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.AccessibleFromInheritors, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.AccessibleFromInheritors, "GridOrder_{InternalName}", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Declare, ControlVisibilityType_Enum.AccessibleFromInheritors, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Declare, ControlVisibilityType_Enum.AccessibleFromInheritors, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Declare, ControlVisibilityType_Enum.AccessibleFromInheritors, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Declare, ControlVisibilityType_Enum.AccessibleFromInheritors, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Declare, ControlVisibilityType_Enum.AccessibleFromInheritors, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Declare, ControlVisibilityType_Enum.AccessibleFromInheritors, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Declare, ControlVisibilityType_Enum.AccessibleFromInheritors, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Declare, ControlVisibilityType_Enum.AccessibleFromInheritors, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.AccessibleFromInheritors, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.AccessibleFromInheritors, "FreezeColumnTitles_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessibleFromInheritors, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.AccessibleFromInheritors, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.AccessibleFromInheritors, "ExcelFileName_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessibleFromInheritors, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessibleFromInheritors, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessibleFromInheritors, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessibleFromInheritors, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessibleFromInheritors, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessibleFromInheritors, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessibleFromInheritors, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AccessibleFromInheritors, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.AccessibleFromInheritors, "'ImportFromCsv_{InternalName}'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Public Methods

		// Emits code that first makes every selectable column visible, saves the grid
		// configuration, then loops over its GridColumns and hides each column whose ShowAttribute
		// is False.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			StringBuilder builderTop = null;
			StringBuilder builderBottom = null;
			IEnumerable<AttributeNode> attributeNodes;
			IEnumerable<VariableNode> variables;
			IEnumerable<SDTVariableNode> sdtVars;

			// Returns null without building anything when runtime column selection is off or when
			// the out lists show there is nothing to generate.
			if (!this.GetAllowRuntimeColumnSelectionValue())
			{
				return null;
			}

			if (!this.ShouldGenerateRuntimeColumnSelection(out attributeNodes, out variables, out sdtVars))
			{
				return null;
			}

			builderTop = new StringBuilder();

			WebFormNode webFormNode = this.ParentWebFormNode;

			builderTop.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

			// Collects one Case branch per column, which is later spliced between Do Case and
			// EndCase, while builderTop collects the statements that make each column visible.
			builderBottom = new StringBuilder();

			// Attribute columns are matched by their bare ShortName in the generated Case.
			foreach (AttributeNode att in attributeNodes)
			{
				builderTop.AppendLine(att.VariableName + ".Visible = true");

				// For grid sections the generated code also sets a per-column visibility variable,
				// so it stays in step with the control's Visible property.
				if (this.IsGridSection)
				{
					builderTop.AppendLine("&" + att.IsVisibleVariable + " = true");
				}

				builderBottom.AppendLine("Case &" + webFormNode.GridColumn + ".AttributeName =!\"" + att.ShortName + "\"");
				builderBottom.AppendLine(att.VariableName + ".Visible = False");

				if (this.IsGridSection)
				{
					builderBottom.AppendLine("&" + att.IsVisibleVariable + " = false");
				}
			}

			// Variable columns are matched by ShortName with a leading ampersand, so a variable
			// with ShortName Total is matched by "&Total".
			foreach (VariableNode var in variables)
			{
				builderTop.AppendLine("&" + var.VariableName + ".Visible = true");

				if (this.IsGridSection)
				{
					builderTop.AppendLine("&" + var.IsVisibleVariable + " = true");
				}

				builderBottom.AppendLine("Case &" + webFormNode.GridColumn + ".AttributeName =!\"&" + var.ShortName + "\"");
				builderBottom.AppendLine("&" + var.VariableName + ".Visible = False");

				if (this.IsGridSection)
				{
					builderBottom.AppendLine("&" + var.IsVisibleVariable + " = false");
				}
			}

			// SDT columns are matched with an "SDT:" prefix, so the three column kinds can share
			// one Case statement without key clashes.
			foreach (SDTVariableNode sdtVar in sdtVars)
			{
				builderTop.AppendLine(sdtVar.Variable + ".Visible = true");

				if (this.IsGridSection)
				{
					builderTop.AppendLine("&" + sdtVar.IsVisibleSDTVariable + " = true");
				}

				builderBottom.AppendLine("Case &" + webFormNode.GridColumn + ".AttributeName =!\"SDT:" + sdtVar.ShortName + "\"");
				builderBottom.AppendLine(sdtVar.Variable + ".Visible = False");

				if (this.IsGridSection)
				{
					builderBottom.AppendLine("&" + sdtVar.IsVisibleSDTVariable + " = false");
				}
			}

			// Runs after all columns have been set visible. The loop that follows then hides only
			// the columns the configuration marks as not shown, and every other column ends up
			// visible.
			builderTop.AppendLine("K2BSaveGridConfiguration.Call(&Pgmname, !\"" + this.InternalName + "\",&" + webFormNode.GridConfiguration + ", false)");
			builderTop.AppendLine("For &" + webFormNode.GridColumn + " in &" + webFormNode.GridConfiguration + ".GridColumns");
			builderTop.AppendLine("If &" + webFormNode.GridColumn + ".ShowAttribute = False");
			builderTop.AppendLine("Do Case");

			// An empty builderBottom leaves the Do Case with no branches.
			builderTop.AppendLine(builderBottom.ToString());

			builderTop.AppendLine("EndCase");
			builderTop.AppendLine("EndIf");
			builderTop.AppendLine("EndFor");

			return builderTop.ToString();
		}

		// Emits the popup call followed by refresh only for non-section grids that allow runtime
		// column selection and pass ShouldGenerateAllowRuntimeColumnSelection; otherwise it
		// returns null.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (this.GetAllowRuntimeColumnSelectionValue() && !this.IsGridSection && this.ShouldGenerateAllowRuntimeColumnSelection())
			{
				var builder = new StringBuilder();
				builder.AppendLine("K2BSelectColumns.Popup(&Pgmname,!\"" + this.InternalName + "\")");
				builder.AppendLine("refresh");
				return builder.ToString();
			}

			return null;
		}

		// Uses the same condition as GenerateOnLineActivateEventCode but returns an empty body, so
		// the subroutine and the Do that calls it are produced together.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				// Emits a call to the subroutine by the name held in GridMethods, for example "Do
				// " followed by that name.
				return string.Format("Do {0}", this.GridMethods.OnLineActivateSubroutine);
			}

			return null;
		}

		// SwitchToGridView returns null unless AllowContentViewSwitch is set; other definitions go
		// to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name == "SwitchToGridView")
			{
				if (!this.AllowContentViewSwitch)
				{
					return null;
				}

				return GenerateSwitchGridViewCode();
			}

			return base.GetMethod(method);
		}

		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode columns = null;
			StringBuilder builder = null;

			if (columns == null)
			{
				// Returns null when the grid has no GridColumnsNode child, since that child writes
				// the switch code.
				columns = GetChildByType<GridColumnsNode>();
			}

			if (columns == null)
			{
				return null;
			}

			if (builder == null)
			{
				builder = new StringBuilder();
			}

			// The columns node appends the code itself, using the grid's internal name and the
			// available content view options.
			columns.AddSwitchGridViewCode(this.InternalName, this.GetAvailableContentViewOptions(), builder);

			return builder.ToString();
		}
		#endregion
	}
}
