/*
 * Builds the designer node for a data grid on a web form. It decides which grid properties the
 * editor shows and what their defaults are, and it can generate a selection summary from the
 * grid's items. It also renders the grid's web-form markup as a string, using the columns child
 * for the column content and adding a surrounding top-bar table when a check-all box or an
 * order-by control is needed. The class attributes declare the events, variables and controls the
 * generator creates for each grid. Most members cast GetBubbleOwner() to FormDesignerPart, so the
 * node must be owned by one before they run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Designer.Forms;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Settings.OnLineActivate;
using Jalnora.SELDAZO.Common.Tools;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Security;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Layout.FormModel.WebForm;
using Jalnora.Genexus.Common.Objects.Layout.FormModel;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.Genexus.Common.Parts.Layout.WebForm;
using Jalnora.Genexus.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern carries the {InternalName} placeholder, so the declared events, variables
	// and controls get names tied to this particular grid.
	[CodeParseHelper.MethodDef("HideShowColumns", CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.Internal, @"'E_HideShowColumns({InternalName})'", true)]
	[CodeParseHelper.MethodDef("OnLineActivateSubroutine", CodeParseHelper.MethodType_Enum.Normal, CodeParseHelper.MethodVisibilityType_Enum.Public, @"'U_OnLineActivate({InternalName})'", true)]
	[CodeParseHelper.MethodDef("OnLineActivateEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Internal, @"{InternalName}.OnLineActivate", true)]
	[CodeParseHelper.MethodDef("SelectColumns", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Internal, @"'E_SelectColumns({InternalName})'", true)]
	[CodeParseHelper.MethodDef("OrderByUCClick", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Internal, @"OrderByUC_{InternalName}.OrderByChanged", true)]
	[CodeParseHelper.MethodDef("ExportEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Internal, @"'Export_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("SwitchToGridView", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, @"'ToggleContentView_{InternalName}'", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Script, "GridTotal_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Script, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Script, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Script, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Script, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Script, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Script, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Script, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Script, "GridColumns_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Script, "Export_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Normal, ControlVisibilityType_Enum.Script, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Normal, ControlVisibilityType_Enum.Script, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Normal, ControlVisibilityType_Enum.Script, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Normal, ControlVisibilityType_Enum.Script, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Normal, ControlVisibilityType_Enum.Script, "SELDAZOSelectColumns{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
        // Reads the row classes from the GridColumnsNode child; the null-conditional returns null
        // instead of throwing when the grid has no columns child yet.
        public ConditionalThemeClasses ConditionalRowClasses
        {
            get
            {
                return this.GetChildByType<GridColumnsNode>()
                    ?.ConditionalRowClasses;
            }
        }

        // Handles special cases first and passes every other property to the base class. The
        // export fields depend on whether export is generated, and Export depends on whether it is
        // supported. GenerateOnLineActivateEvent depends on the AllowSelection value in the bag
        // being edited, not on this node's field, so it follows unsaved edits. CustomRender is
        // shown only outside absolute layout.
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            #region Export
            if (propertyName == "GeneratedExportObjectName" || propertyName == "ExportCondition" || propertyName == "ExportLayout")
            {
                return this.ShouldGenerateExport();
            }

            if (propertyName == "Export")
            {
                return this.IsExportSupported();
            }
            #endregion

            #region AllowSelection
            if (propertyName == "GenerateOnLineActivateEvent")
            {
                return propertyBag.GetPropertyValue<bool>("AllowSelection");
            }
            #endregion

            #region Enable CustomRender only in responsive way GXUI-16195
            if (propertyName == "CustomRender")
            {
	            // This assumes the owner is a FormDesignerPart whose root is a WebFormNode. If the
	            // root is something else, the as-cast yields null and the next line throws when it
	            // reads LayoutMode.
	            WebFormNode webForm = ((FormDesignerPart)this.GetBubbleOwner()).RootNode as WebFormNode;
	            return webForm.LayoutMode != LayoutMode_Enum.Absolute;
            }
            #endregion

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        // Returns true for the two export properties even when value stays null. This means
        // "handled, no default" for ExportLayout when no default layout is configured, and it
        // keeps the base class from supplying one.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            #region ExportLayout
            if (propertyName == "ExportLayout")
            {
                if (ExportSettings.DefaultExportLayout != null)
                    value = new KBObjectReference(ExportSettings.DefaultExportLayout);
                return true;
            }
            #endregion

            #region GeneratedExportObjectName
            if (propertyName == "GeneratedExportObjectName")
            {
                // Example: a KB object named Customers with a grid named Grid1 gives
                // "CustomersGrid1". A pattern of "Exp<ObjectName>" then becomes
                // "ExpCustomersGrid1". A pattern without the token is returned unchanged.
                string objectName = this.KBObject.Name + this.Name;
                value = ExportSettings.GeneratedExportObjectNamePattern.Replace("<ObjectName>", objectName);
                return true;
            }
            #endregion

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        #region SelectionSummary
        // Creates the summary node, registers it under "<grid name>_SelectionSummary", adds it to
        // the owning part and sets it to grid rendering. It then adds one field node per grid
        // item, in GridItems order, each pointing at that item's reference. An empty GridItems
        // yields a summary with no fields.
        override internal SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode result = new SelectionSummaryNode(this, (FormDesignerPart)this.GetBubbleOwner());
            result.AddBubbleOwnerReference(this.Name + "_SelectionSummary");
            ((FormDesignerPart)this.GetBubbleOwner()).AddNode(result);
            result.SetRenderValue(SelectionSummaryNode.GridSummaryRender_Enum.Grid);
            foreach (IGridItem attribute in this.GridItems)
            {
                SelectionSummaryFieldNode constant = new SelectionSummaryFieldNode(result, (FormDesignerPart)this.GetBubbleOwner());
                constant.SetReferenceValue(attribute.ItemReference);
                result.Children.Add(constant);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Gets a value indicating whether [need generate grid key].
        /// </summary>
        /// <value>
        /// <c>true</c> if [need generate grid key]; otherwise, <c>false</c>.
        /// </value>
        internal override bool NeedGenerateGridKey =>
            !this.IsNestedGrid &&
            (this.GetChildByType<GridColumnsNode>()?.SelectElements(@".//Action[@Confirm = ""Conditional""]").Count() > 0 ||
             this.ShouldGenerateNewRowSelection());

        // Returns false for legacy layouts. Otherwise it returns true only when the pager reports
        // a max-row pager or one-page-at-a-time, and the paging mode is OnePageAtATime. For
        // example, a one-page-at-a-time pager under a different paging mode gives false.
        public override bool ShouldGenerateNewCheckAll()
        {
            //Check new features are not being used at the same time.
            bool hasMultirrow;
            bool hasMaxRowInPager, hasOnePageAtATime;

            if ((((FormDesignerPart)this.GetBubbleOwner()).RootNode as WebFormNode).IsLegacyLayout)
                return false;

            // Fills the three flags from the current pager setup; only the two pager flags affect
            // the result.
            HasMultirrow(out hasMultirrow, out hasMaxRowInPager, out hasOnePageAtATime);
            if (hasMaxRowInPager || hasOnePageAtATime)
                return this.GetPagingMode() == PagingMode.OnePageAtATime;
            else
                return false;
        }

        // Removes BusinessAnalysisViewNode from the allowed child types when this grid cannot host
        // one, so the designer does not offer it. Otherwise it keeps the base list as is.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (!BusinessAnalysisViewNode.IsSupported(this))
            {
                return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
            }
            else
            {
                return base.GetSupportChildsTypes();
            }
        }

        // Returns an empty string when runtime column selection is off or the select-column image
        // is missing from the model. In that case the grid gets no column-chooser icon.
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            if (!this.GetAllowRuntimeColumnSelectionValue())
            {
                return string.Empty;
            }
            Jalnora.Genexus.Common.Objects.Image image = (Jalnora.Genexus.Common.Objects.Image)Jalnora.Genexus.Common.Objects.Image.Get(((FormDesignerPart)this.GetBubbleOwner()).Model, "SELDAZOSelectColumn");
            if (image == null)
            {
                return string.Empty;
            }

            // The icon uses the SelectColumns control name and is wired to the SelectColumns event
            // declared on the class.
            string icon = WebLayoutHelper.Image(this.GetControlName("SelectColumns"),
                "SELDAZOActionGridImage",
                image.ImageIndex.ToString(),
                this.GetMethodNameForEvent("SelectColumns"));

            return icon;
        }

        // Builds two parameter sets. parameters holds grid-level options, and gridParms holds
        // options for the row-selection checkbox column. The grid markup is written between
        // optional top-bar table tags.
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.GetBubbleOwner())
                .GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder strGrid = new StringBuilder();
            Dictionary<string, object> parameters = null;
            Dictionary<string, object> gridParms = null;

            // The capacity of 2 is only the starting size; several keys may be added below and the
            // dictionaries grow as needed.
            parameters = new Dictionary<string, object>(2);
            gridParms = new Dictionary<string, object>(2);

            // With row selection, sorting is turned off whatever the settings say, and the
            // checkbox column gets a fixed 20 width with auto-resize off. Without it, sorting
            // follows AllowSorting unless SortableOnlyWithPlusButton forces it off.
            if (ShouldIncludeRowSelection())
            {
                parameters.Add("Sortable", false);
                gridParms.Add("ColAutoResize", false);
                gridParms.Add("ColWidth", 20);
            }
            else
            {
                if (settings.SortableOnlyWithPlusButton)
                {
                    parameters.Add("Sortable", false);
                }
                else
                {
                    parameters.Add("Sortable", settings.AllowSorting);
                }
            }

            if (this.CustomRender != null)
            {
                parameters.Add("SflRender", this.CustomRender.ToSFLRender());
            }
            parameters.Add("AllowSelection", this.AllowSelection);

            // Dictionary.Add throws on a duplicate key. This if/else therefore adds AllowDrag and
            // AllowDrop at most once each: both are forced on for multiple-selection drag and
            // drop, otherwise each follows its own flag.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                parameters.Add("AllowDrag", true);
                parameters.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                {
                    parameters.Add("AllowDrag", true);
                }
                if (this.AllowDrop)
                {
                    parameters.Add("AllowDrop", true);
                }
            }

            if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                parameters.Add("SdtColMember", this.GetSDTCollection());
            }

            // The base table is passed only for base-table grids that have a transaction; SDT
            // grids get their collection member instead.
            if (this.BaseTrn != null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                parameters.Add("ControlBaseTable", this.BaseTrn.GetBaseTable(((FormDesignerPart)this.GetBubbleOwner()).Model));
            }

            //Table top-bar zone
            if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
            {
                // Opens a div, row and cell that are closed at the end under the same condition.
                // Both checks are evaluated again there, so they must give the same answer both
                // times or the markup is left unbalanced.
                strGrid.Append(Helper.DivHead(this.GetControlName("TableGridContainer"), settings.GridMarkupClass));
                strGrid.Append(Helper.RowHead());
                strGrid.Append(Helper.CellHead());

                // Select All column
                if (this.ShouldGenerateNewCheckAll())
                {
                    // The check-all box gets its own cell, and a fresh cell is opened for the
                    // grid.
                    strGrid.Append(Helper.CheckAll(this.GetVariableName("CheckAll"), settings.HasPager));
                    strGrid.Append(Helper.CellTail());
                    strGrid.Append(Helper.CellHead());
                }
            }

            // UseCustomPaging is passed as its ToString text, and maxRows is wrapped as a nullable
            // int for the call.
            strGrid.Append(WebForm.BeginGrid(this.GetControlName("Grid"), this.UseCustomPaging().ToString(), conditions, orders, (int?)maxRows, BackColorStyle_Enum.Report, 1, 0, parameters));

            // ItemSelected variable
            if (this.ShouldIncludeRowSelection())
            {
                // The ItemSelected variable becomes the grid's first column and takes the checkbox
                // sizing from gridParms.
                strGrid.Append(WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, gridParms));
            }

            // Paint Columns    
            strGrid.Append(this.GetChildByType<GridColumnsNode>().NodePaintedResponsive(webFormPart));

            // Ends the grid element; anything appended after this lies outside the grid.
            strGrid.Append(WebForm.EndGrid());

            if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
            {
                if (this.ShouldGenerateOrderByUserControl())
                {
                    // The order-by control goes in a separate cell after the grid. It is bound to
                    // the GridOrders and SelectedOrderBy variables declared on the class.
                    strGrid.Append(Helper.CellTail());
                    strGrid.Append(Helper.CellHead());
                    // Variable references in the markup are written with an ampersand, and it is
                    // escaped as "&amp;" so the attribute stays valid XML.
                    strGrid.Append(@"<gxSELDAZOOrderBy ControlName =""" + this.GetControlName("OrderByUC") + @""" GridOrders=""&amp;" + this.GetVariableName("GridOrders") + @""" SelectedOrderBy=""&amp;" + this.GetVariableName("SelectedOrderBy") + @""" />");
                }
                // Closes the cell, row and div opened before the grid.
                strGrid.Append(Helper.CellTail());
                strGrid.Append(Helper.RowTail());
                strGrid.Append(Helper.DivTail());
            }

            return strGrid.ToString();
        }

        // Keeps user-written parameters for the OrderByUCClick event and defers to the base class
        // for every other method.
        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            if (Helper.AreEqual(method.Name, "OrderByUCClick"))
                return true;

            return base.KeepUserParameters(method);
        }

        // Unlike getRuntimeColumnSelectionWebForm, this returns null rather than an empty string
        // when it produces nothing. It also returns null when the selection image is set to
        // hidden. It looks the image up through KBObject.Get with the Image class and passes the
        // event through the eventGX parameter entry.
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            if (!this.GetAllowRuntimeColumnSelectionValue())
            {
                return null;
            }
            if (this.HideColumnSelectionImage())
            {
                return null;
            }
            Jalnora.Genexus.Common.Objects.Image image = (Jalnora.Genexus.Common.Objects.Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
            if (image == null)
            {
                return null;
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["eventGX"] = this.GetMethodNameForEvent("SelectColumns");
            return WebLayoutHelper.Image(this.GetControlName("SelectColumns"),
                "SELDAZOActionGridImage",
                image.ImageIndex.ToString()
                , parameters);
        }
    }
}
