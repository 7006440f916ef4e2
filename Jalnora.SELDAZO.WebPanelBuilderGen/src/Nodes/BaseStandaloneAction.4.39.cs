/*
 * Generates event-code text for a standalone action (button, text or image) on a generated web
 * panel, always by appending to a StringBuilder or an out string that the caller splices into the
 * panel. GetSecurityCode emits a per-action authorization check when security is on.
 * IInitialize.Initialize decides for each event whether initialization code belongs there, then
 * hands off to GenerateActionInitializationCode, which picks a generator by ActionType.
 * DoUserEvent wraps a call to the action's user subroutine in activity-log and grid row-selection
 * code. The class attributes declare the subroutine, event, button control and variables whose
 * names the generated text refers to.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.AttributeBasedCodeMerger;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.PropertyDefinitions;
using GeneXus.KB;
using LanviRa.Utils;
using PackageResources = Jalnora.SELDAZO.Resources.PackageResources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public,
                "'U_{InternalName}'", false)]
    [MethodDef("Event", MethodType_Enum.Function, MethodVisibilityType_Enum.Private,
                "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private,
                "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.Private,
                "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.On, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
                "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// With security enabled, the action takes the slot at beforeIndex in the activity list and
        /// hides itself when that entry is not authorized. For example, beforeIndex 3 produces a
        /// check on Item(3) and returns afterIndex 4, so the next secured action checks Item(4).
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (!this.HasSecurityEnabled)
            {
                // Without security, the base class decides what to emit and how the index moves.
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
            }

            StringBuilder loadCode = new StringBuilder();
            loadCode.Append(GenerateSecuritySDTLoadCode(tabs));
            loadSDT = loadCode.ToString();

            StringBuilder permissionCode = new StringBuilder();

            // Placeholder 0 is the activity-list variable name from Context, 1 the slot index and
            // 2 the indentation, so the generated If lines up with the surrounding code.
            permissionCode.AppendFormat(@"
{2}If not &{0}.Item({1}).IsAuthorized", Context.ActivityList, beforeIndex, tabs);

            permissionCode.AppendFormat(@"
{1}	{0}.Visible = False", this.ActionName, tabs);

            permissionCode.AppendFormat(@"
{0}EndIf", tabs);

            checkPermission = permissionCode.ToString();
            // Each secured action uses exactly one list entry, so the index always moves by one.
            afterIndex = beforeIndex + 1;

            // True tells the caller that loadSDT and checkPermission hold code to insert.
            return true;
        }
        /// <summary>
        /// Returns an empty string whenever this event is the wrong place for the code. With
        /// SmoothUX, initialization goes to Refresh and is skipped in Start; without SmoothUX it is
        /// skipped in Refresh. Combo actions get none, and neither do actions whose parent
        /// ActionsNode initializes its children itself.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool SmoothUXEnabled = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            if (event_type == Event_Type.Refresh && !SmoothUXEnabled)
            {
                return string.Empty;
            } 
            if (event_type == Event_Type.Start && SmoothUXEnabled)
            {
                return string.Empty;
            }
            if (IsComboAction)
            {
                return string.Empty;
            }

            //Don't generate actions that are supposed to be initialized in the Load event
            if ((IsInitializedInLoadEvent()) && (event_type != Event_Type.Load))
            {
                return string.Empty;
            }
            if ((Parent is ActionsNode) && (((ActionsNode)Parent).HandlesActionInitialization))
            {
                return string.Empty;
            }
            // Only reached after every guard has passed; sb starts empty, so the result is exactly
            // the generated initialization.
            GenerateActionInitializationCode(tabs, sb);

            return sb.ToString();
        }

        /// <summary>
        /// Text and Image return early. Any ActionType other than Text, Image or Button appends
        /// nothing.
        /// </summary>
        public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (ActionType == ActionTypeEnum.Text)
            {
                this.GenerateTextActionInitializationCode(tabs, sb);
                return;
            }
            else if (ActionType == ActionTypeEnum.Image)
            {
                this.GenerateImageActionInitializationCode(tabs, sb);
                return;
            }
            if (ActionType == ActionTypeEnum.Button)
            {
                this.GenerateButtonActionInitializationCode(tabs, sb);
            }
        }


        /// <summary>
        /// The extra tab indents the line one level deeper than tabs, for use inside a block the
        /// caller opens.
        /// </summary>
        public void ShowAction(string tabs, StringBuilder sb)
        {
            sb.Append(string.Format(@"
	{1}{0}.Visible = True", this.ActionName, tabs));
        }
        public void HideAction(string tabs, StringBuilder sb)
        {
            // A combo action has no control of its own to hide, so it is removed from the parent
            // combo's variable by Name. This line has no leading newline or indentation. It relies
            // on Parent being a ComboNode.
            if (IsComboAction)
            {
                ComboNode comboNode = Parent as ComboNode;
                sb.Append("&" + comboNode.GetVariableName("Combo") + ".RemoveItem(\"" + this.Name + "\")");
                return;
            }
            sb.Append(string.Format(@"
{1}{0}.Visible = False", this.ActionName, tabs));
        }
        /// <summary>
        /// With a non-empty condition, the code switches Visible or Enabled (chosen by DisableType)
        /// on and off and clears the tooltip in the Else branch. Example with DisableType Visible
        /// and condition &amp;x&gt;0: If (&amp;x&gt;0), Name.Visible = True, Else, Name.Visible =
        /// False, Name.TooltipText = "", EndIf. Without a condition, only the tooltip is set, and
        /// nothing is emitted if Tooltip is empty.
        /// </summary>
        private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
        {
            // A Condition object whose Expression is empty counts as no condition.
            if (Condition != null && !string.IsNullOrEmpty(Condition.Expression))
            {
                sb.Append(string.Format(@"
{1}If ({0})", Condition.Expression, tabs));

                sb.AppendFormat(@"
	{1}{0}.{2} = True", this.ActionName, tabs, (DisableType == DisableTypeEnum.Visible) ? "Visible" : "Enabled");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
	{2}{0}.TooltipText = ""{1}""", this.ActionName, Tooltip, tabs);
                }
                sb.Append(string.Format(@"
{0}Else", tabs));

                sb.AppendFormat(@"
	{1}{0}.{2} = False", this.ActionName, tabs, (DisableType == DisableTypeEnum.Visible) ? "Visible" : "Enabled");

                sb.AppendFormat(@"
	{1}{0}.TooltipText = """"", this.ActionName, tabs);

                sb.Append(string.Format(@"
{0}EndIf", tabs));
            }
            else if (!string.IsNullOrEmpty(Tooltip))
            {
                sb.AppendFormat(@"
{2}{0}.TooltipText = ""{1}""
", this.ActionName, Tooltip, tabs);
            }
        }

        /// <summary>
        /// A text action is shown through the variable named by DefaultVarName rather than a
        /// control, so the caption is assigned to that variable and its properties are set on it.
        /// </summary>
        private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (Condition != null && !string.IsNullOrEmpty(Condition.Expression))
            {
                sb.Append(string.Format(@"
{1}If ({0})", Condition.Expression, tabs));

                sb.AppendFormat(@"
{2}	&{0} = ""{1}""", DefaultVarName, Caption, tabs);

                sb.AppendFormat(@"
{1}	&{0}.{2} = True", DefaultVarName, tabs, (DisableType == DisableTypeEnum.Visible) ? "Visible" : "Enabled");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
{2}	&{0}.Tooltiptext = ""{1}""", DefaultVarName, Tooltip, tabs);
                }
                sb.Append(string.Format(@"
{0}Else", tabs));

                // When the condition fails, the variable is given an empty literal marked with !,
                // so the action shows no caption.
                sb.AppendFormat(@"
{1}	&{0} = !""""", DefaultVarName, tabs);

                sb.AppendFormat(@"
{1}	&{0}.{2} = False", DefaultVarName, tabs, (DisableType == DisableTypeEnum.Visible) ? "Visible" : "Enabled");

                sb.AppendFormat(@"
{1}	&{0}.Tooltiptext = """"", DefaultVarName, tabs);

                sb.Append(string.Format(@"
{0}EndIf", tabs));
            }
            else
            {
                sb.AppendFormat(@"
{2}&{0} = ""{1}""", DefaultVarName, Caption, tabs);

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
{2}&{0}.Tooltiptext = ""{1}""", DefaultVarName, Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// The image name is resolved once from Image with the DVelop30 flag and reused in both
        /// branches.
        /// </summary>
        private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
        {
            string imgMobile = Image.GetMobileImageName(MyContext.IsDVelop30);
            if (Condition != null && !string.IsNullOrEmpty(Condition.Expression))
            {
                sb.Append(string.Format(@"
{1}If ({0})", Condition.Expression, tabs));

                sb.AppendFormat(@"
	{2}{0}.FromImage({1})", this.ActionName, imgMobile, tabs);

                sb.AppendFormat(@"
	{1}{0}.{2} = True", ActionName, tabs, (DisableType == DisableTypeEnum.Visible) ? "Visible" : "Enabled");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
	{2}{0}.TooltipText = ""{1}""", ActionName, Tooltip, tabs);
                }
                sb.AppendFormat(@"
{0}Else", tabs);

                // Without a DisableImage, the Else branch leaves the image unchanged and only
                // toggles visibility or enablement.
                if (DisableImage != null)
                {
                    sb.AppendFormat(@"
	{2}{0}.FromImage({1})", this.ActionName, this.DisableImage.GetMobileImageName(MyContext.IsDVelop30), tabs);
                }

                sb.AppendFormat(@"
	{1}{0}.{2} = False", this.ActionName, tabs, (DisableType == DisableTypeEnum.Visible) ? "Visible" : "Enabled");

                sb.AppendFormat(@"
	{1}{0}.TooltipText = """"", this.ActionName, tabs);

                // Close if
                sb.AppendFormat(@"
{0}EndIf", tabs);
            }
            else
            {
                // With no condition, the image is always loaded, and a tooltip is added only if
                // one is set.
                sb.AppendFormat(@"
{2}{0}.FromImage({1})", this.ActionName, imgMobile, tabs);

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat(@"
{2}{0}.TooltipText = ""{1}""
", ActionName, Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// Whatever row-selection mode applies, the emitted code ends with a Do of the UserSub
        /// method. With no row selection, the log gets an empty grid key. If no container grid is
        /// found, or its mode is unhandled, no log code is emitted.
        /// </summary>
        public void DoUserEvent(StringBuilder sb)
        {
            if (EffectiveRowSelection() == RowSelectionEnum.None)
            {
                ActivityLog.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Name, ActivityLog.GridKey.Empty, sb);
            }
            else
            {
                BaseGridNode containerGrid = GetContainerGrid(this);
                if (containerGrid != null)
                {
                    RowSelectionEnum rowSelection = EffectiveRowSelection();
                    if (rowSelection == RowSelectionEnum.Single)
                    {
                        containerGrid.AppendSingleRowSelectionStart(sb);
                        // Logging code appears only when ActivityLogValue is True. The
                        // row-selection wrapper is emitted either way.
                        if (ActivityLogValue == ActivityLogValue.True)
                        {
                            ActivityLog.GridKey gridKey = new ActivityLog.GridKey();
                            foreach (IGridItem gridItem in containerGrid.GridItems)
                            {
                                string keyName;
                                string keyValue;
                                // Only grid items that GetGridKeyItemLogData accepts add their
                                // name, value and typed object to the logged key.
                                if (GetGridKeyItemLogData(gridItem, out keyName, out keyValue))
                                {
                                    gridKey.Add(keyName, keyValue, gridItem.TypedObject);
                                }
                            }
                            ActivityLog.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Name, gridKey, sb);
                        }
                        containerGrid.AppendSingleRowSelectionEnd(sb);
                    }
                    else if (rowSelection == RowSelectionEnum.Multiple)
                    {
                        if (ActivityLogValue == ActivityLogValue.True)
                        {
                            // The multiple-row log is opened before the row loop and closed after
                            // it. Each selected row adds its key expressions inside the loop, so
                            // the whole batch is logged once.
                            ActivityLog.AppendMultipleRowsLogStart(ActivityLogDefaultItems, this.Name, ActivityLog.GetMultipleRowsKeyName(), null, sb);
                        }
                        containerGrid.AppendMultipleRowsSelectionStart(sb);
                        if (ActivityLogValue == ActivityLogValue.True)
                        {
                            // The tuple is passed by ref to GetExpressionToLog for each grid item
                            // and is only appended when that call returns true.
                            ValueTuple<string, string> expression = default(ValueTuple<string, string>);
                            foreach (IGridItem gridItem in containerGrid.GridItems)
                            {
                                string keyName;
                                string keyValue;
                                if (GetGridKeyItemLogData(gridItem, out keyName, out keyValue)
                                    && ActivityLog.GetExpressionToLog((ITypedObject)gridItem.TypedObject, keyName, keyValue, ref expression))
                                {
                                    ActivityLog.AppendGridKeyExpression(expression.Item1, expression.Item2, sb);
                                }
                            }
                            // Log items are appended once per row, inside the selection loop,
                            // after the key expressions.
                            ActivityLog.AppendLogItems(ActivityLogItems, sb);
                        }
                        containerGrid.AppendMultipleRowsSelectionEnd(sb);
                        if (ActivityLogValue == ActivityLogValue.True)
                        {
                            ActivityLog.AppendMultipleRowsLogEnd(ActivityLog.GetMultipleRowsLogName(), ActivityLogClass, sb);
                        }
                    }
                    else
                    {
                        // An unrecognised mode is only traced. The Do call below is still emitted,
                        // without logging or a selection wrapper.
                        Trace.TraceError("Unhandled Row Selection mode in grid " + containerGrid.Name + ".");
                    }
                }
            }
            // No leading newline is added, so the caller's preceding text decides where this
            // statement starts.
            sb.Append("Do " + this.GetMethodName("UserSub"));
        }
    }
}
