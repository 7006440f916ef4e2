/*
 * Declares a grid node for a web panel builder and supplies the form variables it needs. The
 * attributes map logical names to events, subroutines, variables and controls, each named by
 * filling the node's InternalName into a template. GetVariables is an iterator that yields the
 * base class's variables first, then grid-specific ones that depend on order-by, exporter and
 * freeze-column-titles settings. Those settings are read only while the result is enumerated, so
 * enumerating again reflects later changes.
 */
using System.Collections.Generic;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// For a grid whose InternalName is Orders, the variable GridMetadata becomes
	// GridMetadata_Orders and the event ExportToCsvEvent becomes 'ExportToCsv_Orders'. The
	// OrderByUC and ExtendedGridUC controls share the template ExtendedGridUC_{InternalName}. The
	// ColumnOrderChanged and OrderByUCClick events are raised by that control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, CaptionProperties="InternalName", InternalNameDescription="Name", ManagesChildrenSet=true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Auto, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Auto, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Auto, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Auto, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Auto, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Auto, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Auto, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Auto, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Auto, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Auto, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Auto, "ExcelErr_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Private, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Each variable is built from varPart and given a default description. The second
		// FormVariable argument is the logical name that matches a VariableDef key, such as
		// "SelectedOrderBy" for SelectedOrderBy_{InternalName}.
		public override IEnumerable<FormVariable> GetVariables(string varPart)
		{
			// Base variables are yielded unchanged and ahead of the grid's own, so callers see
			// them in that order.
			foreach (FormVariable formVariable in base.GetVariables(varPart))
			{
				yield return formVariable;
			}
			if (ShouldGenerateOrderByUserControl())
			{
				// This holds the chosen ordering as long text, with no length limit tied to the
				// number of orders.
				Variable selectedOrderByVariable = Variables.SetDefaultDescription(new Variable(varPart));
				selectedOrderByVariable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(selectedOrderByVariable, "SelectedOrderBy");
			}
			// The cast is evaluated before the order-by check, so RootNode must be a WebFormNode
			// here or enumeration fails with an InvalidCastException. Both conditions must hold,
			// so the order SDT variables appear only alongside SelectedOrderBy.
			if (((WebFormNode)RootNode).WebFormGenerator == WebFormGenerators_Enum.Abstract && ShouldGenerateOrderByUserControl())
			{
				Variable gridOrdersVariable = Variables.SetDefaultDescription(new Variable(varPart));
				// The SDT type is resolved against the form designer part's model by the name
				// "K2BGridOrders".
				Variables.SetSDTType(FormDesignerPart.Model, "K2BGridOrders", gridOrdersVariable);
				yield return new FormVariable(gridOrdersVariable, "GridOrders");
				Variable gridOrderVariable = Variables.SetDefaultDescription(new Variable(varPart));
				// GridOrder is typed with the nested path under the same SDT that GridOrders uses.
				Variables.SetSDTType(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrderVariable);
				yield return new FormVariable(gridOrderVariable, "GridOrder");
			}
			foreach (ImportExportGenerator item in ExportGenerators.List)
			{
				// Exporters that report they should not generate contribute no variables. The
				// others add every variable they list, in list order.
				if (!item.ShouldGenerate())
				{
					continue;
				}
				foreach (System.ValueTuple<VariableDefinition, bool> dataElementPropertyItem in item.CallerObjectVariables)
				{
					VariableDefinition definition = dataElementPropertyItem.Item1;
					// This flag is passed unchanged as the third FormVariable argument.
					bool item2 = dataElementPropertyItem.Item2;
					Variable variable = Variables.SetDefaultDescription(new Variable(varPart));
					// ApplyTo runs after the default description is set, so any property it sets
					// replaces the default. The yielded name comes from the definition, not from a
					// VariableDef attribute key.
					definition.ApplyTo(variable);
					yield return new FormVariable(variable, definition.Name, item2);
				}
			}
			if (ShouldGenerateFreezeColumnTitles())
			{
				// This yields a Boolean flag named FreezeColumnTitles. It is produced last, only
				// when freezing column titles is enabled for this grid.
				Variable freezeColumnTitlesVariable = Variables.SetDefaultDescription(new Variable(varPart));
				freezeColumnTitlesVariable.Type = eDBType.Boolean;
				yield return new FormVariable(freezeColumnTitlesVariable, "FreezeColumnTitles");
			}
		}
	}
}
