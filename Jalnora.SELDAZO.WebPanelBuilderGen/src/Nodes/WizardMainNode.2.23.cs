/*
 * Builds the GeneXus-style source text for a wizard node: the step navigation subroutines, the
 * conditional-step availability logic, and the Cancel and after-complete bodies. Each generator
 * method fills a StringBuilder with code lines and returns the text, or null when the feature is
 * not in use. Names for variables and subroutines are read through the node's indexer, so every
 * emitted reference matches the declarations in the attributes. The generated code shares the
 * WizardStep, IncreaseStep, IsWizardStepAvailable and Steps variables, and the conditional
 * controller depends on the step-checking subroutine to update them.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the node's controls, events, subroutines and variables with name
	// templates containing {InternalName}. The methods below look these up with keys such as
	// "WizardStep", and add & in front of variable names.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Icon_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Description_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Previous_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Next_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Finish_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Cancel_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "StepComponent_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TitleContainerTable_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
	[MethodDefAttribute("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
	// Variables
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode,
		IAbstractWebFormGenerator,
		INodeGetDefaultValue,
		IGetCommands,
		IVariablesGenerator,
		IMethodsGenerator,
		INodeIsVisibleProperty,
		IDynamicMethodsGenerator,
		ICardComponent
    {

		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder builder = new StringBuilder();
			string startIndex = (string)this["WizardStep"];
			// Step 1 is the lower bound, so on step 1 the emitted code does nothing. From step 3
			// it moves to step 2 and reloads.
			builder.AppendFormat("If &{0} > 1", startIndex).AppendLine();	
			builder.AppendFormat(" &{0} =  &{0} - 1", startIndex).AppendLine();
			// The emitted load call comes inside the If, so the step is reloaded only when the
			// index actually changed.
			LoadStepMethodToCall(builder, false);
			builder.AppendLine("EndIf");
			
			return builder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder builder = new StringBuilder();
			string currentStep = (string)this["WizardStep"];
			string targetStep = (string)this["StepNumber"];
			// Moving forward goes through the DoNext subroutine, not a direct assignment. For
			// example, with target 5 and current 2 the code runs DoNext instead of setting the
			// step to 5.
			builder.AppendFormat("If &{0} > &{1}", targetStep, currentStep).AppendLine();
			builder.AppendLine("Do " + (string)this["DoNext"]);
			builder.AppendLine("Else");
			// Only backward jumps assign the target directly before reloading. When target equals
			// current, neither branch applies and nothing is emitted for that case.
			builder.AppendFormat("If &{0} < &{1}", targetStep, currentStep).AppendLine();
			builder.AppendFormat("&{0} = &{1}", currentStep, targetStep).AppendLine();
			LoadStepMethodToCall(builder, false);
			builder.AppendLine("EndIf");
			builder.AppendLine("EndIf");

			return builder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			// Without conditional steps there is no controller to emit, and null is returned.
			if(!ShouldContainConditionalStep())
			{
				return null;
			}
			StringBuilder builder = new StringBuilder();
			// When moving backward, every step after the current one is marked Available again.
			// AuxIndex tracks the 1-based position while looping over the Steps collection.
			builder.AppendLine("If not &" + (string)this["IncreaseStep"]);
			builder.AppendLine("&" + (string)this["AuxIndex"] + " = 0");
			builder.AppendLine("For &" + (string)this["Step"] + " in &" + (string)this["Steps"]);
			builder.AppendLine("&" + (string)this["AuxIndex"] + " += 1");
			builder.AppendLine("If &" + (string)this["AuxIndex"] + " > &" + (string)this["WizardStep"]);
			builder.AppendLine("&" + (string)this["Step"] + ".Available = True");
			builder.AppendLine("EndIf");
			builder.AppendLine("EndFor");
			builder.AppendLine("EndIf");
			int stepIndex = 0;
			// Only steps whose CheckCondition is Always are evaluated here, once each, with their
			// fixed position as a literal index.
			foreach(WizardStepNode step in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
			{
				// The counter advances before the Hidden check, so hidden steps still take a
				// position. With children A, hidden B and C, step C gets index 3.
				stepIndex++;
				if(!step.Hidden && step.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
				{
					// The flag is set to True before the step's availability subroutine runs, so
					// that subroutine only has to clear it to make the step unavailable.
					builder.AppendLine("&" + (string)this["IsWizardStepAvailable"] + " = True");
					DisableStepCode(builder, step, stepIndex.ToString());
				}
			}
			// The current step is checked once before the loop, so the loop runs only when the
			// current step is unavailable.
			builder.AppendLine("Do " + (string)this["CheckConditionsInSteps"]);
			// The loop keeps moving one step in the direction given by IncreaseStep and
			// re-evaluates conditions until the step is available. When moving back it stops
			// decrementing at step 1, and if step 1 itself is unavailable it turns to moving forward.
			builder.AppendLine("Do While not &" + (string)this["IsWizardStepAvailable"]);
			builder.AppendLine("If &" + (string)this["IncreaseStep"]);
			builder.AppendLine("&" + (string)this["WizardStep"] + " +=1");
			builder.AppendLine("Else");
			builder.AppendLine("If &" + (string)this["WizardStep"] + " > 1");
			builder.AppendLine("&" + (string)this["WizardStep"] + " -=1");
			builder.AppendLine("Else");
			builder.AppendLine("&" + (string)this["IncreaseStep"] + " = True");
			builder.AppendLine("EndIf");
			builder.AppendLine("EndIf");
			builder.AppendLine("Do " + (string)this["CheckConditionsInSteps"]);
			builder.AppendLine("EndDo");
			// LoadStep is emitted once, after the loop, so only the step it settles on is loaded.
			builder.Append("Do ").AppendLine((string)this["LoadStep"]);
			
			return builder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			// As in the controller, no code is produced unless the wizard has conditional steps.
			if(ShouldContainConditionalStep())
			{
				StringBuilder builder = new StringBuilder();
				// Defaults to available. If WizardStep matches no case, for example a hidden step
				// or an index out of range, the flag stays True and the controller's loop stops
				// there.
				builder.AppendLine("&" + (string)this["IsWizardStepAvailable"] + " = True");
				builder.AppendLine("Do Case");
				int stepIndex = 0;
				foreach(WizardStepNode step in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					stepIndex++;
					// Hidden steps get no Case, but the index still advances so the later Case
					// values keep their positions.
					if(!step.Hidden)
					{
						builder.AppendLine(string.Format("Case &{0} = {1}", (string)this["WizardStep"], stepIndex));
						// Here the index is the WizardStep variable rather than a literal, so the
						// result is written into the entry for whichever step is current at run
						// time.
						DisableStepCode(builder, step, "&" + (string)this["WizardStep"]);
					}
				}
				builder.AppendLine("EndCase");
				return builder.ToString();
			}
			return null;
		}

        [BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			// The returned text is only a comment line. It serves as the default body of the
			// private after-complete subroutine.
			return "// This method is excecuted after the wizard is completed.";
		}

		/// <summary>
		/// Appends a line that loads the WizardSDT variable from the JSON text held in WizardData.
		/// </summary>
		public void LoadSDTCode(StringBuilder sb)
		{			
			sb.AppendLine(string.Format("&{0}.FromJson(&{1})", (string)this["WizardSDT"], (string)this["WizardData"]));
		}

		/// <summary>
		/// indexCode is inserted as written, so callers can pass either a numeric literal such as
		/// "2" or a variable reference such as "&amp;WizardStep_X".
		/// </summary>
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + (string)wizardStep["IsStepAvailable"]);
			// The step's Available entry takes whatever IsWizardStepAvailable holds after that
			// step's availability subroutine has run.
			sb.AppendLine(string.Format("&{0}.Item({1}).Available = &{2}", (string)this["Steps"], indexCode, (string)this["IsWizardStepAvailable"]));
		}

		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			// When HasCancelAction is true the event body is a single return. Otherwise null is
			// returned, just like the other generators here when they have nothing to emit.
			if(HasCancelAction()){
				StringBuilder builder = new StringBuilder();
				builder.AppendLine("return");
				return builder.ToString();
			}
			return null;
		}
    }
}
