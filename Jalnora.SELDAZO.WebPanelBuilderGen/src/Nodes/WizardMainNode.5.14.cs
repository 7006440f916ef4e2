/*
 * Declares a wizard designer node whose class attributes list the controls, subroutines, events
 * and variables that belong to each wizard instance, each named by a template that embeds the
 * node's {InternalName}. The one member defined here is the node's command list, computed from its
 * current state. Each time the list is enumerated it offers step creation first. It then offers
 * open actions only for an after-complete panel or SDT that is set, and offers the
 * attribute-import actions only while the node has no attributes child.
 */
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common;
using Artech.Architecture.Language.Services;
using Artech.Common.Diagnostics.PerformanceAnalysis;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Patterns.Walkers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.Core.UI.Context;
using Artech.Core.UI.Views;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Parts.Procedural;
using Artech.GXplorer.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Patterns;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template below embeds the {InternalName} placeholder. Quoted templates such as
    // 'LoadStep({InternalName})' follow the GeneXus convention for subroutine names, while
    // unquoted ones like TextBlock_Title_{InternalName}.Click or GlobalEvents.SELDAZO_WizardNext
    // name an event. The keys Cancel, Next, Previous and Finish each appear twice, once in a
    // ControlDef for the button and once in a MethodDef for its click handler. They are told apart
    // by attribute kind, so renaming one does not rename the other. The U_ subroutines and
    // InitializeWizardSDT are the only ones marked PublicReadExecuteBeforeInitialize.
    // GlobalWizardNext is the only template with no {InternalName}.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main",
                    typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("WizardStepComponent", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "StepComponent_{InternalName}")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicReadExecuteBeforeInitialize, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("LoadStep", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicRead, "'LoadStep({InternalName})'")]
    [MethodDef("UserLoadStep", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicReadExecuteBeforeInitialize, "'U_LoadStep({InternalName})'")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicRead, "'ToggleCollapsibleSection({InternalName})'")]
    [MethodDef("TitleClick", MethodType_Enum.EventClick, MethodVisibilityType_Enum.PublicRead, "TextBlock_Title_{InternalName}.Click")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicRead, "'LoadConditionalStepController({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.EventClick, MethodVisibilityType_Enum.PublicRead, "GlobalEvents.SELDAZO_WizardNext")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicReadExecuteBeforeInitialize, "'U_WizardNext'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicReadExecuteBeforeInitialize, "'U_AfterComplete({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicReadExecuteBeforeInitialize, "'U_BeforeComplete({InternalName})'")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.EventClick, MethodVisibilityType_Enum.PublicRead, "CollapsibleImage_{InternalName}.Click")]
    [MethodDef("DoNext", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicRead, "'DoNext({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicRead, "'DoPrevious({InternalName})'")]
    [MethodDef("GoToStep", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.PublicRead, "'GoToStep({InternalName})'")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "CollapsibleImageContainer_{InternalName}")]
    [ControlDef("CollapsibleImage", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "CollapsibleImage_{InternalName}")]
    [ControlDef("TitleTextblock", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "TextBlock_Title_{InternalName}")]
    [ControlDef("TitleContainerTable", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "TitleContainerTable_{InternalName}")]
    [ControlDef("Icon", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "Icon_{InternalName}")]
    [ControlDef("TitleCell", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "TitleCell_Title_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "Description_{InternalName}")]
    [ControlDef("Finish", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "Finish_{InternalName}")] //Finish button
    [ControlDef("Cancel", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "Cancel_{InternalName}")] //Cancel button
    [ControlDef("Previous", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "Previous_{InternalName}")] //Previous button
    [ControlDef("Next", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "Next_{InternalName}")] //Next button
    [MethodDef("Cancel", MethodType_Enum.EventClick, MethodVisibilityType_Enum.PublicRead, "'Cancel({InternalName})'")]
    [MethodDef("Next", MethodType_Enum.EventClick, MethodVisibilityType_Enum.PublicRead, "'Next({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.EventClick, MethodVisibilityType_Enum.PublicRead, "'Previous({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.EventClick, MethodVisibilityType_Enum.PublicRead, "'Finish({InternalName})'")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.PublicRead, "IsValid_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.PublicRead, "WizardSDT_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.PublicRead, "StepNumber_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.PublicRead, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.PublicRead, "Step_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.PublicRead, "Steps_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.PublicRead, "Index_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.PublicRead, "IsFinish_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.PublicRead, "IncreaseStep_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PublicRead, "WizardData_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.PublicRead, "WizardStep_{InternalName}")]
    [ControlDef("TableMainWizard", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.PublicRead, "TableMainWizard_{InternalName}")]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.None, ControlVisibilityType_Enum.PublicRead, "SELDAZOWizardStepsUC_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.PublicRead, "ResponsiveTable_MainAttributes_{InternalName}")]
    public partial class WizardMainNode : BaseDesignerNode, ICardComponent, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands,
                                 IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator
    {

        #region Overridden Members

        // Because this is an iterator, nothing is computed until the caller enumerates it, and
        // each new enumeration checks AfterCompletePanel, SDT and the children again. A caller
        // that caches the result can therefore show stale commands after the node changes. The
        // yield order fixes the order of the returned commands. For example, a new wizard with no
        // panel, no SDT and no attributes child yields four commands: create step and the three
        // add-attributes commands. A wizard with a panel, an SDT and an attributes child yields
        // three: create step, open panel and open SDT.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
        {
            // This command is unconditional, so the list is never empty and always starts with
            // step creation.
            yield return new CommandCreateWizardStep();

            // The open-panel command is offered only when a panel reference is set. A null value
            // simply skips it rather than yielding a command that would have nothing to open.
            if (AfterCompletePanel != null)
            {
                yield return new CommandOpenAfterCompletePanel();
            }

            // The same null check applies to the SDT. The open command exists only while an SDT is
            // assigned to the node.
            if (SDT != null)
            {
                yield return new CommandOpenWizardSDT();
            }

            // The three import commands are offered together or not at all, and only while
            // GetChildByType finds no AttributesNode child. As soon as such a child exists, none
            // of them appear, so this menu never offers a second import on top of existing
            // attributes.
            if (GetChildByType<AttributesNode>() == null)
            {
                yield return new CommandAddAttributesFromTransaction();
                // This command comes between the transaction and SDT sources, keeping their order
                // fixed in every enumeration where the three are offered.
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
            }
        }

        #endregion
    }
}
