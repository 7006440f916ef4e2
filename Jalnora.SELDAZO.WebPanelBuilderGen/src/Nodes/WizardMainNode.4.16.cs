/*
 * Generates the procedural code text for a wizard card node. AppendStartCode emits startup lines
 * that set the step variable to 1, mark the steps control as not completed, run two initialization
 * subroutines and then load the first step. The two generator methods below supply the bodies of
 * those subroutines, matched to the Do calls through the names given to
 * BaseDesignerNodeMethodImplementer. Each line is built from names returned by GetProperty, so the
 * generated code refers to the variables and controls the class attributes declare.
 */
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every declared variable, control and method carries a name pattern that embeds
	// {InternalName}, except U_GlobalWizardNext and the GlobalEvents.K2B_WizardNext event, whose
	// names are fixed.
	[NodeDefinition("WizardMain",
		false,
		"LanviRa.Resources.Icons, Wizard_Main",
		typeof(Icons), InternalNameVisible = false, InternalNameDescription ="Wizard")]
    [VariableDef(nameof(IsValidWizard), VariableVisibilityType_Enum.Global, "IsValid_{InternalName}", true)]
    [VariableDef(nameof(IsWizardStepAvailable), VariableVisibilityType_Enum.Global, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef(nameof(Step), VariableVisibilityType_Enum.Global, "Step_{InternalName}", true)]
    [VariableDef(nameof(WizardSDT), VariableVisibilityType_Enum.Global, "WizardSDT_{InternalName}", true)]
    [VariableDef(nameof(IsFinish), VariableVisibilityType_Enum.Global, "IsFinish_{InternalName}", true)]
    [VariableDef(nameof(Steps), VariableVisibilityType_Enum.Global, "Steps_{InternalName}", true)]
    [VariableDef(nameof(StepNumber), VariableVisibilityType_Enum.Global, "StepNumber_{InternalName}", true)]
    [VariableDef(nameof(AuxIndex), VariableVisibilityType_Enum.Global, "Index_{InternalName}", true)]
    [VariableDef(nameof(WizardData), VariableVisibilityType_Enum.Global, "WizardData_{InternalName}", true)]
    [VariableDef(nameof(WizardStep), VariableVisibilityType_Enum.Global, "WizardStep_{InternalName}", true)]
    [VariableDef(nameof(IncreaseStep), VariableVisibilityType_Enum.Global, "IncreaseStep_{InternalName}", true)]
    [ControlDef(nameof(TitleTextblock), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "TextBlock_Title_{InternalName}", true)]
    [ControlDef(nameof(TitleCell), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "TitleCell_Title_{InternalName}", true)]
    [ControlDef(nameof(ResponsiveTable_ContainerNode), ControlType_Enum.Node, ControlVisibilityType_Enum.Global, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef(nameof(TableMainWizard), ControlType_Enum.Node, ControlVisibilityType_Enum.Global, "TableMainWizard_{InternalName}", true)]
    [ControlDef(nameof(TitleContainerTable), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "TitleContainerTable_{InternalName}", true)]
    [ControlDef(nameof(CollapsibleImage), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "CollapsibleImage_{InternalName}", true)]
    [ControlDef(nameof(Description), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "Description_{InternalName}", true)]
    [ControlDef(nameof(Icon), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "Icon_{InternalName}", true)]
    [ControlDef(nameof(CollapsibleImageContainer), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef(nameof(Previous), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "Previous_{InternalName}", true)]
    [ControlDef(nameof(Next), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "Next_{InternalName}", true)]
    [ControlDef(nameof(Cancel), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "Cancel_{InternalName}", true)]
    [ControlDef(nameof(Finish), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "Finish_{InternalName}", true)]
    [ControlDef(nameof(K2BWizardStepsUC), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef(nameof(WizardStepComponent), ControlType_Enum.Text, ControlVisibilityType_Enum.Global, "StepComponent_{InternalName}", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'Finish({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'Previous({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Public, MethodVisibilityType_Enum.Global, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'Cancel({InternalName})'",true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'",true)]
    [MethodDef("DoPrevious", MethodType_Enum.Public, MethodVisibilityType_Enum.Global, "'DoPrevious({InternalName})'",true)]
    [MethodDef("DoNext", MethodType_Enum.Public, MethodVisibilityType_Enum.Global, "'DoNext({InternalName})'",true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "'Next({InternalName})'",true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'",true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Public, MethodVisibilityType_Enum.Global, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'",true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "GlobalEvents.K2B_WizardNext",true)]
    [MethodDef("LoadStep", MethodType_Enum.Public, MethodVisibilityType_Enum.Global, "'LoadStep({InternalName})'",true)]
    [MethodDef("GoToStep", MethodType_Enum.Public, MethodVisibilityType_Enum.Global, "'GoToStep({InternalName})'",true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Appends the wizard's startup lines after the shared card start code, so the card setup
		// comes first in the generated block.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendStartCode(StringBuilder sb) 
		{
			CardComponentHelper.AppendStartCode(sb, this, this.KBObject);
			// The step counter starts at 1, which matches the first StepNumber that
			// GenerateInitializeStepsControlSub assigns.
			sb.AppendLine($"&{this.GetProperty("WizardStep")} = 1");
			sb.AppendLine($"{this.GetProperty("K2BWizardStepsUC")}.WizardCompleted = False");
			// The steps list is built first and the wizard SDT is initialized second. Both run
			// before the step-loading code that LoadStepMethodToCall appends on the next line.
			sb.AppendLine($"Do {this.GetProperty("InitializeStepsControl")}");
			sb.AppendLine($"Do {this.GetProperty("InitializeWizardSDT")}");
			this.LoadStepMethodToCall(sb, true);
		}

		// Builds the body of the InitializeStepsControl subroutine. It recreates the steps
		// collection and adds one available item for each WizardStepNode under the WizardStepsNode
		// child, numbered from 1 in child order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{ 
			StringBuilder sb = new StringBuilder();
			int index;
			string steps, step;
			// Both values are used as variable names in the emitted code, where each is prefixed
			// with &.
			steps = (string)GetProperty(nameof(Steps));
			step = (string)GetProperty(nameof(Step));
			sb.AppendLine($"&{steps} = new()");
			index = 1;
			WizardStepsNode wizardStepsNode = base.GetChildByType<WizardStepsNode>();
			// Without a WizardStepsNode, the body only creates an empty collection. The
			// after-complete step is skipped as well, because the method returns before reaching
			// that check.
			if(wizardStepsNode == null)
			{
				return sb.ToString();
			}

			// index counts up with each WizardStepNode. With three steps, they get numbers 1, 2
			// and 3, and index ends at 4.
			foreach(var subStep in wizardStepsNode.GetChildrenByType<WizardStepNode>())
			{
				// The shared step variable is reassigned with new() before each item is filled, so
				// each Add receives a newly created item.
				sb.AppendLine($"&{step} = new()");
				sb.AppendLine($"&{step}.StepNumber = {index}");
				// The title is delimited as a string literal; a quote character in it is appended
				// as '"' between literals, so it does not end the literal.
				sb.AppendLine($"&{step}.StepName = {LanviRa.Utils.Helpers.Strings.DelimitText(subStep.Title)}");
				sb.AppendLine($"&{step}.Available = True");
				sb.AppendLine($"&{steps}.Add(&{step})");
				index++;
			}

			// The extra final step is added only when the option is on, a panel is set, and that
			// panel resolves to a WebPanel in this model. It reuses index as left by the loop. For
			// example, after two steps it is numbered 3.
			if(AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetKBObject(this.KBObject.Model) as WebPanel != null)
			{				
				sb.AppendLine($"&{step} = new()");
				sb.AppendLine($"&{step}.StepNumber = {index}");
				// Unlike the step titles above, this title is written between plain double quotes
				// without going through DelimitText.
				sb.AppendLine($"&{step}.StepName = \"{AfterCompletePanelTitle}\"");
				sb.AppendLine($"&{step}.Available = True");
				sb.AppendLine($"&{steps}.Add(&{step})");
			}
			// The returned text holds only statements, with no subroutine header, and becomes the
			// body of the subroutine named InitializeStepsControl.
			return sb.ToString();
		}

		// Produces the body of InitializeWizardSDT, which AppendStartCode runs right after the
		// steps control is built. The body holds only two comment lines that name the WizardSDT
		// variable. The generated subroutine therefore performs no action until statements are
		// added to it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT() 
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			// The variable name is read from the WizardSDT property, so the comment names the same
			// variable the rest of the generated code uses.
			sb.AppendLine($"// In this method &{this.GetProperty("WizardSDT")} can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}
	}
}
