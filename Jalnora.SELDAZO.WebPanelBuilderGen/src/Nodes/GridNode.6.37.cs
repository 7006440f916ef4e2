/*
 * Produces text fragments of generated event code, subroutine code and settings code for a grid
 * node in the object designer. The class attributes declare the methods, variables and controls
 * the grid needs, each named from a template with {InternalName}. The methods marked
 * BaseDesignerNodeMethodImplementer supply the code for those keys, or return null when their
 * conditions fail. GetHideableColumns is shared by the column selection popup and the save
 * settings code. Both use the node's UID as the key for the stored column list, so the popup, load
 * and save all act on the same entry. The collection properties build new lists from
 * SelectElements on every read.
 */
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template holds {InternalName}, so two grids on one form get distinct events,
    // variables and controls. The keys here, such as "SelectColumns" or
    // "OnLineActivateSubroutine", are the strings that the implementer attributes and
    // ImplementorFor look up. "SelectColumns" is used as both a method key and a control key.
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridFiltersUC", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NoAccessModifier, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("SelectColumns", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.GXUserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {

        // Emits the body of the column selection event. It does so only when runtime column
        // selection is on, the form is not a WinForm, and at least one column is hideable. For
        // example, a grid whose columns all have CanHide false gets null.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (AllowRuntimeColumnSelection)
            {
                if (this.IsWinForm())
                {
                    return null;
                }

                StringBuilder sb = new StringBuilder();

                GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars);

                // All three hideable sets must be empty to skip the event, so a single hideable
                // SDT variable is enough to emit the popup.
                if (hideableAtts.IsEmpty() && hideableVars.IsEmpty() && hideableSDTVars.IsEmpty())
                {
                    return null;
                }

                // The UID passed here must match the key used by SELDAZOLoadGridColumns and
                // SELDAZOSaveGridColumns in AppendSpecificSaveSettingsCode.
                sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.UID());

                sb.Append("refresh\n");

                return sb.ToString();
            }

            return null;
        }

        // Returns an empty string rather than null when selection and the OnLineActivate event are
        // both enabled. This gives the subroutine an empty body, while null is returned when
        // either flag is off.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return string.Empty;
            }

            return null;
        }

        // Uses the same condition as GenerateOnLineActivateEventSubroutine. The event's Do call
        // therefore only targets a subroutine that was itself generated, under the name that
        // ImplementorFor resolves.
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
            {
                return $"Do {this.ImplementorFor("OnLineActivateSubroutine")}";
            }

            return null;
        }

        // Handles only the SwitchToGridView key here, and only for web forms, where any other form
        // gets null. All other method keys go to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.MethodKey == "SwitchToGridView")
            {
                if (this.IsWebForm())
                {
                    return GenerateSwitchGridViewCode();
                }

                return null;
            }

            return base.GetMethod(method);
        }

        // Hands the columns node, a content id built from the UID and the available view options
        // to Grid.AddSwitchGridViewCode, which writes into resClass. It returns null when the grid
        // has no GridColumnsNode child.
        public string GenerateSwitchGridViewCode()
        {
            GridColumnsNode colNode = null;
            StringBuilder resClass = new StringBuilder();

            colNode = GetChildByType<GridColumnsNode>();

            if (colNode != null)
            {
                Grid.AddSwitchGridViewCode(colNode, $@"SELDAZOGridContent_{UID().Remove("-")}", Grid.GetAvailableContentViewOptions(this), resClass);

                return resClass.ToString();
            }

            return null;
        }

        // Runs the base save settings code first, then appends column restore code and the order
        // by assignment. The column part does four things in order: it loads the available
        // columns, loads the stored list, copies each hideable column's visibility variable into
        // ShowAttribute, and saves the list. It then calls HideShowColumns so the grid reflects
        // the new state.
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            WebFormNode selectedWebForm;
            IEnumerable<AttributeNode> hideableAtts;
            IEnumerable<VariableNode> hideableVars;
            IEnumerable<SDTVariableNode> hideableSDTVars;

            base.AppendSpecificSaveSettingsCode(sb);

            if (AllowRuntimeColumnSelection)
            {
                // The "as" cast yields null on a WinForm, which skips the whole column block even
                // when hideable columns exist.
                selectedWebForm = this.WinformOrWebformCodeBlock() as WebFormNode;

                GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

                if (selectedWebForm != null && (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty()))
                {
                    sb.AppendLine($@"Do {this.ImplementorFor("LoadAvailableColumns")}");

                    // The UID is the key for this grid's stored column list. It must match the key
                    // passed to SELDAZOSaveGridColumns and to the popup, or the load, save and
                    // popup would act on different entries.
                    sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", selectedWebForm.GetPropertyValueString("GridColumns"), this.UID()));

                    // The loop and list variable names come from the web form's GridColumn and
                    // GridColumns properties, not from this node's own VariableDefs.
                    sb.AppendLine(string.Format("For &{0} In &{1}", selectedWebForm.GetPropertyValueString("GridColumn"), selectedWebForm.GetPropertyValueString("GridColumns")));

                    sb.AppendLine("\tDo Case");

                    // The AttributeName keys differ by column kind: an attribute uses its plain
                    // name, a variable gets a "&" prefix, and an SDT variable gets an "SDT:"
                    // prefix. For example, a variable Total is matched as "&Total", so it can't
                    // collide with an attribute named Total.
                    foreach (AttributeNode att in hideableAtts)
                    {
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, selectedWebForm.GetPropertyValueString("GridColumn")));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetPropertyValueString("IsVisibleVariable"), selectedWebForm.GetPropertyValueString("GridColumn")));
                    }

                    foreach (VariableNode variable in hideableVars)
                    {
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", variable.Name, selectedWebForm.GetPropertyValueString("GridColumn")));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", variable.GetPropertyValueString("IsVisibleVariable"), selectedWebForm.GetPropertyValueString("GridColumn")));
                    }

                    foreach (SDTVariableNode sdtVar in hideableSDTVars)
                    {
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtVar.Name, selectedWebForm.GetPropertyValueString("GridColumn")));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", sdtVar.GetPropertyValueString("IsVisibleSDTVariable"), selectedWebForm.GetPropertyValueString("GridColumn")));
                    }

                    sb.AppendLine("\t\tEndCase");

                    sb.AppendLine("EndFor");

                    // Saves the updated list under the same UID key used for the load. The
                    // trailing True argument is passed as generated.
                    sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", selectedWebForm.GetPropertyValueString("GridColumns"), this.UID()));

                    sb.AppendLine(string.Format("Do {0}", this.ImplementorFor("HideShowColumns")));
                }
            }

            // Copies the stored order into SelectedOrderBy only when both the order by control and
            // its UI are generated.
            if (ShouldGenerateOrderByUserControl())
            {
                if (ShouldGenerateOrderByUI())
                {
                    sb.AppendLine("&" + this.GetVariableName("SelectedOrderBy") + " = &" + this.GetVariableName("GridSettingsOrderedBy"));
                }
            }
        }

        // A column is hideable when it can be both shown and hidden, and a variable must also not
        // be a Rollback variable. The results are lazy LINQ queries, so each IsEmpty check or
        // foreach re-runs the filter over the current children of the GridColumnsNode.
        public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => ((IGridAttributeNode)att).CanShow && ((IGridAttributeNode)att).CanHide);
            hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(sdtvar => ((IGridSDTVariableNode)sdtvar).CanShow && ((IGridSDTVariableNode)sdtvar).CanHide);
            hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => ((IGridVariableNode)var).CanShow && !var.Rollback && ((IGridVariableNode)var).CanHide);
        }

        // Only Combo children under Columns are initialised here, each with an empty first
        // argument and the Load event type. Their output is appended in document order.
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize action in SelectElements("Columns/Combo"))
            {
                sb.Append(action.Initialize(string.Empty, Event_Type.Load));
            }
        }

        // A lazy iterator that yields the orderable variables first, then the SDT variables that
        // qualify. An SDT variable qualifies when its SDT definition resolves, has a parameters
        // child with a first ParmNode, and passes RulesAllowShowingGridSDTVariableInMultirow. The
        // SDT lookups happen during enumeration, not when the method is called.
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            var variables = GetOrderableVariables();

            foreach (var orderable in variables)
            {
                yield return orderable;
            }

            foreach (var variable in GridSDTVariables)
            {
                var sdt = (SDStructuredDataTypeNode)ModelUtils.GetSDTNode(variable.XmlParentName, variable.Environment, variable.Guid);

                if (sdt != null)
                {
                    var parms = sdt.GetChildByType<ParametersNode>();

                    if (parms != null)
                    {
                        // Only the parameter at index 0 is checked. An SDT without one contributes
                        // nothing.
                        var parm = parms.GetChildByIndex<ParmNode>(0) as ParmNode;

                        if (parm != null && RulesAllowShowingGridSDTVariableInMultirow(variable, parm))
                        {
                            yield return variable;
                        }
                    }
                }
            }
        }

        // Each read builds a new collection from the Columns/Variable children. Adding to or
        // removing from the returned collection does not change the node's children.
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();

                foreach (VariableNode varableNode in SelectElements("Columns/Variable"))
                {
                    variables.Add(varableNode);
                }

                return variables;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();

                foreach (SDTVariableNode varableNode in SelectElements("Columns/SDTVariable"))
                {
                    variables.Add(varableNode);
                }

                return variables;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();

                foreach (AttributeNode attomNode in SelectElements("Columns/Attribute"))
                {
                    attributes.Add(attomNode);
                }

                return attributes;
            }
        }

        // Combines Action and Combo children under Columns into one fresh collection with a union
        // path.
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();

                foreach (IInitialize node in SelectElements("Columns/Action | Columns/Combo"))
                {
                    actions.Add(node);
                }

                return actions;
            }
        }

        // This grid always reports that it handles order selection itself.
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }

        // Emits conditional class code only when the columns or rows have conditional classes. Row
        // conditions become a Do Case with one Case per condition, each followed by the child
        // class code for that row's theme class. Without row classes, a single call with a null
        // row class emits only the child code.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();

            if (HasConditionalRowOrCellClasses(cols))
            {
                if (HasConditionalRowClasses())
                {
                    sb.AppendLine("Do Case");

                    foreach (ConditionalThemeClass rowTheme in ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.AppendLine($"Case {rowTheme.Condition}");
                        AppendChildConditionalClassCodeForRowClass(sb, rowTheme.ThemeClass);
                    }

                    // The Otherwise branch passes null as the row class. Rows that match no
                    // condition still get the child cell class code.
                    sb.AppendLine("Otherwise");

                    AppendChildConditionalClassCodeForRowClass(sb, null);

                    sb.AppendLine("EndCase");
                }
                else
                {
                    AppendChildConditionalClassCodeForRowClass(sb, null);
                }
            }
        }
    }
}
