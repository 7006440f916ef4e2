/*
 * Defines a designer grid node whose attributes declare the per-grid controls, variables and
 * events, with name patterns built on {InternalName}. The node decides which export, rendering and
 * selection properties are visible and what their defaults are. It builds a selection summary from
 * its grid items. It emits grid markup for both classic and abstract web layouts. The grid markup
 * comes from GridWebForm, which sets the grid's properties and may wrap the grid in a one-row
 * table holding a check-all variable and an order-by control. Column markup comes from the
 * GridColumnsNode child, and names come from GetControlName, GetVariableName and GetMethodName,
 * keyed by the first argument of the matching attribute.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Classes;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Collections.Generic;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Tables;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first attribute argument, such as "OrderByUC", "SelectColumns" or "GridOrders", is the
	// key passed to GetControlName, GetVariableName or GetMethodName further down.
	[ControlDef("GridFiltersUC", ControlType_Enum.part, ControlVisibilityType_Enum.@internal, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.@internal, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.@internal, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.@internal, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.@internal, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.@internal, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.@internal, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.@internal, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.@protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.@internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.@internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.part, ControlVisibilityType_Enum.@internal, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.part, ControlVisibilityType_Enum.@internal, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.part, ControlVisibilityType_Enum.@internal, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.part, ControlVisibilityType_Enum.@internal, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.@internal, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.@internal, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.part, ControlVisibilityType_Enum.@internal, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NonOverridable, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.@internal, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.@internal, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.@internal, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Six property names are decided here and every other name goes to the base class; a false
		// result hides the property.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName != "ExportLayout" && propertyName != "CustomRender" && propertyName != "GeneratedExportObjectName" &&
				propertyName != "GenerateOnLineActivateEvent" && propertyName != "Export" && propertyName != "ExportCondition")
			{
				return base.IsVisibleProperty(propertyName, propertyBag);
			}
			if (propertyName == "GenerateOnLineActivateEvent")
			{
				// The event option is shown only while AllowSelection is true in the same property
				// bag, so it follows that flag as the user edits.
				return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}
			if (propertyName == "CustomRender")
			{
				// CustomRender depends on the form's root node, so it is hidden when that root is
				// not a WebFormNode that supports custom rendering.
				return WebFormNode.SupportsCustomRender(((FormDesignerPart)Part).RootNode as WebFormNode);
			}
			if (propertyName == "Export")
			{
				return IsExportSupported();
			}
			// ExportLayout, GeneratedExportObjectName and ExportCondition reach this line, so all
			// three share the export condition.
			return ShouldGenerateExport();
		}
		// Returning true means a default was supplied for the three names handled here; other
		// names defer to the base class.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName != "ExportLayout" && propertyName != "AllowRuntimeColumnSelection" && propertyName != "GeneratedExportObjectName")
			{
				return base.GetDefaultValue(propertyName, properties, out value);
			}
			if (propertyName == "ExportLayout")
			{
				// With no default layout the value is null but true is still returned, so the
				// property gets an empty default and not the base one.
				if (GetDefaultExportLayout() != null)
				{
					value = new KBObjectReference((KBObject)GetDefaultExportLayout());
				}
				else
				{
					value = null;
				}
				return true;
			}
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				value = GetAllowRuntimeColumnSelectionDefault(((FormDesignerPart)Part).Model);
				return true;
			}
			// Only GeneratedExportObjectName reaches here; for example, a pattern
			// "Export<ObjectName>" with object "Orders" and internal name "Grid1" gives
			// "ExportOrdersGrid1".
			value = GetExportObjectNamePattern().Replace("<ObjectName>", ParentObject.Name + InternalName);
			return true;
		}
		// Registers the new summary on the part, replacing any earlier one, and names it after the
		// grid, such as "Grid1_SelectionSummary" for "Grid1".
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)Part);
			selectionSummaryNode.InternalName = InternalName + "_SelectionSummary";
			((FormDesignerPart)Part).SelectionSummary = selectionSummaryNode;
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			// Adds one summary field per grid item, in grid item order, copying only the item's
			// Field.
			foreach (IGridItem gridItem in GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, (FormDesignerPart)Part);
				selectionSummaryFieldNode.Field = gridItem.Field;
				selectionSummaryNode.Childs.Add(selectionSummaryFieldNode);
			}
			return selectionSummaryNode;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never get a grid key, whatever their actions or selection.
				if (IsNestedGrid)
				{
					return false;
				}

				// The XPath matches any Action element at any depth under the columns node whose
				// Confirm attribute is "Conditional"; one match is enough.
				return (base.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0) || ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			// Abstract layouts always get false; the multiple-selection result from HasMultirrow
			// is not used.
			if (!WebFormNode.UsesAbstractLayout(((FormDesignerPart)Part).RootNode as WebFormNode))
			{
				HasMultirrow(out var hasMultipleSelection, out var hasColumnSelection, out var hasMultirrowColumn);
				return hasColumnSelection || hasMultirrowColumn;
			}
			return false;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Removes BusinessAnalysisViewNode from the allowed child types when this grid cannot
			// support it, leaving the rest of the base list unchanged.
			if (!BusinessAnalysisViewNode.IsSupported(this))
			{
				return from c in base.GetSupportChildsTypes()
					   where c != typeof(BusinessAnalysisViewNode)
					   select c;
			}
			return base.GetSupportChildsTypes();
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// An empty string means no column-selection image is placed in the classic form.
			if (!AllowRuntimeColumnSelection)
			{
				return string.Empty;
			}
			Image selectColumnImage = (Image)ImageHelper.GetImage(((FormDesignerPart)Part).Model, "K2BSelectColumn");
			// The image uses the "SelectColumns" control name and fires the "SelectColumns" event
			// defined in the attributes.
			return Jalnora.Genexus.Common.Helpers.WebForm.Image((string)GetControlName("SelectColumns"), "K2BActionGridImage", selectColumnImage.Guid.ToString(), GetMethodName("SelectColumns"));
		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> dictionary = new Dictionary<string, object>(2);
			Dictionary<string, object> itemSelectedProperties = new Dictionary<string, object>(2);
			// Row selection forces sorting off and fixes the ItemSelected column at width 20
			// without auto-resize, overriding the designer settings.
			if (ShouldIncludeRowSelection())
			{
				dictionary.Add("Sortable", false);
				itemSelectedProperties.Add("ColAutoResize", false);
				itemSelectedProperties.Add("ColWidth", 20);
			}
			else if (settingsProperties.DisableGridSorting)
			{
				dictionary.Add("Sortable", false);
			}
			else
			{
				dictionary.Add("Sortable", settingsProperties.GridSortable);
			}
			if (CustomRender != null)
			{
				dictionary.Add("SflRender", CustomRender.Name);
			}
			dictionary.Add("AllowSelection", AllowSelection);
			// Multiple-selection drag and drop turns on both drag and drop, whatever the AllowDrag
			// and AllowDrop values are; otherwise each is added only when set.
			if (HasMultipleSelectionDragAndDrop())
			{
				dictionary.Add("AllowDrag", true);
				dictionary.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					dictionary.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					dictionary.Add("AllowDrop", true);
				}
			}
			if (GridType == GridType_Enum.SDTGrid)
			{
				dictionary.Add("SdtColMember", GetSDTCollection());
			}
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				dictionary.Add("ControlBaseTable", GetControlBaseTable(BaseTrn, ((FormDesignerPart)Part).Model));
			}
			// The wrapper table is opened when there is a check-all variable, an order-by control,
			// or both. With both, its single row has three cells: check-all, grid, order-by. With
			// only one of them, it has two cells.
			if (ShouldGenerateCheckAll() || ShouldGenerateOrderByUserControl())
			{
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable((string)GetControlName("TableGridContainer"), settingsProperties.GridContainerClass));
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginRow());
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				// The check-all variable takes the first cell, and a new cell is opened so the
				// grid lands in the second.
				if (ShouldGenerateCheckAll())
				{
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)GetVariableName("CheckAll"), settingsProperties.CheckAllClass));
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				}
			}
			// Grid properties collected above go in through the dictionary; with no wrapper the
			// grid is emitted on its own.
			stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid((string)GetControlName("Grid"), ControlId.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Report, 1, 0, dictionary));
			if (ShouldIncludeRowSelection())
			{
				// The ItemSelected variable is written before the user columns, so it becomes the
				// grid's first column.
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable((string)GetVariableName("ItemSelected"), string.Empty, string.Empty, new bool?(true), null, itemSelectedProperties));
			}
			stringBuilder.AppendLine(base.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
			stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());
			if (ShouldGenerateCheckAll() || ShouldGenerateOrderByUserControl())
			{
				// The order-by control goes in a cell after the grid. It is bound to the
				// GridOrders and SelectedOrderBy variables, and "&amp;" is the escaped variable
				// prefix inside the attribute.
				if (ShouldGenerateOrderByUserControl())
				{
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
					stringBuilder.AppendLine("<gxK2BOrderBy ControlName =\"" + (string)GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + (string)GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + (string)GetVariableName("SelectedOrderBy") + "\" />");
				}
				// Closes whichever cell holds the last element, the grid or the order-by control,
				// then the row and the table opened above.
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndRow());
				stringBuilder.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			return stringBuilder.ToString();
		}

		// Only OrderByUCClick keeps its user parameters unconditionally; every other method
		// follows the base rule.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (!(method.Name == "OrderByUCClick"))
			{
				return base.KeepUserParameters(method);
			}
			return true;
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Returns null when column selection is off, when the selection already sits in the
			// grid header, or when the "K2BSelectColumn" image is not in the model.
			if (AllowRuntimeColumnSelection)
			{
				if (HasColumnSelectionInHeader() == false)
				{
					Image image = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));
					if (image == null)
					{
						return null;
					}

					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					// The "eventGX" entry binds the image to the "SelectColumns" event, matching
					// the classic form's image.
					dictionary["eventGX"] = GetMethodName("SelectColumns");
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)GetControlName("SelectColumns"), "K2BActionGridImage", image.Guid.ToString(), dictionary);
				}
			}
			return null;
		}
	}
}
