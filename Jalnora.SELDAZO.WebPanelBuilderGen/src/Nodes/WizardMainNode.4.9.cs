/*
 * Generates the text of the wizard's methods as lines in a language with If/Else/EndIf blocks, Do
 * calls and &-prefixed variables. Each generator is tagged with the method key it implements.
 * Variable and method names come from GetPropValue by key, so the emitted text uses whatever names
 * those keys hold. The generated wizard tracks its current step in the WizardStep variable. Next
 * either advances it or, on finish, validates and moves it past the last step. Previous and
 * go-to-step move it backwards directly and send forward jumps through the confirm event, and
 * every step change is followed by text from LoadStepMethodToCall.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

// ReSharper disable once CheckNamespace
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition(
		"WizardMain",
		false,
		"LanviRa.Resources.Icons, Wizard_Main",
		typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "Wizard",
        InternalNameVisible = false
	)]
	[ControlDef("TitleTextblock", ControlType.Web, ControlVisibilityType.Internal, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("Icon", ControlType.Web, ControlVisibilityType.Internal, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType.Web, ControlVisibilityType.Internal, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType.Web, ControlVisibilityType.Internal, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType.Web, ControlVisibilityType.Internal, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType.Web, ControlVisibilityType.Internal, "TitleContainerTable_{InternalName}", true)]

	[ControlDef("Previous", ControlType.Web, ControlVisibilityType.Internal, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType.Web, ControlVisibilityType.Internal, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType.Web, ControlVisibilityType.Internal, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType.Web, ControlVisibilityType.Internal, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType.Web, ControlVisibilityType.Internal, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType.Web, ControlVisibilityType.Internal, "Next_{InternalName}", true)]

	[ControlDef("ResponsiveTable_ContainerNode", ControlType.Native, ControlVisibilityType.Internal, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType.Native, ControlVisibilityType.Internal, "TableMainWizard_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType.Internal, "WizardData_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType.Internal, "WizardSDT_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType.Internal, "Steps_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType.Internal, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType.Internal, "StepNumber_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType.Internal, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType.Internal, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType.Internal, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType.Internal, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType.Internal, "IsFinish_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType.Internal, "IncreaseStep_{InternalName}", true)]

	[ControlDef("SELDAZOWizardStepsUC", ControlType.Web, ControlVisibilityType.Internal, "SELDAZOWizardStepsUC_{InternalName}", true)]

	[MethodDef("UserLoadStep", MethodType.Subroutine, MethodVisibilityType.PrivateDesignerInternal, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType.Event, MethodVisibilityType.Internal, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("LoadStep", MethodType.Subroutine, MethodVisibilityType.Internal, "'LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType.Subroutine, MethodVisibilityType.Internal, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType.Subroutine, MethodVisibilityType.PrivateDesignerInternal, "'U_WizardNext'", true)]
	[MethodDef("GoToStep", MethodType.Subroutine, MethodVisibilityType.Internal, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType.Subroutine, MethodVisibilityType.PrivateDesignerInternal, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType.Subroutine, MethodVisibilityType.Internal, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType.Subroutine, MethodVisibilityType.PrivateDesignerInternal, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType.Subroutine, MethodVisibilityType.Internal, "'DoNext({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType.Event, MethodVisibilityType.Internal, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("Cancel", MethodType.Event, MethodVisibilityType.Internal, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType.Subroutine, MethodVisibilityType.PrivateDesignerInternal, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Next", MethodType.Event, MethodVisibilityType.Internal, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType.Event, MethodVisibilityType.Internal, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType.Event, MethodVisibilityType.Internal, "'Finish({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType.Subroutine, MethodVisibilityType.Internal, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType.Event, MethodVisibilityType.Internal, "TextBlock_Title_{InternalName}.Click", true)]

	public partial class WizardMainNode :
		BaseDesignerNode,
		IAbstractWebFormGenerator,
		INodeGetDefaultValue,
		IGetCommands,
		IVariablesGenerator,
		IMethodsGenerator,
		INodeIsVisibleProperty,
		IDynamicMethodsGenerator,
		ICardComponent
	{
		/// <summary>
		/// Produces only a comment line, giving the user's load-step subroutine an empty body to
		/// fill in.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder eventBody = new StringBuilder();
			var varWizardStep = (string)GetPropValue("WizardStep");
			string isFinishVar = (string)GetPropValue("IsFinish");
			// SDT loading text is written first, so it comes before all of the step logic in the
			// event body.
			LoadSDTCode(eventBody);
			WebFormNode parentForm = this.Container.ParentTypeReference as WebFormNode;
			// QueueCommand and FlushCommands are called on the same builder around the whole
			// If/Else block, so whatever the form adds is placed before and after this event's
			// logic.
			parentForm.QueueCommand(eventBody);
			// Finish branch: IsValidWizard is reset to True before the user's before-complete
			// subroutine runs, so that subroutine decides validity by setting the variable to
			// False.
			eventBody.AppendLine("If &" + isFinishVar);
			eventBody.AppendLine("&" + GetPropValue("IsValidWizard") + " = True");
			eventBody.AppendLine("Do " + GetPropValue("UserBeforeCompleteWizard"));
			eventBody.AppendLine("If &" + GetPropValue("IsValidWizard"));
			// When there is no WizardStepsNode child, the step variable is not reassigned, but the
			// step is still reloaded below.
			var steps = GetChildByType<WizardStepsNode>();
			if (steps != null)
			{
				// Moves the step one past the last defined step; with three WizardStepNode
				// children, the emitted line assigns 4 to the step variable.
				eventBody.AppendLine(string.Format("&{0} = {1}",
								varWizardStep,
								steps.GetChildrenByType<WizardStepNode>().Count() + 1)); 
			}
			// The reload is emitted inside the validity check, so an invalid wizard stays on its
			// current step.
			LoadStepMethodToCall(eventBody, true);
			eventBody.AppendLine("EndIf");
			eventBody.AppendLine("Else");
			// Non-finish branch: advances one step and clears IsFinish before reloading, then
			// calls the user's after-next hook last, so the hook runs after the new step is
			// loaded.
			eventBody.AppendLine("&" + varWizardStep + "=  &" + varWizardStep + " + 1");
			eventBody.AppendLine("&" + isFinishVar + " = False");
			LoadStepMethodToCall(eventBody, true);
			eventBody.AppendLine("Do " + GetPropValue("U_GlobalWizardNext"));
			eventBody.AppendLine("EndIf");
			parentForm.FlushCommands(eventBody);
			return eventBody.ToString();
		}

		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		/// <summary>
		/// Emits two guidance comments; the second names the IsValidWizard variable that the finish
		/// branch of the global Next event reads back after this subroutine runs.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder eventBody = new StringBuilder();
			eventBody.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			eventBody.AppendLine("// Validations can be performed in this method. Set the &" + GetPropValue("IsValidWizard") + " variable to False if the wizard data is invalid");

			return eventBody.ToString();
		}

		/// <summary>
		/// The generated DoNext does not change the step itself; it only raises the wizard confirm
		/// global event, and GoToStep relies on it for forward moves.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}

		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder eventBody = new StringBuilder();
			var varWizardStep = (string)GetPropValue("WizardStep");

			// The guard stops the step from going below 1; on step 1 the generated subroutine does
			// nothing.
			eventBody.AppendLine("If &" + varWizardStep + " > 1");
			eventBody.AppendLine(" &" + varWizardStep + " =  &" + varWizardStep + " - 1");
			LoadStepMethodToCall(eventBody, false);
			eventBody.AppendLine("EndIf");

			return eventBody.ToString();
		}

        [BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder eventBody = new StringBuilder();

			var stepNumberVar = (string)GetPropValue("StepNumber");
			var wizardStep = (string) GetPropValue("WizardStep");				

			// Forward jumps call DoNext instead of assigning StepNumber, so the target number is
			// not applied directly; for example, with current step 2 and target 4, only DoNext
			// runs.
			eventBody.AppendLine("If &" + stepNumberVar + " > &" + wizardStep);
			eventBody.AppendLine("Do " + GetPropValue("DoNext"));
			eventBody.AppendLine("Else");
			// Backward jumps assign the target and reload; for example, current 3 and target 1
			// sets the step to 1. Equal values fail both checks and generate no action.
			eventBody.AppendLine("If &" + stepNumberVar + " < &" + wizardStep);
				eventBody.AppendLine("&" + wizardStep + " = &" + stepNumberVar);
				LoadStepMethodToCall(eventBody, false);
            eventBody.AppendLine("EndIf");
			eventBody.AppendLine("EndIf");

			return eventBody.ToString();
		}
	}
}
