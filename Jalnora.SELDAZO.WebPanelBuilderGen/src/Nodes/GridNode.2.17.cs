/*
 * Builds the web-form markup for a grid node and the image for its runtime column-selection
 * action. GridWebForm reads the designer settings and the node's own flags, and collects them into
 * grid-level and column-level property maps. It can wrap the grid in a one-row table that holds a
 * check-all variable before the grid, an order-by control after it, or both. Between these it
 * appends the grid itself: an optional row-selection column, then the markup of the
 * GridColumnsNode child. The class attributes declare the controls, variables and methods whose
 * generated names are templated on the node's InternalName.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Attributes;
using Artech.Architecture.UI.Framework.Model;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Image;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using LanviRa.Assemblies;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Generators;
using LanviRa.Utils;
using Artech.Udm.Framework;
using Genexus.EntityTypes.Traversing;
using Artech.Genexus.Common.Collections;
using Artech.Common.Properties.Validation;
using LanviRa.Utils.UI;
using LanviRa.Exceptions;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.BusinessRules;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Model.Services;
using Artech.Udm.ObjectGraph;
using GX = Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Genexus.Common.Model;
using LanviRa.Resources;
using LanviRa.Utils.Strings;
using Artech.Genexus.Common.Properties.HTMLSFL;
using LanviRa.Resources.Editors;
using LanviRa.Resources.Properties;
using Styles = LanviRa.Utils.Constants.Styles;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.INodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Nodes.Generators;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using LanviRa.Utils.Variables;
using LanviRa.Utils.Constants;
using Artech.Common.Helpers.VisualEditor.K2B;
using Artech.Genexus.Common.Properties.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Collections;
using LanviRa.Editors;
using LanviRa.Extensions.Security;
using LanviRa.Extensions.Security.Settings;
using Genexus.EntityTypes;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework.AttributesConverter;
using LanviRa.Utils.Extensions;
using LanviRa.Attributes.Default;
using LanviRa.Attributes.Default.Sheet;
using KeyDownText = LanviRa.Resources.Properties.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework.Nodes.Behavior;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template here embeds {InternalName}, so each grid node gets its own controls,
	// variables and event names; the event and subroutine names are written as quoted strings, or
	// as control.event references for user control events.
	[ControlDef("SelectColumns", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}")]
	[MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}")]
	[MethodDef("ImportFromCsv", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("OrderByUC", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "Export_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.LiteralText, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[NodeDefinition("Grid", false, @"LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameDescription = "Name", InternalNameVisible = true, ManagesChildrenSet = true, CaptionProperties = "InternalName")]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	public class GridNode : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{

		// The result is the grid HTML, optionally wrapped in a layout table; orders, conditions
		// and maxRows pass straight through to the grid element.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The cast requires the node's part to be a FormDesignerPart; any other part type
			// makes the cast throw before any markup is built.
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder html = new StringBuilder();
			// gridProperties goes to the grid element and columnProperties only to the
			// row-selection column; both stay empty apart from what the branches below add.
			Dictionary<string, Object> gridProperties = new Dictionary<string, Object>(2);
			Dictionary<string, Object> columnProperties = new Dictionary<string, Object>(2);

			// Sortable is decided by precedence: row selection turns it off first, then an
			// order-by user control turns it off, and only otherwise does the SortableGrids
			// setting decide. Row selection also fixes its column at width 20 with no auto-resize.
			if (this.ShouldIncludeRowSelection())
			{
				gridProperties.Add("Sortable", false);
				columnProperties.Add("ColAutoResize", false);
				columnProperties.Add("ColWidth", 20);
			}
			else if (settings.GetUseOrderByUserControlValue())
			{
				gridProperties.Add("Sortable", false);
			}
			else
			{
				gridProperties.Add("Sortable", settings.GetSortableGridsValue());
			}
			// SflRender is set only when a custom render is assigned, using its metadata-qualified
			// external name.
			if (this.CustomRender != null)
			{
				gridProperties.Add("SflRender", BuilderHelper.GetMetadataQualifiedExternalMethodName(this.CustomRender));
			}
			gridProperties.Add("AllowSelection", this.AllowSelection);
			// Multiple-selection drag and drop enables both AllowDrag and AllowDrop whatever the
			// individual AllowDrag and AllowDrop flags say; otherwise each flag adds its own key
			// only when true.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				gridProperties.Add("AllowDrag", true);
				gridProperties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
					gridProperties.Add("AllowDrag", true);
				if (this.AllowDrop)
					gridProperties.Add("AllowDrop", true);
			}
			// An SDT grid needs the collection member it iterates over.
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				gridProperties.Add("SdtColMember", this.GetSDTCollection());
			}
			// ControlBaseTable is added only when a base transaction exists and the grid type is
			// WithBaseTable; other grid types never get it even if BaseTrn is set.
			if (BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
				gridProperties.Add("ControlBaseTable", BaseTrn.ToUDMQualifiedName(this.Part.Model));

			// The wrapper table opened here is closed under the same condition after the grid, so
			// both tests must stay identical or the markup ends up unbalanced.
			if (this.HasMultiRowSelection() || this.ShouldGenerateOrderByUserControl())
			{
				html.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable((string)NodeHelper.GetMetadataControlName(this, "TableGridContainer"), settings.GetGridContainerClassValue()));
				html.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginRow());
				html.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginColumn());
				// The check-all variable takes the first cell, and a new cell is opened so the
				// grid sits beside it rather than in the same cell.
				if (this.HasMultiRowSelection())
				{
					html.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)NodeHelper.GetMetadataVariableName(this, "CheckAll"), settings.GetCheckAllClassValue()));
					html.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndColumn());
					html.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginColumn());
				}
			}

			// The grid element gets its control name from metadata, the grid type as text, the
			// caller's conditions, orders and row limit, a fixed report back-color style, and the
			// property map built above.
			html.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid((string)NodeHelper.GetMetadataControlName(this, "Grid"), this.GetGridType().ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Report, 1, 0, gridProperties));
			// The ItemSelected variable goes in as the first grid column, ahead of every column
			// from GridColumnsNode, and carries the fixed width properties.
			if (this.ShouldIncludeRowSelection())
			{
				html.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable((string)NodeHelper.GetMetadataVariableName(this, "ItemSelected"), string.Empty, string.Empty, true, null, columnProperties));
			}
			// Column markup is delegated to the GridColumnsNode child, which receives the same web
			// form part.
			html.Append(this.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			html.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (this.HasMultiRowSelection() || this.ShouldGenerateOrderByUserControl())
			{
				// The order-by control gets its own cell after the grid cell, so with both
				// features enabled the row holds three cells: check-all, grid and order-by.
				if (this.ShouldGenerateOrderByUserControl())
				{
					html.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndColumn());
					html.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginColumn());
					// The element is written as raw text, and its attributes hold &amp; followed
					// by a variable name, which decodes to & plus the name so each attribute
					// refers to the GridOrders or SelectedOrderBy variable.
					html.Append("<gxK2BOrderBy ControlName =\"" + (string)NodeHelper.GetMetadataControlName(this, "OrderByUC") + "\" GridOrders=\"&amp;" + (string)NodeHelper.GetMetadataVariableName(this, "GridOrders") + "\" SelectedOrderBy=\"&amp;" + (string)NodeHelper.GetMetadataVariableName(this, "SelectedOrderBy") + "\" />");
				}
				// This closes the last open cell, then the row and table opened before the grid.
				html.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndColumn());
				html.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndRow());
				html.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			return html.ToString();
		}
		
		// Both named handlers are bound to events of the extended grid user control
		// (OrderByChanged and ColumnOrderChanged). They return true so their user parameters are
		// kept, and every other method falls back to the base rule.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (((method.Name == "OrderByUCClick") || (method.Name == "ColumnOrderChanged")))
			{
				return true;
			}
			return base.KeepUserParameters(method);
		}

		// The result is HTML for a select-columns image action, or null when runtime column
		// selection is off, when the column selection user control handles it, or when the image
		// is missing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.GetAllowRuntimeColumnSelectionValue() && !this.UsesColumnSelectionUserControl())
			{
				// The image is looked up by its fixed name in the web form's model; the cast
				// yields null when no such object exists, and that case is tested next.
				Jalnora.Genexus.Common.Objects.Image selectColumnsImage = (Jalnora.Genexus.Common.Objects.Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));
				if (selectColumnsImage != null)
				{
					Dictionary<string, Object> imageProperties = new Dictionary<string, Object>();
					// eventGX binds a click on the image to this node's SelectColumns event, whose
					// name is resolved through EventHelper.
					imageProperties["eventGX"] = EventHelper.GetEventName(this, "SelectColumns");
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)NodeHelper.GetMetadataControlName(this, "SelectColumns"), "K2BActionGridImage", new ImageHelper(selectColumnsImage).GetHTML().ToString(), imageProperties);
				}
			}
			return null;
		}
	}
}
