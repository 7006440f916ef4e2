/*
 * Builds the text of the subroutines and events that drive a multi-step wizard on a generated
 * form, using that code's own syntax (&variables, Do Case, If/EndIf). The class attributes declare
 * the generated methods, variables and controls, and each BaseDesignerNodeMethodImplementer
 * attribute binds a generator method to one of those declared names. The generated LoadStep picks
 * the step component and button visibility from &WizardStep. The generated GlobalWizardNext either
 * advances &WizardStep or, on the last step, validates and jumps past the final step. The user
 * hooks only get placeholder comment bodies.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper; //MethodDefAttribute,VariableDefAttribute,
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern embeds {InternalName}, so every generated method, variable and control
	// carries this node's internal name, and the generator methods below resolve those concrete
	// names through GetVariableInternalName, GetNodeVariableName and GetNodeMethodName.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]

	[MethodDef("UserLoadStep", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.UserDefined, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]

	[MethodDef("GlobalWizardNext", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.UserDefined, "'U_WizardNext'", true)]

	[MethodDef("GoToStep", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.UserDefined, "'U_AfterComplete({InternalName})'", true)]

	[MethodDef("DoPrevious", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.UserDefined, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.UserDefined, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.UserImplemented, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]

	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]

	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]

	[ControlDef("Previous", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.TableRowCell, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]

	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator,
															IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region Generate Methods

		// LoadStep subrutine
		[BaseDesignerNodeMethodImplementer("LoadStep")]
		public string GenerateLoadStepSub()
		{
			StringBuilder builder = new StringBuilder();
			string nextButton = GetNodeVariableName("Next");
			string previousButton = GetNodeVariableName("Previous");
			string endButton = GetNodeVariableName("Finish");
			// The cancel control name is resolved only when a cancel action exists; otherwise it
			// stays empty and no cancel line is emitted at all.
			bool hasCancel = HasCancelAction();
			string cancel = string.Empty;
			if (hasCancel)
			{
				cancel = GetNodeVariableName("Cancel");
			}
			// This is expression text, not a value: every step component's Create call receives
			// the wizard SDT serialized to JSON at run time.
			string serializedsdt = GetVariableInternalName("WizardSDT") + ".ToJson()";
			// These defaults are emitted before the Do Case, and each case overrides only what
			// differs. With three steps, case 1 hides Previous, case 2 keeps the defaults, and
			// case 3 hides Next, shows Finish and sets &IsFinish to True.
			builder.AppendLine(nextButton + ".Visible = True");
			builder.AppendLine(previousButton + ".Visible = True");
			builder.AppendLine(endButton + ".Visible = False");
			builder.AppendLine("&" + GetVariableInternalName("IsFinish") + " = False");
			if (hasCancel)
			{
				builder.AppendLine(cancel + ".Visible = True");
			}
			builder.AppendLine("Do Case");
			// Step cases come only from WizardStepNode children of a WizardStepsNode child; the
			// completion case and EndCase are emitted only inside this branch.
			WizardStepsNode parentWizardStepsNode = GetChildByType<WizardStepsNode>();
			int i = 1;
			if (parentWizardStepsNode != null) {
				// The count is taken before enumerating so the last step can be recognised during
				// the loop. With a single step, both branches below apply: Previous and Next are
				// hidden and Finish is shown.
				int nSteps = parentWizardStepsNode.GetChildrenByType<WizardStepNode>().Count();
				foreach (WizardStepNode step in parentWizardStepsNode.GetChildrenByType<WizardStepNode>())
				{
					builder.AppendLine(string.Format("Case &{0} = {1}", GetVariableInternalName("WizardStep"), i));
					// The step's web component is resolved against the current model, and its name
					// is used as the component to create in the step container.
					builder.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetNodeVariableName("WizardStepComponent"),
						step.WebComponent.ResolveObject(this.KBObject.Model).Name, serializedsdt));
					if (i == 1)
					{ //First step
						builder.AppendLine(previousButton + ".Visible = False");
					}
					if (i == nSteps)
					{ //Last step
						builder.AppendLine(nextButton + ".Visible = False");
						builder.AppendLine(endButton + ".Visible = True");
						builder.AppendLine("&" + GetVariableInternalName("IsFinish") + " = True");
					}
					i += 1;
				}
				// The case after the last step (case 4 for three steps) is the completed state.
				// The generated GlobalWizardNext assigns this number when the wizard finishes.
				builder.AppendLine(string.Format("Case &{0} = {1}", GetVariableInternalName("WizardStep"), i));
				// The after-complete panel is optional. If it is unset or does not resolve, the
				// completed state leaves the container's component unchanged.
				if (AfterCompletePanel != null)
				{
					var afterCompleteObject = AfterCompletePanel.ResolveObject(this.KBObject.Model);
					if (afterCompleteObject != null)
					{
						builder.AppendLine(string.Format("{0}.Object = {1}.Create(&{2})", GetNodeVariableName("WizardStepComponent"),
							afterCompleteObject.Name, serializedsdt));
					}
				}
				if (hasCancel)
				{
					builder.AppendLine(cancel + ".Visible = False");
				}
				// In the completed state all navigation is hidden, the steps user control is
				// flagged as completed, and the user's after-complete hook runs.
				builder.AppendLine(nextButton + ".Visible = False");
				builder.AppendLine(previousButton + ".Visible = False");
				builder.AppendLine(this.GetNodeVariableName("SELDAZOWizardStepsUC") + ".WizardCompleted = True");
				builder.AppendLine("Do " + GetNodeMethodName("UserAfterCompleteSub"));
				builder.AppendLine("EndCase");
			}
			// The user hook is emitted outside the case block, so it runs after every step load,
			// including the completed state.
			builder.AppendLine("Do " + GetNodeMethodName("UserLoadStep"));
			return builder.ToString();
		}

		// LoadStep subrutine
		[BaseDesignerNodeMethodImplementer("UserLoadStep")]
		public string GenerateUserLoadStepSub()
		{
			// The body is only a comment, so the user-defined subroutine exists and can be called
			// before the user writes any code in it.
			return "// This method is executed after a new step is loaded";
		}

		// Executed when Next button is clicked
		[BaseDesignerNodeMethodImplementer("GlobalWizardNext")]
		public string GenerateGlobalWizardNextEvent()
		{
			StringBuilder builder = new StringBuilder();

			string varWizardStep = GetVariableInternalName("WizardStep");
			string varIsFinish = GetVariableInternalName("IsFinish");

			// Code from LoadSDTCode and from the root form's before-next hook is appended first,
			// so it runs ahead of the finish-or-advance decision.
			LoadSDTCode(builder);

			WebFormNode WizardFormNode = this.KBObject.GetRootNode() as WebFormNode;
			WizardFormNode.GenerateBeforeWizardNext(builder);

			// &IsFinish was set by LoadStep when the last step was loaded. Finishing therefore
			// resets &IsValidWizard to True, runs the user's before-complete check, and moves past
			// the steps only if that check left the flag True.
			builder.AppendLine("If &" + varIsFinish);
			builder.AppendLine("&" + GetVariableInternalName("IsValidWizard") + " = True");
			builder.AppendLine("Do " + GetNodeMethodName("UserBeforeCompleteWizard"));
			builder.AppendLine("If &" + GetVariableInternalName("IsValidWizard"));

			WizardStepsNode parentWizardStepsNode = GetChildByType<WizardStepsNode>();
			if (parentWizardStepsNode != null)
			{
				// With three steps this emits "&WizardStep_X = 4", which selects the completion
				// case in LoadStep. Without a steps node no assignment is emitted, and the reload
				// below keeps the current step.
				builder.AppendLine(string.Format("&{0} = {1}", varWizardStep, parentWizardStepsNode.GetChildrenByType<WizardStepNode>().Count() + 1));
			}
			// The true argument is passed on both branches; the emitted call reloads the step so
			// that visibility and the component match the new &WizardStep.
			LoadStepMethodToCall(builder, true);
			builder.AppendLine("EndIf");
			builder.AppendLine("Else");
			// On any step but the last, the step is incremented and &IsFinish is cleared before
			// reloading. The reload sets &IsFinish again if the new step is the last one, and the
			// user's next hook runs after the load.
			builder.AppendLine("&" + varWizardStep + "=  &" + varWizardStep + " + 1");
			builder.AppendLine("&" + varIsFinish + " = False");
			LoadStepMethodToCall(builder, true);
			builder.AppendLine("Do " + GetNodeMethodName("U_GlobalWizardNext"));
			builder.AppendLine("EndIf");

			// The form's after-next code is appended after the closing EndIf, so it runs on both
			// the finish and the advance paths.
			WizardFormNode.GenerateAfterWizardNext(builder);
			return builder.ToString();
		}

		// User Wizard Next step method
		[BaseDesignerNodeMethodImplementer("U_GlobalWizardNext")]
		public string GenerateUserGlobalWizardNext()
		{
			// Placeholder body; the generated next event calls this hook only on the advance path,
			// not when the wizard finishes.
			return "// This method is executed after the Next action is performed in the wizard.";
		}

		// UserBeforeCompleteWizard subrutine
		[BaseDesignerNodeMethodImplementer("UserBeforeCompleteWizard")]
		public string GenerateUserFinishWizardSub()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
			// The generated next event sets &IsValidWizard to True just before calling this hook,
			// so user code only has to set it to False to stop completion.
			builder.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableInternalName("IsValidWizard") +
				" variable to False if the wizard data is invalid");
			return builder.ToString();
		}

		// Next methdo
		[BaseDesignerNodeMethodImplementer("DoNext")]
		public string GenerateDoNextSub()
		{
			// The generated body is a single call to the global confirm event; no step arithmetic
			// is emitted here.
			return "GlobalEvents.SELDAZO_WizardConfirm()";
		}
		#endregion
	}
}
