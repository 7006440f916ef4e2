/*
 * GridNode turns one designer grid node into text of generated procedural code. The class
 * attributes declare the variables, controls, events and routines that the node contributes to its
 * web form. ApplyGridConfiguration emits a call that loads the grid configuration, then "Do"
 * statements for the LoadAvailableColumns, HideShowColumns and ApplyFreezeColumnTitles routines,
 * each only when its feature is enabled. GenerateLoadAvailableColumns and ApplyFreezeColumnTitles
 * build those routine bodies from variable names supplied by the parent WebFormNode. Each method
 * returns null when its feature is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Core.UI.Commands;
using Artech.Genexus.Common.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Clauses;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Utils.Query;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs.Grid;
using Artech.Common.Controls.ColumnSelection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template contains {InternalName}, so two grids on the same form get distinct
	// variable, control, event and routine names. For example, a grid named Orders gets the
	// variable GridMetadata_Orders.
	[NodeDefinition("Grid",
		false,
		"LanviRa.Resources.Icons, Grid",
		typeof(Icons),
		ManagesChildrenSet = true,
		InternalNameVisible = true,
		InternalNameDescription ="Name", 
		CaptionProperties = "InternalName")]
	[VariableDef("GridMetadata",
		VariableVisibilityType_Enum.Private,
		"GridMetadata_{InternalName}",
		true)]
	[VariableDef("GridMetadataActionGroup",
		VariableVisibilityType_Enum.Private,
		"GridMetadataActionGroup_{InternalName}",
		true)]
	[VariableDef("GridMetadataColumn",
		VariableVisibilityType_Enum.Private,
		"GridMetadataColumn_{InternalName}",
		true)]
	[VariableDef("GridMetadataColumnGroup",
		VariableVisibilityType_Enum.Private,
		"GridMetadataColumnGroup_{InternalName}",
		true)]
	[VariableDef("SelectedColumnOrder",
		VariableVisibilityType_Enum.Private,
		"SelectedColumnOrder_{InternalName}",
		true)]
	[ControlDef(
		"ExportControl",
		ControlType_Enum.Custom,
		ControlVisibilityType_Enum.Private,
		"Export_{InternalName}",
		false)]
	[MethodDef(
   "ExportEvent",
   MethodType_Enum.Event,
   MethodVisibilityType_Enum.Private,
   "'Export_{InternalName}'",
   true)]
	[VariableDef(
		"ExcelFileName",
		VariableVisibilityType_Enum.Private,
		"ExcelFileName_{InternalName}",
		true)]
	[VariableDef(
		"ErrorMesasge",
		VariableVisibilityType_Enum.Private,
		"ExcelErr_{InternalName}",
		true)]
	[ControlDef("ExtendedGridUC",
		ControlType_Enum.Custom,
		ControlVisibilityType_Enum.Private,
		"ExtendedGridUC_{InternalName}",
		false)]
	[MethodDef("ColumnOrderChanged",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Private,
		"ExtendedGridUC_{InternalName}.ColumnOrderChanged",
		true)]
	[MethodDef(
		"SwitchToGridView",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Protected,
		"'ToggleContentView_{InternalName}'",
		true)]
	[ControlDef("ColumnFilterSections",
	 ControlType_Enum.Custom,
	 ControlVisibilityType_Enum.Private,
	 "ColumnFilterSections_{InternalName}",
	 false)]
	[ControlDef(
		"ExportToCsvControl",
		ControlType_Enum.Custom,
		ControlVisibilityType_Enum.Private,
		"ExportToCsv_{InternalName}",
		false)]
	[MethodDef(
	 "ExportToCsvEvent",
	 MethodType_Enum.Event,
	 MethodVisibilityType_Enum.Private,
	 "'ExportToCsv_{InternalName}'",
	 true)]
	[VariableDef("GridOrder",
		VariableVisibilityType_Enum.Private,
		"GridOrder_{InternalName}",
		true)]
	[VariableDef("GridOrders",
		VariableVisibilityType_Enum.Private,
		"GridOrders_{InternalName}",
		true)]
	[VariableDef("FreezeColumnTitles",
	   VariableVisibilityType_Enum.Private,
	   "FreezeColumnTitles_{InternalName}",
	   true)]
	[MethodDef(
		"ApplyGridConfiguration",
		MethodType_Enum.Routine,
		MethodVisibilityType_Enum.Private,
		"'E_ApplyGridConfiguration({InternalName})'",
		true)]
	[MethodDef(
		"HideShowColumns",
		MethodType_Enum.Routine,
		MethodVisibilityType_Enum.Private,
		"'E_HideShowColumns({InternalName})'",
		true)]
	[MethodDef(
	"ApplyFreezeColumnTitles",
	MethodType_Enum.Routine,
	MethodVisibilityType_Enum.Private,
	"'E_ApplyFreezeColumnTitles({InternalName})'",
	true)]
	[MethodDef(
	"OnLineActivateSubroutine",
	MethodType_Enum.Routine,
	MethodVisibilityType_Enum.Public,
	"'U_OnLineActivate({InternalName})'",
	true)]
	[MethodDef(
	"OnLineActivateEvent",
	MethodType_Enum.Event,
	MethodVisibilityType_Enum.Private,
	"{InternalName}.OnLineActivate",
	true)]
	[VariableDef(
	"SelectedOrderBy",
	VariableVisibilityType_Enum.Private,
	"SelectedOrderBy_{InternalName}",
	true)]
	[ControlDef(
		"OrderByUC",
		ControlType_Enum.Custom,
		ControlVisibilityType_Enum.Private,
		"ExtendedGridUC_{InternalName}",
		false)]
	[MethodDef(
		"OrderByUCClick",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Private,
		"ExtendedGridUC_{InternalName}.OrderByChanged",
		true)]
	[ControlDef(
		"FreezeColumnTitlesControlContainer",
		ControlType_Enum.Custom,
		ControlVisibilityType_Enum.Private,
		"FreezeColumnTitlesContainer_{InternalName}",
		false)]
	[MethodDef(
	"ImportFromCsv",
	MethodType_Enum.Event,
	MethodVisibilityType_Enum.Private,
	"'ImportFromCsv_{InternalName}'",
	true)]
	[ControlDef(
	"ImportFromCsvCtl",
	ControlType_Enum.Custom,
	ControlVisibilityType_Enum.Private,
	"ImportFromCsvControl_{InternalName}",
	false)]
	[MethodDef(
	"SelectColumns",
	MethodType_Enum.Event,
	MethodVisibilityType_Enum.Private,
	"'E_SelectColumns({InternalName})'",
	true)]
	[ControlDef(
	"SelectColumns",
	ControlType_Enum.Custom,
	ControlVisibilityType_Enum.Private,
	"SELDAZOSelectColumns{InternalName}",
	false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Generation

		// The attribute binds this method's return value to the LoadAvailableColumns routine
		// declared on the designer node.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// The three out sequences split the selectable columns into attributes, grouped
			// variables and SDT variables, and each member becomes one column block. When this
			// check fails but runtime column selection is still allowed, only an empty collection
			// is created. Otherwise no routine body is produced.
			if (ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> individualColumns, out IEnumerable<VariableNode> columnGroups, out IEnumerable<SDTVariableNode> columnSDTs))
			{
				// The parent must be a WebFormNode; any other parent leaves p null, and the first
				// member access below throws.
				WebFormNode p = this.Parent as WebFormNode;
				StringBuilder sb = new StringBuilder();

				//Init the GridMetadataColumn
				foreach (AttributeNode attNode in individualColumns)
				{
					// The separator is written only between column blocks, so the output does not
					// start with a blank line.
					if (sb.Length > 0)
						sb.Append(Environment.NewLine);
					// One column variable is reused for every column: new() replaces it with a
					// fresh instance, and the instance is added to the collection before its
					// properties are assigned.
					sb.Append("&").Append(p.NameGridColumn).Append(" = new()");
					sb.Append(Environment.NewLine);
					sb.Append("&").Append(p.NameGridColumns).Append(".Add(&").Append(p.NameGridColumn).Append(")");
					sb.Append(Environment.NewLine);
					// The description is passed through KBParser.ToExpressionSafe before it is
					// embedded as the column title expression.
					sb.Append("&").Append(p.NameGridColumn).Append(".ColumnTitle = ").Append(KBParser.ToExpressionSafe(attNode.Description));
					sb.Append(Environment.NewLine);
					// Attribute columns store the bare attribute name. For an attribute
					// CustomerName and a column variable named Col, this emits &Col.AttributeName
					// = !"CustomerName".
					sb.Append("&").Append(p.NameGridColumn).Append(".AttributeName = !\"").Append(attNode.AttributeName).Append("\"");
					// Only attribute columns make ShowAttribute optional, and they skip it when no
					// Format is set. Variable and SDT columns always emit it.
					if (attNode.Format != null)
					{
						sb.Append(Environment.NewLine);
						sb.AppendFormat("&{0}.ShowAttribute = {1}", p.NameGridColumn, KBParser.ToExpressionSafe(attNode.Format.ToString()));
					}
				}
				foreach (VariableNode varNode in columnGroups)
				{
					if (sb.Length > 0)
						sb.Append(Environment.NewLine);
					sb.Append("&").Append(p.NameGridColumn).Append(" = new()");
					sb.Append(Environment.NewLine);
					sb.Append("&").Append(p.NameGridColumns).Append(".Add(&").Append(p.NameGridColumn).Append(")");
					sb.Append(Environment.NewLine);
					sb.Append("&").Append(p.NameGridColumn).Append(".ColumnTitle = ").Append(KBParser.ToExpressionSafe(varNode.Description));
					sb.Append(Environment.NewLine);
					// The & prefix marks a variable column. A variable Total yields !"&Total", so
					// it cannot collide with an attribute that has the same name.
					sb.Append("&").Append(p.NameGridColumn).Append(".AttributeName = !\"&").Append(varNode.Variable.Name).Append("\"");
					sb.Append(Environment.NewLine);
					// For variable columns, ShowAttribute holds the variable's type rendered as a
					// string, not a format.
					sb.AppendFormat("&{0}.ShowAttribute = {1}", p.NameGridColumn, KBParser.ToExpressionSafe(varNode.Variable.Type.ToString()));
				}
				foreach (SDTVariableNode varNode in columnSDTs)
				{
					if (sb.Length > 0)
						sb.Append(Environment.NewLine);
					sb.Append("&").Append(p.NameGridColumn).Append(" = new()");
					sb.Append(Environment.NewLine);
					sb.Append("&").Append(p.NameGridColumns).Append(".Add(&").Append(p.NameGridColumn).Append(")");
					sb.Append(Environment.NewLine);
					sb.Append("&").Append(p.NameGridColumn).Append(".ColumnTitle = ").Append(KBParser.ToExpressionSafe(varNode.Description));
					sb.Append(Environment.NewLine);
					// SDT columns are tagged "SDT:" followed by the complex type name, which is
					// the third way AttributeName is encoded.
					sb.Append("&").Append(p.NameGridColumn).Append(".AttributeName = !\"SDT:").Append(varNode.UDTComplexTypeName()).Append("\"");
					sb.Append(Environment.NewLine);
					sb.AppendFormat("&{0}.ShowAttribute = {1}", p.NameGridColumn, KBParser.ToExpressionSafe(varNode.DynamicShowAttribute));
				}

				// This newline is written even when all three sequences are empty, so the result
				// can then begin with a line break.
				sb.Append(Environment.NewLine);
				// The assignment comes after the loops, so the configuration receives the
				// collection once it is fully populated.
				sb.Append("&").Append(p.NameGridConfiguration).Append(".GridColumns = &").Append(p.NameGridColumns);
				return sb.ToString();
			}
			else if (GetAllowRuntimeColumnSelectionValue())
			{
				// This branch covers selection being allowed with no columns to list. It still
				// resets the collection so that later code sees an empty one.
				WebFormNode p = this.Parent as WebFormNode;
				StringBuilder sb = new StringBuilder();
				sb.Append("&").Append(p.NameGridColumns).Append(" = new()");
				return sb.ToString();
			}

			return null;
		}

		// The body is used by the ApplyFreezeColumnTitles routine. ApplyGridConfiguration calls
		// that routine under the same ShouldGenerateFreezeColumnTitles check.
		[BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
		public string ApplyFreezeColumnTitles()
		{
			if(ShouldGenerateFreezeColumnTitles())
			{
				WebFormNode p = this.Parent as WebFormNode;
				StringBuilder sb = new StringBuilder();
				// The flag is first copied from the loaded configuration into the node's own
				// variable, and the next line assigns that variable to the class collection. Both
				// lines depend on the configuration having been loaded by ApplyGridConfiguration.
				sb.Append("&").Append(this.NameFreezeColumnTitles).Append(" = &").Append(p.NameGridConfiguration).Append(".FreezeColumnTitles");
				sb.Append(Environment.NewLine);
				sb.Append("&").Append(this.NameClassCollection).Append(" = &").Append(this.NameFreezeColumnTitles);
				return sb.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
		public string ApplyGridConfiguration()
		{
			// When this check fails, no configuration-loading code is emitted at all, including
			// the routine calls below.
			if ( ShouldGenerateGridConfiguration())
			{
				WebFormNode p = this.Parent as WebFormNode;
				StringBuilder sb = new StringBuilder();
				// The program name and this node's PgmName literal identify the configuration,
				// which is passed as the third argument. Every following line reads that
				// configuration variable, so this call must be emitted first.
				sb.Append("SELDAZOLoadGridConfiguration.Call(&Pgmname,!\"").Append(this.PgmName).Append("\",&").Append(p.NameGridConfiguration).Append(")");

				// The saved column order is needed both for column selection and for any reorder
				// mode other than None.
				if (ShouldGenerateAllowRuntimeColumnSelection() || GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.None)
				{
					sb.Append(Environment.NewLine);
					sb.Append("&").Append(this.NameSelectedColumnOrder).Append(" = &").Append(p.NameGridConfiguration).Append(".GridColumnsOrder");
				}
				// The LoadAvailableColumns routine is called after the order is copied, so both
				// steps work on the same loaded configuration.
				if(ShouldGenerateAllowRuntimeColumnSelection())
				{
					sb.Append(Environment.NewLine);
					sb.Append("Do ").Append(this.MethodLoadAvailableColumns);
				}
				// Hiding and showing columns is also triggered by the rows hide/show setting, even
				// when column selection is off.
				if (ShouldGenerateAllowRuntimeColumnSelection() || GetAllowRuntimeRowsHideShowEffectiveValue())
				{
					sb.Append(Environment.NewLine);
					sb.Append("Do ").Append(this.MethodHideShowColumns);
				}
				// The freeze step comes last among the emitted "Do" statements.
				if (ShouldGenerateFreezeColumnTitles())
				{
					sb.Append(Environment.NewLine);
					sb.Append("Do ").Append(this.MethodApplyFreezeColumnTitles);
				}

				// Each emitted statement is on its own line with no trailing newline.
				return sb.ToString();
			}

			return null;
		}

		#endregion
	}
}
