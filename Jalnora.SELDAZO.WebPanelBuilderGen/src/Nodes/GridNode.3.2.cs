/*
 * Builds the web form markup for a grid node. It also decides which user-written event parameters
 * are kept, and emits the image for choosing columns at runtime. GridWebForm collects grid
 * properties from the designer settings and the node's own flags. When a check-all variable or an
 * order-by control is needed, it wraps the grid in a one-row container table. It then appends the
 * grid's opening tag, an optional row-selection column, the markup of the GridColumnsNode child,
 * and the closing tag. The class attributes declare the variables, controls and methods that
 * belong to each grid; their names come from patterns with an {InternalName} placeholder, so every
 * grid instance gets its own names.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers.FormDesigner;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.FormReferences;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.UC;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholder in each name pattern is filled with the grid's internal name,
	// so a grid named Orders gets a variable GridOrders_Orders and a subroutine
	// 'E_HideShowColumns(Orders)'.
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
		// Misc
		[MethodImpl(MethodImplOptions.NoInlining)] 
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast requires the top part to be a FormDesignerPart; any other part type makes
			// it throw before any markup is produced.
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)this.GetTopPart()).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder stringBuilder = new StringBuilder();
			// dictionary holds properties for the grid itself, and columnDictionary holds them
			// only for the row-selection column; the capacity of 2 is just an initial size.
			Dictionary<string, object> dictionary = new Dictionary<string, object>(2);
			Dictionary<string, object> columnDictionary = new Dictionary<string, object>(2);
			// With row selection on, sorting is always turned off whatever the designer settings
			// say, and the selection column gets a fixed width of 20 with auto-resize disabled.
			if (this.ShouldIncludeRowSelection())
			{
				dictionary.Add("Sortable", false);
				columnDictionary.Add("ColAutoResize", false);
				columnDictionary.Add("ColWidth", 20);
			}
			else
			{
				// DisableSorting takes priority: when it is set, Sortable from the settings is
				// ignored.
				if ((webPanelDesignerSettings.DisableSorting))
				{
					dictionary.Add("Sortable", false);
				}
				else
				{
					dictionary.Add("Sortable", webPanelDesignerSettings.Sortable);
				}
			}
			if ((CustomRender != null))
			{
				// Only the name of the custom render object goes into the markup.
				dictionary.Add("SflRender", CustomRender.Name);
			}
			// AllowSelection is always written, while the drag and drop flags below are left out
			// entirely when off rather than written as false.
			dictionary.Add("AllowSelection", AllowSelection);
			// Multiple-selection drag and drop needs both directions, so it sets AllowDrag and
			// AllowDrop even when the node's own flags are false.
			if ((this.HasMultipleSelectionDragAndDrop()))
			{
				dictionary.Add("AllowDrag", true);
				dictionary.Add("AllowDrop", true);
			}
			else
			{
				if ((AllowDrag))
				{
					dictionary.Add("AllowDrag", true);
				}
				if ((this.AllowDrop))
				{
					dictionary.Add("AllowDrop", true);
				}
			}
			if ((GridType == GridType_Enum.SDTGrid))
			{
				// The SDT collection member is only meaningful for SDT grids, so other grid types
				// never carry SdtColMember.
				dictionary.Add("SdtColMember", GetSDTCollection());
			}
			// Both conditions are needed: a base transaction on a grid of another type does not
			// produce ControlBaseTable.
			if ((BaseTrn != null && GridType == GridType_Enum.WithBaseTable))
			{
				dictionary.Add("ControlBaseTable", TableNode.GetTableAttribute(BaseTrn, this.GetTopPart().Model));
			}
			// Cell layout by case: with check-all and order-by the row is checkall | grid |
			// orderby; with only order-by it is grid | orderby; with only check-all it is checkall
			// | grid.
			if ((ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl()))
			{
				stringBuilder.Append(WebLayoutHelper.BeginTable(this.GetControlName("TableGridContainer"), webPanelDesignerSettings.GridContainerClass));
				stringBuilder.Append(WebLayoutHelper.BeginRow());
				stringBuilder.Append(WebLayoutHelper.BeginCell());
				if ((ShouldIncludeCheckAll()))
				{
					stringBuilder.Append(WebLayoutHelper.Variable(this.GetVariableName("CheckAll"), webPanelDesignerSettings.CheckAllClass));
					// Closes the check-all cell and opens a new one, so the grid lands in the
					// second cell.
					stringBuilder.Append(WebLayoutHelper.EndCell());
					stringBuilder.Append(WebLayoutHelper.BeginCell());
				}
			}
			// The background style is fixed to uniform here, and the extra grid properties come
			// from dictionary.
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlName("Grid"), BackColor.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, dictionary));
			if (this.ShouldIncludeRowSelection())
			{
				// The ItemSelected variable is emitted before the user columns, so it becomes the
				// grid's first column and uses the fixed width set above.
				stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, columnDictionary));
			}
			// The column markup is delegated to the GridColumnsNode child, and its result is
			// appended without a null check.
			stringBuilder.Append(GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());
			// Repeats the opening condition so every table, row and cell begun above is closed
			// here, keeping the tags balanced.
			if ((ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl()))
			{
				if ((ShouldGenerateOrderByUserControl()))
				{
					// Closes the grid's cell and opens a separate cell for the order-by control.
					stringBuilder.Append(WebLayoutHelper.EndCell());
					stringBuilder.Append(WebLayoutHelper.BeginCell());
					// "&amp;" is the escaped ampersand inside the attribute value, so the control
					// receives "&" followed by the variable name, which is a variable reference.
					stringBuilder.Append(string.Concat(new string[] { "<gxSELDAZOOrderBy ControlName =\"", this.GetControlName("OrderByUC"), "\" GridOrders=\"&amp;", this.GetVariableName("GridOrders"), "\" SelectedOrderBy=\"&amp;", this.GetVariableName("SelectedOrderBy"), "\" />" }));
				}
				// Closes whichever cell is open last: the grid's cell, or the order-by cell.
				stringBuilder.Append(WebLayoutHelper.EndCell());
				stringBuilder.Append(WebLayoutHelper.EndRow());
				stringBuilder.Append(WebLayoutHelper.EndTable());
			}
			return stringBuilder.ToString();

		}
		// Returns true only for the two event IDs raised by the extended grid user control, so
		// their user-written parameters are preserved; every other method falls back to the base
		// rule.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.MethodId == "OrderByUCClick" || method.MethodId == "ColumnOrderChanged")
			{
				return true;
			}
			else
			{
				return base.KeepUserParameters(method);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)] 
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// This image is used only when the extended grid user control is not in use. It
			// returns null when runtime column selection is off, when the extended control is in
			// use, or when the model has no SELDAZOSelectColumn image.
			if ((GetAllowRuntimeColumnSelectionValue()) && !UsesExtendedGridUserControl())
			{
				// Looks up the image by its fixed name in the model; a missing image gives null,
				// which leads to no markup.
				Image image = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if ((image != null))
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					// eventGX ties the image click to the generated SelectColumns event name, for
					// example 'E_SelectColumns(Orders)' for a grid named Orders.
					dictionary["eventGX"] = this.GetMethodName("SelectColumns");
					// The image is referenced by its object id as a string, styled with the
					// SELDAZOActionGridImage class.
					return WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.Id.ToString(), dictionary);
				}
			}
			return null;
		}
	}
}
