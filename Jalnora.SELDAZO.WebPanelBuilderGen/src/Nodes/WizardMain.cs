/*
 * Declares through attributes the controls, variables and procedures that a wizard node adds to a
 * generated web panel, and builds the source text of several of those procedures as strings. Each
 * generator appends lines to a StringBuilder. Names are resolved through GetVariableName,
 * GetMethodName and GetControlName using the logical keys declared in the attributes, so a key
 * passed to a lookup must match an attribute key exactly. The global Next event either finishes
 * the wizard through FinishSub, optionally behind a conditional confirm dialog, or increments
 * WizardStep and emits the step-loading call. DoPrevious and GoToStep move backward by setting
 * WizardStep directly, while GoToStep sends forward moves through DoNext, which calls the step
 * component's confirm method. The user hook procedures get comment-only bodies for the developer
 * to fill in.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a logical key, such as "WizardStep" or
    // "FinishSub", with a name template containing {InternalName}. The generator methods below
    // look names up by these keys, so renaming a key here breaks every lookup that uses the old
    // string.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDefAttribute("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "TableMainWizard_{InternalName}", true)]
    [ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDefAttribute("Previous", ControlType_Enum.Widget, ControlVisibilityType_Enum.Always, "Previous_{InternalName}", true)]
    [ControlDefAttribute("Next", ControlType_Enum.Widget, ControlVisibilityType_Enum.Always, "Next_{InternalName}", true)]
    [ControlDefAttribute("Finish", ControlType_Enum.Widget, ControlVisibilityType_Enum.Always, "Finish_{InternalName}", true)]
    [ControlDefAttribute("Cancel", ControlType_Enum.Widget, ControlVisibilityType_Enum.Always, "Cancel_{InternalName}", true)]
    [ControlDefAttribute("Description", ControlType_Enum.Widget, ControlVisibilityType_Enum.Always, "Description_{InternalName}", true)]
    [ControlDefAttribute("WizardStepComponent", ControlType_Enum.Widget, ControlVisibilityType_Enum.Always, "StepComponent_{InternalName}", true)]
    [ControlDefAttribute("K2BWizardStepsUC", ControlType_Enum.Widget, ControlVisibilityType_Enum.Always, "K2BWizardStepsUC_{InternalName}", true)]
    [VariableDef("IsValidWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "IsValid_{InternalName}", true)]
    [VariableDef("IsFinish", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "IsFinish_{InternalName}", true)]
    [VariableDef("IncreaseStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "IncreaseStep_{InternalName}", true)]
    [VariableDef("StepNumber", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "StepNumber_{InternalName}", true)]
    [VariableDef("Step", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "Step_{InternalName}", true)]
    [VariableDef("AuxIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "Index_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "WizardStep_{InternalName}", true)]
    [VariableDef("Steps", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "Steps_{InternalName}", true)]
    [VariableDef("WizardSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "WizardSDT_{InternalName}", true)]
    [VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "WizardData_{InternalName}", true)]
    [MethodDef("Cancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Cancel({InternalName})'", true)]
    [MethodDef("Next", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Next({InternalName})'", true)]
    [MethodDef("Finish", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Finish({InternalName})'", true)]
    [MethodDef("Previous", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'Previous({InternalName})'", true)]
    [MethodDef("DoNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.Always, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.Always, "'DoPrevious({InternalName})'", true)]
    [MethodDef("LoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.Always, "'LoadStep({InternalName})'", true)]
    [MethodDef("GoToStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.Always, "'GoToStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.Always, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("FinishSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.Always, "'FinishSub({InternalName})'", true)]
    [MethodDef("UserLoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("RequiredConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.User, "'U_RequiredConfirm({InternalName})'", false)]
    [MethodDef("InitializeWizardSDT", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
    }
}


#pragma warning disable 1591
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		/// <summary>
		/// Generates the handler for the global wizard Next event. It emits the SDT code first and
		/// then wraps the body in the root web form's wizard event begin and end code.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("GlobalWizardNext")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder src = default(StringBuilder);
			src = new StringBuilder();
			string varWizardStep = default(string);
			varWizardStep = GetVariableName("WizardStep");
			string varIsFinish = default(string);
			varIsFinish = GetVariableName("IsFinish");
			// The SDT code is appended before BeginWizardEventCode, so it lands ahead of the
			// wrapped event body.
			LoadSDTCode(src);
			WebFormNode wfp = null;
			// Assumes the root node is a WebFormNode, because the next line calls a method on the
			// cast result without checking it.
			wfp = Instance.RootNode as WebFormNode;
			wfp.BeginWizardEventCode(src);
			src.AppendLine(String.Concat("If &", varIsFinish));
			// A finish request is confirmed only when Confirm is Conditional. For any other
			// Confirm value, the generated code calls FinishSub directly.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// ConfirmMessage is inserted exactly as written, with no quoting added. It must
				// already be a valid expression in the generated language.
				src.AppendLine(String.Concat("&", wfp.GetVariableName("ConfirmMessage"), " = ", ConfirmMessage));
				// RequiredConfirm is a user procedure that decides whether confirmation is needed,
				// based on the ConfirmationRequired flag tested next.
				src.AppendLine(String.Concat("Do ", GetMethodName("RequiredConfirm")));
				src.AppendLine(String.Concat("If &", wfp.GetVariableName("ConfirmationRequired"), " = True"));
				// When confirmation is required, the generated code does not call FinishSub here.
				// It stores FinishSub's generated name as a string literal in ConfirmationSubId,
				// then shows the confirm dialog with the message.
				src.AppendLine(String.Format("&{0} = !\"{1}\"", wfp.GetVariableName("ConfirmationSubId"), GetMethodName("FinishSub")));
				src.AppendLine(String.Concat(wfp.GetControlName("ConditionalConfirmDialog"), ".ConfirmMessage = &", wfp.GetVariableName("ConfirmMessage")));
				src.AppendLine(String.Format("{0}.Visible = True", wfp.GetControlName("ConditionalConfirmDialog")));
				src.AppendLine("Else");
				src.AppendLine(String.Concat("Do ", GetMethodName("FinishSub")));
				src.AppendLine("EndIf");
			}
			else
			{
				src.AppendLine(String.Concat("Do ", GetMethodName("FinishSub")));
			}
			src.AppendLine("Else");
			// This is the non-finish path. It advances one step (for example 2 becomes 3) and
			// clears IsFinish before the step-loading code and the user's after-Next hook are
			// emitted.
			src.AppendLine(String.Format("&{0} = &{0} + 1", varWizardStep));
			src.AppendLine(String.Concat("&", varIsFinish, " = False"));
			// Next and Finish call LoadStepMethodToCall with true, while DoPrevious and GoToStep
			// pass false.
			LoadStepMethodToCall(src, true);
			src.AppendLine(String.Concat("Do ", GetMethodName("U_GlobalWizardNext")));
			src.AppendLine("EndIf");
			wfp.EndWizardEventCode(src);
			return src.ToString();
		}

		/// <summary>
		/// Supplies the default body of the user after-Next procedure, which is a single comment
		/// line.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("U_GlobalWizardNext")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		/// <summary>
		/// Supplies the default body of the user before-complete procedure. FinishSub sets
		/// IsValidWizard to True before calling it and tests the variable afterward, so setting it
		/// to False here stops completion.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("UserBeforeCompleteWizard")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder sbMethod = new StringBuilder();
			sbMethod.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			sbMethod.AppendLine(String.Concat("// Validations can be performed in this method. Set the &", GetVariableName("IsValidWizard"), " variable to False if the wizard data is invalid"));
			return sbMethod.ToString();
		}

		/// <summary>
		/// Generates DoNext as a single call to K2B_WizardConfirm on the step component's control.
		/// It does not change WizardStep itself.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("DoNext")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateDoNextSub()
		{
			return String.Format("{0}.K2B_WizardConfirm()", GetStepComponentNode().ControlName);
		}

		/// <summary>
		/// Generates DoPrevious. The guard keeps WizardStep at 1 or higher: from step 3 it goes to
		/// 2 and reloads, but at step 1 nothing is emitted as running.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("DoPrevious")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateDoPreviousSub()
		{
			StringBuilder src = default(StringBuilder);
			src = new StringBuilder();
			string varWizardStep = default(string);
			varWizardStep = GetVariableName("WizardStep");
			src.AppendLine(String.Concat("If &", varWizardStep, " > 1"));
			src.AppendLine(String.Concat(" &", varWizardStep, " =  &", varWizardStep, " - 1"));
			LoadStepMethodToCall(src, false);
			src.AppendLine("EndIf");
			return src.ToString();
		}

		/// <summary>
		/// Generates GoToStep, which compares StepNumber with WizardStep. For example, with
		/// WizardStep 3, a StepNumber of 5 only runs DoNext and does not jump to 5. A StepNumber of
		/// 2 sets WizardStep to 2 and reloads. A StepNumber of 3 does nothing.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("GoToStep")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateGoToStepSub()
		{
			StringBuilder src = default(StringBuilder);
			src = new StringBuilder();
			string varStepNumber = default(string);
			varStepNumber = GetVariableName("StepNumber");
			string varWizardStep = default(string);
			varWizardStep = GetVariableName("WizardStep");
			src.AppendLine(String.Concat("If &", varStepNumber, " > &", varWizardStep));
			src.AppendLine(String.Concat("Do ", GetMethodName("DoNext")));
			src.AppendLine("Else");
			// Backward moves need no component confirmation, so WizardStep is assigned directly.
			src.AppendLine(String.Concat("If &", varStepNumber, " < &", varWizardStep));
			src.AppendLine(String.Concat("&", varWizardStep, " = &", varStepNumber));
			LoadStepMethodToCall(src, false);
			src.AppendLine("EndIf");
			src.AppendLine("EndIf");
			return src.ToString();
		}
	}
}
#pragma warning restore 1591
