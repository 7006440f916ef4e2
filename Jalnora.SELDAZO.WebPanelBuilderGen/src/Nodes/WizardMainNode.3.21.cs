/*
 * Generates script source for a wizard node's navigation and step-availability logic, with each
 * method appending lines of code to a StringBuilder and returning the text, or null when there is
 * nothing to emit. Variable names are obtained from ResolvePlaceholder, so generated code refers
 * to per-node variables such as the current step counter and the Steps collection. GoToStep either
 * calls DoNext or moves the counter back and reloads. LoadConditionalStepController resets
 * availability, evaluates step conditions through CheckConditionsInSteps and DisableStepCode,
 * loops until the current step is available, and then calls LoadStep. The conditional generators
 * emit code only when ShouldContainConditionalStep is true.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Expressions;

using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.API;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the node's methods, controls and variables by logical name, and each
	// generated name carries the {InternalName} placeholder, so two wizard nodes on one panel get
	// distinct identifiers such as Step_{InternalName}.
	[NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'")]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'")]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click")]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'")]

	[ControlDefAttribute("TitleContainerTable", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}")]
	[ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Node, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", onlyInDesign: true)]
	[ControlDefAttribute("TableMainWizard", ControlType_Enum.Node, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", onlyInDesign: true)]
	[ControlDefAttribute("TitleCell", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}")]
	[ControlDefAttribute("Icon", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "Icon_{InternalName}")]
	[ControlDefAttribute("Cancel", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}")]
	[ControlDefAttribute("CollapsibleImage", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}")]
	[ControlDefAttribute("CollapsibleImageContainer", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}")]
	[ControlDefAttribute("TitleTextblock", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}")]
	[ControlDefAttribute("Description", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "Description_{InternalName}")]
	[ControlDefAttribute("Previous", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "Previous_{InternalName}")]
	[ControlDefAttribute("Next", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "Next_{InternalName}")]
	[ControlDefAttribute("Finish", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "Finish_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}")]
	[ControlDefAttribute("SELDAZOWizardStepsUC", ControlType_Enum.DefinitionReference, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}")]

	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}")]

	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{

		// Builds DoPrevious, which moves back one step only while the counter is above 1, so the
		// step never drops below 1; for example, a counter of 3 becomes 2 and the step is
		// reloaded, while a counter of 1 produces no change.
		[BaseDesignerNodeMethodImplementerAttribute("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = null;
			String wizardStepVariableName = (String)this.ResolvePlaceholder("WizardStep");

			sb = new StringBuilder();
			// Each variable reference in the generated script is written with a leading ampersand
			// followed by the resolved name.
			sb.AppendLine("If &" + wizardStepVariableName + " > 1");
			sb.AppendLine(" &" + wizardStepVariableName + " =  &" + wizardStepVariableName + " - 1");
			// The reload call is appended inside the If block, so nothing is reloaded when the
			// wizard is already on the first step.
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		// Builds GoToStep, which compares the target StepNumber with the current WizardStep; for
		// example, from step 2 a target of 4 calls DoNext once, a target of 1 sets the counter to
		// 1 and reloads, and a target of 2 does nothing.
		[BaseDesignerNodeMethodImplementerAttribute("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = null;
			String wizardStepVariableName = (String)this.ResolvePlaceholder("WizardStep");
			String stepNumberVariableName = (String)this.ResolvePlaceholder("StepNumber");

			sb = new StringBuilder();
			sb.AppendLine("If &" + stepNumberVariableName + " > &" + wizardStepVariableName);
			// Moving forward goes through DoNext instead of assigning the counter directly, so a
			// forward jump advances one step per call rather than to the target number.
			sb.AppendLine("Do " + NameMethodToCall("DoNext"));
			sb.AppendLine("Else");
			sb.AppendLine("If &" + stepNumberVariableName + " < &" + wizardStepVariableName);
			sb.AppendLine("&" + wizardStepVariableName + " = &" + stepNumberVariableName);
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Returns null unless the node should contain conditional steps; otherwise it emits the
		// routine that settles on an available step and loads it.
		[BaseDesignerNodeMethodImplementerAttribute("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder sb = null;

			String wizardStepVariableName = (String)this.ResolvePlaceholder("WizardStep");
			String auxIndexVariableName = (String)this.ResolvePlaceholder("AuxIndex");
			String increaseStepVariableName = (String)this.ResolvePlaceholder("IncreaseStep");
			String isWizardStepAvailableVariableName = (String)this.ResolvePlaceholder("IsWizardStepAvailable");

			if (this.ShouldContainConditionalStep())
			{
				sb = new StringBuilder();
				// When moving backward, every step after the current one is marked available again
				// before conditions are re-evaluated; for example, with five steps and current
				// step 2, items 3, 4 and 5 become available.
				sb.AppendLine("If not &" + increaseStepVariableName);
				sb.AppendLine("&" + auxIndexVariableName + " = 0");
				sb.AppendLine("For &" + ResolvePlaceholder("Step") + " in &" + ResolvePlaceholder("Steps"));
				sb.AppendLine("&" + auxIndexVariableName + " += 1");
				sb.AppendLine("If &" + auxIndexVariableName + " > &" + wizardStepVariableName);
				sb.AppendLine("&" + ResolvePlaceholder("Step") + ".Available = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");

				// The counter i counts every step child, with or without a condition, so the
				// literal passed on is the child's 1-based position among the steps.
				int i = 0;
				using (IEnumerator<WizardStepNode> enumerator = this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						WizardStepNode child = enumerator.Current;
						i++;
						if (child.HasSpecificCondition())
						{
							// Only steps whose check mode is Always are re-evaluated here, each
							// with the flag preset to True and its own IsStepAvailable call, and
							// the result is written to the item at its literal position.
							if (child.StepCheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
							{
								sb.AppendLine("&" + isWizardStepAvailableVariableName + " = True");
								DisableStepCode(sb, child, i.ToString());
							}
						}
					}
				}
				// After the Always steps, the current step's own condition is checked so the
				// availability flag reflects the step the counter points to.
				sb.AppendLine("Do " + NameMethodToCall("CheckConditionsInSteps"));
				// Loops until the current step is available, moving forward when IncreaseStep is
				// set and backward otherwise. Going backward stops decreasing at 1, so if step 1
				// is unavailable the direction turns forward, so the loop moves on to the next
				// available step.
				sb.AppendLine("Do While not &" + isWizardStepAvailableVariableName);
				sb.AppendLine("If &" + increaseStepVariableName);
				sb.AppendLine("&" + wizardStepVariableName + " +=1");
				sb.AppendLine("Else");
				sb.AppendLine("If &" + wizardStepVariableName + " > 1");
				sb.AppendLine("&" + wizardStepVariableName + " -=1");
				sb.AppendLine("Else");
				sb.AppendLine("&" + increaseStepVariableName + " = True");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
				sb.AppendLine("Do " + NameMethodToCall("CheckConditionsInSteps"));
				sb.AppendLine("EndDo");
				// LoadStep is emitted after the loop, so it runs only once the flag reports the
				// current step as available.
				sb.AppendLine("Do " + NameMethodToCall("LoadStep"));
				return sb.ToString();
			}


			return null;
		}

		// Builds CheckConditionsInSteps, or returns null without conditional steps: the flag
		// starts True and a Do Case compares the current step with the literal position of each
		// conditional step, so steps without a condition have no case and stay available.
		[BaseDesignerNodeMethodImplementerAttribute("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder sb = null;
			if (this.ShouldContainConditionalStep())
			{
				sb = new StringBuilder();
				sb.AppendLine("&" + (String)ResolvePlaceholder("IsWizardStepAvailable") + " = True");
				sb.AppendLine("Do Case");
				int i = 0;
				using (IEnumerator<WizardStepNode> enumerator = this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						WizardStepNode child = enumerator.Current;
						i++;
						if (child.HasSpecificCondition())
						{
							// For example, with four steps where steps 2 and 4 have conditions,
							// this emits cases for 2 and 4 only, and the position i still counts
							// steps 1 and 3.
							sb.AppendLine(string.Format("Case &{0} = {1}", ResolvePlaceholder("WizardStep"), i));
							// The index passed is the runtime step variable rather than the
							// literal, which gives the same item here because the case only
							// matches when the two are equal.
							DisableStepCode(sb, child, "&" + ResolvePlaceholder("WizardStep"));
						}

					}
				}
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}

		// Returns a single comment line as the whole body, so the public after-complete subroutine
		// is generated with no statements.
		[BaseDesignerNodeMethodImplementerAttribute("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			return "// This method is excecuted after the wizard is completed.";
		}



		// Appends one line that fills the WizardSDT variable by parsing the JSON held in
		// WizardData; the caller supplies the builder and decides where the line goes.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine("&" + (String)this.ResolvePlaceholder("WizardSDT") + ".FromJson(&" + ResolvePlaceholder("WizardData") + ")");
		}


		// Emits a call to the given step's IsStepAvailable subroutine, then copies the shared
		// IsWizardStepAvailable flag into the Available field of the Steps item at indexCode. The
		// indexCode argument is inserted verbatim as script code, so it may be a number literal or
		// a variable reference.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + wizardStep.NameMethodToCall("IsStepAvailable"));
			sb.AppendLine("&" + (String)ResolvePlaceholder("Steps") + ".Item(" + indexCode + ").Available = &" + (String)ResolvePlaceholder("IsWizardStepAvailable"));
		}

		// Emits a body consisting only of return when the node has a cancel action, and returns
		// null otherwise, as the conditional generators do when they have nothing to emit.
		[BaseDesignerNodeMethodImplementerAttribute("Cancel")]
		public string GenerateCancelEvent()
		{
			if (HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("return");
				return sb.ToString();
			}
			return null;
		}



	}
}
