/*
 * Designer node for a web panel grid. Its attributes declare the controls, variables and events to
 * be generated for each grid, with names built from templates that carry an {InternalName}
 * placeholder. The node decides which properties the property editor shows and what their default
 * values are. It builds a selection summary node from its grid items and writes the grid's web
 * form markup, wrapping the grid in a container table when a check-all variable or an order-by
 * control is needed. The select-columns image markup is produced in two forms, one for the regular
 * layout and one for the abstract layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template here contains {InternalName}, so each grid in a panel gets its own set
	// of names.
	[ControlDef("GridFiltersUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ViewAndNavigation, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ViewAndNavigation, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ViewAndNavigation, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.ViewAndNavigation, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ViewAndNavigation, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.ViewAndNavigation, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ViewAndNavigation, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ViewAndNavigation, @"'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Display, @"'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ViewAndNavigation, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ViewAndNavigation, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ViewAndNavigation, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ViewAndNavigation, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ViewAndNavigation, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ViewAndNavigation, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ViewAndNavigation, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ViewAndNavigation, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.ViewAndNavigation, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ViewAndNavigation, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ViewAndNavigation, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ViewAndNavigation, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Properties that depend on other state are shown only when that state allows them.
			// GenerateOnLineActivateEvent follows the AllowSelection value in the bag being
			// edited. CustomRender appears only when the root web form has an abstract layout. The
			// export settings appear only when export will be generated. Every other name goes to
			// the base class.
			switch (propertyName)
			{
				case "GenerateOnLineActivateEvent":
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
				case "CustomRender":
					return WebFormNode.GetAbstractLayout(this.Part.RootNode as WebFormNode) != null;
				case "Export":
					return IsExportSupported();
				case "GeneratedExportObjectName":
				case "ExportLayout":
				case "ExportCondition":
					return ShouldGenerateExport();
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true for the three property names handled here, with value set. For any
			// other name, both the result and the value come from the base class.
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					value = WebPanelDesignerSettings.GetDefaultSettings(this.Part.Model).SupportsRuntimeColumnSelection;
					break;

				case "ExportLayout":
					value = null;
					// The default stays null when no export layout exists. Otherwise it becomes a
					// reference to that layout object.
					if (GetDefaultExportLayout() != null)
					{
						value = new KBObjectReference((KBObject)GetDefaultExportLayout());
					}
					break;

				case "GeneratedExportObjectName":
					// The object name and the node name are joined with no separator, so an object
					// "Customers" with grid "Grid1" gives "CustomersGrid1". That text then
					// replaces "<ObjectName>" in the resource template.
					string generatedObjectName = this.KBObject.Name + this.Name;
					value = Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.ObjectName.Replace("<ObjectName>", generatedObjectName);
					break;

				default:
					value = null;
					return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The summary node is added to the part before its field children are created. Its
			// grid is named after this node, so grid "Grid1" produces "Grid1_SelectionSummary".
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)this.Part);
			selectionSummaryNode.Grid = this.Name + "_SelectionSummary";
			this.Part.Add(selectionSummaryNode);
			selectionSummaryNode.Render = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			// One summary field is created for each grid item, and it points at the same data item
			// as that grid item.
			foreach (IGridItem gridField in this.GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, (FormDesignerPart)this.Part);
				selectionSummaryFieldNode.Field = gridField.GetReference<IDataItem>();
				selectionSummaryNode.Nodes.Add(selectionSummaryFieldNode);
			}
			return selectionSummaryNode;
		}

		internal override bool NeedGenerateGridKey 
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				// A nested grid never generates a grid key, whatever its columns contain.
				if (this.IsNestedGrid)
					return false;
				
				// A key is needed when any Action anywhere under the columns node has Confirm set
				// to "Conditional", or when new row selection is generated.
				return base.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0 || ShouldGenerateNewRowSelection();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			// The new check-all is generated only for layouts that are not abstract. In that case
			// the result comes from the second or third flag reported by HasMultirrow.
			if (!WebFormNode.IsAbstractLayout(this.Part.RootNode as WebFormNode))
			{
				bool flag1, flag2, flag3;
				this.HasMultirrow(out flag1, out flag2, out flag3);
				return flag2 | flag3;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// BusinessAnalysisViewNode is removed from the allowed child types when this grid
			// cannot support it. All other child types are left as the base class lists them.
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// With runtime column selection turned off, no select-columns markup is written.
			if (!this.AllowRuntimeColumnSelection)
			{
				return string.Empty;
			}
			// When the "SELDAZOSelectColumn" image is missing from the model, no markup is written,
			// as in the abstract-layout version below.
			Image image = (Image)Image.Get(this.Part.Model, "SELDAZOSelectColumn");
			if (image == null)
			{
				return string.Empty;
			}
			// The image uses the conditional SelectColumns control name and is bound to the
			// SelectColumns event by its method name.
			return WebLayoutHelper.Image(this.GetConditionalControlName("SelectColumns"), "SELDAZOActionGridImage", image.Reference.ToString(), this.GetConditionalMethodName("SelectColumns"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The designer settings control sorting and the container and check-all CSS classes.
			// The two dictionaries gather properties for the grid tag and for the ItemSelected
			// column.
			WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> htmlDspProperties = new Dictionary<string, object>(2);
			Dictionary<string, object> itemSelectedProperties = new Dictionary<string, object>(2);

			#region Row selection
			// Row selection takes precedence: sorting is turned off and the selection column gets
			// a fixed width of 20 with auto-resize off. Without row selection, DisableGridOrdering
			// turns sorting off; otherwise GridSortable decides.
			if (ShouldIncludeRowSelection())
			{
				htmlDspProperties.Add("Sortable", false);
				itemSelectedProperties.Add("ColAutoResize", false);
				itemSelectedProperties.Add("ColWidth", 20);
			}
			else if (webPanelSettings.DisableGridOrdering)
			{
				htmlDspProperties.Add("Sortable", false);
			}
			else
			{
				htmlDspProperties.Add("Sortable", webPanelSettings.GridSortable);
			}
			#endregion

			// A custom render object is applied to the grid as an absolute link in SflRender.
			if (CustomRender != null)
				htmlDspProperties.Add("SflRender", WebLayoutHelper.GetAbsoluteObjectLink(this.CustomRender));

			htmlDspProperties.Add("AllowSelection", AllowSelection);
			// Multiple-selection drag and drop sets both AllowDrag and AllowDrop, whatever the
			// node's own AllowDrag and AllowDrop values are.
			if (HasMultipleSelectionDragAndDrop())
			{
				htmlDspProperties.Add("AllowDrag", true);
				htmlDspProperties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					htmlDspProperties.Add("AllowDrag", true);
				if (AllowDrop)
					htmlDspProperties.Add("AllowDrop", true);
			}

			// An SDT grid must be told which collection member supplies its rows.
			if (GridType == GridType_Enum.SDTGrid)
			{
				htmlDspProperties.Add("SdtColMember", GetSDTCollection());
			}

#pragma warning disable
			// The base table reference is added only for grids of type WithBaseTable that have a
			// base transaction.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				htmlDspProperties.Add("ControlBaseTable", BaseTrn.GetReference(Part.Model));
			}
#pragma warning restore

			#region Grid container and check all
			// The container table opens on the same condition that closes it further down. Both
			// checks must agree, or the markup will have an open table that is never closed, or a
			// close with no open. When check-all is present, its variable fills the first cell and
			// the grid starts in the next one.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine(WebLayoutHelper.BeginTable((string)this.GetConditionalControlName("TableGridContainer"), webPanelSettings.GridContainerClass));
				sb.AppendLine(WebLayoutHelper.BeginRow());
				sb.AppendLine(WebLayoutHelper.BeginCell());
				if (ShouldGenerateNewCheckAll())
				{
					sb.AppendLine(WebLayoutHelper.Variable((string)this.GetConditionalVariableName("CheckAll"), webPanelSettings.CheckAllClass));
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());
				}
			}
			#endregion

			#region Grid and columns
			// The grid is written with the orders, conditions and row limit passed in, a Uniform
			// back color style, and the sortable, render, selection, drag-and-drop and base table
			// properties gathered above.
			sb.AppendLine(WebForm.BeginGrid((string)this.GetConditionalControlName("Grid"), this.GridType.ToString(), conditions, orders, new Nullable<int>(maxRows), new Nullable<Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum>(Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform), new Nullable<int>(1), new Nullable<int>(0), htmlDspProperties));
			// The ItemSelected variable is written before the columns node markup, so it becomes
			// the grid's first column. It uses the fixed width set in the row selection step.
			if (ShouldIncludeRowSelection())
			{
				sb.AppendLine(WebForm.GridVariable((string)this.GetConditionalVariableName("ItemSelected"), string.Empty, string.Empty, new Nullable<bool>(true), null, itemSelectedProperties));
			}
			sb.AppendLine(base.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			sb.AppendLine(WebForm.EndGrid());
			#endregion

			#region Order By Render and container end
			// The order-by control sits in its own cell after the grid. Whichever branch opened
			// the container, the last cell, the row and the table are closed here.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.AppendLine(WebLayoutHelper.EndCell());
					sb.AppendLine(WebLayoutHelper.BeginCell());
					// The "&amp;" is an escaped "&" inside the attribute, so the control is bound
					// to the GridOrders and SelectedOrderBy variables rather than to literal text.
					sb.AppendLine(string.Concat(new string[] { "<gxSELDAZOOrderBy ControlName =\"", (string)this.GetConditionalControlName("OrderByUC"), "\" GridOrders=\"&amp;", (string)this.GetConditionalVariableName("GridOrders"), "\" SelectedOrderBy=\"&amp;", (string)this.GetConditionalVariableName("SelectedOrderBy"), "\" />" }));
				}
				sb.AppendLine(WebLayoutHelper.EndCell());
				sb.AppendLine(WebLayoutHelper.EndRow());
				sb.AppendLine(WebLayoutHelper.EndTable());
			}
			#endregion

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// OrderByUCClick keeps the parameters the user wrote. The base class decides for every
			// other method.
			switch (method.InternalName)
			{
				case "OrderByUCClick":
					return true;
			}
			return base.KeepUserParameters(method);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Unlike the regular layout version, this version also skips nested grids. It returns
			// null rather than an empty string when no markup is produced.
			if (this.AllowRuntimeColumnSelection && !this.IsNestedGrid)
			{
				// Here the image is found through the web form part's model objects as an Image
				// named "SELDAZOSelectColumn".
				Image image = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (image != null)
				{
					Dictionary<string, object> htmlDspProperties = new Dictionary<string, object>();
					// In the abstract layout, the event is bound through an "eventGX" entry in the
					// properties dictionary instead of a method name argument.
					htmlDspProperties["eventGX"] = this.GetConditionalMethodName("SelectColumns");
					return WebLayoutHelper.Image(this.GetConditionalControlName("SelectColumns"), "SELDAZOActionGridImage", image.Reference.ToString(), htmlDspProperties);
				}
			}
			return null;
		}
	}
}
