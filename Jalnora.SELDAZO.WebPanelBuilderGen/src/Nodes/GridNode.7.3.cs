/*
 * Builds event source text for a grid node on a web form designer, in a language that marks
 * variables with "&". Each generator method returns its code as a string, or null when the node's
 * settings turn that feature off. Names for this grid's own variables and controls come from the
 * node's GetVariableName and GetControlName. Form-wide variables such as GridColumns, GridColumn
 * and GridConfiguration come from the root WebFormNode instead, so every grid on the form writes
 * into the same configuration variable.
 */
using Jalnora.Architecture.Common.Attributes;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Owner;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Domain;
using Jalnora.SELDAZO.Common.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Caches;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Domain;
using System.Collections;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UI.Interop;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Utils.Ender;
using Jalnora.SELDAZO.Common.Dependency;
using Jalnora.SELDAZO.Common.ObjectMetadata;
using Jalnora.SELDAZO.Common.Utils.CodeGeneration;
using Jalnora.SELDAZO.Common.Utils.Source;
using Jalnora.SELDAZO.Common.Utils.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control, method and variable definitions below are name templates, and all of them embed
	// {InternalName}. The MethodDef keys are the ones the BaseDesignerNodeMethodImplementer
	// attributes refer to; for example "OrderByUCClick" ties
	// GenerateHeaderOrderByUCClickHandlerEvent to the ExtendedGridUC_{InternalName}.OrderByChanged
	// event.
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true )]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.ProcedurePublic, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.ProcedurePublic, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.ProcedurePublic, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.ProcedurePublic, "ExtendedGridUC_{InternalName}", false)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.ProcedurePublic, "Export_{InternalName}", false)]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.ProcedurePublic, "ExtendedGridUC_{InternalName}", false)]

	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.InDesigner, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ProcedurePublic, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.InDesigner, MethodVisibilityType_Enum.ProcedurePublic, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ProcedurePublic, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ProcedurePublic, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ProcedurePublic, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ProcedurePublic, "'ExportToCsv_{InternalName}'", true)]
	[MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.ControlEvent , MethodVisibilityType_Enum.ProcedurePublic, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.InDesigner, MethodVisibilityType_Enum.ProcedurePublic, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.InDesigner, MethodVisibilityType_Enum.ProcedurePublic, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.ControlEvent , MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ProcedurePublic, "'E_SelectColumns({InternalName})'", true)]

	[VariableDefAttribute("SelectedColumnOrder",VariableVisibilityType_Enum.ProcedurePublic, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataActionGroup",VariableVisibilityType_Enum.ProcedurePublic, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumnGroup",VariableVisibilityType_Enum.ProcedurePublic, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumn",VariableVisibilityType_Enum.ProcedurePublic, "GridMetadataColumn_{InternalName}", true)]
	[VariableDefAttribute("GridOrders",VariableVisibilityType_Enum.ProcedurePublic, "GridOrders_{InternalName}", true)]
	[VariableDefAttribute("GridOrder",VariableVisibilityType_Enum.ProcedurePublic, "GridOrder_{InternalName}", true)]

	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.ProcedurePublic, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.ProcedurePublic, "FreezeColumnTitlesContainer_{InternalName}", false)]

	[VariableDefAttribute("SelectedOrderBy",VariableVisibilityType_Enum.ProcedurePublic, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("GridMetadata",VariableVisibilityType_Enum.ProcedurePublic, "GridMetadata_{InternalName}", true)]
	[VariableDefAttribute("FreezeColumnTitles",VariableVisibilityType_Enum.ProcedurePublic, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName",VariableVisibilityType_Enum.ProcedurePublic, "ExcelFileName_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge",VariableVisibilityType_Enum.ProcedurePublic, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Code Generation

		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			StringBuilder sb;
			// When the order-by user control is not generated, no handler body is produced and the
			// method returns null.
			if(ShouldGenerateOrderByUserControl())
			{
				sb = new StringBuilder();
				// This assignment is emitted before any refresh line, so the refresh or page jump
				// emitted below already runs with the newly selected order.
				sb.AppendLine("&" + GetVariableName("OrderedBy") + " = &" + GetVariableName("SelectedOrderBy"));
				if(ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
				{
					// The chosen order is also copied into the grid settings variable, but only
					// when both grid settings and the order-by UI are generated. Without both, the
					// order applies to the current view only.
					sb.AppendLine("&" + GetVariableName("GridSettingsOrderedBy") + " = &" + GetVariableName("OrderedBy"));
				}
				GridType_Enum gridType = this.GridType;
				WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				// An unset grid type, default(GridType_Enum), is handled the same way as
				// WithoutBaseTable and DataProviderGrid.
				if(gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
				{
					// These grid types reach the first page by setting the CurrentPage variable to
					// 1 and then refreshing. The GoToFirstPage setting is read from the
					// WebPanelDesignerSettings of the containing part.
					if(settings.Properties.GetPropertyValue<bool>("GoToFirstPage"))
					{
						sb.AppendLine("&" + GetVariableName("CurrentPage") + " = 1");
						sb.AppendLine(GetControlName("Grid") + ".Refresh()");
					}
					else
					{
						sb.AppendLine(GetControlName("Grid") + ".Refresh()");
					}
				}
				else if(gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid)
				{
					// Grids with a base table or an SDT use the grid's own FirstPage() call
					// instead. For example, with GoToFirstPage true and WithBaseTable the emitted
					// line is "<grid control>.FirstPage()"; with it false the line is "<grid
					// control>.Refresh()".
					if(settings.Properties.GetPropertyValue<bool>("GoToFirstPage"))
					{
						sb.AppendLine(GetControlName("Grid") + ".FirstPage()");
					}
					else
					{
						sb.AppendLine(GetControlName("Grid") + ".Refresh()");
					}
				}
				else
				{
					// Any other grid type only refreshes and ignores GoToFirstPage.
					sb.AppendLine(GetControlName("Grid") + ".Refresh()");
				}
				return sb.ToString();
			}
			return null;
		}

		// Builds the list of columns the user may pick at run time and stores it on the form-level
		// GridConfiguration variable.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			StringBuilder sb;
			IEnumerable<AttributeNode> sdtAttributes;
			IEnumerable<VariableNode> variables;
			IEnumerable<SDTVariableNode> sdtVariables;
			// Because of && short-circuiting, ShouldGenerateRuntimeColumnSelection runs, and fills
			// the three out collections, only when runtime column selection is allowed. The loops
			// below are reached only in that case.
			if(GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out sdtAttributes, out variables, out sdtVariables))
			{
				sb = new StringBuilder();
				// The "as" cast gives null when the root node is not a WebFormNode, and the next
				// line would then throw a NullReferenceException.
				WebFormNode webForm = Part.RootNode as WebFormNode;
				// The column collection is recreated first, so each generated run starts from an
				// empty list rather than appending to a previous one.
				sb.AppendLine("&" + webForm.GetVariableName("GridColumns") + " = new()");
				foreach(AttributeNode sdtAttribute in sdtAttributes)
				{
					sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + " = new()");
					// The AttributeName prefix tells the three column sources apart: attributes
					// use the bare name, variables are prefixed with "&", and SDT variables with
					// "SDT:". For example, a variable named Total produces AttributeName =
					// !"&Total".
					sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".AttributeName = !\"" + sdtAttribute.Name + "\"");
					sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".ColumnTitle = " + GeneratorUtils.ToUserString(sdtAttribute.Title));
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), sdtAttribute.Visible));
					sb.AppendLine("&" + webForm.GetVariableName("GridColumns") + ".Add(&" + webForm.GetVariableName("GridColumn") + ")");
				}
				// Variables are added after attributes and before SDT variables, and this loop
				// order is the order of entries in GridColumns.
				foreach(var variable in variables)
				{
					sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + " = new()");
					sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".AttributeName = !\"&" + variable.Name + "\"");
					sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".ColumnTitle = " + GeneratorUtils.ToUserString(variable.Title));
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), variable.Visible));
					sb.AppendLine("&" + webForm.GetVariableName("GridColumns") + ".Add(&" + webForm.GetVariableName("GridColumn") + ")");
				}
				foreach(var variable in sdtVariables)
				{
					sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + " = new()");
					sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".AttributeName = !\"SDT:" + variable.Name + "\"");
					sb.AppendLine("&" + webForm.GetVariableName("GridColumn") + ".ColumnTitle = " + GeneratorUtils.ToUserString(variable.Title));
					sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), variable.Visible));
					sb.AppendLine("&" + webForm.GetVariableName("GridColumns") + ".Add(&" + webForm.GetVariableName("GridColumn") + ")");
				}
				// The collection is attached to GridConfiguration only after all three loops have
				// filled it.
				sb.AppendLine("&" + webForm.GetVariableName("GridConfiguration") + ".GridColumns = &" + webForm.GetVariableName("GridColumns"));
				return sb.ToString();
			}
			return null;
		}

		// Copies the freeze-column-titles flag from the form-level GridConfiguration into this
		// grid's own FreezeColumnTitles variable. It then appends the TempFreezeColumnTitles
		// template, with the grid variable as {0} and the ClassCollection variable as {1}.
		[BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
		public string ApplyFreezeColumnTitles()
		{
			// ShouldGenerateFreezeColumnTitlesUserControl is a property, not a method. When it is
			// false, null is returned and nothing is emitted.
			if(this.ShouldGenerateFreezeColumnTitlesUserControl)
			{
				StringBuilder sb = new StringBuilder();
				WebFormNode webForm = Part.RootNode as WebFormNode;
				sb.AppendLine("&" + GetVariableName("FreezeColumnTitles") + " = &" + webForm.GetVariableName("GridConfiguration") + ".FreezeColumnTitles");
				// AppendFormat adds no line break, so any trailing newline in the result must come
				// from the TempFreezeColumnTitles template itself.
				sb.AppendFormat(TempFreezeColumnTitles, GetVariableName("FreezeColumnTitles"), GetVariableName("ClassCollection"));
				return sb.ToString();
			}
			return null;
		}
		#endregion Code Generation
	}
}
