/*
 * Emits GeneXus-style source text for a wizard node in the panel designer. AppendStartCode writes
 * the wizard's start-up lines, which run the steps-control and wizard-data initialization
 * subroutines before the step-loading code. GenerateInitializeStepsControlSub builds the body of
 * the steps-control subroutine as a collection of numbered step records. Those records come from
 * the WizardStepNode children of the node's WizardStepsNode, plus an optional extra step for an
 * after-complete panel. GenerateInitializeWizardSDT produces only comment lines, leaving the data
 * initialization to whoever edits that subroutine.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Text;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.Common.PageGenerator;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using System.Collections;
	using Artech.Genexus.Common.Nodes;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using LanviRa.Utils;
	using System.Windows.Forms;
	using Artech.Architecture.Common.Entities;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Artech.Architecture.Common.Diagnostics;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.Services;
	using Jalnora.SELDAZO.Common.Services;
	using System.Collections.Generic;
	using Artech.Genexus.Common.Collections;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
	using Artech.Genexus.Common.Objects;

	// Each ControlDef, VariableDef and MethodDef pairs a key with a name template containing
	// {InternalName}, so two wizards on one panel get distinct generated names. With an internal
	// name of Main, the key "Steps" would become Steps_Main and "WizardStep" would become
	// WizardStep_Main. The keys passed below to GetVariableName, GetControlName and GetMethodName,
	// such as "Step", "Steps" and "K2BWizardStepsUC", appear in these declarations.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]

	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicMethodsGenerator, ICardComponent
	{
		// Appends the start code to the caller's builder in a fixed order: context code, then the
		// step reset, the completed flag and the two initialization calls, and finally the
		// step-loading code.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public	void  AppendStartCode(System.Text.StringBuilder  sb)
		{
			// Context code is written first, so every wizard-specific line follows it in the
			// generated start code.
			StartCodeHelper.AppendContextCode(sb, this, this.KBObject);
			// Starts the wizard at step one; with internal name Main this writes "&WizardStep_Main
			// = 1".
			sb.AppendLine(string.Concat("&", this.GetVariableName("WizardStep"), " = 1"));
			// Clears the steps control's completed flag so a new run of the start code does not
			// begin in a finished state.
			sb.AppendLine(string.Concat(this.GetControlName("K2BWizardStepsUC"), ".WizardCompleted = False"));
			// The steps collection is built before the wizard data is initialized and before any
			// step is loaded, so both are ready when loading runs.
			sb.AppendLine(string.Concat("Do ", this.GetMethodName("InitializeStepsControl")));
			sb.AppendLine(string.Concat("Do ", this.GetMethodName("InitializeWizardSDT")));
			// Called last, so whatever load code it appends comes after all the setup lines above.
			this.LoadStepMethodToCall(sb, true);
		}
		
		// Returns the text of the subroutine registered under the "InitializeStepsControl" key,
		// with one block of five lines per step.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public	string  GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new System.Text.StringBuilder();
			string allSteps = (string)this.GetVariableName("Steps");
			string currentStep = (string)this.GetVariableName("Step");
			// Assigning a new collection empties any earlier list, so running the subroutine again
			// does not duplicate steps.
			sb.AppendLine(string.Concat("&", allSteps, " = new()"));
			int stepNumber = 1;
			WizardStepsNode wizardSteps = base.GetChildByType<WizardStepsNode>();
			// Without a steps node only the reset line is returned, leaving an empty collection.
			// The after-complete step below is then skipped as well, even when it is configured.
			if (wizardSteps == null)
			{
				return sb.ToString();
			}
			// The using block disposes the enumerator once the loop ends.
			using (IEnumerator<WizardStepNode> steps = wizardSteps.GetChildrenByType<WizardStepNode>().GetEnumerator())
			{
				while (steps.MoveNext())
				{
					WizardStepNode step = steps.Current;
					// A fresh record is created for each step before it is filled and added to the
					// collection.
					sb.AppendLine(string.Concat("&", currentStep, " = new()"));
					// Step numbers follow child order starting at 1. Two steps titled A and B give
					// StepNumber 1 named "A" and StepNumber 2 named "B".
					sb.AppendLine(string.Format("&{0}.StepNumber = {1}", currentStep, stepNumber));
					sb.AppendLine(string.Concat(new string[] { "&", currentStep, ".StepName = \"", (string)step.Title, "\"" }));
					// Every generated step starts as available.
					sb.AppendLine(string.Concat("&", currentStep, ".Available = True"));
					sb.AppendLine(string.Concat(new string[] { "&", allSteps, ".Add(&", currentStep, ")" }));
					// After the loop, stepNumber holds one more than the number of steps, which is
					// the number the after-complete step uses.
					stepNumber++;
				}
			}
			// The extra step is added only when the flag is set, a panel is referenced, and that
			// reference resolves to a WebPanel in the object's model. With three regular steps, it
			// becomes StepNumber 4, titled by AfterCompletePanelTitle.
			if (this.AfterCompletePanelAsNewStep && this.AfterCompletePanel != null && this.AfterCompletePanel.GetObjectReference(this.KBObject.Model) as Jalnora.Genexus.Common.Objects.WebPanel != null)
			{
				sb.AppendLine(string.Concat("&", currentStep, " = new()"));
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", currentStep, stepNumber));
				sb.AppendLine(string.Concat(new string[] { "&", currentStep, ".StepName = \"", this.AfterCompletePanelTitle, "\"" }));
				sb.AppendLine(string.Concat("&", currentStep, ".Available = True"));
				sb.AppendLine(string.Concat(new string[] { "&", allSteps, ".Add(&", currentStep, ")" }));
			}
			return sb.ToString();
		}
		
		// Returns the default body for the public "InitializeWizardSDT" subroutine, which
		// AppendStartCode calls right after the steps are initialized.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public	string  GenerateInitializeWizardSDT()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// The body contains only generated comment lines, so by default the subroutine leaves
			// the wizard data variable untouched.
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine(string.Concat("// In this method &", this.GetVariableName("WizardSDT"), " can be initialized to pre load Wizard Data."));
			return sb.ToString();
		}
	}
}
