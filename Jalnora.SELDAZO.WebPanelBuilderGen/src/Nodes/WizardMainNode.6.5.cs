/*
 * Builds part of a designer node for a wizard in a web panel. The class attributes declare the
 * variables, events, calls and controls the node contributes. GetCommands picks the designer
 * commands to offer by looking at the node's current state: whether an after-complete panel or an
 * SDT is set, and whether an attributes child already exists. GetVariables adds no form variables
 * from this part. Both members are iterators, so their results are computed lazily each time a
 * caller enumerates them.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.Common.Framework.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout;
using Jalnora.Genexus.Common.Layouts;
using Jalnora.SELDAZO.ObjectDesigner.LayoutGen;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.CardComponents;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template below embeds the {InternalName} placeholder. The exposed events use a
    // 'U_' prefix in their templates. GlobalWizardNext names GlobalEvents.SELDAZO_WizardNext
    // rather than a quoted event string. ConfirmNo is the only declaration whose final argument is
    // false.
    [VariableDef("WizardStep", VariableVisibilityType.None, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType.None, "StepNumber_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType.None, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType.None, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType.None, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType.None, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType.None, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType.None, "IsValid_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType.None, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType.None, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType.None, "IncreaseStep_{InternalName}", true)]
    [MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Expose, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("LoadStep", MethodType.Event, MethodVisibilityType.Module, "'LoadStep({InternalName})'", true)]
    [MethodDef("DoNext", MethodType.Event, MethodVisibilityType.Module, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType.Event, MethodVisibilityType.Module, "'DoPrevious({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType.Event, MethodVisibilityType.Module, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType.Event, MethodVisibilityType.Expose, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType.Event, MethodVisibilityType.Module, "'GoToStep({InternalName})'", true)]
    [MethodDef("Next", MethodType.Call, MethodVisibilityType.Module, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType.Call, MethodVisibilityType.Module, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType.Call, MethodVisibilityType.Module, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType.Call, MethodVisibilityType.Module, "'Cancel({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType.Event, MethodVisibilityType.Module, "'FinishSub({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType.Event, MethodVisibilityType.Expose, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType.Event, MethodVisibilityType.Expose, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType.Event, MethodVisibilityType.Expose, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType.Call, MethodVisibilityType.Module, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType.Event, MethodVisibilityType.Expose, "'U_WizardNext'", true)]
    [ControlDef("TableMainWizard", ControlType.Table, ControlVisibilityType.None, "TableMainWizard_{InternalName}", true)]
    [ControlDef("Finish", ControlType.Button, ControlVisibilityType.None, "Finish_{InternalName}", true)]
    [ControlDef("Next", ControlType.Button, ControlVisibilityType.None, "Next_{InternalName}", true)]
    [ControlDef("Previous", ControlType.Button, ControlVisibilityType.None, "Previous_{InternalName}", true)]
    [ControlDef("Cancel", ControlType.Button, ControlVisibilityType.None, "Cancel_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType.Button, ControlVisibilityType.None, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType.Button, ControlVisibilityType.None, "StepComponent_{InternalName}", true)]
    [ControlDef("Description", ControlType.Button, ControlVisibilityType.None, "Description_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType.Table, ControlVisibilityType.None, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(global::LanviRa.Resources.Icons), InternalNameDescription="Wizard", InternalNameVisible=false)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // The conditions are read when the sequence is enumerated, not when the method is called,
        // so a caller that keeps an old result can miss a panel or SDT assigned later. Example: a
        // node with SDT set, no after-complete panel and an existing AttributesNode child yields
        // two commands, create-step first and then open-SDT. With a panel and an SDT set but no
        // attributes child, it yields the maximum of six.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Create-step is yielded first and without a condition, so the sequence always has at
            // least one command.
            yield return new CommandCreateWizardStep();
            // Opening the after-complete panel is offered only when one is assigned. While it is
            // null there is nothing to open, so the command is left out.
            if (this.AfterCompletePanel != null)
                yield return new CommandOpenAfterCompletePanel();
            // The SDT command follows the same rule: it appears only when SDT is non-null.
            if (this.SDT != null)
                yield return new CommandOpenWizardSDT();
            // The three import commands are offered only while the node has no AttributesNode
            // child. Once such a child exists, all three disappear from the sequence together.
            if (this.GetChildByType<AttributesNode>() == null)
            {
                // They are yielded in a fixed order: transaction, data provider, SDT.
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
            }
        }
        // This member returns an empty sequence, never null, so callers that enumerate it get zero
        // items and need no null check. The VariableDef attributes on the class are declared
        // separately and are not produced here.
        public IEnumerable<FormVariable> GetVariables()
        {
            // yield break ends the iteration at once, before any item is produced.
            yield break;
        }

    }
}
