/*
 * Builds, as text, the generated code for a wizard node of a web panel designer. The attributes
 * declare the hidden controls, variables, events and subroutines the node contributes. The methods
 * emit the bodies of some of those members. The LoadStep subroutine loads the current step's panel
 * into one shared web component and sets which navigation buttons are visible, with one extra case
 * past the last step for completion. The global WizardNext event either advances the step counter
 * or, on the last step, validates through a user subroutine and then jumps to that completion
 * case.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing.Design;

using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Commands;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below embeds {InternalName}, so each wizard node's controls, variables
	// and methods carry its own internal name; the MethodDef entries marked Visible are the
	// user-facing subroutines whose default bodies are placeholder comments.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.SectionControl, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}", true)]
		[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "SELDAZOWizardStepsUC_{InternalName}", true)]
		[ControlDef("Previous", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "Previous_{InternalName}", true)]
		[ControlDef("Next", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "Next_{InternalName}", true)]
		[ControlDef("Finish", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "Finish_{InternalName}", true)]
		[ControlDef("Cancel", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "Cancel_{InternalName}", true)]
		[ControlDef("TableMainWizard", ControlType_Enum.SectionControl, ControlVisibilityType_Enum.Hidden, "TableMainWizard_{InternalName}", true)]		
			[ControlDef("WizardStepComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "StepComponent_{InternalName}", true)]
			[ControlDef("TitleCell", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "TitleCell_Title_{InternalName}", true)]
				[ControlDef("TitleContainerTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "TitleContainerTable_{InternalName}", true)]
					[ControlDef("TitleTextblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}", true)]					
					[ControlDef("Description", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "Description_{InternalName}", true)]					
					[ControlDef("Icon", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "Icon_{InternalName}", true)]					
					[ControlDef("CollapsibleImageContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "CollapsibleImageContainer_{InternalName}", true)]
						[ControlDef("CollapsibleImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}", true)]

	
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Hidden, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Hidden, "StepNumber_{InternalName}", true)]	
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Hidden, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Hidden, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Hidden, "IsValid_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Hidden, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Hidden, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Hidden, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Hidden, "IsFinish_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Hidden, "Steps_{InternalName}", true)]


	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Previous({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Next({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'GoToStep({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_WizardNext'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DoPrevious({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'DoNext({InternalName})'", true)]
	
	public partial class WizardMainNode: BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{        
		// Emits the LoadStep subroutine body that GlobalWizardNext reaches through
		// LoadStepMethodToCall, so step numbers here must match the value that event assigns on
		// completion.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();
            string previous, next, finish;
            string cancel;
			bool thereIsCancel;
			string serializeSdt;
			WizardStepsNode wizardStepsNode;
			// Control names are resolved once up front because each case below reuses them to
			// override the defaults.
			next = (string)GetControlName("Next");
			previous = (string)GetControlName("Previous");
			finish = (string)GetControlName("Finish");
			// The Cancel control is referenced only when HasCancelAction is true, so no line
			// naming it is emitted for wizards without a cancel action.
			thereIsCancel = HasCancelAction();
			cancel = string.Empty;
			if(thereIsCancel)
			{
				cancel = (string)GetControlName("Cancel");
			}
			// The SDT is passed to every step panel as JSON text, so each panel is created from
			// the current wizard data rather than from a shared reference.
			serializeSdt = GetVariableName("WizardSDT") + ".ToJson()";
			// These default visibilities apply to middle steps; the first and last cases below
			// override Previous, Next and Finish after the defaults are set.
			sb.AppendLine(string.Format("{0}.Visible = True", next));
			sb.AppendLine(string.Format("{0}.Visible = True", previous));
			sb.AppendLine(string.Format("{0}.Visible = False", finish));
			sb.AppendLine(string.Format("&{0} = False", GetVariableName("IsFinish")));
			if (thereIsCancel)
			{
				sb.AppendLine(string.Format("{0}.Visible = True", cancel));
			}
			// Steps are matched by number: for 3 step children this emits Case 1, 2 and 3 for the
			// panels plus Case 4 for completion.
			sb.AppendLine("Do Case");
			wizardStepsNode = GetChildByType<WizardStepsNode>();
			if (wizardStepsNode!=null)
			{
				int count = 1;
				// The total is taken before the loop so the case for the final step can be
				// recognised while iterating.
				int total = wizardStepsNode.GetChildrenByType<WizardStepNode>().Count();
                foreach (WizardStepNode wizardStepNode in wizardStepsNode.GetChildrenByType<WizardStepNode>())
                {
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableName("WizardStep"), count));
					// Every step case replaces the component's object with that step's panel,
					// created from the serialized SDT.
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), wizardStepNode.StepPanel.GetKBObject(Instance.Model).Name, serializeSdt));
					// The first step has nothing to go back to, so Previous is hidden there.
					if (count == 1)
					{
						sb.AppendLine(string.Format("{0}.Visible = False", previous));
					}
					// On the last step Next gives way to Finish, and IsFinish is set so
					// GlobalWizardNext takes its completion branch instead of incrementing.
					if (count == total)
					{
						sb.AppendLine(string.Format("{0}.Visible = False", next));
						sb.AppendLine(string.Format("{0}.Visible = True", finish));
						sb.AppendLine(string.Format("&{0} = True", GetVariableName("IsFinish")));
					}
					count = count + 1;
                }
				// After the loop count equals total + 1, which is the completion step number that
				// GlobalWizardNext assigns once the wizard is valid.
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableName("WizardStep"), count));
				// The after-complete panel is optional; without it the completion case only hides
				// the buttons and marks the steps control completed.
				if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(Instance.Model) != null)
				{
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), AfterCompletePanel.GetKBObject(Instance.Model).Name, serializeSdt));
				}
				if (thereIsCancel)
				{
					sb.AppendLine(string.Format("{0}.Visible = False", cancel));
				}
				sb.AppendLine(string.Format("{0}.Visible = False", next));
				sb.AppendLine(string.Format("{0}.Visible = False", previous));
				// Flags the steps user control as finished so it can render the wizard as
				// completed.
				sb.AppendLine(string.Format("{0}.WizardCompleted = True", GetControlName("SELDAZOWizardStepsUC")));
				sb.AppendLine(string.Format("Do {0}", GetMethodName("UserAfterCompleteSub")));
				sb.AppendLine("EndCase");
			}
    
			// The user hook runs after the Do Case, so it sees the step that was just loaded,
			// including the completion step.
			sb.AppendLine(string.Format("Do {0}", GetMethodName("UserLoadStep")));
			return sb.ToString();

		}
        
		
        // Default body for the user-visible hook called at the end of LoadStep; it is only a
        // comment for the user to replace.
        [BaseDesignerNodeMethodImplementer("UserLoadStep")]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }


        // Emits the handler for the SELDAZO_WizardNext global event; LoadSDTCode runs first so the
        // handler works on the current wizard data.
        [BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStep;
            string finish;
			wizardStep = (string)GetVariableName("WizardStep");
			finish = (string)GetVariableName("IsFinish");
            LoadSDTCode(sb);
            // The event body is wrapped in the root web form's begin and end event code.
            WebFormNode webForm = Instance.RootNode as WebFormNode;
            webForm.GenerateBeginEventCode(sb);
            // On the last step IsValidWizard is preset to True and the user's before-complete
            // subroutine may set it to False to stop completion.
            sb.AppendLine(String.Format("If &{0}", finish));
            sb.AppendLine(String.Format("&{0} = True", (string)GetVariableName("IsValidWizard")));
            sb.AppendLine(string.Format("Do {0}", GetMethodName("UserBeforeCompleteWizard")));
            sb.AppendLine(String.Format("If &{0}", (string)GetVariableName("IsValidWizard")));
			WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
			if (wizardStepsNode != null)
			{
				// With 3 steps this assigns step 4, the completion case emitted by LoadStep;
				// without a steps node the step number is left unchanged.
				sb.AppendLine(String.Format("&{0} = {1}", wizardStep, wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            // For any earlier step the counter moves forward by one and IsFinish is cleared, then
            // LoadStep recomputes it for the new step.
            sb.AppendLine("Else");
            sb.AppendLine(String.Format("&{0}=  &{0} + 1", wizardStep));
            sb.AppendLine(string.Format("&{0} = False", finish));
            LoadStepMethodToCall(sb, true);
            // The user's after-next hook runs only on ordinary advances, not when the wizard
            // completes.
            sb.AppendLine(string.Format("Do {0}", GetMethodName("U_GlobalWizardNext")));
            sb.AppendLine("EndIf");
            webForm.GenerateEndEventCode(sb);
            return sb.ToString();
        }
        
        
       
        // Default body for the hook called after an ordinary Next; it is only a comment for the
        // user to replace.
        [BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }
		
		// The default body only explains the validation contract, naming the actual IsValidWizard
		// variable so the hint matches the generated code.
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine(String.Format("// Validations can be performed in this method. Set the &{0} variable to False if the wizard data is invalid", (string)GetVariableName("IsValidWizard")));
            return sb.ToString();
        }
		
		// DoNext does not change the step itself; it raises the SELDAZO_WizardConfirm global
		// event.
		[BaseDesignerNodeMethodImplementer("DoNext")]
        public string GenerateDoNextSub()
        {
            return "GlobalEvents.SELDAZO_WizardConfirm()";
        }
    }
}
