/*
 * Builds event-code text for a standalone action and appends it to a caller-supplied
 * StringBuilder. IInitialize.Initialize decides whether the current event should initialize the
 * action at all. If it should, GenerateActionInitializationCode picks a generator by ActionType,
 * and that generator writes either a conditional If/Else/EndIf block or plain assignments.
 * DoUserEvent writes the code that runs when the action fires: optional grid row selection and
 * activity-log calls, then a call to the user sub. GetGridKeyItemLogData converts key grid items
 * into name/value pairs for those log calls.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.Architecture.Common.Exceptions;
    using Jalnora.Architecture.Common.Services;
    using Jalnora.Genexus.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using LanviRa.Utils;
    using System;
    using System.Diagnostics;
    using System.Text;

    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IInitialize
    {
        /// <summary>
        /// Returns an empty string whenever this event should not initialize the action, and the
        /// generated text otherwise. The guards are checked in order and the first match wins. For
        /// example, a non-smooth-UX form in the Start event passes the first two guards. It then
        /// emits code only if the action is not a combo action, is not initialized in Load, and is
        /// not handled by an ActionsNode parent.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            // The root element must be a WebFormNode, because the as-cast yields null otherwise
            // and HasSmoothUX would then be called on null.
            bool isWebSUX = ((FormDesignerPart.RootElement as WebFormNode).HasSmoothUX());

            StringBuilder sb = new StringBuilder();

            // These two guards mean a smooth-UX form initializes only outside Start, and any other
            // form only outside Refresh.
            if (event_type == Event_Type.Refresh && !isWebSUX)
            {
                return string.Empty;
            }

            if (event_type == Event_Type.Start && isWebSUX)
            {
                return string.Empty;
            }

            // Combo actions are never initialized here; HideAction shows that they are handled as
            // items of their owner combo.
            if (this.IsComboAction)
            {
                return string.Empty;
            }

            // An action initialized in the Load event produces code only when Initialize is called
            // for Load.
            if (this.IsInitializedInLoadEvent() && event_type != Event_Type.Load)
            {
                return string.Empty;
            }

            // When the parent ActionsNode handles initialization, the action returns nothing, so
            // the parent's code is not duplicated.
            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
            {
                return string.Empty;
            }

            this.GenerateActionInitializationCode(tabs, sb);

            return sb.ToString();
        }

        /// <summary>
        /// ActionType values other than Image, Text and Button append nothing.
        /// </summary>
        public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (ActionType == ActionTypeEnum.Image)
            {
                this.GenerateImageActionInitializationCode(tabs, sb);
            }
            else if (ActionType == ActionTypeEnum.Text)
            {
                this.GenerateTextActionInitializationCode(tabs, sb);
            }
            else if (ActionType == ActionTypeEnum.Button)
            {
                this.GenerateButtonActionInitializationCode(tabs, sb);
            }
        }

        /// <summary>
        /// The emitted line starts with a newline and a tab before the caller's indentation, so it
        /// sits one level deeper than tabs.
        /// </summary>
        public void ShowAction(string tabs, StringBuilder sb)
        {
            sb.ActionAppendLine(StringUtil.Format(@"
	{1}{0}.Visible = True", InternalName, tabs));
        }

        /// <summary>
        /// For a combo action, the owner combo's variable removes the item whose text is this
        /// action's Name, instead of setting Visible. ComboOwnerAction must then be a ComboNode.
        /// </summary>
        public void HideAction(string tabs, StringBuilder sb)
        {
            if (IsComboAction)
            {
                ComboNode comboNode = ComboOwnerAction as ComboNode;
                sb.ActionAppendLine("&" + comboNode.GetVariableName("Combo") + ".RemoveItem(\"" + this.Name + "\")");
                return;
            }

            sb.ActionAppendLine(StringUtil.Format(@"
{1}{0}.Visible = False", InternalName, tabs));
        }

        /// <summary>
        /// With a non-empty condition, the output is an If block that sets Visible (DisableType
        /// Hide) or Enabled to True. The tooltip is set only if one exists, and the Else branch
        /// sets the property to False and clears the tooltip. For example, with tabs "\t", the
        /// condition &amp;A &gt; 0 and Hide, the output is "\tIf (&amp;A &gt; 0)", "\t\tX.Visible =
        /// True", "\tElse", "\t\tX.Visible = False", "\t\tX.TooltipText = \"\"", "\tEndIf". Without
        /// a condition, only the tooltip may be written.
        /// </summary>
        private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
        {
            // A null Condition and an empty external representation both fall through to the
            // unconditional branch.
            string condition = Condition != null ? Condition.ToExternalRepresentation() : null;

            if (!string.IsNullOrEmpty(condition))
            {
                sb.AppendFormat(@"
{1}If ({0})", condition, tabs);

                sb.AppendFormat(@"
	{1}{0}.{2} = True", InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
	{2}{0}.TooltipText = ""{1}""", InternalName, Tooltip, tabs);
                }

                sb.AppendFormat(@"
{0}Else", tabs);

                sb.AppendFormat(@"
	{1}{0}.{2} = False", InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

                sb.AppendFormat(@"
	{1}{0}.TooltipText = """"", InternalName, tabs);

                sb.AppendFormat(@"
{0}EndIf", tabs);
            }
            else
            {
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
{2}{0}.TooltipText = ""{1}""
", InternalName, Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// A text action is written through its value variable, with the &amp; prefix, instead of
        /// the control's InternalName. The true branch assigns the Caption as a string literal, and
        /// the Else branch assigns !"" and clears Tooltiptext.
        /// </summary>
        private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
        {
            string condition = Condition != null ? Condition.ToExternalRepresentation() : null;

            if (!string.IsNullOrEmpty(condition))
            {
                sb.AppendFormat(@"
{1}If ({0})", condition, tabs);

                sb.AppendFormat(@"
{1}	&{0} = ""{2}""", this.ValueVariable.InternalName, tabs, this.Caption);

                sb.AppendFormat(@"
{1}	&{0}.{2} = True", this.ValueVariable.InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
{2}	&{0}.Tooltiptext = ""{1}""", this.ValueVariable.InternalName, this.Tooltip, tabs);
                }

                sb.AppendFormat(@"
{0}Else", tabs);

                sb.AppendFormat(@"
{1}	&{0} = !""""", this.ValueVariable.InternalName, tabs);

                sb.AppendFormat(@"
{1}	&{0}.{2} = False", this.ValueVariable.InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

                sb.AppendFormat(@"
{1}	&{0}.Tooltiptext = """"", this.ValueVariable.InternalName, tabs);

                sb.AppendFormat(@"
{0}EndIf", tabs);
            }
            else
            {
                // Without a condition, the caption is always assigned, and the tooltip is added
                // only when it is non-empty.
                sb.AppendFormat(@"
{2}&{0} = ""{1}""", this.ValueVariable.InternalName, this.Caption, tabs);

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
{2}&{0}.Tooltiptext = ""{1}""", this.ValueVariable.InternalName, this.Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// The enabled image path is resolved for the current theme's name once, before any branch,
        /// because both branches use it.
        /// </summary>
        private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
        {
            ThemeClass currentTheme = GetCurrentTheme();

            string enableImage = Image.Path(currentTheme.Name);

            string condition = Condition != null ? Condition.ToExternalRepresentation() : null;

            if (!string.IsNullOrEmpty(condition))
            {
                sb.AppendFormat(@"
{1}If ({0})", condition, tabs);

                sb.AppendFormat(@"
	{2}{0}.FromImage({1})", InternalName, enableImage, tabs);

                sb.AppendFormat(@"
	{1}{0}.{2} = True", InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
	{2}{0}.TooltipText = ""{1}""", InternalName, Tooltip, tabs);
                }

                sb.AppendFormat(@"
{0}Else", tabs);

                // The Else branch changes the image only when a DisableImage is configured.
                // Otherwise the control keeps the enabled image and is only hidden or disabled.
                if (DisableImage != null)
                {
                    string disableImage = DisableImage.Path(GetCurrentTheme().Name);
                    sb.AppendFormat(@"
	{2}{0}.FromImage({1})", InternalName, disableImage, tabs);
                }

                sb.AppendFormat(@"
	{1}{0}.{2} = False", InternalName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

                sb.AppendFormat(@"
	{1}{0}.TooltipText = """"", InternalName, tabs);

                sb.AppendFormat(@"
{0}EndIf", tabs);
            }
            else
            {
                sb.AppendFormat(@"
{2}{0}.FromImage({1})", InternalName, enableImage, tabs);

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
{2}{0}.TooltipText = ""{1}""
", InternalName, Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// A row selection mode of None logs a grid change with an empty key. Single and Multiple
        /// wrap the logging in the grid's begin/end row-selection code. In every path, including a
        /// null container grid or an unhandled mode, the method ends by writing the Do call to the
        /// user sub.
        /// </summary>
        public void DoUserEvent(StringBuilder sb)
        {
            if (this.EffectiveRowSelection() == RowSelectionEnum.None)
            {
                ActivityLog.ActivityLogGridChange(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.Name, ActivityLog.GridKey.Empty, sb);
            }
            else
            {
                // When no container grid is found, no selection or logging code is written, but
                // the Do line below is still emitted.
                BaseGridNode grid = GetContainerGrid(this);
                if (grid != null)
                {
                    RowSelectionEnum rowSelection = this.EffectiveRowSelection();
                    if (rowSelection == RowSelectionEnum.Single)
                    {
                        grid.BeginSingleRowSelection(sb);

                        // Only key grid items contribute to the GridKey; GetGridKeyItemLogData
                        // returns false for everything else.
                        if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.True)
                        {
                            ActivityLog.GridKey gridKey = new ActivityLog.GridKey();

                            foreach (IGridItem item in grid.GridItems)
                            {
                                if (!this.GetGridKeyItemLogData(item, out string name, out string value))
                                {
                                    continue;
                                }

                                gridKey.AddKeyLogItem(name, value, item.ISDTLocation());
                            }

                            ActivityLog.ActivityLogGridChange(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.Name, gridKey, sb);
                        }

                        // EndSingleRowSelection must follow the logging so the logged key values
                        // are read inside the selected-row context.
                        grid.EndSingleRowSelection(sb);
                    }
                    else if (rowSelection == RowSelectionEnum.Multiple)
                    {
                        // In multiple selection, the session event is logged before the selection
                        // loop starts, per-row item expressions are logged inside it, and
                        // LogAction runs after it ends.
                        if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.True)
                        {
                            ActivityLog.ActivityLogSessionEvent(this.ActivityLogDefaultItems, this.Name, UtilConfigurations.ActivityLogSessionClass, null, sb);
                        }

                        grid.BeginMultipleRowSelection(sb);

                        if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.True)
                        {
                            foreach (IGridItem item in grid.GridItems)
                            {
                                if (!this.GetGridKeyItemLogData(item, out string name, out string value))
                                {
                                    continue;
                                }

                                // Each item's SDT location is cast to ITypedObject, and rows for
                                // which no log expression can be built are skipped.
                                if (!ActivityLog.GetExpressionToLog((ITypedObject)item.ISDTLocation(), name, value, out (string, string) expression))
                                {
                                    continue;
                                }

                                ActivityLog.ActivityLogItems(expression.Item1, expression.Item2, sb);
                            }

                            // Export the user defined items
                            ActivityLog.LogActivityItems(this.ActivityLogItems, sb);
                        }

                        grid.EndMultipleRowSelection(sb);

                        if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.True)
                        {
                            ActivityLog.LogAction(UtilConfigurations.ContainingWebPanelClass, this.ActivityLogClass, sb);
                        }
                    }
                    else
                    {
                        // Unknown modes produce only a trace error and no selection code, so the
                        // user sub is called without any row context.
                        Trace.TraceError("Unhandled Row Selection mode in grid " + grid.Name + ".");
                    }
                }
            }

            sb.ActionAppendLine("Do " + this.GetMethodName("UserSub"));
        }

        /// <summary>
        /// Gets the information to log corresponding to the given IGridItem
        /// </summary>
        /// <param name="item"> IGridItem to get the information from</param>
        /// <param name="name"> key item and grid item </param>
        /// <param name="value"> value </param>
        private bool GetGridKeyItemLogData(IGridItem item, out string name, out string value)
        {
            // Both outputs are null whenever the method returns false.
            name = null;
            value = null;

            if (!item.IsKey)
            {
                return false;
            }

            // An attribute uses its bare name as the value and a variable uses the & prefix. For
            // example, a key variable CustomerId yields the name CustomerId and the value
            // &CustomerId.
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
                SDTVariableNode sdtVariableNode = (SDTVariableNode)item;
                name = item.Name;

                // This check reads RowSelection, not EffectiveRowSelection, so an SDT key item is
                // logged only if the action's own setting is Single (InternalName without &) or
                // Multiple (with &).
                if (this.RowSelection == RowSelectionEnum.Single)
                {
                    value = sdtVariableNode.InternalName;
                }
                else if (this.RowSelection == RowSelectionEnum.Multiple)
                {
                    value = "&" + sdtVariableNode.InternalName;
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
    }
}
