/*
 * Describes a grid node for a generated web panel and writes the grid's web form markup. The class
 * attributes declare the grid's background variables, controls and events. The property overrides
 * decide which properties the editor shows and what their defaults are. GridWebForm collects grid
 * properties into a dictionary, opens an optional container table for a check-all cell and an
 * order-by control, emits the grid with an optional selection column followed by the columns from
 * the GridColumnsNode child, and then closes the table. Several members read settings from that
 * GridColumnsNode child.
 */
using System;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Outline;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebComponent;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.UDM.Properties;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Outline.KnowledgeBase;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.UDM;
using Artech.Genexus.Common.UDM.Factories;
using Artech.Genexus.Common.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Resources = Artech.Genexus.Common.Resources;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.PropertyEditor;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.UDMAdapters;
using Artech.Genexus.Common.UDM.Businesspart;
using System.Linq;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template embeds {InternalName}, so every generated variable, control and event
	// name is specific to this grid's internal name, for example GridOrders_{InternalName} or
	// 'Export_{InternalName}'.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.InBackground, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.InBackground, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.InBackground, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.InBackground, ControlVisibilityType_Enum.InBackground, "ColumnFilterSections_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InBackground, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.InBackground, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InBackground, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InBackground, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InBackground, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.InBackground, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.InBackground, ControlVisibilityType_Enum.InBackground, "Export_{InternalName}")]
	[MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.InBackground, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Developer, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Native, MethodVisibilityType_Enum.InBackground, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Native, MethodVisibilityType_Enum.InBackground, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Native, MethodVisibilityType_Enum.InBackground, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.InBackground, ControlVisibilityType_Enum.InBackground, "OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.InBackground, ControlVisibilityType_Enum.InBackground, "GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.InBackground, ControlVisibilityType_Enum.InBackground, "GridFiltersUC_{InternalName}")]
	[MethodDef("ExportEvent", MethodType_Enum.Native, MethodVisibilityType_Enum.InBackground, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Native, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.InBackground, ControlVisibilityType_Enum.InBackground, "SELDAZOSelectColumns{InternalName}")]
	public class GridNode: BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject {
		// Returns false when the node has no GridColumnsNode child; otherwise it returns that
		// child's AllowRuntimeColumnSelection flag. The column-selection image methods below
		// depend on this value.
		public bool GetAllowRuntimeColumnSelectionValue()
		{
			if (this.GetChildByType<GridColumnsNode>() == null)
			{
				return false;
			}
			return this.GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
		}
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{
				// The null-conditional operator yields null instead of throwing when there is no
				// GridColumnsNode child.
				return this.GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
			}
		}
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "CustomRender":
					// CustomRender is shown only when the object class is Attribute and the
					// grandparent node is a WebFormNode; other ancestors hide it.
					return this.ObjClass == Jalnora.Genexus.Common.ObjClass.Attribute && (this.Parent.Parent as WebFormNode) != null;
				case "GenerateOnLineActivateEvent":
					// Visibility follows the AllowSelection value in the supplied property bag, so
					// it tracks the value being edited in that bag.
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
				case "Export":
					return this.IsExportSupported();
				case "ExportLayout":
				case "GeneratedExportObjectName":
				case "ExportCondition":
					// These three export properties share one condition, so they appear and
					// disappear together.
					return this.ShouldGenerateExport();
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		// Returning true means this method supplied the default itself; cases it does not handle
		// fall through to the base implementation.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ExportLayout":
					value = null;
					// When there is no LayoutPart, ExportLayout still reports a handled default,
					// with the value null.
					if (this.LayoutPart != null)
					{
						value = new KBObjectReference(this.LayoutPart);
					}
					return true;
				case "GeneratedExportObjectName":
					{
						string objName = this.Name;
						// The default name is the generator metadata's content string for the
						// "<ObjectName>" key, built from this node's Name. The cast throws if the
						// model's GeneratorMDD is not a GeneratorMDDEx.
						value = ((Middleware.GeneratorMDDEx)this.Model.GeneratorMDD).GetContentString("<ObjectName>", objName);
						return true;
					}
			}
			value = null;
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		// Builds a summary node that renders as a grid. It adds one field per grid item, in
		// GridItems order, and each field is bound to that item's BackingField. For a grid named
		// Orders, the summary node is named Orders_SelectionSummary.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)this.Part);
			selSummaryNode.Name = this.Name + "_SelectionSummary";
			selSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode selSummaryFieldNode = new SelectionSummaryFieldNode(selSummaryNode, (FormDesignerPart)this.Part);
				selSummaryFieldNode.Field = gridItem.BackingField;
				selSummaryNode.Items.Add(selSummaryFieldNode);
			}
			return selSummaryNode;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// A nested grid never needs a grid key, whatever actions its columns have.
				if (IsNestedGrid) return false;
				// A key is needed when any Action element under the columns node has Confirm set
				// to "Conditional" (found by XPath), or when new row selection is generated.
				return this.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count > 0 || ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			WebFormNode webFormNode = this.Parent.Parent as WebFormNode;
			// This case suppresses check-all: a grid with a base table, inside a web form with
			// only one table transaction and a NavBar caption, that pages one page at a time.
			if (this.GridType == Nodes.BaseGridNode.GridType_Enum.WithBaseTable && webFormNode != null && webFormNode.IsOnlyOneTableTransaction() && webFormNode.BuilderCaptionType == PanelCaptionType_Enum.NavBar && ((PagingMode)(int)this.GetProperty(Properties.PAGINGMODE)) == PagingMode.OnePageAtATime)
				return false;
			bool hasPage;
			bool hasMultipleSelection;
			bool hasLastsPage;
			// Only the multiple-selection and last-page flags are used here; hasPage is ignored.
			this.HasMultirrow(out hasPage, out hasMultipleSelection, out hasLastsPage);
			if (hasMultipleSelection || hasLastsPage)
				return this.GetPagingMode() == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PagingMode.OnePageAtATime;
			return false;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				// When business analysis views are not supported for this grid,
				// BusinessAnalysisViewNode is filtered out of the child types the base allows.
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// An empty string, not null, means there is no column-selection image. This is also
			// returned when the SELDAZOSelectColumn image is not in the knowledge base.
			if (!this.GetAllowRuntimeColumnSelectionValue())
			{
				return string.Empty;
			}
			Image condImage = (Image)webFormPart.KnowledgeBase.DesignModel.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
			if (condImage == null)
			{
				return string.Empty;
			}
			// The image takes its control name and event from the SelectColumns entries and its
			// width from the knowledge base image.
			return WebLayoutHelper.Image(this.GetObjectName("SelectColumns"), "SELDAZOActionGridImage", condImage.Width.ToString(), this.GetObjectEvent("SelectColumns"));
		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();
			// Both dictionaries start with a capacity of 2 but can grow. dictGridProps configures
			// the grid, and parameters only configures the row-selection variable column.
			Dictionary<string, object> dictGridProps = new Dictionary<string, object>(2);
			Dictionary<string, object> parameters = new Dictionary<string, object>(2);
			// Precedence for Sortable: row selection turns it off first, then DisableGridSorting,
			// and only otherwise does the GridSortable setting apply. Row selection also fixes the
			// selection column at width 20 with no auto-resize.
			if (ShouldIncludeRowSelection())
			{
				dictGridProps.Add("Sortable", false);
				parameters.Add("ColAutoResize", false);
				parameters.Add("ColWidth", 20);
			}
			else if (settings.DisableGridSorting)
				dictGridProps.Add("Sortable", false);
			else
				dictGridProps.Add("Sortable", settings.GridSortable);
			if (CustomRender != null)
				dictGridProps.Add("SflRender", CustomRender.Name);
			dictGridProps.Add("AllowSelection", AllowSelection);
			// Multiple-selection drag and drop forces both AllowDrag and AllowDrop; otherwise each
			// one is added only if its own flag is set.
			if (HasMultipleSelectionDragAndDrop())
			{
				dictGridProps.Add("AllowDrag", true);
				dictGridProps.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					dictGridProps.Add("AllowDrag", true);
				if (AllowDrop)
					dictGridProps.Add("AllowDrop", true);
			}
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
				dictGridProps.Add("SdtColMember", GetSDTCollection());
			// ControlBaseTable is set only for grids with a base table that also have a BaseTrn.
			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				dictGridProps.Add("ControlBaseTable", BaseTrn.GetTrnConditionTable((GenexusModel)this.Model));
			// This condition must match the one before the closing tags below. The container table
			// opened here is closed by EndTable there, and changing only one of them would leave
			// unbalanced markup.
			if (this.ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				sb.Append(WebLayoutHelper.TableGridContainer(this.GetObjectName("TableGridContainer"), settings.GridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());
				// With check-all enabled, the first cell holds the check-all markup and a new cell
				// is opened for the grid. With both features enabled the row reads: check-all
				// cell, grid cell, order-by cell.
				if (this.ShouldGenerateNewCheckAll())
				{
					sb.Append(WebLayoutHelper.EndRecordLoop((string)this.GetVariableName("CheckAll"), settings.ClearCheckAllCode));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}
			// Opens the grid using its object name, its count rendered as a string, the passed
			// conditions, orders and maxRows, and the collected property dictionary.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetObjectName("Grid"), GetGridCount().ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Report, 1, 0, dictGridProps));
			// The ItemSelected variable is appended before the GridColumnsNode columns, so it
			// becomes the grid's first column.
			if (ShouldIncludeRowSelection())
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, parameters));
			sb.Append(this.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());
			if (this.ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					// The attribute values use &amp; because the markup is XML; the escape decodes
					// to the & that prefixes variable names, binding the control to the GridOrders
					// and SelectedOrderBy variables.
					sb.Append("<gxSELDAZOOrderBy ControlName =\"" + this.GetObjectName("OrderByUC") + "\" " +
									 "GridOrders=\"&amp;" + this.GetVariableName("GridOrders") + "\" " +
									 "SelectedOrderBy=\"&amp;" + this.GetVariableName("SelectedOrderBy") + "\" />");
				}
				// This closes whichever cell is still open: the grid cell or the order-by cell.
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.EndRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// Only OrderByUCClick always keeps the user's parameters; every other method defers to
			// the base rule.
			if (MethodDef.GetMethodName(method) == "OrderByUCClick")
				return true;
			return base.KeepUserParameters(method);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// The column-selection image is left out (null) when the control is hidden or when the
			// SELDAZOSelectColumn image is not in the knowledge base. Unlike the web-form
			// version, this one passes the event as an eventGX attribute.
			if (this.GetAllowRuntimeColumnSelectionValue())
			{
				if (this.ControlHidden == true)
				{
					return null;
				}
				Image condImage = (Image)webFormPart.KnowledgeBase.DesignModel.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (condImage == null)
				{
					return null;
				}
				// Here the event goes in the eventGX entry of an attribute map, which is the only
				// attribute passed.
				Dictionary<string, object> mapAttributes = new Dictionary<string, object>();
				mapAttributes["eventGX"] = this.GetObjectEvent("SelectColumns");
				return WebLayoutHelper.Image(this.GetObjectName("SelectColumns"), "SELDAZOActionGridImage", condImage.Width.ToString(), mapAttributes);
			}
			return null;
		}
	}
}
