/*
 * Generates source text for a wizard node in a web panel designer. The attributes register the
 * controls, variables, events and subroutines the node owns, and the methods here return the
 * bodies of several of them as strings. The LoadStep body switches on the current step variable:
 * it puts each step's component into one shared component control and sets which buttons are
 * visible. The global Next event either moves forward one step or, on the last step, validates and
 * jumps to a completion step one past the last real step. Both number the steps from 1 in child
 * order, so they must stay consistent. The user subroutines shown return only comments as starter
 * bodies.
 */
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys passed below to GetParentRelValue, GetVariableValue and GetMethodNameCall match the
	// first argument of these definitions. Each name template carries the {InternalName}
	// placeholder.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "TextBlock_Title_{InternalName}.Click", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "CollapsibleImage_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Next_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "TableMainWizard_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TextBlock_Title_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'DoNext({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Finish({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'LoadConditionalStepController({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Emits a Do Case over the step variable, with one case per WizardStepNode child plus one
		// completion case, and then always calls the user LoadStep hook.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder src = new StringBuilder();
			// These resolve to the generated control names for the buttons, not to runtime values.
			string nextButton = (string)GetParentRelValue("Next");
			string previousButton = (string)GetParentRelValue("Previous");
			string finishButton = (string)GetParentRelValue("Finish");
			// The Cancel button is resolved and toggled only when HasCancelAction is true, so no
			// Cancel lines are emitted otherwise.
			bool needShowCancelButton = HasCancelAction();
			string cancelButton = string.Empty;
			if (needShowCancelButton)
				cancelButton = (string)GetParentRelValue("Cancel");
			// Every step component and the completion panel are created with the wizard SDT
			// serialized to JSON.
			string wizardData = (string)GetVariableValue("WizardSDT") + ".ToJson()";

			// These defaults are emitted before the Do Case, so each case only overrides what
			// differs from a middle step: Next and Previous shown, Finish hidden, IsFinish false.
			src.AppendLine(nextButton + ".Visible = True");
			src.AppendLine(previousButton + ".Visible = True");
			src.AppendLine(finishButton + ".Visible = False");
			src.AppendLine("&" + GetVariableValue("IsFinish") + " = False");
			if (needShowCancelButton)
				src.AppendLine(cancelButton + ".Visible = True");
			src.AppendLine("Do Case");

			WizardStepsNode steps = this.GetChildByType<WizardStepsNode>();
			int i = 1;
			if (steps != null)
			{
				// The count is taken up front so the loop can recognise the last step while
				// emitting it.
				int stepsCount = steps.GetChildrenByType<WizardStepNode>().Count();
				foreach (WizardStepNode item in steps.GetChildrenByType<WizardStepNode>())
				{
					src.AppendLine(string.Format("Case &{0} = {1}", GetVariableValue("WizardStep"), i));
					src.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetParentRelValue("WizardStepComponent"), item.StepComponent.GetObject(Instance.Model).Name, wizardData));
					// With three steps, case 1 hides Previous, and case 3 hides Next, shows Finish
					// and sets IsFinish true. With a single step, both branches apply to case 1.
					if (i == 1)
					{
						src.AppendLine(previousButton + ".Visible = False");
					}

					// IsFinish set here is what the global Next event tests to choose between
					// finishing and advancing.
					if (i == stepsCount)
					{
						src.AppendLine(nextButton + ".Visible = False");
						src.AppendLine(finishButton + ".Visible = True");
						src.AppendLine("&" + GetVariableValue("IsFinish") + " = True");
					}
					i++;
				}

				// After the loop, i equals the step count plus one. This extra case is the
				// completion state that the global Next event jumps to on a valid finish.
				src.AppendLine(string.Format("Case &{0} = {1}", GetVariableValue("WizardStep"), i));
				// The after-complete panel is optional. If it is unset or its object cannot be
				// resolved, the completion case still hides the buttons and runs the
				// after-complete hook without loading a component.
				if (AfterCompletePanel != null && AfterCompletePanel.GetObject(Instance.Model) != null)
				{
					src.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetParentRelValue("WizardStepComponent"), AfterCompletePanel.GetObject(Instance.Model).Name, wizardData));
				}
				if (needShowCancelButton)
					src.AppendLine(cancelButton + ".Visible = False");
				src.AppendLine(nextButton + ".Visible = False");
				src.AppendLine(previousButton + ".Visible = False");
				// Flags the steps user control as completed only in the completion case.
				src.AppendLine(GetParentRelValue("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				src.AppendLine("Do " + GetMethodNameCall("UserAfterCompleteSub"));
				src.AppendLine("EndCase");
			}

			// Placed after EndCase so the user hook runs after every step load, including the
			// completion case.
			src.AppendLine("Do " + GetMethodNameCall("UserLoadStep"));
			return src.ToString();
		}

		// Default body for the user hook, a single comment line left for hand-written code.
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		// Builds the global Next handler. On the last step it validates and moves to the
		// completion case. On any other step it increments the step and reloads.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder src = new StringBuilder();
			string step = (string)GetVariableValue("WizardStep");
			string isFinish = (string)GetVariableValue("IsFinish");
			// LoadSDTCode appends its code first, so its output precedes the before-complete event
			// and the step logic.
			LoadSDTCode(src);

			// The parent web form can inject code before and after the generated handler body
			// through these two raise calls.
			WebFormNode wfNode = this.GetParent() as WebFormNode;
			wfNode.RaiseBeforeCompleteWizardEvent(src);
			src.AppendLine("If &" + isFinish);
			// The validity flag is reset to True before the user sub runs. The user sub marks the
			// data invalid by setting it to False, and the step then stays unchanged.
			src.AppendLine("&" + GetVariableValue("IsValidWizard") + " = True");
			src.AppendLine("Do " + GetMethodNameCall("UserBeforeCompleteWizard"));
			src.AppendLine("If &" + GetVariableValue("IsValidWizard"));
			WizardStepsNode steps = base.GetChildByType<WizardStepsNode>();
			if (steps != null)
			{
				// Count plus one targets the completion case that GenerateLoadStepSub emits after
				// the last step. For three steps the step becomes 4.
				src.AppendLine(string.Format("&{0} = {1}", step, (steps.GetChildrenByType<WizardStepNode>().Count() + 1)));
			}
			// This load sits inside the validity If, so the step is reloaded only when validation
			// passed.
			LoadStepMethodToCall(src, true);
			src.AppendLine("EndIf");
			src.AppendLine("Else");
			// The non-final branch increments by exactly one and clears IsFinish before reloading.
			// The freshly loaded step sets IsFinish again if it is the last one.
			src.AppendLine("&" + step + "=  &" + step + " + 1");
			src.AppendLine("&" + isFinish + " = False");
			LoadStepMethodToCall(src, true);
			// The user Next hook runs only when advancing, not when finishing.
			src.AppendLine("Do " + GetMethodNameCall("U_GlobalWizardNext"));
			src.AppendLine("EndIf");
			// Emitted after the outer EndIf, so the form's after-complete code runs on both
			// branches.
			wfNode.RaiseAfterCompleteWizardEvent(src);

			return src.ToString();
		}

		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";

		}

		// Default body for the user validation hook. It only explains the IsValidWizard contract
		// that the global Next event checks.
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder src = new StringBuilder();
			src.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			src.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableValue("IsValidWizard") + " variable to False if the wizard data is invalid");
			return src.ToString();
		}

		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			// Next does not change the step itself. It emits a call to a global event, and that
			// event's handler is expected to do the stepping.
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}

		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder src = new StringBuilder();
			string step = (string)GetVariableValue("WizardStep");
			// Guards the lower bound: on step 1 the generated code does nothing, so the step never
			// drops below 1.
			src.AppendLine("If &" + step + " > 1");
			src.AppendLine(" &" + step + " =  &" + step + " - 1");
			// The step is reloaded only after it is decremented, and this load call sits inside
			// the If.
			LoadStepMethodToCall(src, false);
			src.AppendLine("EndIf");
			return src.ToString();
		}
	}
}
