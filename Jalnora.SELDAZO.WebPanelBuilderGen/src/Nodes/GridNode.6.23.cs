/*
 * Generates source text for a grid node in a web panel designer. Each public method builds a block
 * of statements line by line in a StringBuilder and returns it, or returns null when the feature
 * it serves is turned off, so that no body is produced. The class attributes declare the
 * variables, controls, events and subroutines a grid can need. The
 * BaseDesignerNodeMethodImplementer attribute links each method to one of those entries.
 * ApplyGridConfiguration emits "Do" calls to the LoadAvailableColumns, ApplyFreezeColumnTitles and
 * HideShowColumns procedures. Generated names come from GetVariableName, GetControlName and
 * GetProcedureFullName, called on this node or on the form's root WebFormNode.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Properties;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Abstracts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.ImportExport;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Descriptors.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using AttributeNode = Jalnora.SELDAZO.ObjectDesigner.AttributeNode;
using System.Runtime.CompilerServices;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each declaration below pairs a logical name with a template built around {InternalName},
    // giving every grid on a form its own generated names. Some logical names passed to
    // GetVariableName further down, such as GridColumns, GridColumn, SelectedOrderBy and
    // FreezeColumnTitles, are declared here. Others, such as OrderedBy, CurrentPage and
    // GridConfiguration, are not declared in this list.
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Shared, "'U_OnLineActivate({InternalName})'", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, IStandardActionsSecurity, IGenerateObject
    {
        // Linked to the OrderByUCClick entry, whose event template names the OrderByChanged event
        // of the OrderByUC control. The returned text is the body of that handler.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            // Without the order-by user control there is no event to handle, so no body is
            // generated.
            if (!this.ShouldGenerateOrderByUserControl())
            {
                return null;
            }
            StringBuilder builder = new StringBuilder();
            // Copies the order the user picked into the OrderedBy variable, producing a line of
            // the form "&a = &b".
            builder.AppendLine("&" + this.GetVariableName("OrderedBy") + " = &" + this.GetVariableName("SelectedOrderBy"));
            // The grid-settings copy is written only when grid settings and the order-by UI are
            // both generated. It must come after the line above, because it reads OrderedBy.
            if (this.ShouldGenerateGridSettings() && this.ShouldGenerateOrderByUI())
            {
                builder.AppendLine("&" + this.GetVariableName("GridSettingsOrderedBy") + " = &" + this.GetVariableName("OrderedBy"));
            }
            BaseGridNode.GridType_Enum local_gridType = this.GridType;
            // A direct cast, so a FormWithLayoutPart of any other type throws InvalidCastException
            // here.
            WebPanelDesignerSettings webPanelSettings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormWithLayoutPart).GetSettingsProperties<WebPanelDesignerSettings>();
            // An exact, case-sensitive string match; any other behavior value counts as not going
            // to the first page.
            bool goToFirstPage = webPanelSettings.OrderByChangeBehavior == "GoToFirstPage";
            string gridName = this.GetControlName("Grid");
            // These grid types page through CurrentPage, so going to the first page means
            // resetting that variable to 1 before refreshing. For example, a DataProviderGrid with
            // GoToFirstPage yields two lines: the reset, then "<grid>.Refresh()".
            if (local_gridType == BaseGridNode.GridType_Enum.None
                || local_gridType == BaseGridNode.GridType_Enum.WithoutBaseTable
                || local_gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                if (goToFirstPage)
                {
                    builder.AppendLine("&" + this.GetVariableName("CurrentPage") + " = 1");
                }
                builder.AppendLine(gridName + ".Refresh()");
            }
            else if ((local_gridType == BaseGridNode.GridType_Enum.WithBaseTable || local_gridType == BaseGridNode.GridType_Enum.SDTGrid) && goToFirstPage)
            {
                builder.AppendLine(gridName + ".FirstPage()");
            }
            else
            {
                builder.AppendLine(gridName + ".Refresh()");
            }
            return builder.ToString();
        }

        // Produces the LoadAvailableColumns procedure body, which ApplyGridConfiguration calls
        // before it loads the saved configuration.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            IEnumerable<AttributeNode> attributesList;
            IEnumerable<VariableNode> variablesSelectList;
            IEnumerable<SDTVariableNode> sdtSelectList;
            // Both checks must pass. The second also fills the three out lists used by the loops
            // below.
            if (!this.GetAllowRuntimeColumnSelectionValue())
            {
                return null;
            }
            if (!this.ShouldGenerateRuntimeColumnSelection(out attributesList, out variablesSelectList, out sdtSelectList))
            {
                return null;
            }
            StringBuilder builder = new StringBuilder();
            // Column and configuration variables are resolved on the root form node rather than on
            // the grid. If the root is not a WebFormNode, "as" gives null and the next line throws
            // NullReferenceException.
            WebFormNode webFormNode = this.FormWithLayoutPart.RootNode as WebFormNode;
            // The collection is recreated first, so running the generated procedure again does not
            // append duplicate columns.
            builder.AppendLine("&" + webFormNode.GetVariableName("GridColumns") + " = new()");
            // Each column emits five lines: a new item, its name, its title, its visibility, and
            // its addition to the collection. Attribute columns use the bare attribute name.
            foreach (AttributeNode attribute in attributesList)
            {
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + " = new()");
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".AttributeName = !\"" + attribute.Name + "\"");
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".ColumnTitle = " + (attribute as IVariable).ColumnTitle.ToVariableSet());
                builder.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webFormNode.GetVariableName("GridColumn"), attribute.Show));
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumns") + ".Add(&" + webFormNode.GetVariableName("GridColumn") + ")");
            }
            foreach (VariableNode variable in variablesSelectList)
            {
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + " = new()");
                // Variable columns are marked with a leading "&" inside the quoted name; a
                // variable Total would be stored as "&Total". This keeps them distinct from
                // attributes with the same name.
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".AttributeName = !\"&" + variable.Name + "\"");
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".ColumnTitle = " + (variable as IVariable).ColumnTitle.ToVariableSet());
                builder.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webFormNode.GetVariableName("GridColumn"), (variable as IShow).Show));
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumns") + ".Add(&" + webFormNode.GetVariableName("GridColumn") + ")");
            }
            foreach (SDTVariableNode SDT in sdtSelectList)
            {
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + " = new()");
                // SDT columns get an "SDT:" prefix in the stored name, a third naming form beside
                // the bare attribute name and the "&" prefix.
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".AttributeName = !\"SDT:" + SDT.Name + "\"");
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumn") + ".ColumnTitle = " + (SDT as IVariable).ColumnTitle.ToVariableSet());
                builder.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webFormNode.GetVariableName("GridColumn"), SDT.Show));
                builder.AppendLine("&" + webFormNode.GetVariableName("GridColumns") + ".Add(&" + webFormNode.GetVariableName("GridColumn") + ")");
            }
            // Written after all three loops, so the configuration gets the full list. When every
            // list is empty, it still gets the freshly created empty collection.
            builder.AppendLine("&" + webFormNode.GetVariableName("GridConfiguration") + ".GridColumns = &" + webFormNode.GetVariableName("GridColumns"));
            return builder.ToString();
        }

        // Produces the ApplyFreezeColumnTitles procedure body, which ApplyGridConfiguration calls
        // only under the same HasColumnTitlesExpression check.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            if (!this.HasColumnTitlesExpression())
            {
                return null;
            }
            StringBuilder builder = new StringBuilder();
            WebFormNode webFormNode = this.FormWithLayoutPart.RootNode as WebFormNode;
            // Reads the flag from GridConfiguration. The generated call order puts this after
            // K2BLoadGridConfiguration, so the loaded value is the one used.
            builder.AppendLine("&" + this.GetVariableName("FreezeColumnTitles") + " = &" + webFormNode.GetVariableName("GridConfiguration") + ".FreezeColumnTitles");
            // AppendFreezeColumnTitlesClass adds the statements that apply the flag through the
            // grid's ClassCollection variable.
            builder.AppendFreezeColumnTitlesClass(this.GetVariableName("FreezeColumnTitles"), this.GetVariableName("ClassCollection"));
            return builder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            // When no grid configuration is generated, none of the procedure calls below are
            // emitted.
            if (!this.ShouldGenerateGridConfiguration())
            {
                return null;
            }
            WebFormNode webFormNode = this.FormWithLayoutPart.RootNode as WebFormNode;
            StringBuilder builder = new StringBuilder();
            // LoadAvailableColumns runs before the load call, so the default column list is
            // already in GridConfiguration when that variable is passed to
            // K2BLoadGridConfiguration.
            if (this.ShouldGenerateAllowRuntimeColumnSelection())
            {
                builder.AppendLine("Do " + this.GetProcedureFullName("LoadAvailableColumns"));
            }
            // Passes &Pgmname, the program name as a quoted literal with the "!" prefix, and the
            // form-level GridConfiguration variable.
            builder.AppendLine("K2BLoadGridConfiguration.Call(&Pgmname,!\"" + this.GetProgramName() + "\",&" + webFormNode.GetVariableName("GridConfiguration") + ")");
            if (this.HasColumnTitlesExpression())
            {
                // Comes after the load, so the freeze flag it reads is the loaded one.
                builder.AppendLine("Do " + this.GetProcedureFullName("ApplyFreezeColumnTitles"));
            }
            // Same condition as the LoadAvailableColumns call above, so HideShowColumns is emitted
            // only when the column list was built, and always after the load.
            if (this.ShouldGenerateAllowRuntimeColumnSelection())
            {
                builder.AppendLine("Do " + this.GetProcedureFullName("HideShowColumns"));
            }
            return builder.ToString();
        }
    }
}
