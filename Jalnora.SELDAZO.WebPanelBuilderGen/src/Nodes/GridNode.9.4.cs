/*
 * Declares a grid node whose class attributes pair member keys with name patterns that embed the
 * {InternalName} placeholder, and supplies the grid's variables to a generator. GridVariables
 * filters the node's columns, and FormVariables yields the form variables in a fixed order: the
 * node's own variables first, then the order-by, grid-order, export caller and freeze-title
 * variables, each only when its condition holds. Both members are lazy iterators, so nothing is
 * built or checked until a caller enumerates them. Each new enumeration of FormVariables creates
 * fresh Variable instances bound to the given VariablesPart.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Links;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Utils;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Several entries here share one name pattern, so OrderByUC and ExtendedGridUC both resolve to
	// ExtendedGridUC_{InternalName} for a given node.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region IVariablesGenerator implementation
		// Yields only the columns that pass the key-or-selected-grid filter, in the order they
		// appear in AllColumns.Columns.
		public IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				// A null Columns collection gives an empty sequence instead of an exception, but
				// AllColumns itself must not be null.
				if (this.AllColumns.Columns != null)
				{
					foreach (IGridVariableNode column in this.AllColumns.Columns)
					{
						// A column that passes both tests is still yielded once, because the two
						// checks are joined by an or.
						if(column.IsSelectedKey() || column.ShouldShowInSelectedGrid())
							yield return column;
					}
				}
			}
		}

		// Results come in a fixed order: the GetVars output, SelectedOrderBy, GridOrders and
		// GridOrder, the export caller variables, then FreezeColumnTitles.
		public IEnumerable<FormVariable> FormVariables(VariablesPart varPart)
		{
			foreach (FormVariable formVariable in this.GetVars(varPart))
			{
				yield return formVariable;
			}
			// SelectedOrderBy is a long text variable that is produced whenever the order-by user
			// control is generated, whatever the web form generator is.
			if (this.ShouldGenerateOrderByUserControl())
			{
				Variable selectedOrderBy = new Variable(varPart);
				selectedOrderBy.DBType = eDBType.LONGVARCHAR;
				yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");
			}
			// Both conditions must hold. With the MetadataExcel generator but no order-by control,
			// neither GridOrders nor GridOrder is produced.
			if (this.RootNode.WebFormGenerator == WebFormGenerators_Enum.MetadataExcel && this.ShouldGenerateOrderByUserControl())
			{
				Variable gridOrders = new Variable(varPart);
				// The variable is passed to CheckVarForObject with the root node's transaction and
				// the collection type name before it is yielded as GridOrders.
				CheckVarForObject(base.RootNode.GetTransaction(), "K2BGridOrders", gridOrders);
				yield return new FormVariable(gridOrders,"GridOrders");
				Variable gridOrder = new Variable(varPart);
				// The dotted name refers to the item level of the same collection, so GridOrder is
				// set up for a single entry of GridOrders.
				CheckVarForObject(base.RootNode.GetTransaction(),"K2BGridOrders.K2BGridOrdersItem", gridOrder);
				yield return new FormVariable(gridOrder, "GridOrder");
			}
			// Generators whose HasCallerObjectVariables is false add nothing, so a grid with no
			// such generators yields no caller variables.
			foreach (ImportExportGenerator exportGenerator in this.ExportGenerators.List)
			{
				if (exportGenerator.HasCallerObjectVariables)
				{
					// Each tuple is deconstructed so that the refParm flag can be passed on as the
					// third FormVariable argument.
					foreach ((VariableDefinition variableDefinition, bool refParm) in exportGenerator.CallerObjectVariables)
					{
						Variable callerVariable = new Variable(varPart);
						// The definition configures the new variable, and the form variable takes
						// its name from variableDefinition.Name, so two generators that declare
						// the same name yield two entries with that name.
						variableDefinition.CreateGeVariable(callerVariable);
						yield return new FormVariable(callerVariable, variableDefinition.Name, refParm);
					}
				}
			}
			// FreezeColumnTitles is a boolean variable and comes last, after all export caller
			// variables.
			if (this.ShouldGenerateFreezeColumnTitles())
			{
				Variable freezeColumnTitles = new Variable(varPart);
				freezeColumnTitles.DBType = eDBType.BOOLEAN;
				yield return new FormVariable(freezeColumnTitles, "FreezeColumnTitles");
			}
		}
		#endregion

	}
	
}
