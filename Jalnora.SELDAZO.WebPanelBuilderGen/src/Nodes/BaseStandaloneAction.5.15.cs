/*
 * Generates event source text for a standalone action node by appending lines to a StringBuilder.
 * DoUserEvent walks up the node tree to find the enclosing grid, then emits an activity log
 * sentence shaped by the row selection mode, and finally emits the call to the user subroutine.
 * Key columns of the grid supply the logged name and value pairs, which are rendered differently
 * for attributes, plain variables and SDT variables. The remaining members answer questions about
 * where the node sits in the tree, and build the code that registers its security activity data.
 */
using System.Diagnostics;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Definitions.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelDesigner;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The name templates in these attributes contain the {InternalName} placeholder, so each
    // generated variable, control and method name is tied to this node's internal name.
    [VariableDef("Activity")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Event", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_{InternalName}'",
        true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'U_{InternalName}'",
        false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ClickEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SetRowPosition", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
    {
        public void DoUserEvent(StringBuilder sb)
        {
            // Null when no ancestor is a grid, which sends generation down the plain logging path
            // below.
            BaseGridNode containerGrid = GetContainerGrid(this);

            // A key collector is created only inside a grid, because LogActionAccess is the only
            // code that fills it and it is reached only on the grid path.
            ActivityLog.GridKey gridKey = containerGrid != null ? new ActivityLog.GridKey() : null;

            if (containerGrid == null)
            {
                // Outside a grid the sentence is logged with an empty GridKey, so no key values
                // are attached.
                WebPanelDesignerCustomization.GenerateActivityLogSentence(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, new ActivityLog.GridKey(), sb);
            }
            else
            {
                RowSelectionEnum rowSelectionEnum = EffectiveRowSelection();

                switch (rowSelectionEnum)
                {
                    case RowSelectionEnum.None:
                        LogActionAccess(sb, containerGrid, gridKey);
                        break;

                    case RowSelectionEnum.Single:
                        // Logging is wrapped between setting and restoring the row position, and
                        // the key expressions read in between take their values from that row, so
                        // the three calls must keep this order.
                        SingleRowSetRowPosition(containerGrid, sb);
                        LogActionAccess(sb, containerGrid, gridKey);
                        SingleRowRestoreRowPosition(containerGrid, sb);
                        break;

                    case RowSelectionEnum.Multiple:
                        // In Multiple mode nothing is logged unless the value is SIMPLE. The
                        // sentence start is written once, key items and extra items are written
                        // inside the loop over the selected rows, and the sentence end is written
                        // once after the loop closes.
                        if (ActivityLogValue == ActivityLogValue.SIMPLE)
                        {
                            WebPanelDesignerCustomization.GenerateActivityLogSentenceStart(ActivityLogDefaultItems, KBObject, new ActivityLog.GridKey(), null, sb);
                            BeginSelectedRowsLoop(containerGrid, sb);

                            // We need to take the grid key values to log
                            foreach (IGridItem item in containerGrid.GridItems)
                            {
                                if (GetGridKeyItemLogData(item, out string name, out string value))
                                {
                                    // A key item is logged only when GetExpressionToLog also
                                    // accepts it; rejected keys are skipped silently.
                                    if (ActivityLog.GetExpressionToLog(item.TypedObject, name, value, out (string DataName, string DataValue) keyValues))
                                    {
                                        WebPanelDesignerCustomization.GenerateActivityLogItem(keyValues.DataName, keyValues.DataValue, sb);
                                    }
                                }
                            }

                            WebPanelDesignerCustomization.GenerateActivityLogItems(ActivityLogItems, sb);
                            EndSelectedRowsLoop(containerGrid, sb);
                            WebPanelDesignerCustomization.GenerateActivityLogSentenceEnd(ActivityLog.LogVariableName, ActivityLogClass, sb);
                        }
                        break;

                    default:
                        // An unknown mode logs nothing, and the user subroutine call below is
                        // still emitted.
                        Trace.Fail("Unhandled Row Selection mode in grid " + containerGrid.Name + ".");
                        break;
                }
            }

            // Emitted on every path, after any logging code, so the user subroutine runs once the
            // access has been logged.
            WriteLine(sb, "Do " + GetMethodName("UserSub"));
        }

        private void LogActionAccess(StringBuilder sb, BaseGridNode containerGrid, ActivityLog.GridKey gridKey)
        {
            // Any value other than SIMPLE suppresses logging here, for both the None and the
            // Single modes.
            if (ActivityLogValue != ActivityLogValue.SIMPLE)
                return;

            foreach (IGridItem item in containerGrid.GridItems)
            {
                // gridKey is non-null at this point because this method is only called from the
                // grid branch, where it was created.
                if (GetGridKeyItemLogData(item, out string name, out string value))
                    gridKey.Add(name, value, item.TypedObject);
            }

            WebPanelDesignerCustomization.GenerateActivityLogSentence(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, gridKey, sb);
        }

        // Returns true only for key items, filling name and value. Attribute CustomerId gives name
        // and value CustomerId; variable Id gives name Id and value "&Id". SDT variables use the
        // SDT item name, and their value depends on RowSelection, read directly rather than
        // through EffectiveRowSelection; any other item or mode returns false.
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
                return true;
            }

            if (item is VariableNode)
            {
                name = item.Name;
                value = "&" + item.Name;
                return true;
            }

            if (item is SDTVariableNode sdtVariable)
            {
                name = sdtVariable.SDTItem.Name;

                if (RowSelection == RowSelectionEnum.Single)
                {
                    value = sdtVariable.Expression;
                    return true;
                }

                if (RowSelection == RowSelectionEnum.Multiple)
                {
                    value = "&" + sdtVariable.SelectedRowExpression;
                    return true;
                }

                return false;
            }

            return false;
        }

        public BaseGridNode GetContainerGrid(BaseDesignerNode node)
        {
            // Starts at the parent, so the node itself is never returned; reaching the root
            // without finding a grid yields null.
            BaseDesignerNode current = node.Parent;
            while (current != null && !(current is BaseGridNode))
                current = current.Parent;

            return current as BaseGridNode;
        }

        private bool IsInitializedInLoadEvent()
        {
            // True when the node lies under grid columns or a freestyle section.
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        private bool IsStandaloneActionRelatedToGridOrFreestyle
        {
            get
            {
                // Matches an action placed directly in a grid's actions node, or one group level
                // below it.
                if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                    return true;

                if (Parent is ActionGroupNode && Parent.Parent is ActionsNode)
                    return Parent.Parent.Parent is BaseGridNode;

                return false;
            }
        }

        internal bool NeedSetRowPositionSubrutine
        {
            get
            {
                // True only for a conditional confirmation on an action placed where the Load
                // event initializes it, inside a grid that is not freestyle.
                return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !GetParent<BaseGridNode>().IsFreestyle;
            }
        }

        private bool InsideActionsNode
        {
            get
            {
                // Checks one or two levels up; Parent.Parent is evaluated only when the parent
                // itself is not an actions node.
                return Parent is ActionsNode || Parent.Parent is ActionsNode;
            }
        }

        protected bool HasSecurityEnabled
        {
            get
            {
                // Any one of the three names being non-empty is enough to turn security on.
                return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
            }
        }

        internal string GenerateSecuritySDTLoadCode()
        {
            // Returns null rather than an empty string when there is nothing to register, so
            // callers must test for null.
            if (!HasSecurityEnabled)
                return null;

            StringBuilder sb = new StringBuilder();
            // The item and list variable names are resolved through the root element instead of
            // being hard-coded.
            string activityListItem = "&" + FormDesignerPart.RootElement.GetVariableName("ActivityListItem");

            WriteLine(sb, activityListItem + " = new()");
            // The names are inserted as-is between quotes, so a quote inside a name would end the
            // literal early in the generated code.
            WriteLine(sb, activityListItem + ".Activity.EntityName = !\"" + EntityName + "\"");
            WriteLine(sb, activityListItem + ".Activity.TransactionName = !\"" + TransactionName + "\"");
            WriteLine(sb, activityListItem + ".Activity.UserActivityType = !\"" + ActivityName + "\"");
            WriteLine(sb, activityListItem + ".Activity.PgmName = &Pgmname");
            WriteLine(sb, activityListItem + ".Activity.StandardActivityType = K2BStandardActivityType." + StandardActivityType);
            // The item must be fully populated before it is added, which is why the Add line comes
            // last.
            WriteLine(sb, "&" + FormDesignerPart.RootElement.GetVariableName("ActivityList") + ".Add(" + activityListItem + ")");

            return sb.ToString();
        }

        private string GetGridAttributeAssignment(IGridAttributeNode item)
        {
            // Produces an assignment from the row variable back to the attribute, for example
            // attribute CustomerId with variable CustomerId gives "CustomerId = &CustomerId".
            return item.Attribute.GetName(FormDesignerPart.Model) + " = &" + item.VariableName;
        }
    }
}
