/*
 * Produces the web form markup for a designer grid node as text, driven by the node's settings and
 * child nodes. AppendGridContentSettingsAbstractForm adds one settings row per hideable column
 * when runtime column selection is on. GetGridAbstractWebForm builds the grid itself: it collects
 * grid properties, may wrap the grid in a one-row container table with a select-all checkbox and
 * an order-by user control, and emits the column markup between the grid's begin and end calls.
 * ShouldGenerateOrderByUserControl decides whether that user control is needed, and
 * GetGridAbstractWebForm calls it both when opening and when closing the container. Both calls
 * must agree, or the table markup would be left unbalanced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.EntityHelpers;
using Jalnora.SELDAZO.Common.Wizards;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Destinations;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.CodeEditor;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.SyncFramework;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.Common.LiveTemplateCodeGeneration;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The {InternalName} placeholders give every declared event, subroutine, variable and control
    // a name tied to this grid, so a grid named Orders gets the control OrderByUC_Orders. The
    // first argument of each declaration is the same key this class later passes to GetControlName
    // and GetVariableName.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]

    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ImplicitCall, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ImplicitCall, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ImplicitCall, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ExplicitCall, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ImplicitCall, "{InternalName}.OnLineActivate", true)]

    [VariableDef("GridOrder", VariableVisibilityType_Enum.ImplicitCall, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.ImplicitCall, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ImplicitCall, "SelectedOrderBy_{InternalName}", true)]

    [ControlDef("OrderByUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.ImplicitCall, "OrderByUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Standard, ControlVisibilityType_Enum.ImplicitCall, "SELDAZOSelectColumns{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses
    {
        #region GetGeneratedWebContent methods
        protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // The base settings markup comes first, and the column-visibility rows below are
            // appended after it in the same builder.
            base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
            // Without runtime column selection, only the base markup is written.
            if (AllowRuntimeColumnSelection)
            {
                IEnumerable<AttributeNode> attVariables;
                IEnumerable<VariableNode> varVariables;
                IEnumerable<SDTVariableNode> sdtVariables;
                // Fills three separate sets of columns that may be hidden, one per column node
                // type, for the membership checks in the loop.
                GetHideableColumns(out attVariables, out varVariables, out sdtVariables);
                // Walks the grid's column children in their designer order, so the settings rows
                // follow the column order. Children that are not in their type's hideable set, or
                // are of another type, produce no row.
                foreach (BaseDesignerNode variable in GetChildByType<GridColumnsNode>().Children)
                {
                    // Each matching column produces one table row with two cells: a text block
                    // showing the column's name, and the variable that holds its visibility.
                    if (variable is AttributeNode)
                    {
                        if (attVariables.Contains(variable as AttributeNode))
                        {
                            AttributeNode attNode = variable as AttributeNode;
                            sb.Append(HTML.TrBegin());
                            sb.Append(HTML.TdBegin());
                            sb.Append(WebLayoutHelper.TextBlock(attNode.GetControlName("RunTimeSelectionTextBlock"), null, attNode.AttName));
                            sb.Append(HTML.TdEnd());
                            sb.Append(HTML.TdBegin());

                            Dictionary<string, object> webLayoutProperties = new Dictionary<string, object>();
                            // The visibility variable's own label is turned off, because the text
                            // block in the first cell already shows the column's name.
                            webLayoutProperties["labelPosition"] = "None";

                            sb.Append(WebLayoutHelper.Variable(attNode.GetVariableName("IsVisibleVariable"), null, attNode.AttName, null, webLayoutProperties));
                            sb.Append(HTML.TdEnd());
                            sb.Append(HTML.TrEnd());
                        }
                    }
                    if (variable is VariableNode)
                    {
                        if (varVariables.Contains(variable as VariableNode))
                        {
                            VariableNode varNode = variable as VariableNode;
                            sb.Append(HTML.TrBegin());
                            sb.Append(HTML.TdBegin());
                            // Variable columns use a different control-name key for the text block
                            // than attribute columns, so their generated control names cannot
                            // collide.
                            sb.Append(WebLayoutHelper.TextBlock(varNode.GetControlName("VarRunTimeSelectorTextBlock"), null, varNode.VarName));
                            sb.Append(HTML.TdEnd());
                            sb.Append(HTML.TdBegin());

                            Dictionary<string, object> webLayoutProperties = new Dictionary<string, object>();

                            webLayoutProperties["labelPosition"] = "None";

                            sb.Append(WebLayoutHelper.Variable(varNode.GetVariableName("IsVisibleVariable"), null, varNode.VarName, null, webLayoutProperties));
                            sb.Append(HTML.TdEnd());
                            sb.Append(HTML.TrEnd());
                        }
                    }
                    if (variable is SDTVariableNode)
                    {
                        if (sdtVariables.Contains(variable as SDTVariableNode))
                        {
                            SDTVariableNode sdtVarNode = variable as SDTVariableNode;
                            sb.Append(HTML.TrBegin());
                            sb.Append(HTML.TdBegin());
                            sb.Append(WebLayoutHelper.TextBlock(sdtVarNode.GetControlName("RunTimeSelectorTextBlock"), null, sdtVarNode.SDTVarName));
                            sb.Append(HTML.TdEnd());
                            sb.Append(HTML.TdBegin());

                            Dictionary<string, object> webLayoutProperties = new Dictionary<string, object>();
                            webLayoutProperties["labelPosition"] = "None";

                            // SDT variable columns use their own key for the visibility variable,
                            // IsVisibleSDTVariable, instead of IsVisibleVariable.
                            sb.Append(WebLayoutHelper.Variable(sdtVarNode.GetVariableName("IsVisibleSDTVariable"), null, sdtVarNode.SDTVarName, null, webLayoutProperties));
                            sb.Append(HTML.TdEnd());
                            sb.Append(HTML.TrEnd());
                        }
                    }
                }
            }
        }
        #endregion

        #region GetGeneratedContentCode methods
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Reads the web panel designer settings once. They drive sorting, alignment and the
            // CSS class choices below.
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> gridProperties = new Dictionary<string, object>();

            bool hasMultirow;
            bool hasHiddenVariables;
            bool hasLabelVariables;
            bool hasTitleVariables;
            // Only the multirow flag is used here. The hidden, label and title flags returned
            // through out parameters are ignored.
            hasMultirow = HasMultirrow(out hasHiddenVariables, out hasLabelVariables, out hasTitleVariables);

            // A multirow grid is never sortable. Otherwise the grid is sortable only when page
            // sorting is off and AlwaysAllowPaging is true. When page sorting is on, ordering is
            // left to the order-by user control instead.
            if (hasMultirow)
            {
                gridProperties.Add("Sortable", false);
                gridProperties.Add("BackStyle", 3);
                Dictionary<string, object> regularColumnProperties = new Dictionary<string, object>(2);
                regularColumnProperties.Add("ColAutoResize", false);
                regularColumnProperties.Add("ColWidth", 20);
            }
            else
            {
                if (!webPanelDesignerSettings.EnableGridPageSorting)
                {
                    gridProperties.Add("Sortable", webPanelDesignerSettings.AlwaysAllowPaging);

                }
                else
                    gridProperties.Add("Sortable", false);
            }

            // AllowSelection is written as a grid property and also changes the CSS class below.
            gridProperties.Add("AllowSelection", AllowSelection);

            // Only SDT grids are bound to a collection. Grids of other types get no collection
            // property.
            if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                gridProperties.Add("collection", GetSDTCollection());
            }
            // The base table property is written only for grids with a base table and a known base
            // transaction. Its name is cased for the model's target language.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                KBObject contextKBObject = FormDesigner.KBObject;
                gridProperties.Add("ControlBaseTable", BaseTrn.Name.FirstUpper(contextKBObject.Model.Environment.TargetLanguage));
            }
            gridProperties.Add("MaxRows", maxRows);
            // Multiple-selection drag and drop turns on both drag and drop. Otherwise each is set
            // from its own flag. A false flag adds no key at all, rather than a false value.
            if (HasMultipleSelectionDragAndDrop())
            {
                gridProperties.Add("AllowDrag", true);
                gridProperties.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                {
                    gridProperties.Add("AllowDrag", true);
                }
                if (this.AllowDrop)
                {
                    gridProperties.Add("AllowDrop", true);
                }
            }


            StringBuilder sb = new StringBuilder();
            // The node's tag is the base CSS class. With selection allowed, a tag of Grid becomes
            // "Grid_AllowSelection Grid".
            string tableUiClass = Tag.ToString();
            if (AllowSelection)
            {
                tableUiClass = "Grid_AllowSelection " + tableUiClass;
            }

            // Grids with a runtime paging UI or an order-by control are placed in a one-row
            // container table. Paging only gives the cells check-all then grid. Order-by only
            // gives grid then user control. Both together give three cells.
            if (HasRuntimePagingUITypes(PagingType) || ShouldGenerateOrderByUserControl())
            {
                sb.Append(HTML.TableBegin(GetControlName("TableGridContainer"), GetTableGridContainerClass(webPanelDesignerSettings)));
                sb.Append(HTML.TrBegin());
                sb.Append(HTML.TdBegin());
                // The check-all variable takes the first cell, and a new cell is opened for the
                // grid.
                if (HasRuntimePagingUITypes(PagingType))
                {
                    //Add "Select All" checkbox
                    Dictionary<string, object> webLayoutProperties = new Dictionary<string, object>();
                    webLayoutProperties["labelPosition"] = "None";

                    // The check-all checkbox is aligned by the runtime control alignment setting
                    // and has an empty caption.
                    sb.Append(WebLayoutHelper.Variable(GetVariableName("CheckAll"), GetAlignStyleClassFromRuntimeControlAlignment(webPanelDesignerSettings.RuntimeControlAlignment), "", null, webLayoutProperties));
                    sb.Append(HTML.TdEnd());
                    sb.Append(HTML.TdBegin());
                }
            }

            // Opens the grid with the filtering conditions and sort orders passed in. Everything
            // up to EndSimpleGrid becomes grid content.
            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlName("Grid"), tableUiClass, conditions, orders, gridProperties));
            // A multirow grid gets a leading 20-wide checkbox column bound to the ItemSelected
            // variable, ahead of the regular columns.
            if (hasMultirow)
            {
                Dictionary<string, object> selectionColumnProperties = new Dictionary<string, object>();
                selectionColumnProperties["ColAutoResize"] = false;
                selectionColumnProperties["ColWidth"] = 20;
                selectionColumnProperties["Height"] = 17;
                selectionColumnProperties["ColVisible"] = true;
                selectionColumnProperties["ColumnClass"] = GetHeaderColumnClassName(webPanelDesignerSettings);
                sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableName("ItemSelected"), "CheckBoxInGrid", "", null, selectionColumnProperties));
            }

            //-----Columns section-----
            sb.Append(GetColumnsGeneratedCode(GetChildByType<GridColumnsNode>(), webFormPart));

            sb.Append(WebLayoutHelper.EndSimpleGrid());

            if (HasRuntimePagingUITypes(PagingType) || ShouldGenerateOrderByUserControl())
            {
                // The order-by control takes its own cell after the grid cell.
                if (ShouldGenerateOrderByUserControl())
                {
                    sb.Append(HTML.TdEnd());
                    sb.Append(HTML.TdBegin());
                    Dictionary<string, object> ucProperties = new Dictionary<string, object>();
                    // The & prefix makes each property value refer to this grid's GridOrders and
                    // SelectedOrderBy variables instead of holding literal text.
                    ucProperties["GridOrders"] = "&" + GetVariableName("GridOrders");
                    ucProperties["SelectedOrderBy"] = "&" + GetVariableName("SelectedOrderBy");
                    sb.Append(WebLayoutHelper.UserControl(FormDesigner.KBObject.Model, GetControlName("OrderByUC"), "SELDAZOOrderBy", ucProperties));
                }
                sb.Append(HTML.TdEnd());
                sb.Append(HTML.TrEnd());
                sb.Append(HTML.TableClose());
            }
            return sb.ToString();
        }

        /// <summary>
        /// True if the grid belongs to a web form with grid page sorting enabled
        /// and has an order with a user defined expression
        /// </summary>
        internal bool ShouldGenerateOrderByUserControl()
        {
            // The settings are read again here because this method is also called from outside
            // GetGridAbstractWebForm.
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>();

            OrdersNode orders = GetChildByType<OrdersNode>();
            // Only web forms with page sorting enabled and at least one order qualify. Because
            // page sorting is required, the grid itself is never marked sortable whenever this
            // control is generated.
            if (FormDesigner.RootNode is WebFormNode && webPanelDesignerSettings.EnableGridPageSorting && orders != null && orders.HasOrders)
            {
                // The inner check does not depend on the order being tested. The result is true
                // when any order has a user-defined expression and any grid attribute or variable
                // has a display type descriptor.
                return
                    // If there is an order with a user defined expression, we will have
                    // colums determined by this expression, so we need the OrderBy user control.
                    orders.GecyviLorptions().Any(or => (or.UserDefinedExpression != null) &&
                        (
                            GridAttributes.Any(att => att.DisplayTypeDescriptor != null) ||
                            GridVariables.Any(att => att.DisplayTypeDescriptor != null)
                        ));
            }
            // Any other root node type, page sorting turned off, or a missing or empty orders node
            // means the control is not generated.
            return false;
        }

        #endregion

    }
}
