/*
 * Describes one grid in a web panel designer and turns it into web form markup. The class
 * attributes declare the implicit variables, controls, subroutines and events tied to the grid,
 * each named by a pattern that contains {InternalName}. The property overrides decide which
 * designer properties show and what the export properties default to. GridWebForm reads designer
 * settings and the grid's own flags to fill a property dictionary. It then emits the grid, and
 * around it an optional container table for a check-all variable and an order-by control. Column
 * markup comes from the GridColumnsNode child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Helpers.Errors;
using Artech.Common.Properties;
using Artech.Common.Framework.IO;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Formatters;
using Artech.Genexus.Common.Objects.Attributes;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.Common.WebTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using System.Collections;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.Common.Fiels;
using Jalnora.SELDAZO.Common.IO;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.SgAttributes;
using Jalnora.SELDAZO.Common.UserControl;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each pattern below embeds {InternalName}, so the names it yields include this grid's
	// internal name.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Implicit, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Implicit, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Implicit, "GridOrders_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.FormAttr, ControlVisibilityType_Enum.Implicit, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Implicit, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Implicit, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Implicit, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Implicit, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Implicit, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Implicit, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.FormAttr, ControlVisibilityType_Enum.Implicit, "Export_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Implicit, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.FormAttr, ControlVisibilityType_Enum.Implicit, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.FormAttr, ControlVisibilityType_Enum.Implicit, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.FormAttr, ControlVisibilityType_Enum.Implicit, "GridFiltersUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Embedded, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.FormAttr, ControlVisibilityType_Enum.Implicit, "K2BSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
		// Null when the grid has no GridColumnsNode child, because of the null-conditional access.
		public ConditionalThemeClasses ConditionalRowClasses => GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
		// Some properties only make sense in certain setups. The online-activate option follows
		// AllowSelection in the same property bag. CustomRender depends on where the grid sits.
		// The export settings follow the export checks. Any other name goes to the base class.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName.EqualsIgnoreCase("GenerateOnLineActivateEvent"))
			{
				return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}
			if (propertyName.EqualsIgnoreCase("CustomRender"))
			{
				// The as-cast yields null for any other top parent, so CustomRender is shown only
				// when the grid is not under a WebFormNode.
				return ((this.TopParent() as WebFormNode) == null);
			}
			if (propertyName.EqualsIgnoreCase("Export"))
			{
				return IsExportSupported();
			}
			if (propertyName.EqualsIgnoreCase("GeneratedExportObjectName") || propertyName.EqualsIgnoreCase("ExportLayout") || propertyName.EqualsIgnoreCase("ExportCondition"))
			{
				return ShouldGenerateExport();
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		// Returns true for the two export names it handles, even when the value it supplies is
		// null. The base class is then not consulted for them.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName.EqualsIgnoreCase("ExportLayout"))
			{
				value = null;
				// With no default export layout configured, the value stays null and the property
				// starts empty.
				if (GenerationHelper.DefaultExportLayout != null)
				{
					value = new KBObjectReference(GenerationHelper.DefaultExportLayout);
				}
				return true;
			}
			if (propertyName.EqualsIgnoreCase("GeneratedExportObjectName"))
			{
				// The direct cast requires the top parent to be a WebFormNode. For example, a
				// signature "Customers" plus internal name "Grid1" gives "CustomersGrid1", and
				// every "<ObjectName>" in the pattern is replaced by it.
				string baseExportObjectName = ((WebFormNode)this.TopParent()).GetSignatureWithoutTheme();
				baseExportObjectName += this.InternalName;

				value = GenerationHelper.ExportObjectNamePattern.Replace("<ObjectName>", baseExportObjectName);
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		// Builds a summary node rendered as a grid, with one field per grid item, in GridItems
		// order. A grid with no items yields a summary node with no fields.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)this.Part);
			selectionSummaryNode.ComponentBaseClass = this.InternalName + "_SelectionSummary";
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, (FormDesignerPart)this.Part);
				selectionSummaryFieldNode.AttributeQualifiedName = gridItem.QualifiedName;
				selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
			}
			return selectionSummaryNode;
		}

		// A nested grid never needs the key. Otherwise it is needed when any Action under the
		// columns has Confirm="Conditional", or when new row selection is generated.
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;
				return this.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]")
					.Count() > 0 || this.ShouldGenerateNewRowSelection();
			}
		}

		// Needs a WebFormNode top parent, paging or multi-row, and the one-page-at-a-time paging
		// mode. Scrolling alone gives false.
		public override bool ShouldGenerateNewCheckAll()
		{
			if ((this.TopParent() as WebFormNode) == null)
			{
				return false;
			}
			bool hasScrolling, hasPaging, hasMultiRow;
			HasMultirrow(out hasScrolling, out hasPaging, out hasMultiRow);
			if (hasPaging || hasMultiRow)
				return GetPagingMode() == PagingMode.OnePageAtATime;
			return false;
		}

		// Removes BusinessAnalysisViewNode from the allowed child types when it is not supported
		// for this grid.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			return base.GetSupportChildsTypes();
		}

		// Returns an empty string when runtime column selection is off or the image is not in the
		// model. Otherwise it returns an image control that fires the SelectColumns event.
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!GetAllowRuntimeColumnSelectionValue())
				return String.Empty;

			Image img = (Image)Image.Get(this.Part.Model, new QualifiedName("K2BSelectColumn"));
			if (img == null)
				return String.Empty;
			return WebLayoutHelper.Image(GetControlName("SelectColumns"), "K2BActionGridImage",
				img.ImageId.ToString(), GetEventName("SelectColumns"));
		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			System.Text.StringBuilder webForm = new System.Text.StringBuilder();
			WebPanelDesignerSettings prefs = ((FormDesignerPart)this.Part)
				.GetSettingsProperties<WebPanelDesignerSettings>();

			Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
			Dictionary<string, object> subfileProperties = new Dictionary<string, object>(2);
			
			// Precedence for Sortable: row selection forces false, then DisableGridSorting forces
			// false, and only then does AllowGridSorting decide. The selection column also gets a
			// fixed width of 20 with auto-resize off.
			if (ShouldIncludeRowSelection())
			{
				gridProperties.Add("Sortable", false);
				subfileProperties.Add("ColAutoResize", false);
				subfileProperties.Add("ColWidth", 20);
			}
			else if (prefs.DisableGridSorting)
			{
				gridProperties.Add("Sortable", false);
			}
			else
			{
				gridProperties.Add("Sortable", prefs.AllowGridSorting);
			}

			if (CustomRender != null)
			{
				gridProperties.Add("SflRender", CustomRender.Name);
			}
			gridProperties.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop turns on both drag and drop. Otherwise each flag is
			// added only when set.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridProperties.Add("AllowDrag", true);
				gridProperties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					gridProperties.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					gridProperties.Add("AllowDrop", true);
				}
			}
			// An SDT grid is bound to its collection member. A base-table grid gets its control
			// base table only when BaseTrn is set.
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				gridProperties.Add("SdtColMember", GetSDTCollection());
			}
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				gridProperties.Add("ControlBaseTable", new KBObjectReference(this.BaseTrn, this.Part.Model));
			}

			// The wrapper has one row. It holds an optional check-all cell, then the grid's cell,
			// then an optional order-by cell. With both features on, the order is check-all, grid,
			// order-by. With only order-by on, the grid sits in the first cell.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				webForm.Append(WebForm.BeginTable(GetControlName("TableGridContainer"), prefs.GridContainerTableClass));
				webForm.Append(WebForm.BeginRow());
				webForm.Append(WebForm.BeginCell());
				if (ShouldGenerateNewCheckAll())
				{
					webForm.Append(WebForm.Variable(GetVariableName("CheckAll"), prefs.CheckAllVariableClass));
					webForm.Append(WebForm.EndCell());
					webForm.Append(WebForm.BeginCell());
				}
			}

			webForm.Append(WebForm.BeginGrid(GetControlName("Grid"), this.LevelNumber.ToString(),
				conditions, orders, maxRows, BackColorStyle_Enum.Report, 1, 0, gridProperties));

			// The selection variable is added before the child columns, so it renders as the first
			// column and uses the fixed-width subfile properties.
			if (ShouldIncludeRowSelection())
			{
				webForm.Append(WebForm.GridVariable(GetVariableName("ItemSelected"), String.Empty, String.Empty, true, null, subfileProperties));
			}

			webForm.Append(this.GetChildByType<GridColumnsNode>().GridWebForm(webFormPart));
			webForm.Append(WebForm.EndGrid());

			// This close must mirror the opening condition above. Both checks must return the same
			// results on both calls, or the table tags become unbalanced.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					webForm.Append(WebForm.EndCell());
					webForm.Append(WebForm.BeginCell());
					// The &amp; entity puts a literal "&" before each variable name in the
					// attribute value.
					webForm.Append("<gxK2BOrderBy ControlName =\"" + GetControlName("OrderByUC") +
						"\" GridOrders=\"&amp;" + GetVariableName("GridOrders") +
						"\" SelectedOrderBy=\"&amp;" + GetVariableName("SelectedOrderBy") + "\" />");
				}
				webForm.Append(WebForm.EndCell());
				webForm.Append(WebForm.EndRow());
				webForm.Append(WebForm.EndTable());
			}

			return webForm.ToString();
		}

		// Parameters the user set on the order-by change event are kept. Other methods defer to
		// the base class.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.MethodId.EqualsIgnoreCase("OrderByUCClick"))
				return true;
			return base.KeepUserParameters(method);
		}

		// Unlike the plain variant, this one also skips nested grids. It returns null rather than
		// an empty string when nothing is emitted, and it passes the event through the "eventGX"
		// attribute.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetAllowRuntimeColumnSelectionValue() && !IsNestedGrid)
			{
				Image img = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("K2BSelectColumn"));
				if (img != null)
				{
					Dictionary<string, object> attrs = new Dictionary<string, object>();
					attrs["eventGX"] = this.GetEventName("SelectColumns");
					return WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "K2BActionGridImage",
						img.ImageId.ToString(), attrs);
				}
			}
			return null;
		}
	}
}
