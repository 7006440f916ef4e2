/*
 * Generates target-language source text for a wizard node: each method tagged
 * BaseDesignerNodeMethodImplementer returns the body for the generated variable, event or
 * subroutine whose id it names, or null when the node's settings call for no body. The class
 * attributes declare those members with {InternalName} templates, and GetVariableNameFromId and
 * GetEventNameFromId resolve the ids to per-node names while bodies are built. Step navigation
 * runs through shared generated variables: WizardStep holds the 1-based current position,
 * IncreaseStep picks the direction of travel, and IsWizardStepAvailable carries the result of each
 * step's check. The remaining methods supply the parameter and name maps that adapt user-written
 * code to this node's names.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template embeds {InternalName}, so two wizards on one form get distinct generated
	// names; the first argument is the id the generator methods below look up.
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'")]
	[MethodDef("FinishSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'")]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'")]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}")]
	[NodeDefinition("WizardMain",false,"Wizard_main",InternalNameVisible=false,InternalNameDescription="Wizard")]
	[ControlDef("TableMainWizard", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Div, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}")]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}")]
	[ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Next_{InternalName}")]
	[ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Previous_{InternalName}")]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'")]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'")]
	[ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Finish_{InternalName}")]
	[ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Description_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}")]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
	{
		// Emitted only when ShouldContainConditionalStep holds. On a backward move it first resets
		// every step after the current one to Available, then runs the Always-checked steps,
		// checks the current step, and keeps moving in the current direction until an available
		// step is found, and only then calls LoadStep.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			if (ShouldContainConditionalStep())
			{
				StringBuilder sb=new StringBuilder();
				sb.AppendFormat("If not &{0}{1}",GetVariableNameFromId("IncreaseStep"),System.Environment.NewLine);
				sb.AppendFormat("&{0} = 0{1}",GetVariableNameFromId("AuxIndex"),System.Environment.NewLine);
				sb.AppendFormat("For &{0} in &{1}{2}",GetVariableNameFromId("Step"),GetVariableNameFromId("Steps"),System.Environment.NewLine);
				sb.AppendFormat("&{0} += 1{1}",GetVariableNameFromId("AuxIndex"),System.Environment.NewLine);
				sb.AppendFormat("If &{0} > &{1}{2}",GetVariableNameFromId("AuxIndex"),GetVariableNameFromId("WizardStep"),System.Environment.NewLine);
				sb.AppendFormat("&{0}.Available = True{1}",GetVariableNameFromId("Step"),System.Environment.NewLine);
				sb.AppendFormat("{0}{1}","EndIf",System.Environment.NewLine);
				sb.AppendFormat("{0}{1}","EndFor",System.Environment.NewLine);
				sb.AppendFormat("{0}{1}","EndIf",System.Environment.NewLine);
				// totalSteps counts every step child, conditional or not, so it is the step's
				// 1-based position: with steps A, B, C where only B is conditional and
				// Always-checked, B's result is written to Steps.Item(2).
				int totalSteps = 0;
				foreach(WizardStepNode wizardStep in  GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					totalSteps++;
					if (wizardStep.IsConditional && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
					{
						// The flag is set to True before each check so each step starts from True
						// rather than from the previous step's result.
						sb.AppendFormat("&{0} = True{1}",GetVariableNameFromId("IsWizardStepAvailable"),System.Environment.NewLine); 
						DisableStepCode(sb, wizardStep, totalSteps.ToString());
					}
				}
				sb.AppendFormat("Do {0}{1}",GetEventNameFromId("CheckConditionsInSteps"),System.Environment.NewLine);
				// Each pass moves one position and reruns CheckConditionsInSteps for the new
				// position. With WizardStep at 3 going forward, step 3 unavailable and step 4
				// unconditional, the loop runs once and ends with WizardStep at 4.
				sb.AppendFormat("Do While not &{0}{1}",GetVariableNameFromId("IsWizardStepAvailable"),System.Environment.NewLine);
				sb.AppendFormat("If &{0}{1}",GetVariableNameFromId("IncreaseStep"),System.Environment.NewLine);
				sb.AppendFormat("&{0} +=1{1}",GetVariableNameFromId("WizardStep"),System.Environment.NewLine);
				sb.AppendFormat("{0}{1}","Else",System.Environment.NewLine);
				// Going backward turns forward at step 1, so the loop cannot index below the first step.
				// Going forward has no upper bound in this code.
				sb.AppendFormat("If &{0} > 1{1}",GetVariableNameFromId("WizardStep"),System.Environment.NewLine);
				sb.AppendFormat("&{0} -=1{1}",GetVariableNameFromId("WizardStep"),System.Environment.NewLine);
				sb.AppendFormat("{0}{1}","Else",System.Environment.NewLine);
				sb.AppendFormat("&{0} = True{1}",GetVariableNameFromId("IncreaseStep"),System.Environment.NewLine);
				sb.AppendFormat("{0}{1}","EndIf",System.Environment.NewLine);
				sb.AppendFormat("{0}{1}","EndIf",System.Environment.NewLine);
				sb.AppendFormat("Do {0}{1}",GetEventNameFromId("CheckConditionsInSteps"),System.Environment.NewLine);
				sb.AppendFormat("{0}{1}","EndDo",System.Environment.NewLine);
				// LoadStep is reached only after the loop has settled on an available position.
				sb.AppendFormat("Do {0}{1}",GetEventNameFromId("LoadStep"),System.Environment.NewLine);
				return sb.ToString();
			}
			return null;
		}

		// Emits a Do Case over the current WizardStep with one Case per conditional step at its
		// 1-based position; a position with no Case, such as an unconditional step, leaves the
		// flag at True. With conditional steps at positions 1 and 3 it emits cases for 1 and 3
		// only. Returns null when ShouldContainConditionalStep is false, like
		// LoadConditionalStepController.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			if (ShouldContainConditionalStep())
			{
				StringBuilder sb=new StringBuilder();
				sb.AppendFormat("&{0} = True{1}",GetVariableNameFromId("IsWizardStepAvailable"),System.Environment.NewLine);
				sb.AppendFormat("{0}{1}","Do Case",System.Environment.NewLine);
				int totalSteps = 0;
				foreach (WizardStepNode wizardStep in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					totalSteps++;
					if (wizardStep.IsConditional)
					{
						sb.AppendFormat("Case &{0} = {1}{2}",GetVariableNameFromId("WizardStep"),totalSteps, System.Environment.NewLine);
						// The index is the variable expression rather than a literal because the
						// enclosing Case already pins WizardStep to this step's position.
						DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
					}
				}
				sb.AppendFormat("{0}{1}","EndCase",System.Environment.NewLine);
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			// The body is only a target-language comment, so the generated subroutine does nothing
			// until the user fills it.
			return "// This method is excecuted after the wizard is completed.";
		}



		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// Both the Conditional confirm type and the GenerateConfirmNoSubroutine setting are
			// required; otherwise no body is generated.
			if ((this.Confirm == PropertyDefinitions.ConfirmTypeEnum.Conditional) && this.GenerateConfirmNoSubroutine)
			{
				StringBuilder sb=new StringBuilder(); sb.AppendFormat("{0}{1}","// This subrutine is executed when the user cancels the confirmation dialog",System.Environment.NewLine); return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == PropertyDefinitions.ConfirmTypeEnum.Conditional)
			{
				// The parent must be a WebFormNode; the property values read from it are the names
				// of the form's confirmation variables. The result is two commented-out sample
				// lines followed by one live line that sets the confirmation flag to True.
				WebFormNode webform = (this.Parent as WebFormNode);
				return string.Concat(string.Format("//&{0} = True\r\n//&{1} = \".........\"", webform.GetPropertyValue("ConfirmationRequired"), webform.GetPropertyValue("ConfirmMessage")), string.Format("\r\n&{0} = True", webform.GetPropertyValue("ConfirmationRequired"))); 
			}
			return null;
		}

		

		// Appends a line that fills WizardSDT from the JSON held in WizardData; it writes into the
		// caller's builder and returns nothing.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendFormat("&{0}.FromJson(&{1}){2}",GetVariableNameFromId("WizardSDT"),GetVariableNameFromId("WizardData"),System.Environment.NewLine);
		}

		// Appends a call to the given step's own IsStepAvailable event, then copies
		// IsWizardStepAvailable into that step's Available field in Steps. indexCode is pasted
		// verbatim, so it may be a literal position such as "2" or a variable reference.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendFormat("Do {0}{1}",wizardStep.GetEventNameFromId("IsStepAvailable"),System.Environment.NewLine); sb.AppendFormat("&{0}.Item({1}).Available = &{2}{3}",GetVariableNameFromId("Steps"),indexCode,GetVariableNameFromId("IsWizardStepAvailable"),System.Environment.NewLine);
		}



		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			// With a cancel action the event body is a single return line; without one no body is
			// generated.
			if (HasCancelAction())
			{
				StringBuilder sb=new StringBuilder(); sb.AppendFormat("{0}","return"); sb.AppendFormat("{0}",System.Environment.NewLine); return sb.ToString();
			}
			return null;
		}

		



		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb=new StringBuilder(); sb.AppendFormat("Do {0}{1}",base.GetEventNameFromId("DoPrevious"),System.Environment.NewLine); return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb=new StringBuilder(); sb.AppendFormat("Do {0}{1}",base.GetEventNameFromId("DoNext"),System.Environment.NewLine); return sb.ToString();
		}

		// Finish runs the same DoNext subroutine as the Next button.
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb=new StringBuilder(); sb.AppendFormat("Do {0}{1}",base.GetEventNameFromId("DoNext"),System.Environment.NewLine); return sb.ToString();
		}
		
			
		


		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Only the GlobalWizardNext event takes a parameter, this node's WizardData variable;
			// every other method gets null.
			if(method.InternalName=="GlobalWizardNext")
			{
				
				return "&" + this.GetVariableNameFromId("WizardData");
			}
			return null;		
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Parameters written by the user are never kept, for any method.
			return false;
		}

		// Maps the generic names &Steps and &StepNumber found in user code to this node's resolved
		// variable names, adding the & prefix to each.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>()
			{
				{ "&Steps", "&"+base.GetVariableNameFromId("Steps") },
				{ "&StepNumber", "&"+base.GetVariableNameFromId("StepNumber") },
			};
		}

		

		// Maps the quoted generic event name 'GoToStep' to this node's GoToStep event name, so
		// user code raising the generic event reaches this wizard's own one.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>()
			{
				{ GetWizardLayoutEvent("GoToStep"), this.GetEventNameFromId("GoToStep")}
			};
		}

		public string GetWizardLayoutEvent(string internalName)
		{
			// For "GoToStep" this yields "'GoToStep'", the quoted form the event name templates
			// use.
			return "'"+ internalName+"'";
		}
	}

}
