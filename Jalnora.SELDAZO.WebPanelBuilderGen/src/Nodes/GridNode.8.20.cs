/*
 * Emits generated-language source text for a grid node: the code run on grid refresh, variable
 * declarations, the columns offered for runtime column selection, and export support. Logical
 * names declared by the class attributes are turned into generated names through VariableNameOf,
 * MethodNameOf and ControlNameOf. On refresh, AppendSpecificGridRefreshCode syncs the order-by
 * variable and calls the grid configuration subroutine. It then writes conditional-class
 * initialization only when some conditional classes exist, and always writes the per-row and
 * per-cell class assignments. Export lookups go through the ExportGenerators collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Xml;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Styles;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Extensions;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common.UI.Controls;
using Jalnora.SELDAZO.Common.ApiHelpers;
using Jalnora.SELDAZO.Common.Generation;
using Artech.Common.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs a logical name with a name template containing {InternalName}. The
	// logical names, such as "SelectedOrderBy", "ApplyGridConfiguration" and
	// "FreezeColumnTitlesControlContainer", are the keys passed to VariableNameOf, MethodNameOf
	// and ControlNameOf further down, so renaming one side without the other breaks the lookup.
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Both, "'ToggleContentView_{InternalName}'", true)]

	[ControlDef("SelectColumns", ControlType_Enum.DynamicKbControl, ControlVisibilityType_Enum.Rendering, "K2BSelectColumns{InternalName}", false)]

	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Rendering, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.DynamicKbControl, ControlVisibilityType_Enum.Rendering, "ImportFromCsvControl_{InternalName}", false)]

	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Rendering, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.DynamicKbControl, ControlVisibilityType_Enum.Rendering, "ExportToCsv_{InternalName}", false)]

	[ControlDef("ColumnFilterSections", ControlType_Enum.DynamicKbControl, ControlVisibilityType_Enum.Rendering, "ColumnFilterSections_{InternalName}", false)]

	[ControlDef("ExportControl", ControlType_Enum.DynamicKbControl, ControlVisibilityType_Enum.Rendering, "Export_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.DynamicKbControl, ControlVisibilityType_Enum.Rendering, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.DynamicKbControl, ControlVisibilityType_Enum.Rendering, "ExtendedGridUC_{InternalName}", false)]
	
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Business, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Business, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Business, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Business, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Business, "GridMetadata_{InternalName}", true)]

	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.DynamicKbControl, ControlVisibilityType_Enum.Rendering, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Business, "GridOrders_{InternalName}", true)]//GridOrders_Grid1

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Business, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Business, "ExcelErr_{InternalName}",true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Business, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Business, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Business, "ExcelFileName_{InternalName}", true)]

	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Rendering, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Rendering, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Business, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Rendering, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Rendering, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Rendering, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Rendering, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Rendering, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Rendering, "'E_SelectColumns({InternalName})'", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Row and cell styling (conditional formatting)

		/// <summary>
		/// Applies conditional css class to each row/cell in grid
		/// </summary>
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			// With row selection, the selection checkbox column gets a ColumnClass built from the
			// designer's selected-row class name plus the grid's row class, when there is one.
			if (ShouldIncludeRowSelection())
			{
				List<string> classes = new List<string>();
				classes.Add(((FormDesignerPart)Model).GetSettingsProperties<WebPanelDesignerSettings>().SelectedRowClassName);
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);

				// Each class gets the -ConditionalBkgSel suffix, and a space literal goes between
				// classes. For classes [S, R] the emitted expression is S + !"-ConditionalBkgSel"
				// + !" " + R + !"-ConditionalBkgSel". With an empty rowClass only the S part is
				// written.
				string columnClass = string.Join(" + !\" \" + ", classes.Select(cls => cls + " + !\"-ConditionalBkgSel\"").ToArray());
				sb.AppendLineComposed("&" + this.VariableNameOf("ItemSelected") + ".ColumnClass = " + columnClass);
			}

			// Child code is appended in this order: action groups, actions, attributes, variables,
			// SDT variables. The casts require GridAttributes, GridVariables and GridSDTVariables
			// to hold the concrete node types.
			foreach (ActionGroupNode actionGroup in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
				AppendActionGroupCodeToCSS(actionGroup, sb, rowClass);
			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				AppendActionCodeToCSS(action, sb, rowClass);
			foreach (IGridAttributeNode attribute in GridAttributes)
				AppendAttributeCodeToCSS((AttributeNode)attribute, sb, rowClass);
			foreach (IGridVariableNode vn in GridVariables)
				AppendVariableCodeToCSS((VariableNode)vn, sb, rowClass);
			foreach (IGridSDTVariableNode vn in GridSDTVariables)
				AppendSDTVariableCodeToCSS((SDTVariableNode)vn, sb, rowClass);
		}

		// Writes nothing unless the grid or one of its column children has conditional classes.
		// Children are appended in a different order here than in
		// AppendChildConditionalClassCodeForRowClass: attributes, variables, SDT variables,
		// actions, then action groups.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(cols))
			{
				// The StyleClass: prefix marks the selected-row class name as a style class for
				// the selection column header.
				if (ShouldIncludeRowSelection())
					sb.AppendLineComposed("&" + this.VariableNameOf("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)Model).GetSettingsProperties<WebPanelDesignerSettings>().SelectedRowClassName);

				foreach (AttributeNode attribute in cols.GetChildrenByType<AttributeNode>())
					AppendAttributeToCode(attribute, sb);
				foreach (VariableNode vn in cols.GetChildrenByType<VariableNode>())
					AppendVariableToCode(vn, sb);
				foreach (SDTVariableNode vn in cols.GetChildrenByType<SDTVariableNode>())
					AppendSDTVariableToCode(vn, sb);
				foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
					AppendActionToCode(action, sb);
				foreach (ActionGroupNode actionGroup in cols.GetChildrenByType<ActionGroupNode>())
					AppendActionGroupToCode(actionGroup, sb);
			}
		}

		// Returns true at once when grid-level row classes exist; otherwise it scans only the
		// direct children of cols. Only attribute, variable and SDT variable children are checked,
		// so conditional classes on actions or action groups alone do not make this true.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
			{
				return true;
			}

			foreach (BaseDesignerNode child in cols.Children)
			{
				if (child is AttributeNode)
				{
					if ((child as AttributeNode).ConditionalClasses != null && !(child as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
				if (child is VariableNode)
				{
					// A hidden variable never counts, even if it has conditional classes;
					// attributes and SDT variables are counted whether visible or not.
					if (!(child as VariableNode).Hidden && (child as VariableNode).ConditionalClasses != null && !(child as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
				if (child is SDTVariableNode)
				{
					if ((child as SDTVariableNode).ConditionalClasses != null && !(child as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
			}
			return false;
		}

		private bool HasConditionalRowClasses()
		{
			// Guards both the container and its inner collection against null before testing for
			// emptiness.
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		#endregion

		// The lines are emitted in this sequence: the SelectedOrderBy assignment from OrderedBy,
		// the ApplyGridConfiguration call, the conditional-class initialization, then the row and
		// cell class code. Each of the first two is written only when its Should… check passes;
		// the last step is written on every call.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLineComposed("&" + this.VariableNameOf("SelectedOrderBy") + " = &" + this.VariableNameOf("OrderedBy"));
			}
			if (ShouldGenerateGridConfiguration())
			{
				sb.AppendLineComposed("Do " + this.MethodNameOf("ApplyGridConfiguration"));
			}
			AppendConditionalRowClassesInitializationCode(sb);
			AppendChildConditionalClassCodeForRowClass(sb, RowClass);
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			// TitleFormat = 1 is set before Title so the column title holds raw HTML for a
			// check-all checkbox.
			sb.AppendLineComposed("&{0}.TitleFormat = 1", this.VariableNameOf("ItemSelected"));
			// {0} appears twice: once as the variable whose Title is set, and again quoted as the
			// argument passed to checkallgrid in the onClick handler.
			sb.AppendLineComposed("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.VariableNameOf("ItemSelected"), String.Empty);
		}

		public IEnumerable<VariableDefinition> GetVariables()
		{
			// Delegates entirely to the shared helper, passing this node and its Model.
			return Jalnora.SELDAZO.Common.Helpers.GridExtensionsHelper.DefineGridMetadataVariables(this, Model);
		}

		// An iterator that never yields a value. All of its work is the AddVariable side effects
		// on varPart, and because of yield break these run only when the caller enumerates the
		// result, for example with a foreach or ToList.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (BaseVariableNode variableNode in GridVariables)
			{
				// Only plain grid variables get a data-validation rule, taken from the node's Data
				// override property; SDT variables and attributes are added without one.
				string rule = this.GetOverrideProperty(variableNode, ObjectPropertyTypes_Enum.Data, Settings.GeneratedProperties.Cfg_DataValidation);

				varPart.AddVariable(variableNode.FormVariableName, variableNode.Type.ToString(), variableNode.ID.ToString(), variableNode.FormDescription, false, rule);
			}

			foreach (SDTVariableNode sdtVariableNode in GridSDTVariables)
			{
				varPart.AddVariable(sdtVariableNode.FormVariableName, sdtVariableNode.DataTypeReferenceName, sdtVariableNode.ID.ToString(), sdtVariableNode.FormDescription, false);
			}

			// Attributes are declared as form variables using their data type name, and the
			// remaining AddVariable arguments are left at their defaults.
			foreach (AttributeNode att in GridAttributes)
			{
				varPart.AddVariable(att.FormVariableName, att.DataTypeName, att.ID.ToString(), att.FormDescription);
			}

			yield break;
		}

		// Attributes are offered only when GridCore.GetShouldIncludeAttribute accepts them.
		// Variables are offered unless their type is a blob photo, video or file, or an icon. SDT
		// variables are never offered.
		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			foreach (AttributeNode attribute in GridAttributes)
			{
				if (GridCore.GetShouldIncludeAttribute(attribute))
					yield return attribute;
			}

			foreach (VariableNode variable in GridVariables)
			{
				if (variable.Type != VariableVisualTypes_Enum.GridBlobPhotoImage && variable.Type != VariableVisualTypes_Enum.GridBlobVideo && variable.Type != VariableVisualTypes_Enum.GridBlobFile && variable.Type != VariableVisualTypes_Enum.Icon)
					yield return variable;
			}
		}

		public override string FreezeGridColumnTitles
		{
			get
			{
				return this.ControlNameOf("FreezeColumnTitlesControlContainer");
			}
		}

		public override string FreezeGridColumnTitleVariableName
		{
			get
			{
				return this.VariableNameOf("FreezeColumnTitles");
			}
		}

		#region Export to csv/excel

		// True only when the owning module's web generator is Mobile and the grid type is
		// WithBaseTable or WithoutBaseTableForEachInfered. Every other grid type, including nested
		// grids, returns false.
		public bool IsExportSupported()
		{
			return (((Node)Model).Module as WebFormNode).WebGenerator == WebFormGenerators_Enum.Mobile &&
					  (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered); //No nested grids
		}

		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Flattens the generated objects of every export generator into one sequence, in the
			// order of ExportGenerators.List.
			return from ie in ExportGenerators.List from gen in ie.GetGeneratedObjects() select gen;
		}

		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			// Returns null when the lookup for exportAction yields null; otherwise returns that
			// entry's BaseReportHelper.
			var helper = ExportGenerators[exportAction];
			return helper == null ? null : helper.BaseReportHelper;
		}

		#endregion
	}
}
