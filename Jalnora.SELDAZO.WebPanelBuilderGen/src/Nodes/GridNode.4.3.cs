/*
 * Produces the web form markup for a grid node and the pieces that depend on it. GridWebForm fills
 * a dictionary of grid layout properties from the designer settings and the node's own flags, and
 * passes it to WebForm.BeginGrid. It can wrap the grid in a one-row container table, with a
 * check-all cell before the grid and an order-by control cell after it. KeepUserParameters keeps
 * user parameters for the two events raised by the extended grid control.
 * GetRuntimeColumnSelectionAbstractWebForm emits a column-selection image only when nothing else
 * provides column selection. The class attributes declare events, subroutines, controls and
 * variables, each named from a template filled with InternalName.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Nodes;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Representa el Grid de HTML.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Empty, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Empty, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Empty, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Empty, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Empty, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Empty, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Empty, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Empty, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Part must be a FormDesignerPart; if it is not, the cast throws InvalidCastException
			// before any markup is built.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder strBlder = new StringBuilder();
			// htmlLayoutProperties goes to WebForm.BeginGrid, while variableControlProperties is
			// used only for the ItemSelected row-selection column. The capacity of 2 is only an
			// initial size, and both dictionaries grow as keys are added.
			Dictionary<string, object> htmlLayoutProperties = new Dictionary<string, object>(2);
			Dictionary<string, object> variableControlProperties = new Dictionary<string, object>(2);

			// Sortable is chosen by precedence: row selection first, then free-style grid, then
			// BaseTrnGridSortable. For example, with row selection on and BaseTrnGridSortable
			// true, Sortable is still false. The selection column also gets a fixed width of 20
			// with auto-resize turned off.
			if (this.ShouldIncludeRowSelection())
			{
				htmlLayoutProperties.Add("Sortable", false);
				variableControlProperties.Add("ColAutoResize", false);
				variableControlProperties.Add("ColWidth", 20);
			}
			else if (settings.FreeStyleGrid)
			{
				htmlLayoutProperties.Add("Sortable", false);
			}
			else
			{
				htmlLayoutProperties.Add("Sortable", settings.BaseTrnGridSortable);
			}

			if (this.CustomRender != null)
			{
				htmlLayoutProperties.Add("SflRender", this.CustomRender.ToString());
			}
			htmlLayoutProperties.Add("AllowSelection", this.AllowSelection);

			// Dictionary.Add throws on a duplicate key, so AllowDrag and AllowDrop must be added
			// in only one of these branches. With drag-and-drop multiple selection both are forced
			// on; otherwise each is added only when its own flag is set, and is absent rather than
			// false.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				htmlLayoutProperties.Add("AllowDrag", true);
				htmlLayoutProperties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					htmlLayoutProperties.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					htmlLayoutProperties.Add("AllowDrop", true);
				}
			}

			// SdtColMember is added only for SDT grids, and ControlBaseTable only when BaseTrn is
			// set and the grid has a base table. A base-table grid with no BaseTrn gets no
			// ControlBaseTable entry.
			if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				htmlLayoutProperties.Add("SdtColMember", this.GetSDTCollection());
			}
			if (this.BaseTrn != null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				htmlLayoutProperties.Add("ControlBaseTable", WebForm.Table(this.BaseTrn, base.Part.Model));
			}

			// The flag is kept so the closing block below ends exactly the table that was opened
			// here. With both conditions true the single row holds three cells: check-all button,
			// grid, order-by control. With only the order-by control it holds two cells: grid,
			// order-by control.
			bool hasContainerTable = this.InFunctionalContainer() || this.ShouldGenerateOrderByUserControl();
			if (hasContainerTable)
			{
				strBlder.AppendRLine(WebLayoutHelper.BeginTable(this.GetChildControlNameByDescription("TableGridContainer"), settings.FormMode));
				strBlder.AppendRLine(WebLayoutHelper.BeginRow());
				strBlder.AppendRLine(WebLayoutHelper.BeginCell());
				if (this.InFunctionalContainer())
				{
					// The check-all cell is closed and a new cell is opened, so the grid always
					// starts in a fresh cell.
					strBlder.AppendRLine(WebLayoutHelper.CheckButton(this.GetVariable("CheckAll"), settings.CheckSelections));
					strBlder.AppendRLine(WebLayoutHelper.EndCell());
					strBlder.AppendRLine(WebLayoutHelper.BeginCell());
				}
			}

			strBlder.AppendRLine(WebForm.BeginGrid(this.GetChildControlNameByDescription("Grid"), base.ChildGridControlLocation.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Report, 1, 0, htmlLayoutProperties));
			// The ItemSelected variable is written before the columns node's markup, so the
			// selection checkbox becomes the grid's first column.
			if (this.ShouldIncludeRowSelection())
			{
				strBlder.AppendRLine(WebForm.GridVariable(this.GetVariable("ItemSelected"), string.Empty, string.Empty, true, null, variableControlProperties));
			}
			strBlder.AppendRLine(base.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			strBlder.AppendRLine(WebForm.EndGrid());

			if (hasContainerTable)
			{
				// The grid's cell is closed and a separate cell is opened for the order-by
				// control.
				if (this.ShouldGenerateOrderByUserControl())
				{
					strBlder.AppendRLine(WebLayoutHelper.EndCell());
					strBlder.AppendRLine(WebLayoutHelper.BeginCell());
					// Each attribute value is an ampersand followed by the variable name, with the
					// ampersand written as the &amp; entity inside the XML attribute.
					strBlder.AppendRLine("<gxSELDAZOOrderBy ControlName =\"" + this.GetChildControlNameByDescription("OrderByUC") + "\" GridOrders=\"&amp;" + this.GetVariable("GridOrders") + "\" SelectedOrderBy=\"&amp;" + this.GetVariable("SelectedOrderBy") + "\" />");
				}
				// This closes whichever cell is open last: the grid's cell, or the order-by cell
				// when that control was emitted.
				strBlder.AppendRLine(WebLayoutHelper.EndCell());
				strBlder.AppendRLine(WebLayoutHelper.EndRow());
				strBlder.AppendRLine(WebLayoutHelper.EndTable());
			}
			return strBlder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			// Both names belong to events that the MethodDef attributes tie to the
			// ExtendedGridUC_{InternalName} control (OrderByChanged and ColumnOrderChanged), so
			// their user parameters are always kept. Every other method defers to the base rule.
			if (method.MethodName == "OrderByUCClick" || method.MethodName == "ColumnOrderChanged")
			{
				return true;
			}
			return base.KeepUserParameters(method);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Null means no column-selection markup at all. It is returned when runtime column
			// selection is off, when the extended grid user control is generated, or when the
			// model has no SELDAZOSelectColumn image.
			if (!this.GetAllowRuntimeColumnSelectionValue())
			{
				return null;
			}
			if (this.ShouldGenerateExtendedGridUserControl())
			{
				return null;
			}
			// The lookup result is cast to Image, so an object with that name that is not an Image
			// throws here rather than returning null.
			Image imageColumnSelection = (Image)Engine.GetObjectByName(webFormPart.Model, ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
			if (imageColumnSelection == null)
			{
				return null;
			}
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// The image raises the SelectColumns event, whose declared name template is
			// 'E_SelectColumns({InternalName})'. For a grid with InternalName Grid1, that template
			// gives 'E_SelectColumns(Grid1)'.
			properties["eventGX"] = this.GetMethodName("SelectColumns");
			// The control name comes from the SelectColumns control definition, and the image is
			// referenced by its Guid rather than by its name.
			return WebLayoutHelper.Image(this.GetChildControlNameByDescription("SelectColumns"), "SELDAZOActionGridImage", imageColumnSelection.Guid.ToString(), properties);
		}
	}
}
