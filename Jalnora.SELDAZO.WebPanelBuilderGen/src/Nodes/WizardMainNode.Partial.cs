/*
 * Builds the source text of a wizard web panel as strings. Each attributed method returns the code
 * for one event or subroutine, or null when the node's settings switch that code off. Every
 * variable and event name is resolved through GetVariableNameFromId or GetEventNameFromId, so the
 * generated code uses this node's own names. The conditional-step code works in three parts:
 * LoadConditionalStepController loops over the CheckConditionsInSteps subroutine until it reaches
 * an available step, DisableStepCode is shared by both, and LoadStep runs last. The name maps at
 * the end rewrite generic names in user code into this node's names.
 */
using System.Collections.Generic;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	///	<para>Partial definition of node 'Wizard'</para>
	/// </summary>
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof (LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard"),
	ControlDef("Finish", ControlType_Enum.ActionsButtons, ControlVisibilityType_Enum.DoesntGenerate, "Finish_{InternalName}", true),
	ControlDef("WizardStepComponent", ControlType_Enum.ActionsButtons, ControlVisibilityType_Enum.DoesntGenerate, "StepComponent_{InternalName}", true),
	ControlDef("Cancel", ControlType_Enum.ActionsButtons, ControlVisibilityType_Enum.DoesntGenerate, "Cancel_{InternalName}", true),
	ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.ActionsButtons, ControlVisibilityType_Enum.DoesntGenerate, "SELDAZOWizardStepsUC_{InternalName}", true),
	ControlDef("Previous", ControlType_Enum.ActionsButtons, ControlVisibilityType_Enum.DoesntGenerate, "Previous_{InternalName}", true),
	ControlDef("TableMainWizard", ControlType_Enum.TabularControl, ControlVisibilityType_Enum.DoesntGenerate, "TableMainWizard_{InternalName}", true),
	ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.TabularControl, ControlVisibilityType_Enum.DoesntGenerate, "ResponsiveTable_MainAttributes_{InternalName}", true),
	ControlDef("Next", ControlType_Enum.ActionsButtons, ControlVisibilityType_Enum.DoesntGenerate, "Next_{InternalName}", true),
	ControlDef("Description", ControlType_Enum.ActionsButtons, ControlVisibilityType_Enum.DoesntGenerate, "Description_{InternalName}", true),
	VariableDef("Step", VariableVisibilityType_Enum.FormVariable, "Step_{InternalName}", true),
	VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.FormVariable, "IsWizardStepAvailable_{InternalName}", true),
	VariableDef("WizardData", VariableVisibilityType_Enum.FormVariable, "WizardData_{InternalName}", true),
	VariableDef("StepNumber", VariableVisibilityType_Enum.FormVariable, "StepNumber_{InternalName}", true),
	VariableDef("Steps", VariableVisibilityType_Enum.FormVariable, "Steps_{InternalName}", true),
	VariableDef("IsFinish", VariableVisibilityType_Enum.FormVariable, "IsFinish_{InternalName}", true),
	VariableDef("IsValidWizard", VariableVisibilityType_Enum.FormVariable, "IsValid_{InternalName}", true),
	VariableDef("AuxIndex", VariableVisibilityType_Enum.FormVariable, "Index_{InternalName}", true),
	VariableDef("WizardSDT", VariableVisibilityType_Enum.FormVariable, "WizardSDT_{InternalName}", true),
	VariableDef("IncreaseStep", VariableVisibilityType_Enum.FormVariable, "IncreaseStep_{InternalName}", true),
	MethodDef("UserAfterCompleteSub", MethodType_Enum.UserCode, MethodVisibilityType_Enum.AllAspects, "'U_AfterComplete({InternalName})'", true),
	MethodDef("ConfirmNo", MethodType_Enum.UserCode, MethodVisibilityType_Enum.AllAspects, "'U_ConfirmNo({InternalName})'", false),
	MethodDef("LoadConditionalStepControler", MethodType_Enum.UserCode, MethodVisibilityType_Enum.DoesntGenerate, "'LoadConditionalStepController({InternalName})'", true),
	MethodDef("InitializeWizardSDT", MethodType_Enum.UserCode, MethodVisibilityType_Enum.AllAspects, "'U_InitializeWizardSDT({InternalName})'", true),
	MethodDef("LoadStep", MethodType_Enum.UserCode, MethodVisibilityType_Enum.DoesntGenerate, "'LoadStep({InternalName})'", true),
	MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.DoesntGenerate, "'Previous({InternalName})'", true),
	MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.DoesntGenerate, "'Finish({InternalName})'", true),
	MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.DoesntGenerate, "'Next({InternalName})'", true),
	MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.DoesntGenerate, "'Cancel({InternalName})'", true),
	MethodDef("FinishSub", MethodType_Enum.UserCode, MethodVisibilityType_Enum.DoesntGenerate, "'FinishSub({InternalName})'", true),
	MethodDef("DoNext", MethodType_Enum.UserCode, MethodVisibilityType_Enum.DoesntGenerate, "'DoNext({InternalName})'", true),
	MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserCode, MethodVisibilityType_Enum.AllAspects, "'U_BeforeComplete({InternalName})'", true),
	MethodDef("UserLoadStep", MethodType_Enum.UserCode, MethodVisibilityType_Enum.AllAspects, "'U_LoadStep({InternalName})'", true),
	MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.DoesntGenerate, "GlobalEvents.SELDAZO_WizardNext", true),
	MethodDef("U_GlobalWizardNext", MethodType_Enum.UserCode, MethodVisibilityType_Enum.AllAspects, "'U_WizardNext'", true),
	MethodDef("DoPrevious", MethodType_Enum.UserCode, MethodVisibilityType_Enum.DoesntGenerate, "'DoPrevious({InternalName})'", true),
	MethodDef("GoToStep", MethodType_Enum.UserCode, MethodVisibilityType_Enum.DoesntGenerate, "'GoToStep({InternalName})'", true),
	VariableDef("WizardStep", VariableVisibilityType_Enum.FormVariable, "WizardStep_{InternalName}", true)
	]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IVariablesGenerator,  IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region methods
		/// <summary>
		/// Return string with the method for call the LoadControler
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			// When no conditional step is needed the method returns null, and no code is built.
			if (ShouldContainConditionalStep())
			{
				StringBuilder sb = new StringBuilder();

				// On a backward move (IncreaseStep false), the emitted loop marks every step after
				// the current WizardStep as available again. AuxIndex serves as a 1-based position
				// counter. Example: with WizardStep = 2 and four steps, steps 3 and 4 get
				// Available = True.
				sb.AppendLine("If not &" + GetVariableNameFromId("IncreaseStep"));
				sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " = 0");
				sb.AppendLine("For &" + GetVariableNameFromId("Step") + " in &" + GetVariableNameFromId("Steps"));
				sb.AppendLine("&" + GetVariableNameFromId("AuxIndex") + " += 1");
				sb.AppendLine("If &" + GetVariableNameFromId("AuxIndex") + " > &" + GetVariableNameFromId("WizardStep"));
				sb.AppendLine("&" + GetVariableNameFromId("Step") + ".Available = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");
				// idxStep is incremented before the skip checks. This keeps it equal to the step's
				// 1-based position among all WizardStepNode children, counting steps without a
				// condition. Example: if step A has no condition and step B has an Always
				// condition, B is written with index 2.
				int idxStep = 0;
				foreach (WizardStepNode wizardStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					++idxStep;
					if (!wizardStep.Condition) continue;
					if (wizardStep.CheckCondition != WizardStepNode.StepCheckConditionEnum.Always) continue;
					// The flag is reset to True before each step's check, so one step's result
					// does not carry over to the next.
					sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");

					// A literal index is passed here, so the generated line targets a fixed
					// Steps.Item(n).
					DisableStepCode(sb, wizardStep, idxStep.ToString());
				}

				// The emitted loop checks the current step, then repeats while it is unavailable.
				// It moves WizardStep forward when IncreaseStep is true and backward otherwise.
				// When going backward at step 1, it sets IncreaseStep to True and the search turns
				// forward instead of going below 1. Example: moving back from 2 with steps 2 and 1
				// unavailable gives 1, then forward to 2, then 3.
				sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
				sb.AppendLine("Do While not &" + GetVariableNameFromId("IsWizardStepAvailable"));
				sb.AppendLine("If &" + GetVariableNameFromId("IncreaseStep"));
				sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " +=1");
				sb.AppendLine("Else");
				sb.AppendLine("If &" + GetVariableNameFromId("WizardStep") + " > 1");
				sb.AppendLine("&" + GetVariableNameFromId("WizardStep") + " -=1");
				sb.AppendLine("Else");
				sb.AppendLine("&" + GetVariableNameFromId("IncreaseStep") + " = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
				sb.AppendLine("Do " + GetEventNameFromId("CheckConditionsInSteps"));
				sb.AppendLine("EndDo");
				// LoadStep is emitted after the loop ends, so it runs only once the current step
				// has passed the availability check.
				sb.AppendLine("Do " + GetEventNameFromId("LoadStep"));
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Return string with the subrutine for call the CheckControl
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			// Returns null, like LoadConditionalStepController, when no step is conditional.
			if (ShouldContainConditionalStep())
			{
				StringBuilder sb = new StringBuilder();

				// The flag starts as True, so a step with no Case below is always treated as
				// available.
				sb.AppendLine("&" + GetVariableNameFromId("IsWizardStepAvailable") + " = True");

				sb.AppendLine("Do Case");
				int idxStep = 0;
				foreach (WizardStepNode wizardStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					++idxStep;
					if (!wizardStep.Condition) continue;
					// One Case is written for each step that has a condition, whatever its
					// CheckCondition. The Case value is the step's 1-based position among all
					// steps, which is the value WizardStep holds when that step is current.
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), idxStep));
					// The index is the WizardStep variable expression, not a literal, because the
					// Case already fixes which step is current.
					DisableStepCode(sb, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
				}
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			// The user hook's body is only this placeholder comment.
			return @"// This method is excecuted after the wizard is completed.";
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			// Generated only when confirmation is Conditional and GenerateConfirmNoSubroutine is
			// set. The body is only an explanatory comment.
			if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				// Finds the owning web form in the KB design model by ETN. That form's properties
				// give the names of the confirmation variables.
				WebFormNode webRoot = this.GetKB().DesignModel.Objects.Get (this.ETN) as WebFormNode;
				// Emits two commented sample assignments (the flag and the message), followed by
				// one active line that sets the confirmation-required variable to True.
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"",
				webRoot.GetPropertyValueStr("ConfirmationRequired"),
				webRoot.GetPropertyValueStr("ConfirmMessage")) +
				string.Format("\r\n&{0} = True", webRoot.GetPropertyValueStr("ConfirmationRequired"));
			}
			return null;
		}

		public void LoadSDTCode(StringBuilder sb)
		{
			// Emits a line that deserializes the JSON held in WizardData into WizardSDT. The
			// caller decides where in the generated code this line lands.
			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
		}

		public void DisableStepCode (StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			// Emits a call to the step's own IsStepAvailable subroutine. The next line copies
			// IsWizardStepAvailable into that step's Available field, so the flag's value after
			// the call decides the result.
			sb.AppendLine("Do " + wizardStep.GetLocalizationInternalName("IsStepAvailable"));
			sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}

		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			// When the node has a cancel action the event body is a bare return; otherwise the
			// method returns null.
			if (HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("return");
				return sb.ToString();
			}
			else
				return null;
		}

		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb = new StringBuilder();
			
			// The Previous event only delegates to the DoPrevious subroutine.
			sb.AppendLine("Do " + GetEventNameFromId("DoPrevious"));
			
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();

			// The Next event only delegates to the DoNext subroutine.
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));
			
			return sb.ToString();			
		}		
		
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{	
			StringBuilder sb = new StringBuilder();

			// Finish emits the same DoNext call as Next, so finishing runs through the same
			// routine.
			sb.AppendLine("Do " + GetEventNameFromId("DoNext"));

			return sb.ToString();			
		}		

		/// <summary>
		/// Return the string with the parameters used when defining an event/method
		/// </summary>
		/// <param name="method">The method being defined</param>
		/// <returns>The string with the parameters separated by commas</returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// GlobalWizardNext is the only method given a parameter, the WizardData variable.
			// Every other method gets null.
			if (method.InternalName == "GlobalWizardNext")
			{
				return "&" + GetVariableNameFromId("WizardData");
			}
			
			return null;
		}

		/// <summary>
		/// Whether to duplicate the user parameters in code
		/// </summary>
        /// <param name="method"></param>
        /// <returns>True if the parameters have to be generated, False otherwise</returns>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Returns false for every method, whatever it is passed.
            return false;
        }

		public Dictionary<string, string> GetVariableNameMap()
		{
			// Maps the generic names &Steps and &StepNumber, as written in user code, to this
			// node's resolved variable names.
			return new Dictionary<string, string>{{"&Steps", "&" + GetVariableNameFromId("Steps")},{"&StepNumber", "&" + GetVariableNameFromId("StepNumber")}};
		}

		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			// Maps the quoted layout event name 'GoToStep' to this node's resolved GoToStep event
			// name.
			return new Dictionary<string, string>{{GetWizardLayoutEvent("GoToStep"), base.GetEventNameFromId("GoToStep")}};
		}

		public string GetWizardLayoutEvent (string internalName)
		{
			// Wraps the name in single quotes; for example, GoToStep becomes 'GoToStep', matching
			// the quoted user event form in the MethodDef patterns.
			return "'" + internalName + "'";
		}
		#endregion
	}
}
