/*
 * Builds the text of generated wizard event code from this node's settings and its WizardStepsNode
 * children. GenerateInitializeStepsControlSub writes a routine that fills the Steps collection
 * with one entry per step. GenerateInitializeWizardSDT writes a body that holds only comments, as
 * a place to preload wizard data. AppendStartCode writes the start sequence: it sets WizardStep to
 * 1, clears the WizardCompleted flag and calls the two routines in that order. It then passes the
 * builder to LoadStepMethodToCall. Variable, control and method names come from GetVariableName,
 * GetControlName and GetMethodName rather than literal strings.
 */
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.ToolsEx.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIStrings;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.ToolsEx.Helpers;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts.WebForm;
using LanviRa.ToolsEx.Data;
using LanviRa.ToolsEx.Helpers.HelperClasses;
using Jalnora.SELDAZO.ObjectDesigner.Controls.Theme;
using Artech.Genexus.Common.Objects.Actions;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Common.Utilities.ControlData;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts.Actions;
using Artech.Common.Util.Diff;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.Interfaces;
using Artech.Genexus.Common.Parts.Common;
using Artech.Genexus.Common.Layout;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.WinForm;
using Jalnora.SELDAZO.Common.SourceCode;
using Jalnora.SELDAZO.Common.SourceCode.Variables;
using Jalnora.SELDAZO.Common.SourceCode.Methods;
using Artech.Genexus.Common;
using LanviRa.ToolsEx;
using LanviRa.ToolsEx.Helpers.DataMap;
using Artech.Architecture.Common.Entities;
using Artech.Common.Util.Config;
using System.ComponentModel;
using LanviRa.ToolsEx.Data;
using Jalnora.SELDAZO.ObjectDesigner.Common.Utilities;
using LanviRa.ToolsEx.Helpers.Theme;
using LanviRa.ToolsEx.Controls.WizardSteps;
using LanviRa.ToolsEx.Controls.WizardSteps.Designers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the logical names that the code below passes to GetVariableName,
	// GetControlName and GetMethodName. Each name has a pattern containing {InternalName}; for
	// example, "Steps" has the pattern Steps_{InternalName}.
	[NodeDefinition("WizardMain", false, @"LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("Finish", ControlType_Enum.Simple, ControlVisibilityType_Enum.Dynamic, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Simple, ControlVisibilityType_Enum.Dynamic, "StepComponent_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Simple, ControlVisibilityType_Enum.Dynamic, "Cancel_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Simple, ControlVisibilityType_Enum.Dynamic, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Simple, ControlVisibilityType_Enum.Dynamic, "Previous_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Simple, ControlVisibilityType_Enum.Dynamic, "Next_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Simple, ControlVisibilityType_Enum.Dynamic, "Description_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Dynamic, "StepNumber_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Dynamic, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Dynamic, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Dynamic, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Dynamic, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Dynamic, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Dynamic, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Dynamic, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Dynamic, "WizardSDT_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Dynamic, "IncreaseStep_{InternalName}", true)]
	[MethodDef("DoNext", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Dynamic, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Dynamic, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Dynamic, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.EvtMethod, MethodVisibilityType_Enum.Dynamic, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Dynamic, "WizardStep_{InternalName}", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Dynamic, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Dynamic, "'LoadStep({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.EvtMethod, MethodVisibilityType_Enum.Dynamic, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.EvtMethod, MethodVisibilityType_Enum.Dynamic, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.EvtMethod, MethodVisibilityType_Enum.Dynamic, "'Next({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.EvtMethod, MethodVisibilityType_Enum.Dynamic, "'Cancel({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Dynamic, "'FinishSub({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Returns the routine body that AppendStartCode invokes through
		// GetMethodName("InitializeStepsControl"). Steps are numbered from 1 in child order. With
		// two WizardStepNode children and a valid after-complete panel, the entries get StepNumber
		// 1, 2 and 3.
		[BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
		public string GenerateInitializeStepsControlSub()
		{
			StringBuilder sb = new StringBuilder();
			string variableName = GetVariableName("Steps");
			string step = GetVariableName("Step");
			// The collection is reset first, so the generated routine always starts from an empty
			// Steps list.
			sb.WriteLine("&{0} = new()", variableName);
			int stepNumber = 1;
			// It is necessary to check, because the user could not have created wizard steps at the moment 
			WizardStepsNode steps = GetChildByType<WizardStepsNode>();

			// When no WizardStepsNode exists, only the reset line is emitted. The after-complete
			// entry is skipped too, because its check sits inside this block.
			if (steps != null)
			{
				// The using block disposes the enumerator when the loop ends, even if a step
				// throws.
				using (IEnumerator<WizardStepNode> wizardSteps = steps.GetChildrenByType<WizardStepNode>().GetEnumerator())
				{
					while (wizardSteps.MoveNext())
					{
						var currentStep = wizardSteps.Current;

						// Step is reassigned with new() before each entry is filled, so values
						// from the previous entry are not carried over.
						sb.WriteLine("&{0} = new()", step);
						sb.WriteLine("&{0}.StepNumber = {1}", step, stepNumber);
						sb.WriteLine("&{0}.StepName = {1}", step, currentStep.Name.Quoted());
						// The bool from IsMinorStep() is formatted by C#, so the generated line
						// reads True or False.
						sb.WriteLine("&{0}.IsMinor = {1}", step, currentStep.IsMinorStep());

						// IconURL is written only when the icon reference exists and resolves in
						// Model to an Image. In every other case the generated entry has no
						// IconURL line.
						Jalnora.Genexus.Common.Objects.Image currentIcon = null;
						var iconReference = currentStep.GetIcon();
						if (iconReference != null)
						{
							currentIcon = iconReference.Resolve(Model) as Jalnora.Genexus.Common.Objects.Image;
						}
						if (currentIcon != null)
						{
							sb.WriteLine("&{0}.IconURL = {1}.Link()", step, currentIcon.Name);
						}

						// Every generated step starts as available.
						sb.WriteLine("&{0}.Available = True", step);
						sb.WriteLine("&{0}.Add(&{1})", variableName, step);
						// After the loop, stepNumber equals the step count plus one. That value is
						// the number the after-complete entry receives.
						stepNumber++;
					}
				}
				// The extra step is added only when three things hold: the flag is set, a panel is
				// chosen, and the panel resolves to a WebPanel. This entry gets a StepName from
				// AfterCompletePanelTitle but no IsMinor or IconURL line.
				if (AfterCompletePanelAsNewStep)
				{
					if (AfterCompletePanel != null)
					{
						if ((AfterCompletePanel.GetKBObject(KBObject.Model) as WebPanel) != null)
						{
							sb.WriteLine("&{0} = new()", step);
							sb.WriteLine("&{0}.StepNumber = {1}", step, stepNumber);
							sb.WriteLine("&{0}.StepName = {1}", step, AfterCompletePanelTitle.Quoted());
							sb.WriteLine("&{0}.Available = True", step);
							sb.WriteLine("&{0}.Add(&{1})", variableName, step);
						}
					}
				}
			}
			// With no steps node, the returned text is the single "&Steps = new()" line.
			return sb.ToString();
		}

		// Emits only two comment lines that name the WizardSDT variable. The attributes declare
		// this method with User visibility under 'U_InitializeWizardSDT(...)', so the body is a
		// starting point for the user's own code.
		[BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
		public string GenerateInitializeWizardSDT()
		{
			StringBuilder sb = new StringBuilder();
			sb.WriteLine("// This method is executed before the first step is created.");
			string variable = GetVariableName("WizardSDT");
			sb.WriteLine("// In this method &" + variable + " can be initialized to pre load Wizard Data.");
			return sb.ToString();
		}

		// The emitted order matters. WizardStep and the WizardCompleted flag are reset first.
		// Next, the Steps collection is built, before the user's InitializeWizardSDT code runs.
		// Finally, LoadStepMethodToCall receives the builder with true. Moving the step-loading
		// call earlier would run it before the steps collection and the wizard data are set up.
		public void AppendStartCode(StringBuilder sb)
		{
			// AppendNodeStartCode receives this node and KBObject and writes to the builder ahead
			// of any wizard-specific line.
			sb.AppendNodeStartCode(this, KBObject);
			sb.WriteLine("&" + GetVariableName("WizardStep") + " = 1");
			sb.WriteLine(GetControlName("K2BWizardStepsUC") + ".WizardCompleted = False");
			sb.WriteLine("Do " + GetMethodName("InitializeStepsControl"));
			sb.WriteLine("Do " + GetMethodName("InitializeWizardSDT"));
			LoadStepMethodToCall(sb, true);
		}
	}
}
