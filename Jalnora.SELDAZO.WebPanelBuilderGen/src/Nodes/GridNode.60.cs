/*
 * Builds the web panel grid node: it declares controls, variables and events through class
 * attributes, and decides which grid properties are shown and what defaults they take. Property
 * visibility and defaults depend on export support, the AllowSelection value and the form's web
 * form generator. GridWebForm assembles the grid markup from the designer settings and the node's
 * flags. When a check-all variable or an order-by control is needed, the markup is wrapped in a
 * one-row container table. Other members decide whether a grid key, grid settings, runtime column
 * selection markup or a selection summary are produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Nodes;
using Jalnora.SELDAZO.Nodes.Grids;
using Jalnora.SELDAZO.Nodes.Grids.Columns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Node Definition
    // Each ControlDef, VariableDef and MethodDef name in the attributes below embeds the
    // {InternalName} placeholder, so for a grid named Grid1 the OrderByUC template reads
    // OrderByUC_Grid1.
    [NodeDefinition("Grid", false, @"LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "GridFiltersUC_{InternalName}",
       false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "GridTotalsUC_{InternalName}",
        false)]
    #endregion
    #region Variables

    #region ControlDef
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected,
        "Export_{InternalName}",
        false)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected,
        "'Export_{InternalName}'", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected,
        "ColumnFilterSections_{InternalName}",
        false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected,
        "K2BSelectColumns{InternalName}",
        false)]
    #region Orderby
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected,
        "OrderByUC_{InternalName}",
        false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected,
        "OrderByUC_{InternalName}.OrderByChanged", true)]
    #endregion
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, @"'U_OnLineActivate({InternalName})'", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected,
        "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected,
        "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicClientSide, "'ToggleContentView_{InternalName}'",
        true)]
    #endregion

    #endregion
    /// <summary>
    /// Implements Web Grid specialization for WebPanels.
    /// </summary>
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Handles a small set of property names and passes every other name to the base class.
        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ExportLayout":
                case "GeneratedExportObjectName":
                case "ExportCondition":
                    // All three export-detail properties share one rule, so they appear or
                    // disappear together when export generation is turned on or off.
                    return ShouldGenerateExport();
                case "Export":
                    return IsExportSupported();
                case "GenerateOnLineActivateEvent":
                    // Reads AllowSelection from the bag being edited rather than from the node, so
                    // the visibility follows the value currently shown to the user.
                    return propertyBag.GetPropertyValue<bool>("AllowSelection");
                case "CustomRender":
                    // The cast throws InvalidCastException if FormNode is not a WebFormNode; any
                    // generator other than None makes CustomRender visible.
                    return (((WebFormNode)this.FormNode).WebFormGenerator != WebFormGenerators_Enum.None);
            }

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        // Returning true means this method supplied the default, so the base class is only
        // consulted for names not listed here.
        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ExportLayout":
                    // If the web panel has no export layout, the default stays null but true is
                    // still returned, so the base default is not used for this property.
                    value = null;
                    var exportLayout = ((Jalnora.SELDAZO.ObjectDesigner.Generator.WebPanelNode)this.FormNode).ExportLayout;
                    if (exportLayout != null)
                    {
                        value = new KBObjectReference(exportLayout);
                    }
                    return true;
                case "GeneratedExportObjectName":
                    // Joins the KB object name and the grid name with no separator; for example
                    // Customers and Grid1 give CustomersGrid1, which replaces the <ObjectName>
                    // token in the default pattern.
                    string name = base.KBObject.Name + Name;
                    value = ExportHelpers.GetDefaultValueGeneratedExportObjectName(base.KBObject).Replace("<ObjectName>", name);
                    return true;
                case "AllowRuntimeColumnSelection":
                    // The default is computed from the current form node each time it is
                    // requested, so it follows later changes to that node.
                    value = IsAllowRuntimeColumnSelectionSupported((WebFormNode)this.FormNode);
                    return true;
                default:
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
        }

        // Creates a summary rendered as a grid, with one field per grid item in GridItems order;
        // if there are no grid items, the summary has no fields.
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)base.FormNode);
            selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            selectionSummary.InternalName = Name + "_SelectionSummary"; 

            foreach (IGridItem gridItem in GridItems)
            {
                SelectionSummaryFieldNode fieldCol = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart)base.FormNode);
                // Each summary field takes its grid item's internal name, which is what links the
                // field back to that column.
                fieldCol.InternalName = gridItem.InternalName;
                selectionSummary.Items.Add(fieldCol);
            }

            return selectionSummary;
        }


        #region KeepUserParameters

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // Nested grids never get a grid key, even when their columns have conditional
                // confirmations.
                if (this.IsNestedGrid)
                    return false;
                // The XPath .//Action matches actions at any depth under the columns node, so a
                // single conditional-confirm action anywhere is enough to require the key.
                return base.GetChildByType<Jalnora.SELDAZO.Nodes.Grids.Columns.GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0 || ShouldGenerateNewRowSelection();
            }
        }
        #endregion

        public override bool ShouldGenerateNewCheckAll()
        {
            // SDT collection editors never get the new check-all, whatever their multirow
            // settings.
            if (((WebFormNode)this.FormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractSDTCollectionEditor)
            {
                bool isMultirrow, isMultirrowable, isGridMultirrow;
                HasMultirrow(out isMultirrow, out isMultirrowable, out isGridMultirrow);
                // The isMultirrow output is not used; check-all is produced when the grid is
                // multirowable or a grid multirow.
                return isMultirrowable || isGridMultirrow;
            }
            return false;
        }
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Drops BusinessAnalysisViewNode from the allowed child types when that view is not
            // supported for this grid.
            if (!BusinessAnalysisViewNode.IsSupported(this))
                return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));

            return base.GetSupportChildsTypes();
        }

        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // Returns an empty string, not null, when column selection is off; the abstract-layout
            // variant below returns null instead.
            if (!AllowRuntimeColumnSelection)
                return string.Empty;

            // The image is looked up by name inside the given web form part; if it is missing, no
            // selection control is emitted.
            var imageSelectColumns = webFormPart.FindObject<Image>("K2BSelectColumn");
            if (imageSelectColumns == null)
                return string.Empty;
            // Level comes from the image's WebFormObject view and is passed as text;
            // HideShowColumns is the subroutine the image triggers.
            return Jalnora.Genexus.Common.Helpers.WebForm.Image(SelectColumns, "K2BActionGridImage", ((WebFormObject)imageSelectColumns).Level.ToString(), HideShowColumns);
        }

        // The dictionary capacities of 2 are only initial sizes; parameters can hold up to seven
        // entries.
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings s = ((FormDesignerPart)base.FormNode).GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder ret = new StringBuilder();
            Dictionary<string, object> parameters = new Dictionary<string, object>(2);
            Dictionary<string, object> parametersColOrder = new Dictionary<string, object>(2);

            // Row selection turns sorting off and fixes the selection column at width 20 without
            // auto-resize; otherwise SupportGrid forces Sortable false, and only then does the
            // GridSortable setting decide.
            if (ShouldIncludeRowSelection())
            {
                parameters.Add("Sortable", false);
                parametersColOrder.Add("ColAutoResize", false);
                parametersColOrder.Add("ColWidth", 20);
            }
            else if (s.SupportGrid)
            {
                parameters.Add("Sortable", false);
            }
            else
            {
                parameters.Add("Sortable", s.GridSortable);
            }
            if (CustomRender != null)
            {
                parameters.Add("SflRender", CustomRender.GetTagFromEnum());
            }
            parameters.Add("AllowSelection", AllowSelection);

            // Multiple-selection drag and drop enables both flags; otherwise AllowDrag and
            // AllowDrop are added independently, and a false flag adds no entry at all.
            if (HasMultipleSelectionDragAndDrop())
            {
                parameters.Add("AllowDrag", true);
                parameters.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    parameters.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    parameters.Add("AllowDrop", true);
                }
            }
            if (GridType == GridType_Enum.SDTGrid)
            {
                parameters.Add("SdtColMember", GetSDTCollection());
            }
            if (base.BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
                parameters.Add("ControlBaseTable", base.BaseTrn.GetPropertyValue<QualifiedName>(StructurePart.PROPERTY_Name).ToWebFormString(WebPart));

            // This condition must match the one that closes the table below, or the BeginTable,
            // BeginRow and BeginCell tags would be left unbalanced.
            if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
            {
                ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(TableGridContainer, s.TableGridContainerClass));
                ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginRow());
                ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
                // Cell layout: with both features the row is [CheckAll][Grid][OrderBy]; with only
                // check-all it is [CheckAll][Grid]; with only order-by it is [Grid][OrderBy].
                if (ShouldGenerateNewCheckAll())
                {
                    ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Variable(CheckAll, s.CheckAllClass));
                    ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
                    ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
                }
            }

            ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(Grid, GridClass.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, parameters));

            if (ShouldIncludeRowSelection())
            {
                // The selection variable is written before the other columns, so it becomes the
                // grid's first column and takes the fixed-width parameters.
                ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(ItemSelected, "", "", true, parameters: parametersColOrder));
            }
            ret.AppendLine(base.GetChildByType<GridColumnsNode>().ToWebForm(webFormPart));
            // GridEnd closes the grid opened by BeginGrid, after the selection column and all
            // column markup.
            ret.AppendLine(GridEnd());

            if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
                    ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.BeginCell());
                    // The tag is written inline as a literal string; GridOrders and
                    // SelectedOrderBy are emitted with an "&amp;" prefix, so in the markup they
                    // bind to the variables declared as GridOrders_{InternalName} and
                    // SelectedOrderBy_{InternalName}.
                    ret.AppendLine(@"<gxK2BOrderBy ControlName =""" + OrderByUC + @""" GridOrders=""&amp;" + GridOrders + @""" SelectedOrderBy=""&amp;" + SelectedOrderBy + @""" />");
                }
                // Closes whichever cell is still open, holding either the grid or the order-by
                // control, then the row and the table.
                ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndCell());
                ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndRow());
                ret.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }

            return ret.ToString();
        }

        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            // The OrderByUCClick event always keeps user parameters, whatever the base class would
            // decide.
            if (method.GetName() == "OrderByUCClick")
                return true;
            return base.KeepUserParameters(method);
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            // Returns null in each case where no control is produced: selection off, procedure
            // objects, or no image found.
            if (!AllowRuntimeColumnSelection)
                return null;

            if (IsProcedure(this))
                return null;

            // Unlike the web form variant, the image is fetched from the KB model by qualified
            // name, not from inside the form part.
            Image imageSelectColumns = (Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));
            if (imageSelectColumns == null)
                return null;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The subroutine is passed as the eventGX parameter instead of as a separate argument.
            parameters["eventGX"] = HideShowColumns;

            return WebLayoutHelper.Image(SelectColumns, "K2BActionGridImage", ((WebFormObject)imageSelectColumns).Level.ToString(), parameters);
        }

        // The checks run in order: a true from the base class wins even if the
        // GenerateGridSettings setting is off; then the setting, then the generator, decide.
        public override bool ShouldGenerateGridSettings()
        {
            WebPanelDesignerSettings s = ((FormDesignerPart)base.FormNode).GetSettingsProperties<WebPanelDesignerSettings>();

            if (base.ShouldGenerateGridSettings())
            {
                return true;
            }

            if (!s.GenerateGridSettings)
            {
                return false;
            }

            // Any generator other than None stops grid settings from being generated here.
            if (((WebFormNode)this.FormNode).WebFormGenerator != WebFormGenerators_Enum.None)
            {
                return false;
            }

            // When all earlier checks pass, grid settings are generated only if runtime column
            // selection is allowed.
            return AllowRuntimeColumnSelection;
        }
    }
}
