/*
 * Part of a designer node that writes source text for a multi-step wizard on a web panel. The
 * class attributes list the variables, controls, events and subroutines the node contributes, each
 * with a logical key and a generated-name pattern containing {InternalName}. AppendStartCode
 * writes the start-up sequence: it resets the step counter and completion flag, calls the
 * steps-control and SDT initializer subroutines, and then loads the current step.
 * GenerateInitializeStepsControlSub builds the steps initializer from the child step nodes, and
 * GenerateInitializeWizardSDT supplies a comment-only body for the SDT initializer.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Selectors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Packages;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Base;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.Core.UI.Theme;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils.Attributes;
using Jalnora.SELDAZO.Common.Trees;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils;
using Jalnora.Architecture.UI.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Method descriptions
	// The first argument of each MethodDef, VariableDef or ControlDef is the key that code such as
	// NodeName or ControlName looks up. The string after the visibility is the generated name,
	// which embeds {InternalName}.
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, "'Next({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateMethod, "'DoNext({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethod, "'U_BeforeComplete({InternalName})'", true)]

	#endregion
	[VariableDef("WizardStep", VariableVisibilityType_Enum.PrivateVariable, "WizardStep_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PrivateVariable, "WizardData_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.PrivateVariable, "Index_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.PrivateVariable, "StepNumber_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.PrivateVariable, "Steps_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "Cancel_{InternalName}", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, "'Cancel({InternalName})'", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "Next_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.PrivateVariable, "Step_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "Description_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "Icon_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.PrivateControl, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.PrivateVariable, "IsFinish_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.PrivateVariable, "WizardSDT_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "Previous_{InternalName}", true)]
	#region Variable descriptions
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.PrivateVariable, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.PrivateVariable, "IncreaseStep_{InternalName}", true)]
	#endregion
	#region Control descriptions
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "StepComponent_{InternalName}", true)]
	#endregion
	#region Method descriptions
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethod, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateMethod, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethod, "'U_LoadStep({InternalName})'", true)]
	#endregion
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.PrivateControl, "TableMainWizard_{InternalName}", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, "'Finish({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethod, "'U_WizardNext'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, "'Previous({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateMethod, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateMethod, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserMethod, "'U_AfterComplete({InternalName})'", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateMethod, "'GoToStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateMethod, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, "CollapsibleImage_{InternalName}.Click", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "CollapsibleImage_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.PrivateVariable, "IsValid_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.PrivateControl, "SELDAZOWizardStepsUC_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, ICardComponent, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator
	{
		// The order of these lines matters. WizardStep is set to 1 before the step list is built
		// and before the step is loaded. The SDT initializer runs after the steps control is
		// filled and before the first step is loaded, which is the timing its generated comment
		// describes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendStartCode(StringBuilder sb)
		{
			sb.AppendLine("&" + NodeName("WizardStep") + " = 1");
			// The completion flag on the steps user control is cleared, so each start shows the
			// wizard as not yet completed.
			sb.AppendLine(ControlName("SELDAZOWizardStepsUC") + ".WizardCompleted = False");
			// This subroutine's body comes from GenerateInitializeStepsControlSub, which is linked
			// to it by the same "InitializeStepsControl" key in its
			// BaseDesignerNodeMethodImplementer attribute.
			sb.AppendLine("Do " + NodeName("InitializeStepsControl"));
			sb.AppendLine("Do " + NodeName("InitializeWizardSDT"));
			// LoadStepMethodToCall appends the call that loads the step now held in WizardStep,
			// with true as its flag argument.
			LoadStepMethodToCall(sb, true);
		}

		// The attribute ties this generator to the "InitializeStepsControl" subroutine key, so its
		// returned text becomes that subroutine's body.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			String sStepsVariable;
			String sStepVariable;
			WizardStepsNode oStepsNode;
			Int32 iStepCounter;
			// NodeName returns the generated names of the Steps collection and the Step item
			// variables. The casts treat that result as String.
			sStepsVariable = (String)NodeName("Steps");
			sStepVariable = (String)NodeName("Step");
			// The item is recreated and the collection cleared before the early return below. Even
			// a wizard with no steps node therefore starts each run with an empty Steps list.
			sb.AppendLine("&" + sStepVariable + " = new()");
			sb.AppendLine("&" + sStepsVariable + ".Clear()");
			// Numbering starts at 1 to match the WizardStep = 1 assignment in AppendStartCode.
			iStepCounter = 1;
			oStepsNode = this.GetChildByType<WizardStepsNode>();
			// When there is no WizardStepsNode child, only the two reset lines are returned.
			if (oStepsNode == null)
			{
				return sb.ToString();
			}

			// Steps are numbered in child order. For example, three WizardStepNode children
			// produce StepNumber 1, 2 and 3, and the counter ends at 4.
			foreach (WizardStepNode oWizardStepNode in oStepsNode.GetChildrenByType<WizardStepNode>())
			{
				// A new item is created for every step before its fields are set, so each Add
				// appends a separate object instead of a reused one.
				sb.AppendLine("&" + sStepVariable + " = new()");
				sb.AppendLine("&" + sStepVariable + ".StepNumber = " + iStepCounter);
				// The step's Title property value is inserted between quotes as the step name.
				sb.AppendLine("&" + sStepVariable + ".StepName = \"" + oWizardStepNode.GetPropertyValue("Title") + "\"");
				// Every step from the node tree starts as available.
				sb.AppendLine("&" + sStepVariable + ".Available = True");
				sb.AppendLine("&" + sStepsVariable + ".Add(&" + sStepVariable + ")");
				iStepCounter++;
			}

			// An extra step is added only when AfterCompletePanelAsNewStep is set, a panel is
			// assigned, and that panel is a WebPanel. Otherwise only the designed steps appear.
			if (AfterCompletePanelAsNewStep && AfterCompletePanel != null)
			{
				if (AfterCompletePanel is Jalnora.Genexus.Common.Objects.WebPanel)
				{
					sb.AppendLine("&" + sStepVariable + " = new()");
					// The extra step takes the counter's current value, which is the next number
					// after the last designed step. With three steps it gets StepNumber 4. No
					// increment follows because no further step is added.
					sb.AppendLine("&" + sStepVariable + ".StepNumber = " + iStepCounter);
					// Its displayed name comes from AfterCompletePanelTitle, not from a step node.
					sb.AppendLine("&" + sStepVariable + ".StepName = \"" + AfterCompletePanelTitle + "\"");
					sb.AppendLine("&" + sStepVariable + ".Available = True");
					sb.AppendLine("&" + sStepsVariable + ".Add(&" + sStepVariable + ")");
				}
			}
			return sb.ToString();
		}


		// This generator fills the "InitializeWizardSDT" subroutine, which is declared as a user
		// method and is called from AppendStartCode. The body is only two comment lines, so the
		// generated subroutine does nothing until code is added there. The second line names the
		// WizardSDT variable via NodeName, so the hint matches that variable's generated name.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// This method is executed before the first step is created.");
			sb.AppendLine("// In this method &" + NodeName("WizardSDT") + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}
	}
}
