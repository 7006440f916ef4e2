/*
 * Declares a grid node for the web panel designer. Its class attributes list the variables,
 * controls, events and subroutines the node adds, each named from a template built on
 * {InternalName}. IGrid.GlobalColumns yields the fixed columns first. When runtime column
 * selection is allowed, it then yields the columns that can be hidden. GetObjectGenerators hands
 * out one export generator. Both members are iterators, so their work runs only when a caller
 * enumerates them, and it runs again on each enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Core.UI.Forms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.WorkWithPlus;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Help;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every template embeds the {InternalName} placeholder, so two grids on one panel are declared
	// with different variable, control and method names.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.EditableAndVisible, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.EditableAndVisible, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.EditableAndVisible, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.EditableAndVisible, "ColumnFilterSections_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.EditableAndVisible, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.EditableAndVisible, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.EditableAndVisible, "GridColumns_{InternalName}", true)]

	//Columnas
	[VariableDef("GridColumn", VariableVisibilityType_Enum.EditableAndVisible, "GridColumn_{InternalName}", true)]

	//Error message 
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.EditableAndVisible, "ExcelErr_{InternalName}", true)]
	
	//Nombre del excel
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.EditableAndVisible, "ExcelFileName_{InternalName}", true)]

	//Control de Exportar
	[ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.EditableAndVisible, "Export_{InternalName}")]

	//Metodos Utilizados
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.EditableAndVisible, "'E_HideShowColumns({InternalName})'")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EditableAndVisible, "{InternalName}.OnLineActivate")]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.EditableAndVisible, "'E_SelectColumns({InternalName})'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.EditableAndVisible, "OrderByUC_{InternalName}.OrderByChanged")]

	[ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.EditableAndVisible,"OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.EditableAndVisible,"GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.EditableAndVisible, "GridFiltersUC_{InternalName}")]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EditableAndVisible, "'Export_{InternalName}'")]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "'ToggleContentView_{InternalName}'")]
	[ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.EditableAndVisible, "SELDAZOSelectColumns{InternalName}")]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Result order is fixed columns, then hideable columns in the order they appear under the
		// GridColumnsNode. For example, fixed A and B plus children C (hideable) and D (not
		// hideable) give A, B, C.
		IEnumerable<ICustomizableColumn> IGrid.GlobalColumns
		{
			get
			{
				// Fixed columns are always yielded, whatever the runtime selection setting is.
				foreach (ICustomizableColumn column in GetFixedColumns())
					yield return column;
				// With runtime selection off, enumeration ends after the fixed columns.
				if (GetAllowRuntimeColumnSelectionValue())
				{
					IEnumerable<AttributeNode> hideableAttributes;
					IEnumerable<VariableNode> hideableVariables;
					IEnumerable<SDTVariableNode> hideableSDTs;

					// The hideable sets are fetched lazily, only once enumeration reaches this
					// point.
					GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTs);

					// Walking the grid's own child list, rather than the hideable sets, keeps the
					// designer's column order in the output.
					foreach (BaseDesignerNode uiControl in GetChildByType<GridColumnsNode>().Children)
					{
						// A child is yielded only if it matches one of these types and is in that
						// type's hideable set. Any other child, including non-hideable ones, is
						// skipped silently.
						if ((uiControl is AttributeNode)
						    && hideableAttributes.Contains(uiControl as AttributeNode))
							yield return uiControl as AttributeNode;
						else if ((uiControl is VariableNode)
						    && hideableVariables.Contains(uiControl as VariableNode))
							yield return uiControl as VariableNode;
						else if ((uiControl is SDTVariableNode)
						    && hideableSDTs.Contains(uiControl as SDTVariableNode))
							yield return uiControl as SDTVariableNode;
					}
				}
			}
		}

		// Yields exactly one generator, ExportGenerator, and nothing else.
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			yield return ExportGenerator;

		}
	}
}
