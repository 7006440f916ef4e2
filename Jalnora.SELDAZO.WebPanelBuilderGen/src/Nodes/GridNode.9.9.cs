/*
 * Describes a grid node for a web panel designer, mostly through attributes: how the node shows in
 * the designer, and the variables, controls, subroutines and events generated for each grid, whose
 * names substitute the node's InternalName. The only code here lists the grid's customizable
 * columns. Standard columns come first. Runtime column selection must then be allowed, and its
 * check must pass. If so, the attribute, variable and SDT variable children of the GridColumnsNode
 * that the check returned follow, in child order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Jalnora.Common.Xml;
using Jalnora.Core;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.Interfaces;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Utilities;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Wrappers;
using Jalnora.Architecture.Common.Properties.BatchUpdates;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.UIGenerator;
using Jalnora.SELDAZO.Common.Configuration;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.VariableExpr;
using Jalnora.SELDAZO.Common.Interop;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Binding;
using Jalnora.SELDAZO.ObjectDesigner.DelayedOpening;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region KB instance definition
	// Registers the node as "Grid", with its icon taken from the Icons resource type. The internal
	// name is shown with the label "Name" and used as the caption, and the node is flagged as
	// managing its own children set.
	[NodeDefinition ("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (LanviRa.Resources.Icons), 
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true
	)]
	#endregion


	#region Code generation definition
	#region Variables and controls definition
	[VariableDef ("SelectedColumnOrder", VariableVisibilityType_Enum.Simple, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef ("FreezeColumnTitles", VariableVisibilityType_Enum.Simple, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef ("SelectedOrderBy", VariableVisibilityType_Enum.Simple, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef ("GridOrder", VariableVisibilityType_Enum.Simple, "GridOrder_{InternalName}", true)]
	[VariableDef ("GridOrders", VariableVisibilityType_Enum.Simple, "GridOrders_{InternalName}", true)]
	[VariableDef ("ErrorMesasge", VariableVisibilityType_Enum.Simple, "ExcelErr_{InternalName}", true)]
	[VariableDef ("ExcelFileName", VariableVisibilityType_Enum.Simple, "ExcelFileName_{InternalName}", true)]
	[VariableDef ("GridMetadata", VariableVisibilityType_Enum.Simple, "GridMetadata_{InternalName}", true)]
	[VariableDef ("GridMetadataColumn", VariableVisibilityType_Enum.Simple, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef ("GridMetadataColumnGroup", VariableVisibilityType_Enum.Simple, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef ("GridMetadataActionGroup", VariableVisibilityType_Enum.Simple, "GridMetadataActionGroup_{InternalName}", true)]
	[ControlDef ("ExtendedGridUC", ControlType_Enum.Horizontal, ControlVisibilityType_Enum.Simple, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef ("OrderByUC", ControlType_Enum.Horizontal, ControlVisibilityType_Enum.Simple, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef ("ImportFromCsvCtl", ControlType_Enum.Horizontal, ControlVisibilityType_Enum.Simple, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef ("ExportToCsvControl", ControlType_Enum.Horizontal, ControlVisibilityType_Enum.Simple, "ExportToCsv_{InternalName}", false)]
	[ControlDef ("ExportControl", ControlType_Enum.Horizontal, ControlVisibilityType_Enum.Simple, "Export_{InternalName}", false)]
	[ControlDef ("ColumnFilterSections", ControlType_Enum.Horizontal, ControlVisibilityType_Enum.Simple, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef ("FreezeColumnTitlesControlContainer", ControlType_Enum.Horizontal, ControlVisibilityType_Enum.Simple, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef ("SelectColumns", ControlType_Enum.Horizontal, ControlVisibilityType_Enum.Simple, "SELDAZOSelectColumns{InternalName}", false)]
	#endregion
	#region Methods definition
	[MethodDef ("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Simple, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef ("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Simple, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef ("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Advanced, "'U_OnLineActivate({InternalName})'", true)]
	
	[MethodDef ("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Simple, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef ("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Simple, "'E_SelectColumns({InternalName})'", true)]
	
	[MethodDef ("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Simple, "'Export_{InternalName}'", true)]
	[MethodDef ("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Simple, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef ("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Simple, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef ("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Simple, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef ("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Simple, "'ExportToCsv_{InternalName}'", true)]
	
	[MethodDef ("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef ("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Simple, "{InternalName}.OnLineActivate", true)]
	#endregion
	#endregion
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{		
		// Each read returns a new lazy sequence, so the column list reflects the node's current
		// settings and children every time it is enumerated, not a snapshot.
		public IEnumerable<ICustomizableColumn> Columns
		{
			get
			{
				return GetCustomizableColumns();
			}
		}

		// Iterator method: nothing runs until the caller enumerates, and each enumeration repeats
		// the setting check and the child scan.
		private IEnumerable<ICustomizableColumn> GetCustomizableColumns()
		{
			// Standard columns are yielded before any selection check, so they appear even when
			// runtime column selection is off.
			foreach (ICustomizableColumn column in GetStandardCustomizableColumns())
				yield return column;

			// These out values are read only after ShouldGenerateRuntimeColumnSelection returns
			// true. Short-circuiting skips that call when runtime selection is disallowed, and
			// yield break then ends the sequence before they are used.
			IEnumerable<AttributeNode> attributes;
			IEnumerable<VariableNode> variables;
			IEnumerable<SDTVariableNode> sdtVariables;
			// Stops after the standard columns when runtime selection is disabled or the check
			// declines. Otherwise the returned collections decide which grid column children are
			// added.
			if (!GetAllowRuntimeColumnSelectionValue() || !ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out sdtVariables))
				yield break;

			// Output follows the order of the GridColumnsNode children, not the order of the
			// returned collections. For example, with children A1 (attribute), V1 (variable) and
			// A2 (attribute), attributes {A2, A1} and no variables, the loop yields A1 and then
			// A2, and V1 is skipped. Children of any other type, or absent from their list, are
			// left out.
			foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
			{
				// Enumerable.Contains uses the default equality for these node types. The else-if
				// chain yields each child at most once, even if it matched more than one test.
				if (node is AttributeNode && attributes.Contains(node as AttributeNode))
					yield return node as AttributeNode;
				else if (node is VariableNode && variables.Contains(node as VariableNode))
					yield return node as VariableNode;
				else if (node is SDTVariableNode && sdtVariables.Contains(node as SDTVariableNode))
					yield return node as SDTVariableNode;
			}
		}
	}
}
