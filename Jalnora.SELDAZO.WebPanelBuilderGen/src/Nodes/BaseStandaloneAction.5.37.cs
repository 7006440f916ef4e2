/*
 * Generates event-language source text for a standalone action node. The text covers
 * initialization that sets the action's enabled or visible state, tooltip, caption or image under
 * an optional condition, plus a security check against an activity list and snippets that show or
 * hide the action. It also builds the user-event body, which wraps the user subroutine call with
 * activity logging and grid row-selection handling. Initialize decides from the event type and the
 * node's context whether anything is emitted. GenerateActionInitializationCode then dispatches on
 * ActionType to one of three private generators. Every generator appends to a caller-supplied
 * StringBuilder and prefixes each generated line with the given tabs string.
 */
using System;
using System.Text;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Udm.Framework.Artifacts;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.BrokerServices;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers.Text;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]

	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
        /// <summary>
        /// When HasSecurityEnabled is set, loadSDT receives the SDT load code and checkPermission
        /// receives an If block that hides the action unless the ActivityList item at beforeIndex
        /// is authorized. The method then returns true; otherwise it defers entirely to the base
        /// implementation.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (HasSecurityEnabled)
            {
                StringBuilder sbLoad = new StringBuilder();
                sbLoad.Append(GenerateSecuritySDTLoadCode(tabs));
                loadSDT = sbLoad.ToString();
                StringBuilder sbCheck = new StringBuilder();
                // Format slots are {0} the ActivityList variable name, {1} the index and {2} the
                // indentation, so the If line starts at tabs and the hiding line is indented one
                // tab deeper.
                StringHelper.Format(sbCheck, "\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.IName("ActivityList"), beforeIndex, tabs);
                StringHelper.Format(sbCheck, "\r\n{1}\t{0}.Visible = False", GetActionInternalName(), tabs);
                StringHelper.Format(sbCheck, "\r\n{0}EndIf", tabs);
                checkPermission = sbCheck.ToString();
                // Each secured action consumes one list slot, so beforeIndex 3 checks Item(3) and
                // returns afterIndex 4 for the next action.
                afterIndex = beforeIndex + 1;
                return true;
            }
            else
            {
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
            }
        }

        #region IInitialize Members

        /// <summary>
        /// Returns an empty string whenever the action must not be initialized for this event type.
        /// With smooth UX, initialization runs on Refresh but not Start; without it, the reverse
        /// holds. Combo actions, actions owned by an initializing ActionsNode, and Load-initialized
        /// actions outside Load also yield nothing.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            // The root element must be a WebFormNode; the cast throws otherwise.
            bool isSmoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();

            StringBuilder sb = new StringBuilder();

            //Si es un evento refresh y no es smooth UX no se genera nada.
            if (event_type == Event_Type.Refresh && !isSmoothUX)
            {
                return string.Empty;
            }

            //Si es smooth UX y el tipo de inicializacion es de start, no se inicializa nada.
            if (event_type == Event_Type.Start && isSmoothUX)
            {
                return string.Empty;
            }

            if (IsComboAction)
                return string.Empty;

            // Actions initialized in the Load event emit code only when called for Load, so every
            // other event type gets nothing.
            if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
                return string.Empty;

            // The parent ActionsNode emits this initialization itself, so emitting it here as well
            // would duplicate it.
            if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
            {
                return string.Empty;
            }

            GenerateActionInitializationCode(tabs, sb);
            return sb.ToString();
        }

        #endregion

        #region Code Generation

        /// <summary>
        /// Any ActionType other than Image, Text or Button appends nothing to sb.
        /// </summary>
        public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
        {
            switch (ActionType)
            {
                case ActionTypeEnum.Image:
                    GenerateImageActionInitializationCode(tabs, sb);
                    break;
                case ActionTypeEnum.Text:
                    GenerateTextActionInitializationCode(tabs, sb);
                    break;

                case ActionTypeEnum.Button:
                    GenerateButtonActionInitializationCode(tabs, sb);
                    break;

                default:
                    return;
            }
        }

        public void ShowAction(string tabs, StringBuilder sb)
        {
            // The extra literal tab indents the line one level beyond tabs, so it sits inside an
            // enclosing If block.
            sb.Append(StringHelper.Format("\r\n\t{1}{0}.Visible = True", GetActionInternalName(), tabs));
        }

        public void HideAction (string tabs, StringBuilder sb)
        {
            // Inside a combo the action is an item rather than a control. Hiding it therefore
            // removes the item keyed by InternalName from the combo variable, and that statement
            // gets no leading newline or indentation.
            ComboNode combo = this.Parent as ComboNode;

            if (combo != null)
            {
                sb.Append("&" + combo.IName("Combo") + ".RemoveItem(\"" + this.InternalName + "\")");
            }
            else
            {
                sb.Append(StringHelper.Format("\r\n{1}{0}.Visible = False", GetActionInternalName(), tabs));
            }
        }

        /// <summary>
        /// With a non-blank condition, this emits If/Else/EndIf: the If branch sets the state
        /// property True and writes any tooltip, and the Else branch sets it False and clears the
        /// tooltip. Without a condition, only a non-blank tooltip is written, followed by a
        /// newline, and the state property is left untouched.
        /// </summary>
        private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
        {
            //If there is a condition, generate the If
            if (Condition != null && !BlankHelper.IsBlank(ParserHelper.GetValueForXpz(Condition)))
            {
                StringHelper.Format(sb, "\r\n{1}If ({0})", ParserHelper.GetValueForXpz(Condition), tabs);

                // DisableType HideControl toggles Visible; every other value toggles Enabled. For
                // an action name X and tabs "\t", this yields "\t\tX.Visible = True".
                StringHelper.Format(sb, "\r\n\t{1}{0}.{2} = True", GetActionInternalName(), tabs, DisableType == DisableTypeEnum.HideControl ? "Visible" : "Enabled");

                if (!BlankHelper.IsBlank(Tooltip))
                {
                    StringHelper.Format(sb, "\r\n\t{2}{0}.TooltipText = \"{1}\"", GetActionInternalName(), Tooltip, tabs);
                }

                StringHelper.Format(sb, "\r\n{0}Else", tabs);

                StringHelper.Format(sb, "\r\n\t{1}{0}.{2} = False", GetActionInternalName(), tabs, DisableType == DisableTypeEnum.HideControl ? "Visible" : "Enabled");
                StringHelper.Format(sb, "\r\n\t{1}{0}.TooltipText = \"\"", GetActionInternalName(), tabs);
				StringHelper.Format(sb, "\r\n{0}EndIf", tabs);
									
            }
            //If not, check whether a tooltip must be generated or not.
            else
            {
                if (!BlankHelper.IsBlank(Tooltip))
                {
                    StringHelper.Format(sb, "\r\n{2}{0}.TooltipText = \"{1}\"\r\n", GetActionInternalName(), Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// Text actions are rendered through a variable whose name is "&amp;" plus IName("Txt" +
        /// Name). The caption is assigned to that variable in both the unconditional case and the
        /// If branch.
        /// </summary>
        private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
        {
			string variableName = "&" + this.IName("Txt"+Name);
            if (Condition != null && !BlankHelper.IsBlank(ParserHelper.GetValueForXpz(Condition)))
			{
				StringHelper.Format(sb, "\r\n{1}If ({0})", ParserHelper.GetValueForXpz(Condition), tabs);

                StringHelper.Format(sb, "\r\n{2}\t{0} = \"{1}\"", variableName, Caption, tabs);

                StringHelper.Format(sb, "\r\n{1}\t{0}.{2} = True", variableName, tabs, DisableType == DisableTypeEnum.HideControl ? "Visible" : "Enabled");

                if (!BlankHelper.IsBlank(Tooltip))
                {
                    StringHelper.Format(sb, "\r\n{2}\t{0}.Tooltiptext = \"{1}\"", variableName, Tooltip, tabs);
                }

                StringHelper.Format(sb, "\r\n{0}Else", tabs);

                // The Else branch assigns !"" in place of the caption before setting the state
                // property False and clearing the tooltip.
                StringHelper.Format(sb, "\r\n{1}\t{0} = !\"\"", variableName, tabs);
                StringHelper.Format(sb, "\r\n{1}\t{0}.{2} = False", variableName, tabs, DisableType == DisableTypeEnum.HideControl ? "Visible" : "Enabled");

                StringHelper.Format(sb, "\r\n{1}\t{0}.Tooltiptext = \"\"", variableName, tabs);

				StringHelper.Format(sb, "\r\n{0}EndIf", tabs);                
            }
            else
            {
                // Without a condition, the caption is always assigned, and only a non-blank
                // tooltip adds a second line.
                StringHelper.Format(sb, "\r\n{2}{0} = \"{1}\"", variableName, Caption, tabs);

                if (!BlankHelper.IsBlank(Tooltip))
                {
                    StringHelper.Format(sb, "\r\n{2}{0}.Tooltiptext = \"{1}\"", variableName, Tooltip, tabs);
                }
            }
        }

        private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
        {
            string disabledImage;
            // The image name is read from the Image object's ImageName property through the root
            // element's model. Image must therefore be non-null even when there is no condition.
            string image = ((EntityKeyPart)Image.GetUDPropertyValue("ImageName")).GetValue<string>(FormDesignerPart.RootElement.Model);
            string actionInternalName = GetActionInternalName();                

            //If there is a condition, generate the If
            if (Condition != null && !BlankHelper.IsBlank(ParserHelper.GetValueForXpz(Condition)))
            {
                StringHelper.Format(sb, "\r\n{1}If ({0})", ParserHelper.GetValueForXpz(Condition), tabs);

                StringHelper.Format(sb, "\r\n\t{2}{0}.FromImage({1})", actionInternalName, image, tabs);

                StringHelper.Format(sb, "\r\n\t{1}{0}.{2} = True", actionInternalName, tabs, DisableType == DisableTypeEnum.HideControl ? "Visible" : "Enabled");

                if (!BlankHelper.IsBlank(Tooltip))
                {
                    StringHelper.Format(sb, "\r\n\t{2}{0}.TooltipText = \"{1}\"", actionInternalName, Tooltip, tabs);
                }

                StringHelper.Format(sb, "\r\n{0}Else", tabs);
                                                
                // DisableImage is optional; when it is null, the Else branch keeps whatever image
                // was loaded and only toggles the state.
                if (DisableImage != null)
                {
                    disabledImage = ((EntityKeyPart)DisableImage.GetUDPropertyValue("ImageName")).GetValue<string>(FormDesignerPart.RootElement.Model);

                    StringHelper.Format(sb, "\r\n\t{2}{0}.FromImage({1})", actionInternalName, disabledImage, tabs);
                }

                StringHelper.Format(sb, "\r\n\t{1}{0}.{2} = False", actionInternalName, tabs, DisableType == DisableTypeEnum.HideControl ? "Visible" : "Enabled");

				StringHelper.Format(sb, "\r\n\t{1}{0}.TooltipText = \"\"", actionInternalName, tabs);
				StringHelper.Format(sb, "\r\n{0}EndIf", tabs);
			}
            //If not, check whether a tooltip must be generated or not.
            else
            {
                StringHelper.Format(sb, "\r\n{2}{0}.FromImage({1})", actionInternalName, image, tabs);
                if (!BlankHelper.IsBlank(Tooltip))
                {
                    // As in the button case, the unconditional tooltip line ends with an extra
                    // newline.
                    StringHelper.Format(sb, "\r\n{2}{0}.TooltipText = \"{1}\"\r\n", actionInternalName, Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// Builds the user-event body, which always ends with a Do of the UserSub subroutine name.
        /// Logging code is emitted around that call according to the effective row selection and
        /// ActivityLogValue.
        /// </summary>
        public void DoUserEvent(StringBuilder sb)
        {
            // Without row selection, the activity log items are written from the node's own
            // settings, and the Do line follows directly.
            if (EffectiveRowSelection() == RowSelectionEnum.None)
            {
                ThisNode.AddActivityLogItems(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, ActivityLogEventAndType, sb);
                sb.Append("Do " + GenerateSubName("UserSub"));
                return;
            }

            var grid = GetContainerGrid(this);
            // With row selection but no containing grid, the subroutine is called without any
            // activity log code.
            if (grid == null)
            {
                sb.Append("Do " + GenerateSubName("UserSub"));
                return;
            }

            RowSelectionEnum rowSelection = EffectiveRowSelection();
            switch (rowSelection)
            {
                case RowSelectionEnum.Single:
                    {
                        // In single-row mode, the logging code is bracketed by the grid selection
                        // autochange set and cancel calls. The Do line is appended only after the
                        // switch, so it falls outside that bracket.
                        SetGridSelectionAutochange(grid, sb);

                        if (ActivityLogValue == ActivityLogValue.Yes)
                        {
                            ActivityLog.GridKey key = new ActivityLog.GridKey();
                            // The log key collects an entry for every grid item whose key log data
                            // can be obtained; other items are skipped.
                            foreach (IGridItem gridItem in grid.GridItems)
                            {
                                if (GetGridKeyItemLogData(gridItem, out string keyName, out string oi))
                                {
                                    key.Add(keyName, oi, gridItem.GenexusObject);
                                }
                            }
                            ThisNode.AddActivityLogItems(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, key, sb);
                        }

                        CancelSetGridSelectionAutochange(grid, sb);
                        break;
                    }
                case RowSelectionEnum.Multiple:
                    {
                        // In multiple-row mode, the default log entry is written once before the
                        // loop over selected rows.
                        if (ActivityLogValue == ActivityLogValue.Yes)
                            ThisNode.AddActivityLogDefault(ActivityLogDefaultItems, InternalName, MoreInfoKey, null, sb);

                        StartSelectedRowsLoop(grid, sb);

                        if (ActivityLogValue == ActivityLogValue.Yes)
                        {
                            (string, string) expression = default;
                            foreach (IGridItem gridItem in grid.GridItems)
                            {
                                if (GetGridKeyItemLogData(gridItem, out string keyName, out string oi)
                                    && ActivityLog.GetExpressionToLog((ITypedObject)gridItem.GenexusObject, keyName, oi, ref expression))
                                {
                                    ThisNode.AddActivityLogItem(expression.Item1, expression.Item2, sb);
                                }
                            }
                            // Custom log items are added inside the loop, after the per-row key
                            // items.
                            ThisNode.AddActivityLogCustomItems(ActivityLogItems, sb);
                        }

                        EndSelectedRowsLoop(grid, sb);

                        // The save call is emitted once, after the selected-rows loop has been
                        // closed.
                        if (ActivityLogValue == ActivityLogValue.Yes)
                            ThisNode.AddActivityLogSave(ActivityLogMultipleEventAndType, ActivityLogClass, sb);

                        break;
                    }
                default:
                    // An unknown mode is reported, but execution still falls through, so the Do
                    // line is appended.
                    ErrorHandler.ReportLogicalFailure("Unhandled Row Selection mode in grid " + grid.Name + ".");
                    break;
            }

            sb.Append("Do " + GenerateSubName("UserSub"));
        }
        #endregion
    }
}
