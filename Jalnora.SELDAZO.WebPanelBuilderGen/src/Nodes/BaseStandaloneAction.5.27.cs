/*
 * Builds the text of generated event code for an abstract standalone-action node: security checks,
 * initialization of the action's control, show and hide statements, and the body of its user
 * event. The class attributes declare the variable, methods and control the node contributes, with
 * names built from its internal name. Every generator method appends to, or returns, plain strings
 * in the target language (If/Else/EndIf, Do, .Visible). These strings are assembled from node
 * properties such as Condition, Tooltip, Caption, DisableType and WRKVariable. Initialization
 * first goes through Initialize, which filters by event type and node context, then dispatches on
 * ActionType. DoUserEvent wraps optional activity logging around the container grid's
 * row-selection code and always finishes by calling the user sub.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using Artech.Common.Util;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts.WWP;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Parts.WWP;
using Artech.Udm.Framework.Links;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Common.Package;
using Artech.Architecture.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Properties;
using Artech.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each declaration's name template contains {InternalName}, so each action instance gets its
    /// own variable, events, subs and control names; DoUserEvent later looks up the method declared
    /// under the "UserSub" key.
    /// </summary>
    [VariableDef("Action", VariableVisibilityType_Enum.NoUserInterface, "{InternalName}_Action", true)]
    [VariableDef("Activity")]    
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.NoUserInterface, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.LocalSub, MethodVisibilityType_Enum.WithInternalName, "'U_{InternalName}'", false)]
    [ControlDef("ActionControl", ControlType_Enum.CheckBox, ControlVisibilityType_Enum.NoUserInterface, "{InternalName}", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.LocalSub, MethodVisibilityType_Enum.WithInternalName, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.LocalSub, MethodVisibilityType_Enum.NoUserInterface, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NoUserInterface, "&{InternalName}_Action.Click", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, BuildProcess.IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// With security off, this defers entirely to the base class. Otherwise it returns the
        /// SDT-loading code and an authorization check against the activity list entry at
        /// beforeIndex, which hides the control when the check fails. It reports beforeIndex + 1 so
        /// the caller's next action checks the following entry: beforeIndex 3 checks Item(3) and
        /// yields afterIndex 4.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sb;
            if (!HasSecurityEnabled)
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);

            StringBuilder sbLoadSDT = new StringBuilder();
            sbLoadSDT.Append(GenerateSecuritySDTLoadCode(tabs));

            sb = new StringBuilder();
            // The hiding always sets Visible, whatever DisableType says.
            sb.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ActivityList, beforeIndex, tabs);
            sb.AppendFormat("\r\n{1}\t{0}.Visible = False", WRKVariable, tabs);
            sb.AppendFormat("\r\n{0}EndIf", tabs);        

            checkPermission = sb.ToString();
            afterIndex = beforeIndex + 1;

            loadSDT = sbLoadSDT.ToString();
            return true;
        }

        /// <summary>
        /// Returns an empty string in each case where this node must not emit initialization for
        /// the given event, and the checks run in order. Non-smooth forms skip Refresh and smooth
        /// forms skip Start, so each form type initializes in one of those two events. Combo
        /// actions never initialize here. Actions marked for load-event initialization only emit
        /// during Load. A parent ActionsNode that handles initialization suppresses the node's own
        /// code.
        /// </summary>
        string BuildProcess.IInitialize.Initialize(string tabs, Jalnora.SELDAZO.Common.CodeParseHelper.Event_Type event_type, string partId, int? index)
        {
            bool isSmoothWebForm = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            if (event_type == Event_Type.Refresh && !isSmoothWebForm)
            {
                return String.Empty;
            }

            if (event_type == Event_Type.Start && isSmoothWebForm)
            {
                return string.Empty;
            }

            StringBuilder stringBuilder = new StringBuilder();

            if (this.IsComboAction)
                return string.Empty;

            if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
                return string.Empty;

            if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
                return string.Empty;

            GenerateActionInitializationCode(tabs, stringBuilder);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Any ActionType other than Image, Text or Button appends nothing.
        /// </summary>
        public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (this.ActionType == ActionTypeEnum.Image)
            {
                GenerateImageActionInitializationCode(tabs, sb);
            }
            else if (this.ActionType == ActionTypeEnum.Text)
            {
                GenerateTextActionInitializationCode(tabs, sb);
            }
            else if (this.ActionType == ActionTypeEnum.Button)
            {
                GenerateButtonActionInitializationCode(tabs, sb);
            }
        }

        /// <summary>
        /// The statement is indented one tab deeper than tabs, unlike HideAction.
        /// </summary>
        public void ShowAction(string tabs, StringBuilder sb)
        {
            sb.Append(String.Format("\r\n\t{1}{0}.Visible = True", WRKVariable, tabs));
        }

        /// <summary>
        /// Combo actions have no control of their own, so hiding removes the item named after the
        /// action from the parent combo. This assumes Parent is a ComboNode; other actions set
        /// their control's Visible to False.
        /// </summary>
        public void HideAction(string tabs, StringBuilder sb)
        {
			if (this.IsComboAction)
			{
				ComboNode comboNode = Parent as ComboNode;
				sb.Append("\r\n" + tabs + "&" + comboNode.Combo + ".RemoveItem(\"" + Name + "\")");
			}            
			else
			{
				sb.Append(String.Format("\r\n{1}{0}.Visible = False", WRKVariable, tabs));
			}
        }

        /// <summary>
        /// When a condition exists, the true branch turns the control on, either as Visible or
        /// Enabled depending on DisableType, and sets the tooltip if one is defined. The Else
        /// branch turns the control off and clears the tooltip. Without a condition only the
        /// tooltip is set, and visibility is left untouched.
        /// </summary>
        private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
        {
			// A condition counts only when it is non-null and its text is non-empty.
			bool isConditional = (Condition != null && !String.IsNullOrEmpty(Condition.ToString()));

			if (isConditional)
            {
                sb.AppendFormat("\r\n{1}If ({0})", this.Condition.ToString(), tabs);

                sb.AppendFormat("\r\n\t{1}{0}.{2} = True", WRKVariable, tabs, DisableType == DisablePropertyEnum.Visible ? "Visible" : "Enabled");

                if (!String.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", WRKVariable, Tooltip, tabs);
                }

                sb.AppendFormat("\r\n{0}Else", tabs);
                sb.AppendFormat("\r\n\t{1}{0}.{2} = False", WRKVariable, tabs, DisableType == DisablePropertyEnum.Visible? "Visible": "Enabled");
                sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", WRKVariable, tabs);
                sb.AppendFormat("\r\n{0}EndIf", tabs);
            }
            else if (!String.IsNullOrEmpty(Tooltip))
            {
                // Only this unconditional tooltip line ends with an extra line break.
                sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", WRKVariable, Tooltip, tabs);
            }
        }

        /// <summary>
        /// Text actions write to the variable named after InternalName with invalid characters
        /// removed, rather than to WRKVariable. The caption is assigned to that variable, so the
        /// displayed text comes from the variable's value. In the Else branch the value is replaced
        /// with !"" and the Visible or Enabled property is set to False.
        /// </summary>
        private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (Condition != null && !String.IsNullOrEmpty(Condition.ToString()))
            {
                sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);

				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", NameUtil.RemoveInvalidChars(InternalName), Caption, tabs);

				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", NameUtil.RemoveInvalidChars(InternalName), tabs, DisableType == DisablePropertyEnum.Visible ? "Visible" : "Enabled");

                if (!String.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", NameUtil.RemoveInvalidChars(InternalName), Tooltip, tabs);
                }

                sb.AppendFormat("\r\n{0}Else", tabs);

                sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", NameUtil.RemoveInvalidChars(InternalName), tabs);

                sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", NameUtil.RemoveInvalidChars(InternalName), tabs, DisableType == DisablePropertyEnum.Visible ? "Visible" : "Enabled");

                sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", NameUtil.RemoveInvalidChars(InternalName), tabs);

                sb.AppendFormat("\r\n{0}EndIf", tabs);
            }
            else
            {
                sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", NameUtil.RemoveInvalidChars(InternalName), Caption, tabs);

                if (!String.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", NameUtil.RemoveInvalidChars(InternalName), Tooltip, tabs);
                }
            }
		}

		/// <summary>
		/// The image name is resolved through ImageHelper against the object's model and then
		/// loaded into the control with FromImage. With a condition, the Else branch shows
		/// DisableImage when one is set. If DisableImage is null, that branch assigns no image at
		/// all and only switches the control off and clears the tooltip.
		/// </summary>
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
        {
            string imageToAssign = ImageHelper.GetImageName(Image, KBObject.Model);

            bool isConditional = (Condition != null && !String.IsNullOrEmpty(Condition.ToString()));

			if (isConditional)
            {
                sb.AppendFormat("\r\n{1}If ({0})", Condition.ToString(), tabs);
                sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", WRKVariable, imageToAssign, tabs);
                sb.AppendFormat("\r\n\t{1}{0}.{2} = True", WRKVariable, tabs, DisableType == DisablePropertyEnum.Visible ? "Visible" : "Enabled");

                if (!String.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", WRKVariable, Tooltip, tabs);
                }

                sb.AppendFormat("\r\n{0}Else", tabs);

                if (DisableImage != null)
                {
                    sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", WRKVariable, ImageHelper.GetImageName(DisableImage, KBObject.Model), tabs);
                }

                sb.AppendFormat("\r\n\t{1}{0}.{2} = False", WRKVariable, tabs, DisableType == DisablePropertyEnum.Visible ? "Visible" : "Enabled");
                sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", WRKVariable, tabs);
                sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
            else
			{
                sb.AppendFormat("\r\n{2}{0}.FromImage({1})", WRKVariable, imageToAssign, tabs);

                if (!String.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", WRKVariable, Tooltip, tabs);
                }
            }  
        }

        /// <summary>
        /// With no effective row selection, logging happens once with an empty key. With Single
        /// selection, the log call sits between the grid's selected-row begin and end code. Its key
        /// holds each grid item that GetGridKeyItemLogData accepts. With Multiple selection, a log
        /// collection is initialized before the selected-rows loop, filled with per-row items
        /// inside it, and sent with one call after the loop. If no container grid is found, only
        /// the final Do statement is emitted.
        /// </summary>
        public void DoUserEvent(StringBuilder sb)
        {
            if (EffectiveRowSelection() == RowSelectionEnum.None)
            {
                ActivityLog.GenerateActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, string.Empty, sb);
            }
            else
            {
                BaseGridNode grid = GetContainerGrid(this);
                if (grid != null)
                {
                    RowSelectionEnum rowSelection = EffectiveRowSelection();
                    if (rowSelection == RowSelectionEnum.Single)
                    {
                        // The selected-row begin and end code is emitted even when activity
                        // logging is off, so the user sub still runs in the context of the
                        // selected row.
                        grid.GenerateSelectedRowBegin(sb);
                        if (ActivityLogValue == ActivityLogValue.Yes)
                        {
                            LanviRa.Utils.ActivityLog.GridKey keyValues = new LanviRa.Utils.ActivityLog.GridKey();
                            foreach (IGridItem item in grid.GridItems)
                            {
                                if (!GetGridKeyItemLogData(item, out string itemName, out string logValue))
                                    continue;

                                keyValues.Add(itemName, logValue, item.Item);
                            }
                            ActivityLog.GenerateActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Name, keyValues, sb);
                        }
                        grid.GenerateSelectedRowEnd(sb);
                    }
                    else if (rowSelection == RowSelectionEnum.Multiple)
                    {
                        if (ActivityLogValue == ActivityLogValue.Yes)
                        {
                            ActivityLog.GenerateMultipleRowsLogInitialization(ActivityLogDefaultItems, Name, ActivityLog.GetLogItemsVariableName(), null, sb);
                        }

                        grid.GenerateSelectedRowsLoopBegin(sb);

                        if (ActivityLogValue == ActivityLogValue.Yes)
                        {
                            foreach (IGridItem item in grid.GridItems)
                            {
                                if (!GetGridKeyItemLogData(item, out string itemName, out string logValue))
                                    continue;

                                (string, string) expressionToLog = default;
                                // Items whose expression cannot be produced are left out of the
                                // row's log entries, while the remaining items are still written.
                                if (!LanviRa.Utils.ActivityLog.GetExpressionToLog(item.Item, itemName, logValue, ref expressionToLog))
                                    continue;

                                ActivityLog.GenerateRowLogItemCode(expressionToLog.Item1, expressionToLog.Item2, sb);
                            }
                            // The configured extra log items are appended once per row, after the
                            // key items.
                            ActivityLog.GenerateRowLogItemsCode(ActivityLogItems, sb);
                        }

                        grid.GenerateSelectedRowsLoopEnd(sb);

                        if (ActivityLogValue == ActivityLogValue.Yes)
                        {
                            ActivityLog.GenerateMultipleRowsLogCall(ActivityLog.GetLogCollectionVariableName(), ActivityLogClass, sb);
                        }
                    }
                    else
                    {
                        // An unrecognised selection mode produces no row code, only a trace
                        // message; the Do statement below is still appended.
                        Trace.TraceError("Unhandled Row Selection mode in grid " + grid.Name + ".");
                    }
                }
            }

            // This line is reached on every path, so the user sub is always called after any
            // logging code.
            sb.Append("Do " + GetDefinedMethodName("UserSub"));
        }
    }
}
