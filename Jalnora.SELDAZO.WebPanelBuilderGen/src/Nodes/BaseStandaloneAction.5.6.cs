/*
 * Generates the source text for a standalone action's click handling and related support code,
 * appending it to a shared StringBuilder. DoUserEvent first emits activity-logging code and then
 * always ends with a call to the action's user subroutine. The logging shape depends on whether
 * the action sits under a grid and on that grid's row-selection mode. Grid-key data comes from
 * GetGridKeyItemLogData, which LogActionAccess and the multiple-selection branch both use. The
 * remaining members walk the node tree to find grid, freestyle or actions ancestors, and build
 * security-list and key-assignment lines.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Navigator.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Destinations;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Properties.GUI;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.GUI;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.NotInstanceable, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region IMethodsGenerator implementation
         /// <summary>
         /// Emits the logging for the action, then the call to the user subroutine. Code that is
         /// not under any grid logs with an empty key. Grid actions branch on the effective
         /// row-selection mode.
         /// </summary>
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void DoUserEvent(StringBuilder sb)
        {
            BaseGridNode containerGrid = GetContainerGrid(this);

            if (containerGrid == null)
            {
                // No container grid means there are no grid items to take keys from, so the empty
                // key is passed.
                ActivityLog.AppendLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.FormDesignerPart.KBObject, ActivityLog.GridKey.Empty, sb);
            }
            else
            {
                // A fresh key for each generation pass, so keys gathered for one action never leak
                // into another.
                ActivityLog.GridKey gridKey = new ActivityLog.GridKey();

                // The effective mode picks the branch, while GetGridKeyItemLogData reads
                // RowSelection directly when it resolves SDT values.
                switch (EffectiveRowSelection())
                {
                    case RowSelectionEnum.None:
                        LogActionAccess(sb, containerGrid, gridKey);
                        break;
                    case RowSelectionEnum.Single:
                        // Save value of active record for single selection
                        containerGrid.SaveActiveRow(sb);
                        LogActionAccess(sb, containerGrid, gridKey);
                        // Restoring right after logging returns the grid to its original active
                        // row before the user subroutine runs.
                        containerGrid.RestoreActiveRow(sb);
                        break;
                    case RowSelectionEnum.Multiple:
                        // In multiple mode, only the item-level log value emits anything.
                        // Otherwise this branch writes no logging, but the user subroutine call is
                        // still appended.
                        if (ActivityLogValue != LanviRa.Utils.ActivityLogValue.ActivityLogItems) break;
                        // The default items are written once, before the generated selected-rows
                        // loop. The key items and ActivityLogItems that follow are written inside
                        // that loop, so they repeat for each selected row at runtime.
                        ActivityLogDefaultItems.Append(this.FormDesignerPart.KBObject, Common.Properties.ActivityLogClass.ActionAccess, null, sb);
                        containerGrid.BeginSelectedRowsLoop(sb);
                        // This foreach runs at generation time and emits one key line for each
                        // grid key item that has usable log data and a loggable expression.
                        foreach (IGridItem item in containerGrid.GridItems)
                        {
                            if (GetGridKeyItemLogData(item, out var name, out var value) &&
                                ActivityLog.GetExpressionToLog(item.AsTypedObject(), name, value, out var expression))
                                ActivityLog.AppendGridKeyItem(expression.Item1, expression.Item2, sb);
                        }
                        this.ActivityLogItems.Append(sb);
                        containerGrid.EndSelectedRowsLoop(sb);
                        // The selected-rows summary is appended after the loop has closed, so it
                        // is written once rather than once for each row.
                        ActivityLog.AppendSelectedRowsLog(ActivityLog.SelectedRowsKey, ActivityLogClass, sb);
                        break;
                    default:
                        // An unknown mode shows a dialog during generation and emits no logging
                        // code.
                        MessageBox.Show($"Unhandled Row Selection mode in grid {containerGrid.Name}.");
                        break;
                }
            }

            // This line is reached on every path, including the no-grid, skipped and unhandled
            // cases, so the user subroutine is always invoked.
            sb.Append($"Do {MethodName("UserSub")}{Environment.NewLine}");
        }
         /// <summary>
         /// Fills gridKey with the grid's key items and then appends the log code. The if statement
         /// above the foreach has no braces, so it governs only the loop. AppendLogCode runs
         /// whatever the log value is.
         /// </summary>
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
        {
            // Only ActivityLogItems collects grid keys; any other log value logs with an empty key.
            if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.ActivityLogItems)

            foreach (var item in containerGrid.GridItems)
            {
                // Items that are not keys or are not supported types are skipped, so they add
                // nothing to the key.
                if (!GetGridKeyItemLogData(item, out var name, out var value)) continue;
                gridKey.Add(name, value, item.AsTypedObject());
            }

            ActivityLog.AppendLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.FormDesignerPart.KBObject, gridKey, sb);
        }
         /// <summary>
         /// Resolves the log name and value expression for a grid item, returning false unless the
         /// item is a key. For example, a key attribute named CustomerId gives CustomerId as both
         /// its name and its value.
         /// </summary>
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
        {
            name = null;
            value = null;

            if (!item.IsKey)
                return false;

            if (item is AttributeNode attributeItem)
            {
                name = attributeItem.Name;
                value = attributeItem.Name;
            }

            else if (item is VariableNode variableItem)
            {
                name = variableItem.Name;
                value = variableItem.Name;
            }
            else if (item is SDTVariableNode sdtVariableItem)
            {
                // For SDT variables, the name comes from the field, and the value depends on the
                // selection mode.
                name = sdtVariableItem.Field.Name;

                if (RowSelection == RowSelectionEnum.Single)
                {
                    value = sdtVariableItem.Expression;
                }
                else if (RowSelection == RowSelectionEnum.Multiple)
                {
                    // In multiple mode the value refers to the collection item variable. For
                    // example, a collection item named Item gives "&Item".
                    value = $"&{sdtVariableItem.CollectionItemName}";
                }
                else
                {
                    // An SDT key with no row selection has no value to log, so the item is
                    // rejected.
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
        /// Gets the container grid.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public BaseGridNode GetContainerGrid(BaseDesignerNode node)
        {
            // The walk starts at the parent, so a grid passed in as node is not returned for
            // itself. It stops at the first grid ancestor, or at null when the root is passed
            // without finding one.
            BaseDesignerNode parent = node.Parent;
            while (!(parent is BaseGridNode) && parent!=null)
                parent = parent.Parent;

            return parent as BaseGridNode;
        }

        /// <summary>
        /// Determines whether this instance is initialized in the load event.
        /// <remarks>
        /// Returns true if this action will be inside a grid section or freestyle section tree.
        /// </remarks>
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is initialized in the load event; otherwise, <c>false</c>.
        /// </returns>
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private bool IsInitializedInLoadEvent()
        {
            // Either ancestor type is enough. These are column and freestyle sections, where the
            // action is repeated for each row.
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }
        private bool IsStandaloneActionRelatedToGridOrFreestyle
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // This is true only for an actions node directly under a grid, or for an action
                // group inside such an actions node. Deeper nesting does not count.
                return (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode) || (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode);
            }
        }
        /// <summary>
        ///  <para><see cref="PropertyDefinitions.ConfirmProperty"/> = <see cref="ConfirmTypeEnum.Conditional"/></para>
        ///  <para>and</para>
        ///  <para><see cref="IsInitializedInLoadEvent"/> = <c>true</c></para>
        ///  <para>and</para>
        ///  <para>the parent grid does not always render the sorter</para>
        /// </summary>
        /// <value>
        /// <c>true</c> if [need set row position subrutine]; otherwise, <c>false</c>.
        /// </value>
        internal bool NeedSetRowPositionSubrutine
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // Short-circuit order matters: the parent grid is read only once the action is
                // conditional-confirm and sits inside grid columns or a freestyle section.
                return this.Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() &&
                    !this.GetParent<BaseGridNode>().AlwaysRendersSorter;
            }
        }

        /// <summary>
        /// Check if the node is inside an ActionsNode
        /// </summary>
        /// <value>
        ///   <c>true</c> if [inside actions node]; otherwise, <c>false</c>.
        /// </value>
        private bool InsideActionsNode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // This accepts an actions node as the direct parent, or as the grandparent, as
                // when the action sits inside a group.
                return this.Parent is ActionsNode || this.Parent.Parent is ActionsNode;
            }
        }
        /// <summary>
        /// Gets if the node has enabled Activity SDT Properties
        /// </summary>
        protected bool HasSecurityEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // Any one of the three names is enough to enable security. Only when all three are
                // null or empty is it disabled.
                return !string.IsNullOrEmpty(this.ActivityName) ||
                    !string.IsNullOrEmpty(this.TransactionName) ||
                    !string.IsNullOrEmpty(this.EntityName);
            }
        }
         /// <summary>
         /// Returns null when security is disabled, so callers must handle a missing block.
         /// Otherwise it returns lines that create an activity-list item, fill its fields and add
         /// it to the root element's activity list.
         /// </summary>
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal string GenerateSecuritySDTLoadCode()
        {
            if (!this.HasSecurityEnabled) return null;

            var sb = new StringBuilder();
            // The variable name is built from the root element's string form, so the item and list
            // names stay tied to that element.
            string sdtName = $"&{this.FormDesignerPart.RootElement}ActivityListItem";
            sb.AppendLine($"{sdtName} = new()");
            // Each configured name is written as a quoted literal with a ! prefix. An empty
            // property still produces an empty literal here.
            sb.AppendLine($"{sdtName}.Activity.EntityName = !\"{this.EntityName}\"");
            sb.AppendLine($"{sdtName}.Activity.TransactionName = !\"{this.TransactionName}\"");
            sb.AppendLine($"{sdtName}.Activity.UserActivityType = !\"{this.ActivityName}\"");
            sb.AppendLine($"{sdtName}.Activity.PgmName = &Pgmname");
            // The standard activity type is emitted as a member of K2BStandardActivityType, so its
            // enum name must match a member there.
            sb.AppendLine($"{sdtName}.Activity.StandardActivityType = K2BStandardActivityType.{this.StandardActivityType}");
            sb.AppendLine($"&{this.FormDesignerPart.RootElement}ActivityList.Add({sdtName})");

            return sb.ToString();
        }

        /// <summary>
        /// Return the assignment line for analytics enabled condition.
        /// Can only be aplied to attributes.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private string GetKeyAssignmentLine(IGridAttributeNode item)
        {
            // Combines the owner table, the root element name and the item's path name. For
            // example, table Invoice, root Customer and path InvoiceId give "Invoice.Customer =
            // &InvoiceId".
            return $"{item.Owner.TableNode.Name}.{this.FormDesignerPart.RootElement.Name} = &{item.PathUnquotedName}";
        }
        #endregion
    }
}
