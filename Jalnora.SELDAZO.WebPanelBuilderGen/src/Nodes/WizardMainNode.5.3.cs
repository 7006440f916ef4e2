/*
 * Emits source text for the subroutines that drive a multi-step wizard in a generated web panel.
 * GenerateLoadStepSub builds a Do Case block over the WizardStep variable: one case per
 * WizardStepNode found under the WizardStepsNode child, then a completion case numbered one past
 * the last step. GenerateFinishSubroutine emits code that validates, then sets WizardStep to that
 * same past-the-end number, so both generated subroutines must agree on the step numbering.
 * GenerateUserLoadStepSub supplies the default body of a user hook that the load subroutine calls
 * last.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Model.Editing;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, method and variable declared here carries an {InternalName} placeholder in
	// its name or call text. The generators below look these up through GetControlValue,
	// GetPropertyValue and GetPropertyValueString.
	[ControlDef(Description = "TableMainWizard", Type = ControlType_Enum.TABLE, ControlVisibility = ControlVisibilityType_Enum.IN_DESIGNER, IsStatic = true, ControlName = "TableMainWizard_{InternalName}")]
	[ControlDef(Description = "ResponsiveTable_ContainerNode", Type = ControlType_Enum.TABLE, ControlVisibility = ControlVisibilityType_Enum.IN_DESIGNER, IsStatic = true, ControlName = "ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDef(Description = "Previous", Type = ControlType_Enum.BUTTON, ControlVisibility = ControlVisibilityType_Enum.IN_DESIGNER, IsStatic = true, ControlName = "Previous_{InternalName}")]
	[ControlDef(Description = "SELDAZOWizardStepsUC", Type = ControlType_Enum.BUTTON, ControlVisibility = ControlVisibilityType_Enum.IN_DESIGNER, IsStatic = true, ControlName = "SELDAZOWizardStepsUC_{InternalName}")]
	[ControlDef(Description = "Description", Type = ControlType_Enum.BUTTON, ControlVisibility = ControlVisibilityType_Enum.IN_DESIGNER, IsStatic = true, ControlName = "Description_{InternalName}")]
	[ControlDef(Description = "WizardStepComponent", Type = ControlType_Enum.BUTTON, ControlVisibility = ControlVisibilityType_Enum.IN_DESIGNER, IsStatic = true, ControlName = "StepComponent_{InternalName}")]
	[ControlDef(Description = "Cancel", Type = ControlType_Enum.BUTTON, ControlVisibility = ControlVisibilityType_Enum.IN_DESIGNER, IsStatic = true, ControlName = "Cancel_{InternalName}")]
	[ControlDef(Description = "Finish", Type = ControlType_Enum.BUTTON, ControlVisibility = ControlVisibilityType_Enum.IN_DESIGNER, IsStatic = true, ControlName = "Finish_{InternalName}")]
	[ControlDef(Description = "Next", Type = ControlType_Enum.BUTTON, ControlVisibility = ControlVisibilityType_Enum.IN_DESIGNER, IsStatic = true, ControlName = "Next_{InternalName}")]
	
	[MethodDef(Name = "FinishSub", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "'FinishSub({InternalName})'")]
	[MethodDef(Name = "UserAfterCompleteSub", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PUBLIC, CallableWhen = "'U_AfterComplete({InternalName})'")]
	[MethodDef(Name = "UserLoadStep", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PUBLIC, CallableWhen = "'U_LoadStep({InternalName})'")]
	[MethodDef(Name = "UserBeforeCompleteWizard", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PUBLIC, CallableWhen = "'U_BeforeComplete({InternalName})'")]
	[MethodDef(Name = "GlobalWizardNext", Type = MethodType_Enum.EVENT, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDef(Name = "U_GlobalWizardNext", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PUBLIC, CallableWhen = "'U_WizardNext'")]
	[MethodDef(Name = "InitializeWizardSDT", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PUBLIC, CallableWhen = "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef(Name = "Next", Type = MethodType_Enum.EVENT, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "'Next({InternalName})'")]
	[MethodDef(Name = "Finish", Type = MethodType_Enum.EVENT, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "'Finish({InternalName})'")]
	[MethodDef(Name = "Previous", Type = MethodType_Enum.EVENT, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "'Previous({InternalName})'")]
	[MethodDef(Name = "DoNext", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "'DoNext({InternalName})'")]
	[MethodDef(Name = "DoPrevious", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "'DoPrevious({InternalName})'")]
	[MethodDef(Name = "GoToStep", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "'GoToStep({InternalName})'")]
	[MethodDef(Name = "Cancel", Type = MethodType_Enum.EVENT, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "'Cancel({InternalName})'")]
	[MethodDef(Name = "LoadStep", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen="'LoadStep({InternalName})'")]
	[MethodDef(Name = "ConfirmNo", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PUBLIC, CallableWhen = "'U_ConfirmNo({InternalName})'", IsStatic = false)]
	[MethodDef(Name = "LoadConditionalStepControler", Type = MethodType_Enum.SUBROUTINE, Visibility = MethodVisibilityType_Enum.PRIVATE, CallableWhen = "'LoadConditionalStepController({InternalName})'")]
	[VariableDef(Name = "WizardSDT", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "WizardSDT_{InternalName}", UseFriendlyName = true)]
	[VariableDef(Name = "Step", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "Step_{InternalName}", UseFriendlyName = true)]
	[VariableDef(Name = "IsWizardStepAvailable", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "IsWizardStepAvailable_{InternalName}", UseFriendlyName = true)]
	[VariableDef(Name = "WizardData", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "WizardData_{InternalName}", UseFriendlyName = true)]
	[VariableDef(Name = "StepNumber", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "StepNumber_{InternalName}", UseFriendlyName = true)]
	[VariableDef(Name = "Steps", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "Steps_{InternalName}", UseFriendlyName = true)]
	[VariableDef(Name = "AuxIndex", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "Index_{InternalName}", UseFriendlyName = true)]
	[VariableDef(Name = "IsFinish", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "IsFinish_{InternalName}", UseFriendlyName = true)]
	[VariableDef(Name = "IsValidWizard", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "IsValid_{InternalName}", UseFriendlyName = true)]
	[VariableDef(Name = "IncreaseStep", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "IncreaseStep_{InternalName}", UseFriendlyName = true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[VariableDef(Name = "WizardStep", Visibility = VariableVisibilityType_Enum.PRIVATE, InternalName = "WizardStep_{InternalName}", UseFriendlyName = true)]

    /// <summary> The Wizard node generates the proper code for creating a Wizard inside a WebPanel.</summary>
	public partial class WizardMainNode : BaseDesignerNode, ICardComponent, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator
	{
		// Generated control flow resets the buttons to the middle-step state, lets the matching
		// case adjust them, and finally calls the user load hook.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The names are easy to mix up: value2 holds the Next control, value holds Previous
			// and value3 holds Finish. Each result is cast to string, so GetControlValue must
			// return a string for these controls.
			string value2 = (string)this.GetControlValue("Next");
			string value = (string)this.GetControlValue("Previous");
			string value3 = (string)this.GetControlValue("Finish");
			WizardStepsNode childByType = this.GetChildByType<WizardStepsNode>();
			bool hasCancelAction = this.HasCancelAction();
			// The Cancel control name stays empty when there is no cancel action. Every later use
			// of value4 is guarded by the same hasCancelAction flag, so the empty string is never
			// emitted.
			string value4 = string.Empty;
			if (hasCancelAction)
			{
				value4 = (string)this.GetControlValue("Cancel");
			}
			// This is the text of an expression, not a value. It is later prefixed with & and
			// passed to each step component's Create call, for example
			// Create(&WizardSDT_X.ToJson()).
			string value5 = this.GetPropertyValue("WizardSDT") + ".ToJson()";
			// These four lines set the defaults for a middle step: Next and Previous shown, Finish
			// hidden and IsFinish false. The first and last cases below override only what differs
			// from this.
			stringBuilder.AppendLine($"{value2}.Visible = True");
			stringBuilder.AppendLine($"{value}.Visible = True");
			stringBuilder.AppendLine($"{value3}.Visible = False");
			stringBuilder.AppendLine(string.Format("&{0} = False", "IsFinish".GetPropertyValueString(this)));
			if (hasCancelAction)
				stringBuilder.AppendLine($"{value4}.Visible = True");
			stringBuilder.AppendLine("Do Case");
			// Step numbers in the generated cases are 1-based, matching the order in which
			// GetChildrenByType yields the step nodes.
			int stepIndex = 1;
			if (childByType != null)
			{
				// The step total is taken before the loop so that the last step can be recognised
				// while iterating.
				int stepCount = childByType.GetChildrenByType<WizardStepNode>().Count<WizardStepNode>();
				foreach (WizardStepNode step in childByType.GetChildrenByType<WizardStepNode>())
				{
					// With three step nodes this emits Case &WizardStep = 1, 2 and 3, each loading
					// that step's component object into the shared WizardStepComponent control.
					stringBuilder.AppendLine(string.Format("Case &{0} = {1}", this.GetPropertyValue("WizardStep"), stepIndex));
					stringBuilder.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", this.GetControlValue("WizardStepComponent"), step.Component.GetObject(this.KBObject.Model).Name, value5));
					// Only the first step hides Previous.
					if (stepIndex == 1)
						stringBuilder.AppendLine($"{value}.Visible = False");
					// The last step swaps Next for Finish and sets IsFinish true. With a single
					// step, both this branch and the first-step branch apply, so Next and Previous
					// are hidden and only Finish remains.
					if (stepIndex == stepCount)
					{
						stringBuilder.AppendLine($"{value2}.Visible = False");
						stringBuilder.AppendLine($"{value3}.Visible = True");
						stringBuilder.AppendLine(string.Format("&{0} = True", "IsFinish".GetPropertyValueString(this)));
					}
					stepIndex++;
				}
				// After the loop, stepIndex equals the step count plus one, for example 4 for
				// three steps. This is the completion case that GenerateFinishSubroutine jumps to.
				stringBuilder.AppendLine(string.Format("Case &{0} = {1}", this.GetPropertyValue("WizardStep"), stepIndex));
				// The after-complete panel is loaded only when both the reference and the object
				// it resolves to are present. Otherwise the completion case leaves the step
				// component's object unchanged.
				if (this.AfterCompletePanel != null && this.AfterCompletePanel.GetObject(this.KBObject.Model) != null)
					stringBuilder.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", this.GetControlValue("WizardStepComponent"), this.AfterCompletePanel.GetObject(this.KBObject.Model).Name, value5));
				if (hasCancelAction)
					stringBuilder.AppendLine($"{value4}.Visible = False");
				// On completion all navigation is hidden, the steps user control is marked
				// completed and the user's after-complete hook runs, all inside the completion
				// case.
				stringBuilder.AppendLine($"{value2}.Visible = False");
				stringBuilder.AppendLine($"{value}.Visible = False");
				stringBuilder.AppendLine(this.GetControlValue("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				stringBuilder.AppendLine($"{"Do " + "UserAfterCompleteSub".GetPropertyValueString(this)}");
				stringBuilder.AppendLine("EndCase");
			}
			// The call sits after the case block, so the user load hook runs for every step value,
			// including the completion case.
			stringBuilder.AppendLine("Do " + "UserLoadStep".GetPropertyValueString(this));
			return stringBuilder.ToString();
		}
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			// The default body is only a comment in the generated code, which leaves the hook as
			// an empty subroutine for the user to fill in.
			return "// This method is executed after a new step is loaded";
		}
		// The generated subroutine runs the user's pre-completion check and, only if it passes,
		// jumps to the completion step.
		[BaseDesignerNodeMethodImplementer("FinishSub")]
		public string GenerateFinishSubroutine()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string value2 = (string)this.GetPropertyValue("WizardStep");
			// IsValidWizard is set True before UserBeforeCompleteWizard runs, so the hook can
			// cancel completion by setting it False. The If that follows tests the value the hook
			// leaves.
			stringBuilder.AppendLine(string.Format("&{0} = True", "IsValidWizard".GetPropertyValueString(this)));
			stringBuilder.AppendLine($"Do {"UserBeforeCompleteWizard".GetPropertyValueString(this)}");
			stringBuilder.AppendLine($"If &{"IsValidWizard".GetPropertyValueString(this)}");
			WizardStepsNode childByType = this.GetChildByType<WizardStepsNode>();
			if (childByType != null)
				stringBuilder.AppendLine(string.Format("&{0} = {1}", value2, childByType.GetChildrenByType<WizardStepNode>().Count<WizardStepNode>() + 1));
			// Whatever LoadStepMethodToCall appends stays inside the If, because the EndIf is
			// written after it, so invalid input never triggers it.
			this.LoadStepMethodToCall(stringBuilder, true);
			stringBuilder.AppendLine("EndIf");
			return stringBuilder.ToString();
		}
	}
}
