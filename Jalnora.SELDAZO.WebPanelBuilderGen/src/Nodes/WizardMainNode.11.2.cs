/*
 * Declares the WizardMain designer node through attributes: one node definition, plus variable,
 * control and method definitions that each pair a logical key with a kind, a visibility and a
 * generated-name template. Almost every template embeds {InternalName}, so two wizard nodes with
 * internal names Orders and Users yield distinct names such as WizardStep_Orders and
 * WizardStep_Users. The class derives from BaseDesignerNode and lists the generator, command,
 * default-value, visibility and card interfaces it takes part in. Only GlobalWizardNext and
 * U_GlobalWizardNext use templates without the placeholder, so every wizard node shares those two
 * names.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In each definition below, the first string is the key and the last string is the generated
    // name. Several keys differ from their generated names, so search for a key, not for the name
    // it produces. For example, IsValidWizard becomes IsValid_{InternalName}, AuxIndex becomes
    // Index_{InternalName}, ResponsiveTable_ContainerNode becomes
    // ResponsiveTable_MainAttributes_{InternalName}, and LoadConditionalStepControler becomes
    // LoadConditionalStepController. Most method templates are quoted, as in
    // 'DoNext({InternalName})'. GlobalEvents.K2B_WizardNext is the exception: it is written
    // unquoted and marked MethodType_Enum.System. Every method whose template starts with U_ is
    // marked MethodVisibilityType_Enum.Public, while DoNext, DoPrevious, GoToStep, LoadStep and
    // the button events are Internal.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Wizard")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}")]
    [ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "Finish_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "StepComponent_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "Cancel_{InternalName}")]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "K2BWizardStepsUC_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "Previous_{InternalName}")]
    [ControlDef("TableMainWizard", ControlType_Enum.HTMLTable, ControlVisibilityType_Enum.Internal, "TableMainWizard_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.HTMLTable, ControlVisibilityType_Enum.Internal, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "Next_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.Internal, "Description_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}")]
    [MethodDef("DoNext", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "'DoNext({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "'DoPrevious({InternalName})'")]
    [MethodDef("GoToStep", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "'GoToStep({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'")]
    [MethodDef("UserLoadStep", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.System, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2B_WizardNext")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_WizardNext'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("LoadStep", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "'LoadStep({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.System, MethodVisibilityType_Enum.Internal, "'Previous({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.System, MethodVisibilityType_Enum.Internal, "'Finish({InternalName})'")]
    [MethodDef("Next", MethodType_Enum.System, MethodVisibilityType_Enum.Internal, "'Next({InternalName})'")]
    [MethodDef("Cancel", MethodType_Enum.System, MethodVisibilityType_Enum.Internal, "'Cancel({InternalName})'")]
    [MethodDef("FinishSub", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "'FinishSub({InternalName})'")]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
    }
}
