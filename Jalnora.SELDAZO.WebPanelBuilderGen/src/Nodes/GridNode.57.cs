/*
 * Generates a web panel grid node. The class attributes declare the variables, event handlers,
 * subroutines and web controls that the node needs, each named from a template with an
 * {InternalName} placeholder. At design time, the overrides decide which properties are shown,
 * what defaults they take and which child node types are allowed. At generation time, GridWebForm
 * builds the grid markup. It may wrap the grid in a container table that holds a check-all
 * checkbox cell and an order-by user control cell. Most methods reach the same GridColumnsNode
 * child and cast Part to FormDesignerPart. A separate method turns the grid items into a selection
 * summary node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.UOW;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using Jalnora.Common.Util;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Properties.GX20ModelType;
using Jalnora.SELDAZO.Common.Search;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.ViewNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Activities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Handlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Values;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Values.Expressions;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition's last text is a name template: {InternalName} is replaced by the node's
    // internal name, so "GridTotal_{InternalName}" on a grid named Grid1 yields GridTotal_Grid1,
    // and the markup below refers to these members through GetMemberName, GetMemberControlName and
    // GetMethodName.
    [VariableDef("GridTotal", VariableVisibilityType_Enum.GenerateAsProperty, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.GenerateAsProperty, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.GenerateAsProperty, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.GenerateAsProperty, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.GenerateAsProperty, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.GenerateAsInstance, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.GenerateAsProperty, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.GenerateAsProperty, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GenerateAsProperty, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GenerateAsProperty, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.GenerateAsProperty, "ExcelErr_{InternalName}", true)]
    [ControlDef("GridFiltersUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GenerateAsProperty, "GridFiltersUC_{InternalName}", false)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.GenerateAsProperty, "ExcelFileName_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("SelectColumns", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GenerateAsProperty, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GenerateAsProperty, "Export_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.GenerateAsProperty, "OrderByUC_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GenerateAsProperty, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.GenerateAsProperty, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.GenerateAsProperty, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.GenerateAsProperty, "GridOrder_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.GenerateAsProperty, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        #region IDesignerWindowPropertyFilter

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Any property name not listed here falls through to the base class, so only these
            // five names get grid-specific visibility rules.
            switch (propertyName)
            {
                // The on-line-activate option is shown only while the AllowSelection value in the
                // property bag is true, so turning selection off hides it.
                case "GenerateOnLineActivateEvent":
                    return propertyBag.GetPropertyValue<bool>("AllowSelection");
                case "ExportLayout":
                case "ExportCondition":
                    return ShouldGenerateExport();
                case "Export":
                    return IsExportSupported();
                case "GeneratedExportObjectName":
                    return ShouldGenerateExport();
                // CustomRender is visible whenever the generating form is not a WebFormNode, which
                // includes the case where GetGeneratingForm returns null, since "null as
                // WebFormNode" is null.
                case "CustomRender":
                    return (GetGeneratingForm() as WebFormNode) == null;
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        #endregion

        #region GetDefaultValue Method

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Returns true with value set for the three names handled here; every other name is
            // answered by the base class, which decides both value and result.
            switch (propertyName)
            {
                case "GeneratedExportObjectName":
                    // Parent must be a WebPanel or the cast throws; for a panel named Customers
                    // and a grid named Grid1, the <ObjectName> token in the template becomes
                    // CustomersGrid1.
                    string formName = ((WebPanel)this.Parent).Name;
                    value = ExportHelper.GetExportObjectNameTemplate().Replace("<ObjectName>", formName + InternalName);
                    break;

                case "AllowRuntimeColumnSelection":
                    // The default is true only when at least one visible column has ColumnType 8;
                    // with no visible columns, Any returns false.
                    value = base.GetChildByType<GridColumnsNode>().Columns.GetVisibleColumns().Any(column => column.ColumnType == 8);
                    break;

                case "ExportLayout":
                    // Stays null when no default layout object exists, so the property then has no
                    // layout reference but the method still reports a default.
                    value = null;
                    KBObject defaultLayout = ExportHelper.GetDefaultLayoutObject();
                    if (defaultLayout != null)
                    {
                        value = new KBObjectReference(defaultLayout);
                    }
                    break;
                default:
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
            return true;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // The summary node is named after the grid, for example Grid1_SelectionSummary, and is
            // initialized through the part before its render mode is set.
            SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)Part);
            selectionSummaryNode.SetDefinitionName(InternalName + "_SelectionSummary");
            ((FormDesignerPart)Part).InitializeNode(selectionSummaryNode);
            selectionSummaryNode.Render = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // One summary field is added per grid item, in GridItems order, each bound to that
            // item's variable; with no grid items the summary has no fields.
            foreach (IGridItem gridItem in this.GridItems)
            {
                SelectionSummaryFieldNode ssFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, (FormDesignerPart)Part);
                ssFieldNode.Variable = gridItem.Variable;
                selectionSummaryNode.Variables.Add(ssFieldNode);
            }

            return selectionSummaryNode;
        }

        internal override bool NeedGenerateGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                // A nested grid never needs a key; otherwise a key is needed when any Action
                // element below the columns node (the .// XPath searches all descendants) has
                // Confirm set to Conditional, or when new row selection is generated.
                return !IsNestedGrid && (base.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0 || ShouldGenerateNewRowSelection());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
        {
            // Check-all is only produced when the generating form is not a WebFormNode; the
            // item-row-selection flag from HasMultirrow is read but not used in the decision.
            if ((GetGeneratingForm() as WebFormNode) == null)
            {
                HasMultirrow(out bool itemRowSelectionIsEnabled, out bool multipleSelectionIsEnabled, out bool checkAllIsEnabled);
                return multipleSelectionIsEnabled || checkAllIsEnabled;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // When the business analysis view is not supported for this grid, that type is
            // filtered out of the allowed child types; otherwise the base list is returned
            // unchanged.
            if (!BusinessAnalysisViewNode.IsSupported(this))
            {
                return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
            }
            return base.GetSupportChildsTypes();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // Returns an empty string when runtime column selection is off or the
            // SELDAZOSelectColumn image cannot be found; otherwise it emits an action image that
            // raises the SelectColumns event.
            if (!this.AllowRuntimeColumnSelection)
            {
                return string.Empty;
            }
            Image image = (Image)Part.KBDocument.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
            if (image == null)
            {
                return string.Empty;
            }
            return WebForm.ActionGridImage(GetMemberControlName("SelectColumns"), "SELDAZOActionGridImage", image.Id.ToString(), GetMethodName("SelectColumns"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sbCode = new StringBuilder();
            Dictionary<string, object> gridArguments = new Dictionary<string, object>(2);
            Dictionary<string, object> itemSelectedArguments = new Dictionary<string, object>(2);

            // Sorting is decided in priority order: row selection forces Sortable off and gives
            // the ItemSelected column a fixed width of 20 with auto-resize off; otherwise
            // DisableGridSorting forces it off; otherwise the GridSortable setting is used.
            if (ShouldIncludeRowSelection())
            {
                gridArguments.Add("Sortable", false);
                itemSelectedArguments.Add("ColAutoResize", false);
                itemSelectedArguments.Add("ColWidth", 20);
            }
            else if (settings.DisableGridSorting)
            {
                gridArguments.Add("Sortable", false);
            }
            else
            {
                gridArguments.Add("Sortable", settings.GridSortable);
            }
            if (CustomRender != null)
            {
                gridArguments.Add("SflRender", CustomRender.GetMethodCall());
            }
            gridArguments.Add("AllowSelection", AllowSelection);
            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop regardless of
            // the node's own AllowDrag and AllowDrop values, which are only consulted in the else
            // branch.
            if (HasMultipleSelectionDragAndDrop())
            {
                gridArguments.Add("AllowDrag", true);
                gridArguments.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    gridArguments.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    gridArguments.Add("AllowDrop", true);
                }
            }
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                gridArguments.Add("SdtColMember", GetSDTCollection());
            }
            // The control base table argument is only passed for grids of type WithBaseTable that
            // also have a BaseTrn set.
            if (BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                gridArguments.Add("ControlBaseTable", ObjectUtil.ControlBaseTable(this.BaseTrn, Part.KBDocument));
            }

            // The container table is opened only when a check-all checkbox or an order-by control
            // is needed; with both, the row holds three cells: checkbox, grid, order-by control.
            bool generateContainer = ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl();
            if (generateContainer)
            {
                sbCode.AppendLine(WebForm.BeginTable(GetMemberControlName("TableGridContainer"), settings.GridContainerTableClass));
                sbCode.AppendLine(WebForm.BeginRow());
                sbCode.AppendLine(WebForm.BeginCell());
                // The checkbox gets its own cell, and a new cell is opened so that the grid starts
                // in a cell of its own.
                if (ShouldGenerateNewCheckAll())
                {
                    sbCode.AppendLine(WebForm.CheckBoxVariable(GetMemberName("CheckAll"), settings.CheckAllClass));
                    sbCode.AppendLine(WebForm.EndCell());
                    sbCode.AppendLine(WebForm.BeginCell());
                }
            }
            sbCode.AppendLine(WebForm.BeginGrid(GetMemberControlName("Grid"), GridIdentifier().ToString(), conditions, orders, maxRows, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report, 1, 0, gridArguments));
            if (ShouldIncludeRowSelection())
            {
                // The ItemSelected variable is emitted right after the grid opens and ahead of the
                // column markup, using the column arguments chosen above.
                sbCode.AppendLine(WebForm.GridVariable(GetMemberName("ItemSelected"), string.Empty, string.Empty, true, null, itemSelectedArguments));
            }
            sbCode.AppendLine(base.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
            sbCode.AppendLine(WebForm.EndGrid());

            // These closing calls balance the table, row and cell opened earlier, so both blocks
            // must test the same generateContainer flag or the markup would be left unbalanced.
            if (generateContainer)
            {
                // The order-by control goes into its own cell after the grid, bound to the
                // GridOrders and SelectedOrderBy variables.
                if (ShouldGenerateOrderByUserControl())
                {
                    sbCode.AppendLine(WebForm.EndCell());
                    sbCode.AppendLine(WebForm.BeginCell());
                    // In the markup, &amp; encodes "&", so each attribute value becomes a
                    // reference to the generated variable, for example "&GridOrders_Grid1".
                    sbCode.AppendLine("<gxSELDAZOOrderBy ControlName =\"" + this.GetMemberControlName("OrderByUC") + "\" GridOrders=\"&amp;" + GetMemberName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + GetMemberName("SelectedOrderBy") + "\" />");
                }
                sbCode.AppendLine(WebForm.EndCell());
                sbCode.AppendLine(WebForm.EndRow());
                sbCode.AppendLine(WebForm.EndTable());
            }

            return sbCode.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
        {
            // The order-by click handler always keeps its user parameters; every other method
            // defers to the base rule.
            if (method.Name == "OrderByUCClick")
            {
                return true;
            }
            return base.KeepUserParameters(method);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            // Unlike getRuntimeColumnSelectionWebForm, this layout variant is also skipped inside
            // a lazy-loading component and looks the image up in webFormPart's document rather
            // than Part's.
            if (this.AllowRuntimeColumnSelection && !base.IsInsideLazyLoadingComponent())
            {
                Image image = (Image)webFormPart.KBDocument.Get(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));

                // When the SELDAZOSelectColumn image is not in the knowledge base, null is
                // returned and no chooser is generated.
                if (image != null)
                {
                    // The eventGX entry ties the image to the generated SelectColumns event method
                    // name.
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    dictionary["eventGX"] = GetMethodName("SelectColumns");
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetMemberControlName("SelectColumns"),
                        "SELDAZOActionGridImage", image.Id.ToString(), dictionary);
                }
            }

            // Null, not an empty string, is returned whenever no chooser is produced, so callers
            // of this variant see a different empty result than callers of
            // getRuntimeColumnSelectionWebForm.
            return null;
        }
    }
}
