/*
 * Builds the text of a wizard node's generated routines, each public method returning a routine
 * body assembled in a StringBuilder. Variable names come from Variables.Get by key, and calls to
 * other routines are built with CallMethod. The routines call one another: the Previous event
 * calls DoPrevious, GoToStep calls DoNext when moving forward, and LoadConditionalStepController
 * calls CheckConditionsInSteps repeatedly before LoadStep. Routines tied to an optional feature
 * return null when the node lacks that feature, such as conditional steps or a cancel action.
 */
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute declares a generated method, control or variable under a key, with a name
	// pattern that embeds the node's internal name. Variables.Get, CallMethod and the
	// BaseDesignerNodeMethodImplementer attributes below refer to these keys.
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "TableMainWizard_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "StepComponent_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "Finish_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "Cancel_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "Previous_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "Next_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "Icon_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "Description_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Component, ControlVisibilityType_Enum.Protected, "TitleContainerTable_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Protected, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Protected, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Protected, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Protected, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Protected, "IsValid_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Protected, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Protected, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Protected, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Protected, "IsFinish_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Protected, "Steps_{InternalName}", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	public class WizardMainNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
		IAbstractWebFormGenerator,
		INodeGetDefaultValue,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
		IVariablesGenerator,
		IMethodsGenerator,
		INodeIsVisibleProperty,
		IDynamicMethodsGenerator,
		ICardComponent
	{
		// Emits code that moves back one step only while the current step is above 1, so the step
		// never drops below 1. For example, step 3 becomes 2 and is loaded, while at step 1
		// nothing happens.
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = null;
			string wizardStep;
			sb = new StringBuilder();

			wizardStep = (string)Variables.Get("WizardStep");
			sb.AppendLine("If &" + wizardStep + " > 1");
			sb.AppendLine(" &" + wizardStep + " =  &" + wizardStep + " - 1");
			// The load call is emitted inside the If, so the step is reloaded only when it
			// actually changed.
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");


			return sb.ToString();
		}


		// Compares the requested StepNumber with the current WizardStep. A larger request goes
		// through DoNext instead of jumping directly. A smaller request is assigned directly and
		// loaded, and an equal one does nothing. For example, with current 4 a request of 2 sets
		// and loads step 2, while a request of 6 runs DoNext.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = null;
			string wizardStepUserValue, wizardStep;
			sb = new StringBuilder();

			wizardStep = (string)Variables.Get("WizardStep");
			wizardStepUserValue = (string)Variables.Get("StepNumber");

			sb.AppendLine("If &" + wizardStepUserValue + " > &" + wizardStep);
			sb.AppendLine("Do " + CallMethod("DoNext"));
			sb.AppendLine("Else");
			sb.AppendLine("If &" + wizardStepUserValue + " < &" + wizardStep);
			sb.AppendLine("&" + wizardStep + " = &" + wizardStepUserValue);
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		// Returns null when the wizard has no conditional steps, so no routine body is produced.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb = null;
			int stepIndex;

			if (!ShouldContainConditionalStep())
			{
				return null;
			}
			sb = new StringBuilder();

			// When not moving forward, the generated code marks every step after the current one
			// Available again. This lets availability be worked out afresh.
			sb.AppendLine("If not &" + Variables.Get("IncreaseStep"));
			sb.AppendLine("&" + Variables.Get("AuxIndex") + " = 0");
			sb.AppendLine("For &" + Variables.Get("Step") + " in &" + Variables.Get("Steps"));
			sb.AppendLine("&" + Variables.Get("AuxIndex") + " += 1");
			sb.AppendLine("If &" + Variables.Get("AuxIndex") + " > &" + Variables.Get("WizardStep"));
			sb.AppendLine("&" + Variables.Get("Step") + ".Available = True");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndIf");

			// stepIndex is 1-based and counts every step child, conditional or not. The literal
			// index passed to DisableStepCode therefore matches the step's position in the Steps
			// collection; the third child gets index 3.
			stepIndex = 0;
			WizardStepsNode wizardStepsNode = base.GetChildByType<WizardStepsNode>();

			foreach (WizardStepNode wizardStepNode in wizardStepsNode.GetChildrenByType<WizardStepNode>())
			{
				stepIndex++;
				if (ShouldContainConditionalStep(wizardStepNode))
				{
					// Only steps whose OwnerStepCondition is Always are re-evaluated here, each by
					// its fixed position.
					if (wizardStepNode.OwnerStepCondition == WizardStepNode.StepCheckConditionEnum.Always)
					{
						// Resetting the flag to True before DisableStepCode means the value copied
						// into Available is True unless the step's IsStepAvailable routine changes
						// it.
						sb.AppendLine("&" + Variables.Get("IsWizardStepAvailable") + " = True");
						DisableStepCode(sb, wizardStepNode, stepIndex.ToString());
					}
				}

			}
			sb.AppendLine("Do " + CallMethod("CheckConditionsInSteps"));
			// The generated loop keeps moving while the current step is unavailable: forward by
			// one when IncreaseStep is set, otherwise back by one but never below 1. It re-runs
			// CheckConditionsInSteps after each move, and only then loads the step it stopped on.
			sb.AppendLine("Do While not &" + Variables.Get("IsWizardStepAvailable"));
			sb.AppendLine("If &" + Variables.Get("IncreaseStep"));
			sb.AppendLine("&" + Variables.Get("WizardStep") + " +=1");
			sb.AppendLine("Else");
			sb.AppendLine("If &" + Variables.Get("WizardStep") + " > 1");
			sb.AppendLine("&" + Variables.Get("WizardStep") + " -=1");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Do " + CallMethod("CheckConditionsInSteps"));
			sb.AppendLine("EndDo");
			sb.AppendLine("Do " + CallMethod("LoadStep"));


			return sb.ToString();
		}


		// Returns null without conditional steps. Otherwise it emits a Do Case with one Case per
		// conditional step, matching the current WizardStep against that step's 1-based position.
		// With steps A, B and C where only B is conditional, the only case is WizardStep = 2.
		// Steps without a Case leave IsWizardStepAvailable at the True set at the start.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb = null;

			if (!ShouldContainConditionalStep())
			{
				return null;
			}

			sb = new StringBuilder();
			sb.AppendLine("&" + Variables.Get("IsWizardStepAvailable") + " = True");
			sb.AppendLine("Do Case");
			int availableSteps = 0;
			WizardStepsNode wizardStepsNode = base.GetChildByType<WizardStepsNode>();

			foreach (WizardStepNode wizardStepNode in wizardStepsNode.GetChildrenByType<WizardStepNode>())
			{
				// Incremented for every step before the conditional check, so each Case number is
				// the step's position and not a count of conditional steps.
				availableSteps += 1;
				if (ShouldContainConditionalStep(wizardStepNode))
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", Variables.Get("WizardStep"), availableSteps));

					// The index code is the WizardStep variable itself, so the generated code
					// updates the current step's Available entry.
					DisableStepCode(sb, wizardStepNode, "&" + Variables.Get("WizardStep"));
				}

			}
			sb.AppendLine("EndCase");

			return sb.ToString();
		}
		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			// The returned text is a comment line, so the user routine starts with an explanatory
			// body.
			return "// This method is excecuted after the wizard is completed.";
		}

		// Emits code that fills the WizardSDT variable by parsing the JSON held in WizardData.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine("&" + Variables.Get("WizardSDT") + ".FromJson(&" + (string)Variables.Get("WizardData") + ")");
		}

		// indexCode is inserted verbatim into Item(...), so callers pass either a literal position
		// or a variable reference. The generated code runs the step's IsStepAvailable routine and
		// then copies IsWizardStepAvailable into that step's Available flag.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + CallMethod(wizardStep, "IsStepAvailable"));
			sb.AppendLine("&" + Variables.Get("Steps") + ".Item(" + indexCode + ").Available = &" + Variables.Get("IsWizardStepAvailable"));
		}


		// Produces a body containing only a return when a cancel action exists; otherwise it
		// returns null and no event body is generated.
		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			if (HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("return");
				return sb.ToString();
			}
			return null;
		}

		// Always delegates to DoPrevious, so the lower-bound check on the step lives in one
		// generated routine.
		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Do " + CallMethod("DoPrevious"));
			return sb.ToString();
		}
	}
}
