/*
 * Generates event-script text that initializes, shows, hides and permission-checks a standalone
 * action on a web form. Initialize decides whether the current event gets any code at all, then
 * calls GenerateActionInitializationCode, which picks the image, text or button writer by
 * ActionType. Each writer appends to the caller's StringBuilder and wraps property assignments in
 * If/Else/EndIf when the action has a condition expression. GetSecurityCode defers to the base
 * class unless security is enabled; otherwise it returns a load section and a check that hides the
 * action when its indexed activity is not authorized.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms.Design;
using Jalnora.SELDAZO.Common.UIExtensions;
using Jalnora.SELDAZO.Common;
using System.Windows.Forms;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.CoreSM;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes describe the control, variables, events and subroutines this node
	/// contributes; their names are built from the node's InternalName placeholder.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.NotAControl, ControlVisibilityType_Enum.MethodAndClassName,
		@"{InternalName}")]
	[VariableDef("Action", VariableVisibilityType_Enum.ClassName, @"{InternalName}_Action")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.MethodAndClassName, @"&{InternalName}_Action.Click")]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.UserSub, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("Activity")]	
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.MethodAndClassName,
		"'E_SetRowPosition({InternalName})'")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.MethodAndClassName,
		"'E_{InternalName}'")]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.UserSub,
		"'U_{InternalName}'", false)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Returns false for every method definition, whatever argument is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Example: with tabs "\t" and beforeIndex 3, the check reads "If not
        /// &amp;&lt;root&gt;&lt;suffix&gt;.Item(3).IsAuthorized", then hides the action object and
        /// closes with EndIf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (!HasSecurityEnabled)
            {
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
            }

            StringBuilder checkPermissionSb = new StringBuilder();
            StringBuilder securitySection = new StringBuilder();

            securitySection.Append(this.GenerateSecuritySDTLoadCode(tabs));

            checkPermissionSb = new StringBuilder();
            checkPermissionSb.AppendFormat(Environment.NewLine + "{2}If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElementName + Parameter.GetSuffix(SuffixedParameters.ActivityList), beforeIndex, tabs);
            checkPermissionSb.AppendFormat(Environment.NewLine + "{1}	{0}.Visible = False", this.ActionObject, tabs);
            checkPermissionSb.AppendFormat(Environment.NewLine + "{0}EndIf", tabs);
            checkPermission = checkPermissionSb.ToString();

            loadSDT = securitySection.ToString();
            // Each secured action uses one entry of the activity list, so the next action's check
            // starts at the following index, here 4.
            afterIndex = beforeIndex + 1;
            return true;
        }

        /// <summary>
        /// The early returns are tested in order, and any of them yields an empty string. Code is
        /// produced only when every guard lets the event through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {   
            // The smooth UX flag of the root form decides which event carries initialization:
            // Refresh when it is set, and Start otherwise.
            WebFormNode node = this.FormDesignerPart.RootElement as WebFormNode;
            bool hasSmoothUx = node.HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            if ((event_type == Event_Type.Refresh) && !hasSmoothUx)            
            {
                return string.Empty; // Doesn't have to be initialized in refresh event
            }
            // With smooth UX the Refresh event already initializes the action, so Start stays
            // empty and the action is not set up twice.
            if ((event_type == Event_Type.Start & hasSmoothUx))
            {
                return string.Empty;
            }
            // Combo actions are items of a combo rather than standalone controls, so they get no
            // initialization code here.
            if (IsComboAction)
            {
                return string.Empty;
            }
            // An action initialized in the Load event gets code only when Load is being generated.
            if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
            {
                return string.Empty;
            }
            // A parent ActionsNode that handles initialization writes this code itself. Returning
            // empty here keeps it from appearing twice.
            if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
            {
                return String.Empty;
            }
            else
            {
                this.GenerateActionInitializationCode(tabs, sb);
                return sb.ToString();
            }            
        }
        
        /// <summary>
        /// Only the first matching ActionType writer runs. Any type other than Image, Text or
        /// Button appends nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (this.ActionType == ActionTypeEnum.Image)
            {
                this.GenerateImageActionInitializationCode(tabs, sb);
                return;
            }
            if (this.ActionType == ActionTypeEnum.Text)
            {
                this.GenerateTextActionInitializationCode(tabs, sb);
                return;
            }
            if (this.ActionType == ActionTypeEnum.Button)
            {
                this.GenerateButtonActionInitializationCode(tabs, sb);
                return;
            }
        }

        /// <summary>
        /// The format string begins with a newline and a tab before tabs, so this line is indented
        /// one level deeper than tabs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowAction(string tabs, StringBuilder sb)
        {
            sb.Append(String.Format(@"
	{1}{0}.Visible = True", this.ActionObject, tabs)); 
        }

        /// <summary>
        /// A combo action is removed from its combo by InternalName instead of being hidden.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HideAction(string tabs, StringBuilder sb)
        {
            if (this.IsComboAction)
            {
                ComboNode comboNode = this.ComboReference as ComboNode;
                sb.Append(Environment.NewLine + tabs + "&" + comboNode.ComboInstanceName + ".RemoveItem(\"" + this.InternalName + "\")");
                return;
            }
            sb.Append(String.Format(@"
{1}{0}.Visible = False", this.ActionObject, tabs));
        }

        /// <summary>
        /// Only a condition with a non-empty expression produces the If/Else. Its property is
        /// Visible for Visibility_Property and Enabled for every other DisableType.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Expression))
            {
                sb.AppendFormat(@"
{1}If ({0})", this.Condition.Expression, tabs);
                sb.AppendFormat(@"
	{1}{0}.{2} = True", this.ActionObject, tabs, this.DisableType == BaseStandaloneAction.DisableTypeEnum.Visibility_Property ? "Visible" : "Enabled");                    
                // The tooltip goes only in the true branch. The Else branch always clears it, so a
                // disabled or hidden button shows no tooltip.
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendFormat(@"
	{2}{0}.TooltipText = ""{1}"""
    , this.ActionObject
    , this.Tooltip
    , tabs);
                }
                sb.AppendFormat(@"
{0}Else", tabs);                    
                sb.AppendFormat(@"
	{1}{0}.{2} = False", this.ActionObject, tabs, this.DisableType == BaseStandaloneAction.DisableTypeEnum.Visibility_Property ? "Visible" : "Enabled");                    
                sb.AppendFormat(@"
	{1}{0}.TooltipText = """"", this.ActionObject, tabs);
                sb.AppendFormat(@"
{0}EndIf", tabs);
            }
            else if (!string.IsNullOrEmpty(this.Tooltip))
            {
                sb.AppendFormat(@"
{2}{0}.TooltipText = ""{1}""
"
, this.ActionObject
, this.Tooltip
, tabs);
            }
        }

        /// <summary>
        /// Text actions write to the caption variable from GetVariableName(CaptionVariable) rather
        /// than to ActionObject. The condition is tested through its ToString text, but its
        /// Expression is what gets emitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
        {
            string conditionText = this.Condition != null ? this.Condition.ToString() : null;
            if (!string.IsNullOrEmpty(conditionText))
            {
                // In visibility mode the caption and tooltip are set only when the condition
                // holds. The Else branch clears the caption, hides the variable and clears its
                // tooltip.
                if (this.DisableType == BaseStandaloneAction.DisableTypeEnum.Visibility_Property)
                {
                    sb.AppendFormat(@"
{1}If ({0})", this.Condition.Expression, tabs);
                    sb.AppendFormat(@"
{2}	&{0} = ""{1}""", this.GetVariableName(this.CaptionVariable), this.Caption, tabs);
                    sb.AppendFormat(@"
{1}	&{0}.Visible = True", this.GetVariableName(this.CaptionVariable), tabs);
                    if (!string.IsNullOrEmpty(this.Tooltip))
                    {
                        sb.AppendFormat(@"
{2}	&{0}.Tooltiptext = ""{1}""", this.GetVariableName(this.CaptionVariable), this.Tooltip, tabs);
                    }
                    sb.AppendFormat(@"
{0}Else", tabs);
                    sb.AppendFormat(@"
{1}	&{0} = !""""", this.GetVariableName(this.CaptionVariable), tabs);
                    sb.AppendFormat(@"
{1}	&{0}.Visible = False", this.GetVariableName(this.CaptionVariable), tabs);
                    sb.AppendFormat(@"
{1}	&{0}.Tooltiptext = """"", this.GetVariableName(this.CaptionVariable), tabs);
                    sb.AppendFormat(@"
{0}EndIf", tabs);
                }
                else if (this.DisableType == BaseStandaloneAction.DisableTypeEnum.Disable)
                {
                    sb.AppendFormat(@"
{2}&{0} = ""{1}""", this.GetVariableName(this.CaptionVariable), this.Caption, tabs);
                    if (!string.IsNullOrEmpty(this.Tooltip))
                    {
                        sb.AppendFormat(@"
{2}&{0}.Tooltiptext = ""{1}""", this.GetVariableName(this.CaptionVariable), this.Tooltip, tabs);
                    }
                    sb.AppendFormat(@"
{1}If ({0})", this.Condition.Expression, tabs);
                    sb.AppendFormat(@"
{1}	&{0}.Enabled = True", this.GetVariableName(this.CaptionVariable), tabs);
                    sb.AppendFormat(@"
{0}Else", tabs);
                    sb.AppendFormat(@"
{1}	&{0}.Enabled = False", this.GetVariableName(this.CaptionVariable), tabs);
                    sb.AppendFormat(@"
{0}EndIf", tabs);
                }
                else
                {
                    // Any other disable type emits a comment line into the generated code and
                    // nothing else.
                    sb.AppendFormat(@"
{0}// Disable type not supported for Text actions", tabs);
                    return;                    
                }
            }
            else
            {
                // With no condition text, only the caption and an optional tooltip are assigned.
                sb.AppendFormat(@"
{2}&{0} = ""{1}""", this.GetVariableName(this.CaptionVariable), this.Caption, tabs);
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendFormat(@"
{2}&{0}.Tooltiptext = ""{1}""", this.GetVariableName(this.CaptionVariable), this.Tooltip, tabs);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
        {
            // The image path is resolved once against the knowledge base document and reused in
            // both the conditional and unconditional branches.
            string imageBindedToAction = this.Image.GetReferencedRelativePath(this.FormDesignerPart.KBDoc);                    
            if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Expression))
            {
                sb.AppendFormat(@"
{1}If ({0})", this.Condition.Expression, tabs);
                sb.AppendFormat(@"
	{2}{0}.FromImage({1})", this.ActionObject, imageBindedToAction, tabs);
                sb.AppendFormat(@"
	{1}{0}.{2} = True", this.ActionObject, tabs, this.DisableType == BaseStandaloneAction.DisableTypeEnum.Visibility_Property ? "Visible" : "Enabled");                    
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendFormat(@"
	{2}{0}.TooltipText = ""{1}"""
    , this.ActionObject
    , this.Tooltip
    , tabs);
                }
                // In the Else branch the disabled image replaces the normal one only when
                // DisableImage is set. Otherwise the normal image stays and only Visible or
                // Enabled changes.
                sb.AppendFormat(@"
{0}Else", tabs);                    
                if (this.DisableImage != null)
                {
                    sb.AppendFormat(@"
	{2}{0}.FromImage({1})", this.ActionObject, this.DisableImage.GetReferencedRelativePath(this.FormDesignerPart.KBDoc), tabs);
                }
                sb.AppendFormat(@"
	{1}{0}.{2} = False", this.ActionObject, tabs, this.DisableType == BaseStandaloneAction.DisableTypeEnum.Visibility_Property ? "Visible" : "Enabled");
                sb.AppendFormat(@"
	{1}{0}.TooltipText = """"", this.ActionObject, tabs);                
                sb.AppendFormat(@"
{0}EndIf", tabs);
            }
            else
            {
                // Without a condition the image is always loaded, and a tooltip is added only when
                // one is set.
                sb.AppendFormat(@"
{2}{0}.FromImage({1})", this.ActionObject, imageBindedToAction, tabs);
                if (!string.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendFormat(@"
{2}{0}.TooltipText = ""{1}""
"
, this.ActionObject
, this.Tooltip
, tabs);
                }
            }
        }

    }
}    
