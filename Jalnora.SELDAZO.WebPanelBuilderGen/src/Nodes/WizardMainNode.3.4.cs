/*
 * Generates source text for the wizard node's subroutines as strings, with one StringBuilder per
 * generator method. Variable and control names come from GetVariableValue and GetControlValue, and
 * each of these is prefixed with "&" when it is used as a variable. The step methods walk the
 * WizardStepNode children of the node's WizardStepsNode child in enumeration order and number them
 * from 1. When an after-complete panel is configured, it takes the number one past the last step.
 * InitializeStepsControl and LoadStep rely on this shared numbering, because a Steps entry and a
 * Case branch with the same number describe the same step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text;

using Jalnora.Common.Extensions;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Reference;
using Jalnora.Common.Serialization;
using Jalnora.Common.Serialization.Json;
using Jalnora.Core.UI.JQMobile.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Analysis;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CardComponent;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.WebContainerHelper_NETCore;
using Jalnora.SELDAZO.ObjectDesigner.Generators.WebPanelBuilder;
using Jalnora.SELDAZO.ObjectDesigner.CodeParser;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.WebCustomization;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the controls, variables and methods the node owns, and their
	// generated names embed {InternalName}; the generator methods below are bound to the declared
	// method names through BaseDesignerNodeMethodImplementer.
	[ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[MethodDef("DoNext", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Builds the Steps collection with one item per step, numbered from 1. For example, three
		// steps give StepNumber 1, 2 and 3, and an after-complete panel shown as a step would add
		// item 4.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder generatedExpression = new StringBuilder();

			string wizardArray = (string)GetVariableValue("Steps");

			string expression = (string)GetVariableValue("Step");

			// The collection is re-created before any Add, so each run of the generated code
			// rebuilds the list rather than appending to an earlier one.
			generatedExpression.AppendLine($"&{wizardArray} = new()");
			int stepNumber = 1;

			WizardStepsNode stepCA = GetChildByType<WizardStepsNode>();
			// With no steps container, only the reset line is returned, so Steps stays empty and
			// no after-complete item is added even when one is configured.
			if (stepCA == null)
			{
				return generatedExpression.ToString();
			}
			IEnumerator<WizardStepNode> steps = stepCA.GetChildrenByType<WizardStepNode>().GetEnumerator();

			WizardStepNode s;
			while (steps.MoveNext())
			{
				s = steps.Current;
				// A new Step item is created before its fields are set, so each Add receives a
				// separate item for that step.
				generatedExpression.AppendLine($"&{expression} = new()");
				generatedExpression.AppendLine($"&{expression}.StepNumber = {stepNumber}");
				generatedExpression.AppendLine($"&{expression}.StepName = {Expr.Quote(s.StepName)}");
				// The C# bool is interpolated through ToString, which yields "True" or "False" in
				// the generated text.
				generatedExpression.AppendLine($"&{expression}.IsMinor = {s.IsMinor}");

				// IconURL is emitted only when Icon is set and resolves to an Image in the model;
				// otherwise that item gets no IconURL line.
				Image ff = s.Icon != null ? s.Icon.GetObject(Model) as Image : null;
				if (ff != null)
				{
					generatedExpression.AppendLine($"&{expression}.IconURL = {ff.Name}.Link()");
				}
				generatedExpression.AppendLine($"&{expression}.Available = True");

				generatedExpression.AppendLine($"&{wizardArray}.Add(&{expression})");

				stepNumber++;
			}
			// The extra item needs the AsNewStep flag and a reference that resolves to a WebPanel.
			// Its stepNumber is one past the last real step, which matches the number of the
			// completion Case emitted by GenerateLoadStepSub.
			if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && (AfterCompletePanel.GetObject(KBObject.Model) as WebPanel) != null)
			{
				generatedExpression.AppendLine($"&{expression} = new()");
				generatedExpression.AppendLine($"&{expression}.StepNumber = {stepNumber}");
				generatedExpression.AppendLine($"&{expression}.StepName = {Expr.Quote(AfterCompletePanelTitle)}");
				generatedExpression.AppendLine($"&{expression}.Available = True");

				generatedExpression.AppendLine($"&{wizardArray}.Add(&{expression})");

			}
			return generatedExpression.ToString();
		}

		// Default body for the public InitializeWizardSDT hook; it contains only comment lines for
		// the user to replace.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder generatedExpression = new StringBuilder();
			generatedExpression.AppendLine("// This method is executed before the first step is created.");
			generatedExpression.AppendLine($"// In this method &{GetVariableValue("WizardSDT")} can be initialized to pre load Wizard Data.");
			return generatedExpression.ToString();
		}

		// Emits LoadStep as a Do Case on WizardStep. With three steps, Case 1 hides Previous, Case
		// 2 keeps the defaults, Case 3 hides Next, shows Finish and sets IsFinish, and Case 4 is
		// the completion branch.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder generatedExpression = new StringBuilder();
			string nextControl = (string)GetControlValue("Next");
			string previousControl = (string)GetControlValue("Previous");
			string finishControl = (string)GetControlValue("Finish");
			bool addWizardCancelAction = HasCancelAction();

			// The Cancel control is looked up only when HasCancelAction is true; otherwise
			// cancelControl stays empty and no Cancel lines are emitted.
			string cancelControl = string.Empty;
			if (addWizardCancelAction)
			{
				cancelControl = (string)GetControlValue("Cancel");
			}

			// Holds the variable name plus ".ToJson()", and the "&" is added where it is used, so
			// each step component is created with the wizard data serialized as JSON.
			string wizardControlSDT = $"{GetVariableValue("WizardSDT")}.ToJson()";

			// These defaults are emitted before the Do Case so that each branch only overrides
			// what differs; a middle step keeps Next and Previous visible and Finish hidden.
			generatedExpression.AppendLine($"{nextControl}.Visible = True");
			generatedExpression.AppendLine($"{previousControl}.Visible = True");
			generatedExpression.AppendLine($"{finishControl}.Visible = False");
			generatedExpression.AppendLine($"&{GetVariableValue("IsFinish")} = False");
			if (addWizardCancelAction)
			{
				generatedExpression.AppendLine($"{cancelControl}.Visible = True");
			}

			generatedExpression.AppendLine("Do Case");

			WizardStepsNode stepCA = GetChildByType<WizardStepsNode>();

			int stepNumber = 1;

			if (stepCA != null)
			{
				// The children are counted with a separate call from the one that supplies the
				// enumerator. For a single step, both the first-step and last-step checks match,
				// so Previous and Next are hidden and Finish is shown.
				int finalStep = stepCA.GetChildrenByType<WizardStepNode>().Count();
				IEnumerator<WizardStepNode> steps = stepCA.GetChildrenByType<WizardStepNode>().GetEnumerator();

				while (steps.MoveNext())
				{
					WizardStepNode stepC = steps.Current;

					generatedExpression.AppendLine($"Case &{GetVariableValue("WizardStep")} = {stepNumber}");

					// No Object assignment is emitted for a step whose Component is unset or does
					// not resolve in the model.
					if (stepC.Component != null && stepC.Component.GetObject(KBObject.Model) != null)
					{
						generatedExpression.AppendLine($"{GetControlValue("WizardStepComponent")}.Object = {stepC.Component.GetObject(KBObject.Model).Name}.Create(&{wizardControlSDT})");
					}

					if (stepNumber == 1)
					{
						generatedExpression.AppendLine($"{previousControl}.Visible = False");
					}

					if (stepNumber == finalStep)
					{
						generatedExpression.AppendLine($"{nextControl}.Visible = False");
						generatedExpression.AppendLine($"{finishControl}.Visible = True");
						generatedExpression.AppendLine($"&{GetVariableValue("IsFinish")} = True");
					}

					stepNumber++;
				}

				// The completion branch is emitted whenever the container exists. With zero steps,
				// stepNumber is still 1 and finalStep is 0, so Case 1 becomes the completion
				// branch.
				generatedExpression.AppendLine($"Case &{GetVariableValue("WizardStep")} = {stepNumber}");

				// Unlike the Steps item, this assignment does not check
				// AfterCompletePanelAsNewStep or require a WebPanel; any object the reference
				// resolves to is used.
				if (AfterCompletePanel != null && AfterCompletePanel.GetObject(KBObject.Model) != null)
				{
					generatedExpression.AppendLine($"{GetControlValue("WizardStepComponent")}.Object = {AfterCompletePanel.GetObject(KBObject.Model).Name}.Create(&{wizardControlSDT})");
				}

				if (addWizardCancelAction)
				{
					generatedExpression.AppendLine($"{cancelControl}.Visible = False");
				}

				generatedExpression.AppendLine($"{nextControl}.Visible = False");
				generatedExpression.AppendLine($"{previousControl}.Visible = False");
				// The completion branch hides navigation, marks the steps control as completed,
				// and then calls the user's after-complete hook.
				generatedExpression.AppendLine($"{GetControlValue("SELDAZOWizardStepsUC")}.WizardCompleted = True");

				generatedExpression.AppendLine("Do " + GetMethodName("UserAfterCompleteSub"));
			}

			// Without a steps container, the output is a Do Case with no branches, so only the
			// defaults and the user hook take effect.
			generatedExpression.AppendLine("EndCase");

			// The hook is called after EndCase, so it runs for every step, including the
			// completion branch.
			generatedExpression.AppendLine("Do " + GetMethodName("UserLoadStep"));

			return generatedExpression.ToString();
		}

		// Default body for the public UserLoadStep hook, which LoadStep calls after each step has
		// been set up.
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}
	}
}
