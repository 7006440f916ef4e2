/*
 * Generates the source bodies of a wizard web panel's subroutines and events as plain text. Each
 * method tagged with BaseDesignerNodeMethodImplementerAttribute returns the body for the element
 * with the same key, built line by line in a StringBuilder. Variable names inside the emitted text
 * come from GetFullDefaultValue and subroutine names from GetEvent, so the output refers to the
 * elements the class attributes declare. The Previous event calls DoPrevious, and GoToStep either
 * calls DoNext or moves back directly. With conditional steps, LoadConditionalStepControler and
 * CheckConditionsInSteps set the Available flag of items in the Steps collection and move
 * WizardStep until they reach an available step.
 */
using System;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Architecture.Common.Definitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef registers a key (the first argument) with a name
	// template containing {InternalName}. The methods below pass these keys to GetFullDefaultValue
	// and GetEvent; for example, "WizardStep" pairs with the template "WizardStep_{InternalName}".
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Global, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Global, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Global, "Index_{InternalName}", true)]
	[MethodDef("GoToStep", MethodType_Enum.Special, MethodVisibilityType_Enum.Global, "'GoToStep({InternalName})'", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Global, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Global, "WizardData_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Global, "IsValid_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "TextBlock_Title_{InternalName}.Click", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Special, ControlVisibilityType_Enum.Global, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "TextBlock_Title_{InternalName}", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Special, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Special, MethodVisibilityType_Enum.Global, "'ToggleCollapsibleSection({InternalName})'", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Global, "IsWizardStepAvailable_{InternalName}", true)]
	[MethodDef("LoadStep", MethodType_Enum.Special, MethodVisibilityType_Enum.Global, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Special, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Special, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Special, MethodVisibilityType_Enum.Global, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Special, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Global, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Global, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Global, "IsFinish_{InternalName}", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Special, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Special, MethodVisibilityType_Enum.Global, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Special, MethodVisibilityType_Enum.Global, "'DoPrevious({InternalName})'", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Global, "Steps_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "StepComponent_{InternalName}", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'Previous({InternalName})'", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'Next({InternalName})'", true)]
	[ControlDef("Previous", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "Previous_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "Cancel_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "Next_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "TitleCell_Title_{InternalName}", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "CollapsibleImage_{InternalName}.Click", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Special, ControlVisibilityType_Enum.Global, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Event, ControlVisibilityType_Enum.Global, "TitleContainerTable_{InternalName}", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	public class WizardMainNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Emits a guarded decrement, so the generated code never moves below step 1. With
		// WizardStep at 3, it becomes 2 and the step is reloaded; at 1, nothing happens.
		[BaseDesignerNodeMethodImplementerAttribute("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			// GetFullDefaultValue is cast to string because its result is concatenated into the
			// generated text.
			string wizardStepAtt = (string)GetFullDefaultValue("WizardStep");

			// If &WizardStep > 1
			sb.AppendLine(string.Concat("If &", wizardStepAtt, " > 1"));
			// &WizardStep = &WizardStep - 1
			sb.AppendLine(string.Concat(" &", wizardStepAtt, " =  &", wizardStepAtt, " - 1"));
			// The step-load call sits inside the If, so no reload is generated when the step did
			// not change.
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		// Forward jumps go through DoNext instead of assigning the step, so they follow whatever
		// DoNext does. Backward jumps assign StepNumber and reload directly. For example,
		// StepNumber 5 with WizardStep 2 runs DoNext, while StepNumber 1 with WizardStep 3 sets
		// WizardStep to 1.
		[BaseDesignerNodeMethodImplementerAttribute("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStepAtt = (string)GetFullDefaultValue("WizardStep");
			string stepNumberAtt = (string)GetFullDefaultValue("StepNumber");

			// If &W_StepNumber > &WizardStep
			sb.AppendLine(String.Concat("If &", stepNumberAtt, " > &", wizardStepAtt));

			// Do DoNext
			sb.AppendLine(String.Concat("Do ", GetEvent("DoNext")));
			// Else
			sb.AppendLine("Else");
			// The nested If inside Else means an equal step number emits no reload. The two EndIf
			// lines close the inner and then the outer If.
			sb.AppendLine(String.Concat("If &", stepNumberAtt, " < &", wizardStepAtt));
			// &W_WizardStep = &W_StepNumber
			sb.AppendLine(String.Concat("&", wizardStepAtt, " = &", stepNumberAtt));
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		#region Wizard conditional steps

		/// <summary>
		/// Generates the body of the 'LoadConditionalStepController' subroutine
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			// Returns null when ShouldContainConditionalStep is false. Otherwise the output first
			// marks steps available, then evaluates step conditions, then moves WizardStep until
			// the flag holds True, and finally calls LoadStep.
			StringBuilder sb = new StringBuilder();
			// This is the 1-based position of a step among the WizardStepsNode children, matching
			// the item positions in Steps.
			int index = 0;

			if (ShouldContainConditionalStep())
			{
				// If not &IncreaseStep
				sb.AppendLine(String.Concat("If not &", GetFullDefaultValue("IncreaseStep")));
				// AuxIndex starts at 0 and is incremented before the comparison, so the first item
				// counts as 1, like WizardStep. Going back with WizardStep 2 and four steps, items
				// 3 and 4 are set to Available = True.
				sb.AppendLine(String.Concat("&", GetFullDefaultValue("AuxIndex"), " = 0"));
				// For &Step in &Steps
				sb.AppendLine(String.Concat("For &", GetFullDefaultValue("Step"), " in &", GetFullDefaultValue("Steps")));
				// &AuxIndex += 1
				sb.AppendLine(String.Concat("&", GetFullDefaultValue("AuxIndex"), " += 1"));
				// If &AuxIndex > &WizardStep
				sb.AppendLine(String.Concat("If &", GetFullDefaultValue("AuxIndex"), " > &", GetFullDefaultValue("WizardStep")));
				sb.AppendLine(String.Concat("&", GetFullDefaultValue("Step"), ".Available = True"));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");

				foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					// The counter is incremented before the skip checks, so skipped steps still
					// use up a position and later indexes stay aligned with Steps.
					index++;

					if (!HasStepCondition(wizardStep))
						continue;

					// Only steps whose CheckCondition is Always are evaluated here for every
					// position. Other conditional steps are evaluated only when current, through
					// CheckConditionsInSteps.
					if (wizardStep.CheckCondition != WizardStepNode.StepCheckConditionEnum.Always)
						continue;

					// The flag is reset to True before each IsStepAvailable call, so a step whose
					// subroutine leaves it unchanged is recorded as available.
					sb.AppendLine(String.Concat("&", GetFullDefaultValue("IsWizardStepAvailable"), " = True"));
					// The index is passed as a literal number, giving for example Steps.Item(3).
					DisableStepCode(sb, wizardStep, index.ToString());
				}
				// Evaluates the condition of the current step before the loop tests the flag.
				sb.AppendLine(String.Concat("Do ", GetEvent("CheckConditionsInSteps")));

				// Do while not &IsWizardStepAvailable
				sb.AppendLine(String.Concat("Do While not &", GetFullDefaultValue("IsWizardStepAvailable")));
				// IncreaseStep chooses the direction. Going back, the decrement stops at 1 and the
				// condition is checked again.
				sb.AppendLine(String.Concat("If &", GetFullDefaultValue("IncreaseStep")));
				sb.AppendLine(String.Concat("&", GetFullDefaultValue("WizardStep"), " +=1"));
				sb.AppendLine("Else");
				sb.AppendLine(String.Concat("If &", GetFullDefaultValue("WizardStep"), " > 1"));
				sb.AppendLine(String.Concat("&", GetFullDefaultValue("WizardStep"), " -=1"));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
				sb.AppendLine(String.Concat("Do ", GetEvent("CheckConditionsInSteps")));
				sb.AppendLine("EndDo");
				// LoadStep runs only after the loop ends, that is, once the flag is True.
				sb.AppendLine(String.Concat("Do ", GetEvent("LoadStep")));
				return sb.ToString();
			}
			else
				return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			// Returns null when ShouldContainConditionalStep is false. Otherwise it emits one Case
			// per conditional step, keyed by its 1-based position.
			StringBuilder sb = new StringBuilder();
			int index = 0;

			if (ShouldContainConditionalStep())
			{
				// The preset True means a WizardStep value with no matching Case counts as
				// available. With steps 1 and 3 conditional, WizardStep 2 leaves the flag True.
				sb.AppendLine(String.Concat("&", GetFullDefaultValue("IsWizardStepAvailable")," = True"));

				sb.AppendLine("Do Case");
				foreach (WizardStepNode step in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					index++;

					if (!HasStepCondition(step))
						continue;

					sb.AppendLine(String.Format("Case &{0} = {1}", GetFullDefaultValue("WizardStep"), index));
					// Here the index is the WizardStep variable reference, not a literal, so the
					// current item is updated.
					DisableStepCode(sb, step, String.Concat("&", GetFullDefaultValue("WizardStep")));
				}
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns the code for deactivating a step.
		/// </summary>
		/// <param name="sb">String builder.</param>
		/// <param name="wizardStep">Wizard step in which the code is enclosed.</param>
		/// <param name="indexCode">Index code.</param>
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			// Calls the step node's own IsStepAvailable subroutine, obtained through the step's
			// GetEvent. It then copies the shared flag into the Steps item, whether the flag is
			// True or False. indexCode is inserted verbatim.
			sb.AppendLine(String.Concat("Do ", wizardStep.GetEvent("IsStepAvailable")));
			sb.AppendLine(String.Concat("&", GetFullDefaultValue("Steps"), ".Item(", indexCode, ").Available = &", GetFullDefaultValue("IsWizardStepAvailable")));
		}
		#endregion

		#region Abstract Web Panel methods

		/// <summary>
		/// Generates the code of the 'UserAfterCompleteSub' subroutine.
		/// Executed after a wizard is completed.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			// The body is a single generated-language comment line, so the subroutine contains no
			// statements.
			return "// This method is excecuted after the wizard is completed.";
		}
		#endregion

		public void LoadSDTCode(StringBuilder sb)
		{
			// Appends to the caller's builder a FromJson call that fills the WizardSDT variable
			// from the WizardData variable.
			sb.AppendLine(string.Concat("&", GetFullDefaultValue("WizardSDT"), ".FromJson(&", GetFullDefaultValue("WizardData"), ")"));
		}

        [BaseDesignerNodeMethodImplementerAttribute("Cancel")]
        public string GenerateCancelEvent()
        {
			// Returns null when HasCancelAction is false. Otherwise the event body is a single
			// return statement.
			if (HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("return");
				return sb.ToString();
			}
			else
				return null;
        }

        [BaseDesignerNodeMethodImplementerAttribute("Previous")]
        public string GeneratePreviousEvent()
        {
            // The Previous event only calls DoPrevious, so the guard that stops at step 1 is
            // written in one place.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Concat("Do ", this.GetEvent("DoPrevious")));
            return sb.ToString();
        }
    }
}
