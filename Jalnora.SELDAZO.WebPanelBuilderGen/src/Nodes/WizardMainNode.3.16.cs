/*
 * Generates the source text for a wizard block in a web panel, and its class attributes declare
 * the variables, controls, subroutines and events the block owns, most of them named from a
 * pattern holding {InternalName}. AppendStartCode writes the start-up lines, which reset the step
 * counter and the completion flag and then call the steps-initialization and wizard-data
 * subroutines before the step-loading code is appended. GenerateInitializeStepsControlSub and
 * GenerateInitializeWizardSDT supply the bodies of those two subroutines under the names given in
 * their BaseDesignerNodeMethodImplementer attributes. Generated names are looked up with
 * GetPropertyValue, GetControlName and GetMethodName rather than written literally.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute declares one generated variable, control, subroutine or event, and the last
	// string is its name pattern; most patterns embed {InternalName}, tying the name to this node,
	// while a few such as the global wizard-next event are fixed. The lookups below use these keys
	// ("Steps", "Step", "WizardStep", "WizardSDT"), so a renamed key breaks them.
	[VariableDef("WizardStep", VariableVisibilityType.BlockDefinition, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType.BlockDefinition, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType.BlockDefinition, "Index_{InternalName}", true)]
	[MethodDef("GoToStep", MethodType.Subroutine, MethodVisibilityType.WebformDefinition, "'GoToStep({InternalName})'", true)]
	[VariableDef("Step", VariableVisibilityType.BlockDefinition, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType.BlockDefinition, "WizardData_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType.ContainerNode, ControlVisibilityType.PublicFormDefinition, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType.BlockDefinition, "IsValid_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType.Event, MethodVisibilityType.WebformDefinition, "TextBlock_Title_{InternalName}.Click", true)]
	[ControlDef("TableMainWizard", ControlType.ContainerNode, ControlVisibilityType.PublicFormDefinition, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "TextBlock_Title_{InternalName}", true)]
	[MethodDef("UserAfterCompleteSub", MethodType.Subroutine, MethodVisibilityType.SourceProtected, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType.Subroutine, MethodVisibilityType.WebformDefinition, "'ToggleCollapsibleSection({InternalName})'", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType.BlockDefinition, "IsWizardStepAvailable_{InternalName}", true)]
	[MethodDef("LoadStep", MethodType.Subroutine, MethodVisibilityType.WebformDefinition, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType.Subroutine, MethodVisibilityType.SourceProtected, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType.Event, MethodVisibilityType.WebformDefinition, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("InitializeWizardSDT", MethodType.Subroutine, MethodVisibilityType.SourceProtected, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType.Subroutine, MethodVisibilityType.WebformDefinition, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType.Subroutine, MethodVisibilityType.SourceProtected, "'U_WizardNext'", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType.BlockDefinition, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType.BlockDefinition, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType.BlockDefinition, "IsFinish_{InternalName}", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType.Subroutine, MethodVisibilityType.SourceProtected, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType.Subroutine, MethodVisibilityType.WebformDefinition, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType.Subroutine, MethodVisibilityType.WebformDefinition, "'DoPrevious({InternalName})'", true)]
	[VariableDef("Steps", VariableVisibilityType.BlockDefinition, "Steps_{InternalName}", true)]
	[ControlDef("Finish", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "StepComponent_{InternalName}", true)]
	[MethodDef("Finish", MethodType.Event, MethodVisibilityType.WebformDefinition, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType.Event, MethodVisibilityType.WebformDefinition, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType.Event, MethodVisibilityType.WebformDefinition, "'Previous({InternalName})'", true)]
	[ControlDef("K2BWizardStepsUC", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "K2BWizardStepsUC_{InternalName}", true)]
	[MethodDef("Next", MethodType.Event, MethodVisibilityType.WebformDefinition, "'Next({InternalName})'", true)]
	[ControlDef("Previous", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "Previous_{InternalName}", true)]
	[ControlDef("Description", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "Cancel_{InternalName}", true)]
	[ControlDef("Icon", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Next", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "Next_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "TitleCell_Title_{InternalName}", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameDescription = "Wizard", InternalNameVisible = false)]
	[MethodDef("CollapsibleImageClick", MethodType.Event, MethodVisibilityType.WebformDefinition, "CollapsibleImage_{InternalName}.Click", true)]
	[ControlDef("TitleContainerTable", ControlType.Control, ControlVisibilityType.PublicFormDefinition, "TitleContainerTable_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Writes the wizard's start code into sb after the card helper's own start code. The order
		// is deliberate in the emitted text: the counter and completion flag are set, then the
		// steps collection and the wizard data subroutines are called, and only then does
		// LoadStepMethodToCall append its code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendStartCode(StringBuilder sb)
		{
			CardComponentHelper.AppendStartCode(sb, this, base.Design);
			// The generated wizard always begins on step 1, whatever number of steps is defined.
			sb.AppendLine("&" + this.GetPropertyValue("WizardStep") + " = 1");
			sb.AppendLine(GetControlName("K2BWizardStepsUC") + ".WizardCompleted = False");
			sb.AppendLine("Do " + GetMethodName("InitializeStepsControl"));
			sb.AppendLine("Do " + GetMethodName("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}

		// Builds the body of the InitializeStepsControl subroutine: it recreates the Steps
		// collection, then emits one Step item per WizardStepNode under the WizardStepsNode child,
		// in child order, numbered from 1, with the node's Title as StepName and Available set to
		// True.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			string steps = (string)this.GetPropertyValue("Steps");
			string step = (string)this.GetPropertyValue("Step");
			// The collection is recreated first, so the emitted body yields a fresh list even when
			// no steps node exists.
			sb.AppendLine("&" + steps + " = new()");
			int stepNumber = 1;
			WizardStepsNode wizardSteps = base.GetChildByType<WizardStepsNode>();
			// With no WizardStepsNode child the subroutine only clears the collection, and no
			// after-complete step is added either.
			if (wizardSteps == null)
				return sb.ToString();

			foreach (WizardStepNode wizardStep in wizardSteps.GetChildrenByType<WizardStepNode>())
			{
				sb.AppendLine("&" + step + " = new()");
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", step, stepNumber));
				sb.AppendLine("&" + step + ".StepName = \"" + wizardStep.Title + "\"");
				sb.AppendLine("&" + step + ".Available = True");
				sb.AppendLine("&" + steps + ".Add(&" + step + ")");
				// After the loop stepNumber is one past the last regular step; with three step
				// nodes the items get 1, 2 and 3 and stepNumber ends at 4, the number the
				// after-complete step receives.
				stepNumber++;
			}

			// The extra step is emitted only when the option is on, a panel reference is set, and
			// that reference resolves in the current model to a WebPanel; failing any of these
			// checks returns the steps built so far.
			if (!AfterCompletePanelAsNewStep)
				return sb.ToString();
			if (!(AfterCompletePanel != null))
				return sb.ToString();
			WebPanel afterCompleteWebPanel = AfterCompletePanel.GetObject(base.Design.Model) as WebPanel;
			if (!(afterCompleteWebPanel != null))
				return sb.ToString();

			// This item takes AfterCompletePanelTitle as its name instead of a step node title,
			// but otherwise has the same shape as the items from the loop.
			sb.AppendLine("&" + step + " = new()");
			sb.AppendLine(string.Format("&{0}.StepNumber = {1}", step, stepNumber));
			sb.AppendLine("&" + step + ".StepName = \"" + AfterCompletePanelTitle + "\"");
			sb.AppendLine("&" + step + ".Available = True");
			sb.AppendLine("&" + steps + ".Add(&" + step + ")");
			return sb.ToString();
		}

		// Builds the body of the InitializeWizardSDT subroutine, which holds only two generated
		// comment lines naming the WizardSDT variable; it is the place to preset the wizard's
		// data, and AppendStartCode calls it right after the steps are initialized.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			// The name comes from the "WizardSDT" property, so the comment refers to the same
			// variable the node declares.
			sb.AppendLine("// In this method &" + this.GetPropertyValue("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}
	}
}
