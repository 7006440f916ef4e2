/*
 * Declares, through attributes on a partial class, the variables, methods and controls that a
 * wizard node adds to a generated web form, and supplies the typed variables for it. Each
 * generated name in the attributes embeds {InternalName}, so two wizard nodes on one form get
 * distinct names. GetVariables yields FormVariable objects whose logical names match the first
 * argument of the VariableDef attributes, and it gives each one a type. Eight variables are always
 * produced. The other three are produced only when ShouldContainConditionalStep returns true.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under the key "WizardMain" and takes its icon from the Wizard_Main
    // resource of the Icons type. The internal name is hidden in the designer and labelled
    // "Wizard". The VariableDef, MethodDef and ControlDef lists below give each logical name a
    // visibility and a name template. GetVariables looks variables up by the logical name, not by
    // the generated one.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
        InternalNameVisible = false, InternalNameDescription = "Wizard")]

    #region variables

        [VariableDef("WizardStep", VariableVisibilityType_Enum.APIObject, "WizardStep_{InternalName}", true)]
        [VariableDef("StepNumber", VariableVisibilityType_Enum.APIObject, "StepNumber_{InternalName}", true)]
        [VariableDef("AuxIndex", VariableVisibilityType_Enum.APIObject, "Index_{InternalName}", true)]
        [VariableDef("WizardData", VariableVisibilityType_Enum.APIObject, "WizardData_{InternalName}", true)]
        [VariableDef("IsValidWizard", VariableVisibilityType_Enum.APIObject, "IsValid_{InternalName}", true)]
        [VariableDef("Step", VariableVisibilityType_Enum.APIObject, "Step_{InternalName}", true)]
        [VariableDef("Steps", VariableVisibilityType_Enum.APIObject, "Steps_{InternalName}", true)]
        [VariableDef("IncreaseStep", VariableVisibilityType_Enum.APIObject, "IncreaseStep_{InternalName}", true)]
        [VariableDef("WizardSDT", VariableVisibilityType_Enum.APIObject, "WizardSDT_{InternalName}", true)]
        [VariableDef("IsFinish", VariableVisibilityType_Enum.APIObject, "IsFinish_{InternalName}", true)]
        [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.APIObject, "IsWizardStepAvailable_{InternalName}", true)]
    #endregion    
    #region methods
        [MethodDef("GoToStep", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.APIObject,
            "'GoToStep({InternalName})'", true)]
        [MethodDef("TitleClick", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.APIObject,
            "TextBlock_Title_{InternalName}.Click", true)]
        [MethodDef("UserAfterCompleteSub", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.InternalPublic, 
            "'U_AfterComplete({InternalName})'",
            true)]
        [MethodDef("ToggleSubroutine", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.APIObject, 
            "'ToggleCollapsibleSection({InternalName})'",
            true)]
        [MethodDef("LoadStep", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.APIObject,
            "'LoadStep({InternalName})'",
            true)]
        [MethodDef("UserLoadStep", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.InternalPublic,
            "'U_LoadStep({InternalName})'",
            true)]
        [MethodDef("GlobalWizardNext", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.APIObject,
            "GlobalEvents.SELDAZO_WizardNext",
            true)]
        [MethodDef("InitializeWizardSDT", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.InternalPublic,
            "'U_InitializeWizardSDT({InternalName})'",
            true)]
        [MethodDef("LoadConditionalStepControler", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.APIObject, 
            "'LoadConditionalStepController({InternalName})'", true)]
        [MethodDef("U_GlobalWizardNext", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.InternalPublic,
            "'U_WizardNext'",
            true)]
        [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.InternalPublic, 
            "'U_BeforeComplete({InternalName})'",
            true)]
        [MethodDef("DoNext", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.APIObject,
            "'DoNext({InternalName})'", true)]
        [MethodDef("DoPrevious", MethodType_Enum.FormPrivate, MethodVisibilityType_Enum.APIObject,
            "'DoPrevious({InternalName})'", true)]
        [MethodDef("Finish", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.APIObject, 
            "'Finish({InternalName})'", true)]
        [MethodDef("Cancel", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.APIObject, 
            "'Cancel({InternalName})'", true)]
        [MethodDef("Previous", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.APIObject, 
            "'Previous({InternalName})'", true)]
        [MethodDef("Next", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.APIObject, 
            "'Next({InternalName})'", true)]
        [MethodDef("CollapsibleImageClick", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.APIObject, 
            "CollapsibleImage_{InternalName}.Click", true)]
    #endregion
    #region controls
        [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.APIObject, "TableMainWizard_{InternalName}", true)]
        [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "TextBlock_Title_{InternalName}", true)]
        [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "Description_{InternalName}", true)]
        [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "Icon_{InternalName}", true)]
        [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "CollapsibleImageContainer_{InternalName}", true)]
        [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "CollapsibleImage_{InternalName}", true)]
        [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "Previous_{InternalName}", true)]
        [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject, "Cancel_{InternalName}", true)]
        [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject, "Next_{InternalName}", true)]
        [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject, "Finish_{InternalName}", true)]
        [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "StepComponent_{InternalName}", true)]
        [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "SELDAZOWizardStepsUC_{InternalName}", true)]     
        [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.APIObject,
            "ResponsiveTable_MainAttributes_{InternalName}", true)]
        [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "TitleCell_Title_{InternalName}", true)]
        [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.APIObject,
            "TitleContainerTable_{InternalName}", true)]
    #endregion
    public partial class WizardMainNode :
        BaseDesignerNode,
        IAbstractWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        IGetCommands,
        IVariablesGenerator,
        IMethodsGenerator,
        INodeIsVisibleProperty,
        IDynamicMethodsGenerator,
        ICardComponent
    {
        // Works as a lazy iterator, so no Variable is created and no SDT lookup runs until a
        // caller enumerates the result. The yielded logical names cover all eleven VariableDef
        // entries: IsFinish, WizardStep, StepNumber, WizardData, IsValidWizard, WizardSDT, Steps
        // and Step always, and IncreaseStep, IsWizardStepAvailable and AuxIndex only under the
        // conditional branch.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varsPart)
        {
            // One local is reused for every variable. Each block assigns it a new instance before
            // yielding, so a FormVariable handed out earlier is never changed by a later block.
            Variable variable;

            // Every variable is built against the same VariablesPart passed in by the caller.
            variable = new Variable(varsPart);
            variable.Type = Genexus.Common.eDBType.BOOLEAN;
            // IsFinish and IsValidWizard are BOOLEAN flags. WizardStep, StepNumber and AuxIndex
            // are INTEGER.
            yield return new FormVariable(variable, "IsFinish");

            variable = new Variable(varsPart);
            variable.Type = Genexus.Common.eDBType.INTEGER;
            yield return new FormVariable(variable, "WizardStep");

            variable = new Variable(varsPart);
            variable.Type = Genexus.Common.eDBType.INTEGER;
            yield return new FormVariable(variable, "StepNumber");

            variable = new Variable(varsPart);
            variable.Type = Genexus.Common.eDBType.CHARACTER;
            // WizardData is CHARACTER and is the only text variable this method produces.
            yield return new FormVariable(variable, "WizardData");

            variable = new Variable(varsPart);
            variable.Type = Genexus.Common.eDBType.BOOLEAN;
            yield return new FormVariable(variable, "IsValidWizard");

            variable = new Variable(varsPart);
            // Resolves the node's SDT property within the model of the form designer part. The
            // result is cast with "as", so an object that is not a Jalnora SDT arrives at
            // DefineVariableOnSDT as null.
            Jalnora.Genexus.Common.Objects.SDT nodeSDT = this.SDT.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
            // Unlike the earlier variables, WizardSDT gets no eDBType set here; its type comes
            // from the resolved SDT.
            CommonHelpers.DefineVariableOnSDT(variable, nodeSDT);
            yield return new FormVariable(variable, "WizardSDT");

            variable = new Variable(varsPart);
            // Looks up the SDT by the fixed name "SELDAZOWizardSteps" instead of a node property,
            // so the Steps variable has the same type for every wizard node. The lookup runs only
            // once, and its result also feeds the Step variable below.
            Jalnora.Genexus.Common.Objects.SDT wizardSDT = Jalnora.Genexus.Common.Objects.SDT.Get(((KBObjectPart)this.FormDesignerPart).Model, new QualifiedName("SELDAZOWizardSteps"));
            CommonHelpers.DefineVariableOnSDT(variable, wizardSDT);
            yield return new FormVariable(variable, "Steps");

            variable = new Variable(varsPart);
            // Step is typed on the "SELDAZOWizardStepsItem" level of the same SDT, not on the SDT
            // as a whole. Steps and Step therefore share one source structure but describe
            // different levels of it.
            CommonHelpers.DefineVariableOnSDTLevel(variable, wizardSDT, "SELDAZOWizardStepsItem");
            yield return new FormVariable(variable, "Step");

            // The three variables in this block are emitted only for wizards that
            // ShouldContainConditionalStep says need conditional steps. Otherwise the iterator
            // ends after Step, and only eight variables are generated. The
            // LoadConditionalStepControler method definition also appears in the attributes; this
            // method does not tie it to the condition.
            if (ShouldContainConditionalStep())
            {
                variable = new Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.BOOLEAN;
                // IncreaseStep and IsWizardStepAvailable are both BOOLEAN, matching the other flag
                // variables.
                yield return new FormVariable(variable, "IncreaseStep");

                variable = new Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(variable, "IsWizardStepAvailable");

                variable = new Variable(varsPart);
                variable.Type = Genexus.Common.eDBType.INTEGER;
                // AuxIndex is INTEGER. Its generated name follows the template
                // "Index_{InternalName}", not the logical name.
                yield return new FormVariable(variable, "AuxIndex");
            }
        }
    }
}
