/*
 * Designer node for a data grid placed on a web panel or web form. The class attributes declare
 * the controls, variables, events and subroutines produced for each grid instance. The overrides
 * decide which properties are shown and what their defaults are. They also build a selection
 * summary from the grid items and emit the grid's web form markup, wrapping it in a one-row table
 * when a check-all variable or an order-by control is needed. Runtime column selection is emitted
 * as an image bound to the SelectColumns event, and only when the SELDAZOSelectColumn image object
 * exists in the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.QualifiedNames;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Nodes.Grids;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Editors.Design.Nodes.Editors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern carries the {InternalName} placeholder so that several grids on one object
	// get distinct members. For a grid named Orders, OrderByUC would map to OrderByUC_Orders and
	// ExportEvent to 'Export_Orders'.
	[
		ControlDef("GridFiltersUC", ControlType_Enum.UserControl,ControlVisibilityType_Enum.Dynamic, "GridFiltersUC_{InternalName}", false),
		ControlDef("GridTotalsUC", ControlType_Enum.UserControl,ControlVisibilityType_Enum.Dynamic, "GridTotalsUC_{InternalName}", false),
		ControlDef("ColumnFilterSections", ControlType_Enum.UserControl,ControlVisibilityType_Enum.Dynamic, "ColumnFilterSections_{InternalName}", false),
		ControlDef("SelectColumns", ControlType_Enum.UserControl,ControlVisibilityType_Enum.Dynamic, "SELDAZOSelectColumns{InternalName}", false),
		ControlDef("OrderByUC", ControlType_Enum.UserControl,ControlVisibilityType_Enum.Dynamic, "OrderByUC_{InternalName}", false),
		VariableDef("SelectedOrderBy",VariableVisibilityType_Enum.Dynamic, "SelectedOrderBy_{InternalName}", true),
		VariableDef("GridOrder", VariableVisibilityType_Enum.Dynamic, "GridOrder_{InternalName}", true),
		ControlDef("ExportControl", ControlType_Enum.UserControl,ControlVisibilityType_Enum.Dynamic, "Export_{InternalName}", false),
		MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AllowOverwrite, "'U_OnLineActivate({InternalName})'", true),
		MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Dynamic, "'Export_{InternalName}'", true),
		MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Dynamic, "'E_HideShowColumns({InternalName})'", true),
		MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Sealed, "'ToggleContentView_{InternalName}'", true),
		MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Dynamic, "'E_SelectColumns({InternalName})'", true),
		MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Dynamic, "OrderByUC_{InternalName}.OrderByChanged", true),
		VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Dynamic, "ExcelErr_{InternalName}", true),
		VariableDef("ExcelFileName", VariableVisibilityType_Enum.Dynamic, "ExcelFileName_{InternalName}", true),
		VariableDef("GridTotal", VariableVisibilityType_Enum.Dynamic, "GridTotal_{InternalName}", true),
		VariableDef("GridColumns", VariableVisibilityType_Enum.Dynamic, "GridColumns_{InternalName}", true),
		VariableDef("GridTotals", VariableVisibilityType_Enum.Dynamic, "GridTotals_{InternalName}", true),
		VariableDef("GridColumn", VariableVisibilityType_Enum.Dynamic, "GridColumn_{InternalName}", true),
		VariableDef("GridOrders", VariableVisibilityType_Enum.Dynamic, "GridOrders_{InternalName}", true),
		MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Dynamic, "{InternalName}.OnLineActivate", true),
		NodeDefinition(
		 typeName: "Grid",
		 isSingleton: false,
		 imageResource: @"LanviRa.Resources.Icons, Grid",
		 imageResourceType: typeof(Icons),
		 CaptionProperties = "InternalName",
		 InternalNameVisible = true,
		 InternalNameDescription="Name"
		)
	]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		#region Visible or non visible properties

		// Returns visibility per property name and defers every property not listed here to the
		// base class.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(CustomRender):
					// The grid is three levels below its form node, so this tests whether that
					// ancestor is a WebFormNode. ShouldGenerateNewCheckAll uses the same test.
					return this.Parent.Parent.Parent is WebFormNode;
				case nameof(Export):
					return IsExportSupported();
				case nameof(GenerateOnLineActivateEvent):
					// Reads AllowSelection from the property bag being edited, not from this node,
					// so visibility follows the value currently in that bag.
					return propertyBag.GetPropertyValue<bool>(nameof(AllowSelection));
				case nameof(ExportLayout):
				case nameof(ExportCondition):
				case nameof(GeneratedExportObjectName):
					// The export layout, condition and generated object name are shown only while
					// ShouldGenerateExport holds.
					return ShouldGenerateExport();
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		#endregion

		#region Default values for some properties

		// Returning true tells the caller that value holds the default. Cases that break out of
		// the switch return true only when value is non-null.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case nameof(ExportLayout):
					value = null;
					// With no user-defined queries, the default is an explicit null, and true is
					// still returned.
					if ((KBObject.UserDefinedQueries == null))
						return true;
					value = new KBObjectReference((KBObject)KBObject.UserDefinedQueries.FirstOrDefault());
					return true;
				case nameof(AllowRuntimeColumnSelection):
					// A boxed bool is never null, so this case always ends by returning true from
					// the final check.
					value = (this.ParentWebFormOrTransaction.GetSettingsProperties<WebPanelDesignerSettings>()).AllowRuntimeColumnSelectionByDefault;
					break;
				case nameof(GeneratedExportObjectName):
					// For an object named Customers and a grid named Grid1, the prefix is
					// "CustomersGrid1", which replaces each "<ObjectName>" in the export template.
					string generatedNamePrefix = this.KBObject.Name + this.InternalName;
					value = setup.ExportWebPanelTemplate().Replace("<ObjectName>", generatedNamePrefix);
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
			return (value != null);
		}

		#endregion

		// Builds a new summary node with one field per grid item, copying each item's attribute in
		// grid order. It renders as a grid and is titled with the internal name, for example
		// "Grid1_SelectionSummary".
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			var newSelectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)this.Part);
			foreach (IGridItem gridItem in this.GridItems)
			{
				var newSfField = new SelectionSummaryFieldNode(newSelectionSummary, (FormDesignerPart)this.Part);
				newSfField.Attribute = gridItem.Attribute;
				newSelectionSummary.Fields.Add(newSfField);
			}
			newSelectionSummary.SelectionSummaryRenders = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			newSelectionSummary.Title = this.InternalName + "_SelectionSummary";
			return newSelectionSummary;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Nested grids never need a generated key.
				if (IsNestedGrid)
					return false;

				GridColumnsNode columnsNode = this.GetChildByType<GridColumnsNode>();
				// The ".//" path matches Action elements at any depth below the columns node, so
				// one conditional confirm anywhere is enough.
				var conditionalColumnNodes = columnsNode.SelectElements(".//Action[@Confirm = \"Conditional\"]");
				return (conditionalColumnNodes.Count > 0 || this.ShouldGenerateNewRowSelection());
			}
		}
		#region Multirow support

		// A check-all variable is generated only for grids under a WebFormNode that have multirow
		// output or hidden columns; multirow input alone does not trigger it.
		public override bool ShouldGenerateNewCheckAll()
		{
			bool gridContainsMultirowInput, gridContainsMultirowOutput, gridContainsMultirowHidden;
			bool gridIsInWebPanel = !(this.Parent.Parent.Parent is WebFormNode);
			if ((gridIsInWebPanel))
				return false;
			this.HasMultirrow(out gridContainsMultirowInput, out gridContainsMultirowOutput, out gridContainsMultirowHidden);
			return gridContainsMultirowOutput || gridContainsMultirowHidden;
		}

		#endregion

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// BusinessAnalysisViewNode is removed from the allowed child types unless it is
			// supported for this grid.
			if (BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes();
			}
			else
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
		}

		#region Webform and responsive generation for column selection.

		// Returns an empty string when runtime column selection is off. The event name is passed
		// directly here, whereas the abstract variant passes it inside a styles dictionary.
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!this.AllowRuntimeColumnSelection)
				return string.Empty;

			// As in the abstract web form variant below, nothing is emitted when the image object
			// is absent from the model.
			var image = (Image)this.Part.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
			if (image == null)
				return string.Empty;
			return WebLayoutHelper.Image(this.GetUCInstanceName("SelectColumns"), "SELDAZOActionGridImage", image.Picture.Id.ToString(), GetEventName("SelectColumns"));

		}

		#endregion
		// Assembles the grid markup as one string: an optional wrapper table, the grid with its
		// attributes, an optional selection column, the rendered columns and an optional order-by
		// cell.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{			
			var settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			var builder = new StringBuilder();
			// The capacity of 2 is only initial; both dictionaries grow as more attributes are
			// added.
			var extraAttrs = new Dictionary<string, object>(2);
			var ucParameters = new Dictionary<string, object>(2);

			// Row selection wins over the sorting settings: sorting is turned off and the
			// selection column gets a fixed width of 20 with auto-resize off. Otherwise
			// DisableGridSorting forces false, and failing that GridSortable decides.
			if ((this.ShouldIncludeRowSelection()))
			{
				extraAttrs.Add("Sortable", false);
				ucParameters.Add("ColAutoResize", false);
				ucParameters.Add("ColWidth", 20);
			}
			else if (settings.DisableGridSorting)
			{
				extraAttrs.Add("Sortable", false);
			}
			else
			{
				extraAttrs.Add("Sortable", settings.GridSortable);
			}

			if (CustomRender != null)
			{
				extraAttrs.Add("SflRender", CustomRender);
			}
			extraAttrs.Add("AllowSelection", AllowSelection);

			// The two branches are exclusive, so each drag key is added at most once;
			// Dictionary.Add would throw on a duplicate key.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				extraAttrs.Add("AllowDrag", true);
				extraAttrs.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					extraAttrs.Add("AllowDrag", true);
				if (AllowDrop)
					extraAttrs.Add("AllowDrop", true);
			}

			if (this.GridType == GridType_Enum.SDTGrid)
			{
				extraAttrs.Add("SdtColMember", GetSDTCollection());
			}

			if (BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				extraAttrs.Add("ControlBaseTable", BaseTrn.GetName(this.Part.Model));
			}

			// Opens a table, row and cell before the grid. With check-all, that first cell holds
			// the CheckAll variable and a second cell is opened for the grid.
			if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetUCInstanceName("TableGridContainer"), settings.GridContainerClass));
				builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginRow());
				builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				if (this.ShouldGenerateNewCheckAll())
				{
					builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetMethodParameterName("CheckAll"), settings.SelectAllTitle));
					builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				}
			}

			builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetUCInstanceName("Grid"), this.ObjectID.ToString(), conditions, orders,
				maxRows, BackColorStyle_Enum.Uniform, 1, 0, extraAttrs));

			// The selection variable is emitted before the rendered columns, so it becomes the
			// grid's first column.
			if ((this.ShouldIncludeRowSelection()))
			{
				builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetMethodParameterName("ItemSelected"), string.Empty, string.Empty, true, null, ucParameters));
			}

			builder.Append(base.GetChildByType<GridColumnsNode>().RenderUsingDesignSurface(webFormPart));
			builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			// Both predicates are evaluated again here. They must return the same results as
			// above, or the table, row and cell tags will not balance. With both true, the output
			// is three cells: check-all, grid, order-by.
			if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				if (this.ShouldGenerateOrderByUserControl())
				{
					builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
					// The order-by control is written as raw markup. The ampersand before each
					// variable name is XML-escaped as &amp;.
					builder.Append(String.Concat("<gxSELDAZOOrderBy ControlName =\"", this.GetUCInstanceName("OrderByUC"), "\" GridOrders=\"&amp;", GetMethodParameterName("GridOrders"), "\" SelectedOrderBy=\"&amp;", GetMethodParameterName("SelectedOrderBy"), "\" />"));
				}
				builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
				builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndRow());
				builder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			return builder.ToString();
		}

		#region OrderBy

		// User-edited parameters are kept for the order-by changed event. Every other method
		// defers to the base class.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.Name == "OrderByUCClick")
				return true;
			return base.KeepUserParameters(method);
		}

		#endregion

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Emitted only when column selection is on and the parent form is not responsive.
			if (AllowRuntimeColumnSelection && !ParentWebFormOrTransactionIsResponsive())
			{
				var image = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (image != null)
				{
					var styles = new Dictionary<string, object>();
					styles["eventGX"] = GetEventName("SelectColumns");
					return WebLayoutHelper.Image(this.GetUCInstanceName("SelectColumns"), "SELDAZOActionGridImage", image.Picture.Id.ToString(), styles);

				}
			}
			// Returns null, not an empty string as getRuntimeColumnSelectionWebForm does, when
			// nothing is emitted.
			return null;
		}

	}
}
