/*
 * Emits generated source text for a standalone action into StringBuilders. The snippets cover
 * initialization, which sets caption, image, tooltip and Visible or Enabled state, often under a
 * condition, along with security checks, show and hide lines, and confirmation dialog setup.
 * IInitialize.Initialize first decides from event type, smooth UX, form generator and parent
 * whether to emit anything. It then calls GenerateActionInitializationCode, which picks a per-type
 * generator from GetEffectiveActionType. Most snippets address the control through
 * CreateConditionalControlVariableName, while Text actions write to GridCellAsParameter instead.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop.GeneratorNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.RegisteredFunctions, "{InternalName}", UseUserCode = true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RegisteredFunctions, "'E_SetRowPosition({InternalName})'", UseUserCode = true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.RegisteredFunctions, "&{InternalName}_Action.Click", UseUserCode = true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'U_{InternalName}'", UseUserCode = false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'U_ConfirmNo({InternalName})'", UseUserCode = false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.RegisteredFunctions, "'E_{InternalName}'", UseUserCode = true)]
    [VariableDef("Action", VariableVisibilityType_Enum.RegisteredFunctions, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
	private void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
	{
	    // Bit 0 is set when the generator is not Default and bit 1 when the framework does not use
	    // dynamic UI, so only a Default generator with dynamic UI gives 0. For example, Default
	    // without dynamic UI gives 2 and takes the default branch.
	    switch ((webformNode.WebFormGenerator == WebFormGenerators_Enum.Default ? 0 : 1) | (webformNode.Framework.UseDynamicUI ? 0 : 2))
	    {
		// default(int) is 0, so this branch shows the confirmation dialog only when the action's
		// condition holds.
		case default(int):
		    sb.AppendLine("If (" + GetConditionText() + ")");
		    // The confirmation dialog node is looked up on the web form, and its Name becomes the
		    // variable set visible.
		    sb.AppendLine("&" + FindPart<GxConfirmationDialogNode>(webformNode, "", c => false, true).Name + ".Visible = True");
		    sb.AppendLine("EndIf");
		    break;
		default:
		    // Every nonzero combination assigns the form's ConfirmMessage variable, with no
		    // condition around it.
		    sb.AppendLine("&" + FindPart<GxConfirmationDialogNode>(webformNode, "", c => false, true).Name + ".ConfirmMessage = &" + webformNode.ConfirmMessage);
		    break;
	    }
	}

	/// <summary>
	/// Returns null for any method attribute, and KeepUserParameters below returns false for any.
	/// </summary>
	public string GetMethodParameters(MethodDefAttribute method)
	{
	    return null;
	}
	public bool KeepUserParameters(MethodDefAttribute method)
	{
	    return false;
	}

	/// <summary>
	/// With security enabled, builds a load snippet and a check snippet that hides the control when
	/// access is denied, and consumes one index slot. Otherwise the base class supplies all out
	/// values and the result.
	/// </summary>
	public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
	{
	    StringBuilder sbCheckPermission;

	    if (HasSecurityEnabled)
	    {
		StringBuilder sbLoadSDT = new StringBuilder();
		sbCheckPermission = new StringBuilder();
		// Chooses between the security API path, which reads an indexed SDT item, and the
		// generated CheckControlAccessPermission path, which tests a single Authorized flag.
		if (ModelUtil.TargetUsesSecurityAPI(this))
		{
		    //Generates the code that calls to the CheckObjectSecurity method of the Security API.
		    // i.e.: LoadSD tCheckObjectSecurity()
		    sbLoadSDT.AppendLine(GenerateSecuritySDTLoadCode());
		    sbLoadSDT.AppendLine(SecuritySDTName + ".authorized.load(1);");

		    // beforeIndex selects this action's entry in the security SDT, e.g. beforeIndex 3
		    // checks Item(3).
		    sbCheckPermission.AppendLine("If not AV"+SecuritySDTName+".Item(" + beforeIndex + ").IsAuthorized");
		    sbCheckPermission.AppendLine(this.CreateConditionalControlVariableName() + ".Visible = False");
		    sbCheckPermission.AppendLine("EndIf");
		}
		else
		{
		    //Generates the Code that calls to the CheckControlAccessPermission Method of the Generated Code. 
		    //i.e.: LoadSDT Authorized = CheckControlAccessPermission();
		    sbLoadSDT.AppendLine(GetCheckControlAccessMethodLoadCode());
		    sbCheckPermission.AppendLine("If Not Authorized");
		    sbCheckPermission.AppendLine(this.CreateConditionalControlVariableName() + ".Visible = False");
		    sbCheckPermission.AppendLine("EndIf");
		}
		checkPermission = sbCheckPermission.ToString();
		loadSDT = sbLoadSDT.ToString();
		// Continuing the example, afterIndex becomes 4, the slot handed on for the next check.
		afterIndex = beforeIndex + 1;
		return true;
	    }
	    else
		return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
	}


	string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
	{
	    bool smoothUx = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
	    StringBuilder sb = new StringBuilder();

	    // Without smooth UX the Refresh event gets no initialization code.
	    if (event_type == Event_Type.Refresh && !smoothUx)
	    {
		return string.Empty;
	    }
	    // With smooth UX the Start event gets none; both operands are plain bools, so the
	    // non-short-circuit & gives the same result as &&.
	    if (event_type == Event_Type.Start & smoothUx)
	    {
		return string.Empty;
	    }
	    // Combo actions on a TransactionFormNG form return no initialization code here.
	    if (this.IsComboAction && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.TransactionFormNG)
	    {
		return string.Empty;
	    }
	    // Actions initialized in the Load event emit code only when called for Load.
	    if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
	    {
		return string.Empty;
	    }
	    // A parent ActionsNode that handles action initialization takes over, so nothing is
	    // emitted here.
	    if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
		return string.Empty;
	    GenerateActionInitializationCode(sb);
	    return sb.ToString();
	}

	public void GenerateActionInitializationCode(StringBuilder sb)
	{
	    // Undefined emits nothing, and any type other than Text, Button or Image also falls
	    // through the switch without output.
	    ActionTypeEnum type = GetEffectiveActionType();
	    if (type == ActionTypeEnum.Undefined)
		return;
	    switch (type)
	    {
		case ActionTypeEnum.Text:
		    GenerateTextActionInitializationCode(sb);
		    break;
		case ActionTypeEnum.Button:
		    GenerateButtonActionInitializationCode(sb);
		    break;
		case ActionTypeEnum.Image:
		    GenerateImageActionInitializationCode(sb);
		    break;
	    }
	}

	public void ShowAction(StringBuilder sb)
	{
	    sb.AppendLine(this.CreateConditionalControlVariableName() + ".Visible = True");
	}

	public void HideAction(StringBuilder sb)
	{
	    // Bit 0 marks a TransactionFormNG form and bit 1 a parent combo action group. Only 3, both
	    // at once, removes the combo item, while e.g. a combo group on another form (2) just hides
	    // the control.
	    switch ((this.FindFirstContainer<WebFormNode>()?.WebFormGenerator == WebFormGenerators_Enum.TransactionFormNG ? 1 : 0) |
		    (((this.Parent as ActionGroupNode)?.Type == ActionGroupTypeEnum.Combo) ? 2 : 0))
	    {
		case 3:
		    sb.AppendLine("&" + (this.Parent as ActionGroupNode)?.Combo + ".RemoveItem(!\"" + this.ConditionalControlVarPrefix + "\")");
		    break;
		default:
		    sb.AppendLine(this.CreateConditionalControlVariableName() + ".Visible = False");
		    break;
	    }
	}

	private void GenerateButtonActionInitializationCode(StringBuilder sb)
	{
	    // Disable actions toggle Enabled, all other disable types toggle Visible.
	    string action = this.DisableType == DisableTypeEnum.Disable ? "Enabled" : "Visible";

	    // The If is written even when the condition text is empty, unlike the Text and Image
	    // generators.
	    sb.AppendLine("If (" + GetConditionText() + ")");
	    sb.AppendLine(this.CreateConditionalControlVariableName() + "." + action + " = True");
	    if (!String.IsNullOrEmpty(Tooltip))
		sb.AppendLine(this.CreateConditionalControlVariableName() + ".TooltipText = \"" + Tooltip + "\""); ;
	    sb.AppendLine("Else");
	    sb.AppendLine(this.CreateConditionalControlVariableName() + "." + action + " = False");
	    // The Else branch blanks the tooltip only when no Tooltip is set.
	    if (String.IsNullOrEmpty(Tooltip))
		sb.AppendLine(this.CreateConditionalControlVariableName() + ".TooltipText = \"\""); ;
	    sb.AppendLine("EndIf");
	}

	private void GenerateTextActionInitializationCode(StringBuilder sb)
	{
	    // With a condition, both branches assign the same caption and tooltip and differ only in
	    // the True or False flag.
	    if (!String.IsNullOrEmpty(GetConditionText()))
	    {
		sb.AppendLine("If (" + GetConditionText() + ")");
		sb.AppendLine("&" + this.GridCellAsParameter() + " = \"" + this.Caption + "\"");
		if (!String.IsNullOrEmpty(Tooltip))
		    sb.AppendLine("&" + this.GridCellAsParameter() + ".Tooltiptext = \"" + Tooltip + "\""); ;
		if (this.DisableType == DisableTypeEnum.Disable)
		    sb.AppendLine("&" + this.GridCellAsParameter() + ".Enabled = True");
		else
		    sb.AppendLine("&" + this.GridCellAsParameter() + ".Visible = True");
		sb.AppendLine("Else");
		sb.AppendLine("&" + this.GridCellAsParameter() + " = \"" + this.Caption + "\"");
		if (!String.IsNullOrEmpty(Tooltip))
		    sb.AppendLine("&" + this.GridCellAsParameter() + ".Tooltiptext = \"" + Tooltip + "\""); ;
		if (this.DisableType == DisableTypeEnum.Disable)
		    sb.AppendLine("&" + this.GridCellAsParameter() + ".Enabled = False");
		else
		    sb.AppendLine("&" + this.GridCellAsParameter() + ".Visible = False");
		sb.AppendLine("EndIf");
	    }
	    else
	    {
		sb.AppendLine("&" + this.GridCellAsParameter() + " = \"" + this.Caption + "\"");
		if (!String.IsNullOrEmpty(Tooltip))
		    sb.AppendLine("&" + this.GridCellAsParameter() + ".Tooltiptext = \"" + Tooltip + "\""); ;
		// Without a condition, Disable sets Enabled, Invisible sets Visible, and any other disable
		// type writes a comment line into the generated code.
		if (this.DisableType == DisableTypeEnum.Disable)
		    sb.AppendLine("&" + this.GridCellAsParameter() + ".Enabled = True");
		else
		    if (this.DisableType == DisableTypeEnum.Invisible)
		    sb.AppendLine("&" + this.GridCellAsParameter() + ".Visible = True");
		else
		    sb.AppendLine("// Disable type not supported for Text actions");
	    }
	}

	private void GenerateImageActionInitializationCode(StringBuilder sb)
	{
	    string action = this.DisableType == DisableTypeEnum.Disable ? "Enabled" : "Visible";

	    if (!String.IsNullOrEmpty(GetConditionText()))
	    {
		sb.AppendLine("If (" + GetConditionText() + ")");
		sb.AppendLine(this.CreateConditionalControlVariableName() + ".FromImage(" + NetPath(this.Image) + ")");
		if (!String.IsNullOrEmpty(Tooltip))
		    sb.AppendLine(this.CreateConditionalControlVariableName() + ".TooltipText = \"" + Tooltip + "\""); ;
		sb.AppendLine(this.CreateConditionalControlVariableName() + "." + action + " = True");
		sb.AppendLine("Else");
		// The disabled branch switches to DisableImage only when one is set, otherwise the enabled
		// image stays.
		if(!string.IsNullOrEmpty(DisableImage))
		    sb.AppendLine(this.CreateConditionalControlVariableName() + ".FromImage(" + NetPath(this.DisableImage) + ")");
		if (!String.IsNullOrEmpty(Tooltip))
		    sb.AppendLine(this.CreateConditionalControlVariableName() + ".TooltipText = \"" + Tooltip + "\""); ;
		sb.AppendLine(this.CreateConditionalControlVariableName() + "." + action + " = False");
		sb.AppendLine("EndIf");
	    }
	    else
	    {
		sb.AppendLine(this.CreateConditionalControlVariableName() + ".FromImage(" + NetPath(this.Image) + ")");
		if (!String.IsNullOrEmpty(Tooltip))
		    sb.AppendLine(this.CreateConditionalControlVariableName() + ".TooltipText = \"" + Tooltip + "\""); ;
		// Without a condition, Invisible makes the control visible and Disable loads both images
		// through From2Images. Other disable types emit only the image and tooltip.
		if (this.DisableType == DisableTypeEnum.Invisible)
		    sb.AppendLine(this.CreateConditionalControlVariableName() + ".Visible = True");
		else
		    if (this.DisableType == DisableTypeEnum.Disable)
		    sb.AppendLine(this.CreateConditionalControlVariableName() + ".From2Images(" + NetPath(this.Image) + "," + NetPath(this.DisableImage) + ")");
	    }
	}
	/// <summary>
	/// Actions inside an ActionGroupNode ignore their own Type: they become Text inside grid
	/// columns and Button elsewhere. Only actions outside a group use Type.
	/// </summary>
	protected ActionTypeEnum GetEffectiveActionType()
	{
	    if (this.Parent is ActionGroupNode)
	    {
		if (this.IsInsideParentType<GridColumnsNode>())
		    return ActionTypeEnum.Text;
		return ActionTypeEnum.Button;
	    }
	    return this.Type;
	}
    }

}
