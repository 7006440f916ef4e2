/*
 * Declares the wizard main designer node as a partial class derived from BaseDesignerNode, and
 * describes it through attributes rather than members. ControlDef, VariableDef and MethodDef
 * entries list the controls, variables, subroutines and events the node names, each with its kind,
 * its visibility and a name pattern. NodeDefinition registers the node as WizardMain, with the
 * Wizard_Main icon from the Icons resource, a hidden internal name and the description "Wizard".
 * The implemented interfaces tie the node to web-form, variable, method and dynamic-method
 * generation, to commands, default values, cards and a visibility property.
 */
using System.Drawing;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resources.NodeProperties;
using Jalnora.SELDAZO.Common.Tables.BPM;
using Jalnora.SELDAZO.Common.Tables.WEBPANEL;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.MainView;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CollapsibleSection;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every pattern except GlobalWizardNext and U_GlobalWizardNext carries an {InternalName}
	// placeholder, which keeps the names of one wizard apart from another's; with an internal name
	// of Orders, Next_{InternalName} would read Next_Orders and 'LoadStep({InternalName})' would
	// read 'LoadStep(Orders)'. Next, Cancel, Finish and Previous appear both as controls and as
	// events, with different patterns. The TitleClick and CollapsibleImageClick events are written
	// against TextBlock_Title_{InternalName} and CollapsibleImage_{InternalName}, the same
	// patterns as the TitleTextblock and CollapsibleImage controls, so a pattern changed on one
	// side must change on the other to keep the click events bound.
	[ControlDefAttribute("K2BWizardStepsUC", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDefAttribute("WizardStepComponent", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "StepComponent_{InternalName}", true)]
	[ControlDefAttribute("TableMainWizard", ControlType_Enum.HtmlTableLayout, ControlVisibilityType_Enum.GenerationObjectEditor, "TableMainWizard_{InternalName}", true)]
	[ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.HtmlTableLayout, ControlVisibilityType_Enum.GenerationObjectEditor, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDefAttribute("TitleContainerTable", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "TitleContainerTable_{InternalName}", true)]
	[ControlDefAttribute("TitleCell", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "TitleCell_Title_{InternalName}", true)]
	[ControlDefAttribute("TitleTextblock", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "TextBlock_Title_{InternalName}", true)]
	[ControlDefAttribute("Icon", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "Icon_{InternalName}", true)]
	[ControlDefAttribute("Description", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "Description_{InternalName}", true)]
	[ControlDefAttribute("CollapsibleImageContainer", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDefAttribute("CollapsibleImage", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "CollapsibleImage_{InternalName}", true)]	
	[ControlDefAttribute("Cancel", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "Cancel_{InternalName}", true)]
	[ControlDefAttribute("Next", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "Next_{InternalName}", true)]
	[ControlDefAttribute("Finish", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "Finish_{InternalName}", true)]
	[ControlDefAttribute("Previous", ControlType_Enum.User_Control, ControlVisibilityType_Enum.GenerationObjectEditor, "Previous_{InternalName}", true)]

	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.GenerationObjectEditor, "WizardData_{InternalName}", true)]
	[VariableDefAttribute("WizardSDT", VariableVisibilityType_Enum.GenerationObjectEditor, "WizardSDT_{InternalName}", true)]
	[VariableDefAttribute("WizardStep", VariableVisibilityType_Enum.GenerationObjectEditor, "WizardStep_{InternalName}", true)]
	[VariableDefAttribute("Step", VariableVisibilityType_Enum.GenerationObjectEditor, "Step_{InternalName}", true)]
	[VariableDefAttribute("StepNumber", VariableVisibilityType_Enum.GenerationObjectEditor, "StepNumber_{InternalName}", true)]
	[VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.GenerationObjectEditor, "IsValid_{InternalName}", true)]
	[VariableDefAttribute("IncreaseStep", VariableVisibilityType_Enum.GenerationObjectEditor, "IncreaseStep_{InternalName}", true)]
	[VariableDefAttribute("AuxIndex", VariableVisibilityType_Enum.GenerationObjectEditor, "Index_{InternalName}", true)]
	[VariableDefAttribute("IsWizardStepAvailable", VariableVisibilityType_Enum.GenerationObjectEditor, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDefAttribute("Steps", VariableVisibilityType_Enum.GenerationObjectEditor, "Steps_{InternalName}", true)]
	[VariableDefAttribute("IsFinish", VariableVisibilityType_Enum.GenerationObjectEditor, "IsFinish_{InternalName}", true)]

	[MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerationObjectEditor, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationCode, "'U_WizardNext'", true)]
	[MethodDefAttribute("UserLoadStep", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationCode, "'U_LoadStep({InternalName})'", true)]
	[MethodDefAttribute("DoNext", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationObjectEditor, "'DoNext({InternalName})'", true)]
	[MethodDefAttribute("LoadStep", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationObjectEditor, "'LoadStep({InternalName})'", true)]
	[MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationObjectEditor, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationCode, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationCode, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDefAttribute("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerationObjectEditor, "'Next({InternalName})'", true)]
	[MethodDefAttribute("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerationObjectEditor, "'Cancel({InternalName})'", true)]
	[MethodDefAttribute("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerationObjectEditor, "'Previous({InternalName})'", true)]
	[MethodDefAttribute("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerationObjectEditor, "'Finish({InternalName})'", true)]
	[MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationCode, "'U_AfterComplete({InternalName})'", true)]
	[MethodDefAttribute("GoToStep", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationObjectEditor, "'GoToStep({InternalName})'", true)]
	[MethodDefAttribute("DoPrevious", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationObjectEditor, "'DoPrevious({InternalName})'", true)]
	[MethodDefAttribute("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerationObjectEditor, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.GenerationObjectEditor, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDefAttribute("ToggleSubroutine", MethodType_Enum.User_Defined, MethodVisibilityType_Enum.GenerationObjectEditor, "'ToggleCollapsibleSection({InternalName})'", true)]


	[NodeDefinition("WizardMain",
		false,
		"LanviRa.Resources.Icons, Wizard_Main",
		typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Wizard")]


	public partial class WizardMainNode : BaseDesignerNode, 
									IAbstractWebFormGenerator, 
									INodeGetDefaultValue, 
									ICardComponent, 
									IGetCommands,
									IVariablesGenerator,
									IMethodsGenerator,
									INodeIsVisibleProperty,
									IDynamicMethodsGenerator
	{
	}
}
