/*
 * Declares, through attributes on the GridNode partial class, the private variables, auto-included
 * controls and events or subroutines a grid node brings, each named by a pattern that embeds
 * {InternalName}. It also adds a lazy iterator that gathers the grid's customizable columns. The
 * iterator first passes on every column from GetBaseCustomizableColumns. Then, only when runtime
 * column selection is both allowed and due, it adds those children of the grid's GridColumnsNode
 * that appear in the attribute, variable or SDT lists returned by
 * ShouldGenerateRuntimeColumnSelection.
 */
#pragma warning disable 1591
#pragma warning disable 1574

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CodeModel;
using Jalnora.Genexus.Common.CodeModel.Generation;
using Jalnora.Genexus.Common.DynamicTypes;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDTs;
using Jalnora.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonThemes.Grid;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Theme;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Nodes.Grids;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Design;
using Jalnora.Udm.Framework.Models;
using SELDAZO.Packages.Editors.UI;
using LanviRa;
using LanviRa.Resources;
using VariableNode = Jalnora.Genexus.Common.Nodes.VariableNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name patterns below use {InternalName} so each variable, control and method name carries
	// the grid's InternalName. The method patterns wrapped in single quotes name user events or
	// subroutines. The dotted ones name events raised by a control, such as OnLineActivate or
	// OrderByChanged.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.AutoInclude, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.AutoInclude, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.AutoInclude, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.AutoInclude, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.AutoInclude, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.AutoInclude, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.AutoInclude, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.AutoInclude, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// This is an iterator, so its body runs only when the result is enumerated, and it runs
		// again on each new enumeration. Every call to the node's helper methods therefore
		// reflects the node's state at that moment, not at the time CollectCustomizableColumns was
		// called.
		private IEnumerable<ICustomizableColumn> CollectCustomizableColumns()
		{
			GridNode current = this;
			// Base columns are always yielded first, whatever the runtime-selection settings, so
			// callers see them ahead of any runtime-selectable column.
			foreach (ICustomizableColumn column in current.GetBaseCustomizableColumns())
			{
				yield return column;
			}
			// The && short-circuits, so ShouldGenerateRuntimeColumnSelection is not called when
			// runtime selection is disallowed. The out lists are read only inside this block,
			// where the call has assigned them.
			if (current.GetAllowRuntimeColumnSelectionValue() && current.ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> variables, out IEnumerable<SDTVariableNode> sdts))
			{
				// Output follows the order of the GridColumnsNode children, not the order of the
				// three lists. A child that is in none of the lists is skipped without error.
				foreach (BaseDesignerNode designerNode in current.GetChildByType<GridColumnsNode>().Children)
				{
					// The type tests run in this order: attribute, then variable, then SDT
					// variable. A node that passes a type test but is not in that list falls
					// through to the next test rather than stopping. Contains here is the LINQ
					// overload, so it matches using the default equality of each node type.
					if (designerNode is AttributeNode && attributes.Contains(designerNode as AttributeNode))
					{
						// The preceding is check guarantees the as cast is not null here, so the
						// yielded column is never null.
						yield return designerNode as AttributeNode;
					}
					else if (designerNode is VariableNode && variables.Contains(designerNode as VariableNode))
					{
						// VariableNode here is the alias to
						// Jalnora.Genexus.Common.Nodes.VariableNode, so nodes of any other
						// VariableNode type do not match this branch.
						yield return designerNode as VariableNode;
					}
					else if (designerNode is SDTVariableNode && sdts.Contains(designerNode as SDTVariableNode))
					{
						// As in the branches above, the is test guarantees a non-null cast. The
						// node is yielded only if the sdts list returned by
						// ShouldGenerateRuntimeColumnSelection contains it.
						yield return designerNode as SDTVariableNode;
					}
				}
			}
		}
	}
}
