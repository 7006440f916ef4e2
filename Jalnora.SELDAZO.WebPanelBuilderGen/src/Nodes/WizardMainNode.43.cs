/*
 * Generates the GeneXus source for a wizard node in a web panel. Its class attributes declare the
 * controls, variables, events and subroutines the wizard owns, each with a public-name template
 * containing {InternalName}. AppendStartCode emits the start-up sequence: reset the current step
 * and the completion flag, call the steps-initialization and data-initialization subroutines, and
 * finally load the step. Those two subroutine bodies are produced by the generator methods marked
 * with BaseDesignerNodeMethodImplementer. The steps body builds one collection entry per
 * WizardStepNode child, and the data body is an editable stub.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilder;
using Jalnora.SELDAZO.WebPanelBuilder.Top.Controls.K2BWizardSteps;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.Text;

#pragma warning disable CS0108, CS0162, IDE0022, IDE0044, IDE0063, IDE0066, IDE0090

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a key used in code, such as "Steps" or
	// "K2BWizardStepsUC", with a name template. Lookups like GetVariablePublicName and
	// GetControlPublicName are made with the key, not the generated name.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("TableMainWizard", ControlType_Enum.HTML_TABLE, ControlVisibilityType_Enum.PROTECTED_VIS, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "Icon_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "Description_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "Next_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "Previous_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "Cancel_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PROTECTED_VIS, "StepComponent_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.HTML_TABLE, ControlVisibilityType_Enum.PROTECTED_VIS, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.PROTECTED_VIS, "StepNumber_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PROTECTED_VIS, "WizardData_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.PROTECTED_VIS, "Step_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.PROTECTED_VIS, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.PROTECTED_VIS, "IsFinish_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.PROTECTED_VIS, "WizardStep_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.PROTECTED_VIS, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.PROTECTED_VIS, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.PROTECTED_VIS, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.PROTECTED_VIS, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.PROTECTED_VIS, "IsValid_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED_VIS, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED_VIS, "'Previous({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED_VIS, "'Cancel({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED_VIS, "'Finish({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED_VIS, "'LoadStep({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED_VIS, "'GoToStep({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED_VIS, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED_VIS, "'DoPrevious({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED_VIS, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED_VIS, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC_VIS, "'U_WizardNext'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC_VIS, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC_VIS, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC_VIS, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC_VIS, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED_VIS, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED_VIS, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED_VIS, "CollapsibleImage_{InternalName}.Click", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Appends to sb rather than returning text, so the caller controls where the start code
		// lands in the generated source. The emitted lines run in the order appended.
		public void AppendStartCode(StringBuilder sb)
		{
			NodeCodeHelper.AppendInitialization(sb, this, this.KBObject);
			// Step numbering is 1-based throughout, matching the StepNumber values assigned in
			// GenerateInitializeStepsControlSub, so 1 selects the first declared step.
			sb.AppendLine(string.Concat("&", this.GetVariablePublicName("WizardStep"), " = 1"));
			sb.AppendLine(string.Concat(GetControlPublicName("K2BWizardStepsUC"), ".WizardCompleted = False"));
			// The steps collection is built before InitializeWizardSDT runs. This matches the
			// generated comment in that subroutine, which says it executes before the first step
			// is created.
			sb.AppendLine("Do " + LoadMethodName("InitializeStepsControl"));
			sb.AppendLine("Do " + LoadMethodName("InitializeWizardSDT"));

			// Appended after WizardStep is set and both subroutines are called, so in the
			// generated code the step load sees those values already in place.
			LoadStepMethodToCall(sb, true);
		}

		// Supplies the body of the "InitializeStepsControl" subroutine that AppendStartCode
		// invokes with Do.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder lsbData;
			string lsOutputVariableSteps;
			string lsOutputVariableStep;
			int liContStep;
			WizardStepsNode oSteps;

			lsbData = new StringBuilder();
			// The public names come from the "Steps" and "Step" VariableDef templates. They are
			// resolved once and reused for every emitted line.
			lsOutputVariableSteps = (string)this.GetVariablePublicName("Steps");
			lsOutputVariableStep = (string)this.GetVariablePublicName("Step");
			// The collection is recreated each time the subroutine runs, so repeated calls never
			// accumulate duplicate entries.
			lsbData.AppendLine(string.Concat("&", lsOutputVariableSteps, " = new()"));
			liContStep = 1;
			// When the node has no WizardStepsNode child, the null check below skips every step,
			// and the output is only the line that empties the collection.
			oSteps = this.GetChildByType<WizardStepsNode>();

			if (oSteps != null)
			{
				// Steps are numbered in child order starting from liContStep = 1. With three step
				// children, the generated entries get StepNumber 1, 2 and 3.
				foreach (WizardStepNode loNodeStep in oSteps.GetChildrenByType<WizardStepNode>())
				{
					// The single Step variable is reassigned with new() before each entry, so
					// every Add receives a distinct item rather than the same one refilled.
					lsbData.AppendLine(string.Concat("&", lsOutputVariableStep, " = new()"));
					lsbData.AppendLine(string.Concat("&", lsOutputVariableStep, ".StepNumber = ", liContStep));
					lsbData.AppendLine(string.Concat("&", lsOutputVariableStep, ".StepName = \"", loNodeStep.Title, "\""));
					lsbData.AppendLine(string.Concat("&", lsOutputVariableStep, ".Available = True"));
					lsbData.AppendLine(string.Concat("&", lsOutputVariableSteps, ".Add(&", lsOutputVariableStep, ")"));
					liContStep++;
				}

				// The after-complete panel becomes an extra step only when the flag is set, a
				// panel is referenced, and it resolves to a WebPanel in the object's model.
				// Because this check sits inside the oSteps test, it also requires a
				// WizardStepsNode.
				if (this.AfterCompletePanelAsNewStep && this.AfterCompletePanel != null && (this.AfterCompletePanel.GetKBObject(this.KBObject.Model) as WebPanel) != null)
				{
					lsbData.AppendLine(string.Concat("&", lsOutputVariableStep, " = new()"));
					// liContStep already points past the last declared step. After three steps it
					// is 4, so the extra entry follows them without a gap or a repeated number.
					lsbData.AppendLine(string.Concat("&", lsOutputVariableStep, ".StepNumber = ", liContStep));
					// The step name is AfterCompletePanelTitle rather than a step node's Title,
					// written between double quotes the same way as the regular steps.
					lsbData.AppendLine(string.Concat("&", lsOutputVariableStep, ".StepName = \"", AfterCompletePanelTitle, "\""));
					lsbData.AppendLine(string.Concat("&", lsOutputVariableStep, ".Available = True"));
					lsbData.AppendLine(string.Concat("&", lsOutputVariableSteps, ".Add(&", lsOutputVariableStep, ")"));
				}
			}
			return lsbData.ToString();
		}

		// Bound to the "InitializeWizardSDT" key, which the MethodDef above declares as the public
		// subroutine 'U_InitializeWizardSDT({InternalName})'.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			// The generated body holds only GeneXus comment lines. It is a stub where the user can
			// add code that pre-loads the WizardSDT variable, named through its VariableDef
			// template.
			StringBuilder lsbData = new StringBuilder();
			lsbData.AppendLine("// This method is executed before the first step is created.");
			lsbData.AppendLine(string.Concat("// In this method &", this.GetVariablePublicName("WizardSDT"), " can be initialized to pre load Wizard Data."));
			return lsbData.ToString();
		}
	}
}
