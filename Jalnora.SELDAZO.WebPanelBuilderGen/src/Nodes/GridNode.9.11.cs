/*
 * Declares, through attributes, the events, subroutines, variables and hidden controls that a grid
 * node adds to a generated web panel, and supplies the grid's header nodes and variable list. The
 * attribute keys such as SelectedOrderBy, GridOrders, GridOrder and FreezeColumnTitles are the
 * same keys that GetVariables passes to FormVariable. Because of that, the settings that decide
 * whether a variable is emitted (the order-by user control, the grid type, enabled export
 * generators, FreezeColumnTitles) control which declared variables get a definition. Both members
 * are lazy iterators, so nothing is built until a caller enumerates them.
 */
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Variables;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI.TextEditor;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CrossPlatform;
using Jalnora.SELDAZO.Common.ExtensionsCustomizations;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Build;
using Jalnora.SELDAZO.ObjectDesigner.CrossPlatform;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Behaviors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template carries the {InternalName} token, which ties generated names to this
	// grid's internal name. The ExtendedGridUC and OrderByUC controls share the template
	// ExtendedGridUC_{InternalName}. The OrderByUCClick and ColumnOrderChanged events hook the
	// OrderByChanged and ColumnOrderChanged events of that one control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]

	#region Methods
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'",
		true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'",
		true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'",
		true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
		"'E_ApplyGridConfiguration({InternalName})'",
		true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected,
		"'U_OnLineActivate({InternalName})'",
		true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
		"{InternalName}.OnLineActivate",
		true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
		"'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'",
		true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
		"'E_HideShowColumns({InternalName})'", true)]
	#endregion Methods

	#region Variables
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	#endregion

	#region Controls
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "ExtendedGridUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "ExportToCsv_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "Export_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "ColumnFilterSections_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.Hidden, "FreezeColumnTitlesContainer_{InternalName}")]
	#endregion

	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Headers come out in two passes: first the selected-key children in AllChildren order,
		// then the visible variable nodes that opt into the selected grid. No de-duplication is
		// done between the passes, so a node meeting both conditions is yielded twice.
		public IEnumerable<IGridVariableNode> SelectedVariableNodeHeaders
		{
			get
			{
				// AllChildren may hold nodes of other kinds, so the safe cast filters out anything
				// that is not an IGridVariableNode before IsSelectedKey is asked.
				foreach (var child in AllChildren)
				{
					var gridChildDef = child as IGridVariableNode;
					if (gridChildDef != null && gridChildDef.IsSelectedKey())
					{
						yield return gridChildDef;
					}
				}
				// The foreach casts each element of VisibleVariableNodes to IGridVariableNode, so
				// an element of another type would throw here during enumeration.
				foreach (IGridVariableNode visibleNode in VisibleVariableNodes)
				{
					if (visibleNode.ShouldShowInSelectedGrid())
					{
						yield return visibleNode;
					}
				}
			}
		}

		// The base class's variables are streamed first, and then grid-specific ones are appended
		// in a fixed order: SelectedOrderBy, GridOrders, GridOrder, export caller variables,
		// FreezeColumnTitles. Each enumeration creates new Variable objects, so enumerating twice
		// gives distinct instances.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (FormVariable formVarPart in base.GetVariables(varPart))
			{
				yield return formVarPart;
			}

			// SelectedOrderBy is a VARCHAR and is emitted whenever the order-by user control is
			// generated, whatever the grid type.
			if (this.ShouldGenerateOrderByUserControl())
			{
				Variable variable = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				variable.DBType = eDBType.VARCHAR;
				yield return new FormVariable(variable, "SelectedOrderBy");
			}
			// GridOrders and GridOrder need both conditions. For example, with the order-by
			// control on but a grid type other than GridInControl, only SelectedOrderBy is
			// produced. GridOrders gets the collection SDT type and GridOrder its item type, and
			// the same variable reference is reassigned to a new Variable before the second yield.
			if (RootNode.GridType == WebFormGenerators_Enum.GridInControl && this.ShouldGenerateOrderByUserControl())
			{
				Variable variable = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				LanviRaHelper.SetSDTType(KBObject.Model, "SELDAZOGridOrders", variable);
				yield return new FormVariable(variable, "GridOrders");

				variable = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				LanviRaHelper.SetSDTType(KBObject.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", variable);
				yield return new FormVariable(variable, "GridOrder");
			}
			// Disabled generators are skipped entirely, so they contribute no variables. Each
			// caller variable of an enabled generator gets its type applied from Item1 and is
			// named after Item1.Name. Item2 is forwarded as the third FormVariable argument.
			foreach (ImportExportGenerator gen in ExportGenerators.List)
			{
				if (!gen.IsEnabled)
				{
					continue;
				}
				foreach (var caller in gen.CallerObjectVariables)
				{
					Variable variable2 = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
					caller.Item1.ApplyTo(variable2);
					yield return new FormVariable(variable2, caller.Item1.Name, caller.Item2);
				}
			}
			// The freeze flag adds one boolean variable, keyed to match the FreezeColumnTitles
			// variable declaration above.
			if (FreezeColumnTitles)
			{
				Variable variable2 = (Variable)LanviRa.Utils.Variables.SetDefaultDescription(new Variable(varPart));
				variable2.DBType = eDBType.BOOLEAN;
				yield return new FormVariable(variable2, "FreezeColumnTitles");
			}
		}
	}
}
