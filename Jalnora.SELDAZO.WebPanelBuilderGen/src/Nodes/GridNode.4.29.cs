/*
 * Generates the code fragments for a grid node in a web panel designer and exposes the grid's
 * columns grouped by kind. The class attributes declare the variables, methods and user controls
 * the grid contributes, each named by a pattern that contains {InternalName}. Code-producing
 * methods return null when their feature does not apply and otherwise return generated source as a
 * string. They share the GridColumnsNode child and the "Columns/..." element paths as the source
 * of column information. GetHideableColumns feeds both the column-selection popup and the
 * save-settings code, so both use the same rule for which columns can be hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Resources;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Texts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.FileHelper;
using Jalnora.SELDAZO.Common.MasterPageManager;
using Jalnora.SELDAZO.Common.Plugins;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Language;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Visual;
using Jalnora.SELDAZO.ObjectDesigner.Visual.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Interfaces;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition pairs a logical name, used by lookups such as
    // GetVariableNameGenerated("GridColumns"), with a pattern that embeds the node's internal
    // name, so two grids on one form get distinct generated names.
    [VariableDef("GridTotal", VariableVisibilityType.InternalComp, "GridTotal_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType.InternalComp, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType.InternalComp, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType.InternalComp, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType.InternalComp, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType.InternalComp, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType.InternalComp, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType.InternalComp, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType.InternalComp, "ExcelFileName_{InternalName}", true)]
    [MethodDef("HideShowColumns", MethodType.Method, MethodVisibilityType.InternalComp, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType.Method, MethodVisibilityType.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.InternalComp, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.InternalComp, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.InternalComp, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.InternalComp, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType.Event, MethodVisibilityType.Global, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("GridTotalsUC", ControlType.UserControl, ControlVisibilityType.InternalComp, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType.UserControl, ControlVisibilityType.InternalComp, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType.UserControl, ControlVisibilityType.InternalComp, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType.UserControl, ControlVisibilityType.InternalComp, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType.UserControl, ControlVisibilityType.InternalComp, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ExportControl", ControlType.UserControl, ControlVisibilityType.InternalComp, "Export_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), 
    InternalNameVisible =  true, InternalNameDescription = "Name",CaptionProperties = "InternalName",ManagesChildrenSet = true) ]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        // Produces the SelectColumns event body, or null when runtime column selection is off or
        // no column can be hidden.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (!GetAllowRuntimeColumnSelectionValue())
                return null;
            GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars);
            if (hideableAtts.IsEmpty() && hideableVars.IsEmpty() && hideableSDTVars.IsEmpty())
                return null;
            StringBuilder sb = new StringBuilder();
            // The web form name is passed as the second argument, and lines end in "\n".
            sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.WebFormName);
            // Because of the early return above, at least one hideable column exists here, so
            // "refresh" always follows the popup call.
            if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
                sb.AppendFormat("refresh\n");
            return sb.ToString();
        }

        // Yields an empty body when selection and the line-activate event are both enabled, and
        // null otherwise, under the same condition as GenerateOnLineActivateEventCode.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Empty;
            return null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            // The event body is a single Do of the subroutine's resolved method name, so the event
            // and subroutine must be enabled together.
            if (AllowSelection && GenerateOnLineActivateEvent)
                return $"Do {this.GetMethod("OnLineActivateSubroutine")}";
            return null;
        }

        // Handles only SwitchToGridView here; every other method definition is resolved by the
        // base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.MethodName == "SwitchToGridView")
            {
                // When the switch-view action is not to be shown, null is returned and the grid
                // view code is never generated.
                if (!this.HasToShowSwitchViewAction())
                    return null;
                return GenerateSwitchGridViewCode();
            }
            return base.GetMethod(method);
        }

        public string GenerateSwitchGridViewCode()
        {
            // A grid without a GridColumnsNode child produces no switch-view code.
            GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();
            if (gridColumns == null)
                return null;
            StringBuilder code = new StringBuilder();
            // Grid.AddSwitchGridViewCode writes into the builder passed to it; the available
            // content-view options are computed from this node.
            Grid.AddSwitchGridViewCode(gridColumns, this.WebFormName, Grid.GetAvailableContentViewOptions(this), code);
            return code.ToString();
        }

        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            // Base settings code is written first, so the column and order-by statements below
            // follow it in the generated block.
            base.AppendSpecificSaveSettingsCode(sb);
            if (GetAllowRuntimeColumnSelectionValue())
            {
                // The GridColumns and GridColumn variable names come from the web form node under
                // the root, not from this grid.
                WebFormNode webformNode = this.RootNode.GetChildByType<WebFormNode>();
                IEnumerable<AttributeNode> hideableAtts;
                IEnumerable<VariableNode> hideableVars;
                IEnumerable<SDTVariableNode> hideableSDTVars;
                this.GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
                // The load, loop and save sequence is emitted only when at least one hideable
                // column exists.
                if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
                {
                    // Available columns are loaded before the saved column list is read, then each
                    // saved column's visibility is overwritten from its visibility variable and
                    // the list is saved back.
                    sb.AppendLine($"Do {this.GetMethod("LoadAvailableColumns")}");
                    sb.AppendLine($"SELDAZOLoadGridColumns.Call(&Pgmname, !\"{this.WebFormName}\", &{webformNode.GetVariableNameGenerated("GridColumns")})");
                    sb.AppendLine("For &{0} In &{1}".FormatWith(webformNode.GetVariableNameGenerated("GridColumn"), webformNode.GetVariableNameGenerated("GridColumns")));
                    sb.AppendLine("\tDo Case");
                    foreach (AttributeNode column in hideableAtts)
                    {
                        // Attributes are matched by their plain qualified name; variables below
                        // use an "&" prefix and SDT variables use "SDT:", so a variable qualified
                        // as Total is matched as "&Total".
                        sb.AppendLine($"\tCase &{webformNode.GetVariableNameGenerated("GridColumn")}.AttributeName = !\"{column.GetFullyQualifiedName()}\"");
                        sb.AppendLine($"\t\t&{webformNode.GetVariableNameGenerated("GridColumn")}.ShowAttribute = &{column.GetVariableNameGenerated("IsVisibleVariable")}");
                    }
                    foreach (VariableNode column in hideableVars)
                    {
                        sb.AppendLine($"\tCase &{webformNode.GetVariableNameGenerated("GridColumn")}.AttributeName = !\"&{column.GetFullyQualifiedName()}\"");
                        sb.AppendLine($"\t\t&{webformNode.GetVariableNameGenerated("GridColumn")}.ShowAttribute = &{column.GetVariableNameGenerated("IsVisibleVariable")}");
                    }
                    foreach (SDTVariableNode column in hideableSDTVars)
                    {
                        sb.AppendLine($"\tCase &{webformNode.GetVariableNameGenerated("GridColumn")}.AttributeName = !\"SDT:{column.GetFullyQualifiedName()}\"");
                        // SDT columns read their visibility from IsVisibleSDTVariable, whereas
                        // attributes and variables use IsVisibleVariable.
                        sb.AppendLine($"\t\t&{webformNode.GetVariableNameGenerated("GridColumn")}.ShowAttribute = &{column.GetVariableNameGenerated("IsVisibleSDTVariable")}");
                    }
                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                    sb.AppendLine($"SELDAZOSaveGridColumns.Call(&Pgmname, !\"{this.WebFormName}\",&{webformNode.GetVariableNameGenerated("GridColumns")}, True)");
                    // HideShowColumns runs after the save so the grid reflects the stored
                    // visibility.
                    sb.AppendLine($"Do {this.GetMethod("HideShowColumns")}");
                }
            }
            if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
            {
                // Copies the saved order into the selected-order variable only when both the
                // order-by user control and the order-by UI are generated.
                sb.AppendLine($"&{this.GetVariableNameGenerated("SelectedOrderBy")} = &{this.GetVariableNameGenerated("GridSettingsOrderedBy")}");
            }
        }

        /// <summary>
        /// Gets the list of name of attributes and variables that can be hidden.
        /// </summary>
        /// <param name="hideableAtts">List of name of attributes that can be hidden.</param>
        /// <param name="hideableVars">List of name of variables that can be hidden.</param>
        /// <param name="hideableSDTVars">List of name of SDT variables that can be hidden.</param>
        public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            // Attributes must be blob-valid and editable in the grid. Variables must also be
            // non-read-only; SDT variables have no such check. The Where queries are deferred, so
            // each IsEmpty check or foreach re-runs the filter over the current children.
            hideableAtts = this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.IsBlobValidAtribute() && att.IsEditablePropertyInGrid());
            hideableVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.IsBlobValidAtribute() && !var.IsReadonly && var.IsEditablePropertyInGrid());
            hideableSDTVars = this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.IsBlobValidAtribute() && var.IsEditablePropertyInGrid());
        }

		internal override void LoadComboActions( StringBuilder sb) 
		{
			// Each Combo under Columns is cast to IInitialize, and its initialization code for the
			// Load event is appended as one line.
			foreach (IInitialize comboNode in this.SelectElements("Columns/Combo"))
			{
				sb.AppendLine (comboNode.Initialize ( string.Empty, Event_Type.Load, null));
			}			
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// GridVariables builds a new collection on each access, so this query works on a
			// snapshot.
			IEnumerable<IGridVariableNode> grdMultiSDTs = this.GridVariables;
			// Keeps only non-null variables whose external reference is an STDMultiRow.
			return from grdV in grdMultiSDTs
                    where grdV != null 
					&& grdV.ExternalReference != null
                    && grdV.ExternalReference is STDMultiRow
                    select grdV;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables 
		{	
            get
			{
                // A new collection is returned on each access, so adding to or removing from it
                // does not change the node's children.
                BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
                IEnumerable<VariableNode> columns = this.SelectElements("Columns/Variable").OfType<VariableNode>();
                foreach (VariableNode column in columns)
                {
                    // The "as" cast puts null into the collection for a VariableNode that does not
                    // implement IGridVariableNode; GetMultirowSDTVariables skips such entries.
                    variables.Add(column as IGridVariableNode);
                }
                return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables 
		{	
            get
			{
				// Built the same way as GridVariables, from the SDTVariable elements under
				// Columns.
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
                IEnumerable<SDTVariableNode> columns = this.SelectElements("Columns/SDTVariable").OfType<SDTVariableNode>();
                foreach (SDTVariableNode column in columns)
                {
                    variables.Add(column as IGridSDTVariableNode);
                }
                return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes 
		{	
            get
			{
                BaseCollection<IGridAttributeNode> variables = new BaseCollection<IGridAttributeNode>();
                // AttributeNode items are added directly without a cast, unlike the variable
                // collections.
                IEnumerable<AttributeNode> columns = this.SelectElements("Columns/Attribute").OfType<AttributeNode>();
                foreach (AttributeNode column in columns)
                    variables.Add(column);
                return variables;
            }
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
            get
            {
                BaseCollection<IInitialize> variables = new BaseCollection<IInitialize>();
                // The union path gathers Action and Combo columns into one list. Each element is
                // cast to IInitialize in the loop, so an element that does not implement it throws
                // InvalidCastException.
                IEnumerable<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode> columns = this.SelectElements("Columns/Action | Columns/Combo");
                foreach (IInitialize column in columns)
                {
                    variables.Add(column);
                }
                return variables;
            }
		}

        // This grid type always reports that order selection is handled in the grid.
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }
    }


}
