/*
 * Describes a grid in a web panel designer and produces its web form markup. The class attributes
 * register the grid's variables, controls and events, each under a name built from a fixed prefix,
 * the separator and the INTERNAL_NAME token. The overrides decide which properties the designer
 * shows and their defaults, which child node types the grid accepts, and whether a grid key or a
 * new check-all must be generated. GridWebForm assembles the grid markup from the columns, totals,
 * filters and order-by pieces in a fixed order. Two column-selection methods emit the
 * select-columns image, either as raw HTML or through WebLayoutHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows.Forms;
using System.Drawing;

using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Helpers;

using Jalnora.SELDAZO.Common.Reports;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Helpers.UI.Design.Reports;
using Jalnora.SELDAZO.ObjectDesigner.VariablesInternalNames;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout.Grid;
using Artech.Common.Services;

using Artech.Genexus.Common.Exceptions;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Stencils;

using Artech.Genexus.Common.UI.Design.ActionsRunner;

using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.HTMLSFL;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region GridNode  
	#region Variable definition

	// Every declaration below builds its internal name the same way: a prefix, then
	// WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR, then
	// WebPanelInternalProperties.INTERNAL_NAME. The MethodDef entries wrap their names in
	// Constants.EVENT_COMMENT, except OnLineActivateEvent and OrderByUCClick.
	[VariableDefAttribute("GridTotal",	    VariableVisibilityType_Enum.Read, "GridTotal" + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(global::LanviRa.Resources.Icons), InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties = "InternalName",  ManagesChildrenSet = true)]
    [VariableDefAttribute("GridTotals",	    VariableVisibilityType_Enum.Read, VariablesInternalNames.GRID_TOTALS + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]
    [VariableDefAttribute("GridOrders",	    VariableVisibilityType_Enum.Read, VariablesInternalNames.GRID_ORDERS + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]
	[ControlDef	("ColumnFilterSections",	ControlType_Enum.Attribute,			ControlVisibilityType_Enum.Disabled,		"ColumnFilterSections" + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]

    [VariableDefAttribute("SelectedOrderBy",	VariableVisibilityType_Enum.Read, "SelectedOrderBy" + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]
	[VariableDefAttribute("GridOrder",	    VariableVisibilityType_Enum.Read, VariablesInternalNames.GRID_ORDER + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]
    [VariableDefAttribute("GridColumns",    VariableVisibilityType_Enum.Read, VariablesInternalNames.GRID_COLUMNS + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]
    
    [VariableDefAttribute("ErrorMesasge",   VariableVisibilityType_Enum.Read, "ExcelErr" + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]
    [VariableDefAttribute("GridColumn",		VariableVisibilityType_Enum.Read, VariablesInternalNames.GRID_COLUMN + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]
	[VariableDefAttribute("ExcelFileName",	VariableVisibilityType_Enum.Read, VariablesInternalNames.EXCEL_FILENAME + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]
	//Events
	[MethodDef("HideShowColumns", MethodType_Enum.Publish, MethodVisibilityType_Enum.Disabled, Constants.EVENT_COMMENT + "E_HideShowColumns(" + WebPanelInternalProperties.INTERNAL_NAME + ")" + Constants.EVENT_COMMENT, true)]
	[MethodDef("OnLineActivateSubroutine",	MethodType_Enum.Publish, MethodVisibilityType_Enum.Enabled, Constants.EVENT_COMMENT + "U_OnLineActivate(" + WebPanelInternalProperties.INTERNAL_NAME + ")" + Constants.EVENT_COMMENT, true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Disabled, WebPanelInternalProperties.INTERNAL_NAME + "." + Constants.EVENT_ONLINEACTIVATE, true)]	
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Disabled, Constants.EVENT_COMMENT + "E_SelectColumns(" + WebPanelInternalProperties.INTERNAL_NAME + ")" + Constants.EVENT_COMMENT, true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Disabled, ControlsInternalNames.ORDERBY_MENU + WebPanelInternalProperties.INTERNAL_NAME + OrderByUCBeforeRenderControlNode.EVT_ORDER_BY_CHANGED, true)]

	//User control
	[ControlDef("OrderByUC",		ControlType_Enum.Attribute, ControlVisibilityType_Enum.Disabled, ControlsInternalNames.ORDERBY_MENU + WebPanelInternalProperties.INTERNAL_NAME)]
	[ControlDef("GridTotalsUC",		ControlType_Enum.Attribute, ControlVisibilityType_Enum.Disabled, ControlsInternalNames.GRIDTOTALS_MENU + WebPanelInternalProperties.INTERNAL_NAME)]
	[ControlDef("GridFiltersUC",	ControlType_Enum.Attribute, ControlVisibilityType_Enum.Disabled, ControlsInternalNames.GRIDCOLUMNFILTERS + WebPanelInternalProperties.INTERNAL_NAME)]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Disabled, Constants.EVENT_COMMENT + ControlsInternalNames.EXPORT + WebPanelInternalProperties.INTERNAL_NAME + Constants.EVENT_COMMENT, true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.EnabledByProperty, Constants.EVENT_COMMENT + "ToggleContentView_" + WebPanelInternalProperties.INTERNAL_NAME + Constants.EVENT_COMMENT, true)]

    [ControlDef("ExportControl", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Disabled, VariablesInternalNames.GRIDEXPORT + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + WebPanelInternalProperties.INTERNAL_NAME)]

    [ControlDef("SelectColumns", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Disabled, ControlsInternalNames.SELECTCOLUMNS + WebPanelInternalProperties.INTERNAL_NAME)]
    #endregion

	//Used to change and added Properties Visibility
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
        // Row classes come from the GridColumnsNode child; the null-conditional yields null when
        // the grid has no such child.
        public ConditionalThemeClasses ConditionalRowClasses => base.GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;

        //Checks if the property should be Visible
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The on-line activate event is offered only when the bag being edited has
			// AllowSelection set to true.
			if (string.Equals(propertyName, "GenerateOnLineActivateEvent"))
            {
                return propertyBag.GetPropertyValue<bool>(CrossPlatformProperties.AllowSelection);
            }
			
			// Export itself depends on platform support, while the three export detail properties
			// appear only once an export will actually be generated.
			if (string.Equals(propertyName, WebFormProperties.Export)) 
				return IsExportSupported();
			if (string.Equals(propertyName, WebFormProperties.ExportCondition) ||
				string.Equals(propertyName, WebFormProperties.ExportLayout) ||
				string.Equals(propertyName, WebFormProperties.GeneratedExportObjectName)) 
				return ShouldGenerateExport();

            // A custom render is offered only when the grid sits somewhere under a WebFormNode.
            if (string.Equals(propertyName, WebFormProperties.CustomRender))
                return this.FindFirstAscendentOfType<WebFormNode>() != null;

            // All other properties keep the visibility rules of BaseGridNode.
            return base.IsVisibleProperty(propertyName, propertyBag);
		}

		// Reports a value from this class only when it found a non-null one, so any property
		// without a local default goes to the base class.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (string.Equals(propertyName, WebFormProperties.ExportLayout))
				value = null;
			// The generated export object name defaults to a reference to DefaultDataProvider.
			if (string.Equals(propertyName, WebFormProperties.GeneratedExportObjectName))
				value = new KBObjectReference(DefaultDataProvider);
			// ExportLayout stays null at this point, so it also reaches the base class.
			if (value != null)
				return true;
			return base.GetDefaultValue(propertyName, properties, out value);
		}

        // Creates a selection summary node for the grid, gives it one field per grid item and
        // appends it to the web form's contents before returning it.
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)FormDesignerPart);

            // Wizard templates show the summary as a box; all other templates show it as a grid.
            if (IsAWizardTemplate())
            {
                selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Box;
            }
            else
            {
                selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            }

            // The header class is derived from the grid's theme class. For example, ThemeClassGrid
            // "WWGrid" gives "WWGrid_SelectionSummary".
            selectionSummary.FormColHeaderClass = $"{ThemeClassGrid}_SelectionSummary";        
            
            // The field is added to the summary before Fill is called with the item's name.
            foreach (IGridItem i in this.GridItems)
            {
                SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart)FormDesignerPart);
                selectionSummary.Add(field);
                field.Fill(i.Name);
            }

            ((WebFormNode)FormDesignerPart.ModelNode).Contents.Add(selectionSummary);

            return selectionSummary;
        }

        // A nested grid never gets a grid key from this node.
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (base.IsNestedGrid)
                    return false;
                // Otherwise a key is needed when any descendant Action under the columns node has
                // Confirm="Conditional", or when the new row selection is generated.
                return base.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count > 0 ||
                       ShouldGenerateNewRowSelection();
            }
        }

		// True only when the order-by user control and row selection are both generated, and the
		// further conditions below also hold.
		public override bool ShouldGenerateNewCheckAll()
		{
			if (ShouldGenerateOrderByUserControl() && ShouldIncludeRowSelection())
			{
				bool multiRow;
				bool autoRefreshGrid, groupBy;

				// HasMultirrow fills three flags, and any one of them is enough for the check
				// below.
				this.HasMultirrow(out multiRow, out autoRefreshGrid, out groupBy);

				// The grid must also page one page at a time, and the designer's model node must
				// be a WebFormNode. For example, a multirow grid with infinite scrolling returns
				// false.
				return (multiRow || autoRefreshGrid || groupBy) &&
					GetPagingMode() == PagingMode.OnePageAtATime &&
					(((FormDesignerPart) FormDesignerPart).ModelNode as WebFormNode) != null;
			}
			return false;
		}

        // Drops BusinessAnalysisViewNode from the allowed child types when it is not supported for
        // this grid; otherwise the base list is returned unchanged.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (!BusinessAnalysisViewNode.IsSupported(this))
            {
                return base.GetSupportChildsTypes().Where<Type>(c => c != typeof(BusinessAnalysisViewNode));
            }

            return base.GetSupportChildsTypes();
        }

        // Returns an empty string when runtime column selection is off or the
        // "SELDAZOSelectColumn" image is missing. Otherwise it returns column-selection HTML that
        // uses the image's helper set and the SelectColumns variable expression. Nested grids are
        // not excluded here.
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            if (!this.GetAllowRuntimeColumnSelectionValue())
                return string.Empty;
            Image webFormObject = webFormPart.GetWebFormObject<Image>("SELDAZOSelectColumn");
            if (webFormObject == null)
                return string.Empty;

            return WebForm.GetColumnSelectionHTML("tab", "vSELCOL+gridTableCol", Constants.LABELCONTROLNAMEVALUE + WebPanelInternalProperties.INTERNAL_NAME_SEPARATOR + "SelectColumns", "SELDAZOActionGridImage", webFormObject.HelperSet.ToString(), this.GetVariableValueExpression("", "SelectColumns"));
        }
		
		// The markup order is fixed. BeginGrid comes first, then the custom render and the
		// bind/columns openings, then the optional header with the order-by control, the columns,
		// totals and filters. The closings follow, then the footer, EndGrid, and finally the
		// drag-and-drop helper outside the grid.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder result = new StringBuilder();
			Settings.WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>();

            Dictionary<string, object> options = new Dictionary<string, object>();
            // Only SDT grids record their collection member, and only grids with a base
            // transaction record the base table expression.
            if (GridType == GridType_Enum.SDTGrid)
			    options.Add("SdtColMember", GetSDTCollection());

			if (BaseTrn != null)
				options.Add("ControlBaseTable", BaseTrn.GetVariableValueExpression(FormDesignerPart.ModelNode));

			// BeginGrid receives the grid variable expression, the grid id, the conditions, the
			// orders and the row limit.
			result.Append(WebForm.BeginGrid(this.GetVariableValueExpression(string.Empty, "Grid"), GridId.ToString(), conditions, orders, maxRows));

            if (CustomRender != null)
                result.Append(CustomRender.RenderHtml(RenderMode_Enum.View));

            options.Add("AllowSelection", AllowSelection);

            // Multiple-selection drag and drop turns on both drag and drop; otherwise each one
            // follows its own property.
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
            
			// The totals variable and the row limit open the data binding before any columns are
			// written.
			result.Append(GridBindBegin(Variable_GridTotals, maxRows));

			result.Append(WebForm.ColumnsBegin(settings.UseThemeClassesForGrid, true));

			// The header row opening and closing use the same HasTitle test, so they always pair
			// up. Without a title, the order-by control is written directly among the columns.
			if (HasTitle())
				result.Append(WebForm.HeaderRowBegin(this.GetVariableValueExpression(string.Empty, "GridTitleRowVisible"), settings.UseThemeClassesForGrid));
			if (ShouldGenerateOrderByUserControl())
				result.Append(OrderByUserControl());

			if (HasTitle())
				result.Append(WebForm.HeaderRowEnd());

			result.Append(GridColumnsWebForm(webFormPart));

			// Totals markup is appended only when GridTotalsWebForm returns a non-empty string.
			string totalsControl = GridTotalsWebForm();
			if (!string.IsNullOrEmpty(totalsControl))
				result.Append(totalsControl);

			if (HasGridFilters())
                result.Append(GetFilterWebForm());

            result.Append(WebForm.ColumnsEnd());
			// GridBindEnd receives true only for grids of type WithBaseTable.
			result.Append(WebForm.GridBindEnd(GridType == GridType_Enum.WithBaseTable));

			// The footer is written only for an underlined control, after the binding closes but
			// still inside the grid.
			if (IsUnderlinedControl())
				result.Append(GridFooterWebForm());
			
			result.Append(WebForm.EndGrid());

			// The drag-and-drop helper is appended after EndGrid, so it sits outside the grid
			// markup.
			result.Append(HelperDragDropWebForm());

			return result.ToString();
		}

		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			//in OrderBy control the Parameters can be overwritten
			if (string.Equals(method.DefinitionName, "OrderByUCClick"))
				return true;	
			return base.KeepUserParameters(method);
		}
        // Builds the same select-columns image through WebLayoutHelper instead of raw HTML. It
        // skips nested grids, and its eventGX parameter points at the SelectColumns variable
        // expression.
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetAllowRuntimeColumnSelectionValue() && !this.IsNestedGrid)
            {
                Image webFormObject = webFormPart.GetWebFormObject<Image>("SELDAZOSelectColumn");

                if (webFormObject != null)
                {
                    var p = new Dictionary<string, object>();
                    p["eventGX"] = this.GetVariableValueExpression("", "SelectColumns");

                    return WebLayoutHelper.Image(this.GetVariableValueExpression("", "SelectColumns"), "SELDAZOActionGridImage", webFormObject.HelperSet.ToString(), p);
                }
            }
            // Returns null here, not an empty string, when selection is off, the grid is nested or
            // the image is missing.
            return null;
        }
    }
	#endregion
}
