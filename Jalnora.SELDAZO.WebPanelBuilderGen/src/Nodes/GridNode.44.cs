/*
 * Defines the designer node for a grid and produces its generated web form markup. The attributes
 * reserve hidden variables, controls and events, each with a name template containing
 * {InternalName}. The methods decide which designer properties are visible and what their defaults
 * are, build a selection summary from the grid items, and produce the grid markup. That markup
 * optionally wraps the grid in a one-row table with a check-all cell before it and an order-by
 * user control after it. Several decisions depend on whether the form's root node is a WebFormNode
 * and on whether the grid is nested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each attribute is the key later passed to GetVariableName,
	// GetControlName or GetEventName, such as "GridOrders", "OrderByUC" or "SelectColumns".
	// "SelectColumns" appears both as a method and as a control, so the same key resolves by kind.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Hidden, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Hidden, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Hidden, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Hidden, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "SELDAZOSelectColumns{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Yields null, not an exception, when the grid has no GridColumnsNode child.
		public ConditionalThemeClasses ConditionalRowClasses { get => GetChildByType<GridColumnsNode>()?.ConditionalRowClasses; }

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// The three export detail properties share one rule, so they appear only when an
				// export is actually to be generated.
				case "GeneratedExportObjectName":
				case "ExportLayout":
				case "ExportCondition":
					return ShouldGenerateExport();
				case "Export":
					return IsExportSupported();
				case "GenerateOnLineActivateEvent":
					// Reads AllowSelection from the property bag being edited rather than from
					// this node, so visibility follows the value currently in the bag.
					return propertyBag.GetPropertyValue<bool>("AllowSelection");

				case "CustomRender":
					// CustomRender is offered only when the form's root is a web form; any other
					// root hides it.
					WebFormNode webForm = this.FormDesignerPart.RootNode as WebFormNode;
					return webForm != null;

				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ExportLayout":
					// Returns true even when no export object resolves, so the default for
					// ExportLayout is then a handled null.
					if (ResolveExportObject() != null)
						value = new KBObjectReference((KBObject)ResolveExportObject());
					return true;
				case "GeneratedExportObjectName":
					// For example, object "Customers" with internal name "Grid1" gives
					// "CustomersGrid1", which replaces every "<ObjectName>" in the template.
					string objName = this.KBObject.Name + this.InternalName;
					value = GetExportObjectNameTemplate().Replace("<ObjectName>", objName);
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, this.FormDesignerPart);
			summaryNode.InternalName = this.InternalName + "_SelectionSummary";
			// The summary node is registered with the part before its field children are added.
			this.FormDesignerPart.AddNode(summaryNode);
			summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// One summary field is created per grid item, in GridItems order, named after the
			// item.
			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode node = new SelectionSummaryFieldNode(summaryNode, this.FormDesignerPart);
				node.FieldName = gridItem.Name;
				summaryNode.Children.Add(node);
			}

			return summaryNode;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never require a generated key, whatever their actions or selection
				// settings.
				if (this.IsNestedGrid) return false;
				
				// The XPath looks anywhere below the columns node for an Action whose Confirm
				// attribute is "Conditional". Any single match is enough to require the key.
				return GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0 
					|| ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			if (!(this.FormDesignerPart.RootNode is WebFormNode)) return false;
			bool isCheckAll, isCheckAllAuxRight, isCheckAllPaging;
			HasMultirrow(out isCheckAll, out isCheckAllAuxRight, out isCheckAllPaging);
			// A plain check-all alone gives false; the new check-all needs the aux-right or paging
			// variant together with one-page-at-a-time paging.
			return (isCheckAllAuxRight || isCheckAllPaging)
				? GetPagingMode() == PagingMode.OnePageAtATime
				: false;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Unsupported business-analysis views are filtered out of the inherited child types
			// instead of being rejected later.
			if (!BusinessAnalysisViewNode.IsSupported(this))
				return base.GetSupportChildsTypes().Where(c => typeof(BusinessAnalysisViewNode) != c);

			return base.GetSupportChildsTypes();
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// Returns an empty string, not null, when runtime column selection is off.
			if (!GetAllowRuntimeColumnSelectionValue())
				return string.Empty;
			Image icon = Image.Get(this.FormDesignerPart.Model, @"SELDAZOSelectColumn");
			return WebForm.ImageControl(GetControlName("SelectColumns"), "SELDAZOActionGridImage", icon.ID.ToString(), GetEventName("SelectColumns"));
		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder output = new StringBuilder();

			// additionalProperties go onto the grid element itself, while renderAttributes apply
			// only to the ItemSelected selection column.
			Dictionary<string, Object> additionalProperties = new Dictionary<string, object>(2);
			Dictionary<string, Object> renderAttributes = new Dictionary<string, Object>(2);

			// Row selection takes precedence: sorting is always off, and the selection column is
			// fixed at width 20 with no auto-resize. Otherwise DisableGridSorting overrides the
			// GridSortable setting.
			if (this.ShouldIncludeRowSelection())
			{
				additionalProperties.Add("Sortable", false);
				renderAttributes.Add("ColAutoResize", false);
				renderAttributes.Add("ColWidth", 20);
			}
			else if (settings.DisableGridSorting)
				additionalProperties.Add("Sortable", false);
			else
				additionalProperties.Add("Sortable", settings.GridSortable);

			if (CustomRender != null)
				additionalProperties.Add("SflRender", CustomRender.ToString());

			additionalProperties.Add("AllowSelection", this.AllowSelection);

			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop regardless of
			// the node's own AllowDrag and AllowDrop values.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				additionalProperties.Add("AllowDrag", true);
				additionalProperties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					additionalProperties.Add("AllowDrag", true);

				if (AllowDrop)
					additionalProperties.Add("AllowDrop", true);
			}

			if (this.GridType == GridType_Enum.SDTGrid)
				additionalProperties.Add("SdtColMember", this.GetSDTCollection());

			// The base table is passed only for grids that have one; SDT grids get their
			// collection member instead.
			if ((this.BaseTrn != null) && (this.GridType == GridType_Enum.WithBaseTable))
				additionalProperties.Add("ControlBaseTable", this.BaseTrn.ToWebFormParameter(this.FormDesignerPart.Model));

			// The wrapping table is opened only when there is a check-all or an order-by control.
			// The grid then lands in the cell opened here, or in the second cell when a check-all
			// cell comes first.
			if (this.ShouldGenerateCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				output.Append(WebForm.BeginTable(this.GetControlName("TableGridContainer"), settings.GridContainerTableClass));
				output.Append(WebForm.BeginRow());
				output.Append(WebForm.BeginCell());

				if (this.ShouldGenerateCheckAll())
				{
					output.Append(WebForm.Variable(this.GetVariableName("CheckAll"), settings.CheckAllClass));
					output.Append(WebForm.EndCell());
					output.Append(WebForm.BeginCell());
				}
			}

			output.Append(WebForm.BeginGrid(this.GetControlName("Grid"),
													this.GridId.ToString(),
													conditions, orders, maxRows,
													HTMLSFL.BackColorStyle_Enum.Report, 1, 0,
													additionalProperties));

			// Emitted before the column markup, so the selection checkbox becomes the first grid
			// column.
			if (this.ShouldIncludeRowSelection())
				output.Append(WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, renderAttributes));

			output.Append(base.GetChildByType<GridColumnsNode>().GenerateWebForm(webFormPart));
			output.Append(WebForm.EndGrid());

			// This condition must match the one that opened the table, or the cell, row and table
			// tags would be unbalanced.
			if (this.ShouldGenerateCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				// The order-by control gets its own cell after the grid. Its attributes bind to
				// the hidden GridOrders and SelectedOrderBy variables declared in the attributes.
				if (this.ShouldGenerateOrderByUserControl())
				{
					output.Append(WebForm.EndCell());
					output.Append(WebForm.BeginCell());
					// The "&amp;" prefix is the escaped "&" that marks a variable reference inside
					// an attribute. For example, GridOrders refers to the grid's
					// GridOrders_{InternalName} variable.
					output.Append("<gxSELDAZOOrderBy ControlName =\"")
									.Append(this.GetControlName("OrderByUC"))
									.Append("\" GridOrders=\"&amp;").Append(this.GetVariableName("GridOrders"))
									.Append("\" SelectedOrderBy=\"&amp;").Append(this.GetVariableName("SelectedOrderBy"))
									.Append("\" />");
				}

				output.Append(WebForm.EndCell());
				output.Append(WebForm.EndRow());
				output.Append(WebForm.EndTable());
			}

			return output.ToString();
		}

		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// The order-by change event keeps the parameters the user gave it; every other method
			// follows the base rule.
			if (method.Name == "OrderByUCClick") return true;
			
			return base.KeepUserParameters(method);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Unlike the web form variant, this returns null, and it also returns null for nested
			// grids and when the image object cannot be found.
			if (!GetAllowRuntimeColumnSelectionValue())
				return null;

			if (this.IsNestedGrid)
				return null;

			// Looks the image up by qualified name in the part's model, so a missing image gives
			// null instead of failing.
			Image icon = (Image)Jalnora.Architecture.Common.Objects.KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName(@"SELDAZOSelectColumn"));
			if (icon == null)
				return null;

			Dictionary<String, object> additionalProperties = new Dictionary<string, object>();
			// The "eventGX" property wires a click on the image to the hidden SelectColumns event.
			additionalProperties["eventGX"] = GetEventName("SelectColumns");
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlName("SelectColumns"), "SELDAZOActionGridImage", icon.ID.ToString(), additionalProperties);
		}
	}
}
