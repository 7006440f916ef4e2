/*
 * Declares, through attributes, the events, subroutines, controls and variables that a grid node
 * adds to a generated web panel, each named by a template that carries the {InternalName}
 * placeholder. Two static iterators then gather what the grid needs from the node and its
 * variables part. GetVariableNodes walks the grid data provider's variables and keeps the selected
 * key items that are variable nodes shown in the selected grid. GetVariables yields the form
 * variables in a fixed order: common ones, order-by ones, export parameters, then the freeze flag.
 * Both run lazily, so each enumeration re-runs the checks and builds new Variable objects.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Core.UI;
using Artech.Architecture.UI.Framework.Nodes;
using Artech.Architecture.UI.Framework.Licensing;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Integration;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using GeneratorUtils = LanviRa.Utils.WebFormGeneratorUtils;
using Artech.DataType;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Design;
using Microsoft.CSharp;
using Artech.Enterprise.Wsdl;
using Artech.Genexus.Modularity;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Common.Forms.Controls;
using Jalnora.SELDAZO.ObjectDesigner.OdHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Configuration;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.GridOperations;
using static Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormNodeUtils;
using static LanviRa.Utils.WebFormGeneratorUtils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region DefinitionsMethods
	// OrderByUCClick and ColumnOrderChanged both hook events of the same
	// ExtendedGridUC_{InternalName} control. The quoted templates are named user events or
	// subroutines, not control events.
	[MethodDef("SwitchToGridView", 
				MethodType_Enum.Event, 
				MethodVisibilityType_Enum.Protected, 
				"'ToggleContentView_{InternalName}'",
				true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	#endregion DefinitionsMethods
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	#region ControlAndVariableDefinitions
	[ControlDef("SelectColumns", ControlType_Enum.Wwp, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Wwp, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Wwp, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Wwp, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Wwp, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Wwp, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Wwp, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Wwp, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	#endregion ControlAndVariableDefinitions
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Yields nothing until enumerated. The result holds only items that pass all three checks
		// in the inner loop.
		private static IEnumerable<IGridVariableNode> GetVariableNodes(GridNode node)
		{
			foreach (IGridObjectNode child in node.GetGridDataprovider().EnumerateVariables())
			{
				// A child can hold several selected items, so one child may yield more than one
				// variable node.
				foreach (IGridItem selectedItem in child.SelectedItemsList)
				{
					// The && order matters: the key check runs first, and ShouldShowInSelectedGrid
					// is called only once the pattern match has bound varNode. Selected items that
					// are not IGridVariableNode are skipped silently.
					if (selectedItem.IsSelectedKey() &&
						selectedItem is IGridVariableNode varNode &&
						varNode.ShouldShowInSelectedGrid())
						yield return varNode;
				}
			}
		}

		// The string given to each FormVariable, such as "SelectedOrderBy" or "GridOrders",
		// matches a VariableDef key on this class. The one exception is export parameters, which
		// use their own VarName. Each run creates fresh Variable objects in varPart.
		private static IEnumerable<FormVariable> GetVariables(GridNode node, VariablesPart varPart)
		{
			foreach (FormVariable formVariable in node.GetCommonVariables(varPart))
				yield return formVariable;

            // The selected order is stored as a 64-bit integer, so it can hold the order-by user
            // control's choice.
            if (node.ShouldGenerateOrderByUserControl())
            {
				Variable selectedOrderBy = new Variable(varPart);

				selectedOrderBy.Set(eDBType.INT64);
				yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");
			}

            // Besides the Bootstrap layout, this also needs the order-by control. So GridOrders
            // and GridOrder appear only when SelectedOrderBy has been yielded too. Other layout
            // methods get the integer but not the SDT collection.
            if (
                (node.RootNode as WebFormNode).LayoutGenerationMethod == WebFormGenerators_Enum.Bootstrap 
                && node.ShouldGenerateOrderByUserControl()
                )
            {
                // Holds the whole collection of orders, typed by the SELDAZOGridOrders SDT.
                Variable gridOrdersVar = new Variable(varPart);
                GeneratorUtils.SetVariableSdtType(node.KBObject.Model, "SELDAZOGridOrders", gridOrdersVar);
                yield return new FormVariable(gridOrdersVar, "GridOrders");

                Variable gridOrderVar = new Variable(varPart);
                // The item type is named by its full path inside the SDT, so the parent type
                // SELDAZOGridOrders must resolve in the model for this variable to be typed.
                GeneratorUtils.SetVariableSdtType(node.KBObject.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", gridOrderVar);
                yield return new FormVariable(gridOrderVar, "GridOrder");
            }

			// Generators whose ShouldGenerate returns false add no variables. The ones that stay
			// add every caller variable they declare.
			foreach (ImportExportGenerator generator in node.ExportGenerators.List)
			{
				if (!generator.ShouldGenerate())
					continue;

				foreach (var parameter in generator.CallerObjectVariables)
				{
					// Each parameter is a tuple. Item1 is the variable definition and Item2 says
					// whether the caller gets the value back as output.
					var varDefinition = parameter.Item1;
					var isOutput = parameter.Item2;
					Variable variableParameter = new Variable(varPart);
					// The type comes from the definition, not from a fixed data type as in the
					// other branches.
					GeneratorUtils.SetVariableType(varDefinition, variableParameter);
					// The name comes from the generator's definition. If two generators declare
					// the same VarName, both are yielded, and this method does nothing to merge
					// them.
					yield return new FormVariable(variableParameter, varDefinition.VarName, isOutput);
				}
			}

			// This runs independently of the order-by and export branches, so the freeze flag can
			// exist on its own.
			if (node.ShouldGenerateFreezeColumnTitles())
			{
				Variable freezeColumnTitlesVar = new Variable(varPart);
				// A boolean is enough here, because it only tracks whether column titles are
				// frozen.
				freezeColumnTitlesVar.Set(eDBType.BOOLEAN);
				yield return new FormVariable(freezeColumnTitlesVar, "FreezeColumnTitles");
			}
		}
	}
}
