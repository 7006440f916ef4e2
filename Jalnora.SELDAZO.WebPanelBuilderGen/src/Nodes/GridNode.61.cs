/*
 * Describes a grid on a web panel design surface and turns it into web-form markup. Property
 * visibility and defaults are decided per property name, and some cases defer to the base grid
 * node. GridWebForm first gathers grid properties from row selection, designer settings, custom
 * render, drag-and-drop and grid type. It then writes the grid, the optional selection column and
 * the columns taken from the GridColumnsNode child, optionally inside a table that also holds a
 * check-all box and an order-by control. The class attributes declare the controls, variables and
 * events the grid relies on, each named with an {InternalName} pattern.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Xml.Linq;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Framework.ProcessFile.Services;
	using Jalnora.Common.Framework.Services;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Services;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Genexus;
	using Jalnora.SELDAZO.Common.Services;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Dependencies;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Code;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Exporter;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Objects.Properties;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Parts.WebForm;
	using Jalnora.Genexus.Common.Services;
	using Jalnora.Genexus.Common.Services.Properties;
	using Jalnora.Genexus.Common.Types;

	using LanviRa.Resources;

	// Every control, variable and event name pattern here embeds {InternalName}, and the code
	// below refers to these entries by their short names, such as "SelectColumns", "OrderByUC" and
	// "GridOrders".
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ApiAndClient, "GridFiltersUC_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ApiAndClient, "ExcelErr_{InternalName}", isClientVariable: true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ApiAndClient, "ExcelFileName_{InternalName}", isClientVariable: true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.ApiAndClient, "GridTotal_{InternalName}", isClientVariable: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ApiAndClient, "GridColumns_{InternalName}", isClientVariable: true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.ApiAndClient, "GridTotals_{InternalName}", isClientVariable: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ApiAndClient, "GridColumn_{InternalName}", isClientVariable: true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ApiAndClient, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ApiAndClient, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ApiAndClient, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ApiAndClient, "GridTotalsUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ApiAndClient, "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ApiAndClient, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ApiAndClient, "OrderByUC_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ApiAndClient, "SelectedOrderBy_{InternalName}", isClientVariable: true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ApiAndClient, "GridOrder_{InternalName}", isClientVariable: true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.ApiAndClient, "Export_{InternalName}")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Server, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ApiAndClient, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ApiAndClient, "GridOrders_{InternalName}", isClientVariable: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ApiAndClient, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")] 
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Returns whether the named property is shown in the editor; names not listed fall through
		// to the base node.
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GenerateOnLineActivateEvent":
					// The option is shown only while AllowSelection is true in the property bag
					// passed in.
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
				case "CustomRender":
					return (Part.VisualMode is WebFormNode);
				case "Export":
					return IsExportSupported();
				case "ExportLayout":
				// All three export settings share one visibility rule, so they appear or hide
				// together.
				case "ExportCondition":
				case "GeneratedExportObjectName":
					return ShouldGenerateExport();
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		// Returning true means this node supplied the default in value; unlisted names are
		// answered by the base node.
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ExportLayout":
					var model = ExportingService.GetExportLayoutObject();
					// A missing layout object still counts as handled: the default becomes null
					// and the base node is not asked.
					if (model == null)
						value = null;
					else
						value = new Jalnora.Architecture.Common.Objects.KBObjectReference(model);
					return true;
				case "GeneratedExportObjectName":
					// Example: object name "Customers" and internal name "Grid1" give
					// "CustomersGrid1"; a template of "Export<ObjectName>" then yields
					// "ExportCustomersGrid1".
					string name = KBObject.Name + InternalName;
					value = ExportingService.ExportObjectNameTemplate.Replace("<ObjectName>", name);
					return true;
				case "AllowRuntimeColumnSelection":
					// The default comes from the model's designer settings, not from this node.
					value = DesignerSettingsHelper.GetSettings(Part.Model).AllowRuntimeColumnSelection;
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		// Builds a selection summary child named after the grid, for example
		// "Grid1_SelectionSummary". It adds one field per grid item, with the field's VariableName
		// taken from the item's ClassName. With no grid items, the summary is still added but has
		// no fields.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)Part);
			selectionSummary.InternalName = $"{InternalName}_SelectionSummary";
			Part.AddChild(selectionSummary);
			selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			using (var enumerator = GridItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IGridItem gridItem = enumerator.Current;
					var summaryField = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart)Part);
					summaryField.VariableName = gridItem.ClassName;
					selectionSummary.Children.Add(summaryField);
				}
			}
            return selectionSummary;
		}


		// Nested grids never need a key. Other grids need one when a column action asks for
		// conditional confirmation, or when new row selection is generated.
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;
				// The ".//" path searches every descendant of the columns node, so actions at any
				// depth are counted.
				IEnumerable<XElement> conditionActionsInGrid = GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]");
				// True when at least one matching Action element exists.
				bool hasConditionalActions = conditionActionsInGrid.Count() > 0;
				return hasConditionalActions || ShouldGenerateNewRowSelection();
			}
		}

		// Web-form visual modes never get the new check-all. Otherwise it is generated when
		// HasMultirrow reports either multi-row flag; the first out value is not used.
		public override bool ShouldGenerateNewCheckAll()
		{
			if (!(Part.VisualMode is WebFormNode))
			{
				bool hasNoAction;
				bool hasNoMultiAction;
				bool hasMultiAction;
				HasMultirrow(out hasNoAction, out hasNoMultiAction, out hasMultiAction);
				return hasNoMultiAction || hasMultiAction;
			}
			return false;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Removes BusinessAnalysisViewNode from the allowed child types when it is not
			// supported for this grid.
			if(!BusinessAnalysisViewNode.IsSupported(this))
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			return base.GetSupportChildsTypes();
		}

		// Returns an empty string when runtime column selection is off or the image is not found.
		// Otherwise it returns an image wired to the SelectColumns event.
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!AllowRuntimeColumnSelection)
				return string.Empty;

			Image image = (Image)Part.Model.Objects.Get(ObjClass.Image, new Jalnora.Architecture.Common.Objects.QualifiedName("SELDAZOSelectColumn"));
			if (image == null)
				return string.Empty;
			return WebLayoutHelper.Image(this.GetControlWithIDEvent("SelectColumns"), "SELDAZOActionGridImage", image.getDefaultKBPath().ToString(), this.GetEventGX("SelectColumns"));

		}

		// GridWebForm also calls ShouldGenerateNewCheckAll and ShouldGenerateOrderByUserControl
		// when it closes the markup, so the closing tags match the opening ones.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings generalSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			var sb = new StringBuilder();
			// The capacity of 2 is only a starting size; both dictionaries grow as entries are
			// added.
			Dictionary<string, object> properties = new Dictionary<string, object>(2);
			Dictionary<string, object> selectionColumnProperties = new Dictionary<string, object>(2);

			// Row selection takes priority: sorting is turned off and the selection column gets a
			// fixed width of 20 with no auto-resize. Without row selection, DisableGridSorting
			// forces sorting off, and otherwise GridSortable decides.
			if (ShouldIncludeRowSelection())
			{
				properties.Add("Sortable", false);
				selectionColumnProperties.Add("ColAutoResize", false);
				selectionColumnProperties.Add("ColWidth", 20);
			}
			else if (generalSettings.DisableGridSorting)
			{
				properties.Add("Sortable", false);
			}
			else
			{
				properties.Add("Sortable", generalSettings.GridSortable);
			}
			if (CustomRender != null)
			{
				properties.Add("SflRender", GetSflRender(CustomRender));
			}
			properties.Add("AllowSelection", AllowSelection);
			// Multiple-selection drag and drop turns on both drag and drop. Otherwise each flag is
			// added only when its own property is set.
			if (HasMultipleSelectionDragAndDrop())
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					properties.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					properties.Add("AllowDrop", true);
				}
			}
			if (GridType == GridType_Enum.SDTGrid)
			{
				properties.Add("SdtColMember", GetSDTCollection());
			}
			// A base-table control is set only for grids with a base table that also have a
			// BaseTrn.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				properties.Add("ControlBaseTable", GetControlBaseTable(BaseTrn, Part.Model));
			}

			// The wrapper table opens one cell. When check-all is generated, that cell holds the
			// check box and a second cell is opened for the grid.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlWithIDEvent("TableGridContainer"), generalSettings.GridContainerClass));
				sb.Append(WebLayoutHelper.BeginRow());
				sb.Append(WebLayoutHelper.BeginCell());
				if (ShouldGenerateNewCheckAll())
				{
					sb.Append(WebLayoutHelper.CheckAll(this.GetVariableName("CheckAll"), generalSettings.ServerCellEditAllowIndexPropertyExists));
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
				}
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlWithIDEvent("Grid"), Id.ToString(),
				conditions, orders, maxRows, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, 1, 0, properties));

			// Uses the same test as the property setup above, so the narrow selection column is
			// emitted before the regular columns only when sorting was disabled for it.
			if (ShouldIncludeRowSelection())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, selectionColumnProperties));
			}

			sb.Append(GetChildByType<GridColumnsNode>().GetColumnsWebForm(webFormPart));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			// Closing step: with both features, the row reads [check-all][grid][order-by]; with
			// only the order-by control, it reads [grid][order-by].
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebLayoutHelper.EndCell());
					sb.Append(WebLayoutHelper.BeginCell());
					// Markup is built by hand; "&amp;" is the escaped ampersand that marks the
					// following names as variables in the web-form XML, so it must stay escaped.
					sb.Append(string.Concat(new string[] { "<gxSELDAZOOrderBy ControlName =\"", this.GetControlWithIDEvent("OrderByUC"), "\" GridOrders=\"&amp;", this.GetVariableName("GridOrders"),
						"\" SelectedOrderBy=\"&amp;", this.GetVariableName("SelectedOrderBy"), "\" />" }));
				}
				// Closes whichever cell is still open, the grid's or the order-by control's.
				sb.Append(WebLayoutHelper.EndCell());
				sb.Append(WebLayoutHelper.EndRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			return sb.ToString();
		}

		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// Parameters the user wrote for the order-by change event are kept, and all other
			// methods follow the base rule.
			if (method.Name == "OrderByUCClick")
				return true;
			return base.KeepUserParameters(method);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Returns null when column selection is off or hidden, or when the
			// "SELDAZOSelectColumn" image is not in the model.
			if (this.AllowRuntimeColumnSelection && !HideRuntimeColumnSelection)
			{
				Image modelWithoutReference = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new Jalnora.Architecture.Common.Objects.QualifiedName("SELDAZOSelectColumn"));
				if (modelWithoutReference != null)
				{
					// Unlike the concrete web form above, the event is passed in a properties
					// dictionary under "eventGX" instead of as a separate argument.
					Dictionary<string, object> properties = new Dictionary<string, object> { ["eventGX"] = this.GetEventGX("SelectColumns") };
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlWithIDEvent("SelectColumns"), "SELDAZOActionGridImage", modelWithoutReference.getDefaultKBPath().ToString(), properties);
				}
			}
			return null;
		}
	}
}
