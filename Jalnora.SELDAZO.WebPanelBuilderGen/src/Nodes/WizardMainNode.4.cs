/*
 * Builds the text of the wizard's generated GeneXus subroutines and events, each method returning
 * one string from a StringBuilder. LoadStep maps each value of the WizardStep variable to a step
 * panel and to button visibility. FinishSub validates and then jumps to the step after the last
 * one. The global Next event either advances the step or finishes, with an optional confirmation
 * first. Steps are numbered from 1, and the number one past the step count marks the completed
 * state that both FinishSub and LoadStep depend on.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Text;
	using Jalnora.Architecture.Common.Helpers;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Helpers;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Parts.SDT;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Models;
	using Jalnora.Udm.Framework;
	using Jalnora.Udm.Framework.Attributes;

	// Each control, method and variable declared here has a name template that embeds
	// {InternalName}, such as Next_{InternalName} or 'LoadStep({InternalName})'. The generators
	// below refer to them only through GetControlName, GetMethodName and GetVariableName with the
	// first argument.
	[NodeDefinition("WizardMain", false, "Wizard_main",
		InternalNameDescription = "Wizard", InternalNameVisible = false)]	
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Custom, ControlVisibilityType_Enum.CustomizableByUser, "ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDef("Next", ControlType_Enum.Standard, ControlVisibilityType_Enum.CustomizableByUser, "Next_{InternalName}")]	
	[ControlDef("Previous", ControlType_Enum.Standard, ControlVisibilityType_Enum.CustomizableByUser, "Previous_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.Standard, ControlVisibilityType_Enum.CustomizableByUser, "Cancel_{InternalName}")]
	[ControlDef("Finish", ControlType_Enum.Standard, ControlVisibilityType_Enum.CustomizableByUser, "Finish_{InternalName}")]	
	[ControlDef("TableMainWizard", ControlType_Enum.Custom, ControlVisibilityType_Enum.CustomizableByUser, "TableMainWizard_{InternalName}")]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Standard, ControlVisibilityType_Enum.CustomizableByUser, "SELDAZOWizardStepsUC_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.CustomizableByUser, "StepComponent_{InternalName}")]
	[ControlDef("Description", ControlType_Enum.Standard, ControlVisibilityType_Enum.CustomizableByUser, "Description_{InternalName}")]	
	
	
	[MethodDef("Previous", MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.CustomizableByUser, "'Previous({InternalName})'")]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CustomizableByUser, "'LoadStep({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_LoadStep({InternalName})'")]		
	[MethodDef("Finish", MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.CustomizableByUser, "'Finish({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.CustomizableByUser, "'Next({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CustomizableByUser, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.CustomizableByUser, "'Cancel({InternalName})'")]
	[MethodDef("FinishSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CustomizableByUser, "'FinishSub({InternalName})'")]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CustomizableByUser, "'DoPrevious({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CustomizableByUser, "'DoNext({InternalName})'")]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CustomizableByUser, "'GoToStep({InternalName})'")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.CustomizableByUser, "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_WizardNext'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_AfterComplete({InternalName})'")]	
	
	[VariableDef("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}")]

	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
	{
		// Emits a Do Case over the WizardStep variable with one case per step child, plus a final
		// case for the completed wizard, and then calls the user load hook.
		[BaseDesignerNodeMethodImplementerAttribute("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sbRetur = new StringBuilder();
			string nextButton = (string)GetControlName("Next");
			string previousButton = (string)GetControlName("Previous");
			string finishButton = (string)GetControlName("Finish");
			bool bHasCancelAction = HasCancelAction();
			string cancelButton = string.Empty;
			if (bHasCancelAction)
			{
				cancelButton = (string)GetControlName("Cancel");
			}
			// This is an expression string, not a value: each step panel is created with the
			// wizard SDT serialized to JSON at run time.
			string WizardSDT_IS = GetVariableName("WizardSDT") + ".ToJson()";
			// These defaults suit a middle step; the cases below override them for the first step,
			// the last step and the completed state.
			sbRetur.Append(nextButton + ".Visible = True");
			sbRetur.Append(previousButton + ".Visible = True");
			sbRetur.Append(finishButton + ".Visible = False");
			// IsFinish is cleared here and set again only by the last step's case, which is the
			// flag the global Next event reads to choose between advancing and finishing.
			sbRetur.Append("&" + GetVariableName("IsFinish") + " = False");
			if (bHasCancelAction)
			{
				sbRetur.Append(cancelButton + ".Visible = True");
			}
			sbRetur.Append("Do Case");
			WizardStepsNode wizardSteps = base.GetChildByType<WizardStepsNode>();
			// Case values follow the order of the step children from 1, so with three steps the
			// cases are 1, 2 and 3, and case 4 is the completion case.
			int iCurrentStep = 1;
			// lastStep is the number of step children and decides which case gets the Finish
			// button; with a single step, case 1 is both first and last, so Previous and Next are
			// hidden and Finish is shown.
			int lastStep = System.Linq.Enumerable.Count<WizardStepNode>(wizardSteps.GetChildrenByType<WizardStepNode>());
			if (wizardSteps != null)
			{
				foreach (WizardStepNode step in wizardSteps.GetChildrenByType<WizardStepNode>())
				{
					sbRetur.Append(String.Format("Case &{0} = {1}", GetVariableName("WizardStep"), iCurrentStep));
					sbRetur.Append(String.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), GetResourceIdentificationString(GenerateFullResourceClassName(step.StepPanel, this.KBObject.Model)), WizardSDT_IS));
					if (iCurrentStep == 1)
					{
						sbRetur.Append(previousButton + ".Visible = False");
					}
					if (iCurrentStep == lastStep)
					{
						sbRetur.Append(nextButton + ".Visible = False");
						sbRetur.Append(finishButton + ".Visible = True");
						sbRetur.Append("&" + GetVariableName("IsFinish") + " = True");
					}
					iCurrentStep++;
				}
				// After the loop, iCurrentStep equals the step count plus one, the same value
				// FinishSub assigns before loading.
				sbRetur.Append(String.Format("Case &{0} = {1}", GetVariableName("WizardStep"), iCurrentStep));
				// The after-complete panel is loaded only when it is set and its resource class
				// name resolves; otherwise this case only changes visibility and the completed
				// flag.
				if (AfterCompletePanel != null && GenerateFullResourceClassName(AfterCompletePanel, this.KBObject.Model) != null)
				{
					sbRetur.Append(String.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), GetResourceIdentificationString(GenerateFullResourceClassName(AfterCompletePanel, this.KBObject.Model)), WizardSDT_IS));
				}
				if (bHasCancelAction)
				{
					sbRetur.Append(cancelButton + ".Visible = False");
				}
				sbRetur.Append(nextButton + ".Visible = False");
				sbRetur.Append(previousButton + ".Visible = False");
				// Marks the steps user control as completed and then runs the user's
				// after-complete hook, so that hook runs whenever the completion case is loaded.
				sbRetur.Append(GetControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				sbRetur.Append("Do " + GetMethodName("UserAfterCompleteSub"));
				sbRetur.Append("EndCase");
			}
			// This call sits outside the case block, so the user hook runs after every load,
			// including the completion case.
			sbRetur.Append("Do " + GetMethodName("UserLoadStep"));
			return sbRetur.ToString();
		}

		// Emits code that sets IsValidWizard to True and runs the user's before-complete hook,
		// which may clear it. Only while the flag is still true does the code move to the
		// completion step and load it.
		[BaseDesignerNodeMethodImplementerAttribute("FinishSub")]
		public string GenerateFinishSubroutine()
		{
			StringBuilder sbRetur = new StringBuilder();
			string wizardStep = (string)GetVariableName("WizardStep");
			sbRetur.Append("&" + GetVariableName("IsValidWizard") + " = True");
			sbRetur.Append("Do " + GetMethodName("UserBeforeCompleteWizard"));
			sbRetur.Append("If &" + GetVariableName("IsValidWizard"));
			WizardStepsNode wizardSteps = base.GetChildByType<WizardStepsNode>();
			if (wizardSteps != null)
			{
				int totalSteps = System.Linq.Enumerable.Count<WizardStepNode>(wizardSteps.GetChildrenByType<WizardStepNode>());
				// The completion step is the step count plus one; for three steps it is 4, which
				// matches the extra case that GenerateLoadStepSub emits after the last step.
				sbRetur.Append(String.Format("&{0} = {1}", wizardStep, (totalSteps + 1)));
			}
			// This is appended before EndIf, so the generated load runs only when validation
			// passed.
			LoadStepMethodToCall(sbRetur, true);
			sbRetur.Append("EndIf");
			return sbRetur.ToString();
		}

		// Emits the global Next event. When IsFinish is set it completes the wizard, possibly
		// after a confirmation; otherwise it advances one step and reloads. The whole body sits
		// between the form node's begin and end event code.
		[BaseDesignerNodeMethodImplementerAttribute("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder sbRetur = new StringBuilder();
			string wizardStep = (string)GetVariableName("WizardStep");
			string isFinish = (string)GetVariableName("IsFinish");
			// The SDT loading code is appended before the event wrapper opens.
			LoadSDTCode(sbRetur);
			WebFormNode webFormNode = FindDescendant(this.KBObject) as WebFormNode;
			webFormNode.BeginEventCode(sbRetur);
			sbRetur.Append("If &" + isFinish);
			// With conditional confirmation, the form's RequiredConfirm subroutine decides at run
			// time whether to ask. If it does, FinishSub's name is stored as a string in
			// ConfirmationSubId and the confirm dialog is shown instead of finishing at once. If
			// not, FinishSub runs directly.
			if (Confirm == PropertyDefinitions.ConfirmTypeEnum.Conditional)
			{
				WebFormNode wNode0 = FindDescendant(this.KBObject) as WebFormNode;
				sbRetur.Append(String.Format("&{0} = {1}", wNode0.GetVariableName("ConfirmMessage"), ConfirmMessage));
				sbRetur.Append("Do " + GetMethodName("RequiredConfirm"));
				sbRetur.Append("If &" + wNode0.GetVariableName("ConfirmationRequired") + " = True");
				sbRetur.Append(string.Concat(new string[] { "&", (string)wNode0.GetVariableName("ConfirmationSubId"), " = !\"", (string)GetMethodName("FinishSub"), "\"" }));
				sbRetur.Append(wNode0.GetControlName("ConditionalConfirmDialog") + ".ConfirmMessage = &" + wNode0.GetVariableName("ConfirmMessage"));
				sbRetur.Append(wNode0.GetControlName("ConditionalConfirmDialog") + ".Visible = True");
				sbRetur.Append("Else");
				sbRetur.Append("Do " + GetMethodName("FinishSub"));
				sbRetur.Append("EndIf");
			}
			else
			{
				sbRetur.Append("Do " + GetMethodName("FinishSub"));
			}
			sbRetur.Append("Else");
			// The increment happens before the load, so the step loaded is the next one. IsFinish
			// is then cleared, and LoadStep sets it again if the new step is the last.
			sbRetur.Append("&" + wizardStep + " = &" + wizardStep + " + 1");
			sbRetur.Append("&" + isFinish + " = False");
			LoadStepMethodToCall(sbRetur, true);
			// The user's Next hook runs only on this advancing branch, never when the wizard
			// finishes.
			sbRetur.Append("Do " + GetMethodName("U_GlobalWizardNext"));
			sbRetur.Append("EndIf");
			webFormNode.EndEventCode(sbRetur);
			return sbRetur.ToString();
		}

		// The generated body is a single GeneXus comment line, so the Do call emitted in the Next
		// event runs no statements.
		[BaseDesignerNodeMethodImplementerAttribute("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			String retur_string = "// This method is executed after the Next action is performed in the wizard.";
			return retur_string;
		}

		// Like the Next hook, this body is only a comment. It is the target of the Do call that
		// GenerateLoadStepSub appends after its case block.
		[BaseDesignerNodeMethodImplementerAttribute("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			String retur_string = "// This method is executed after a new step is loaded";
			return retur_string;
		}

	}
}
