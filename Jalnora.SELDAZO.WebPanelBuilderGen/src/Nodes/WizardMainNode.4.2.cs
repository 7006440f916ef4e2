/*
 * Produces the source text of the routines that a generated wizard panel runs to build its list of
 * steps and to show one step. Each Generate method writes statements into a StringBuilder. It
 * builds names with GetControlName, GetVariableName and GetMethodName, so the text refers to the
 * controls, variables and subroutines declared on the class. The step list and the step switch
 * both walk the WizardStepNode children of the WizardStepsNode child in the same order and number
 * them from 1. That keeps the numbers stored in &Steps matched to the Case values tested on
 * &WizardStep, with the after-complete panel taking the number right after the last step.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Schema;

using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.VisualElements;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each entry pairs a logical name, the one passed to GetControlName, GetVariableName or
	// GetMethodName below, with a name pattern containing {InternalName}.
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadStep", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
	[NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
	{
		// Builds the body that fills &Steps. For example, three steps plus an after-complete panel
		// shown as a step give entries numbered 1, 2, 3 and 4, and the fourth carries only its
		// number, name and Available flag.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			string stepsVariable = GetVariableName("Steps");
			string stepVariable = GetVariableName("Step");

			// The collection is reset before the early return, so without a WizardStepsNode the
			// routine still yields an empty list rather than leaving earlier entries in place.
			sb.AppendLine("&" + stepsVariable + " = new()");

			int stepNumber = 1;
			WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
			if (stepsNode == null)
				return sb.ToString();

			foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
			{
				// &Step is renewed for every step so that fields set for the previous step, such
				// as IconURL, are not carried into this one.
				sb.AppendLine("&" + stepVariable + " = new()");
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVariable, stepNumber));
				sb.AppendLine("&" + stepVariable + ".StepName = " + StringHelper.Quote(step.Title));
				sb.AppendLine(string.Format("&{0}.IsMinor = {1}", stepVariable, step.IsMinor));

				// IconURL is written only when the icon reference resolves to an Image in the
				// model; a missing icon, or one that is not an image, leaves the field unset.
				var icon = step.Icon;
				Image image = icon != null ? icon.GetObject(KBObject.Model) as Image : null;
				if (image != null)
					sb.AppendLine("&" + stepVariable + ".IconURL = " + image.Name + ".Link()");

				sb.AppendLine("&" + stepVariable + ".Available = True");
				sb.AppendLine("&" + stepsVariable + ".Add(&" + stepVariable + ")");
				stepNumber++;
			}

			// At this point stepNumber is already one past the last real step. The extra entry is
			// added only when the after-complete panel is meant to appear as a step and its
			// reference resolves to a WebPanel.
			if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && (AfterCompletePanel.GetObject(KBObject.Model) as WebPanel) != null)
			{
				sb.AppendLine("&" + stepVariable + " = new()");
				sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVariable, stepNumber));
				sb.AppendLine("&" + stepVariable + ".StepName = " + StringHelper.Quote(AfterCompletePanelTitle));
				sb.AppendLine("&" + stepVariable + ".Available = True");
				sb.AppendLine("&" + stepsVariable + ".Add(&" + stepVariable + ")");
			}

			return sb.ToString();
		}

		// Supplies only comment lines as the starting body of the user-editable initialization
		// subroutine, so it does nothing until a developer fills it in.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &" + GetVariableName("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}

		// Builds the subroutine that shows the step held in &WizardStep. It first emits the button
		// state for a middle step, then a Do Case overrides that state for the first, last and
		// after-complete cases, and at the end it calls the user load-step hook. For example, with
		// two steps, Case 1 hides Previous, Case 2 hides Next, shows Finish and sets IsFinish, and
		// Case 3 is the completed state.
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string nextControl = GetControlName("Next");
			string previousControl = GetControlName("Previous");
			string finishControl = GetControlName("Finish");
			// Cancel lines are written only when HasCancelAction is true; otherwise cancelControl
			// stays empty and is never used.
			bool hasCancel = HasCancelAction();
			string cancelControl = string.Empty;
			if (hasCancel)
				cancelControl = GetControlName("Cancel");

			// Every step component receives the wizard data serialized as JSON through its Create
			// call.
			string wizardDataJson = GetVariableName("WizardSDT") + ".ToJson()";

			// These defaults come before the Do Case so that each Case only has to override what
			// differs from a middle step.
			sb.AppendLine(nextControl + ".Visible = True");
			sb.AppendLine(previousControl + ".Visible = True");
			sb.AppendLine(finishControl + ".Visible = False");
			sb.AppendLine("&" + GetVariableName("IsFinish") + " = False");
			if (hasCancel)
				sb.AppendLine(cancelControl + ".Visible = True");

			sb.AppendLine("Do Case");

			WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
			int stepNumber = 1;
			// The count is taken up front so the loop can recognise the last step. With a single
			// step, both the first-step and last-step branches fire, so Previous and Next are
			// hidden and Finish is shown.
			int stepCount = stepsNode != null ? stepsNode.GetChildrenByType<WizardStepNode>().Count() : 0;

			if (stepsNode != null)
			{
				foreach (WizardStepNode step in stepsNode.GetChildrenByType<WizardStepNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableName("WizardStep"), stepNumber));
					sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), step.Panel.GetObject(KBObject.Model).Name, wizardDataJson));

					if (stepNumber == 1)
						sb.AppendLine(previousControl + ".Visible = False");

					if (stepNumber == stepCount)
					{
						sb.AppendLine(nextControl + ".Visible = False");
						sb.AppendLine(finishControl + ".Visible = True");
						sb.AppendLine("&" + GetVariableName("IsFinish") + " = True");
					}

					stepNumber++;
				}

				// The case after the last step is written even when no after-complete panel is
				// set. In that case it only hides the navigation buttons and marks the wizard
				// complete, without loading a component.
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableName("WizardStep"), stepNumber));

				// Unlike the step list built above, this only requires the reference to resolve to
				// some object, not specifically to a WebPanel.
				if (AfterCompletePanel != null)
				{
					var afterCompleteObject = AfterCompletePanel.GetObject(KBObject.Model);
					if (afterCompleteObject != null)
						sb.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetControlName("WizardStepComponent"), afterCompleteObject.Name, wizardDataJson));
				}

				if (hasCancel)
					sb.AppendLine(cancelControl + ".Visible = False");

				sb.AppendLine(nextControl + ".Visible = False");
				sb.AppendLine(previousControl + ".Visible = False");
				sb.AppendLine(GetControlName("K2BWizardStepsUC") + ".WizardCompleted = True");
				sb.AppendLine("Do " + GetMethodName("UserAfterCompleteSub"));
				sb.AppendLine("EndCase");
			}

			// Placed after the case block so the user hook runs after whichever step was loaded.
			sb.AppendLine("Do " + GetMethodName("UserLoadStep"));
			return sb.ToString();
		}

		// Default body for the user load-step hook. It is a single comment line, so the generated
		// call does nothing until it is edited.
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			return "// This method is executed after a new step is loaded";
		}
	}
}
