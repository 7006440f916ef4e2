/*
 * Generates the source text of a web panel wizard's routines: one fills the steps collection shown
 * by the steps control, one is a placeholder for preloading wizard data, one loads the current
 * step with one case per step, and one is a placeholder run after each load. The generators walk
 * the WizardStepNode children of the WizardStepsNode child in the same order, so the step numbers
 * written into the collection match the case values tested against the WizardStep variable. The
 * number one past the last step is reserved for completion. The loader always emits a case for it,
 * while the collection lists it only under the conditions checked before the extra entry.
 */
using Jalnora.Architecture.Common.Packages;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//Controls--------------
	[ControlDef("Finish", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.USER_CREATED, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.USER_CREATED, "StepComponent_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.USER_CREATED, "Cancel_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.USER_CREATED, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.USER_CREATED, "Previous_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.TABLE, ControlVisibilityType_Enum.USER_CREATED, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.TABLE, ControlVisibilityType_Enum.USER_CREATED, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.USER_CREATED, "Next_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.USER_CREATED, "Description_{InternalName}", true)]
	//Variables-------------
	[VariableDef("StepNumber", VariableVisibilityType_Enum.USER_CREATED, "StepNumber_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.USER_CREATED, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.USER_CREATED, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.USER_CREATED, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.USER_CREATED, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.USER_CREATED, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.USER_CREATED, "IsValid_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.USER_CREATED, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.USER_CREATED, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.USER_CREATED, "IncreaseStep_{InternalName}", true)]
    //Methods home made
    [MethodDef("DoNext", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.USER_CREATED, "'DoNext({InternalName})'")]
	[MethodDef("DoPrevious", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.USER_CREATED, "'DoPrevious({InternalName})'")]
	[MethodDef("GoToStep", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.USER_CREATED, "'GoToStep({InternalName})'")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.HIDDEN, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.HIDDEN, "'U_LoadStep({InternalName})'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.USER_EVENT, MethodVisibilityType_Enum.USER_CREATED, "GlobalEvents.SELDAZO_WizardNext")]
	//User Methods
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.HIDDEN, "'U_WizardNext'")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.USER_CREATED, "WizardStep_{InternalName}", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	//Methods from Interface	
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.HIDDEN, "'U_AfterComplete({InternalName})'")]
	[MethodDef("ConfirmNo", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.HIDDEN, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.USER_CREATED, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.HIDDEN, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef("LoadStep", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.USER_CREATED, "'LoadStep({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.USER_EVENT, MethodVisibilityType_Enum.USER_CREATED, "'Previous({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.USER_EVENT, MethodVisibilityType_Enum.USER_CREATED, "'Finish({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.USER_EVENT, MethodVisibilityType_Enum.USER_CREATED, "'Next({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.USER_EVENT, MethodVisibilityType_Enum.USER_CREATED, "'Cancel({InternalName})'")]
	[MethodDef("FinishSub", MethodType_Enum.EVENT_KEY, MethodVisibilityType_Enum.USER_CREATED, "'FinishSub({InternalName})'")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, 
		INodeGetDefaultValue,
		IGetCommands,
		IVariablesGenerator,
		IMethodsGenerator,
		INodeIsVisibleProperty,
		IDynamicMethodsGenerator,
		ICardComponent
	{
		//--Methods home made
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			// Builds lines that create the Steps collection and add one Step entry per
			// WizardStepNode, numbered from 1 in child order; without a steps child only the empty
			// collection is created.
			StringBuilder StepsSb = new StringBuilder();
			string StepsVariable;
			string OneStepVariable;
			int StepCount;
			WizardStepsNode nodeSteps = GetChildByType<WizardStepsNode>();

			OneStepVariable = GetVariableName("Step");
			StepsVariable = GetVariableName("Steps");
			StepsSb.AppendLine("&" + StepsVariable + " = new()");
			// Numbering starts at 1 so entries line up with the case values emitted by
			// GenerateLoadStepSub.
			StepCount = 1;

			if (nodeSteps != null)
            {
				foreach (WizardStepNode stepNode in nodeSteps.GetChildrenByType<WizardStepNode>())
				{
					// Each entry starts from new(), so a field left unset, such as IconURL for a
					// step without an image, does not keep the previous step's value.
					StepsSb.AppendLine("&" + OneStepVariable + " = new()");
					StepsSb.AppendLine("&" + OneStepVariable + ".StepNumber = " + StepCount.ToString());
					StepsSb.AppendLine("&" + OneStepVariable + ".StepName = " + VariableName(stepNode.Title));
					// Boolean.ToString yields "True" or "False", the same literal form written for
					// Available.
					StepsSb.AppendLine("&" + OneStepVariable + ".IsMinor = " + stepNode.IsMinor.ToString());
					// The icon line is written only when the step's Image reference resolves to an
					// Image object in the model.
					Image imageStep = stepNode.Image != null ? stepNode.Image.GetObject(Model) as Image : null;
					if (imageStep != null)
						StepsSb.AppendLine("&" + OneStepVariable + ".IconURL = " + imageStep.Name + ".Link()");
					StepsSb.AppendLine("&" + OneStepVariable + ".Available = True");
					StepsSb.AppendLine("&" + StepsVariable + ".Add(&" + OneStepVariable + ")");
					// After the loop StepCount is one past the last step, for example 4 for three
					// steps, and the completion entry reuses that value without another increment.
					StepCount++;
				}

				// The completion entry is listed only when AfterCompletePanelAsNewStep is set and
				// the reference resolves to a WebPanel; with three steps it becomes step 4.
				// Because it sits inside the steps check, a wizard without a steps child never
				// lists it.
				if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetObject(Root.Model) as WebPanel != null)
				{
					StepsSb.AppendLine("&" + OneStepVariable + " = new()");
					StepsSb.AppendLine("&" + OneStepVariable + ".StepNumber = " + StepCount.ToString());
					StepsSb.AppendLine("&" + OneStepVariable + ".StepName = " + VariableName(AfterCompletePanelTitle));
					StepsSb.AppendLine("&" + OneStepVariable + ".Available = True");
					StepsSb.AppendLine("&" + StepsVariable + ".Add(&" + OneStepVariable + ")");
				}
			}

			return StepsSb.ToString();
		}

		// Produces a routine body made only of guidance comments; no statements are generated, so
		// the user supplies any initialization.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
        {
			StringBuilder InitializeWizardSDT = new StringBuilder();

			InitializeWizardSDT.AppendLine("// This method is executed before the first step is created.");
			InitializeWizardSDT.AppendLine("// In this method &" + GetVariableName("WizardSDT") + " can be initialized to pre load Wizard Data.");


			return InitializeWizardSDT.ToString();
		}

		// Emits the step loader: default visibility first, then a Do Case on the WizardStep
		// variable whose branches override those defaults, then a call to the user hook.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder LoadStep = new StringBuilder();
			string Previous;
			string Next;
			string Cancel;
			string Finish;
			string Json;
			bool ExistsCancel;
			int StepCounter, StepMax;

			Next = GetControlName("Next");
			Previous = GetControlName("Previous");
			Finish = GetControlName("Finish");
			// When HasCancelAction is false, Cancel stays empty and every line that would use it
			// is skipped.
			ExistsCancel = HasCancelAction();
			Cancel = string.Empty;
			if (ExistsCancel)
				Cancel = GetControlName("Cancel");
			// Used with a leading &, this produces the ToJson call on the WizardSDT variable, so
			// each step component is created from the serialized wizard data.
			Json = GetVariableName("WizardSDT") + ".ToJson()";

			// The defaults suit a middle step. With three steps, step 1 hides Previous, step 2
			// keeps the defaults, and step 3 hides Next, shows Finish and sets IsFinish.
			LoadStep.AppendLine(Next + ".Visible = True");
			LoadStep.AppendLine(Previous + ".Visible = True");
			LoadStep.AppendLine(Finish + ".Visible = False");
			LoadStep.AppendLine("&" + GetVariableName("IsFinish") + " = False");
			if (ExistsCancel)
				LoadStep.AppendLine(Cancel + ".Visible = True");

			LoadStep.AppendLine("Do Case");
			WizardStepsNode nodeSteps = GetChildByType<WizardStepsNode>();
			StepCounter = 1;
			// A wizard without a steps child gets a step count of zero and skips the Do Case body.
			StepMax = nodeSteps != null ? nodeSteps.GetChildrenByType<WizardStepNode>().Count() : 0;
			if (nodeSteps != null)
            {
				//One case for each step
				foreach (WizardStepNode stepNode in nodeSteps.GetChildrenByType<WizardStepNode>())
				{
					LoadStep.AppendLine("Case &" + GetVariableName("WizardStep") + " = " + StepCounter);
					LoadStep.AppendLine(GetControlName("WizardStepComponent") + ".Object = " + stepNode.WebComponent.GetObject(Root.Model).QualifiedName + ".Create(&" + Json + ")");
					// For a one-step wizard both this and the next condition hold, so step 1 shows
					// Finish but neither Previous nor Next.
					if (StepCounter == 1)
						LoadStep.AppendLine(Previous + ".Visible = False");
					if (StepCounter == StepMax)
					{
						LoadStep.AppendLine(Next + ".Visible = False");
						LoadStep.AppendLine(Finish + ".Visible = True");
						LoadStep.AppendLine("&" + GetVariableName("IsFinish") + " = True");
					}
					StepCounter++;
				}

				//Last Case - Finish
				LoadStep.AppendLine("Case &" + GetVariableName("WizardStep") + " = " + StepCounter);
				// The completion case uses the number one past the last step, matching the extra
				// collection entry. Here the panel is loaded whenever it resolves, without
				// checking AfterCompletePanelAsNewStep or the WebPanel type.
				if (AfterCompletePanel != null && AfterCompletePanel.GetObject(Root.Model) != null)
					LoadStep.AppendLine(GetControlName("WizardStepComponent") + ".Object = " + AfterCompletePanel.GetObject(Root.Model).QualifiedName + ".Create(&" + Json + ")");
				if (ExistsCancel)
					LoadStep.AppendLine(Cancel + ".Visible = False");
				LoadStep.AppendLine(Next + ".Visible = False");
				LoadStep.AppendLine(Previous + ".Visible = False");
				// The steps control is marked complete and the after-complete hook is called only
				// inside the completion case, so that hook never runs for an ordinary step.
				LoadStep.AppendLine(GetControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				LoadStep.AppendLine("Do " + GetMethodName("UserAfterCompleteSub"));

				//Ending Do Case
				LoadStep.AppendLine("EndCase");
			}

			// Written after the case block, so the user hook runs after every step load, including
			// completion.
			LoadStep.AppendLine("Do " + GetMethodName("UserLoadStep"));
            
			return LoadStep.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			// The builder is seeded with one comment line and nothing is appended, so unlike the
			// AppendLine-built routines the result has no trailing line break.
			StringBuilder UserLoadStepSb = new StringBuilder("// This method is executed after a new step is loaded");

			return UserLoadStepSb.ToString();
		}
	}
}
