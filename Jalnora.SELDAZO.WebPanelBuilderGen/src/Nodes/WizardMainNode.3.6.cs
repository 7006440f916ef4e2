/*
 * Generates the wizard's navigation events and subroutines as code text, one string for each
 * method tagged with an implementer attribute whose key matches a MethodDef on the class. Each
 * generator gets generated names through the node's indexer, using keys declared in the
 * VariableDef and MethodDef attributes, so the step variable, finish flag and subroutine names
 * match across the pieces. Moving forward, moving back, jumping and finishing all change the step
 * variable and then emit the step-loading code. Finishing runs the user's validation hook before
 * it commits.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Artech.Genexus.Common.Objects;
	using System;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using System.Text;
	using System.Linq;
	using Artech.Genexus.Common.UDM;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.Expressions;
	using Artech.Udm.Framework.References;
	using Artech.Udm.Framework.Expressions.Functions;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

	// Every declared control, variable and method name embeds {InternalName}, so two wizard nodes
	// with different internal names get different generated names on the same form.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("Finish", ControlType_Enum.Action, ControlVisibilityType_Enum.IntoWizardStep, "Finish_{InternalName}")]
	[ControlDef("Next", ControlType_Enum.Action, ControlVisibilityType_Enum.IntoWizardStep, "Next_{InternalName}")]
	[ControlDef("Previous", ControlType_Enum.Action, ControlVisibilityType_Enum.IntoWizardStep, "Previous_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.Action, ControlVisibilityType_Enum.IntoWizardStep, "Cancel_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.Action, ControlVisibilityType_Enum.IntoWizardStep, "StepComponent_{InternalName}")]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Action, ControlVisibilityType_Enum.IntoWizardStep, "K2BWizardStepsUC_{InternalName}")]
	[ControlDef("Description", ControlType_Enum.Action, ControlVisibilityType_Enum.IntoWizardStep, "Description_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Structure, ControlVisibilityType_Enum.IntoWizardStep, "ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDef("TableMainWizard", ControlType_Enum.Structure, ControlVisibilityType_Enum.IntoWizardStep, "TableMainWizard_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.IntoWizardStep, "IsFinish_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.IntoWizardStep, "IsValid_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.IntoWizardStep, "Index_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.IntoWizardStep, "StepNumber_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.IntoWizardStep, "Steps_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.IntoWizardStep, "Step_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.IntoWizardStep, "WizardData_{InternalName}")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.IntoWizardStep, "IncreaseStep_{InternalName}")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.IntoWizardStep, "WizardSDT_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.IntoWizardStep, "IsWizardStepAvailable_{InternalName}")]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IntoWizardStep, "'LoadStep({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.IntoWizardStep, "'Next({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.IntoWizardStep, "'Previous({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.IntoWizardStep, "'Finish({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.IntoWizardStep, "'Cancel({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IntoWizardStep, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("FinishSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IntoWizardStep, "'FinishSub({InternalName})'")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AllModules, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AllModules, "'U_AfterComplete({InternalName})'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AllModules, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AllModules, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IntoWizardStep, "'GoToStep({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IntoWizardStep, "'DoNext({InternalName})'")]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.IntoWizardStep, "'DoPrevious({InternalName})'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.IntoWizardStep, "GlobalEvents.K2B_WizardNext")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AllModules, "'U_WizardNext'")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.AllModules, "'U_InitializeWizardSDT({InternalName})'")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.IntoWizardStep, "WizardStep_{InternalName}")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		/// <summary>
		/// The body is only a comment line, which gives the user hook called at the end of the
		/// non-finish branch of the global Next event an editable placeholder.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			// Builds the handler for the global wizard-next event, which either completes the
			// wizard or advances it one step.
			StringBuilder sb = new StringBuilder();
			string step = (string)this["WizardStep"];
			string isFinish = (string)this["IsFinish"];

			// The generated body sits between the root form's wizard-context load code and the
			// save code emitted at the end, so the step logic is placed after the load and before
			// the save.
			LoadSDTCode(sb);

			WebFormNode webForm = Instance.RootNode as WebFormNode;
			webForm.LoadWizardContextCode(sb);

			// When the finish flag is set, the wizard is completed. Otherwise the Else branch
			// advances one step.
			AppendLine(sb, If("&" + isFinish));

			// In conditional mode, RequiredConfirm runs first. If it sets ConfirmationRequired,
			// the dialog is shown instead of finishing. If not, FinishSub runs directly.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode confirmWebForm = Instance.RootNode as WebFormNode;

				AppendLine(sb, "&" + confirmWebForm["ConfirmMessage"] + " = " + ConfirmMessage);
				AppendLine(sb, Do(this["RequiredConfirm"]));
				AppendLine(sb, If("&" + confirmWebForm["ConfirmationRequired"] + " = True"));
				// Records FinishSub's name in the form's confirmation-sub variable, which ties the
				// pending confirmation to this wizard's finish subroutine.
				AppendLine(sb, "&" + (string)confirmWebForm["ConfirmationSubId"] + " = !\"" + (string)this["FinishSub"] + "\"");
				AppendLine(sb, confirmWebForm.GetControlName("ConditionalConfirmDialog") + ".ConfirmMessage = &" + confirmWebForm["ConfirmMessage"]);
				AppendLine(sb, confirmWebForm.GetControlName("ConditionalConfirmDialog") + ".Visible = True");

				AppendLine(sb, Else);

				AppendLine(sb, Do(this["FinishSub"]));

				AppendLine(sb, EndIf);
			}
			else
			{
				AppendLine(sb, Do(this["FinishSub"]));
			}

			AppendLine(sb, Else);

			// For example, step 2 becomes 3. The finish flag is cleared, the next step is loaded,
			// and only then does the user's U_GlobalWizardNext hook run.
			AppendLine(sb, "&" + step + " = &" + step + " + 1");
			AppendLine(sb, "&" + isFinish + " = False");

			LoadStepMethodToCall(sb, loadNextStep: true);

			AppendLine(sb, Do(this["U_GlobalWizardNext"]));

			AppendLine(sb, EndIf);

			webForm.SaveWizardContextCode(sb);

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			// Handles three cases. A target above the current step goes through DoNext, a target
			// below it is assigned and loaded, and an equal target emits nothing that runs. For
			// example, with step 3 and StepNumber 1, the step becomes 1 and is reloaded.
			StringBuilder stringBuilder = new StringBuilder();
			string step = (string)this["WizardStep"];
			string stepNumber = (string)this["StepNumber"];

			AppendLine(stringBuilder, If("&" + stepNumber + " > &" + step));
			AppendLine(stringBuilder, Do(this["DoNext"]));
			AppendLine(stringBuilder, Else);

			AppendLine(stringBuilder, If("&" + stepNumber + " < &" + step));
			// Backward jumps assign the target directly and load with loadNextStep false. Forward
			// jumps never assign the step here.
			AppendLine(stringBuilder, "&" + step + " = &" + stepNumber);

			LoadStepMethodToCall(stringBuilder, loadNextStep: false);

			AppendLine(stringBuilder, EndIf);
			AppendLine(stringBuilder, EndIf);

			return stringBuilder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			// Emits one call to K2B_WizardConfirm on the steps user control. The step variable is
			// left untouched.
			return string.Format("{0}.K2B_WizardConfirm()", K2BWizardStepsUC.Name);
		}

		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			string step;
			step = (string)this["WizardStep"];

			// Step 1 is the lower bound. At step 1 the generated code does nothing, and at step 3
			// it moves to 2 and reloads that step.
			AppendLine(sb, If("&" + step + " > 1"));
			AppendLine(sb, " &" + step + " =  &" + step + " - 1");
			LoadStepMethodToCall(sb, loadNextStep: false);
			AppendLine(sb, EndIf);

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("FinishSub")]
		public string GenerateFinishSubroutine()
		{
			// Completes the wizard only if the user's before-complete hook leaves the valid flag
			// True.
			StringBuilder sb = new StringBuilder();
			string step;

			step = (string)this["WizardStep"];

			// The flag is reset to True before the hook, so the hook only has to set it False to
			// block completion.
			AppendLine(sb, "&" + this["IsValidWizard"] + " = True");
			AppendLine(sb, Do(this["UserBeforeCompleteWizard"]));
			AppendLine(sb, If("&" + this["IsValidWizard"]));

			WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
			// The step is set one past the last step. With four WizardStepNode children it becomes
			// 5. If there is no steps node, no assignment is emitted, but the load code still is.
			if (stepsNode != null)
				AppendLine(sb, string.Format("&{0} = {1}", step, stepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));

			// The load is emitted inside the If block, so an invalid wizard stays on its current
			// step.
			LoadStepMethodToCall(sb, loadNextStep: true);

			AppendLine(sb, EndIf);

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			// Returns only comment lines as the default body of the user's before-complete hook,
			// and names the valid-flag variable the hook is expected to set.
			StringBuilder sb = new StringBuilder();

			AppendLine(sb, "// Use this subrutine to execute custom code before the wizard is completed");
			AppendLine(sb, "// Validations can be performed in this method. Set the &" + this["IsValidWizard"] + " variable to False if the wizard data is invalid");

			return sb.ToString();
		}
	}
}
