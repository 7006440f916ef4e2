/*
 * Generates the wizard's navigation logic as source text for a web panel. Each method carries the
 * name of one MethodDef entry and returns the generated code for that entry. The load-step
 * subroutine switches on the step variable to create that step's component and set button
 * visibility. It also keeps one extra case, one past the last step, for completion. The global
 * Next event either moves the step variable forward by one or, on the last step, runs the user
 * validation hook and jumps to that completion case. Both count the WizardStepNode children under
 * the WizardStepsNode child, so they agree on where the completion case is.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using System.Linq;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Categories;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Collections;
using Artech.Architecture.Common.Objects.Properties;
using System.Collections.ObjectModel;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Helpers;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name templates contain {InternalName}, so the subroutines, controls and variables of one
	// wizard node get names distinct from those of a node with another internal name. The methods
	// below pass these first arguments, such as "WizardStep" or "UserLoadStep", to
	// TranslateMetaPropertyCodeValue and CallTo, so the keys must stay in agreement.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("LoadStep", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("GoToStep", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("DoPrevious", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]


	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Collection, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Collection, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.NonContainer, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}", true)]


	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]


	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, ICardComponent, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator
	{
		// Emits the LoadStep body in three parts. First come the defaults: Next and Previous
		// shown, Finish hidden, IsFinish False, and Cancel shown when a cancel action exists. Then
		// a Do Case on the step variable, whose branches override those defaults. Last, a call to
		// the user hook. With three steps, case 1 hides Previous, case 3 hides Next and shows
		// Finish, and case 4 is the completion case. With no WizardStepsNode child, only the
		// defaults and the user call are emitted.
		[BaseDesignerNodeMethodImplementerAttribute("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder LoadStepSource = new StringBuilder();
			string NextButton = string.Empty, PreviousButton = string.Empty, FinishButton = string.Empty;
            string CancelButton = string.Empty;
			bool isCancel = false;
			string wizardSDT = string.Empty;
			WizardStepsNode steps = null;

			// These are control names and are written bare, while variables such as IsFinish get a
			// leading & in the generated text.
			NextButton = TranslateMetaPropertyCodeValue("Next");
			PreviousButton = TranslateMetaPropertyCodeValue("Previous");
			FinishButton = TranslateMetaPropertyCodeValue("Finish");

			isCancel = HasCancelAction();
			if(isCancel)
			{
				CancelButton = TranslateMetaPropertyCodeValue("Cancel");
			}

			// Used as the argument of every component Create below, so each step panel and the
			// completion panel receive the wizard data serialized with ToJson.
			wizardSDT = TranslateMetaPropertyCodeValue("WizardSDT") + ".ToJson()";

			LoadStepSource.AppendLine(NextButton + ".Visible = True");
			LoadStepSource.AppendLine(PreviousButton + ".Visible = True");
			LoadStepSource.AppendLine(FinishButton + ".Visible = False");
			LoadStepSource.AppendLine("&" + TranslateMetaPropertyCodeValue("IsFinish") + " = False");
			if (isCancel)
			{
				LoadStepSource.AppendLine(CancelButton + ".Visible = True");
			}

			steps = GetChildByType<WizardStepsNode>();
			int stepNumber = 1;
			// Counted before the loop so the loop can recognize the last step. With a single step,
			// the same case hides both Previous and Next and shows Finish.
			int stepCount = steps != null ? steps.GetChildrenByType<WizardStepNode>().Count() : 0;
			if (steps != null)
			{
				LoadStepSource.AppendLine("Do Case");
				foreach (WizardStepNode step in steps.GetChildrenByType<WizardStepNode>())
				{
					LoadStepSource.AppendLine(String.Format("Case &{0} = {1}", TranslateMetaPropertyCodeValue("WizardStep"), stepNumber));
					// The step's panel is resolved through the model, and its object name becomes
					// the component created for this case.
					LoadStepSource.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", TranslateMetaPropertyCodeValue("WizardStepComponent"), step.Panel.GetObject(Instance.Model).Name, wizardSDT));
					if (stepNumber == 1)
					{
						LoadStepSource.AppendLine(PreviousButton + ".Visible = False");
					}
					if (stepNumber == stepCount)
					{
						LoadStepSource.AppendLine(NextButton + ".Visible = False");
						LoadStepSource.AppendLine(FinishButton + ".Visible = True");
						LoadStepSource.AppendLine("&" + TranslateMetaPropertyCodeValue("IsFinish") + " = True");
					}

					stepNumber++;
				}

				// After the loop, stepNumber equals stepCount + 1, the value GlobalWizardNext
				// assigns after a valid finish. If the two numbers drifted apart, the completion
				// case would never match.
				LoadStepSource.AppendLine(String.Format("Case &{0} = {1}", TranslateMetaPropertyCodeValue("WizardStep"), stepNumber));
				// The completion panel is optional. Without it, this case still hides the
				// navigation buttons and marks the steps control as completed.
				if (AfterCompletePanel != null && AfterCompletePanel.GetObject(Instance.Model) != null)
				{
					LoadStepSource.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", TranslateMetaPropertyCodeValue("WizardStepComponent"), AfterCompletePanel.GetObject(Instance.Model).Name, wizardSDT));
				}
				if (isCancel)
				{
					LoadStepSource.AppendLine(CancelButton + ".Visible = False");
				}
				LoadStepSource.AppendLine(NextButton + ".Visible = False");
				LoadStepSource.AppendLine(PreviousButton + ".Visible = False");
				LoadStepSource.AppendLine(TranslateMetaPropertyCodeValue("K2BWizardStepsUC") + ".WizardCompleted = True");
				// The after-complete hook runs only inside the completion case, and before
				// UserLoadStep.
				LoadStepSource.AppendLine("Do " + CallTo("UserAfterCompleteSub"));
				LoadStepSource.AppendLine("EndCase");
			}

			// Emitted outside the Do Case, so it runs after every load: for normal steps, for the
			// completion case and when no case matched.
			LoadStepSource.AppendLine("Do " + CallTo("UserLoadStep"));
			return LoadStepSource.ToString();
		}
		
		
	// Default body for the public hook called at the end of every LoadStep. Only a comment is
	// emitted, so the generated subroutine does nothing until the user fills it in.
	[BaseDesignerNodeMethodImplementerAttribute("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}
		
		// Emits the global Next event. When IsFinish is True, it presets IsValid to True and calls
		// the before-complete hook. Only if the hook left IsValid True does it set the step to the
		// step count plus one and reload, which selects LoadStep's completion case. Otherwise it
		// increments the step, clears IsFinish, reloads and then calls the user Next hook. That
		// hook is not called on the finishing path.
		[BaseDesignerNodeMethodImplementerAttribute("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{

			StringBuilder GlobalWizardNext = new StringBuilder();

			string WizardStepVariable = string.Empty;
			string IsFinishVariable = string.Empty;
			string IsValidWizardVariable = string.Empty;
			WizardStepsNode steps = null;

			WizardStepVariable = TranslateMetaPropertyCodeValue("WizardStep");
			IsFinishVariable = TranslateMetaPropertyCodeValue("IsFinish");
			IsValidWizardVariable = TranslateMetaPropertyCodeValue("IsValidWizard");
			// The builder is handed to LoadSDTCode before any event logic is appended, so whatever
			// it adds comes ahead of the branch below.
			LoadSDTCode(GlobalWizardNext);
			WebFormNode wf = Instance.TopNode as WebFormNode;
			// This call and ResetNodeParentMainInstance at the end enclose the whole event on the
			// top web form node, and they must stay paired.
			wf.SetNodeParentMainInstance(GlobalWizardNext);
			GlobalWizardNext.AppendLine("If &" + IsFinishVariable);
			// Preset to True so the before-complete hook only needs to set it False to stop
			// completion.
			GlobalWizardNext.AppendLine("&" + IsValidWizardVariable + " = True");
			GlobalWizardNext.AppendLine("Do " + CallTo("UserBeforeCompleteWizard"));
			GlobalWizardNext.AppendLine("If &" + IsValidWizardVariable);
			steps = GetChildByType<WizardStepsNode>();
			if (steps != null)
			{
				// Uses the same count as LoadStep's stepCount, so this value lands on the
				// completion case. With no steps node, the step variable is left unchanged on this
				// path.
				GlobalWizardNext.AppendLine(String.Format("&{0} = {1}", WizardStepVariable, steps.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(GlobalWizardNext, true);
			GlobalWizardNext.AppendLine("EndIf");
			GlobalWizardNext.AppendLine("Else");
			// Advances one step; with three steps, moving from step 2 gives 3, and LoadStep's case
			// 3 then shows Finish.
			GlobalWizardNext.AppendLine("&" + WizardStepVariable + "=  &" + WizardStepVariable + " + 1");
			// Cleared before reloading; LoadStep sets it to True again when the new step is the
			// last one.
			GlobalWizardNext.AppendLine("&" + IsFinishVariable + " = False");
			LoadStepMethodToCall(GlobalWizardNext, true);
			GlobalWizardNext.AppendLine("Do " + CallTo("U_GlobalWizardNext"));
			GlobalWizardNext.AppendLine("EndIf");
			wf.ResetNodeParentMainInstance(GlobalWizardNext);

			return GlobalWizardNext.ToString();
		}
		
		// Default body for the user hook that GlobalWizardNext calls after a non-final Next has
		// reloaded the step.
		[BaseDesignerNodeMethodImplementerAttribute("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		// Default body for the before-complete hook. The emitted text tells the user to set the
		// IsValidWizard variable to False, and GlobalWizardNext tests that variable right after
		// calling this hook.
		[BaseDesignerNodeMethodImplementerAttribute("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder UserFinishSource = new StringBuilder();
			UserFinishSource.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			UserFinishSource.AppendLine("// Validations can be performed in this method. Set the &" + TranslateMetaPropertyCodeValue("IsValidWizard") + " variable to False if the wizard data is invalid");

			return UserFinishSource.ToString();
		}

		// The generated DoNext subroutine is a single call that raises a global event; it does not
		// change the step variable itself.
		[BaseDesignerNodeMethodImplementerAttribute("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}
	}
}
