/*
 * Generates the text of the wizard node's subroutines and events in the target panel's procedural
 * language, returning each body as a string. GenerateLoadStepSub emits a Do Case on the current
 * step number that swaps the embedded step component and shows or hides the navigation buttons.
 * GenerateGlobalWizardNextEvent emits the handler that either finishes the wizard after a user
 * validation hook or advances one step, then reloads. The remaining methods return stub bodies for
 * user hooks or a single call. Control, variable and method names are resolved through
 * GetControlName, GetVariableName and GetMethodName, keyed by the first argument of the class
 * attributes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each key passed to GetControlName, GetVariableName or GetMethodName in this class matches
	// the first argument of one of these attributes, and the templates hold {InternalName}, so
	// renaming a key here breaks the lookup in the generators.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	//CONTROLS
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Icon_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Description_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "TableMainWizard_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Previous_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Next_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Cancel_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "StepComponent_{InternalName}", true)]
	//METHODS
	[MethodDef("TitleClick", MethodType_Enum.Control, MethodVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Control, MethodVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("Next", MethodType_Enum.Control, MethodVisibilityType_Enum.Visible, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Control, MethodVisibilityType_Enum.Visible, "'Previous({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Control, MethodVisibilityType_Enum.Visible, "'Cancel({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Control, MethodVisibilityType_Enum.Visible, "'Finish({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Control, MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_WizardNext'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'DoPrevious({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'DoNext({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'GoToStep({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ToggleCollapsibleSection({InternalName})'", true)]
	//VARIABLES
	[VariableDef("Steps", VariableVisibilityType_Enum.Visible, "Steps_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Visible, "WizardStep_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Visible, "Step_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Visible, "StepNumber_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Visible, "WizardData_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Visible, "IsValid_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Visible, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Visible, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Visible, "IsFinish_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Visible, "Index_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Visible, "IsWizardStepAvailable_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Invoked for the "LoadStep" method declared on the class; its string output is the body
		// of the LoadStep subroutine.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string nextButtonName = (string)GetControlName("Next");
			string previousButtonName = (string)GetControlName("Previous");
			string finishButtonName = (string)GetControlName("Finish");
			// The Cancel button's name is resolved only when HasCancelAction is true, and every
			// Cancel line below is emitted only under the same test.
			bool showCancel = HasCancelAction();
			string cancelButtonName = string.Empty;

			if (showCancel)
				cancelButtonName = (string)GetControlName("Cancel");

			// Becomes the argument of each component Create call, so if the variable resolves to
			// WizardSDT_W1 the emitted argument is &WizardSDT_W1.ToJson().
			string wizardDataCode = (string)GetVariableName("WizardSDT") + ".ToJson()";

			// These defaults are emitted before the Do Case so each case only writes what differs
			// from them: Next, Previous and Cancel visible, Finish hidden, IsFinish false.
			stringBuilder.AppendLine(String.Format("{0}.Visible = True", nextButtonName));
			stringBuilder.AppendLine(String.Format("{0}.Visible = True", previousButtonName));
			stringBuilder.AppendLine(String.Format("{0}.Visible = False", finishButtonName));
			stringBuilder.AppendLine(String.Format("&{0} = False", GetVariableName("IsFinish")));

			if (showCancel)
				stringBuilder.AppendLine(String.Format("{0}.Visible = True", cancelButtonName));

			// With no steps node, no Do Case is emitted at all and the body only calls the
			// UserLoadStep hook.
			WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
			int counter = 1;

			if (wizardStepsNode != null)
			{
				stringBuilder.AppendLine("Do Case");

				// Counted once so the loop can recognise the last step; with 3 steps, case 1 hides
				// Previous, case 3 hides Next, shows Finish and sets IsFinish, and case 4 is the
				// completion case.
				int wizardStepsMaxCount = wizardStepsNode.GetChildrenByType<WizardStepNode>().Count();

				foreach (WizardStepNode step in wizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					stringBuilder.AppendLine(String.Format("Case &{0} = {1}", GetVariableName("WizardStep"), counter));
					// The step's component is looked up as a question tag qualified by this node's
					// knowledge base name and created with the serialized wizard data.
					stringBuilder.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), ApiUtils.QuestionString(ApiUtils.GetQuestionTag(step.Component, GetKBQualifiedName(this))), wizardDataCode));

					// With a single step both this test and the last-step test hold, so case 1
					// hides Previous and Next and shows Finish.
					if (counter == 1)
						stringBuilder.AppendLine(String.Format("{0}.Visible = False", previousButtonName));

					if (counter == wizardStepsMaxCount)
					{
						stringBuilder.AppendLine(String.Format("{0}.Visible = False", nextButtonName));
						stringBuilder.AppendLine(String.Format("{0}.Visible = True", finishButtonName));
						stringBuilder.AppendLine(String.Format("&{0} = True", GetVariableName("IsFinish")));
					}

					counter++;
				}

				// After the loop counter equals the step count plus one, the same value
				// GenerateGlobalWizardNextEvent assigns to the step variable when the wizard is
				// finished.
				stringBuilder.AppendLine(String.Format("Case &{0} = {1}", GetVariableName("WizardStep"), counter));

				// The after-complete panel is loaded only when it is set and its question tag
				// resolves; otherwise the completion case emits no Object assignment for the
				// component.
				if (AfterCompletePanel != null && ApiUtils.GetQuestionTag(AfterCompletePanel, GetKBQualifiedName(this)) != null)
					stringBuilder.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), ApiUtils.QuestionString(ApiUtils.GetQuestionTag(AfterCompletePanel, GetKBQualifiedName(this))), wizardDataCode));

				if (showCancel)
					stringBuilder.AppendLine(String.Format("{0}.Visible = False", cancelButtonName));

				stringBuilder.AppendLine(String.Format("{0}.Visible = False", nextButtonName));
				stringBuilder.AppendLine(String.Format("{0}.Visible = False", previousButtonName));
				// The completion case also marks the steps user control as completed and runs the
				// user's after-complete hook.
				stringBuilder.AppendLine(String.Format("{0}.WizardCompleted = True", GetControlName("SELDAZOWizardStepsUC")));
				stringBuilder.AppendLine(String.Format("Do {0}", GetMethodName("UserAfterCompleteSub")));
				stringBuilder.AppendLine("EndCase");
			}

			// Emitted after EndCase, so the UserLoadStep hook runs on every load, including the
			// completion case.
			stringBuilder.AppendLine(String.Format("Do {0}", GetMethodName("UserLoadStep")));

			return stringBuilder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			// The returned text is a comment that becomes the body of the user hook.
			return "// This method is executed after a new step is loaded";
		}

		// The attribute binds "GlobalWizardNext" to GlobalEvents.SELDAZO_WizardNext; this
		// generator writes that event's body.
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string stepVariableName = (string)GetVariableName("WizardStep");
			string isFinish = (string)GetVariableName("IsFinish");

			// The SDT loading code is appended before the web form initialisation and before any
			// wizard logic.
			LoadSDTCode(stringBuilder);

			// Init is called with the panel and builder before the event body and Add with the
			// same pair after it; new body lines must stay between the two calls.
			WebFormNode panel = WebFormUtils.GetWebForm(this) as WebFormNode;
			WebFormUtils.Init(panel, stringBuilder);

			// Emitted structure: if IsFinish, validate and finish; otherwise advance one step.
			stringBuilder.AppendLine(String.Format("If &{0}", isFinish));
			// IsValid is set true before the user hook runs, so the hook only has to set it false
			// to keep the wizard from completing.
			stringBuilder.AppendLine(String.Format("&{0} = True", GetVariableName("IsValidWizard")));
			stringBuilder.AppendLine(String.Format("Do {0}", GetMethodName("UserBeforeCompleteWizard")));
			stringBuilder.AppendLine(String.Format("If &{0}", GetVariableName("IsValidWizard")));

			WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();

			// Without a steps node the step variable is left unchanged, but the load call below is
			// still emitted.
			if (wizardStepsNode != null)
				stringBuilder.AppendLine(String.Format("&{0} = {1}", stepVariableName, wizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));

			// The load call sits inside the inner If, so an invalid wizard stays on its current
			// step.
			LoadStepMethodToCall(stringBuilder, true);
			stringBuilder.AppendLine("EndIf");
			stringBuilder.AppendLine("Else");
			// The step is incremented without an upper bound and IsFinish cleared, relying on
			// LoadStep to set IsFinish again when the new step is the last one.
			stringBuilder.AppendLine(String.Format("&{0}=  &{0} + 1", stepVariableName));
			stringBuilder.AppendLine(String.Format("&{0} = False", isFinish));
			LoadStepMethodToCall(stringBuilder, true);
			// The user's Next hook runs only on a plain advance, after the new step has been
			// loaded, never on finishing.
			stringBuilder.AppendLine(String.Format("Do {0}", GetMethodName("U_GlobalWizardNext")));
			stringBuilder.AppendLine("EndIf");

			WebFormUtils.Add(panel, stringBuilder);

			return stringBuilder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		// Implements "UserBeforeCompleteWizard", the hook GenerateGlobalWizardNextEvent calls
		// between setting IsValid and testing it.
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder stringBuilder = new StringBuilder();

			stringBuilder.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			// The hint names the resolved IsValidWizard variable, which is the flag the completion
			// branch tests after this hook returns.
			stringBuilder.AppendLine(String.Format("// Validations can be performed in this method. Set the &{0} variable to False if the wizard data is invalid", GetVariableName("IsValidWizard")));

			return stringBuilder.ToString();
		}

		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			// The DoNext subroutine body is just this single global event call, with no step or
			// button logic of its own.
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}
	}
}
