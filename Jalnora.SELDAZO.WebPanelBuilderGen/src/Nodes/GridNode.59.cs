/*
 * Defines a grid node for a web panel designer. The class attributes declare the controls,
 * variables and events it contributes, each named from a template with {InternalName} filled in.
 * The overrides decide which design properties are shown, what defaults they take and what web
 * form markup the grid emits. GridWebForm builds the grid markup into one StringBuilder, wrapping
 * it in a one-row container table when a check-all variable or an OrderBy user control is needed.
 * GenerateSelectionSummaryBasedOnContent derives a summary node with one field per grid item, and
 * the two runtime column selection methods emit an image that raises the SelectColumns event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.UI.Editors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common.SELDAZOXmlTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Exceptions;
using Jalnora.Genexus.Common.Parts;
using System.Collections;
using Jalnora.Architecture.Common.Services.Folders;
using Jalnora.Genexus.Common.Parts.Actions;
using Jalnora.SELDAZO.WebPanelBuilderDesigner.Designers;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.Properties;
using Jalnora.Genexus.Common.Parts.Conditions;
using Jalnora.SELDAZO.Common.SELDAZOXmlTypes.Filters;
using Jalnora.Genexus.Common.Images;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.UI;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.Architecture.Common.SharedComponents;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The second-to-last argument of each definition is a name template; for a grid whose
	// InternalName is Grid1, the ExportControl control becomes Export_Grid1 and the ExportEvent
	// method becomes 'Export_Grid1'.
	[ControlDef("GridFiltersUC", ControlType_Enum.ControlUserControl, ControlVisibilityType_Enum.ControlVisibilityAfterGenerateBeforeSource, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.VariableVisibilityAfterGenerateBeforeSource, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.VariableVisibilityAfterGenerateBeforeSource, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.VariableVisibilityAfterGenerateBeforeSource, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.VariableVisibilityAfterGenerateBeforeSource, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.VariableVisibilityAfterGenerateBeforeSource, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.VariableVisibilityAfterGenerateBeforeSource, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibilityAfterObjectContent, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibilityAfter, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibilityAfterObjectContent, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibilityAfterObjectContent, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.ControlUserControl, ControlVisibilityType_Enum.ControlVisibilityAfterGenerateBeforeSource, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.ControlUserControl, ControlVisibilityType_Enum.ControlVisibilityAfterGenerateBeforeSource, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.ControlUserControl, ControlVisibilityType_Enum.ControlVisibilityAfterGenerateBeforeSource, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.ControlUserControl, ControlVisibilityType_Enum.ControlVisibilityAfterGenerateBeforeSource, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.VariableVisibilityAfterGenerateBeforeSource, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.VariableVisibilityAfterGenerateBeforeSource, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.ControlUserControl, ControlVisibilityType_Enum.ControlVisibilityAfterGenerateBeforeSource, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Other, MethodVisibilityType_Enum.VisibilityBefore, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Other, MethodVisibilityType_Enum.VisibilityAfterObjectContent, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.VariableVisibilityAfterGenerateBeforeSource, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibilityAfterObjectContent, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Export-related properties follow the export checks, GenerateOnLineActivateEvent is shown
		// only while AllowSelection is true, and CustomRender only when the part's root node is a
		// WebFormNode; any other name is left to the base class.
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Export": 
					return IsExportSupported();
				case "ExportLayout": 
				case "ExportCondition": 
				case "GeneratedExportObjectName": 
					return ShouldGenerateExport();
				case "GenerateOnLineActivateEvent": 
					// AllowSelection is read from the bag passed in, not from this node's own
					// property.
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
				case "CustomRender": 
					return (this.Part.RootNode as WebFormNode) != null;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		// Each of the three names handled here returns true with a value; every other name is
		// decided by the base class.
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "GeneratedExportObjectName": 
					// The object name and internal name are joined with no separator, so object
					// Customers with grid Grid1 gives CustomersGrid1, which then replaces
					// <ObjectName> in the resource template.
					string baseObject = string.Concat(this.KBObject.Name, this.InternalName);
					value = DesignerStrings.ExportObjectName.Replace("<ObjectName>", baseObject);
					return true;
				case "ExportLayout": 
					// With no base transaction the method still returns true, so the default is
					// null rather than whatever the base class would supply.
					if (BaseTrn != null)
					{
						value = new KBObjectReference(BaseTrn);
						return true;
					}
					value = null;
					return true;
				case "AllowRuntimeColumnSelection":
					// The default comes from the model-wide settings, so a new grid starts with
					// whatever that setting holds.
					value = SELDAZOSettingsHelper.GetSettings(this.Part.Model).AllowRuntimeColumnSelection;
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		// Builds a new summary node named from the grid with the suffix _SelectionSummary, so
		// Grid1 gives Grid1_SelectionSummary. It then adds one field per grid item, each
		// referencing the item by its internal name.
		internal override Nodes.SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			Nodes.SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)this.Part);
			selectionSummary.InternalName = string.Concat(this.InternalName, "_SelectionSummary");
			// Part defaults are applied before GridSummaryRender is set, so the Grid render mode
			// chosen here is the value that remains.
			this.Part.SetDefaultValues(selectionSummary);
			selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem item in this.GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryField = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart)this.Part);
				selectionSummaryField.ItemAttribute = item.InternalName;
				selectionSummary.Childs.Add(selectionSummaryField);
			}
			return selectionSummary;
		}
		
		// A nested grid never needs a key. Any other grid needs one when an Action under its
		// columns has Confirm set to Conditional, or when new row selection is generated.
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (this.IsNestedGrid)
					return false;
				// The XPath searches all descendants of the GridColumnsNode, so one conditional
				// action at any depth is enough.
				return this.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count > 0 ||
					this.ShouldGenerateNewRowSelection();
			}
		}

		// Applies only when the root node is not a WebFormNode. In that case the new check-all is
		// needed when HasMultirrow reports a client event or client handle need.
		public override bool ShouldGenerateNewCheckAll()
		{
			if (!((this.Part.RootNode as WebFormNode) != null))
			{
				bool needServerEvent;
				bool needClientEvent;
				bool needClientHandle;
				this.HasMultirrow(out needServerEvent, out needClientEvent, out needClientHandle);
				return needClientEvent || needClientHandle;
			}
			return false;
		}

		// Drops BusinessAnalysisViewNode from the allowed child types when that view is not
		// supported for this grid; otherwise the base list is returned as is.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!BusinessAnalysisViewNode.IsSupported(this))
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			return base.GetSupportChildsTypes();
		}

		// Returns an empty string when runtime column selection is off. The image is cast without
		// a null check, so the SELDAZOSelectColumn image must exist in the model.
		protected override string getRuntimeColumnSelectionWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (!this.AllowRuntimeColumnSelection)
				return string.Empty;
			Image webImageSelectColumns = (Image)Image.Get(this.Part.Model, "SELDAZOSelectColumn");
			return Jalnora.Genexus.Common.Helpers.WebForm.EventLink(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", webImageSelectColumns.QualifiedName.ToString(), this.GetMethodName("SelectColumns"));
		}
		
		// Collects the BeginGrid parameters first, then writes the markup in order: optional
		// container table and check-all cell, the grid with an optional ItemSelected column, the
		// columns node's markup, EndGrid, and last the OrderBy cell and closing tags. The cell,
		// row and table opened in the first needContainerTable block are closed only by the second
		// one.
		protected override string GridWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sbGrid = new StringBuilder();

			Dictionary<string, object> beginGridParams = new Dictionary<string, object>(2);
			Dictionary<string, object> varparam = new Dictionary<string, object>(2);

			// Row selection forces sorting off and fixes the ItemSelected column at width 20 with
			// no auto-resize. Without row selection, sorting follows SortableGrids only when
			// AutoGridColumnResize is on.
			if (this.ShouldIncludeRowSelection())
			{
				beginGridParams.Add("Sortable", false);
				varparam.Add("ColAutoResize", false);
				varparam.Add("ColWidth", 20);
			}
			else if (settings.AutoGridColumnResize == false)
				beginGridParams.Add("Sortable", false);
			else
				beginGridParams.Add("Sortable", settings.SortableGrids);

			if (this.CustomRender != null)
				beginGridParams.Add("SflRender", CustomRender.Name);

			// AllowSelection is always passed, whether true or false, unlike the drag and drop
			// keys below.
			beginGridParams.Add("AllowSelection", this.AllowSelection);

			// Multiple-selection drag and drop turns on both flags. Otherwise each flag is added
			// only when its own property is set, so a key that is off is absent rather than false.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				beginGridParams.Add("AllowDrag", true);
				beginGridParams.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
					beginGridParams.Add("AllowDrag", true);
				if (this.AllowDrop)
					beginGridParams.Add("AllowDrop", true);
			}

			// SDT grids name their collection member; base-table grids name their base table, but
			// only when a base transaction is set.
			if (this.GridType == GridType_Enum.SDTGrid)
				beginGridParams.Add("SdtColMember", GetSDTCollection());

			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
				beginGridParams.Add("ControlBaseTable", FormDesignerUtilities.GetBaseTableName(this.BaseTrn, this.Part.Model));

			// When CheckAll is true, the check-all variable gets the first cell and a second cell
			// is opened for the grid. With only the OrderBy control, the grid sits in the first
			// cell.
			bool needContainerTable = this.CheckAll == true || this.ShouldGenerateOrderByUserControl();
			if (needContainerTable)
			{
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlName("TableGridContainer"), settings.TableGridContainerClass));
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginRow());
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				if (this.CheckAll == true)
				{
					sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableName("CheckAll"), settings.CheckAllClass));
					sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
				}
			}

			// The grid's Id is passed as text next to its control name, and the remaining style
			// and numeric arguments are the same for every grid.
			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlName("Grid"), this.Id.ToString(), conditions, orders, maxRows, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report, 1, 0, beginGridParams));

			// Uses the same check as the parameter block above, so the varparam entries filled
			// there apply to this ItemSelected column.
			if (this.ShouldIncludeRowSelection())
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, varparam));

			// The columns child is used without a null check, so a grid must have a
			// GridColumnsNode.
			sbGrid.Append(base.GetChildByType<GridColumnsNode>().GetCodeToCompile(webFormPart));
			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (needContainerTable)
			{
				// The OrderBy control goes into its own cell after the grid. The variable
				// references are written as "&amp;" followed by the variable name, so the value is
				// the XML-escaped ampersand prefix of a variable, for example
				// "&amp;GridOrders_Grid1".
				if (ShouldGenerateOrderByUserControl())
				{
					sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
					sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
					sbGrid.Append(@"<gxSELDAZOOrderBy ControlName =""" + this.GetControlName("OrderByUC") + @""" GridOrders=""&amp;" + GetVariableName("GridOrders") + @""" SelectedOrderBy=""&amp;" + GetVariableName("SelectedOrderBy") + @""" />");
				}
				// Closes the cell holding the grid, or the OrderBy control when present, then the
				// row and table opened before the grid.
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndRow());
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			
			return sbGrid.ToString();
		}

		// OrderByUCClick keeps the user's parameters; every other method follows the base rule.
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.Name == "OrderByUCClick") 
				return true;
			return base.KeepUserParameters(method);
		}

		// Unlike getRuntimeColumnSelectionWebForm, this emits nothing when the select-columns user
		// control is used. It also returns null rather than an empty string when the option is
		// off.
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.AllowRuntimeColumnSelection && !this.UseSelectColumnsUserControl)
			{
				Image webImageSelectColumns = (Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				// A missing SELDAZOSelectColumn image yields null here instead of markup, because
				// the lookup result is checked before use.
				if (webImageSelectColumns != null)
				{
					Dictionary<string, object> htmlParams = new Dictionary<string, object>();
					// The eventGX parameter carries the SelectColumns method name, so clicking the
					// image raises that event.
					htmlParams.Add("eventGX", this.GetMethodName("SelectColumns"));
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", webImageSelectColumns.QualifiedName.ToString(), htmlParams);
				}
			}
			return null;
		}
	}
}
