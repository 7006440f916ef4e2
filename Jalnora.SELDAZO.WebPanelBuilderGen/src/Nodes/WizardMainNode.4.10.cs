/*
 * Generates the source text for the wizard's navigation subroutines and events, each returned as a
 * multi-line string built with StringBuilder. The variable, control and routine names written into
 * the text are read through GetPropertyValue. The attributes on the class pair those keys with
 * templates that carry {InternalName}. DoPrevious and GoToStep move the current step and then
 * append the step-loading call. The conditional-step generators mark steps as available or not,
 * and then keep shifting the step until an available one is found. Generators whose feature is not
 * configured return null instead of text.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a key used by the generators with a name
	// template. Two wizards on the same panel get distinct names because each template includes
	// {InternalName}.
	[NodeDefinition ("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof (Icons), InternalNameDescription = "Wizard", InternalNameVisible = false)]
	[ControlDef ("Icon", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "Icon_{InternalName}")]
	[ControlDef ("CollapsibleImageContainer", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "CollapsibleImageContainer_{InternalName}")]
	[ControlDef ("CollapsibleImage", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "CollapsibleImage_{InternalName}")]
	[MethodDef ("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "CollapsibleImage_{InternalName}.Click")]
	[ControlDef ("TitleCell", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "TitleCell_Title_{InternalName}")]
	[ControlDef ("TitleContainerTable", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "TitleContainerTable_{InternalName}")]
	[ControlDef ("Previous", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "Previous_{InternalName}")]
	[ControlDef ("Finish", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "Finish_{InternalName}")]
	[ControlDef ("WizardStepComponent", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "StepComponent_{InternalName}")]
	[ControlDef ("Description", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "Description_{InternalName}")]
	[ControlDef ("Cancel", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "Cancel_{InternalName}")]
	[ControlDef ("Next", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "Next_{InternalName}")]
	[MethodDef ("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "TextBlock_Title_{InternalName}.Click")]
	[VariableDef ("WizardSDT", VariableVisibilityType_Enum.UserControl, "WizardSDT_{InternalName}")]
	[VariableDef ("IsValidWizard", VariableVisibilityType_Enum.UserControl, "IsValid_{InternalName}")]
	[ControlDef ("ResponsiveTable_ContainerNode", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDef ("TableMainWizard", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "TableMainWizard_{InternalName}")]
	[VariableDef ("WizardStep", VariableVisibilityType_Enum.UserControl, "WizardStep_{InternalName}")]
	[VariableDef ("StepNumber", VariableVisibilityType_Enum.UserControl, "StepNumber_{InternalName}")]
	[VariableDef ("AuxIndex", VariableVisibilityType_Enum.UserControl, "Index_{InternalName}")]
	[VariableDef ("Step", VariableVisibilityType_Enum.UserControl, "Step_{InternalName}")]
	[VariableDef ("IsWizardStepAvailable", VariableVisibilityType_Enum.UserControl, "IsWizardStepAvailable_{InternalName}")]
	[VariableDef ("IsFinish", VariableVisibilityType_Enum.UserControl, "IsFinish_{InternalName}")]
	[ControlDef ("TitleTextblock", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "TextBlock_Title_{InternalName}")]
	[VariableDef ("IncreaseStep", VariableVisibilityType_Enum.UserControl, "IncreaseStep_{InternalName}")]
	[VariableDef ("WizardData", VariableVisibilityType_Enum.UserControl, "WizardData_{InternalName}")]
	[VariableDef ("Steps", VariableVisibilityType_Enum.UserControl, "Steps_{InternalName}")]
	[ControlDef ("SELDAZOWizardStepsUC", ControlType_Enum.Server, ControlVisibilityType_Enum.UserControl, "SELDAZOWizardStepsUC_{InternalName}")]
	[MethodDef ("LoadStep", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.UserControl, "'LoadStep({InternalName})'")]
	[MethodDef ("UserLoadStep", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Normal, "'U_LoadStep({InternalName})'")]
	[MethodDef ("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDef ("U_GlobalWizardNext", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Normal, "'U_WizardNext'")]
	[MethodDef ("ToggleSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.UserControl, "'ToggleCollapsibleSection({InternalName})'")]
	[MethodDef ("GoToStep", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.UserControl, "'GoToStep({InternalName})'")]
	[MethodDef ("UserAfterCompleteSub", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Normal, "'U_AfterComplete({InternalName})'")]
	[MethodDef ("DoPrevious", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.UserControl, "'DoPrevious({InternalName})'")]
	[MethodDef ("UserBeforeCompleteWizard", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Normal, "'U_BeforeComplete({InternalName})'")]
	[MethodDef ("DoNext", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.UserControl, "'DoNext({InternalName})'")]
	[MethodDef ("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "'Cancel({InternalName})'")]
	[MethodDef ("InitializeWizardSDT", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Normal, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef ("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "'Next({InternalName})'")]
	[MethodDef ("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "'Previous({InternalName})'")]
	[MethodDef ("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.UserControl, "'Finish({InternalName})'")]
	[MethodDef ("LoadConditionalStepControler", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.UserControl, "'LoadConditionalStepController({InternalName})'")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Emits a guarded decrement of the step variable, so the generated code never moves below
		// step 1. For example, step 3 becomes 2 and then reloads, while at step 1 the If fails and
		// nothing runs, not even the load call.
		[BaseDesignerNodeMethodImplementer("DoPrevious"), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			string wizardStep = (string)GetPropertyValue("WizardStep");
			sb.AppendLine("If &" + wizardStep + " > 1");
			sb.AppendLine(" &" + wizardStep + " =  &" + wizardStep + " - 1");
			LoadStepMethodToCall (sb, false);
			sb.AppendLine("EndIf");
			return sb.ToString();
		}
		// Forward jumps are not assigned directly but routed through the DoNext routine, so moving
		// ahead follows the same path as pressing Next. Backward jumps set the step and reload.
		// For example, at step 2, a target of 4 runs DoNext and a target of 1 sets the step to 1.
		// A target equal to the current step matches neither branch and does nothing.
		[BaseDesignerNodeMethodImplementer("GoToStep"), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateGoToStepSub()
		{
			string stepNbr, wizardStep = (string)GetPropertyValue("WizardStep");
			StringBuilder sb;
			sb = new StringBuilder();
			stepNbr = (string)GetPropertyValue("StepNumber");
			sb.AppendLine(string.Format("If &{0} > &{1}", stepNbr, wizardStep));
			sb.AppendLine("Do " + GetPropertyValue("DoNext"));
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If &{0} < &{1}", stepNbr, wizardStep));
			sb.AppendLine(string.Format("&{0} = &{1}", wizardStep, stepNbr));
			LoadStepMethodToCall (sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}
		// Returns null unless ShouldContainConditionalStep reports conditional steps.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler"), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string LoadConditionalStepController()
		{
			if(ShouldContainConditionalStep()){
				StringBuilder sb;
				sb = new StringBuilder();
				// When moving backward, every step after the current one is first marked available
				// again. For example, at step 2 of 4, the 1-based AuxIndex counter gives 3 and 4,
				// so steps 3 and 4 are set to True. Without this, a step hidden during an earlier
				// forward pass would stay hidden.
				sb.AppendLine("If not &" + GetPropertyValue("IncreaseStep"));
				sb.AppendLine("&" + GetPropertyValue("AuxIndex") + " = 0");
				sb.AppendLine(string.Format("For &{0} in &{1}", GetPropertyValue("Step"), GetPropertyValue("Steps")));
				sb.AppendLine("&" + GetPropertyValue("AuxIndex") + " += 1");
				sb.AppendLine(string.Format("If &{0} > &{1}", GetPropertyValue("AuxIndex"), GetPropertyValue("WizardStep")));
				sb.AppendLine("&" + GetPropertyValue("Step") + ".Available = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");
				// The counter advances for every child step, including steps without a condition.
				// The emitted index therefore matches the step's position under WizardStepsNode,
				// which is the same numbering CheckConditionsInSteps uses in its Case labels.
				int i = 0;
				foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					i++;
					if (SetConditionInStep(wizardStep))
					{
						// Only steps whose check mode is Always are re-evaluated here for every
						// load, using their literal position as the index.
						if (wizardStep.ConditionalCheckStep == WizardStepNode.StepCheckConditionEnum.Always)
						{
							// The flag is reset to True before each step's availability routine,
							// so one step's result does not carry into the next step's check.
							sb.AppendLine("&" + GetPropertyValue("IsWizardStepAvailable") + " = True");
							DisableStepCode(sb, wizardStep, i.ToString());
						}
					}
				}
				// The loop keeps moving in the current direction until CheckConditionsInSteps
				// reports an available step. Moving backward, it stops decreasing at step 1. If
				// step 1 is also unavailable while going back, the loop turns forward from step 1.
				sb.AppendLine("Do " + GetPropertyValue("CheckConditionsInSteps"));
				// The loop can only end once CheckConditionsInSteps leaves the flag True for the
				// current step.
				sb.AppendLine("Do While not &" + GetPropertyValue("IsWizardStepAvailable"));
				sb.AppendLine("If &" + GetPropertyValue("IncreaseStep"));
				sb.AppendLine("&" + GetPropertyValue("WizardStep") + " +=1");
				sb.AppendLine("Else");
				sb.AppendLine("If &" + GetPropertyValue("WizardStep") + " > 1");
				sb.AppendLine("&" + GetPropertyValue("WizardStep") + " -=1");
				sb.AppendLine("Else");
				sb.AppendLine("&" + GetPropertyValue("IncreaseStep") + " = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
				sb.AppendLine("Do " + GetPropertyValue("CheckConditionsInSteps"));
				sb.AppendLine("EndDo");
				// The step is loaded only after the loop has settled on an available step.
				sb.AppendLine("Do " + GetPropertyValue("LoadStep"));
				return sb.ToString();
			}
			return null;
		}
		// Returns null unless conditional steps exist. Otherwise it emits a Do Case with one Case
		// per conditional step, keyed by the step's 1-based position.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps"), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string CheckConditionsInStepsSub()
		{
			if(ShouldContainConditionalStep()){
				StringBuilder sb;
				sb = new StringBuilder();
				// The flag starts as True, so a step with no Case, meaning one without a
				// condition, counts as available.
				sb.AppendLine("&" + GetPropertyValue("IsWizardStepAvailable") + " = True");
				sb.AppendLine("Do Case");
				int i = 0;
				foreach (WizardStepNode wizardStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					i++;
					if (SetConditionInStep(wizardStep))
					{
						sb.AppendLine(string.Format("Case &{0} = {1}", GetPropertyValue("WizardStep"), (object) i));
						// In this Case the current step is used as the list index, so the result
						// is written to that step's entry in the Steps collection.
						DisableStepCode(sb, wizardStep, "&" + GetPropertyValue("WizardStep"));
					}
				}
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}
		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub"), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateAfterCompleteSub()
		{
			// Supplies the default body of the user's after-complete subroutine. It is a single
			// comment line in the generated language.
			return "// This method is excecuted after the wizard is completed.";
		}

		// Appends a statement that fills the wizard SDT variable by parsing the JSON held in the
		// wizard data variable.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine("&" + GetPropertyValue("WizardSDT") + ".FromJson(&" + GetPropertyValue("WizardData") + ")");
		}
		// Emits a call to the step's own availability routine and then copies the
		// IsWizardStepAvailable flag into that step's Available field. The generated code
		// therefore expects the routine to leave its result in that flag. The indexCode argument
		// is written as is, so it can be a literal number such as "3" or an expression such as
		// "&WizardStep_...".
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, String indexCode)
		{
			sb.AppendLine("Do " + wizardStep.GetPropertyValue("IsStepAvailable"));
			sb.AppendLine("&" + GetPropertyValue("Steps") + ".Item(" + indexCode + ").Available = &" + GetPropertyValue("IsWizardStepAvailable"));
		}

		// The Cancel event body is the single statement return when HasCancelAction is true.
		// Otherwise the method returns null and no body text is produced.
		[BaseDesignerNodeMethodImplementer("Cancel"), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateCancelEvent()
		{
			StringBuilder sb;
			if(HasCancelAction()){
				sb = new StringBuilder();
				sb.AppendLine("return");
				return sb.ToString();
			}
			return null;
		}
		// The Previous button only delegates to the DoPrevious routine, so the lower-bound check
		// and step reload live in one place.
		[BaseDesignerNodeMethodImplementer("Previous"), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			sb.AppendLine("Do " + GetPropertyValue("DoPrevious"));
			return sb.ToString();
		}
	}
}
