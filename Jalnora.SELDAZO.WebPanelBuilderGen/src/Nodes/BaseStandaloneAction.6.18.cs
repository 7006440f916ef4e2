/*
 * Emits source text into a StringBuilder for a standalone action node: activity-log code followed
 * by a call to the action's user sub, and code that loads a security activity row into a list.
 * DoUserEvent climbs the parent chain to find an enclosing grid and lets the grid's row selection
 * mode choose how log code is wrapped around selected rows. GetGridKeyItemLogData turns each key
 * grid item into a name and value expression, and LogActionAccess collects these into a grid key.
 * The remaining properties read the node's placement among its parents and its security names to
 * decide which extra code is needed.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Collections;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Model.RuleManager;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Commons;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Expressions;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("UserSub", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Generates the user sub code
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoUserEvent(StringBuilder sb)
        {
            // A null result means no ancestor is a grid, so the log code is produced with an empty
            // grid key.
            BaseGridNode containerGrid = GetContainerGrid(this);

            if (containerGrid == null)
            {
                ActivityLog.ProcessLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.FormDesignerPart, ActivityLog.GridKey.Empty, sb);
            }
            else
            {
                // This key is filled by LogActionAccess only when logging is Detailed, so in other
                // cases it stays empty.
                ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
                RowSelectionEnum rowSelection = EffectiveRowSelection();

                if (rowSelection == RowSelectionEnum.Single)
                {
                    // Single selection places the log code between the grid's selected-row start
                    // and end, so the key expressions refer to the chosen row.
                    containerGrid.GenerateSelectedRowStart(sb);
                    LogActionAccess(sb, containerGrid, gridKey);
                    containerGrid.GenerateSelectedRowEnd(sb);
                }
                else if (rowSelection == RowSelectionEnum.Multiple)
                {
                    // In Multiple mode, nothing is logged unless logging is Detailed, but the user
                    // sub call below is still emitted.
                    if (ActivityLogValue == ActivityLogValue.Detailed)
                    {
                        // The default items are emitted once, before the loop. Key lines and log
                        // items are emitted for each selected row inside the loop, and the log
                        // class is emitted after the loop ends.
                        ActivityLog.ProcessLogDefaultItemsCode(ActivityLogDefaultItems, this.FormDesignerPart, ActivityLogDefaultItemsProperty.Instance, null, sb);
                        containerGrid.GenerateSelectedRowsLoopStart(sb);

                        foreach (IGridItem item in containerGrid.GridItems)
                        {
                            string name;
                            string value;
                            if (GetGridKeyItemLogData(item, out name, out value))
                            {
                                // A key line is appended only when GetExpressionToLog accepts the
                                // item; the tuple gives the two parts passed to AddKeyLogCode.
                                if (ActivityLog.GetExpressionToLog(item as ITypedObject, name, value, out ValueTuple<string, string> expression))
                                {
                                    ActivityLog.AddKeyLogCode(expression.Item1, expression.Item2, sb);
                                }
                            }
                        }

                        ActivityLog.ProcessLogItemsCode(ActivityLogItems, sb);
                        containerGrid.GenerateSelectedRowsLoopEnd(sb);
                        ActivityLog.ProcessLogClassCode(ActionActivityLogClassProperty.Instance, ActivityLogClass, sb);
                    }
                }
                else if (rowSelection == RowSelectionEnum.None)
                {
                    // With no row selection, the log code is emitted outside any row context. SDT
                    // key items are then skipped, because GetGridKeyItemLogData returns false for
                    // them in this mode.
                    LogActionAccess(sb, containerGrid, gridKey);
                }
                else
                    System.Diagnostics.Debug.Fail("Unhandled Row Selection mode in grid " + containerGrid.FullyQualifiedName + ".");
            }

            // This line is reached in every branch, so the user sub is always called after
            // whatever log code was produced.
            sb.AppendLine("Do " + this.GetMethodName("UserSub"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
        {
            // Below Detailed level, this method emits nothing.
            if (ActivityLogValue == ActivityLogValue.Detailed)
            {
                foreach (IGridItem item in containerGrid.GridItems)
                {
                    string name;
                    string value;
                    if (GetGridKeyItemLogData(item, out name, out value))
                    {
                        gridKey.Add(name, value, item as ITypedObject);
                    }
                }

                ActivityLog.ProcessLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.FormDesignerPart, gridKey, sb);
            }
        }

        /// <summary>
        /// Returns true only for key items of three node kinds, and sets name and value for them.
        /// For example, an attribute CustomerId gives name "CustomerId" and value "CustomerId",
        /// while a variable Total gives name "Total" and value "&amp;Total".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
        {
            name = null;
            value = null;

            if (!item.IsKey)
                return false;

            if (item is AttributeNode)
            {
                name = item.Name;
                value = item.Name;
            }
            else if (item is VariableNode)
            {
                name = item.Name;
                value = "&" + item.Name;
            }
            else if (item is SDTVariableNode)
            {
                SDTVariableNode sdtVariable = (SDTVariableNode)item;
                name = sdtVariable.Field.Name;

                // For SDT items, Single mode uses the current-row reference unchanged, and
                // Multiple mode prefixes "&" to the selected-row reference. Any other mode returns
                // false, so the item is not logged.
                if (RowSelection == RowSelectionEnum.Single)
                    value = sdtVariable.CurrentRowReference;
                else if (RowSelection == RowSelectionEnum.Multiple)
                    value = "&" + sdtVariable.SelectedRowReference;
                else
                    return false;
            }
            else
            {
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetContainerGrid(BaseDesignerNode node)
        {
            // The walk starts at the node's parent, so the node itself is never returned. Each
            // ancestor is cast to BaseDesignerNode, and the loop yields null once it reaches the
            // root without finding a grid.
            BaseDesignerNode parent = (BaseDesignerNode)node.Parent;
            while (parent != null)
            {
                if (parent is BaseGridNode)
                    break;

                parent = (BaseDesignerNode)parent.Parent;
            }
            return parent as BaseGridNode;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsInitializedInLoadEvent()
        {
            // True when IsInsideParentType reports either a GridColumnsNode or a
            // FreeStyleSectionNode among the node's parents.
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        private bool IsStandaloneActionRelatedToGridOrFreestyle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Accepts exactly two placements: directly inside an ActionsNode whose parent is a
                // grid, or inside an ActionGroupNode within such an ActionsNode.
                if ((Parent is ActionsNode && Parent.Parent is BaseGridNode) || (Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode))
                    return true;
                return false;
            }
        }

        internal bool NeedSetRowPositionSubrutine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // All three conditions must hold: a conditional confirm, placement inside grid
                // columns or a freestyle section, and a parent grid that does not handle row
                // position itself.
                return this.Confirm == ConfirmTypeEnum.Conditional
                        && IsInitializedInLoadEvent()
                        && !GetParent<BaseGridNode>().HandlesRowPosition;
            }
        }

        private bool InsideActionsNode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The Parent.Parent check lets an action nested one level deeper, for example
                // inside a group, still count as inside an ActionsNode. Parent must be non-null
                // here.
                return Parent is ActionsNode || Parent.Parent is ActionsNode;
            }
        }

        protected bool HasSecurityEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Any single non-empty name among activity, transaction or entity enables security
                // code.
                return !String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateSecuritySDTLoadCode()
        {
            // Returns null when security is disabled, so callers must handle a null result.
            if (HasSecurityEnabled)
            {
                StringBuilder sb = new StringBuilder();

                // The variable name comes from the root form, and the cast requires the root
                // element to be a WebFormNode.
                string activityrow = "&" + ((WebFormNode)FormDesignerPart.RootElement).GetVariableName("ActivityListItem");
                sb.AppendLine(activityrow + " = new()");
                // Names are written as quoted literals prefixed with "!". For example, EntityName
                // "Invoice" produces the line .Activity.EntityName = !"Invoice".
                sb.AppendLine(activityrow + ".Activity.EntityName = !\"" + EntityName + "\"");
                sb.AppendLine(activityrow + ".Activity.TransactionName = !\"" + TransactionName + "\"");
                sb.AppendLine(activityrow + ".Activity.UserActivityType = !\"" + ActivityName + "\"");
                sb.AppendLine(activityrow + ".Activity.PgmName = &Pgmname");
                sb.AppendLine(activityrow + ".Activity.StandardActivityType = SELDAZOStandardActivityType." + StandardActivityType.ToString());
                // The row is added to the activity list only after all of its fields have been
                // assigned.
                sb.AppendLine("&" + ((WebFormNode)FormDesignerPart.RootElement).GetVariableName("ActivityList") + ".Add(" + activityrow + ")");

                return sb.ToString();
            }
            return null;
        }

    }
}
