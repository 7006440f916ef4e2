/*
 * Builds the designer behavior and web form markup for a grid node: the class attributes declare
 * the variables, controls and events the grid adds, each named from a template filled with the
 * node's InternalName. Property visibility and default values depend on selection, export and
 * custom render settings. GridWebForm assembles the grid markup from designer settings and node
 * flags, optionally wrapping it in a table that also holds a check-all variable and an order-by
 * control. Runtime column selection, the grid key and the column markup all read the node's
 * GridColumnsNode child.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UI.Design;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.SmartDevices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//General Grid Node
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Web, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Web, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Web, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Div, ControlVisibilityType_Enum.Web, "ColumnFilterSections_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Web, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Web, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Web, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Web, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Web, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Web, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Div, ControlVisibilityType_Enum.Web, "Export_{InternalName}")]
	[MethodDef("HideShowColumns", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Web, "'E_HideShowColumns({InternalName})'")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserInit, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Web, "{InternalName}.OnLineActivate")]
	[MethodDef("SelectColumns", MethodType_Enum.None, MethodVisibilityType_Enum.Web, "'E_SelectColumns({InternalName})'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.None, MethodVisibilityType_Enum.Web, "OrderByUC_{InternalName}.OrderByChanged")]
	[ControlDef("OrderByUC", ControlType_Enum.Div, ControlVisibilityType_Enum.Web, "OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.Div, ControlVisibilityType_Enum.Web, "GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Div, ControlVisibilityType_Enum.Web, "GridFiltersUC_{InternalName}")]
	[MethodDef("ExportEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Web, "'Export_{InternalName}'")]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.None, MethodVisibilityType_Enum.WebThemeClassExportSanDiego, "'ToggleContentView_{InternalName}'")]
	[ControlDef("SelectColumns", ControlType_Enum.Div, ControlVisibilityType_Enum.Web, "SELDAZOSelectColumns{InternalName}")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{

		public bool GetAllowRuntimeColumnSelectionValue()
		{
			// Without a GridColumnsNode child, runtime column selection counts as off, so both
			// column-selection form builders below emit nothing.
			GridColumnsNode node = GetChildByType<GridColumnsNode>();
			if (node == null)
			{
				return false;
			}
			return node.AllowRuntimeColumnSelection;
		}

		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
		{
			get
			{

				// The null-conditional yields null when the grid has no GridColumnsNode child.
				return GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
			}
		}

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenerateOnLineActivateEvent":
					// The OnLineActivate option is shown only while AllowSelection is true in the
					// same property bag.
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
				case "CustomRender":
					return (ParentPart.RootNode as WebFormNode).SupportsCustomRender;

				case "Export":
					return IsExportSupported();

				case "GeneratedExportObjectName":
				case "ExportCondition":
				case "ExportLayout":
					// The export name, condition and layout appear only when an export will
					// actually be generated, not merely when export is supported.
					return ShouldGenerateExport();

				default:
					return base.IsVisibleProperty(propertyName, propertyBag);

			}
		}

		// Returns true for the two names handled here, with value set, and leaves every other name
		// to the base class.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{

				case "GeneratedExportObjectName":
					{
						// For a KB object named "Customers" and a node named "Grid1", objectName
						// is "CustomersGrid1", which replaces the "<ObjectName>" marker in the
						// resource text.
						string objectName = KBObject.Name + Name;
						value = Jalnora.SELDAZO.Common.Resources.DoNotModify.Replace("<ObjectName>", objectName);
						break;
					}

				case "ExportLayout":
					{
						// When no default export layout exists, the value stays null and the
						// method still returns true, so the reported default is null.
						value = null;
						if (ExportLayoutHelper.DefaultExportLayout != null)
						{
							value = new KBObjectReference((KBObject)ExportLayoutHelper.DefaultExportLayout);
						}
						break;
					}

				default:
					return base.GetDefaultValue(propertyName, properties, out value);

			}
			return true;
		}

		// Builds the summary as a sibling variable named after the grid plus "_SelectionSummary",
		// rendered as a grid, with one field per grid item in GridItems order, each labeled with
		// the item's Description.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary;
			selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)ParentPart);
			selectionSummary.Name = Name + "_SelectionSummary";
			((FormDesignerPart)ParentPart).AddVariable(selectionSummary);
			selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem item in GridItems)
			{
				SelectionSummaryFieldNode node;
				node = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart)ParentPart);
				node.SummaryLabel = item.Description;
				((BaseCollection<BaseDesignerNode>)selectionSummary.Children).Add((BaseDesignerNode)node);
			}
			return selectionSummary;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never get a grid key.
				if (IsNestedGrid)
					return false;

				// A key is needed when any Action under the columns has Confirm set to
				// "Conditional", or when the new row selection is generated.
				return GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0 || ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			// Smart device forms never get the new check-all.
			if ((ParentPart.RootNode as WebFormNode).IsSmartDevice)
			{
				return false;
			}
			bool multipleSelectionDragAndDrop;
			bool multipleSelection;
			bool checkAll;
			HasMultirrow(out multipleSelectionDragAndDrop, out multipleSelection, out checkAll);
			if (multipleSelection || checkAll)
			{
				//Only generate if it is paging One at a time
				return GetPagingMode() == PagingMode.OnePageAtATime;
			}
			return false;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Removes BusinessAnalysisViewNode from the allowed child types when it is not
			// supported for this grid.
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
			return base.GetSupportChildsTypes();
		}

		protected override string getRuntimeColumnSelectionWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (!GetAllowRuntimeColumnSelectionValue())
			{
				// An empty string means no column selection image is placed in the form.
				return string.Empty;
			}
			Jalnora.Genexus.Common.Objects.Image buttonImage = (Jalnora.Genexus.Common.Objects.Image)ParentPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
			// The image control is named from the SelectColumns control template and fires the
			// SelectColumns method.
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlName("SelectColumns"), "SELDAZOActionGridImage", buttonImage.ImageURL.ToString(), GetMethodName("SelectColumns"));
		}

		protected override string GridWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)ParentPart).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder buffer = new StringBuilder();
			Dictionary<string, object> options = new Dictionary<string, object>(2);
			Dictionary<string, object> columnsOptions = new Dictionary<string, object>(2);
			// Sorting precedence: row selection forces it off, then DisableGridSorting forces it
			// off, otherwise the settings' Sortable value is used.
			if (ShouldIncludeRowSelection())
			{
				options.Add("Sortable", false);
				// columnsOptions applies only to the ItemSelected selection column added after
				// BeginGrid, giving it a fixed width of 20 without auto resize.
				columnsOptions.Add("ColAutoResize", false);
				columnsOptions.Add("ColWidth", 20);
			}
			else if (settings.DisableGridSorting)
			{
				options.Add("Sortable", false);
			}
			else
			{
				options.Add("Sortable", settings.Sortable);
			}
			if ((object)CustomRender != null)
			{
				// CustomRender is passed as its string form under SflRender.
				options.Add("SflRender", CustomRender.ToString());
			}
			options.Add("AllowSelection", AllowSelection);
			// Drag-and-drop multiple selection turns on both drag and drop regardless of the
			// node's own AllowDrag and AllowDrop flags; the branches are exclusive, so each key is
			// added at most once.
			if (HasMultipleSelectionDragAndDrop())
			{
				options.Add("AllowDrag", true);
				options.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					options.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					options.Add("AllowDrop", true);
				}
			}
			// SDT grids bind to their collection member, while base-table grids receive the base
			// transaction's KB object.
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				options.Add("SdtColMember", GetSDTCollection());
			}
			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				options.Add("ControlBaseTable", BaseTrn.GetKBObject(ParentPart.Model));
			}

			// With the wrapper, cells run in order: check-all cell (if any), grid cell, order-by
			// cell (if any); with both enabled the row holds three cells.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				buffer.Append(WebForm.TableStartTag(GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				buffer.Append(WebForm.RowStartTag());
				buffer.Append(WebForm.CellStartTag());
				if (ShouldGenerateNewCheckAll())
				{
					buffer.Append(WebForm.Variable(GetVariableName("CheckAll"), settings.CheckAllClass));
					buffer.Append(WebForm.CellEndTag());
					buffer.Append(WebForm.CellStartTag());
				}
			}

			// PageSize, conditions, orders and maxRows go straight into the grid start tag.
			buffer.Append(WebForm.BeginGrid(GetControlName("Grid"), PageSize.ToString(), conditions, orders, maxRows, HTMLSFL.BackColorStyle_Enum.Report, 1, 0, options));
			if (ShouldIncludeRowSelection())
			{
				buffer.Append(WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, columnsOptions));
			}
			// The columns child supplies the column markup between the optional selection column
			// and the grid end tag.
			buffer.Append(GetChildByType<GridColumnsNode>().GetWebContent(webFormPart));
			buffer.Append(WebForm.EndGrid());

			// This test must match the one that opened the wrapper table, so the closing cell, row
			// and table tags balance the opening ones.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					buffer.Append(WebForm.CellEndTag());
					buffer.Append(WebForm.CellStartTag());
					// Each ampersand is written as &amp; so the markup stays valid XML while the
					// attributes name the GridOrders and SelectedOrderBy variables.
					buffer.Append("<gxSELDAZOOrderBy ControlName =\"" + GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + GetVariableName("SelectedOrderBy") + "\" />");
				}
				buffer.Append(WebForm.CellEndTag());
				buffer.Append(WebForm.RowEndTag());
				buffer.Append(WebForm.TableEndTag());
			}

			return buffer.ToString();
		}

		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// The OrderByUCClick event keeps user parameters; every other method follows the base
			// rule.
			if (string.Equals(method.Name, "OrderByUCClick"))
			{
				return true;
			}
			return base.KeepUserParameters(method);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// SDT grids never get the selection image in this form, and a null result means
			// nothing is added.
			if (!IsSDTGrid() && GetAllowRuntimeColumnSelectionValue())
			{
				// The image is looked up in the web form part's model and skipped when missing, so
				// no control is produced without it.
				Genexus.Common.Objects.Image buttonImage = (Genexus.Common.Objects.Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (buttonImage != null)
				{
					Dictionary<string, object> options = new Dictionary<string, object>();
					// The event is passed through an options dictionary under "eventGX" rather
					// than as a direct argument.
					options["eventGX"] = GetMethodName("SelectColumns");
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlName("SelectColumns"), "SELDAZOActionGridImage", buttonImage.ImageURL.ToString(), options);
				}
			}
			return null;
		}
	}
}
