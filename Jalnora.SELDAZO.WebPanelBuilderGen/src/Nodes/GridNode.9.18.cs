/*
 * Attaches declarations of generated variables, controls, methods and events to the grid node,
 * each named by a template that carries the grid's InternalName, so every grid gets its own set.
 * Its only code lists the columns a user may customize. Fixed customizable columns always come
 * first. Runtime-selectable columns follow only when runtime column selection is allowed and the
 * selection check returns the attribute, variable and SDT variable sets to draw from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Panels;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects.Conditions;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.References.ReferenceKinds;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;


using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Actions.MethodRepresentation;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;



using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;


using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//External Objects
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Code, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Code, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Code, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Code, "GridMetadataColumnGroup_{InternalName}", true)]

	[VariableDef("GridOrder", VariableVisibilityType_Enum.Code, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Code, "GridOrders_{InternalName}", true)]

	//Form section
	[ControlDef("ExportToCsvControl", ControlType_Enum.Code, ControlVisibilityType_Enum.Code, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Code, ControlVisibilityType_Enum.Code, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Code, ControlVisibilityType_Enum.Code, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Code, ControlVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Code, ControlVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Code, ControlVisibilityType_Enum.Code, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Code, ControlVisibilityType_Enum.Code, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Code, ControlVisibilityType_Enum.Code, "FreezeColumnTitlesContainer_{InternalName}", false)]

	//Form vars
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Code, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Code, "ExcelFileName_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Code, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Code, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Code, "FreezeColumnTitles_{InternalName}", true)]



	[MethodDef("ImportFromCsv", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	//Eventos del Grid
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Lazy iterator: no work runs until a caller enumerates it. Later checks run only if the
		// caller keeps enumerating past the fixed columns. Fixed columns come first, then matching
		// children of the GridColumnsNode in their child order.
		IEnumerable<ICustomizableColumn> GetCustomizableColumns()
		{
			// Fixed columns are yielded whatever the runtime selection settings are. A grid with
			// selection turned off still returns them, and only them.
			foreach (ICustomizableColumn item in GetFixedCustomizableColumns())
			{
				yield return item;
			}

			// With runtime column selection not allowed, the sequence ends after the fixed
			// columns, and ShouldGenerateRuntimeColumnSelection is never called.
			if (!GetAllowRuntimeColumnSelectionValue())
				yield break;

			// The out collections are the attributes, variables and SDT variables picked for
			// runtime selection. The loop below reads them only when this call returns true. On
			// false the sequence stops at the fixed columns.
			if (!ShouldGenerateRuntimeColumnSelection(out var attributes, out var variables, out var sdtVariables))
				yield break;

			// Only children of the GridColumnsNode that appear in the matching out collection are
			// yielded. Children of any other node type, and listed nodes missing from their
			// collection, are skipped. For example, children A1, V1 and A2 with attributes
			// containing only A2 and variables containing V1 yield V1 and then A2.
			foreach (BaseDesignerNode column in GetChildByType<GridColumnsNode>().Children)
			{
				// The type test comes before Contains, so each collection is searched only with a
				// node of its own kind. A failed test or a failed lookup moves on to the next
				// branch.
				if (column is AttributeNode && attributes.Contains(column as AttributeNode))
				{
					yield return column as AttributeNode;
				}
				else if (column is VariableNode && variables.Contains(column as VariableNode))
				{
					// Reached only when the first branch failed; the child is a VariableNode found
					// in the variables collection.
					yield return column as VariableNode;
				}
				else if (column is SDTVariableNode && sdtVariables.Contains(column as SDTVariableNode))
				{
					// Last branch. An SDTVariableNode is yielded only if it is in sdtVariables;
					// otherwise the child is dropped without error.
					yield return column as SDTVariableNode;
				}
			}
		}

	}
}
