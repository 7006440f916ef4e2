/*
 * Acts as the form-designer node for a wizard section: the attributes declare the controls,
 * variables and subroutines it contributes, and this part supplies its designer-facing behaviour.
 * Default values for four properties come from the part's web panel designer settings or from the
 * resolved after-complete panel. Property visibility depends on whether that panel resolves, on
 * the root form's generator and on Title and Collapsible. Validation checks the layout reference,
 * SDT and root-form wizard support in a fixed order. The last two methods write generated source
 * text that picks which step-loading subroutine to call.
 */
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs a logical key with a name pattern carrying an {InternalName}
	// placeholder; the keys passed to GetVariableName and GetMethodName below, such as
	// "IncreaseStep" and "LoadConditionalStepControler", must match these first arguments exactly
	// as spelled here.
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
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Every handled property sets value and returns true, and an unhandled name throws, so no
		// path in this method returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveLayoutObject")
			{
				// Part is cast to FormDesignerPart to reach the settings, so this relies on the
				// node sitting in a form designer part.
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardLayoutObject;
				return true;
			}
			if (propertyName == "AfterCompletePanelTitle")
			{
				// The panel is resolved against the model from the property bag, not Part.Model; a
				// null reference, an unresolved reference or an object that is not a WebPanel all
				// give a null title.
				WebPanel afterCompletePanel = AfterCompletePanel != null ? AfterCompletePanel.Resolve(properties.GetModel()) as WebPanel : null;
				if (afterCompletePanel != null)
					value = afterCompletePanel.Description;
				else
					value = null;
				return true;
			}
			if (propertyName == "SectionClass")
			{
				// The class depends on Title: an empty or null title picks
				// WizardSectionClassWithoutTitle, while a title such as "Customer data" picks
				// WizardSectionClass.
				if (string.IsNullOrEmpty(Title))
					value = new ClassType(Part.Model, ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionClassWithoutTitle);
				else
					value = new ClassType(Part.Model, ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionClass);
				return true;
			}
			if (propertyName == "IconImage")
			{
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardIconImage;
				return true;
			}
			// Reaching this line means the property has no default defined here; the message names
			// both the property and this node.
			throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotDefined, propertyName, Name));
		}

		// Returns whether the property editor should show a property; like GetDefaultValue, it
		// throws for names it does not handle instead of defaulting.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Computed once up front; a reference that is set but no longer resolves in Part.Model
			// counts as having no after-complete panel.
			bool hasAfterCompletePanel = AfterCompletePanel != null && AfterCompletePanel.Resolve(Part.Model) != null;

			if (propertyName == "AfterCompletePanelAsNewStep")
				return hasAfterCompletePanel;
			// The title is shown only when a panel resolves and AfterCompletePanelAsNewStep is
			// set, so clearing either one hides it.
			if (propertyName == "AfterCompletePanelTitle")
			{
				if (!hasAfterCompletePanel)
					return false;
				return AfterCompletePanelAsNewStep;
			}
			// Section classes apply only when the root form uses the Abstract generator.
			if (propertyName == "SectionClass")
				return (Part.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Abstract;
			// Icon and collapsibility need both the Abstract generator and a non-empty Title,
			// since they are tied to the title row.
			if (propertyName == "IconImage" || propertyName == "Collapsible")
			{
				if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
					return false;
				return !string.IsNullOrEmpty(Title);
			}
			// StartCollapsed adds a third condition: with the Abstract generator and Title "Data"
			// but Collapsible false, it stays hidden.
			if (propertyName == "StartCollapsed")
			{
				if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
					return false;
				if (string.IsNullOrEmpty(Title))
					return false;
				return Collapsible;
			}
			throw new WebPanelDesignerException(string.Format(Messages.VisibilityNotDefined, propertyName, Name));
		}

		// Checks run in order, and the method returns false at the first error; layout-type
		// problems are only warnings, so it can return true with warnings already in output.
		protected override bool InternalValidateData(OutputMessages output)
		{
			KBObjectReference layoutReference = ResponsiveLayoutObject;
			// A missing reference and one that no longer resolves below report the same error
			// message.
			if (layoutReference == null)
			{
				output.Add(new OutputError(Messages.WizardLayoutObjectNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			KBObject layoutObject = layoutReference.Resolve(Part.Model);
			if (layoutObject == null)
			{
				output.Add(new OutputError(Messages.WizardLayoutObjectNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			// The IsLayout flag decides which warning applies: a layout whose LanviRa_LayoutType
			// is not Wizard gets one warning, and an object that is not a layout gets the other.
			if (layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
			{
				if (layoutObject.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.Wizard)
				{
					output.Add(new OutputError(string.Format(Messages.WizardLayoutTypeNotWizard, layoutObject.Name), MessageLevel.Warning, new IPosition[]
					{
						new FormDesignerPosition(this),
						new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)
					}));
				}
			}
			else
			{
				output.Add(new OutputError(string.Format(Messages.WizardObjectIsNotLayout, layoutObject.Name), MessageLevel.Warning, new IPosition[]
				{
					new FormDesignerPosition(this),
					new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.MoreInformation)
				}));
			}

			// This check runs after the layout warnings, so output may hold those warnings
			// together with this error; the position points at the SDT property.
			if (SDT == null)
			{
				output.Add(new OutputError(Messages.WizardSDTRequired, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this, "SDT"),
					new UrlPosition("http://wiki.example/servlet/wiki?21514", Messages.MoreInformation)
				}));
				return false;
			}

			// The root node is assumed to be a WebFormNode; this error carries no position.
			if (!(Part.RootNode as WebFormNode).SupportsWizard)
			{
				output.Add(new OutputError(Messages.WizardNotSupported, MessageLevel.Error));
				return false;
			}
			return true;
		}

		// Returns true only when a WizardStepsNode child exists and at least one of its
		// WizardStepNode children is conditional; without a steps node, or with no conditional
		// steps, it returns false.
		public bool ShouldContainConditionalStep()
		{
			if (GetChildByType<WizardStepsNode>() != null)
				return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.IsConditional);
			return false;
		}

		// Appends generated source lines to sb: with conditional steps it first assigns the
		// increase flag and then calls the conditional controller, and otherwise it calls the
		// plain step loader directly.
		public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
		{
			if (ShouldContainConditionalStep())
			{
				// The bool goes through string.Format, so true becomes "True"; for example the
				// line reads "&" followed by the IncreaseStep variable name, then " = True".
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableName("IncreaseStep"), increaseStep));
				sb.AppendLine(" Do " + GetMethodName("LoadConditionalStepControler"));
			}
			else
			{
				sb.AppendLine("Do " + GetMethodName("LoadStep"));
			}
		}
	}
}
