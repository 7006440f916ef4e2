/*
 * Builds the runtime code text for a wizard on a web panel, with one string-returning method per
 * generated subroutine or event, each tagged with the method key it implements. No identifier is
 * hard-coded: control, variable and method names come from GetControlName, GetVariableName and
 * GetMethodName, using keys declared in the class attributes. At runtime the current step lives in
 * the WizardStep variable, numbered from 1 in the order of the WizardStepNode children. LoadStep
 * switches on that number, and the value one past the last step selects a completion case. The
 * GlobalWizardNext handler and DoPrevious change the number and then emit a load-step call, while
 * the user hooks return only guidance comments.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.AttributeExtensions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each key declared in these VariableDef, ControlDef and MethodDef attributes is what the
	// Generate methods pass to the name lookups, so renaming a key here breaks the matching lookup
	// call. Every name template embeds {InternalName}. The InternalSub methods are the ones whose
	// templates start with U_.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameDescription = "Wizard", InternalNameVisible = false)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.GenericName, "Index_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.GenericName, "IsValid_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.GenericName, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.GenericName, "IsFinish_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.GenericName, "StepNumber_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.GenericName, "WizardStep_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.GenericName, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.GenericName, "WizardData_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.GenericName, "WizardSDT_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.GenericName, "Steps_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.GenericName, "IsWizardStepAvailable_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.GenericName, "TableMainWizard_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "StepComponent_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "Cancel_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "Previous_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "Next_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "Description_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "Icon_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.GenericName, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.GenericName, "TitleContainerTable_{InternalName}", true)]
	[MethodDef("GoToStep", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.GenericName, "'GoToStep({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.GenericName, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.InternalSub, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.GenericName, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.GenericName, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.InternalSub, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.GenericName, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.InternalSub, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.GenericName, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.InternalSub, "'U_WizardNext'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.InternalSub, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.GenericName, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.GenericName, "'DoPrevious({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.GenericName, "'Cancel({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.GenericName, "'Finish({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.GenericName, "'Previous({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.GenericName, "'Next({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.GenericName, "CollapsibleImage_{InternalName}.Click", true)]
	public partial class WizardMainNode : BaseDesignerNode, ICardComponent, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator
	{
		// Emits the LoadStep subroutine: reset the buttons, run a Do Case over the step number,
		// then call the user hook.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string nextControl = (string)GetControlName("Next");
			string previousControl = (string)GetControlName("Previous");
			string finishControl = (string)GetControlName("Finish");
			// The Cancel control name is looked up only when a cancel action exists, so the
			// generated code never mentions a Cancel control otherwise.
			bool hasCancelAction = HasCancelAction();
			string cancelControl = string.Empty;
			if (hasCancelAction)
			{
				cancelControl = (string)GetControlName("Cancel");
			}
			// Holds an expression rather than a name, and it is later written as "&" + this text.
			// Each step component is therefore created from the JSON of the WizardSDT variable,
			// for example Create(&WizardSDT_{InternalName}.ToJson()).
			string wizardData = GetVariableName("WizardSDT") + ".ToJson()";
			// These defaults are emitted before the case block, so each case only needs to
			// override what differs for its step.
			stringBuilder.AppendLine(nextControl + ".Visible = True");
			stringBuilder.AppendLine(previousControl + ".Visible = True");
			stringBuilder.AppendLine(finishControl + ".Visible = False");
			stringBuilder.AppendLine("&" + GetVariableName("IsFinish") + " = False");
			if (hasCancelAction)
			{
				stringBuilder.AppendLine(cancelControl + ".Visible = True");
			}
			stringBuilder.AppendLine("Do Case");
			WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
			int stepNumber = 1;
			// The step count is read before the null check below and is zero for a wizard
			// with no WizardStepsNode, which then skips the Do Case block.
			int stepCount = wizardStepsNode?.GetChildrenByType<WizardStepNode>().Count() ?? 0;
			if (wizardStepsNode != null)
			{
				foreach (WizardStepNode step in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					// Example with three steps: cases 1, 2 and 3 are emitted. Case 1 also hides
					// Previous. Case 3 hides Next, shows Finish and sets IsFinish to True. With a
					// single step, both overrides land in case 1.
					stringBuilder.AppendLine($"Case &{GetVariableName("WizardStep")} = {stepNumber}");
					stringBuilder.AppendLine($"{GetControlName("WizardStepComponent")}.Object = {step.StepComponent.GetObject(Instance.Model).Name}.Create(&{wizardData})");
					if (stepNumber == 1)
					{
						stringBuilder.AppendLine(previousControl + ".Visible = False");
					}
					if (stepNumber == stepCount)
					{
						stringBuilder.AppendLine(nextControl + ".Visible = False");
						stringBuilder.AppendLine(finishControl + ".Visible = True");
						stringBuilder.AppendLine("&" + GetVariableName("IsFinish") + " = True");
					}
					stepNumber++;
				}
				// After the loop, stepNumber equals stepCount + 1, so three steps yield "Case ...
				// = 4". This is the same value GlobalWizardNext assigns when the wizard finishes,
				// and it selects the completion state.
				stringBuilder.AppendLine($"Case &{GetVariableName("WizardStep")} = {stepNumber}");
				// If there is no after-complete panel, or its object does not resolve, the
				// completion case leaves the step component unchanged and only adjusts the
				// buttons.
				if (AfterCompletePanel != null)
				{
					var afterCompleteObject = AfterCompletePanel.GetObject(Instance.Model);
					if (afterCompleteObject != null)
					{
						stringBuilder.AppendLine($"{GetControlName("WizardStepComponent")}.Object = {afterCompleteObject.Name}.Create(&{wizardData})");
					}
				}
				if (hasCancelAction)
				{
					stringBuilder.AppendLine(cancelControl + ".Visible = False");
				}
				stringBuilder.AppendLine(nextControl + ".Visible = False");
				stringBuilder.AppendLine(previousControl + ".Visible = False");
				stringBuilder.AppendLine(GetControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				stringBuilder.AppendLine("Do " + GetMethodName("UserAfterCompleteSub"));
				stringBuilder.AppendLine("EndCase");
			}
			// Emitted after the case block, so the user hook runs on every load, including the
			// completion case.
			stringBuilder.AppendLine("Do " + GetMethodName("UserLoadStep"));
			return stringBuilder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}

		// Emits the GlobalWizardNext event. On the finishing step it validates and jumps to the
		// completion case; on any other step it advances by one.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = (string)GetVariableName("WizardStep");
			string text2 = (string)GetVariableName("IsFinish");
			// The SDT loading code goes ahead of the card's wizard-event preamble, and everything
			// after the preamble is closed by EndWizardEventCode at the end.
			LoadSDTCode(stringBuilder);
			WebFormNode webFormNode = (GetCard() as WebFormNode);
			webFormNode.BeginWizardEventCode(stringBuilder);
			// IsFinish is True only after LoadStep has loaded the last real step, so this branch
			// chooses between completing and advancing.
			stringBuilder.AppendLine("If &" + text2);
			// IsValidWizard is reset to True before the BeforeComplete hook runs. The hook
			// therefore only has to set it to False to block completion.
			stringBuilder.AppendLine("&" + GetVariableName("IsValidWizard") + " = True");
			stringBuilder.AppendLine("Do " + GetMethodName("UserBeforeCompleteWizard"));
			stringBuilder.AppendLine("If &" + GetVariableName("IsValidWizard"));
			WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
			if (wizardStepsNode != null)
			{
				// Count + 1 jumps straight to the completion case that LoadStep emits after the
				// last step. Without a WizardStepsNode this assignment is not emitted.
				stringBuilder.AppendLine($"&{text} = {wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1}");
			}
			LoadStepMethodToCall(stringBuilder, true);
			stringBuilder.AppendLine("EndIf");
			stringBuilder.AppendLine("Else");
			// The non-finishing path increments the step by one and clears IsFinish. LoadStep sets
			// IsFinish again if the new step is the last one.
			stringBuilder.AppendLine("&" + text + "=  &" + text + " + 1");
			stringBuilder.AppendLine("&" + text2 + " = False");
			LoadStepMethodToCall(stringBuilder, true);
			// The U_WizardNext user hook is called only on this advancing path, not when the
			// wizard completes.
			stringBuilder.AppendLine("Do " + GetMethodName("U_GlobalWizardNext"));
			stringBuilder.AppendLine("EndIf");
			webFormNode.EndWizardEventCode(stringBuilder);
			return stringBuilder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			stringBuilder.AppendLine($"// Validations can be performed in this method. Set the &{GetVariableName("IsValidWizard")} variable to False if the wizard data is invalid");
			return stringBuilder.ToString();
		}

		// Emits only a call that raises the SELDAZO_WizardConfirm global event; it does not change
		// the step number itself.
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}

		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string arg = (string)GetVariableName("WizardStep");
			// The guard keeps the step at 1 or above, so going back from the first step emits
			// nothing. Unlike the Next path, this call to LoadStepMethodToCall passes false.
			stringBuilder.AppendLine($"If &{arg} > 1");
			stringBuilder.AppendLine($" &{arg} =  &{arg} - 1");
			LoadStepMethodToCall(stringBuilder, false);
			stringBuilder.AppendLine("EndIf");
			return stringBuilder.ToString();
		}
	}
}
