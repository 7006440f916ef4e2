/*
 * Generates source text for the events and subroutines of a grid node: sorting by the order-by
 * control, loading the selectable column list, freezing column titles and applying a saved grid
 * configuration. Each public method returns the generated code as a string, or null when its
 * feature check says the feature is off. ApplyGridConfiguration ties the others together by
 * emitting calls in a fixed order: load available columns, call K2BLoadGridConfiguration, apply
 * frozen titles, then hide or show columns. The generated code shares state through the web form's
 * GridConfiguration variable, which the column loader fills and the frozen-title routine reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Knowledgebase;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonTypes;
using Jalnora.SELDAZO.Common.Knowledgebase;
using K2Bt = LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Outline;
using Artech.Common.Framework.Options;
using Artech.Common.Framework.Options.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Outline;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Security;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.MainNodes;
using Artech.GeneXus.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Parsing.CommonParsing;
using Jalnora.SELDAZO.ObjectDesigner.Parsing.CommonParsing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Parsing.CommonParsing.Parse;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the controls, variables and methods this node contributes, and each
	// generated name embeds {InternalName} so that two grids on one form get distinct names. The
	// MethodDef entries link the names used in BaseDesignerNodeMethodImplementer to the generated
	// event or subroutine text.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(K2Bt::Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "OverflowMenuUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "K2BSelectColumns{InternalName}", false)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "GridTotalsUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "Export_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Control, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Bound to the OrderByUCClick method definition, whose generated event is
		// OrderByUC_{InternalName}.OrderByChanged, so this text runs when the user picks a new
		// order.
		[BaseDesignerNodeMethodImplementer("OrderByUCClick")]
		public string GenerateHeaderOrderByUCClickHandlerEvent()
		{
			StringBuilder retStr;
			GridType_Enum gridType;
			WebPanelDesignerSettings webPanelDesignerSettings;

			// Without the order-by user control there is no event to handle, so null is returned
			// and nothing is generated.
			if (ShouldGenerateOrderByUserControl())
			{
				retStr = new StringBuilder();
				retStr.AppendLine($"&{GeneratedVariableName("OrderedBy")} = &{GeneratedVariableName("SelectedOrderBy")}");

				// The chosen order is copied into the grid-settings variable only when grid
				// settings and order-by UI are both generated.
				if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
					retStr.AppendLine($"&{GeneratedVariableName("GridSettingsOrderedBy")} = &{GeneratedVariableName("OrderedBy")}");

				gridType = GridType;
				// The cast throws InvalidCastException if Part is not a FormDesignerPart.
				webPanelDesignerSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

				// An unset grid type is handled like WithoutBaseTable and DataProviderGrid. These
				// grids always get Refresh(), and paging is reset by setting CurrentPage to 1
				// first when GoToFirstPage is on.
				if (gridType == default(GridType_Enum) ||
					gridType == GridType_Enum.WithoutBaseTable ||
					gridType == GridType_Enum.DataProviderGrid)
				{
					if (webPanelDesignerSettings.Properties.GetPropertyValue<bool>("GoToFirstPage"))
						retStr.AppendLine($"&{GeneratedVariableName("CurrentPage")} = 1");

					retStr.AppendLine($"{GeneratedObjectName("Grid")}.Refresh()");
				}
				else
				{
					// Example: WithBaseTable or SDTGrid with GoToFirstPage true emits FirstPage();
					// with it false, or for any other grid type, Refresh() is emitted regardless
					// of the setting.
					if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) &&
						webPanelDesignerSettings.Properties.GetPropertyValue<bool>("GoToFirstPage"))
						retStr.AppendLine($"{GeneratedObjectName("Grid")}.FirstPage()");
					else
						retStr.AppendLine($"{GeneratedObjectName("Grid")}.Refresh()");
				}

				return retStr.ToString();
			}
			else
				return null;
		}

		// Builds a collection of column descriptors from three sources: key attributes, variables
		// and SDT variables. The collection is then stored in GridConfiguration.GridColumns so
		// that later generated code can choose which columns to show.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			StringBuilder retStr;
			IEnumerable<AttributeNode> columnsFromKeys;
			IEnumerable<VariableNode> columnsFromVariables;
			IEnumerable<SDTVariableNode> columnsFromSdt;
			WebFormNode parent;

			// Both checks must pass; the second one also supplies the three column sequences
			// through out parameters.
			if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out columnsFromKeys, out columnsFromVariables, out columnsFromSdt))
			{
				retStr = new StringBuilder();
				// Names come from the root WebFormNode rather than this node. If the root is not a
				// WebFormNode, parent is null and the next line throws.
				parent = this.Part.RootNode as WebFormNode;
				// The collection is recreated each time so that repeated runs do not append
				// duplicate columns.
				retStr.AppendLine($"&{parent.GetVariableName("GridColumns")} = new()");

				foreach (AttributeNode column in columnsFromKeys)
				{
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")} = new()");
					// The AttributeName prefix tells the three column kinds apart in one field: an
					// attribute uses its plain name, a variable "&Name" and an SDT variable
					// "SDT:Name".
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")}.AttributeName = !\"{(column as AttributeNode).Name}\"");
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")}.ColumnTitle = {GetGridColumnTitleValue(column).QuoteValue()}");
					// The C# bool is interpolated with ToString, so the generated text reads True
					// or False.
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")}.ShowAttribute = {IsColumnVisibleByDefault(column)}");
					retStr.AppendLine($"&{parent.GetVariableName("GridColumns")}.Add(&{parent.GetVariableName("GridColumn")})");
				}

				foreach (VariableNode variable in columnsFromVariables)
				{
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")} = new()");
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")}.AttributeName = !\"&{variable.Name}\"");
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")}.ColumnTitle = {GetGridColumnVariableTitleValue(variable).QuoteValue()}");
					// Unlike the other two loops, ShowAttribute here takes the negation of
					// IsVariableHiddenByDefault rather than IsColumnVisibleByDefault.
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")}.ShowAttribute = {!IsVariableHiddenByDefault(variable)}");
					retStr.AppendLine($"&{parent.GetVariableName("GridColumns")}.Add(&{parent.GetVariableName("GridColumn")})");
				}

				// SDT columns follow the same pattern as attribute columns, visibility included,
				// and only the "SDT:" prefix differs.
				foreach (SDTVariableNode sdtVariable in columnsFromSdt)
				{
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")} = new()");
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")}.AttributeName = !\"SDT:{sdtVariable.Name}\"");
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")}.ColumnTitle = {GetGridColumnTitleValue(sdtVariable).QuoteValue()}");
					retStr.AppendLine($"&{parent.GetVariableName("GridColumn")}.ShowAttribute = {IsColumnVisibleByDefault(sdtVariable)}");
					retStr.AppendLine($"&{parent.GetVariableName("GridColumns")}.Add(&{parent.GetVariableName("GridColumn")})");
				}

				// Assigning the collection to GridConfiguration is what makes these columns
				// visible to the configuration call that ApplyGridConfiguration emits next.
				retStr.AppendLine($"&{parent.GetVariableName("GridConfiguration")}.GridColumns = &{parent.GetVariableName("GridColumns")}");
			}
			else
				return null;
			
			// Only reached from the true branch, where retStr has been assigned, because the else
			// branch returns null.
			return retStr.ToString();
		}

		[BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
		public string ApplyFreezeColumnTitles()
		{
			// Starts as null so that the null-conditional return yields null when the feature is
			// off.
			StringBuilder retStr = null;

			if(ShouldGenerateFreezeColumnTitles())
			{
				retStr = new StringBuilder();

				WebFormNode parent = this.Part.RootNode as WebFormNode;

				// Copies the frozen-title flag out of the loaded GridConfiguration, so this
				// subroutine is only meaningful after the configuration has been loaded.
				retStr.AppendLine($"&{GeneratedVariableName("FreezeColumnTitles")} = &{parent.GetVariableName("GridConfiguration")}.FreezeColumnTitles");
				// The same FreezeColumnTitles variable name and the ClassCollection variable name
				// are passed to AppendChangingBackgroundColor.
				retStr.AppendChangingBackgroundColor(GeneratedVariableName("FreezeColumnTitles"), GeneratedVariableName("ClassCollection"));
			}

			return retStr?.ToString();
		}

		// Emits the subroutine that applies the stored configuration, returning null when grid
		// configuration is not generated.
		[BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
		public string ApplyGridConfiguration()
		{
			WebFormNode parent;
			StringBuilder retStr;
			if (ShouldGenerateGridConfiguration())
			{
				parent = this.Part.RootNode as WebFormNode;

				retStr = new StringBuilder();

				// The column list is loaded before the configuration call, so
				// GridConfiguration.GridColumns is already set when it is passed to
				// K2BLoadGridConfiguration.
				if (ShouldGenerateAllowRuntimeColumnSelection())
					retStr.AppendLine($"Do {GetNodePgmMethodName("LoadAvailableColumns")}");

				// The program name and this grid's export name are passed as a literal, together
				// with the GridConfiguration variable.
				retStr.AppendLine($"K2BLoadGridConfiguration.Call(&Pgmname,!\"{GetExportName()}\",&{parent.GetVariableName("GridConfiguration")})");

				// This comes after the load call because the frozen-title subroutine reads
				// FreezeColumnTitles from the loaded configuration.
				if (ShouldGenerateFreezeColumnTitles())
					retStr.AppendLine($"Do {GetNodePgmMethodName("ApplyFreezeColumnTitles")}");

				// Hiding and showing columns comes last so that it works on the column list after
				// configuration has been applied.
				if (ShouldGenerateAllowRuntimeColumnSelection())
					retStr.AppendLine($"Do {GetNodePgmMethodName("HideShowColumns")}");

				return retStr.ToString();
			}
			else
				return null;
		}
	}
}
