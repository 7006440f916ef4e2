/*
 * Generates the source text of a wizard's subroutines and events for a web panel: which step
 * component is shown, which buttons are visible, and how Next advances or completes the wizard.
 * Each generator method appends lines to a StringBuilder through Code and returns the text. The
 * emitted code refers by name to the variables, controls and methods declared in the class
 * attributes. The Next event sets a step number and then emits the step-loading call through
 * LoadStepMethodToCall. The load-step routine's Do Case maps that number to a step component and
 * adds one extra case past the last step for the completed state.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using LanviRa.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using System.Text;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using System.Linq;

	// The attributes declare the variables, methods and controls this node contributes to the
	// generated panel, each name template carrying the {InternalName} placeholder. The generators
	// below refer to these entries by their first argument, for example GetValue("IsFinish") or
	// GetControlName("Next").
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Protected, "StepNumber_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Protected, "WizardStep_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Protected, "IncreaseStep_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Protected, "Steps_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Protected, "Step_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Protected, "Index_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Protected, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Protected, "IsValid_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Protected, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Protected, "IsFinish_{InternalName}", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Action, MethodVisibilityType_Enum.Protected, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Action, MethodVisibilityType_Enum.Protected, "'DoPrevious({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Action, MethodVisibilityType_Enum.Protected, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Action, MethodVisibilityType_Enum.Protected, "'LoadStep({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Action, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Action, MethodVisibilityType_Enum.Protected, "'GoToStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Action, MethodVisibilityType_Enum.Protected, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Next({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Previous({InternalName})'", true)]
	[ControlDef("Icon", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "Icon_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "TextBlock_Title_{InternalName}.Click", true)]
	[ControlDef("Description", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "Next_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "Finish_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "Previous_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}.Click", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Image, ControlVisibilityType_Enum.Protected, "StepComponent_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "TableMainWizard_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IVariablesGenerator, IMethodsGenerator, ICardComponent, INodeIsVisibleProperty, IDynamicMethodsGenerator
	{

		#region Code Generation

		// Returns only a comment line as the default body of the user hook that the load-step
		// routine calls with Do after a step is set up.
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		// The emitted routine first sets defaults: Next and Previous shown, Finish hidden,
		// IsFinish False, and Cancel shown when a cancel action exists. Each Case branch then
		// overrides only what differs. For three steps it emits Cases 1 to 3 plus Case 4. Case 1
		// hides Previous. Case 3 hides Next, shows Finish and sets IsFinish True. Case 4 is the
		// completed state. A one-step wizard gets both the first-step and last-step overrides in
		// Case 1.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder code = new StringBuilder();
			string nextButton;
			string previousButton;
			string finishButton;
			string cancelButton = string.Empty;
			// wizardSteps is null for a wizard without a WizardStepsNode child, in which case the
			// step count is zero and the Do Case body is skipped.
			WizardStepsNode wizardSteps = base.GetChildByType<WizardStepsNode>();
			int i = 1;
			// Counted before the loop so the last step can be recognised by comparing the running
			// index i with this count.
			int stepsAmount = wizardSteps != null ? wizardSteps.GetChildrenByType<WizardStepNode>().Count() : 0;
			bool hasCancelAction = HasCancelAction();
			string wizardSdtJson;
			nextButton = (string)GetControlName("Next");
			previousButton = (string)GetControlName("Previous");
			finishButton = (string)GetControlName("Finish");
			if (hasCancelAction)
				cancelButton = (string)GetControlName("Cancel");
			// Appending ".ToJson()" makes each Create call receive the wizard data serialized as
			// JSON; the "&" variable prefix is added where this text is used.
			wizardSdtJson = GetValue("WizardSDT") + ".ToJson()";

			Code(code, nextButton + ".Visible = True");
			Code(code, previousButton + ".Visible = True");
			Code(code, finishButton + ".Visible = False");
			Code(code, "&" + GetValue("IsFinish") + " = False");
			if (hasCancelAction)
				Code(code, cancelButton + ".Visible = True");

			Code(code, "Do Case");
			if (wizardSteps != null)
			{
				foreach (WizardStepNode wizardStepNode in wizardSteps.GetChildrenByType<WizardStepNode>())
				{
					Code(code, $"Case &{GetValue("WizardStep")} = {i}");
					// The step's component reference is resolved against the model to obtain the
					// name on which Create is called.
					Code(code, $"{GetControlName("WizardStepComponent")}.Object = {wizardStepNode.Component.Resolve(Instance.Model).Name}.Create(&{wizardSdtJson})");
					if (i == 1)
						Code(code, previousButton + ".Visible = False");
					if (i == stepsAmount)
					{
						Code(code, nextButton + ".Visible = False");
						Code(code, finishButton + ".Visible = True");
						Code(code, "&" + GetValue("IsFinish") + " = True");
					}
					i++;
				}
				// After the loop i equals the step count plus one. The Next event assigns this
				// same number on a valid finish, so this case is the completed state.
				Code(code, $"Case &{GetValue("WizardStep")} = {i}");
				// The after-complete panel is optional; when it is unset or does not resolve, this
				// case leaves the component as it was and only changes buttons and runs the hook.
				if (AfterCompletePanel != null && AfterCompletePanel.Resolve(Instance.Model) != null)
				{
					Code(code, $"{GetControlName("WizardStepComponent")}.Object = {AfterCompletePanel.Resolve(Instance.Model).Name}.Create(&{wizardSdtJson})");
				}
				if (hasCancelAction)
					Code(code, cancelButton + ".Visible = False");
				// Finish is not set here, so it stays hidden from the default at the top of the
				// routine.
				Code(code, nextButton + ".Visible = False");
				Code(code, previousButton + ".Visible = False");
				Code(code, GetControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				Code(code, "Do " + GetValueAsReference("UserAfterCompleteSub"));
				Code(code, "EndCase");
			}
			// Emitted after the Do Case, so the user hook runs for every step, including the
			// completed one.
			Code(code, "Do " + GetValueAsReference("UserLoadStep"));
			return code.ToString();
		}

		// On the last step the emitted event validates before completing; on any other step it
		// advances by one.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder code = new StringBuilder();
			string wizardStep;
			string isFinish;
			WebFormNode eventCommandsNode;

			wizardStep = (string)GetValue("WizardStep");
			isFinish = (string)GetValue("IsFinish");
			// The emitted body is ordered as SDT loading, then the root form's event
			// initialization, then the wizard logic, then the root form's closing event code.
			LoadSDTCode(code);
			// The root node must be a WebFormNode; otherwise the as-cast yields null and the next
			// call throws a NullReferenceException.
			eventCommandsNode = Instance.RootNode as WebFormNode;
			eventCommandsNode.InitializeBaseDesignerEvents(code);

			Code(code, "If &" + isFinish);
			// IsValidWizard is set True before the user hook runs, so completion proceeds unless
			// the hook sets it to False.
			Code(code, "&" + GetValue("IsValidWizard") + " = True");
			Code(code, "Do " + GetValueAsReference("UserBeforeCompleteWizard"));
			Code(code, "If &" + GetValue("IsValidWizard"));
			WizardStepsNode wizardSteps = base.GetChildByType<WizardStepsNode>();
			if (wizardSteps != null)
				Code(code, $"&{wizardStep} = {wizardSteps.GetChildrenByType<WizardStepNode>().Count() + 1}");
			LoadStepMethodToCall(code, true);
			Code(code, "EndIf");
			Code(code, "Else");
			// Clearing IsFinish before loading is safe because the load-step routine sets it True
			// again when the new step is the last. U_GlobalWizardNext runs only in this branch,
			// not when finishing.
			Code(code, $"&{wizardStep}=  &{wizardStep} + 1");
			Code(code, "&" + isFinish + " = False");
			LoadStepMethodToCall(code, true);
			Code(code, "Do " + GetValueAsReference("U_GlobalWizardNext"));
			Code(code, "EndIf");
			eventCommandsNode.GenerateBaseDesignerEvents(code);
			return code.ToString();
		}

		// Returns only a comment line as the default body of the user hook that the Next event
		// calls after advancing a step.
		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		// Emits two comment lines as the default body of the before-complete hook, inserting the
		// actual name of the validity variable through GetValue.
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder code = new StringBuilder();
			Code(code, "// Use this subrutine to execute custom code before the wizard is completed");
			Code(code, "// Validations can be performed in this method. Set the &" + GetValue("IsValidWizard") + " variable to False if the wizard data is invalid");
			return code.ToString();
		}

		#endregion
		
	}
}
