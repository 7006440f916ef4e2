/*
 * Generates the procedural source text for a wizard panel node's events and subroutines: each
 * method is bound by an attribute to a method definition declared on the class and returns the
 * statements for it as a string. The emitted code moves a 1-based step variable forward, backward,
 * to a chosen step, or past the last step to finish, and then emits step loading through the
 * shared LoadStepMethodToCall helper. The Next event, GoToStep and the Finish path converge on
 * FinishSub, which runs the user validation hook before completing. Every variable and subroutine
 * name is made specific to this node by passing this.Name to ParseHelper.
 */
using System;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Parsers;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using System.Linq;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the controls, variables and subroutines this node contributes to the
	// panel, each with a name template containing {InternalName}; the generator methods below
	// refer to them through members such as WizardStep, IsFinish and FinishSub.
	[NodeDefinitionAttribute("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDefAttribute("TableMainWizard", ControlType_Enum.TABLE, ControlVisibilityType_Enum.USER, "TableMainWizard_{InternalName}")]
	[ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.TABLE, ControlVisibilityType_Enum.USER, "ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDefAttribute("WizardStepComponent", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.USER, "StepComponent_{InternalName}")]
	[ControlDefAttribute("SELDAZOWizardStepsUC", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.USER, "SELDAZOWizardStepsUC_{InternalName}")]
	[ControlDefAttribute("Previous", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.USER, "Previous_{InternalName}")]
	[ControlDefAttribute("Next", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.USER, "Next_{InternalName}")]
	[ControlDefAttribute("Cancel", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.USER, "Cancel_{InternalName}")]
	[ControlDefAttribute("Finish", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.USER, "Finish_{InternalName}")]
	[ControlDefAttribute("Description", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.USER, "Description_{InternalName}")]

	[VariableDefAttribute("Steps", VariableVisibilityType_Enum.USER, "Steps_{InternalName}")]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.USER, "WizardData_{InternalName}")]
	[VariableDefAttribute("WizardStep", VariableVisibilityType_Enum.USER, "WizardStep_{InternalName}")]
	[VariableDefAttribute("StepNumber", VariableVisibilityType_Enum.USER, "StepNumber_{InternalName}")]
	[VariableDefAttribute("Step", VariableVisibilityType_Enum.USER, "Step_{InternalName}")]
	[VariableDefAttribute("AuxIndex", VariableVisibilityType_Enum.USER, "Index_{InternalName}")]
	[VariableDefAttribute("IncreaseStep", VariableVisibilityType_Enum.USER, "IncreaseStep_{InternalName}")]
	[VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.USER, "IsValid_{InternalName}")]
	[VariableDefAttribute("IsWizardStepAvailable", VariableVisibilityType_Enum.USER, "IsWizardStepAvailable_{InternalName}")]
	[VariableDefAttribute("WizardSDT", VariableVisibilityType_Enum.USER, "WizardSDT_{InternalName}")]
	[VariableDefAttribute("IsFinish", VariableVisibilityType_Enum.USER, "IsFinish_{InternalName}")]

	[MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_AfterComplete({InternalName})'")]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_WizardNext'")]
	[MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_BeforeComplete({InternalName})'")]
	[MethodDefAttribute("UserLoadStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_LoadStep({InternalName})'")]
	[MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDefAttribute("Next", MethodType_Enum.EVENT, MethodVisibilityType_Enum.USER, "'Next({InternalName})'")]
	[MethodDefAttribute("Previous", MethodType_Enum.EVENT, MethodVisibilityType_Enum.USER, "'Previous({InternalName})'")]
	[MethodDefAttribute("DoNext", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.USER, "'DoNext({InternalName})'")]
	[MethodDefAttribute("DoPrevious", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.USER, "'DoPrevious({InternalName})'")]
	[MethodDefAttribute("FinishSub", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.USER, "'FinishSub({InternalName})'")]
	[MethodDefAttribute("Finish", MethodType_Enum.EVENT, MethodVisibilityType_Enum.USER, "'Finish({InternalName})'")]
	[MethodDefAttribute("Cancel", MethodType_Enum.EVENT, MethodVisibilityType_Enum.USER, "'Cancel({InternalName})'")]
	[MethodDefAttribute("LoadStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.USER, "'LoadStep({InternalName})'")]
	[MethodDefAttribute("GoToStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.USER, "'GoToStep({InternalName})'")]
	[MethodDefAttribute("GlobalWizardNext", MethodType_Enum.EVENT, MethodVisibilityType_Enum.USER, "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.USER, "'LoadConditionalStepController({InternalName})'")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, ICardComponent, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IMethodsGenerator, IDynamicMethodsGenerator
	{
		// Builds the wizard-next event: if the finish flag is set it finishes, possibly after a
		// confirmation, otherwise it advances one step, clears the flag, loads the new step and
		// calls the user hook. Example: step 2 with the flag False becomes step 3, step 3 is
		// loaded, then 'U_WizardNext' runs.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
				public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder lines = new StringBuilder();
			String WizardStepVariable = ParseHelper.GetVariableName(WizardStep, this.Name);
			String IsFinishVariable = ParseHelper.GetVariableName(IsFinish, this.Name);

			// The SDT loading code is emitted first, ahead of the finish-flag test.
			LoadSDTCode(lines);

			// PanelNode is read only in the Conditional branch, where its property values name the
			// panel-level confirmation variables and dialog.
			WebFormNode PanelNode = Node.GetRelatedParentNode(this) as WebFormNode;

			AddLine(lines, "If &" + IsFinishVariable);

			// In conditional mode the emitted code sets the confirmation message, runs the
			// RequiredConfirm subroutine, and then either records FinishSub's name as a string
			// literal and shows the confirm dialog, or finishes at once when no confirmation is
			// required.
			if(Confirm == ConfirmTypeEnum.Conditional)
			{
				AddLine(lines, "&" + PanelNode.Get(PropertiesAPIMatrix.ConfirmMessage) + " = " + ConfirmMessage);

				AddLine(lines, "Do " + ParseHelper.GetMethodName(RequiredConfirm, this.Name));

				AddLine(lines, "If &" + PanelNode.Get(PropertiesAPIMatrix.ConfirmationRequired) + " = True");

				AddLine(lines, "&" + PanelNode.Get(PropertiesAPIMatrix.ConfirmationSubId) + " = !\"" + ParseHelper.GetMethodName(FinishSub, this.Name) + "\"");

				AddLine(lines, PanelNode.Get(PropertiesAPIMatrix.ConditionalConfirmDialog) + ".ConfirmMessage = &" + PanelNode.Get(PropertiesAPIMatrix.ConfirmMessage));
				AddLine(lines, PanelNode.Get(PropertiesAPIMatrix.ConditionalConfirmDialog) + ".Visible = True");

				AddLine(lines, "Else");

				AddLine(lines, "Do " + ParseHelper.GetMethodName(FinishSub, this.Name));

				AddLine(lines, "EndIf");
			}
			else
			{
				AddLine(lines, "Do " + ParseHelper.GetMethodName(FinishSub, this.Name));
			}

			AddLine(lines, "Else");

			// The step is incremented before the load call is emitted, so the load acts on the new
			// step. The finish flag is reset to False in this branch.
			AddLine(lines, "&" + WizardStepVariable + " = &" + WizardStepVariable + " + 1");

			AddLine(lines, "&" + IsFinishVariable + " = False");

			// The helper gets true on the forward and finish paths in this class and false on the
			// backward paths (DoPrevious, GoToStep).
			LoadStepMethodToCall(lines, true);

			AddLine(lines, "Do " + ParseHelper.GetMethodName(this.U_GlobalWizardNext, this.Name));

			AddLine(lines, "EndIf");

			return lines.ToString();
		}

		// Builds the finish subroutine. Validity is tested twice because the user before-complete
		// hook between the two tests may set the valid flag to False, which stops completion.
		[BaseDesignerNodeMethodImplementer("FinishSub")]
				public string GenerateFinishSubroutine()
		{
			StringBuilder lines = new StringBuilder();
			String IsValidWizardVariable = ParseHelper.GetVariableName(IsValidWizard, this.Name);
			String WizardStepVariable = ParseHelper.GetVariableName(WizardStep, this.Name);
			AddLine(lines, "If &" + IsValidWizardVariable + " = True");
			AddLine(lines, "Do " + ParseHelper.GetMethodName(this.UserBeforeCompleteWizard, this.Name));
			AddLine(lines, "If &" + IsValidWizardVariable);
			WizardStepsNode wizSteps = this.GetChildByType<WizardStepsNode>();

			if (wizSteps != null)
			{
				// Moves the step one past the last defined step; with three WizardStepNode
				// children the step becomes 4. Without a WizardStepsNode child the step is left
				// unchanged, but the load call is still emitted.
				AddLine(lines, string.Format("&{0} = {1}", WizardStepVariable, wizSteps.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(lines, true);
			AddLine(lines, "EndIf");
			AddLine(lines, "EndIf");
			return lines.ToString();
		}

		// Default body of the user hook run after each Next: a single comment line for the user to
		// replace.
		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
				public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		// Default body of the user before-complete hook: comments pointing to the valid flag that
		// FinishSub re-checks after this hook returns.
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
				public string GenerateUserFinishWizardSub()
		{
			StringBuilder lines = new StringBuilder();

			AddLine(lines, "// Use this subrutine to execute custom code before the wizard is completed");
			AddLine(lines, "// Validations can be performed in this method. Set the &" + ParseHelper.GetVariableName(IsValidWizard, this.Name) + " variable to False if the wizard data is invalid");

			return lines.ToString();
		}

		// Emits only a call to SELDAZO_WizardConfirm on the web component name the parent
		// WebFormNode gives this node. Unlike DoPrevious, it emits no change to the step variable.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			WebFormNode parent = this.GetRelatedParentNode<WebFormNode>();
			return string.Format(@"{0}.SELDAZO_WizardConfirm()", parent.GetWebComponentName(this, true));
		}
		// Builds the step-back subroutine. The guard keeps the step at least 1: at step 1 nothing
		// happens, while at step 3 the step becomes 2 and step 2 is loaded.
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
				public string GenerateDoPreviousSub()
		{
			StringBuilder lines = new StringBuilder();

			string WizardStepVariable = ParseHelper.GetVariableName(WizardStep, this.Name);

			AddLine(lines, "If &" + WizardStepVariable + " > 1");
			AddLine(lines, " &" + WizardStepVariable + " =  &" + WizardStepVariable + " - 1");

			LoadStepMethodToCall(lines, false);

			AddLine(lines, "EndIf");

			return lines.ToString();
		}

		// Builds the jump subroutine. A forward target goes through DoNext rather than setting the
		// step directly, a backward target sets the step and loads it, and an equal target emits
		// nothing. Example: at step 4, StepNumber 2 gives step 2, and StepNumber 5 runs DoNext.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
				public string GenerateGoToStepSub()
		{
			StringBuilder lines = new StringBuilder();

			string StepNumberVariable = ParseHelper.GetVariableName(StepNumber, this.Name);
			string WizardStepVariable = ParseHelper.GetVariableName(WizardStep, this.Name);

			AddLine(lines, "If &" + StepNumberVariable + " > &" + WizardStepVariable);
			AddLine(lines, "Do " + ParseHelper.GetMethodName(DoNext, this.Name));
			AddLine(lines, "Else");
			// The nested If keeps a target equal to the current step from reloading that step.
			AddLine(lines, "If &" + StepNumberVariable + " < &" + WizardStepVariable);
			AddLine(lines,"&" + WizardStepVariable + " = &" + StepNumberVariable);
			LoadStepMethodToCall(lines, false);
			AddLine(lines, "EndIf");
			AddLine(lines, "EndIf");

			return lines.ToString();
		}
	}
}
