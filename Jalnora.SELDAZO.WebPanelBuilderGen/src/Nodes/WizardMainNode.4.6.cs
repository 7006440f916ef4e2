/*
 * Generates the procedural source text for a wizard node. The class attributes declare the hidden
 * controls, variables and routines each wizard instance gets. The methods tagged
 * BaseDesignerNodeMethodImplementer return the body text for the method id they name, or null when
 * the feature they serve is off. Bodies refer to variables and routines only through
 * GetVariableNameFromId and GetMethodNameFromId, so the emitted names follow the node's patterns.
 * Next, Finish and Previous only delegate to DoNext or DoPrevious, while
 * LoadConditionalStepController calls CheckConditionsInSteps and then LoadStep, with
 * DisableStepCode shared by both to set a step's Available flag. The map methods let text written
 * with generic names such as &Steps or 'GoToStep' be rewritten to this instance's names.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Data.KMM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Data;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.RuleForm.ViewModels;
using Jalnora.SELDAZO.ObjectDesigner.RuleForm.Views;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef gives an id, which the Get...FromId lookups below
	// use, and a name pattern containing {InternalName}, so the generated names carry this node's
	// internal name.
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "StepComponent_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Cancel_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Previous_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Next_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Finish_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Description_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Hidden, "StepNumber_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Hidden, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Hidden, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Hidden, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Hidden, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Hidden, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Hidden, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Hidden, "WizardSDT_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Hidden, "WizardStep_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Hidden, "IncreaseStep_{InternalName}", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Hidden, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Hidden, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Hidden, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Events, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Hidden, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Hidden, "'LoadStep({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Events, MethodVisibilityType_Enum.Hidden, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Events, MethodVisibilityType_Enum.Hidden, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Events, MethodVisibilityType_Enum.Hidden, "'Next({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Events, MethodVisibilityType_Enum.Hidden, "'Cancel({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.Subroutines, MethodVisibilityType_Enum.Hidden, "'FinishSub({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Builds the controller that moves WizardStep past unavailable conditional steps and then
		// loads the step it lands on; returns null when ShouldContainConditionalStep is false.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			StringBuilder GeneratedCode = new StringBuilder();

			if (ShouldContainConditionalStep())
			{
				// When moving backwards (IncreaseStep false), the generated loop marks every step
				// after the current WizardStep available again, so their conditions are checked
				// afresh. AuxIndex counts from 1: with WizardStep = 2 and four steps, items 3 and
				// 4 are set available.
				GeneratedCode.Append("If not &").Append(GetVariableNameFromId("IncreaseStep")).AppendLine();
				GeneratedCode.Append("&").Append(GetVariableNameFromId("AuxIndex")).Append(" = 0").AppendLine();
				GeneratedCode.Append("For &").Append(GetVariableNameFromId("Step")).Append(" in &")
				.Append(GetVariableNameFromId("Steps")).AppendLine();
				GeneratedCode.Append("&").Append(GetVariableNameFromId("AuxIndex")).Append(" += 1").AppendLine();
				GeneratedCode.Append("If &").Append(GetVariableNameFromId("AuxIndex")).Append(" > &").Append(GetVariableNameFromId("WizardStep")).AppendLine();
				GeneratedCode.Append("&").Append(GetVariableNameFromId("Step")).Append(".Available = True").AppendLine();
				GeneratedCode.AppendLine("EndIf");
				GeneratedCode.Append("EndFor").AppendLine();
				GeneratedCode.AppendLine("EndIf");

				// currentIndex counts only WizardStepNode children, which gives the 1-based
				// position used by Steps.Item. Steps whose condition is checked Always are
				// re-evaluated here with literal indexes, each with IsWizardStepAvailable preset
				// to True.
				int currentIndex = 0;
				foreach (WizardStepNode wizardStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					currentIndex++;
					if (wizardStep.ConditionalStep && wizardStep.StepCheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
					{
						GeneratedCode.Append("&").Append(GetVariableNameFromId("IsWizardStepAvailable")).Append(" = True").AppendLine();
						DisableStepCode(GeneratedCode, wizardStep, currentIndex.ToString());
					}
				}

				// Checks the step at the current WizardStep before the loop, so the loop condition
				// starts from that result.
				GeneratedCode.Append("Do ").Append(GetMethodNameFromId("CheckConditionsInSteps")).AppendLine();
				// The generated loop keeps moving WizardStep in the current direction until it
				// lands on an available step. Going forward nothing in this loop bounds it, so at
				// least one later step must be able to be available. Going back, if step 1 is
				// unavailable, the direction turns forward from there.
				GeneratedCode.Append("Do While not &").Append(GetVariableNameFromId("IsWizardStepAvailable")).AppendLine();
				GeneratedCode.Append("If &").Append(GetVariableNameFromId("IncreaseStep")).AppendLine();
				GeneratedCode.Append("&").Append(GetVariableNameFromId("WizardStep")).Append(" +=1").AppendLine();
				GeneratedCode.AppendLine("Else");
				GeneratedCode.Append("If &").Append(GetVariableNameFromId("WizardStep")).Append(" > 1").AppendLine();
				GeneratedCode.Append("&").Append(GetVariableNameFromId("WizardStep")).Append(" -=1").AppendLine();
				GeneratedCode.AppendLine("Else");
				GeneratedCode.Append("&").Append(GetVariableNameFromId("IncreaseStep")).Append(" = True").AppendLine();
				GeneratedCode.AppendLine("EndIf");
				GeneratedCode.Append("EndIf").AppendLine();
				// Rechecks after each move so the loop condition reflects the new WizardStep.
				GeneratedCode.Append("Do ").Append(GetMethodNameFromId("CheckConditionsInSteps")).AppendLine();
				GeneratedCode.Append("EndDo").AppendLine();
				// LoadStep is reached only after the loop exits, that is, once
				// IsWizardStepAvailable is true for the current WizardStep.
				GeneratedCode.Append("Do ").Append(GetMethodNameFromId("LoadStep")).AppendLine();
				return GeneratedCode.ToString();
			}

			return null;
		}

		// Emits one case for each conditional step, keyed by its 1-based position among the
		// WizardStepNode children. With children A, B (conditional) and C (conditional) it emits
		// cases for 2 and 3. Steps with no case keep the preset True. Returns null when
		// ShouldContainConditionalStep is false.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			StringBuilder GeneratedCode = new StringBuilder();
			if (ShouldContainConditionalStep())
			{
				GeneratedCode.Append("&").Append(GetVariableNameFromId("IsWizardStepAvailable")).Append(" = True").AppendLine();
				GeneratedCode.Append("Do Case").AppendLine();
				int currentIndex = 0;
				foreach (WizardStepNode wizardStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
				{
					currentIndex++;
					if (!wizardStep.ConditionalStep)
					{
						continue;
					}
					GeneratedCode.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("WizardStep"), currentIndex));
					// Here the index is the runtime expression &WizardStep, which inside this case
					// equals currentIndex. The controller's Always pass uses the literal number
					// instead.
					DisableStepCode(GeneratedCode, wizardStep, "&" + GetVariableNameFromId("WizardStep"));
				}
				GeneratedCode.Append("EndCase").AppendLine();
				return GeneratedCode.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			return "// This method is excecuted after the wizard is completed.";
		}

		// Only a conditional confirmation with GenerateConfirmNoSubroutine set gets a body, and
		// that body is a single comment line for the user to fill in; any other setting returns
		// null.
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoSubroutineCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional && this.GenerateConfirmNoSubroutine)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
				return sb.ToString();
			}
			return null;
		}

		// For a conditional confirmation, writes two commented-out sample lines for
		// ConfirmationRequired and ConfirmMessage, followed by one live line that sets
		// ConfirmationRequired to True. These variables belong to the enclosing WebFormNode, so
		// their names come from that parent's lookup, not from this node.
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode parentWebForm = this.GetParentByType<WebFormNode>() as WebFormNode;
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", parentWebForm.GetVariableNameFromId("ConfirmationRequired"), parentWebForm.GetVariableNameFromId("ConfirmMessage")) + string.Format("\r\n&{0} = True", parentWebForm.GetVariableNameFromId("ConfirmationRequired"));
			}
			return null;
		}

		// Appends a line that calls FromJson on WizardSDT with the text held in WizardData.
		public void LoadSDTCode(StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("WizardSDT") + ".FromJson(&" + GetVariableNameFromId("WizardData") + ")");
		}

		// Emits a call to the step's own IsStepAvailable routine, then copies
		// IsWizardStepAvailable into Steps.Item(indexCode).Available. indexCode is inserted as
		// plain text, so it can be a literal such as 3 or a variable reference.
		public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
		{
			sb.AppendLine("Do " + wizardStep.GetMethodNameFromId("IsStepAvailable"));
			sb.AppendLine("&" + GetVariableNameFromId("Steps") + ".Item(" + indexCode + ").Available = &" + GetVariableNameFromId("IsWizardStepAvailable"));
		}

		// With a cancel action configured, the event body is a bare return; otherwise the result
		// is null.
		[BaseDesignerNodeMethodImplementer("Cancel")]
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

		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + GetMethodNameFromId("DoPrevious"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Next")]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + GetMethodNameFromId("DoNext"));
			return sb.ToString();
		}

		// Finish emits a call to DoNext, the same routine the Next event uses.
		[BaseDesignerNodeMethodImplementer("Finish")]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + GetMethodNameFromId("DoNext"));
			return sb.ToString();
		}

		// Only GlobalWizardNext gets a parameter, this node's WizardData variable, so the global
		// handler receives the wizard's data; every other method gets null.
		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			if (method.InternalName == "GlobalWizardNext")
			{
				return "&" + this.GetVariableNameFromId("WizardData");
			}
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		// Maps the generic names &Steps and &StepNumber to this node's own variable names, whose
		// VariableDef patterns add the internal name. Each call builds a new dictionary.
		public Dictionary<string, string> GetVariableNameMap()
		{
			return new Dictionary<string, string>()
			{
			   {"&Steps", "&" + GetVariableNameFromId("Steps")},
			   {"&StepNumber", "&" + GetVariableNameFromId("StepNumber")}
			};
		}

		// Maps the quoted generic name 'GoToStep' to this node's GoToStep event name, so a
		// reference to it can be rewritten.
		public Dictionary<string, string> GetMethodNameTransformationMap()
		{
			return new Dictionary<string, string>()
			{
				{GetWizardLayoutEvent("GoToStep"), GetEventNameFromId("GoToStep")} 
			}; 
		}

		// Wraps the name in single quotes to match the quoted form of the MethodDef names above;
		// for GoToStep it returns 'GoToStep'.
		public string GetWizardLayoutEvent(string internalName)
		{
			return "'" + internalName + "'";
		}
	}
}
