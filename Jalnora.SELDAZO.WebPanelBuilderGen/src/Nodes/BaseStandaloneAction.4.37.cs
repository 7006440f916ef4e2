/*
 * Builds the source text for a standalone action's main event and the code that hides the action's
 * control when its activity is not authorized. GenerateMainMethodContentForAction picks a branch
 * by whether the action sits in a grid's actions node and by its effective row selection. It emits
 * row-count checks and an optional conditional-confirmation block, then calls DoUserEvent to emit
 * the user's own event. That body is wrapped in an authorization check, with activity logging in
 * the Else branch when detail logging is chosen. GetSecurityCode returns the SDT load code and a
 * permission check for one slot of the web form's activity list.
 */
using System.Text;
using System;
using System.Linq;


using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.PropertiesTypes;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.WebEntities;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.EntityCollection;
using Artech.Udm.Framework.Extensibility;
using Artech.Udm.Framework.Language;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Windows.Forms;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.WebImageBmp, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    [MethodDef("UserSub", MethodType_Enum.UserControlled, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserControlled, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// The body is built in sb, then copied into inner, which may wrap it in security code. The
        /// emitted blocks are balanced by hand, so every If appended here has a matching EndIf
        /// further down the same branch.
        /// </summary>
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sb = new StringBuilder();
            WebFormNode webform = GetParent<WebFormNode>();

            BaseGridNode grid = null;
            BaseGridNode.GridType_Enum gridType = BaseGridNode.GridType_Enum.NonCalculated;

            // Row validation is generated only when the action is both in an actions node and
            // inside a grid. Other placements fall through to the confirmation-only or plain
            // branches below.
            if (InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
            {
                grid = GetParent<BaseGridNode>();
                gridType = grid.GridType;

                if (EffectiveRowSelection() == RowSelectionEnum.NoRow)
                {
                    // In conditional mode the emitted code sets the confirm message and runs the
                    // RequiredConfirm rule. If confirmation is required, it stores the UserSub
                    // rule name in ConfirmationSubId and shows the confirm table instead of
                    // running the event. If not, the Else branch runs the user event at once.
                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendFormat("\r\n\t&{0} = {1}", webform.ConfirmMessage, this.ConfirmMessage);
                        sb.AppendFormat("\r\n\tDo {0}", this.GetRuleName("RequiredConfirm"));
                        sb.AppendFormat("\r\n\tIf &{0} = True", webform.ConfirmationRequired);
                        sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webform.ConfirmationSubId, this.GetRuleName("UserSub"));

                        // The emitted code clears the grid's reload flag only for grids without a
                        // base table or non-calculated grids. Other grid types leave it untouched.
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.NonCalculated)
                            sb.AppendFormat("\r\n\t\t&{0} = False", grid.Reload);

                        // When the action needs the set-row-position subroutine, the grid appends
                        // its own code into this same builder at this point.
                        if (NeedSetRowPositionSubrutine)
                            grid.AppendSetRowPosition(sb);

                        sb.AppendFormat("\r\n\t\t{0}.Visible=True", webform.TableConditionalConfirm);
                        sb.AppendLine("\r\n\tElse");
                        DoUserEvent(sb);
                        sb.AppendLine("EndIf");
                    }
                    else
                    {
                        DoUserEvent(sb);
                    }
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    // A grid inside a For Each gets the selected-rows validation, scoped by
                    // RowSelectionScope, ahead of the iterator check.
                    if (grid.InsideForEach)
                        AppendSelectedRowsValidation(sb, grid, RowSelectionScope);

                    // The emitted code resets the multirow iterator and reads one item. If nothing
                    // comes back, no row is selected, so it shows ErrorNoSelectLineMessage instead
                    // of running the action.
                    sb.AppendFormat("Do {0}", grid.ResetMultirowIterator);
                    sb.AppendFormat("\r\nDo {0}", grid.GetNextMultirowItem);
                    sb.AppendFormat("\r\nIf &{0} = False", grid.MultiRowHasNext);

                    if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.NonCalculated)
                        sb.AppendFormat("\r\n\t&{0} = False", grid.Reload);

                    sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                    sb.AppendLine("\r\nElse");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendFormat("\r\n\t&{0} = {1}", webform.ConfirmMessage, this.ConfirmMessage);
                        sb.AppendFormat("\r\n\tDo {0}", this.GetRuleName("RequiredConfirm"));
                        sb.AppendFormat("\r\n\tIf &{0} = True", webform.ConfirmationRequired);
                        sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webform.ConfirmationSubId, this.GetRuleName("UserSub"));

                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.NonCalculated)
                            sb.AppendFormat("\r\n\t\t&{0} = False", grid.Reload);

                        if (NeedSetRowPositionSubrutine)
                            grid.AppendSetRowPosition(sb);

                        sb.AppendFormat("\r\n\t\t{0}.Visible=True", webform.TableConditionalConfirm);
                        sb.AppendLine("\r\n\tElse");
                        // The check above moved the iterator forward by one item, so it is reset
                        // again before the user event walks the selection.
                        sb.AppendLine("Do " + grid.ResetMultirowIterator);
                        DoUserEvent(sb);
                        sb.Append("\r\n\tEndIf");
                    }
                    else
                    {
                        sb.AppendLine("Do " + grid.ResetMultirowIterator);
                        DoUserEvent(sb);
                    }

                    sb.Append("\r\nEndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    // With a For Each, the emitted code counts checked lines into SelectedRows. A
                    // count of 0 shows the no-selection message and a count above 1 shows the
                    // more-than-one message. Both If blocks stay open and are closed at the end of
                    // this branch.
                    if (grid.InsideForEach)
                    {
                        sb.AppendLine("&" + grid.SelectedRows + " = 0");
                        sb.AppendLine("For Each Line in " + grid.Grid);
                        sb.AppendLine("If &" + grid.ItemSelected);
                        sb.AppendLine("&" + grid.SelectedRows + "+=1");
                        sb.AppendLine("EndIf");
                        sb.AppendLine("EndFor");
                        sb.AppendLine("If &" + grid.SelectedRows + " = 0");
                        sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        sb.AppendLine("Else");
                        sb.AppendLine("If &" + grid.SelectedRows + " > 1");
                        sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // Without a For Each, the code reads items from the iterator. If there is
                        // no first item, nothing is selected. If a second item exists, more than
                        // one row is selected. For example, two checked rows give HasNext True on
                        // the second read and show the more-than-one message.
                        sb.AppendFormat("\r\nDo {0}", grid.ResetMultirowIterator);
                        sb.AppendFormat("\r\nDo {0}", grid.GetNextMultirowItem);
                        sb.AppendFormat("\r\nIf &{0} = False", grid.MultiRowHasNext);

                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.NonCalculated)
                            sb.AppendFormat("\r\n\t&{0} = False", grid.Reload);

                        sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                        sb.Append("\r\nElse");
                        sb.AppendFormat("\r\n\tDo {0}", grid.GetNextMultirowItem);
                        sb.AppendFormat("\r\n\tIf &{0} = True", grid.MultiRowHasNext);

                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.NonCalculated)
                            sb.AppendFormat("\r\n\t\t&{0} = False", grid.Reload);

                        sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
                    }

                    // This Else belongs to the inner If, so only the case of exactly one selected
                    // row reaches the action.
                    sb.AppendLine("\r\n\tElse");

                    if (Confirm == ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendFormat("\r\n\t\t&{0} = {1}", webform.ConfirmMessage, this.ConfirmMessage);
                        sb.AppendFormat("\r\n\t\tDo {0}", this.GetRuleName("RequiredConfirm"));
                        sb.AppendFormat("\r\n\t\tIf &{0} = True", webform.ConfirmationRequired);
                        sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webform.ConfirmationSubId, this.GetRuleName("UserSub"));

                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.NonCalculated)
                            sb.AppendFormat("\r\n\t\t&{0} = False", grid.Reload);

                        if (NeedSetRowPositionSubrutine)
                            grid.AppendSetRowPosition(sb);

                        sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", webform.TableConditionalConfirm);
                        sb.AppendLine("\r\n\t\tElse");

                        // Only the iterator path moved the iterator, so only that path resets it
                        // before the user event.
                        if (!grid.InsideForEach)
                            sb.AppendLine("Do " + grid.ResetMultirowIterator);

                        DoUserEvent(sb);
                        sb.Append("\r\n\t\tEndIf");
                    }
                    else
                    {
                        if (!grid.InsideForEach)
                            sb.AppendLine("Do " + grid.ResetMultirowIterator);

                        DoUserEvent(sb);
                    }

                    // These two EndIf lines close the outer and inner If blocks opened by
                    // whichever single-row check was emitted.
                    sb.Append("\r\n\tEndIf");
                    sb.Append("\r\nEndIf");
                }
            }
            else if (Confirm == ConfirmTypeEnum.Conditional)
            {
                // Outside a grid's actions node there are no row checks, only the confirmation
                // step. The text starts with no leading line break because it is the first thing
                // in sb.
                sb.AppendFormat("&{0} = {1}", webform.ConfirmMessage, this.ConfirmMessage);
                sb.AppendFormat("\r\nDo {0}", this.GetRuleName("RequiredConfirm"));
                sb.AppendFormat("\r\nIf &{0} = True", webform.ConfirmationRequired);
                sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", webform.ConfirmationSubId, this.GetRuleName("UserSub"));

                // The grid is looked up here but read only when the action sits in a grid's
                // columns node. Only then are the reload flag and row position emitted.
                grid = GetParent<BaseGridNode>();
                if (InsideGridColumnsNode)
                {
                    gridType = grid.GridType;

                    if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.NonCalculated)
                        sb.AppendFormat("\r\n\t&{0} = False", grid.Reload);

                    if (NeedSetRowPositionSubrutine)
                        grid.AppendSetRowPosition(sb);
                }

                sb.AppendFormat("\r\n\t{0}.Visible=True", webform.TableConditionalConfirm);
                sb.AppendLine("\r\nElse");
                DoUserEvent(sb);
                sb.Append("\r\nEndIf");
            }
            else
            {
                DoUserEvent(sb);
            }

            StringBuilder inner = new StringBuilder();

            // With security enabled, the emitted code builds an activity object from the entity,
            // transaction, activity name, program name and standard activity type. It runs the
            // body only if K2BIsAuthorizedActivity accepts that object.
            if (HasSecurityEnabled)
            {
                inner.AppendLine(ActivityVariable + " = new()");
                inner.AppendLine(ActivityVariable + ".EntityName = !\"" + EntityName + "\"");
                inner.AppendLine(ActivityVariable + ".TransactionName = !\"" + TransactionName + "\"");
                inner.AppendLine(ActivityVariable + ".UserActivityType = !\"" + ActivityName + "\"");
                inner.AppendLine(ActivityVariable + ".PgmName = &PgmName");
                inner.AppendLine(ActivityVariable + ".StandardActivityType = K2BStandardActivityType." + StandardActivityType);
                inner.AppendLine("If K2BIsAuthorizedActivity(" + ActivityVariable + ")");
            }

            inner.AppendLine(sb.ToString());

            if (HasSecurityEnabled)
            {
                // Only the GenActivityDetail setting adds an Else branch with logging. The last
                // argument is a call expression built from the overflow-column property value,
                // with ActivityVariable as its argument.
                if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.GenActivityDetail)
                {
                    inner.AppendLine("Else");
                    GenerateActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, GetPropertyValueStr(Properties.ActivityLogOverflowColumn.Name) + "(" + ActivityVariable + ")", inner);
                }

                // This closes the authorization If opened before the body. It is written in every
                // security-enabled case, whether or not the logging Else was added.
                inner.AppendLine("EndIf");
            }

            return inner.ToString();
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// With security enabled, this returns true. checkPermission tests the activity list item
        /// at beforeIndex and hides the action control when that item is not authorized. afterIndex
        /// is one past beforeIndex because the action takes a single slot, so beforeIndex 3 checks
        /// Item(3) and returns afterIndex 4. Without security, all three outputs and the result
        /// come from the base class.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sb;
            StringBuilder cp;

            if (HasSecurityEnabled)
            {

                sb = new StringBuilder();
                sb.Append(GenerateSecuritySDTLoadCode(tabs));

                loadSDT = sb.ToString();

                cp = new StringBuilder();
                // The format arguments are listed in a different order from their placeholders:
                // {2} is the tab prefix, {0} the activity list and {1} the index.
                cp.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", GetParent<WebFormNode>().ActivityList, beforeIndex, tabs);
                cp.AppendFormat("\r\n{1}\t{0}.Visible = False", ActionControlName, tabs);
                cp.AppendFormat("\r\n{0}EndIf", tabs);
                checkPermission = cp.ToString();

                afterIndex = beforeIndex + 1;
                return true;
            }
            else
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

    }
}
