/*
 * Builds the web form markup for one grid in a web panel and declares, through attributes, the
 * methods, variables and controls this node contributes, each template carrying {InternalName} so
 * the names are tied to this node. GridWebForm gathers grid properties from the designer settings
 * and the node's flags. It optionally wraps the grid in a one-row table that also holds a
 * check-all variable and an order-by control, and takes the column markup from the child
 * GridColumnsNode. KeepUserParameters and GetRuntimeColumnSelectionAbstractWebForm refine
 * base-class behaviour for two events and for the column-selection image.
 */
#region Usings

using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using Artech.Common.Controls.OptionsTabPages;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Environment;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Enums;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Manager;
using LanviRa.Resources;
using Artech.Genexus.Common.Nodes;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Methods

	// In every name template the {InternalName} placeholder is the part that differs per grid.
	// Quoted templates such as 'E_SelectColumns(...)' are user subroutines or events, while the
	// dotted ones name an event raised by a control.
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.User, MethodVisibilityType_Enum.Private,"'E_ApplyFreezeColumnTitles({InternalName})'", true )]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.User, MethodVisibilityType_Enum.Private,"'E_ApplyGridConfiguration({InternalName})'", true )]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.User, MethodVisibilityType_Enum.Private,"'E_HideShowColumns({InternalName})'", true )]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.User, MethodVisibilityType_Enum.For, "'U_OnLineActivate({InternalName})'", true )]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,"'E_SelectColumns({InternalName})'", true )]
	#endregion
    #region Variables
   
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true )]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true )]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true )]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true )]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true )]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true )]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true )]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true )]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true )]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	#endregion
    #region Controls

	[ControlDef("ColumnFilterSections" , ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl" , ControlType_Enum.User, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl" , ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExtendedGridUC" , ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer" , ControlType_Enum.User, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ImportFromCsvCtl" , ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC" , ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.User, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	#endregion

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Output is built in three phases: grid properties into dic and metadata, an optional
		// opening table with a check-all cell, then the grid, its columns and the optional
		// order-by cell. The opening and closing of the wrapping table are guarded by the same
		// condition, so the tags always pair up.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings configuration = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder buffer = new StringBuilder();

			#region Build Grid properties

			// dic is passed to BeginGrid as grid-level properties. metadata is used only for the
			// ItemSelected selection column.
			Dictionary<string, object> dic = new Dictionary<string, object>(2);
			Dictionary<string, object> metadata = new Dictionary<string, object>(2);

			// Row selection takes priority over the sorting settings: sorting is forced off and
			// the selection column gets a fixed width of 20 with auto-resize off. Otherwise
			// DisableGridSorting wins over GridSortable, so Sortable is false whenever
			// DisableGridSorting is set.
			if (ShouldIncludeRowSelection())
			{
				dic.Add("Sortable", false);
				metadata.Add("ColAutoResize", false);
				metadata.Add("ColWidth", 20);
			}
			else if (configuration.DisableGridSorting)
				dic.Add("Sortable", false);
			else
				dic.Add("Sortable", configuration.GridSortable);

			// SflRender is added only when a custom render is configured, so it is absent from dic
			// rather than null.
			if (CustomRender != null) dic.Add("SflRender", CustomRenderEvent(this.CustomRender));
			dic.Add("AllowSelection", this.AllowSelection);

			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop whatever the
			// node's own flags say. Otherwise each key is added only when its flag is true, so a
			// false flag leaves the key out.
			if (HasMultipleSelectionDragAndDrop())
			{
				dic.Add("AllowDrag", true);
				dic.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag) dic.Add("AllowDrag", true);
				if (this.AllowDrop) dic.Add("AllowDrop", true);
			}

			// SDT grids name their collection member. A base table is set only when there is a
			// base transaction and the grid type is WithBaseTable.
			if (GridType == GridType_Enum.SDTGrid) dic.Add("SdtColMember", GetSDTCollection());

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				dic.Add("ControlBaseTable", BaseTrn.GetBaseTable(Part.Model));

			#endregion

			#region Generate WebForm

			// Check-all and the order-by control each need a cell beside the grid, so a one-row
			// table is opened when either is present. The grid itself sits in the first cell, or
			// in the second when check-all is shown.
			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
			{
				buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlName("TableGridContainer"), configuration.GridContainerTableClass));
				buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginRow());
				buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());

				// The check-all variable fills the first cell, which is closed at once. A new cell
				// is then opened so the grid lands in its own cell.
				if (ShouldIncludeCheckAll())
				{
					buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName("CheckAll"), configuration.CheckAllClass));
					buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				}
			}

			// MaxGridLines is passed as text alongside maxRows. The uniform back colour style and
			// the two numeric arguments are fixed for every grid built here.
			buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(GetControlName("Grid"), MaxGridLines.ToString(),
				conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, dic));

			// The ItemSelected variable is written before the child columns, so it becomes the
			// grid's first column and picks up the fixed width set in metadata.
			if (ShouldIncludeRowSelection())
				buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, metadata));

			// Column markup comes from the child GridColumnsNode, which receives the same
			// webFormPart.
			buffer.Append(GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));

			buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
			{
				// The order-by control goes in a cell after the grid. Its GridOrders and
				// SelectedOrderBy attributes point at this node's variables, written with an
				// escaped ampersand as "&amp;" because the value sits inside markup.
				if (ShouldGenerateOrderByUserControl())
				{
					buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
					buffer.Append(@"<gxK2BOrderBy ControlName =""" + GetControlName("OrderByUC") + @""" GridOrders=""&amp;" + GetVariableName("GridOrders") + @""" SelectedOrderBy=""&amp;" + GetVariableName("SelectedOrderBy") + @""" />");
				}

				// This closes whichever cell is open last: the order-by cell when present,
				// otherwise the grid's cell. With both check-all and order-by, the row ends up
				// with three cells: check-all, grid and order-by.
				buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
				buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndRow());
				buffer.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			return buffer.ToString();

			#endregion
		}

		// Returns true for OrderByUCClick and ColumnOrderChanged, both declared above as events of
		// the ExtendedGridUC control. Every other method falls back to the base rule.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
				return true;

			return base.KeepUserParameters(method);
		}

		// Returns null, so no markup is produced, in three cases: runtime column selection is off,
		// columns are selected through an icon in each row, or the K2BSelectColumn image is not
		// found in the model.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (!GetAllowRuntimeColumnSelectionValue() || this.ShouldSelectColumnByIconInRow)
				return null;

			Image selectColumnImage = null;

			// The object is looked up by class and qualified name in the model of the form being
			// built and cast to Image, so a missing image yields null and is caught on the next
			// line.
			selectColumnImage = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));
			if (selectColumnImage == null)
				return null;

			// The eventGX entry links the image's click to the name generated for the
			// SelectColumns method.
			Dictionary<string, object> configurationDictionary = new System.Collections.Generic.Dictionary<string, object>();
			configurationDictionary.Add("eventGX", GetMethodName("SelectColumns"));

			// The image's own width is passed as text, so the control is sized to match the image
			// found in the model.
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlName("SelectColumns"), "K2BActionGridImage", selectColumnImage.Width.ToString(), configurationDictionary);
		}
	}
}
