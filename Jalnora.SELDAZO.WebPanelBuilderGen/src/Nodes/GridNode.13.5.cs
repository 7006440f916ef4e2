/*
 * Declares a grid designer node through attributes: variables, user controls, subroutines and
 * events whose names come from templates holding {InternalName}. It also supplies two lazily
 * evaluated enumerations. GetCustomizableColumns first streams the grid's own customizable
 * columns. When runtime column selection is allowed and ShouldGenerateRuntimeColumnSelection
 * returns true, it then adds the grid column children that appear in the three collections that
 * call fills in. GetObjectGeneratorsEnumerator exposes the export generator as this node's single
 * object generator.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.NavigationCode;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.OverflowMenu;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.PropertiesTab.Columns;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.PropertiesTab.Columns.Properties;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.PropertiesTab.Grid;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers.Grid.GridFilters;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers.WebControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template embeds {InternalName}, so a grid named Orders gets names such as
	// GridOrder_Orders and OrderByUC_Orders. Two grids with different internal names therefore
	// never share a generated name.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.TransactionAndWebPanels, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.TransactionAndWebPanels, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.TransactionAndWebPanels, "GridTotals_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.TransactionAndWebPanels, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.TransactionAndWebPanels, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.TransactionAndWebPanels, "GridOrders_{InternalName}", true)]

	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.TransactionAndWebPanels, "OverflowMenuUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.TransactionAndWebPanels, "GridFiltersUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.TransactionAndWebPanels, "Export_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.TransactionAndWebPanels, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.TransactionAndWebPanels, "ColumnFilterSections_{InternalName}")]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.TransactionAndWebPanels, "GridColumn_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.TransactionAndWebPanels, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.TransactionAndWebPanels, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.TransactionAndWebPanels, "GridTotalsUC_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.TransactionAndWebPanels, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.TransactionAndWebPanels, "OrderByUC_{InternalName}")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TransactionAndWebPanels, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.RWDOnly, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.TransactionAndWebPanels, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.TransactionAndWebPanels, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.TransactionAndWebPanels, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.TransactionAndWebPanels, "{InternalName}.OnLineActivate", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.TransactionAndWebPanels, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TransactionAndWebPanels, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TransactionAndWebPanels, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.TransactionOnly, "'U_OnLineActivate({InternalName})'", true)]

	public partial class GridNode : BaseGridNode,
		IVariablesGenerator,
		IGrid, IGenerateObject
	{
		// Because it uses yield return, nothing runs until a caller enumerates the result. Each
		// new enumeration repeats every check, including the ShouldGenerateRuntimeColumnSelection
		// call. Columns returned by both sources are yielded twice, since nothing here removes
		// duplicates.
		public IEnumerable<ICustomizableColumn> GetCustomizableColumns()
		{
			// The grid's own customizable columns always come first, before any runtime-selection
			// columns.
			foreach (ICustomizableColumn col in GetGridCustomizableColumns())
			{
				yield return col;
			}

			// When this value is false, the result holds only the columns yielded above.
			if (GetAllowRuntimeColumnSelectionValue())
			{
				// These are declared without initial values because the out parameters of the call
				// below fill them in.
				IEnumerable<AttributeNode> atts;
				IEnumerable<VariableNode> varFormulas;
				IEnumerable<SDTVariableNode> attFormulas;

				// The three collections are read only when the call returns true. A false result
				// adds nothing further.
				if (ShouldGenerateRuntimeColumnSelection(out atts, out varFormulas, out attFormulas))
				{
					// Output follows the order of the GridColumnsNode children, not the order of
					// the three collections. A node that sits in a collection but is not a child
					// of GridColumnsNode is never yielded.
					foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
					{
						// The type tests run in this order and the first match decides which
						// collection is checked. For example, an AttributeNode is yielded only
						// when atts contains it. A child of any other type, or one missing from
						// its matching collection, is skipped.
						if (node is AttributeNode && atts.Contains(node as AttributeNode)) yield return node as AttributeNode;
						else if (node is VariableNode && varFormulas.Contains(node as VariableNode)) yield return node as VariableNode;
						else if (node is SDTVariableNode && attFormulas.Contains(node as SDTVariableNode)) yield return node as SDTVariableNode;
					}
				}
			}
		}

		// The sequence yields exactly one element, ExportGenerator, and it is read only when the
		// caller enumerates.
		public IEnumerable<IObjectGenerator> GetObjectGeneratorsEnumerator()
		{
			yield return ExportGenerator;
		}
	}
}
