/*
 * Declares controls and built-in or event methods on WebFormNode through ControlDef and MethodDef
 * attributes. The declarations are split into three empty partial declarations: yes/no
 * confirmation, pop over and wizard. The compiler merges the attributes of all partial
 * declarations onto the single WebFormNode type. Each attribute pairs a logical key with the name
 * used in generated code, and every entry here passes true as its last argument. Some method
 * targets are quoted event names such as 'ConfirmYes'. Others are dotted member paths such as
 * PopOver_UC.ActivateComponent or GlobalEvents.SELDAZO_WizardConfirm.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Strings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ODGen.Common.Subtypes;
using Jalnora.SELDAZO.ODGen.Common;
using Jalnora.SELDAZO.ODGen.Common.ProcessControls;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Static;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using ProcessControls;
using LanviRa.Utils;
using LanviRa.Utils.SDTGenerationHelpers;
using Jalnora.SELDAZO.ODGen.Common.ProcessControls.Grid.SDTData;
using Jalnora.SELDAZO.ODGen.Common.ProcessControls.Grid;
using Jalnora.SELDAZO.ODGen.Common.ProcessControls.Grid.Common;
using Artech.Common.Helpers.Json;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Helpers;
using Objects = Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Yes/No Confirmation Partial Class
	
	// The confirmation group declares ten controls and two methods. It also holds the line
	// separator, context help and PopOverSection controls. Keys and generated names do not always
	// match: ButtonConfirmYes becomes I_ButtonConfirmYes and Section_CondConf_DialogInner becomes
	// Section_CondConf_Dialog_Inner.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "I_ButtonConfirmYes", true)]

	[ControlDef("ButtonConfirmNo", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "I_ButtonConfirmNo", true)]

	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "LineSeparatorUserControl", true)]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "ContextHelpUserControl", true)]

	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "Section_CondConf_Dialog", true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "Table_LineSeparator_ContextHelp_Container", true)]

	[ControlDef("PopOverSection", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "PopOver_Section", true)]

	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "Section_CondConf_Dialog_Inner", true)]

	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "Confirm_Hidden_ActionsTable", true)]

	[ControlDef("TableConditionalConfirm", ControlType_Enum.Any, ControlVisibilityType_Enum.Both, "TableConditionalConfirm", true)]

	[MethodDef("ConfirmNo", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]

	[MethodDef("ConfirmYes", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
    public partial class WebFormNode
	{
	}
	#endregion
	#region Pop Over Partial Class
	
	[MethodDef("PopOverActivateComponent", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]

	[MethodDef("PopOverClearComponent", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]

    public partial class WebFormNode
	{
	}
	#endregion
	#region Wizard Partial Class
	
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm", true)]

	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]

    public partial class WebFormNode
	{
	}
	#endregion
}
