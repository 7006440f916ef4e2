/*
 * Generates the source text of a wizard's step-handling routines for a web panel. The class
 * attributes declare the wizard's methods, controls and variables under logical names, and the
 * methods below look those names up with GetMethodName, GetNodeControlValue and
 * GetNodeVariableValue. LoadStep emits a Do Case over the current-step variable that creates each
 * step's component and sets which buttons show. GlobalWizardNext and DoPrevious change that step
 * variable and then hand off to LoadStepMethodToCall. The IsFinish value that LoadStep sets on the
 * last step is what GlobalWizardNext tests to choose between completing the wizard and moving
 * forward.
 */
using System.Linq;
using System;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each logical name declared here, such as "Next", "WizardStep" or "UserLoadStep", is the key
    // the generator methods below pass to look up the generated name of that control, variable or
    // routine.
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'")]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click")]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'")]
    [ControlDef("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}")]
    [ControlDef("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Finish_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Previous_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}")]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'")]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardNext'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext")]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'")]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "K2BWizardStepsUC_{InternalName}")]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'")]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}")]
    [ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}")]
    [ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}")]
    [ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}")]
    [ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Icon_{InternalName}")]
    [ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Description_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}")]
    [ControlDef("Next", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Next_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, ObjectDesigner.Commands.IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Builds the LoadStep body from the WizardStep children in order. With three steps it
		// emits Case 1 to Case 3, each creating that step's component. Case 1 also hides Previous.
		// Case 3 hides Next, shows Finish and sets IsFinish to True. Case 4 is the completion
		// case. With a single step, both the first-step and last-step lines land in Case 1.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();
			// Despite their names, firstStep holds the Previous control's name and lastStep holds
			// the Finish control's name.
			string next = (string)this.GetNodeControlValue("Next");
			string firstStep = (string)this.GetNodeControlValue("Previous");
			string lastStep = (string)this.GetNodeControlValue("Finish");
			bool hasCancelAction = HasCancelAction();
			string cancel = string.Empty;
			if (hasCancelAction)
			{
				cancel = (string)this.GetNodeControlValue("Cancel");
			}
			// The &-prefixed WizardSDT variable followed by .ToJson() is the argument passed to
			// every step component's Create call, including the after-complete panel's.
			string stepValue = this.GetNodeVariableValue("WizardSDT") + ".ToJson()";
			// These defaults are written before Do Case, so each case only needs to emit what
			// differs from them.
			sb.WriteLine(next + ".Visible = True");
			sb.WriteLine(firstStep + ".Visible = True");
			sb.WriteLine(lastStep + ".Visible = False");
			sb.WriteLine("&" + this.GetNodeVariableValue("IsFinish") + " = False");
			if (hasCancelAction)
			{
				sb.WriteLine(cancel + ".Visible = True");
			}
			sb.WriteLine("Do Case");
			WizardStepsNode gxWizardStepsNode = this.GetChildByType<WizardStepsNode>();
			// The counter starts at 1 so each Case value matches the step numbers that DoPrevious
			// and GlobalWizardNext compute.
			int step = 1;
			// The count is taken before the null check on gxWizardStepsNode and is zero for a
			// wizard with no WizardSteps child.
			int stepsCounter = gxWizardStepsNode?.GetChildrenByType<WizardStepNode>().Count() ?? 0;
			if (gxWizardStepsNode != null)
			{
				foreach (var wemStep in gxWizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					sb.WriteLine(string.Format("Case &{0} = {1}", this.GetNodeVariableValue("WizardStep"), step));
					// The component comes from the step's Panel, looked up by this instance's
					// name, and its ObjectName is what gets created.
					sb.WriteLine(string.Format("{0}.Object = {1}.Create(&{2})", this.GetNodeControlValue("WizardStepComponent"), wemStep.Panel.GetComponent(this.Instance.Name).ObjectName, stepValue));
					if (step == 1)
					{
						sb.WriteLine(firstStep + ".Visible = False");
					}
					// This test is true only for the last step. It is what makes IsFinish True,
					// which GlobalWizardNext later reads to decide whether to complete the wizard.
					if (step == stepsCounter)
					{
						sb.WriteLine(next + ".Visible = False");
						sb.WriteLine(lastStep + ".Visible = True");
						sb.WriteLine("&" + this.GetNodeVariableValue("IsFinish") + " = True");
					}
					step++;
				}
				// After the loop, step equals the step count plus one. That is the value
				// GlobalWizardNext assigns once the wizard is confirmed valid, so this case is the
				// completion case.
				sb.WriteLine(string.Format("Case &{0} = {1}", this.GetNodeVariableValue("WizardStep"), step));
				// The after-complete component is created only when both the panel and its
				// component for this instance exist. Without them, the completion case still hides
				// the buttons and runs the after-complete subroutine.
				if (AfterCompletePanel != null && AfterCompletePanel.GetComponent(this.Instance.Name) != null)
				{
					sb.WriteLine(string.Format("{0}.Object = {1}.Create(&{2})", this.GetNodeControlValue("WizardStepComponent"), AfterCompletePanel.GetComponent(this.Instance.Name).ObjectName, stepValue));
				}
				if (hasCancelAction)
				{
					sb.WriteLine(cancel + ".Visible = False");
				}
				sb.WriteLine(next + ".Visible = False");
				sb.WriteLine(firstStep + ".Visible = False");
				sb.WriteLine(this.GetNodeControlValue("K2BWizardStepsUC") + ".WizardCompleted = True");
				sb.WriteLine("Do " + this.GetMethodName("UserAfterCompleteSub"));
				sb.WriteLine("EndCase");
			}
			// This call sits after EndCase, so the user hook runs for every loaded step, the
			// completion case included.
			sb.WriteLine("Do " + this.GetMethodName("UserLoadStep"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			// Returns only a comment, leaving an empty hook the user fills in.
			return "// This method is executed after a new step is loaded";
		}

		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			// Emits the SDT loading code, then the prologue, then the branch, then the epilogue.
			// If IsFinish is set, IsValid is preset to True and the user validation subroutine
			// runs. Only if IsValid is still true does the step jump to count plus one and load.
			// Otherwise the step increases by one before loading. For example, with three steps,
			// Next on step 3 leads to Case 4 in LoadStep.
			StringBuilder sb = new StringBuilder();
			string wizardStep = (string)this.GetNodeVariableValue("WizardStep");
			string setFinishVar = (string)this.GetNodeVariableValue("IsFinish");
			LoadSDTCode(sb);
			// The as-cast yields null when the root node is not a WebFormNode, and that value is
			// passed on to both the prologue and the epilogue writers.
			var webForm = this.Instance.RootNode as WebFormNode;
			WriteWizardNextPrologue(webForm, sb);
			sb.WriteLine("If &" + setFinishVar);
			sb.WriteLine("&" + this.GetNodeVariableValue("IsValidWizard") + " = True");
			sb.WriteLine("Do " + this.GetMethodName("UserBeforeCompleteWizard"));
			sb.WriteLine("If &" + this.GetNodeVariableValue("IsValidWizard"));
			WizardStepsNode gxWizardStepsNode = this.GetChildByType<WizardStepsNode>();
			// Without a WizardSteps child, no step assignment is written, and the load call that
			// follows runs with the step unchanged.
			if (gxWizardStepsNode != null)
			{
				sb.WriteLine(string.Format("&{0} = {1}", wizardStep, gxWizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			LoadStepMethodToCall(sb, true);
			sb.WriteLine("EndIf");
			sb.WriteLine("Else");
			sb.WriteLine("&" + wizardStep + "=  &" + wizardStep + " + 1");
			// IsFinish is cleared before the reload, so it ends up True again only if LoadStep's
			// case for the new step is the last one.
			sb.WriteLine("&" + setFinishVar + " = False");
			LoadStepMethodToCall(sb, true);
			// The user hook is emitted only in the advance branch, after the next step is loaded,
			// and not when the wizard completes.
			sb.WriteLine("Do " + this.GetMethodName("U_GlobalWizardNext"));
			sb.WriteLine("EndIf");
			WriteWizardNextEpilogue(webForm, sb);
			return sb.ToString();

		}
		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			// Placeholder body for the user's hook that runs after a normal forward move.
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder sb = new StringBuilder();
			// Because GlobalWizardNext sets IsValid to True before calling this subroutine,
			// leaving the body as bare comments lets completion proceed.
			sb.WriteLine("// Use this subrutine to execute custom code before the wizard is completed");
			sb.WriteLine("// Validations can be performed in this method. Set the &" + this.GetNodeVariableValue("IsValidWizard") + " variable to False if the wizard data is invalid");
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			// DoNext does not touch the step itself. It raises the global confirm event, and the
			// step change happens in the handler for that event.
			return "GlobalEvents.K2B_WizardConfirm()";
		}

		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStep = (string)this.GetNodeVariableValue("WizardStep");
			// The guard keeps the step from going below 1. On step 1, nothing inside the If runs,
			// so no step is reloaded.
			sb.WriteLine("If &" + wizardStep + " > 1");
			sb.WriteLine(" &" + wizardStep + " =  &" + wizardStep + " - 1");
			LoadStepMethodToCall(sb, false);
			sb.WriteLine("EndIf");
			return sb.ToString();
		}
	}
}
