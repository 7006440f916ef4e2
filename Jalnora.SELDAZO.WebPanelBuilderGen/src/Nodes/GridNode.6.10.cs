/*
 * Builds the source text for the Grid node's runtime column hiding and showing, its column
 * selection popup, its line-activate event and subroutine, and its grid view switch, each tied to
 * a MethodDef name. Each generator returns a string of code, or null when the grid's settings or
 * structure leave nothing to generate. The column code walks the attribute, variable and SDT
 * variable lists from ShouldGenerateRuntimeColumnSelection and takes its grid and column names
 * from the parent web form. GetMethod handles SwitchToGridView itself and passes every other
 * method definition to the base class.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using LanviRa.Resources;

	/// <summary>
	/// Provides the designer node for the Grid component.
	/// </summary>
	[NodeDefinition(
		"Grid",
		false,
		"LanviRa.Resources.Icons, Grid",
		typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]

	[VariableDef("GridMetadata", VariableVisibilityType_Enum.ReadWrite, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ReadWrite, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ReadWrite, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ReadWrite, "GridMetadataColumn_{InternalName}", true)]

	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ReadWrite, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ReadWrite, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ReadWrite, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ReadWrite, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ReadWrite, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ReadWrite, "ExcelErr_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ReadWrite, "SelectedColumnOrder_{InternalName}", true)]

	[ControlDef("ExtendedGridUC", ControlType_Enum.External, ControlVisibilityType_Enum.ReadWrite, "ExtendedGridUC_{InternalName}", false)]

	[ControlDef("ColumnFilterSections", ControlType_Enum.External, ControlVisibilityType_Enum.ReadWrite, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.External, ControlVisibilityType_Enum.ReadWrite, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.External, ControlVisibilityType_Enum.ReadWrite, "ExtendedGridUC_{InternalName}", false)]

	[ControlDef("ImportFromCsvCtl", ControlType_Enum.External, ControlVisibilityType_Enum.ReadWrite, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.External, ControlVisibilityType_Enum.ReadWrite, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.External, ControlVisibilityType_Enum.ReadWrite, "Export_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.External, ControlVisibilityType_Enum.ReadWrite, "K2BSelectColumns{InternalName}", false)]

	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ReadWrite, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadWrite, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ReadWrite, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ReadWrite, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadWrite, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Direct, "'U_OnLineActivate({InternalName})'", true)]

	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadWrite, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadWrite, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadWrite, "'ImportFromCsv_{InternalName}'", true)]

	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadWrite, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ReadWrite, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Writes into two buffers at once. showCol first sets every listed column visible and
		// saves the grid configuration. hideCol gathers one Case per column that hides it, and it
		// is placed inside a loop over the saved GridColumns, so only entries whose ShowAttribute
		// is False get hidden. For example, an attribute Price and a variable Qty give two Visible
		// = true lines, the save call, then a Do Case with two branches.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			if (this.GetAllowRuntimeColumnSelectionValue())
			{
				IEnumerable<AttributeNode> sdtAttList;
				IEnumerable<VariableNode> varsAttList;
				IEnumerable<SDTVariableNode> sdtVarList;
				// The out lists are read only when this returns true; otherwise the method falls
				// through to null.
				if (this.ShouldGenerateRuntimeColumnSelection(out sdtAttList, out varsAttList, out sdtVarList))
				{
					StringBuilder showCol = new StringBuilder();

					// The parent layout is cast to WebFormNode because its Grids, GridColumn and
					// GridConfiguration members supply the names written into the generated lines.
					WebFormNode wf = this.GetParentByType<LayoutNode>() as WebFormNode;

					showCol.WriteLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

					// Filled in the same loops as showCol, so both cover the same columns in the
					// same order; it is spliced into showCol only after all three loops finish.
					StringBuilder hideCol = new StringBuilder();

					foreach (AttributeNode att in sdtAttList)
					{
						showCol.WriteLine(string.Concat(wf.Grids.GetByInternalName(this.InternalName).NameFormatted, ".", att.NameFormatted, ".Visible = true"));
						if (this.UsesIsVisibleVariables)
						{
							showCol.WriteLine(string.Concat("&", att.IsVisibleVariable, " = true"));
						}

						// Attributes are matched on TableAttributeName, so a column is hidden only
						// when the AttributeName stored in the configuration equals that text.
						hideCol.WriteLine(String.Concat("Case &", wf.GridColumn, ".AttributeName =!\"", att.TableAttributeName, "\""));
						hideCol.WriteLine(String.Concat(wf.Grids.GetByInternalName(this.InternalName).NameFormatted, ".", att.NameFormatted, ".Visible = False"));
						if (this.UsesIsVisibleVariables)
						{
							hideCol.WriteLine(string.Concat("&", att.IsVisibleVariable, " = false"));
						}
					}

					foreach (VariableNode v in varsAttList)
					{
						showCol.WriteLine(string.Concat("&", v.FormattedName, ".Visible = true"));
						if (this.UsesIsVisibleVariables)
						{
							showCol.WriteLine(string.Concat("&", v.IsVisibleVariable, " = true"));
						}

						// Plain variables are matched on their Name with a leading ampersand,
						// which keeps them apart from attribute names.
						hideCol.WriteLine(String.Concat("Case &", wf.GridColumn, ".AttributeName =!\"&", v.Name, "\""));
						hideCol.WriteLine(string.Concat("&", v.FormattedName, ".Visible = False"));
						if (this.UsesIsVisibleVariables)
						{
							hideCol.WriteLine(string.Concat("&", v.IsVisibleVariable, " = false"));
						}
					}

					foreach (SDTVariableNode var in sdtVarList)
					{
						// SDT variables write their Variable text as is, with no ampersand added,
						// unlike plain variables.
						showCol.WriteLine(var.Variable + ".Visible = true");
						if (this.UsesIsVisibleVariables)
						{
							showCol.WriteLine(string.Concat("&", var.IsVisibleSDTVariable, " = true"));
						}

						// SDT entries are matched on "SDT:" plus the variable name.
						hideCol.WriteLine(String.Concat("Case &", wf.GridColumn, ".AttributeName =!\"SDT:", var.Name, "\""));
						hideCol.WriteLine(var.Variable + ".Visible = False");
						if (this.UsesIsVisibleVariables)
						{
							hideCol.WriteLine("&" + var.IsVisibleSDTVariable + " = false");
						}
					}

					// The save call is written after all the show lines and before the loop, so
					// the generated code saves the configuration before it reads GridColumns.
					showCol.WriteLine(string.Concat("K2BSaveGridConfiguration.Call(&Pgmname, !\"", this.InternalName, "\",&", wf.GridConfiguration, ", false)"));

					showCol.WriteLine(string.Concat("For &", wf.GridColumn, " in &", wf.GridConfiguration, ".GridColumns"));
					showCol.WriteLine(string.Concat("If &", wf.GridColumn, ".ShowAttribute = False"));
					showCol.WriteLine("Do Case");
					showCol.WriteLine(hideCol.ToString());
					showCol.WriteLine("EndCase");
					showCol.WriteLine("EndIf");
					showCol.WriteLine("EndFor");
					return showCol.ToString();
				}
			}

			return null;
		}

		// Emits a popup call that takes the program name and this grid's internal name, followed
		// by a refresh command.
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (this.GetAllowRuntimeColumnSelectionValue())
			{
				// Unlike the hide/show generator, this check needs no column lists, so it uses the
				// variant without out parameters.
				if (this.ShouldGenerateAllowRuntimeColumnSelection())
				{
					StringBuilder showCol = new StringBuilder();
					showCol.WriteLine(string.Concat("K2BSelectColumns.Popup(&Pgmname,!\"", this.InternalName, "\")"));
					showCol.WriteLine("refresh");
					return showCol.ToString();
				}
			}

			return null;
		}

		// Returns an empty string rather than null when selection and the line-activate flag are
		// both on, so the subroutine gets no generated body; it is null in every other case.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}

			return null;
		}

		// Uses the same condition as the subroutine generator, so the event and the subroutine it
		// calls through Do are produced under the same settings.
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Format("Do {0}", this.OnLineActivateSubroutine);
			}

			return null;
		}

		// SwitchToGridView is handled here because its code depends on AllowContentViewSelection;
		// when that is false the result is null. Every other method name goes to the base
		// implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.Name.Equals("SwitchToGridView"))
			{
				if (this.AllowContentViewSelection)
				{
					return GenerateSwitchGridViewCode();
				}
				else
				{
					return null;
				}
			}

			return base.GetMethod(method);
		}

		// Hands the work to the GridColumnsNode child, which appends code to the builder using the
		// grid's formatted name and the available content view options. Returns null when the grid
		// has no such child.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();

			if (gridColumns == null)
			{
				return null;
			}

			StringBuilder switchGridViewCode = new StringBuilder();

			string gridCtlName = this.NameFormatted;

			gridColumns.AddSwitchGridViewCode(gridCtlName, this.GetAvailableContentViewOptions(), switchGridViewCode);

			return switchGridViewCode.ToString();
		}
	}
}
