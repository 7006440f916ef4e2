/*
 * Generates the start code and two subroutine bodies, as text, for a wizard node that lays out a
 * sequence of steps. AppendStartCode writes the wizard's start sequence in a fixed order: it sets
 * the current step to 1, clears the completion flag on the steps control, calls the subroutine
 * that builds the step list, calls the WizardSDT initialization subroutine, and then loads the
 * step. GenerateInitializeStepsControlSub and GenerateInitializeWizardSDT are registered through
 * the implementer attribute under the names those Do calls use. Variables, controls and methods
 * are looked up by the logical names declared on the class.
 */
using System.Text;
using Jalnora.Architecture.Common.DataTypes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Designers.GUI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Designers.GUI.Layouts;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Services.TableControlNodeExtension;
using Jalnora.SELDAZO.ObjectDesigner.Services.ActivityNodeExtension;
using Jalnora.SELDAZO.ObjectDesigner.Services.SDPanelNodeExtension;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Methods;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Variables;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM.References;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.Language.Constructs;
using Jalnora.Architecture.Language.Model;
using Jalnora.Architecture.Language.TreeModel;
using Jalnora.Architecture.Language.TreeModel.Types;
using Jalnora.Architecture.Language.Visitor;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyObjects;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition gives a logical name first and then a name pattern containing
	// {InternalName}. VariableCallName, ControlID and MethodToCall take the logical name. The
	// methods marked Hardcoded have patterns starting with U_, such as U_LoadStep and
	// U_BeforeComplete.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[VariableDef("IncreaseStep", VariableVisibilityType.Internal, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType.Internal, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType.Internal, "IsValid_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType.Internal, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType.Internal, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType.Internal, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType.Internal, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType.Internal, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType.Internal, "IsFinish_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType.Internal, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType.Internal, "Steps_{InternalName}", true)]
	[ControlDef("Icon", ControlType.Grid, ControlVisibilityType.Internal, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType.Grid, ControlVisibilityType.Internal, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType.Grid, ControlVisibilityType.Internal, "CollapsibleImage_{InternalName}", true)]
	[MethodDef("CollapsibleImageClick", MethodType.Event, MethodVisibilityType.Internal, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("UserLoadStep", MethodType.Sub, MethodVisibilityType.Hardcoded, "'U_LoadStep({InternalName})'", true)]
	[ControlDef("TitleCell", ControlType.Grid, ControlVisibilityType.Internal, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType.Grid, ControlVisibilityType.Internal, "TitleContainerTable_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType.Event, MethodVisibilityType.Internal, "TextBlock_Title_{InternalName}.Click", true)]
	[ControlDef("Next", ControlType.Grid, ControlVisibilityType.Internal, "Next_{InternalName}", true)]
	[ControlDef("Cancel", ControlType.Grid, ControlVisibilityType.Internal, "Cancel_{InternalName}", true)]
	[ControlDef("Description", ControlType.Grid, ControlVisibilityType.Internal, "Description_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType.Grid, ControlVisibilityType.Internal, "StepComponent_{InternalName}", true)]
	[ControlDef("Finish", ControlType.Grid, ControlVisibilityType.Internal, "Finish_{InternalName}", true)]
	[ControlDef("Previous", ControlType.Grid, ControlVisibilityType.Internal, "Previous_{InternalName}", true)]
	[MethodDef("GlobalWizardNext", MethodType.Event, MethodVisibilityType.Internal, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("LoadStep", MethodType.Sub, MethodVisibilityType.Internal, "'LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType.Sub, MethodVisibilityType.Internal, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType.Sub, MethodVisibilityType.Hardcoded, "'U_WizardNext'", true)]
	[MethodDef("GoToStep", MethodType.Sub, MethodVisibilityType.Internal, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType.Sub, MethodVisibilityType.Hardcoded, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType.Sub, MethodVisibilityType.Internal, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType.Sub, MethodVisibilityType.Hardcoded, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType.Sub, MethodVisibilityType.Internal, "'DoNext({InternalName})'", true)]
	[MethodDef("Cancel", MethodType.Event, MethodVisibilityType.Internal, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType.Sub, MethodVisibilityType.Hardcoded, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Next", MethodType.Event, MethodVisibilityType.Internal, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType.Event, MethodVisibilityType.Internal, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType.Event, MethodVisibilityType.Internal, "'Finish({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType.Sub, MethodVisibilityType.Internal, "'LoadConditionalStepController({InternalName})'", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType.Table, ControlVisibilityType.Internal, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType.Table, ControlVisibilityType.Internal, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType.Grid, ControlVisibilityType.Internal, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType.Grid, ControlVisibilityType.Internal, "SELDAZOWizardStepsUC_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, ICardComponent, IDynamicMethodsGenerator
    {
		// The order of the emitted lines matters. The step number is set before the step list is
		// built, and both happen before LoadStepMethodToCall writes the step load. The WizardSDT
		// hook runs between building the list and loading the first step, so any data it preloads
		// is there when step 1 loads.
		public void AppendStartCode(StringBuilder sb)
		{
			// Writes the node's common start code first, so the wizard lines follow it in the
			// generated output.
			GenerationHelper.AppendNodeStartCode(sb, this, KBObject);
			// The generated code numbers steps from 1, so setting the step to 1 points at the
			// first step of the list built below.
			emitLine(sb, $"&{VariableCallName("WizardStep")} = 1");
			// The steps user control starts every run marked as not completed.
			emitLine(sb, $"{ControlID("SELDAZOWizardStepsUC")}.WizardCompleted = False");
			emitLine(sb, $"Do {MethodToCall("InitializeStepsControl")}");
			emitLine(sb, $"Do {MethodToCall("InitializeWizardSDT")}");
			LoadStepMethodToCall(sb, true);
		}

		// Builds, as text, the body of the subroutine that fills the Steps collection. It appends
		// one item per step, holding its number, its name and an availability flag.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder subCode = new StringBuilder();

			string stepsVarName = VariableCallName("Steps");
			string stepVarName = VariableCallName("Step");

			// Counts steps in the generated code, starting at 1 to match the initial WizardStep
			// value.
			int stepExecutionOrder = 1;

			// The generated code resets the collection before adding items, so running the
			// subroutine again rebuilds the list rather than appending duplicates.
			emitLine(subCode, $"&{stepsVarName} = new()");

			// When there is no WizardStepsNode child, the body holds only the reset line, which
			// produces an empty step list.
			WizardStepsNode node = GetChildByType<WizardStepsNode>();
			if (node != null)
			{
				// Steps are numbered in the order GetChildrenByType returns them. For example,
				// three WizardStepNode children get StepNumber 1, 2 and 3.
				foreach (var step in node.GetChildrenByType<WizardStepNode>())
				{
					// The generated code creates a fresh Step item for each entry before filling
					// it and adding it to the collection.
					emitLine(subCode, $"&{stepVarName} = new()");
					emitLine(subCode, $"&{stepVarName}.StepNumber = {stepExecutionOrder}");
					// stringToVariable turns the step's name into the text written into the
					// generated assignment.
					emitLine(subCode, $"&{stepVarName}.StepName = {stringToVariable(step.StepName)}");
					// Every generated step, including the extra one below, is written with
					// Available = True.
					emitLine(subCode, $"&{stepVarName}.Available = True");
					emitLine(subCode, $"&{stepsVarName}.Add(&{stepVarName})");
					stepExecutionOrder++;
				}

				// An extra step for the after-complete panel is added only when three conditions
				// hold: the option is on, a panel is set, and that panel resolves to a WebPanel in
				// the model. This check sits inside the null test above, so without a
				// WizardStepsNode child no extra step is emitted.
				if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetObject(KBObject.Model) as WebPanel != null)
				{
					emitLine(subCode, $"&{stepVarName} = new()");
					// The extra step takes the number after the last regular step, so three steps
					// give it 4. The counter is not incremented afterwards, because nothing else
					// is numbered.
					emitLine(subCode, $"&{stepVarName}.StepNumber = {stepExecutionOrder}");
					// The extra step is named from AfterCompletePanelTitle rather than from a step
					// node.
					emitLine(subCode, $"&{stepVarName}.StepName = {stringToVariable(AfterCompletePanelTitle)}");
					emitLine(subCode, $"&{stepVarName}.Available = True");
					emitLine(subCode, $"&{stepsVarName}.Add(&{stepVarName})");
				}
			}

			return subCode.ToString();
		}

		// Generates the body of the WizardSDT initialization subroutine. The body contains only
		// the two comment lines below, which tell the user where to preload the WizardSDT
		// variable. Going by AppendStartCode, this subroutine runs after the step list is built
		// and before the first step loads.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder subCode = new StringBuilder();

			emitLine(subCode, "// This method is executed before the first step is created.");
			emitLine(subCode, $"// In this method &{VariableCallName("WizardSDT")} can be initialized to pre load Wizard Data.");

			return subCode.ToString();
		}
    }
}
