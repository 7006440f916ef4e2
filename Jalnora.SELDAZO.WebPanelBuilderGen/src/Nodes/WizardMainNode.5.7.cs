/*
 * Builds, as strings, the source text of the wizard node's runtime routines and events, and
 * supplies the name maps and parameters used when they are emitted. Each method tagged with
 * BaseDesignerNodeMethodImplementer returns the body for one declared method Id, or null when the
 * node's settings call for no body. LoadConditionalStepController emits a loop that calls the
 * routine built by CheckConditionsInStepsSub. Both use DisableStepCode to copy a step's
 * availability verdict into the Steps collection. The generated code names its variables and
 * methods through Variable and MethodName, keyed by the Id values declared on the class.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Includes.MediaController;
using Jalnora.SELDAZO.WebPanelBuilderGen.Includes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Nearly every declaration carries an IdTemplate built on InternalName, so the generated
	// variables, controls and events get names suffixed with the node's internal name. Event
	// templates are wrapped in single quotes, such as 'DoNext({InternalName})'. GlobalWizardNext
	// and U_GlobalWizardNext use a fixed IdValue with an empty IdPropertyName instead.
	[VariableDef(Id = "StepNumber", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "StepNumber_{InternalName}")]
	[VariableDef(Id = "Step", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "Step_{InternalName}")]
	[VariableDef(Id = "IsWizardStepAvailable", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "IsWizardStepAvailable_{InternalName}")]
	[VariableDef(Id = "WizardData", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "WizardData_{InternalName}")]
	[VariableDef(Id = "Steps", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "Steps_{InternalName}")]
	[VariableDef(Id = "IsFinish", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "IsFinish_{InternalName}")]
	[VariableDef(Id = "IsValidWizard", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "IsValid_{InternalName}")]
	[VariableDef(Id = "AuxIndex", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "Index_{InternalName}")]
	[VariableDef(Id = "WizardSDT", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "WizardSDT_{InternalName}")]
	[VariableDef(Id = "IncreaseStep", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdTemplate = "IncreaseStep_{InternalName}", IdPropertyName = "InternalName")]
	[MethodDef(Id = "DoNext", ObjectMethodType = MethodType_Enum.Event, MethodVisibility = MethodVisibilityType_Enum.InternalUse, IdTemplate = "'DoNext({InternalName})'", IdPropertyName = "InternalName")]
	[MethodDef(Id = "DoPrevious", ObjectMethodType = MethodType_Enum.Event, MethodVisibility = MethodVisibilityType_Enum.InternalUse, IdTemplate = "'DoPrevious({InternalName})'", IdPropertyName = "InternalName")]
	[MethodDef(Id = "GoToStep", ObjectMethodType = MethodType_Enum.Event, IdTemplate = "'GoToStep({InternalName})'", IdPropertyName = "InternalName", MethodVisibility = MethodVisibilityType_Enum.InternalUse)]
	[MethodDef(Id = "UserBeforeCompleteWizard", ObjectMethodType = MethodType_Enum.Event, IdTemplate = "'U_BeforeComplete({InternalName})'", IdPropertyName = "InternalName")]
	[MethodDef(Id = "UserLoadStep", ObjectMethodType = MethodType_Enum.Event, IdTemplate = "'U_LoadStep({InternalName})'", IdPropertyName = "InternalName")]
	[MethodDef(Id = "GlobalWizardNext", ObjectMethodType = MethodType_Enum.Subroutine, MethodVisibility = MethodVisibilityType_Enum.InternalUse, IdValue = "GlobalEvents.SELDAZO_WizardNext", IdPropertyName = "")]
	[MethodDef(Id = "U_GlobalWizardNext", ObjectMethodType = MethodType_Enum.Event, IdPropertyName = "", IdValue = "'U_WizardNext'")]
	[MethodDef(Id = "UserAfterCompleteSub", ObjectMethodType = MethodType_Enum.Event, IdTemplate = "'U_AfterComplete({InternalName})'", IdPropertyName = "InternalName")]
	[MethodDef(Id = "ConfirmNo", ObjectMethodType = MethodType_Enum.Event, IdTemplate = "'U_ConfirmNo({InternalName})'", IdPropertyName = "InternalName", DisplayInUI = false)]
	[MethodDef(Id = "LoadConditionalStepControler", ObjectMethodType = MethodType_Enum.Event, IdTemplate = "'LoadConditionalStepController({InternalName})'", IdPropertyName = "InternalName", MethodVisibility = MethodVisibilityType_Enum.InternalUse)]
	[MethodDef(Id = "InitializeWizardSDT", ObjectMethodType = MethodType_Enum.Event, IdTemplate = "'U_InitializeWizardSDT({InternalName})'", IdPropertyName = "InternalName")]
	[ControlDef(Id = "Finish", ControlVisibility = ControlVisibilityType_Enum.InternalUse, ControlType = ControlType_Enum.AUX, IdPropertyName = "InternalName", IdTemplate = "Finish_{InternalName}")]
	[ControlDef(Id = "WizardStepComponent", ControlVisibility = ControlVisibilityType_Enum.InternalUse, ControlType = ControlType_Enum.AUX, IdPropertyName = "InternalName", IdTemplate = "StepComponent_{InternalName}")]
	[ControlDef(Id = "Cancel", ControlVisibility = ControlVisibilityType_Enum.InternalUse, ControlType = ControlType_Enum.AUX, IdPropertyName = "InternalName", IdTemplate = "Cancel_{InternalName}")]
	[ControlDef(Id = "SELDAZOWizardStepsUC", ControlType = ControlType_Enum.AUX, ControlVisibility = ControlVisibilityType_Enum.InternalUse, IdTemplate = "SELDAZOWizardStepsUC_{InternalName}", IdPropertyName = "InternalName")]
	[ControlDef(Id = "Previous", ControlType = ControlType_Enum.AUX, ControlVisibility = ControlVisibilityType_Enum.InternalUse, IdTemplate = "Previous_{InternalName}", IdPropertyName = "InternalName")]
	[ControlDef(Id = "TableMainWizard", ControlType = ControlType_Enum.Table, ControlVisibility = ControlVisibilityType_Enum.InternalUse, IdTemplate = "TableMainWizard_{InternalName}", IdPropertyName = "InternalName")]
	[ControlDef(Id = "ResponsiveTable_ContainerNode", ControlType = ControlType_Enum.Table, ControlVisibility = ControlVisibilityType_Enum.InternalUse, IdTemplate = "ResponsiveTable_MainAttributes_{InternalName}", IdPropertyName = "InternalName")]
	[ControlDef(Id = "Next", ControlVisibility = ControlVisibilityType_Enum.InternalUse, ControlType = ControlType_Enum.AUX, IdPropertyName = "InternalName", IdTemplate = "Next_{InternalName}")]
	[ControlDef(Id = "Description", ControlVisibility = ControlVisibilityType_Enum.InternalUse, ControlType = ControlType_Enum.AUX, IdPropertyName = "InternalName", IdTemplate = "Description_{InternalName}")]
	[NodeDefinition(ResourceImage = typeof(Icons), ResourceImageKey = "Wizard_Main", Name = "WizardMain", AllowMultiple = false, InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef(Id = "FinishSub", ObjectMethodType = MethodType_Enum.Event, IdPropertyName = "InternalName", IdTemplate = "'FinishSub({InternalName})'", MethodVisibility = MethodVisibilityType_Enum.InternalUse)]
	[MethodDef(Id = "Next", IdPropertyName = "InternalName", IdTemplate = "'Next({InternalName})'", MethodVisibility = MethodVisibilityType_Enum.InternalUse)]
	[MethodDef(Id = "Cancel", IdPropertyName = "InternalName", MethodVisibility = MethodVisibilityType_Enum.InternalUse, IdTemplate = "'Cancel({InternalName})'")]
	[MethodDef(Id = "Previous", IdPropertyName = "InternalName", IdTemplate = "'Previous({InternalName})'", MethodVisibility = MethodVisibilityType_Enum.InternalUse)]
	[MethodDef(Id = "Finish", IdPropertyName = "InternalName", IdTemplate = "'Finish({InternalName})'", MethodVisibility = MethodVisibilityType_Enum.InternalUse)]
	[MethodDef(Id = "LoadStep", ObjectMethodType = MethodType_Enum.Event, IdTemplate = "'LoadStep({InternalName})'", IdPropertyName = "InternalName", MethodVisibility = MethodVisibilityType_Enum.InternalUse)]
	[VariableDef(Id = "WizardStep", VariableVisibility = VariableVisibilityType_Enum.InternalUse, IdPropertyName = "InternalName", IdTemplate = "WizardStep_{InternalName}")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Emits the controller that settles which step to show. It first resets later steps when
		// moving back, then re-checks the steps marked Always, then walks &WizardStep forward or
		// back until it lands on an available step, and finally calls LoadStep.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			if (this.ShouldContainConditionalStep())
			{
				StringBuilder sb = new StringBuilder();
				// When not moving forward, every step after the current one is marked Available
				// again. This lets steps skipped earlier be tested afresh by the checks that
				// follow.
				sb.WriteLine("If not &" + Variable("IncreaseStep"));
				sb.WriteLine("&" + Variable("AuxIndex") + " = 0");
				sb.WriteLine("For &" + Variable("Step") + " in &" + Variable("Steps"));
				sb.WriteLine("&" + Variable("AuxIndex") + " += 1");
				sb.WriteLine("If &" + Variable("AuxIndex") + " > &" + Variable("WizardStep"));
				sb.WriteLine("&" + Variable("Step") + ".Available = True");
				sb.WriteLine("EndIf");
				sb.WriteLine("EndFor");
				sb.WriteLine("EndIf");
				// index is the 1-based position among all WizardStepNode children and is counted
				// for every child, not only conditional ones. That keeps it equal to the Case
				// numbers emitted by CheckConditionsInStepsSub.
				int index = 0;
				foreach (WizardStepNode childStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					index++;
					// For steps checked Always, the flag is reset to True before each call. A step
					// routine that leaves the flag untouched therefore leaves its step available.
					if (childStep.Conditional && childStep.StepCheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
					{
						sb.WriteLine("&" + Variable("IsWizardStepAvailable") + " = True");
						DisableStepCode(sb, childStep, index.ToString());
					}
				}
				sb.WriteLine(string.Format("Do " + MethodName("CheckConditionsInSteps")));
				// Example with four steps where only step 3 is conditional and unavailable: with
				// &WizardStep = 3 and moving forward, the step becomes 4. The Case has no entry
				// for 4, so the flag stays True and the loop ends.
				sb.WriteLine("Do While not &" + Variable("IsWizardStepAvailable"));
				sb.WriteLine("If &" + Variable("IncreaseStep"));
				sb.WriteLine("&" + Variable("WizardStep") + " +=1");
				sb.WriteLine("Else");
				// Moving back never takes the step below 1.
				sb.WriteLine("If &" + Variable("WizardStep") + " > 1");
				sb.WriteLine("&" + Variable("WizardStep") + " -=1");
				sb.WriteLine("EndIf");
				sb.WriteLine("EndIf");
				sb.WriteLine(string.Format("Do " + MethodName("CheckConditionsInSteps")));
				sb.WriteLine("EndDo");
				// LoadStep runs only after the loop has settled on an available step.
				sb.WriteLine("Do " + MethodName("LoadStep"));
				return sb.ToString();
			}
			return null;
		}

		// Emits a Do Case routine that evaluates the condition of the current step only, and only
		// if that step is conditional.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			if (this.ShouldContainConditionalStep())
			{
				StringBuilder sb = new StringBuilder();
				// Starts as True so that a current step with no Case, meaning a non-conditional
				// step, counts as available and ends the caller's Do While loop.
				sb.WriteLine("&" + Variable("IsWizardStepAvailable") + " = True");
				sb.WriteLine("Do Case");
				int index = 0;
				foreach (WizardStepNode childStep in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					index++;
					if (childStep.Conditional)
					{
						// Inside this Case &WizardStep equals index, so passing the variable
						// expression addresses the same Steps item as the literal number would.
						sb.WriteLine(string.Format("Case &{0} = {1}", Variable("WizardStep"), index));
						DisableStepCode(sb, childStep, "&" + Variable("WizardStep"));
					}
				}
				sb.WriteLine("EndCase");
				return sb.ToString();
			}
			return null;
		}

		// Emits one line that fills the wizard SDT variable by parsing the JSON held in
		// &WizardData.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.WriteLine("&" + Variable("WizardSDT") + ".FromJson(&" + Variable("WizardData") + ")");
		}

		// Emits a call to the step's own IsStepAvailable routine and then copies
		// &IsWizardStepAvailable into that step's Available item. Whatever value the routine
		// leaves in the flag becomes the step's availability. indexCode can be a literal position
		// or a variable expression.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.WriteLine("Do " + wizardStep.MethodName("IsStepAvailable"));
			sb.WriteLine("&" + Variable("Steps") + ".Item(" + indexCode + ").Available = &" + Variable("IsWizardStepAvailable"));
			return;
		}

		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			// The user event gets only a comment line as its default body.
			return "// This method is excecuted after the wizard is completed.";
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// A body is produced only when confirmation is Conditional and the node asks for the
			// ConfirmNo subroutine; otherwise null is returned.
			if (this.Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();
				sb.WriteLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				// The variable names come from the ConfirmationRequired and ConfirmMessage
				// properties of the nearest enclosing WebFormNode.
				WebFormNode wfm = this.FirstInParents<WebFormNode>() as WebFormNode;
				// Produces three lines joined by CR LF: two commented-out sample assignments,
				// followed by one active line that sets the confirmation flag to True.
				return "//" + "&" + wfm.GetPropertyValue<string>("ConfirmationRequired") + " = True" +
				 "\r\n" + "//&" + wfm.GetPropertyValue<string>("ConfirmMessage") + " = \".........\"" + "\r\n" + "&" + wfm.GetPropertyValue<string>("ConfirmationRequired") + " = True";
			}
			return null;
		}

		// Only GlobalWizardNext receives a parameter, the node's &WizardData variable. Every other
		// method gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.Id == "GlobalWizardNext")
				return "&" + Variable("WizardData");
			return null;
		}
		// Returns false for every method, whatever its Id.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			// The Cancel body is a single return statement, emitted only when the node has a
			// cancel action.
			if (this.HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();
				sb.WriteLine("return");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			// The Previous event only delegates to the DoPrevious event.
			StringBuilder sb = new StringBuilder();
			sb.WriteLine("Do " + this.MethodName("DoPrevious"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();
			// The Next event only delegates to the DoNext event.
			sb.WriteLine("Do " + this.MethodName("DoNext"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			// Finish reuses DoNext rather than a separate finish routine, so both buttons follow
			// the same step-advance path.
			StringBuilder sb = new StringBuilder();
			sb.WriteLine("Do " + this.MethodName("DoNext"));
			return sb.ToString();
		}

		// Maps the generic placeholders &Steps and &StepNumber to this node's own variable names.
		// The class declares the templates Steps_{InternalName} and StepNumber_{InternalName} for
		// them.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>()
			{
				{ "&Steps", "&" + this.GetVariableNameFromId("Steps") },
				{ "&StepNumber", "&" + this.GetVariableNameFromId("StepNumber") },
			};
		}

		// Maps the quoted generic event name 'GoToStep' to this node's GoToStep event. The class
		// declares that event with the template 'GoToStep({InternalName})'.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>()
			{
				{GetWizardLayoutEvent("GoToStep"), this.GetEventNameFromId("GoToStep")}
			};
		}

		// Wraps the name in single quotes to match the quoted form used by the event IdTemplates.
		// For example, GoToStep becomes 'GoToStep'.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}
	}
}
