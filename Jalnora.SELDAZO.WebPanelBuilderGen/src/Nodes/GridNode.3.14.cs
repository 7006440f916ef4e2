/*
 * Builds the web form markup for a grid node, and uses attributes to declare the events, methods,
 * variables and controls that are generated for each grid. GridWebForm first fills two property
 * dictionaries, one for the grid and one for the row-selection header column. It then writes into
 * a single StringBuilder in order: an optional container table, the grid opening, the selection
 * column, the rendered columns and the grid closing. When an order-by user control is wanted, a
 * cell for it follows the grid. The other two overrides change base behaviour for two
 * extended-grid events and for the column-selection image.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Customizations;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Language;
using Jalnora.SELDAZO.Common.Helpers.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Interop.K3WrapperInput;
using Jalnora.SELDAZO.WebPanelBuilder.Adapters;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Caption;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.VSDesigner;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ControlGenerator;
using LanviRa.Resources;
using Jalnora.Data.Entities;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Properties.HTMLSFL;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template in the attributes below embeds {InternalName}, so every grid on a panel
	// gets its own variable, control and event names, such as GridOrders_ followed by the grid's
	// internal name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
    
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Method, MethodVisibilityType_Enum.Static, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Generated, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    public partial class GridNode : BaseGridNode, Jalnora.SELDAZO.Common.IGrid, IVariablesGenerator, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Overrides

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Settings come from the enclosing FormDesignerPart; the cast and the call assume this
            // node sits under one.
            WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)this.GetParentByType<FormDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder sb = new StringBuilder();
			// baseOfColumnsCustomProperties goes to BeginGrid, while inHeaderCustomProperties only
			// reaches the ItemSelected column written right after it.
			Dictionary<string, object> baseOfColumnsCustomProperties = new Dictionary<string, object>(2);
			Dictionary<string, object> inHeaderCustomProperties = new Dictionary<string,object>(2);

            // Sortable is decided by precedence: row selection wins, then the order-by user
            // control, and only otherwise the panel setting. For example, with both row selection
            // and order-by enabled, the first branch runs: Sortable is false and the selection
            // column gets a fixed width of 20 with no auto-resize.
            if (this.ShouldIncludeRowSelection())
            {
                baseOfColumnsCustomProperties.Add("Sortable", false);
                inHeaderCustomProperties.Add("ColAutoResize", false);
                inHeaderCustomProperties.Add("ColWidth", 20);
            }
            else if (this.ShouldGenerateOrderByUserControl() )
            {
                baseOfColumnsCustomProperties.Add("Sortable", false);
            }
            else
            {
                baseOfColumnsCustomProperties.Add("Sortable", webPanelSettings.IsSortable);
            }

            // SflRender is passed only when a custom render is set, using its name.
            if (CustomRender != null)
            {
                baseOfColumnsCustomProperties.Add("SflRender", CustomRender.GetName());
            }

            baseOfColumnsCustomProperties.Add("AllowSelection", AllowSelection);

            // The branches are exclusive, so AllowDrag and AllowDrop are each added at most once;
            // a second Add of the same key would throw on a Dictionary.
            if (HasMultipleSelectionDragAndDrop())
            {
                baseOfColumnsCustomProperties.Add("AllowDrag", true);
                baseOfColumnsCustomProperties.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                    baseOfColumnsCustomProperties.Add("AllowDrag", true);
                if (AllowDrop)
                    baseOfColumnsCustomProperties.Add("AllowDrop", true);
            }

            // SDT grids name the collection they iterate through SdtColMember.
            if (GridType == GridType_Enum.SDTGrid)
                baseOfColumnsCustomProperties.Add("SdtColMember", GetSDTCollection());

            // ControlBaseTable needs both a base-table grid type and a non-null BaseTrn. The table
            // name is resolved against the knowledge base of the enclosing form part.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
                baseOfColumnsCustomProperties.Add("ControlBaseTable", BaseTrn.GetTable(((FormDesignerPart)this.GetParentByType<FormDesignerPart>()).KnowledgeBase).Name);

            // A wrapping table is opened only when a check-all variable or an order-by control
            // must sit beside the grid. With both, the row holds three cells: check-all, grid,
            // order-by. With only check-all it holds two: check-all, grid. With only order-by it
            // holds two: grid, order-by.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
            {
                sb.Append(WebForm.BeginTable(TableGridContainer, webPanelSettings.TableGridContainerClass));
                sb.Append(WebForm.BeginRow());
                sb.Append(WebForm.BeginCell());
                if (ShouldIncludeCheckAll())
                {
                    sb.Append(WebForm.Variable(CheckAll, webPanelSettings.CheckAllClass));
                    sb.Append(WebForm.EndCell());
                    sb.Append(WebForm.BeginCell());
                }
            }

            // The grid gets NumberOfRows as a string, the given conditions, orders and maxRows, a
            // uniform back colour style, and the two level values annotated inline.
            sb.Append(WebForm.BeginGrid(Grid, NumberOfRows.ToString(), conditions, orders, new int?(maxRows), new BackColorStyle_Enum?(BackColorStyle_Enum.Uniform), new int?(1) /* line1Level */, new int?(0) /* lines23Level */, baseOfColumnsCustomProperties));

            #region OnLineActivate variable

            // The ItemSelected variable is appended before RenderColumns, so it becomes the first
            // grid column, and it is marked abstract.
            if (this.ShouldIncludeRowSelection())
                sb.Append(WebForm.GridVariable(ItemSelected, string.Empty, string.Empty, true /* IsAbstract */, null /* ControlInfo */, inHeaderCustomProperties));

            #endregion

            #region Grid Columns generation

            // RenderColumns writes the remaining column markup into the same builder, between the
            // grid opening and closing.
            this.RenderColumns(sb, webFormPart);

            #endregion

            #region EndGrid

            sb.Append(WebForm.EndGrid());

            #endregion

            // This condition must match the one that opened the wrapping table; otherwise the
            // cell, row and table tags would not balance.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
            {
                if (this.ShouldGenerateOrderByUserControl())
                {
                    // The grid's cell is closed and a new one opened so that the order-by control
                    // sits to the right of the grid.
                    sb.Append(WebForm.EndCell());
                    sb.Append(WebForm.BeginCell());
                    // The ampersand is written as &amp; because this is markup text. The attribute
                    // values then read as &GridOrders_... and &SelectedOrderBy_..., which refer to
                    // variables.
                    sb.Append($"<gxSELDAZOOrderBy ControlName =\"{OrderByUC}\" GridOrders=\"&amp;{GridOrders}\" SelectedOrderBy=\"&amp;{SelectedOrderBy}\" />");
                }
                // This closes whichever cell is last open: the grid cell, or the order-by cell
                // when that was added.
                sb.Append(WebForm.EndCell());
                sb.Append(WebForm.EndRow());
                sb.Append(WebForm.EndTable());
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            // The two events bound to the extended grid control keep user parameters. Every other
            // method falls through to the base rule.
            if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
                return true;
            return base.KeepUserParameters(method);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            // No column-selection markup is produced when runtime column selection is not allowed
            // or is disabled.
            if (!GetAllowRuntimeColumnSelectionValue() || IsRuntimeColumnSelectionDisabled())
                return null;
            // The image is looked up by name in the knowledge base. If it is absent, or is not an
            // Image, the method also returns null.
            Image SELDAZOSelectColumn = webFormPart.KnowledgeBase.GetObjectByName(ObjClass.Image, new Jalnora.Architecture.Common.Objects.QualifiedName("SELDAZOSelectColumn")) as Image;

            if (SELDAZOSelectColumn == null)
            {
                return null;
            }
            Dictionary<string, object> customProps = new Dictionary<string, object>();
            // The eventGX custom property carries whatever GetProperty returns for SelectColumns.
            customProps["eventGX"] = GetProperty("SelectColumns");
            // The image control takes the SelectColumns control name, the SELDAZOActionGridImage
            // class and the image's Id as a string.
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(SelectColumns, "SELDAZOActionGridImage", SELDAZOSelectColumn.Id.ToString(), customProps);
        }

        #endregion
    }
}
