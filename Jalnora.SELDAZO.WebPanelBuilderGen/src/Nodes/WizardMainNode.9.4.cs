/*
 * Declares the wizard node for a web panel designer almost entirely through attributes.
 * NodeDefinition registers it as "WizardMain", with an icon taken from the Icons resource type and
 * its internal name hidden and described as "Wizard". The MethodDef, ControlDef and VariableDef
 * attributes each pair a key with a visibility setting and a name template. Every template embeds
 * {InternalName} except the two global-next entries, 'U_WizardNext' and
 * GlobalEvents.K2B_WizardNext. The five UserFull methods are the ones whose templates start with
 * U_, and every other method, control and variable is marked DontCall. The class derives from
 * BaseDesignerNode and implements the generator, default-value, command, visibility and card
 * interfaces.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Language;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Language;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Drawing.Design;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects.Wizard;
using Jalnora.SELDAZO.Common.Properties.GXCompatibility;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    //This attribute declares the node.

    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Full, MethodVisibilityType_Enum.UserFull, "'U_WizardNext'", true)] //Next global event user.
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Full, MethodVisibilityType_Enum.UserFull, "'U_BeforeComplete({InternalName})'", true)] //Before complete event user.
    [MethodDef("DoPrevious", MethodType_Enum.Full, MethodVisibilityType_Enum.DontCall, "'DoPrevious({InternalName})'", true)]  //Previous event code.
    [MethodDef("DoNext", MethodType_Enum.Full, MethodVisibilityType_Enum.DontCall, "'DoNext({InternalName})'", true)] //Next event code.
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Referenced, MethodVisibilityType_Enum.DontCall, "CollapsibleImage_{InternalName}.Click", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("TitleClick", MethodType_Enum.Referenced, MethodVisibilityType_Enum.DontCall, "TextBlock_Title_{InternalName}.Click", true)]//Collapsible Section title click.
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Full, MethodVisibilityType_Enum.UserFull, "'U_AfterComplete({InternalName})'", true)] //After complete event user.
    [MethodDef("ToggleSubroutine", MethodType_Enum.Full, MethodVisibilityType_Enum.DontCall, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Full, MethodVisibilityType_Enum.UserFull, "'U_LoadStep({InternalName})'", true)]//LoadStep event user.
    [MethodDef("GlobalWizardNext", MethodType_Enum.Referenced, MethodVisibilityType_Enum.DontCall, "GlobalEvents.K2B_WizardNext", true)] //Next global event.
    [MethodDef("LoadStep", MethodType_Enum.Full, MethodVisibilityType_Enum.DontCall, "'LoadStep({InternalName})'", true)][ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "TextBlock_Title_{InternalName}", true)][ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "TitleCell_Title_{InternalName}", true)]//Page title.
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.DontCall, "ResponsiveTable_MainAttributes_{InternalName}", true)]//Title Div Container.
    [ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.DontCall, "TableMainWizard_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "TitleContainerTable_{InternalName}", true)]
    [MethodDef("GoToStep", MethodType_Enum.Full, MethodVisibilityType_Enum.DontCall, "'GoToStep({InternalName})'", true)][ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "Description_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "CollapsibleImageContainer_{InternalName}", true)]

    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.DontCall, "IsValid_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.DontCall, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.DontCall, "Step_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.DontCall, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.DontCall, "IsFinish_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.DontCall, "Steps_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.DontCall, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.DontCall, "Index_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.DontCall, "WizardData_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.DontCall, "WizardStep_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.DontCall, "IncreaseStep_{InternalName}", true)]
    [MethodDef("Finish", MethodType_Enum.Referenced, MethodVisibilityType_Enum.DontCall, "'Finish({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Referenced, MethodVisibilityType_Enum.DontCall, "'Previous({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Full, MethodVisibilityType_Enum.DontCall, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Referenced, MethodVisibilityType_Enum.DontCall, "'Cancel({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Full, MethodVisibilityType_Enum.UserFull, "'U_InitializeWizardSDT({InternalName})'", true)]
    [ControlDef("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "Next_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "Cancel_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "Finish_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.Referenced, MethodVisibilityType_Enum.DontCall, "'Next({InternalName})'", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DontCall, "StepComponent_{InternalName}", true)]
    public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator
    , INodeGetDefaultValue
    , IGetCommands
    , IVariablesGenerator
    , IMethodsGenerator
    , INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Because the field is static, one value is shared by every WizardMainNode instance rather
        // than kept per node. It starts as null, so code that reads it has to allow for null until
        // something assigns it.
        static Picture m_defaultTablePicture = null;
    }
}
