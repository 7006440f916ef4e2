using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CropElements;
using Jalnora.SELDAZO.Common.Menus;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CropElements;
using Jalnora.SELDAZO.WebPanelBuilder.NodeDef;
using Jalnora.SELDAZO.Common.Class;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Variables
	// Variables attributes
	[VariableDef("WizardSDT", VariableVisibilityType.ExternalUse, "WizardSDT_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType.ExternalUse, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType.ExternalUse, "IsFinish_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType.ExternalUse, "Index_{InternalName}", true)]
	
	[VariableDef("IsValidWizard", VariableVisibilityType.ExternalUse, "IsValid_{InternalName}", true)]
	
	[VariableDef("WizardData", VariableVisibilityType.ExternalUse, "WizardData_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType.ExternalUse, "StepNumber_{InternalName}", true)]
	
	[VariableDef("WizardStep", VariableVisibilityType.ExternalUse, "WizardStep_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType.ExternalUse, "Steps_{InternalName}", true)]

	[VariableDef("Step", VariableVisibilityType.ExternalUse, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType.ExternalUse, "IsWizardStepAvailable_{InternalName}", true)]

	// Controls
	// Controls attributes
	[ControlDef("Cancel", ControlType.KbButton, ControlVisibilityType.ExternalUse, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType.KbButton, ControlVisibilityType.ExternalUse, "Next_{InternalName}", true)]
	[ControlDef("Previous", ControlType.KbButton, ControlVisibilityType.ExternalUse, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType.KbButton, ControlVisibilityType.ExternalUse, "Finish_{InternalName}", true)]
	[ControlDef("Description", ControlType.KbButton, ControlVisibilityType.ExternalUse, "Description_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType.KbButton, ControlVisibilityType.ExternalUse, "StepComponent_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType.KbButton, ControlVisibilityType.ExternalUse, "SELDAZOWizardStepsUC_{InternalName}", true)]
	
	// Events
	
	[MethodDef("Next", MethodType.Event, MethodVisibilityType.Private, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType.Event, MethodVisibilityType.Private, "'Previous({InternalName})'", true)]
	[MethodDef("DoNext", MethodType.Procedure, MethodVisibilityType.Private, "'DoNext({InternalName})'", externalCodeUsage: true)]
	[MethodDef("DoPrevious", MethodType.Procedure, MethodVisibilityType.Private, "'DoPrevious({InternalName})'", externalCodeUsage: true)]
	[MethodDef("InitializeWizardSDT", MethodType.Procedure, MethodVisibilityType.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType.Procedure, MethodVisibilityType.Private, "'GoToStep({InternalName})'", externalCodeUsage: true)]
	
	[MethodDef("FinishSub", MethodType.Procedure, MethodVisibilityType.Private, "'FinishSub({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType.Procedure, MethodVisibilityType.Public, "'U_AfterComplete({InternalName})'", true)]
	
	[MethodDef("Finish", MethodType.Event, MethodVisibilityType.Private, "'Finish({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType.Procedure, MethodVisibilityType.Public, "'U_BeforeComplete({InternalName})'", externalCodeUsage: true)]
	[MethodDef("ConfirmNo", MethodType.Procedure, MethodVisibilityType.Public, "'U_ConfirmNo({InternalName})'", false)]
	
	[MethodDef("GlobalWizardNext", MethodType.Event, MethodVisibilityType.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType.Procedure, MethodVisibilityType.Public, "'U_WizardNext'", true)]
	[MethodDef("Cancel", MethodType.Event, MethodVisibilityType.Private, "'Cancel({InternalName})'", true)]
	
	[MethodDef("LoadConditionalStepControler", MethodType.Procedure, MethodVisibilityType.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType.Procedure, MethodVisibilityType.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType.Procedure, MethodVisibilityType.Public, "'U_LoadStep({InternalName})'", true)]
	
	[NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("TableMainWizard", ControlType.KbWebTable, ControlVisibilityType.ExternalUse, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType.KbWebTable, ControlVisibilityType.ExternalUse, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
	{
	}
}
