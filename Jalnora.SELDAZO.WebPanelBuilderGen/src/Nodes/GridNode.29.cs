/*
 * Builds the web form markup for a grid node. GridWebForm collects the grid's attributes, such as
 * sortability, custom render, selection, drag and drop, SDT collection and base table, from the
 * node's settings. When check boxes or an order-by control are needed, it wraps the grid in a
 * one-row table and puts those extras in the cells beside it.
 * GetRuntimeColumnSelectionAbstractWebForm adds an image that fires the column-selection event,
 * when the model provides one. The names passed to GetControlName, GetVariableName and
 * GetMethodName match the definitions declared as attributes on the class, each built from the
 * node's InternalName.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Entities;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using LanviRa.Base;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The "ExtendedGridUC" and "OrderByUC" control definitions share the pattern
	// "ExtendedGridUC_{InternalName}". The OrderByUCClick and ColumnOrderChanged events are
	// declared against that same control name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BuilderAndCode, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Code, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Builder, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Code, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Code, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.BuilderAndCode, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BuilderAndCode, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BuilderAndCode, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BuilderAndCode, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BuilderAndCode, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BuilderAndCode, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BuilderAndCode, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.BuilderAndCode, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.BuilderAndCode, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.BuilderAndCode, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.BuilderAndCode, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.BuilderAndCode, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.BuilderAndCode, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.BuilderAndCode, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.BuilderAndCode, "ExcelFileName_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.BuilderAndCode, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.BuilderAndCode, "GridOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.BuilderAndCode, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.BuilderAndCode, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Returns true for the two ExtendedGridUC events without consulting the base class, so
		// their user parameters are kept. Every other method is decided by the base
		// implementation.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.InternalName == "OrderByUCClick" || method.InternalName == "ColumnOrderChanged")
				return true;
			return base.KeepUserParameters(method);
		}

		// Returns null in three cases: runtime column selection is off, a SelectColumns control
		// already exists, or the model has no image named "K2BSelectColumn". Otherwise it emits
		// that image with the K2BActionGridImage class and the image's AbsoluteID as its source.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (!GetAllowRuntimeColumnSelectionValue()) return null;
			if (HasSelectColumnsControl()) return null;
			Dictionary<string, object> attributes = null;
			Image image = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("K2BSelectColumn"));
			if (image == null)
			{
				return null;
			}
			attributes = new Dictionary<string, object>();
			// eventGX ties a click on the image to the SelectColumns event declared on the class.
			attributes["eventGX"] = this.GetMethodName("SelectColumns");
			return WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "K2BActionGridImage", image.AbsoluteID.ToString(), attributes);
		}


		// Returns the full grid markup as one string. Attributes are gathered first so BeginGrid
		// receives them all at once.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Designer-level settings decide sortability, the container table class and the
			// check-all default.
			var settings = (this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder ret = new StringBuilder();
			Dictionary<string, object> gridAtts = new Dictionary<string, object>(2);
			// Exactly one "Sortable" entry is added, because Dictionary.Add throws on a duplicate
			// key. Row selection takes priority and forces false, then DisableSortableColumns
			// forces false, and otherwise the SortableColumns setting is used as is.
			if (ShouldIncludeRowSelection())
			{
				gridAtts.Add("Sortable", false);
			}
			else if (settings.DisableSortableColumns)
			{
				gridAtts.Add("Sortable", false);
			}
			else
			{
				gridAtts.Add("Sortable", settings.SortableColumns);
			}
			// CustomRender is nullable, and the attribute is added only when it holds a value.
			if (CustomRender != null)
			{
				gridAtts.Add("SflRender", CustomRender.Value);
			}
			gridAtts.Add("AllowSelection", AllowSelection);
			// Multiple-selection drag and drop turns on both drag and drop together. Otherwise
			// each flag is added only when true, so a false flag is left out rather than written
			// as false.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridAtts.Add("AllowDrag", true);
				gridAtts.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					gridAtts.Add("AllowDrag", true);
				if (AllowDrop)
					gridAtts.Add("AllowDrop", true);
			}
			if (GridType == GridType_Enum.SDTGrid)
			{
				gridAtts.Add("SdtColMember", GetSDTCollection());
			}
			// The base table is added only when a base transaction exists and the grid type is
			// WithBaseTable. An SDT grid instead gets SdtColMember above.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				gridAtts.Add("ControlBaseTable", BaseTrn.GetBaseTable(this.FormDesignerPart.Model));
			}

			// Opens a one-row wrapper table whose first cell holds the CheckAll variable when
			// check boxes are on. For example, with check boxes on and no order-by control, the
			// output is: table, row, cell with CheckAll, new cell with the grid, then the closing
			// tags below.
			if (IncludeCheckBoxes() || ShouldGenerateOrderByUserControl())
			{
				ret.Append(WebForm.BeginTable(this.GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				ret.Append(WebForm.BeginRow());
				ret.Append(WebForm.BeginCell());
				if (IncludeCheckBoxes())
				{
					ret.Append(WebForm.Variable(this.GetVariableName("CheckAll"), settings.CheckDefaultValueOption));
					ret.Append(WebForm.EndCell());
					ret.Append(WebForm.BeginCell());
				}
			}

			ret.Append(WebForm.BeginGrid(this.GetControlName("Grid"), this.GridControl.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.EvenOdd, 1, 0, gridAtts));

			// The ItemSelected column is appended before any other column, so it comes first, with
			// a fixed width of 20 and auto-resize off.
			if (ShouldIncludeRowSelection())
			{
				ret.Append(WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, new Dictionary<string, object>(2)
				{
					{"ColAutoResize", false },
					{"ColWidth", 20 }
				}));
			}

			// The remaining columns come from the child GridColumnsNode. They are appended between
			// BeginGrid and EndGrid.
			ret.Append(this.GetChildByType<GridColumnsNode>().GenerateSortableColumns(webFormPart));
			ret.Append(WebForm.EndGrid());

			// The condition matches the one that opened the wrapper, so the cell, row and table
			// tags always balance.
			if (IncludeCheckBoxes() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					ret.Append(WebForm.EndCell());
					ret.Append(WebForm.BeginCell());
					// The order-by control gets its own cell after the grid. "&amp;" is the
					// escaped form of "&" inside the attribute value, so it binds the GridOrders
					// and SelectedOrderBy variables by name.
					ret.Append("<gxK2BOrderBy ControlName =\"" + this.GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + this.GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + this.GetVariableName("SelectedOrderBy") + "\" />");
				}
				ret.Append(WebForm.EndCell());
				ret.Append(WebForm.EndRow());
				ret.Append(WebForm.EndTable());
			}
			return ret.ToString();
		}
	}
}
