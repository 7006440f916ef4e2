/*
 * Generates source text for a standalone action node. DoUserEvent writes activity-log code into a
 * shared StringBuilder, and what it writes depends on whether the action sits under a grid and on
 * that grid's effective row selection. It then appends a call to the user subroutine. Helpers walk
 * up the parent chain to find the containing grid and pull log names and values from key grid
 * items. Other members answer placement questions or build the text that loads the security
 * activity list.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDefAttribute("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible , "{InternalName}", true)]
    [MethodDefAttribute("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible , "&{InternalName}_Action.Click", true)]
    [VariableDefAttribute("Activity")]
    [MethodDefAttribute("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private , "'U_{InternalName}'", false)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private , "'U_ConfirmNo({InternalName})'", false)]
    [MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible , "'E_{InternalName}'", true)]
    [VariableDefAttribute("Action", VariableVisibilityType_Enum.Visible, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction
    {
        /// <summary>
        /// Without a containing grid, access is logged with an empty grid key. Under a grid, the
        /// row-selection mode picks the log shape, and any log code is appended before the final Do
        /// line in every branch, so generated statements follow call order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoUserEvent(StringBuilder sb)
        {
            BaseGridNode containerGrid;
            ActivityLog.GridKey gridKey;

            RowSelectionEnum effectiveRowSelection;

            // The search starts at the parent, so an action that is itself a grid node is never
            // returned as its own container.
            containerGrid = GetContainerGrid(this);

            if (containerGrid != null)
            {
                // This key stays empty unless LogActionAccess fills it, which happens only for
                // OnlyChildrenAccess.
                gridKey = new ActivityLog.GridKey();
                effectiveRowSelection = EffectiveRowSelection();

                switch (effectiveRowSelection)
                {
                    case RowSelectionEnum.None:
                        LogActionAccess(sb, containerGrid, gridKey);
                        break;
                    case RowSelectionEnum.Single:
                        // The selected row is set before the log and reset after it, so the log
                        // code emitted between them reads that row's key values.
                        SetSelectedRow(containerGrid, sb);
                        LogActionAccess(sb, containerGrid, gridKey);
                        ResetSelectedRow(containerGrid, sb);
                        break;
                    case RowSelectionEnum.Multiple:
                        if (ActivityLogValue == ActivityLogValue.OnlyChildrenAccess)
                        {
                            // Per-row key items are appended inside the selected-rows loop,
                            // followed by the configured log items. Items for which
                            // GetGridKeyItemLogData or GetExpressionToLog return false are
                            // skipped. Under Multiple with any other ActivityLogValue, no log code
                            // is emitted.
                            InitializeSelectedRowsLog(ActivityLogDefaultItems, FullName, ActivityLog.SelectedRowsLogClass, null, sb);
                            BeginSelectedRowsLoop(containerGrid, sb);
                            foreach (IGridItem item in containerGrid.GridItems)
                            {
                                if (GetGridKeyItemLogData(item, out string name, out string value)
                                    && ActivityLog.GetExpressionToLog((ITypedObject)item.TypedObject, name, value, out (string, string) expression))
                                {
                                    AppendLogItem(expression.Item1, expression.Item2, sb);
                                }
                            }
                            AppendActivityLogItems(ActivityLogItems, sb);
                            EndSelectedRowsLoop(containerGrid, sb);
                            SetStandaloneActionLog(ActivityLog.HomonymousProperty, ActivityLogClass, sb);
                        }

                        break;
                    default:
                        // The error is reported, but execution continues, so the user subroutine
                        // call is still appended.
                        UpdateLogOnError($"Unhandled Row Selection mode in grid {containerGrid.Name}.");
                        break;
                }
            }
            else
            {
                SetActionAccessLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, FullName, ActivityLog.GridKey.Empty, sb);
            }

            sb.AppendLine($"Do {GetMethodName("UserSub")}");
        }

        /// <summary>
        /// For any ActivityLogValue other than OnlyChildrenAccess, nothing is appended and gridKey
        /// is left untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
        {
            if (ActivityLogValue == ActivityLogValue.OnlyChildrenAccess)
            {
                foreach (IGridItem item in containerGrid.GridItems)
                {
                    if (GetGridKeyItemLogData(item, out string name, out string value))
                    {
                        gridKey.AddGridItem(name, value, item.TypedObject);
                    }
                }

                SetActionAccessLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, FullName, gridKey, sb);
            }
        }

        /// <summary>
        /// Only key items yield data, and both outputs are null whenever false is returned.
        /// Attributes and variables use their name as both name and value. SDT variables use the
        /// field name and pick the value from RowSelection, not EffectiveRowSelection: Single gives
        /// GridAccessPath, and Multiple prefixes AccessPath with "&amp;", so an AccessPath of
        /// "Items.Id" becomes "&amp;Items.Id". Any other mode returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
        {
            AttributeNode attribute;
            VariableNode variable;
            SDTVariableNode sdtVariable;

            name = null;
            value = null;

            if (!item.IsKey)
            {
                return false;
            }

            if ((attribute = item as AttributeNode) != null)
            {
                name = attribute.Name;
                value = attribute.Name;
            }
            else if ((variable = item as VariableNode) != null)
            {
                name = variable.Name;
                value = variable.Name;
            }
            else if (item is SDTVariableNode)
            {
                sdtVariable = (SDTVariableNode)item;
                name = sdtVariable.Field.Name;
                if (RowSelection == RowSelectionEnum.Single)
                {
                    value = sdtVariable.GridAccessPath;
                }
                else if (RowSelection == RowSelectionEnum.Multiple)
                {
                    value = $"&{sdtVariable.AccessPath}";
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Climbs parent by parent and returns the nearest BaseGridNode, or null once the root is
        /// passed. Each ancestor must be a BaseDesignerNode, or the explicit cast throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetContainerGrid(BaseDesignerNode node)
        {
            BaseDesignerNode currentNode = (BaseDesignerNode)node.Parent;
            while (currentNode != null)
            {
                if (currentNode is BaseGridNode)
                    return (BaseGridNode)currentNode;
                currentNode = (BaseDesignerNode)currentNode.Parent;
            }
            return null;
        }

        /// <summary>
        /// True when the action lies anywhere under a grid-columns node or a free-style section
        /// node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Recognizes exactly two placements: an ActionsNode directly under a grid, or an
        /// ActionGroupNode inside such an ActionsNode. Deeper nesting returns false.
        /// </summary>
        bool IsStandaloneActionRelatedToGridOrFreestyle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseDesignerNode parent = (BaseDesignerNode)this.Parent;
                if (parent is ActionsNode && parent.Parent is BaseGridNode)
                {
                    return true;
                }
                if (parent is ActionGroupNode && parent.Parent is ActionsNode)
                {
                    return ((BaseDesignerNode)parent.Parent).Parent is BaseGridNode;
                }
                return false;
            }
        }

        /// <summary>
        /// Requires conditional confirmation, placement that is initialized in the load event, and
        /// a containing grid that does not set its row on demand. Short-circuiting skips the
        /// GetParent call when the earlier checks fail.
        /// </summary>
        internal bool NeedSetRowPositionSubrutine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).GetParent<BaseGridNode>().SetSelfGridRowOnDemand; }
        }

        /// <summary>
        /// Covers an action placed directly in an ActionsNode or one level deeper, for example
        /// inside an action group.
        /// </summary>
        bool InsideActionsNode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Parent is ActionsNode || ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this.Parent).Parent is ActionsNode; }
        }

        /// <summary>
        /// Any one non-empty name among activity, transaction or entity is enough to enable
        /// security.
        /// </summary>
        protected bool HasSecurityEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName); }
        }

        /// <summary>
        /// Returns null when security is disabled, so callers must handle null. Otherwise it emits
        /// statements that create a new list item, fill its Activity fields, and add it to the
        /// activity list. Names are written as "!"-prefixed string literals: an EntityName of
        /// Customer yields the line Activity.EntityName = !"Customer", and an empty name yields
        /// !"".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateSecuritySDTLoadCode()
        {
            if (HasSecurityEnabled)
            {
                StringBuilder sb = new StringBuilder();
                string varName = $"&{FormDesignerPart.Variables.GetVariableName("ActivityListItem")}";
                sb.AppendLine($"{varName} = new()");
                sb.AppendLine($"{varName}.Activity.EntityName = !\"{EntityName}\"");
                sb.AppendLine($"{varName}.Activity.TransactionName = !\"{TransactionName}\"");
                sb.AppendLine($"{varName}.Activity.UserActivityType = !\"{ActivityName}\"");
                sb.AppendLine($"{varName}.Activity.PgmName = &Pgmname");
                sb.AppendLine($"{varName}.Activity.StandardActivityType = K2BStandardActivityType.{StandardActivityType}");
                sb.AppendLine($"&{FormDesignerPart.Variables.GetVariableName("ActivityList")}.Add({varName})");
                return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Builds an assignment from the item's variable to its attribute: for an item whose ID is
        /// CustId, the text is the qualified attribute name followed by " = &amp;CustId".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAttributeAssignment(IGridAttributeNode item)
        {
            return $"{GetFullyQualifiedName(item.Attribute, FormDesignerPart.Model)} = &{item.ID}";
        }
    }
}
