/*
 * Builds the web form markup for a grid node and, through its class attributes, declares the
 * variables, controls and events that generated code names after the node's InternalName.
 * GridWebForm gathers begin-grid properties from the designer settings and the node's flags. It
 * can wrap the grid in a one-row table that holds a check-all cell before the grid and an order-by
 * control cell after it. It then emits the grid itself, an optional selection column and the child
 * columns. KeepUserParameters and GetRuntimeColumnSelectionAbstractWebForm adjust, respectively,
 * how the extended grid events keep their parameters and whether a column-selection image is
 * rendered.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Validation;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Helpers;
    using Artech.Common.Helpers.Errors;
    using Artech.Common.Language;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Clients.UI;
    using Artech.Genexus.Common.Entities;
    using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Properties.HTMLSFL;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeModel;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Compiler;
    using Jalnora.SELDAZO.Common.Compiler.Common;
    using Jalnora.SELDAZO.Common.CrossPlatform;
    using Jalnora.SELDAZO.Common.Forms;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Interop;
    using Jalnora.SELDAZO.Common.Members;
    using Jalnora.SELDAZO.Common.Serialization.Json;
    using Jalnora.SELDAZO.Common.Services;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Artech.Udm.Framework;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    // The name patterns carry an {InternalName} placeholder, so each grid node gets its own names.
    // OrderByUC and ExtendedGridUC share the pattern ExtendedGridUC_{InternalName}, and the
    // OrderByUCClick and ColumnOrderChanged events hang off that same control.
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Code, "SelectedOrderBy_{InternalName}", true)]
    [ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.IDataProviderMember, ControlVisibilityType_Enum.Code, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDefAttribute("ExportToCsvControl", ControlType_Enum.IDataProviderMember, ControlVisibilityType_Enum.Code, "ExportToCsv_{InternalName}", false)]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.IDataProviderMember, ControlVisibilityType_Enum.Code, "ColumnFilterSections_{InternalName}", false)]
    [ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.IDataProviderMember, ControlVisibilityType_Enum.Code, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.IDataProviderMember, ControlVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}", false)]
    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Code, "GridOrder_{InternalName}", true)]
    [VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Code, "GridOrders_{InternalName}", true)]
    [ControlDefAttribute("ExportControl", ControlType_Enum.IDataProviderMember, ControlVisibilityType_Enum.Code, "Export_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Code, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Code, "GridMetadata_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Code, "ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Code, "ExcelErr_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Code, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Code, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Code, "GridMetadataColumn_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Code, "GridMetadataActionGroup_{InternalName}", true)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'ExportToCsv_{InternalName}'", true)]
    [ControlDefAttribute("SelectColumns", ControlType_Enum.IDataProviderMember, ControlVisibilityType_Enum.Code, "K2BSelectColumns{InternalName}", false)]
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Code, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExternalApi, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "{InternalName}.OnLineActivate", true)]
    [MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Code, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Code, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDefAttribute("ExtendedGridUC", ControlType_Enum.IDataProviderMember, ControlVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator 
    {
        // Returns the grid markup as one string. The orders, conditions and maxRows arguments pass
        // unchanged to WebForm.BeginGrid, and the surrounding table appears only when a check-all
        // variable or the order-by control is needed.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GridWebForm(Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The cast assumes the node's part is a FormDesignerPart; any other part type throws
            // InvalidCastException.
            Settings.WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<Settings.WebPanelDesignerSettings>();
            StringBuilder result = new StringBuilder();
            // The capacity of 2 is only a starting size. beginGridProperties can end up holding
            // six keys: Sortable, SflRender, AllowSelection, AllowDrag, AllowDrop and one of
            // SdtColMember or ControlBaseTable.
            Dictionary<string, object> beginGridProperties = new Dictionary<string, object>(2);
            Dictionary<string, object> variableProperties = new Dictionary<string, object>(2);
            // Row selection takes priority over the settings. It turns sorting off and fixes the
            // selection column at width 20 with no auto-resize. variableProperties is used only by
            // that selection column.
            if (ShouldIncludeRowSelection())
            {
                beginGridProperties.Add("Sortable", false);
                variableProperties.Add("ColAutoResize", false);
                variableProperties.Add("ColWidth", 20);
            }
            else if (settings.Properties.GridSortingDisabled.Value())
            {
                beginGridProperties.Add("Sortable", false);
            }
            else
            {
                beginGridProperties.Add("Sortable", settings.Properties.GridSortable.Value());
            }
            // SflRender is set only when a custom render is chosen, so the default renderer
            // applies otherwise.
            if (CustomRender != null)
            {
                beginGridProperties.Add("SflRender", this.CustomRender.ToString());
            }

            beginGridProperties.Add("AllowSelection", this.AllowSelection);

            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop. Otherwise each
            // flag is added on its own. The if/else keeps each key from being added twice, since
            // Dictionary.Add throws on a duplicate key.
            if (HasMultipleSelectionDragAndDrop())
            {
                beginGridProperties.Add("AllowDrag", true);
                beginGridProperties.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    beginGridProperties.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    beginGridProperties.Add("AllowDrop", true);
                }
            }
            // An SDT grid names its collection member. A base-table grid names its table only when
            // BaseTrn is set. Any other grid type gets neither property.
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                beginGridProperties.Add("SdtColMember", this.GetSDTCollection());
            }
            else if (BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                beginGridProperties.Add("ControlBaseTable", BaseTrn.GetBaseTableName(this.Part.Model));
            }

            // Cell layout when both predicates hold: CheckAll cell, grid cell, order-by cell. With
            // only check-all: CheckAll cell, grid cell. With only the order-by control: grid cell,
            // order-by cell.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
            {
                result.Append(WebForm.BeginTable(this.GetControlName("TableGridContainer"), settings.Properties.GridContainerTableClass.Value()));
                result.Append(WebForm.BeginRow());
                result.Append(WebForm.BeginCell());
                // The check-all cell is closed here and a fresh cell is opened, so the grid always
                // sits in the last open cell.
                if (ShouldIncludeCheckAll())
                {
                    result.Append(WebForm.Variable(this.GetVariableName("CheckAll"), settings.Properties.CheckAllClass.Value()));
                    result.Append(WebForm.EndCell());
                    result.Append(WebForm.BeginCell());
                }
            }

            result.Append(WebForm.BeginGrid(this.GetControlName("Grid"), this.GridWeb.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Uniform, 1, 0, beginGridProperties));

            // The selection variable is emitted right after BeginGrid, so it becomes the first
            // column, ahead of the columns from GridColumnsNode.
            if (ShouldIncludeRowSelection())
            {
                result.Append(WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty,
                                                   string.Empty, true, null, variableProperties));
            }
            // Column markup is delegated to the child GridColumnsNode, which receives the same web
            // form part.
            result.Append(GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
            result.Append(WebForm.EndGrid());

            // This test must match the one that opened the table, or the table, row and cell tags
            // would not balance. Both predicates are called again here, so they must return the
            // same values as in the first test.
            if (ShouldIncludeCheckAll() || ShouldGenerateOrderByUserControl())
            {
                // The grid's cell is closed and a new cell is opened, so the order-by control sits
                // to the right of the grid in the same row.
                if (ShouldGenerateOrderByUserControl())
                {
                    result.Append(WebForm.EndCell());
                    result.Append(WebForm.BeginCell());
                    // Raw markup: "&amp;" is the escaped form of "&". It makes the attribute
                    // values refer to the grid's variables rather than hold literal text.
                    result.Append("<gxK2BOrderBy ControlName =\"" + this.GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + this.GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + this.GetVariableName("SelectedOrderBy") + "\" />");
                }
                // Closes whichever cell is still open: the order-by cell, or the grid cell when
                // only check-all was emitted.
                result.Append(WebForm.EndCell());
                result.Append(WebForm.EndRow());
                result.Append(WebForm.EndTable());
            }
            return result.ToString();
        }

        // Returns true for the two events raised by the extended grid control, so their user
        // parameters are kept. Every other method falls back to the base rule. The names are
        // compared with object.Equals, which is exact and case-sensitive for strings.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            if (Equals(method.Name, "OrderByUCClick") || Equals(method.Name, "ColumnOrderChanged"))
            {
                return true;
            }
            return base.KeepUserParameters(method);
        }

        // Returns null when runtime column selection is off or when the extended grid control is
        // generated, so no selector image is emitted in those cases.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetRuntimeColumnSelectionAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            if (!GetAllowRuntimeColumnSelectionValue() || ShouldGenerateExtendedGridUserControl())
            {
                return null;
            }
            // The image is looked up by the fixed name K2BSelectColumn. If it is found but is not
            // an Image, the cast throws.
            Genexus.Common.Objects.Image image = (Genexus.Common.Objects.Image)webFormPart.Model.Objects.Get(ObjClass.Image, new QualifiedName("K2BSelectColumn"));
            if (image != null)
            {
                Dictionary<string, object> imageControlProperties = new Dictionary<string, object>();
                // The click is wired to the name generated for the SelectColumns method, which the
                // class attributes declare as the event 'E_SelectColumns({InternalName})'.
                imageControlProperties["eventGX"] = this.GetMethodName("SelectColumns");
                // The control is named from the SelectColumns control pattern and refers to the
                // image by its Guid string, not by its name.
                return WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "K2BActionGridImage", image.Guid.ToString(), imageControlProperties);
            }
            // Reached when no image is found, so the panel gets no column-selection control.
            return null;
        }
    }
}
