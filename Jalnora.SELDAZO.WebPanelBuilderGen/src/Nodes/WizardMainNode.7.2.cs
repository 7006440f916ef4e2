/*
 * Declares a wizard node type for a web panel generator entirely through attributes: one node
 * definition plus a list of the controls, variables, commands and events each wizard instance
 * owns. The generator can read these declarations from the class instead of from code inside it,
 * so the class body here is empty. Every name template except two contains {InternalName}, so each
 * wizard instance gets its own set of names. The command and event templates are quoted strings in
 * the form 'Next({InternalName})', while control and variable templates are bare identifiers such
 * as Steps_{InternalName}. The class also lists several generator interfaces it implements, which
 * tie it into form, variable and method generation.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template is filled by replacing {InternalName} with the node's internal name; for an
    // internal name of Order, TableMainWizard_{InternalName} becomes TableMainWizard_Order and
    // 'Next({InternalName})' becomes 'Next(Order)'. GlobalEvents.SELDAZO_WizardNext and
    // 'U_WizardNext' have no placeholder, so every instance resolves to the same two names. Every
    // method declared with Private visibility uses a U_ template, and every U_ template is
    // Private, so renaming or adding one should keep that pairing. The first string argument is
    // the key each item is declared under, and the keys must stay unique within their own kind;
    // Next, Previous, Finish and Cancel appear once as controls and once as methods.
    [NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible=false, InternalNameDescription="Wizard")]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.BusinessComponent, "TableMainWizard_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.BusinessComponent, "ResponsiveTable_MainAttributes_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.BusinessComponent, "WizardSDT_{InternalName}")]
    [MethodDef("Next", MethodType_Enum.Command, MethodVisibilityType_Enum.BusinessComponent, "'Next({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.Command, MethodVisibilityType_Enum.BusinessComponent, "'Previous({InternalName})'")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.BusinessComponent, "IncreaseStep_{InternalName}")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Event, MethodVisibilityType_Enum.BusinessComponent, "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("DoNext", MethodType_Enum.Event, MethodVisibilityType_Enum.BusinessComponent, "'DoNext({InternalName})'")]
    [MethodDef("FinishSub", MethodType_Enum.Event, MethodVisibilityType_Enum.BusinessComponent, "'FinishSub({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Command, MethodVisibilityType_Enum.BusinessComponent, "'Finish({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Command, MethodVisibilityType_Enum.BusinessComponent, "GlobalEvents.SELDAZO_WizardNext")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardNext'")]
    [MethodDef("Cancel", MethodType_Enum.Command, MethodVisibilityType_Enum.BusinessComponent, "'Cancel({InternalName})'")]
    [MethodDef("LoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.BusinessComponent, "'LoadStep({InternalName})'")]
    [MethodDef("UserLoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.BusinessComponent, "IsValid_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.BusinessComponent, "IsFinish_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.BusinessComponent, "WizardData_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.BusinessComponent, "StepNumber_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.BusinessComponent, "Index_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.BusinessComponent, "WizardStep_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.BusinessComponent, "Steps_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Action, ControlVisibilityType_Enum.BusinessComponent, "Cancel_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Action, ControlVisibilityType_Enum.BusinessComponent, "Next_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Action, ControlVisibilityType_Enum.BusinessComponent, "Previous_{InternalName}")]
    [MethodDef("DoPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.BusinessComponent, "'DoPrevious({InternalName})'")]
    [MethodDef("GoToStep", MethodType_Enum.Event, MethodVisibilityType_Enum.BusinessComponent, "'GoToStep({InternalName})'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'")]
    [ControlDef("Finish", ControlType_Enum.Action, ControlVisibilityType_Enum.BusinessComponent, "Finish_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.Action, ControlVisibilityType_Enum.BusinessComponent, "Description_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.BusinessComponent, "Step_{InternalName}")]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Action, ControlVisibilityType_Enum.BusinessComponent, "SELDAZOWizardStepsUC_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.BusinessComponent, "IsWizardStepAvailable_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Action, ControlVisibilityType_Enum.BusinessComponent, "StepComponent_{InternalName}")]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
    {
    }
}
