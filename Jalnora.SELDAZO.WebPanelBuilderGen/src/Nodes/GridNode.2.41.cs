/*
 * Decides whether a grid node needs grid settings generated, and adds one row per hideable column
 * to the grid's content settings form text. ShouldGenerateGridSettings applies the base rule first
 * and adds only one more case: runtime column selection on the Mobile web form generator.
 * AppendGridContentSettingsAbstractForm writes into the caller's StringBuilder, base content
 * first. When runtime column selection is allowed, it then walks the grid's column container in
 * order and adds a label cell and a visibility variable cell for each attribute, variable or SDT
 * variable that GetHideableColumns reports as hideable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.Procedure;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers.InfoHelpers;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute declares a generated control, variable or method whose name template embeds
	// the node's InternalName. The visibility value selects when it applies, for example
	// OnlyWhenAllowMapView or OnlyWhenInNoComponentMode.
	[ControlDef("GridFiltersUC", ControlType_Enum.Custom , ControlVisibilityType_Enum.Always, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Always, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Always, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Always, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Always, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Always, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Always, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyWhenAllowMapView, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick" , MethodType_Enum.Event , MethodVisibilityType_Enum.Always , "OrderByUC_{InternalName}.OrderByChanged" , true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Custom , ControlVisibilityType_Enum.Always, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Custom , ControlVisibilityType_Enum.Always, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Custom , ControlVisibilityType_Enum.Always, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Custom , ControlVisibilityType_Enum.Always, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy" , VariableVisibilityType_Enum.Always , "SelectedOrderBy_{InternalName}" , true)]
	[VariableDef("GridOrder" , VariableVisibilityType_Enum.Always , "GridOrder_{InternalName}" , true)]
	[ControlDef("ExportControl", ControlType_Enum.Custom , ControlVisibilityType_Enum.Always, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine" , MethodType_Enum.Subroutine , MethodVisibilityType_Enum.OnlyWhenInNoComponentMode , "'U_OnLineActivate({InternalName})'" , true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders" , VariableVisibilityType_Enum.Always , "GridOrders_{InternalName}" , true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "{InternalName}.OnLineActivate", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Public methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateGridSettings()
		{
			// The designer settings come from the part at the top of the container tree, and only
			// the runtime column selection check below reads them.
			WebPanelDesignerSettings property = (this.GetTopPartContainer() as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// A true from the base rule wins outright, so the mobile check is reached only when
			// the base declines.
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}

			// Both the designer-wide UseRuntimeColumnSelection setting and a Mobile generator for
			// the root web form are required. The node's own AllowRuntimeColumnSelection then
			// gives the answer: with the setting on, Mobile, and AllowRuntimeColumnSelection
			// false, the method returns false.
			if (property.UseRuntimeColumnSelection &&
				GxWebHelper.GetWebFormGenerator(this.GetTopPartContainer().RootNode as WebFormNode) == WebFormGenerators_Enum.Mobile)
			{
				return AllowRuntimeColumnSelection;
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// The base content is appended first, so the column selection rows always follow it in
			// the output.
			base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

			IEnumerable<AttributeNode> hideableAttributes;
			IEnumerable<VariableNode> hideableVariables;
			IEnumerable<SDTVariableNode> hideableSDTVariables;

			// When runtime selection is off, the hideable sets are never computed and the output
			// is exactly the base content.
			if(AllowRuntimeColumnSelection)
			{
				// Three separate sequences come back, one per column kind, and each child is
				// tested with Contains against the sequence of its own kind.
				GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);
				// Iterating the column container's children keeps the designer's column order in
				// the generated rows. Columns that are not hideable, or that are some other node
				// kind, produce nothing.
				GridColumnsNode columnsLocations = GetChildByType<GridColumnsNode>();
				foreach (BaseDesignerNode node in columnsLocations.Children)
				{
					if (node is AttributeNode)
					{
						if (hideableAttributes.Contains((node as AttributeNode)))
						{
							// Each hideable column yields one row with two cells: a text block
							// showing the column Name, then that column's visibility variable.
							sb.AppendLine(WebLayoutHelper.BeginRow());
							sb.AppendLine(WebLayoutHelper.BeginCell());
							sb.AppendLine(WebLayoutHelper.TextBlock((node as AttributeNode).GetControlName("RunTimeSelectionTextBlock"), null, (node as AttributeNode).Name));
							sb.AppendLine(WebLayoutHelper.EndCell());
							sb.AppendLine(WebLayoutHelper.BeginCell());
							// Setting labelPosition to None suppresses the variable's own label,
							// because the first cell already shows the column name.
							var tempattAttributes = new Dictionary<string, object>();
							tempattAttributes["labelPosition"] = "None";
							// The visibility variable name is derived from the column with the
							// IsVisibleVariable key. The same key is used for plain variables, so
							// renaming it changes the generated names for both kinds.
							sb.AppendLine(WebLayoutHelper.Variable((node as AttributeNode).GetVariableName("IsVisibleVariable"), null, (node as AttributeNode).Name, null, tempattAttributes));
							sb.AppendLine(WebLayoutHelper.EndCell());
							sb.AppendLine(WebLayoutHelper.EndRow());
						}
					}
					if (node is VariableNode)
					{
						if (hideableVariables.Contains((node as VariableNode)))
						{
							sb.AppendLine(WebLayoutHelper.BeginRow());
							sb.AppendLine(WebLayoutHelper.BeginCell());
							// Variables use the VarRunTimeSelectorTextBlock key for the text block
							// control, unlike the RunTimeSelectionTextBlock key used for
							// attributes, so the generated control names differ by column kind.
							sb.AppendLine(WebLayoutHelper.TextBlock((node as VariableNode).GetControlName("VarRunTimeSelectorTextBlock"), null, (node as VariableNode).Name));
							sb.AppendLine(WebLayoutHelper.EndCell());
							sb.AppendLine(WebLayoutHelper.BeginCell());
							var tempVariable = new Dictionary<string, object>();
							tempVariable["labelPosition"] = "None";
							sb.AppendLine(WebLayoutHelper.Variable((node as VariableNode).GetVariableName("IsVisibleVariable"), null, (node as VariableNode).Name, null, tempVariable));
							sb.AppendLine(WebLayoutHelper.EndCell());
							sb.AppendLine(WebLayoutHelper.EndRow());
						}
					}
					if (node is SDTVariableNode)
					{
						// SDT variables are matched only against the SDT sequence, even when a
						// plain variable of the same name exists.
						if (hideableSDTVariables.Contains((node as SDTVariableNode)))
						{
							sb.AppendLine(WebLayoutHelper.BeginRow());
							sb.AppendLine(WebLayoutHelper.BeginCell());
							sb.AppendLine(WebLayoutHelper.TextBlock((node as SDTVariableNode).GetControlName("RunTimeSelectorTextBlock"), null, (node as SDTVariableNode).Name));
							sb.AppendLine(WebLayoutHelper.EndCell());
							sb.AppendLine(WebLayoutHelper.BeginCell());
							var tempSDTVariable = new Dictionary<string, object>();
							tempSDTVariable["labelPosition"] = "None";
							// SDT columns take their visibility variable from the separate
							// IsVisibleSDTVariable key, and their text block from
							// RunTimeSelectorTextBlock.
							sb.AppendLine(WebLayoutHelper.Variable((node as SDTVariableNode).GetVariableName("IsVisibleSDTVariable"), null, (node as SDTVariableNode).Name, null, tempSDTVariable));
							sb.AppendLine(WebLayoutHelper.EndCell());
							sb.AppendLine(WebLayoutHelper.EndRow());
						}
					}
				}
			}
		}
		#endregion
	}
}
