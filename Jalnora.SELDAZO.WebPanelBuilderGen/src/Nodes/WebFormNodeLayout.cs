/*
 * Declares, through attributes on an otherwise empty class body, the controls and methods of
 * WebFormNode, along with its base class and the interfaces it implements. Each ControlDef or
 * MethodDef pairs a member key with a kind, a visibility, a second name string and a boolean flag.
 * C# merges attributes across partial declarations, so these join the variable and method
 * definitions in WebFormNodeVariables.cs into one set.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	 // All nine ControlDef entries use ControlType_Enum.Undefined with Global visibility and pass
	 // true. The second string usually repeats the key, but DialogInner maps to
	 // Section_CondConf_Dialog_Inner and both confirm buttons take an I_ prefix, so renaming a key
	 // leaves that string unchanged. Among the six MethodDef entries, the Event ones with Private
	 // visibility use quoted U_-prefixed names, only StartPage and RefreshPage pass false, and
	 // GlobalWizardConfirm names a dotted GlobalEvents member.
	 [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Global, "Section_CondConf_Dialog", true)]
	 [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Global, "Section_CondConf_Dialog_Inner", true)]
	 [ControlDef("ButtonConfirmYes", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Global, "I_ButtonConfirmYes", true)]
	 [ControlDef("ButtonConfirmNo", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Global, "I_ButtonConfirmNo", true)]
	 [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Global, "Confirm_Hidden_ActionsTable", true)]
	 [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Global, "Table_LineSeparator_ContextHelp_Container", true)]
	 [ControlDef("ContextHelpUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Global, "ContextHelpUserControl", true)]
	 [MethodDef("ConfirmNo", MethodType_Enum.Undefined, MethodVisibilityType_Enum.Global, "'ConfirmNo'", true)]
	 [MethodDef("ConfirmYes", MethodType_Enum.Undefined, MethodVisibilityType_Enum.Global, "'ConfirmYes'", true)]
	 [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	 [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	 [ControlDef("TableConditionalConfirm", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Global, "TableConditionalConfirm", true)]
	 [ControlDef("LineSeparatorUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Global, "LineSeparatorUserControl", true)]
	 [MethodDef("GlobalWizardConfirm", MethodType_Enum.Undefined, MethodVisibilityType_Enum.Global, "GlobalEvents.K2B_WizardConfirm", true)]
	 [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
	}
}
