/*
 * Generates the text of a wizard's subroutines and events for a web panel: the step-loading
 * subroutine, the handler for the global Next event, and placeholder bodies for user hooks. The
 * class attributes declare the variables, controls and methods the wizard uses. Each method marked
 * with BaseDesignerNodeMethodImplementer supplies the body for the MethodDef of the same name. The
 * Next handler either advances or completes the wizard by setting the step variable and then
 * emitting a step load. The step load's Do Case picks the web component for that step number. A
 * step number of the step count plus one is kept for the completed state.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Wrappers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template includes {InternalName}, so each generated variable, control and
	// subroutine name carries this node's internal name.
	[VariableDef("WizardStep", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "Index_{InternalName}", true)]
	[MethodDef("GoToStep", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.NOT_PRINTABLE, "'GoToStep({InternalName})'", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "WizardData_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "IsValid_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.LINK_EVENT, MethodVisibilityType_Enum.NOT_PRINTABLE, "TextBlock_Title_{InternalName}.Click", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.COMPOSITE_CONTROL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "TextBlock_Title_{InternalName}", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.VISIBLE_FUNCTIONAL_CODE, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.NOT_PRINTABLE, "'ToggleCollapsibleSection({InternalName})'", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "IsWizardStepAvailable_{InternalName}", true)]
	[MethodDef("LoadStep", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.NOT_PRINTABLE, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.VISIBLE_FUNCTIONAL_CODE, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.LINK_EVENT, MethodVisibilityType_Enum.NOT_PRINTABLE, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.VISIBLE_FUNCTIONAL_CODE, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.NOT_PRINTABLE, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.VISIBLE_FUNCTIONAL_CODE, "'U_WizardNext'", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "IsFinish_{InternalName}", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.VISIBLE_FUNCTIONAL_CODE, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.NOT_PRINTABLE, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.USER_DEFINED, MethodVisibilityType_Enum.NOT_PRINTABLE, "'DoPrevious({InternalName})'", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "Steps_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "StepComponent_{InternalName}", true)]
	[MethodDef("Finish", MethodType_Enum.LINK_EVENT, MethodVisibilityType_Enum.NOT_PRINTABLE, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.LINK_EVENT, MethodVisibilityType_Enum.NOT_PRINTABLE, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.LINK_EVENT, MethodVisibilityType_Enum.NOT_PRINTABLE, "'Previous({InternalName})'", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.LINK_EVENT, MethodVisibilityType_Enum.NOT_PRINTABLE, "'Next({InternalName})'", true)]
	[ControlDef("Previous", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "Previous_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "Cancel_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "Next_{InternalName}", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	
	[MethodDef("CollapsibleImageClick", MethodType_Enum.LINK_EVENT, MethodVisibilityType_Enum.NOT_PRINTABLE, "CollapsibleImage_{InternalName}.Click", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.COMPOSITE_CONTROL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.LITERAL, ControlVisibilityType_Enum.NOT_VISIBLE_PARAMETER, "TitleCell_Title_{InternalName}", true)]
	public partial class WizardMainNode
		: BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Builds the LoadStep subroutine body. It first sets the buttons to the middle-step state:
		// Next and Previous shown, Finish hidden, IsFinish False, and Cancel shown when
		// configured. It then emits a Do Case on the step variable, where each branch only
		// overrides what differs for that step. It ends with a call to the user LoadStep hook.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder GenerateSubMethod = new StringBuilder();

			string WizardNext = (string)GetArtObjectNameProperty("Next");
			string WizardPrevious = (string)GetArtObjectNameProperty("Previous");
			string WizardFinish = (string)GetArtObjectNameProperty("Finish");
			// The Cancel name is looked up only when a cancel action exists. Otherwise it stays
			// empty and no Cancel lines are emitted.
			bool HasCancel = HasCancelAction();
			string WizardCancel = string.Empty;

			if (HasCancel)
				WizardCancel = (string)GetArtObjectNameProperty("Cancel");

			// Each step component is created with the wizard SDT serialized as JSON, so every step
			// receives the shared wizard data as a string.
			string sdtString = GetPropertyValue("WizardSDT") + ".ToJson()";

			GenerateSubMethod.AppendLine(WizardNext + ".Visible = True");
			GenerateSubMethod.AppendLine(WizardPrevious + ".Visible = True");
			GenerateSubMethod.AppendLine(WizardFinish + ".Visible = False");
			GenerateSubMethod.AppendLine("&" + GetPropertyValue("IsFinish") + " = False");

			if (HasCancel)
				GenerateSubMethod.AppendLine(WizardCancel + ".Visible = True");

			GenerateSubMethod.AppendLine("Do Case");

			WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
			// Steps are numbered from 1, matching the values the Next handler assigns to the step
			// variable.
			int index = 1;

			if (stepsNode != null)
			{
				// The count is taken in a separate pass so the loop can recognize the last step.
				// Both enumerations must yield the same children in the same order.
				int stepCount = Enumerable.Count(stepsNode.GetChildrenByType<WizardStepNode>());

				foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
				{
					GenerateSubMethod.AppendLine(String.Format("Case &{0} = {1}", GetPropertyValue("WizardStep"), index));
					GenerateSubMethod.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetArtObjectNameProperty("WizardStepComponent"), step.WebComponent.GetKBObject(Instance.Model).Name, sdtString));

					// Example with three steps: branch 1 hides Previous, branch 3 hides Next,
					// shows Finish and sets IsFinish True, and branch 2 keeps the defaults. With a
					// single step, both overrides land in branch 1.
					if (index == 1)
						GenerateSubMethod.AppendLine(WizardPrevious + ".Visible = False");

					if (index == stepCount)
					{
						GenerateSubMethod.AppendLine(WizardNext + ".Visible = False");
						GenerateSubMethod.AppendLine(WizardFinish + ".Visible = True");
						GenerateSubMethod.AppendLine("&" + GetPropertyValue("IsFinish") + " = True");
					}

					index++;
				}

				// After the loop, index equals stepCount + 1. That is the value the Next handler
				// assigns on completion, so this branch is the completed state.
				GenerateSubMethod.AppendLine(String.Format("Case &{0} = {1}", GetPropertyValue("WizardStep"), index));

				// The after-complete panel is optional. When it is unset or can't be resolved in
				// the model, this branch swaps no component and only changes buttons and flags.
				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(Instance.Model) != null)
					GenerateSubMethod.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetArtObjectNameProperty("WizardStepComponent"), AfterCompletePanel.GetKBObject(Instance.Model).Name, sdtString));

				if (HasCancel)
					GenerateSubMethod.AppendLine(WizardCancel + ".Visible = False");

				GenerateSubMethod.AppendLine(WizardNext + ".Visible = False");
				GenerateSubMethod.AppendLine(WizardPrevious + ".Visible = False");
				// Marks the steps user control as completed, then runs the user after-complete
				// hook from inside the completion branch only.
				GenerateSubMethod.AppendLine(GetArtObjectNameProperty("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				GenerateSubMethod.AppendLine("Do " + GetComponentByType("UserAfterCompleteSub"));
				GenerateSubMethod.AppendLine("EndCase");
			}

			// This call sits outside the Do Case, so the user hook runs after every step load,
			// including the completion one.
			GenerateSubMethod.AppendLine("Do " + GetComponentByType("UserLoadStep"));

			return GenerateSubMethod.ToString();
		}
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			// Placeholder body for the user hook called at the end of LoadStep; it contains only a
			// comment.
			return "// This method is executed after a new step is loaded";
		}
		// Builds the handler for the global Next event. The emitted code comes in this order: the
		// SDT code, the parent form's next-event code, the step logic, and the parent form's
		// after-next code.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder GenerateSubMethod = new StringBuilder();

			string indexStepName = (string)this.GetPropertyValue("WizardStep");
			string IsFinish = (string)this.GetPropertyValue("IsFinish");

			LoadSDTCode(GenerateSubMethod);

			WebFormNode parentForm = (Instance.Parent as WebFormNode);
			parentForm.WizardNextEvent(GenerateSubMethod);

			// IsFinish was set by LoadStep, so Next on the last step means completion.
			// IsValidWizard is set True before the BeforeComplete hook, so the hook can veto by
			// setting it False. The step moves to completion only if the flag is still True.
			GenerateSubMethod.AppendLine("If &" + IsFinish);
			GenerateSubMethod.AppendLine("&" + GetPropertyValue("IsValidWizard") + " = True");
			GenerateSubMethod.AppendLine("Do " + GetComponentByType("UserBeforeCompleteWizard"));
			GenerateSubMethod.AppendLine("If &" + GetPropertyValue("IsValidWizard"));

			var WizardStepsSection = GetChildByType<WizardStepsNode>();

			if (WizardStepsSection != null)
			{
				// With three steps this assigns 4, which selects the completion branch of
				// LoadStep. When there is no steps section, no assignment is emitted.
				GenerateSubMethod.AppendLine(String.Format("&{0} = {1}", indexStepName, Enumerable.Count(WizardStepsSection.GetChildrenByType<WizardStepNode>()) + 1));
			}

			// Both branches emit the step load only after the step variable has been changed, so
			// the new step is the one loaded.
			LoadStepMethodToCall(GenerateSubMethod, true);

			GenerateSubMethod.AppendLine("EndIf");
			GenerateSubMethod.AppendLine("Else");
			// On any other step, the step advances by one and IsFinish is cleared. LoadStep sets
			// IsFinish again if the new step is the last.
			GenerateSubMethod.AppendLine("&" + indexStepName + "=  &" + indexStepName + " + 1");
			GenerateSubMethod.AppendLine("&" + IsFinish + " = False");

			LoadStepMethodToCall(GenerateSubMethod, true);

			// The user Next hook runs only when advancing, not when the wizard completes.
			GenerateSubMethod.AppendLine("Do " + GetComponentByType("U_GlobalWizardNext"));
			GenerateSubMethod.AppendLine("EndIf");

			parentForm.AfterWizardNextEvent(GenerateSubMethod);

			return GenerateSubMethod.ToString();
		}
		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			// Placeholder body for the user hook that runs after advancing; it contains only a
			// comment.
			return "// This method is executed after the Next action is performed in the wizard.";
		}
		// The generated body holds only guidance comments. Until a user adds code, IsValidWizard
		// keeps the True set by the Next handler and completion proceeds.
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder GenerateSubMethod = new StringBuilder();

			GenerateSubMethod.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			// The actual generated variable name is embedded, so the guidance names the variable
			// the user must set.
			GenerateSubMethod.AppendLine( "// Validations can be performed in this method. Set the &"+GetPropertyValue("IsValidWizard") +" variable to False if the wizard data is invalid");
			
			return GenerateSubMethod.ToString();
		}
		// The DoNext body only raises the global confirm event and does not change the step
		// itself.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}


	}
}
