/*
 * Defines a designer node for a wizard section of a web panel, whose attributes declare the
 * controls, variables and subroutines it generates. The designer asks GetDefaultValue and
 * IsVisibleProperty about individual properties, and those answers often depend on whether the
 * AfterCompletePanel reference resolves, on Title and on the root form's generator setting.
 * InternalValidateData checks, in a fixed order, that a layout object, an SDT and settings exist,
 * and stops at the first blocking error. GetCommands builds the node's command list, and
 * GetVariables and LoadStepMethodToCall emit the variables and subroutine calls for generated
 * code. LoadStepMethodToCall relies on ShouldContainConditionalStep to choose between a plain step
 * load and the conditional step controller.
 */
using System;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZOFlow;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.SELDAZOFlow;
using Jalnora.Architecture.Common.Events.Core;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Location;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common;
using Jalnora.Common.Framework.Commands;
using System.Collections.Generic;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using System.Windows.Forms;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Common.Framework;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Services;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Most name templates embed {InternalName}, so two wizards on one panel get distinct control,
	// variable and subroutine names. GlobalWizardNext and U_GlobalWizardNext use fixed names that
	// do not vary with the instance.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
		InternalNameVisible = false, InternalNameDescription = "Wizard")]

	[ControlDef("Icon", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}.Click", true)]

	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Hidden, "IncreaseStep_{InternalName}", true)]

	[ControlDef("TitleCell", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "TitleContainerTable_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}.Click", true)]

	[ControlDef("Previous", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "Description_{InternalName}", true)]

	[ControlDef("Cancel", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "Next_{InternalName}", true)]

	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Hidden, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Hidden, "IsValid_{InternalName}", true)]

	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.LayoutContainer, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.LayoutContainer, ControlVisibilityType_Enum.Hidden, "TableMainWizard_{InternalName}", true)]

	[VariableDef("WizardStep", VariableVisibilityType_Enum.Hidden, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Hidden, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Hidden, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Hidden, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Hidden, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Hidden, "IsFinish_{InternalName}", true)]

	[ControlDef("TitleTextblock", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}", true)]

	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData_{InternalName}", true)]

	[VariableDef("Steps", VariableVisibilityType_Enum.Hidden, "Steps_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Image, ControlVisibilityType_Enum.Hidden, "SELDAZOWizardStepsUC_{InternalName}", true)]

	[MethodDef("UserLoadStep", MethodType_Enum.Inline, MethodVisibilityType_Enum.Visible, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("LoadStep", MethodType_Enum.Inline, MethodVisibilityType_Enum.Hidden, "'LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Inline, MethodVisibilityType_Enum.Hidden, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Inline, MethodVisibilityType_Enum.Visible, "'U_WizardNext'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Inline, MethodVisibilityType_Enum.Hidden, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Inline, MethodVisibilityType_Enum.Visible, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Inline, MethodVisibilityType_Enum.Hidden, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Inline, MethodVisibilityType_Enum.Visible, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Inline, MethodVisibilityType_Enum.Hidden, "'DoNext({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Inline, MethodVisibilityType_Enum.Visible, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Finish({InternalName})'", true)]

	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Inline, MethodVisibilityType_Enum.Hidden, "'LoadConditionalStepController({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Returns true for every name it handles, so a caller never sees false from here. A name
		// outside the switch throws instead of reporting that no default exists.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The default layout comes from the model's designer settings, not from anything
				// stored on the node.
				case "ResponsiveLayoutObject":
					value = Part.GetSettingsProperties<WebPanelDesignerSettings>().WizardResponsiveLayout;
					break;
				case "AfterCompletePanelTitle":
					// The result is null in three cases: no reference is set, the reference does
					// not resolve in the model, or it resolves to something that is not a
					// WebPanel.
					WebPanel afterCompletePanel = AfterCompletePanel != null ? AfterCompletePanel.Find(Part.Model) as WebPanel : null;
					if (afterCompletePanel != null)
						value = afterCompletePanel.Description;
					else
						value = null;
					break;
				// The class depends only on whether Title is empty. For example, Title "" picks
				// WizardSectionWithoutTitleClass, while Title "Data" picks WizardSectionClass.
				case "SectionClass":
					if (String.IsNullOrEmpty(Title))
						value = new ClassType(Part.Model, Part.GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionWithoutTitleClass);
					else
						value = new ClassType(Part.Model, Part.GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionClass);
					break;
				case "IconImage":
					value = Part.GetSettingsProperties<WebPanelDesignerSettings>().WizardIconImage;
					break;
				default:
					// Adding a property that uses defaults requires a case here, or querying it
					// throws.
					throw new WebPanelDesignerException(string.Format(Exception.Messages.ERROR_UNDEFINED_PROPERTY, propertyName, InternalName));
			}
			return true;
		}

		// Every property name is checked against the same resolvable-panel flag or against the
		// root form's generator setting. Unknown names throw.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The reference is resolved against the model on every call, so the answer follows the
			// current model contents.
			bool visible = AfterCompletePanel != null && AfterCompletePanel.Find(Part.Model) != null;

			// This name is handled before the switch because it depends only on the panel
			// resolving.
			if (propertyName == "AfterCompletePanelAsNewStep")
				return visible;

			switch (propertyName)
			{
				case "AfterCompletePanelTitle":
					// The title is offered only when the panel resolves and the user has chosen to
					// show it as a new step.
					return visible && AfterCompletePanelAsNewStep;
				case "SectionClass":
					// This compares against the generator found for the root WebFormNode, so
					// SectionClass is visible only for SanFranciscoCard forms.
					return Jalnora.SELDAZO.ObjectDesigner.SELDAZOFlow.Settings.Find(Part.RootNode as WebFormNode) == WebFormGenerators_Enum.SanFranciscoCard;
				case "IconImage":
				case "Collapsible":
					// For example, a SanFranciscoCard form with Title "Step" shows both
					// properties. Any other generator hides them whatever the title.
					if (Jalnora.SELDAZO.ObjectDesigner.SELDAZOFlow.Settings.Find(Part.RootNode as WebFormNode) != WebFormGenerators_Enum.SanFranciscoCard)
						return false;
					return !String.IsNullOrEmpty(Title);
				case "StartCollapsed":
					// StartCollapsed adds a third requirement on top of the same two checks, and
					// becomes visible only when Collapsible is true.
					if (Jalnora.SELDAZO.ObjectDesigner.SELDAZOFlow.Settings.Find(Part.RootNode as WebFormNode) != WebFormGenerators_Enum.SanFranciscoCard
						|| String.IsNullOrEmpty(Title))
						return false;
					return Collapsible;
				default:
					// Any property routed here must have a case above, or the designer gets an
					// exception.
					throw new WebPanelDesignerException(string.Format(Exception.Messages.ERROR_UNDEFINED_VISIBLE_PROPERTY, propertyName, InternalName));
			}
		}

		// Returns false at the first blocking problem and adds one error for it. Layout warnings
		// do not stop validation, so a single run can report a layout warning followed by a
		// missing-SDT error.
		protected override bool InternalValidateData(OutputMessages output)
		{
			// An unset reference and a reference that no longer resolves both produce the same
			// no-layout error.
			KBObjectReference referencePath = ResponsiveLayoutObject;
			if (referencePath == null)
			{
				output.Add(new OutputError(Constants.WebPanelDesigner.Wizard.NoLayout_ErrorMessage, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				return false;
			}

			KBObject layout = (KBObject)referencePath.Find(Part.Model);
			if (layout == null)
			{
				output.Add(new OutputError(Constants.WebPanelDesigner.Wizard.NoLayout_ErrorMessage, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				return false;
			}

			// An object that is not flagged as a layout gives only a warning. Because of the
			// else-if, the layout-type check runs only when that flag is true.
			if (!layout.GetPropertyValue<Boolean>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(string.Format(Constants.WebPanelDesigner.Wizard.BadLayout_ErrorMessage, layout.Name), MessageLevel.Warning, new IPosition[]
				{
					new FormDesignerPosition(this),
					new UrlPosition(@"http://wiki.tools.example/docs/servlet/hwikibypageid?20802", Constants.ResponsiveLayoutFromDesigner)
				}));
			}
			else if (layout.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.Container)
			{
				// A layout whose LanviRa_LayoutType is anything other than Container is accepted
				// but warned about.
				output.Add(new OutputError(string.Format(Constants.WebPanelDesigner.Wizard.BadLayoutType_ErrorMessage, layout.Name), MessageLevel.Warning, new IPosition[]
				{
					new FormDesignerPosition(this),
					new UrlPosition(@"http://wiki.tools.example/docs/servlet/hwikibypageid?20802", Constants.ResponsiveLayoutFromDesigner)
				}));
			}

			// The missing-SDT error points the designer at the node's SDT property.
			if (SDT == null)
			{
				output.Add(new OutputError(Constants.WebPanelDesigner.Wizard.NoSDT_ErrorMessage, MessageLevel.Error,
					new IPosition[] {
					new FormDesignerPosition(this, "SDT"),
					new UrlPosition(@"http://wiki.tools.example/docs/servlet/wiki?21514", Constants.ResponsiveLayoutFromDesigner)
					}));
				return false;
			}

			if (!HasSettings(Part.RootNode as WebFormNode))
			{
				// This error carries no position, unlike the earlier ones.
				output.Add(new OutputError(Constants.WebPanelDesigner.Wizard.NoSettings_ErrorMessage, MessageLevel.Error));
				return false;
			}

			return true;
		}

		//GetCommands
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The base commands come first, then delimiter-separated groups for steps, the
			// after-complete step, the conditional controller and the detail tab.
			foreach (IBaseDesignerNodeCommand command in base.GetCommands())
			{
				yield return command;
			}
			// End Common commands.			

			yield return new CommandDelimiter();

			// Steps command
			yield return CommandLinkNode<WizardStepsNode>.GetCreateLinkCommand(this);

			// After complete step command
			yield return CommandLinkNode<AfterCompleteStepNode>.GetCreateForwardLinkCommand(this);

			yield return new CommandDelimiter();

			// Conditional step controller command
			yield return CommandLinkNode<ConditionalStepControllerNode>.GetCreateLinkCommand(this);

			yield return new CommandDelimiter();

			// Detail tab command
			yield return new CommandNavigate(this, WizardMainDesignerPart.ID, WizardMainDesignerPart.TAB_NAME);
			yield return new CommandDelimiter();

			// The base solo commands are appended last, after a trailing delimiter.
			foreach (IBaseDesignerNodeCommand command in base.GetSoloCommands(true))
				yield return command;
		}

		// Returns true when at least one WizardStepNode directly under the WizardStepsNode child
		// has a condition type other than Pass or a non-empty condition text. It returns false
		// when there is no steps node or that node has no steps.
		public bool ShouldContainConditionalStep()
		{
			if (GetChildByType<WizardStepsNode>() == null)
				return false;
			return (GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => WebPanelDesignerUtilities.GetConditionType(w) != ConditionType.Pass
																			 || !String.IsNullOrEmpty(WebPanelDesignerUtilities.GetConditionText(w))));
		}

		//GetVariables
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// A web-service variables part gets no wizard variables at all.
			if (varsPart.SourceType == VariablesPartSourceType.WebService)
				yield break;

			// AuxIndex is emitted only when GetWizardMainStepsCount is positive.
			if (GetWizardMainStepsCount() > 0)
			{
				yield return new FormVariable(this, "AuxIndex");
			}
			List<WizardStepNode> steps = GetChildrenByType<WizardStepNode>(true);

			// StepNumber and IsWizardStepAvailable are emitted whenever the source is not a web
			// service, even when no steps are found.
			yield return new FormVariable(this, "StepNumber");
			yield return new FormVariable(this, "IsWizardStepAvailable");

			// The step-related variables, including IncreaseStep used by LoadStepMethodToCall, are
			// emitted only when the lookup with true finds at least one WizardStepNode.
			if (steps.Count > 0)
			{
				yield return new FormVariable(this, "WizardData");
				yield return new FormVariable(this, "WizardStep");
				yield return new FormVariable(this, "IncreaseStep");
				yield return new FormVariable(this, "IsFinish");
			}

		}

		// Appends generated-code lines to sb. With no conditional steps, increaseStep is ignored
		// and only the LoadStep subroutine call is written.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if (!ShouldContainConditionalStep())
			{
				sb.AppendLine("Do " + GetMethodName("LoadStep"));
			}
			else
			{
				// The bool is formatted through string.Format, giving True or False. For example,
				// if GetVariableName returns IncreaseStep_W1 and increaseStep is true, the line
				// reads "&IncreaseStep_W1 = True".
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableName("IncreaseStep"), increaseStep));
				// The controller subroutine runs after the assignment, so it reads the
				// IncreaseStep value just written.
				sb.AppendLine(" Do " + GetMethodName("LoadConditionalStepControler"));
			}
		}
	}
}
