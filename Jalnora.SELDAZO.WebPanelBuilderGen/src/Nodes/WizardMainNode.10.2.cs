/*
 * Declares, through class attributes, the controls, variables and methods that a wizard node adds
 * to a generated web panel, and yields that node's variables with their data types. Each generated
 * name carries an {InternalName} placeholder. GetVariables is an iterator: each logical name it
 * yields, such as "IsFinish" or "AuxIndex", matches the first argument of one VariableDef
 * attribute. That attribute links the variable to its generated name pattern. The three
 * conditional-step variables are produced only when ShouldContainConditionalStep returns true, so
 * there are eight or eleven variables in total.
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Attributes

    #region Controls

    // Every control here is marked OnlyInternalUse. The first argument is the logical name that
    // code refers to. The fourth is the pattern for the generated control name. For example,
    // "Finish" maps to "Finish_{InternalName}".
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyInternalUse, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyInternalUse, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.OnlyInternalUse, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.WebControl, ControlVisibilityType_Enum.OnlyInternalUse, "Finish_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.WebControl, ControlVisibilityType_Enum.OnlyInternalUse, "Cancel_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.WebControl, ControlVisibilityType_Enum.OnlyInternalUse, "Previous_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.OnlyInternalUse, "StepComponent_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.WebControl, ControlVisibilityType_Enum.OnlyInternalUse, "Next_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.WebControl, ControlVisibilityType_Enum.OnlyInternalUse, "Description_{InternalName}", true)]

    #endregion

    #region Variables

    [VariableDef("Step", VariableVisibilityType_Enum.OnlyInternalUse, "Step_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.OnlyInternalUse, "StepNumber_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.OnlyInternalUse, "WizardStep_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.OnlyInternalUse, "Index_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.OnlyInternalUse, "Steps_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.OnlyInternalUse, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.OnlyInternalUse, "IsFinish_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.OnlyInternalUse, "WizardData_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.OnlyInternalUse, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.OnlyInternalUse, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.OnlyInternalUse, "IsValid_{InternalName}", true)]

    #endregion

    #region Methods

    [MethodDef("GlobalWizardNext", MethodType_Enum.Predefined, MethodVisibilityType_Enum.OnlyInternalUse, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserCalled, "'U_WizardNext'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserCalled, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserCalled, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserCalled, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.OnlyInternalUse, "'LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.OnlyInternalUse, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Predefined, MethodVisibilityType_Enum.OnlyInternalUse, "'Previous({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.OnlyInternalUse, "'GoToStep({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.OnlyInternalUse, "'DoPrevious({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Predefined, MethodVisibilityType_Enum.OnlyInternalUse, "'Next({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.OnlyInternalUse, "'DoNext({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Predefined, MethodVisibilityType_Enum.OnlyInternalUse, "'Finish({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.OnlyInternalUse, "'FinishSub({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Predefined, MethodVisibilityType_Enum.OnlyInternalUse, "'Cancel({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserCalled, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserCalled, "'U_InitializeWizardSDT({InternalName})'", true)]
    #endregion

    #endregion

    [NodeDefinition("WizardMain", false,
        "LanviRa.Resources.Icons, Wizard_Main",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Wizard")]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region IVariablesGenerator Members

        // Because of yield return, nothing runs until the caller enumerates the result. Each step
        // then runs only when the caller asks for the next item. If the caller stops early, later
        // variables, including the SDT lookups, are never created.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            // A new Variable is created before every type assignment. Reusing one instance would
            // make all yielded FormVariables point at the same object, and each would end up with
            // the last type set.
            Variable variable = new Variable(varPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IsFinish");

            variable = new Variable(varPart);
            variable.Type = eDBType.NUMERIC;
            // WizardStep and StepNumber are both plain NUMERIC. Only their logical names, and so
            // their generated names, tell them apart.
            yield return new FormVariable(variable, "WizardStep");

            variable = new Variable(varPart);
            variable.Type = eDBType.NUMERIC;
            yield return new FormVariable(variable, "StepNumber");

            variable = new Variable(varPart);
            variable.Type = eDBType.LONGVARCHAR;
            // LONGVARCHAR gives WizardData an unbounded text type rather than a fixed-length one.
            yield return new FormVariable(variable, "WizardData");

            variable = new Variable(varPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IsValidWizard");

            variable = new Variable(varPart);
            // This uses `as` instead of a cast, so if the object resolved from the model is not an
            // SDT, sdt becomes null rather than an exception being thrown. The null is then passed
            // on to DefineVariableOnSDTOrBC.
            Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            // WizardSDT takes its type from the SDT or business component passed in, rather than
            // from an eDBType like the variables above.
            CommonHelpers.DefineVariableOnSDTOrBC(variable, sdt);
            yield return new FormVariable(variable, "WizardSDT");

            variable = new Variable(varPart);
            // The steps collection always uses the fixed SDT named SELDAZOWizardSteps from the
            // model, unlike WizardSDT, which comes from the node's configured SDT. The cast throws
            // if that name resolves to a different object type.
            Jalnora.Genexus.Common.Objects.SDT sdtSELDAZOWizardSteps = (Jalnora.Genexus.Common.Objects.SDT)Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("SELDAZOWizardSteps"));
            // Steps is defined on the whole SDT. Step, below, is defined only on one of its item
            // levels.
            CommonHelpers.DefineVariableOnSDTOrBC(variable, sdtSELDAZOWizardSteps);
            yield return new FormVariable(variable, "Steps");

            // This reuses the sdtSELDAZOWizardSteps reference resolved for Steps, so the model
            // lookup happens only once.
            variable = new Variable(varPart);
            // Step is typed as one item of the same steps SDT, the SELDAZOWizardStepsItem level,
            // so it can hold a single element read from Steps.
            CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, sdtSELDAZOWizardSteps, "SELDAZOWizardStepsItem");
            // The logical name "Step" maps to the generated pattern "Step_{InternalName}" declared
            // in the VariableDef attributes.
            yield return new FormVariable(variable, "Step");

            //Conditional Step
            if (ShouldContainConditionalStep())
            {
                // ShouldContainConditionalStep is evaluated lazily, only when enumeration reaches
                // this point. With it false, enumeration ends after Step, and IncreaseStep,
                // IsWizardStepAvailable and AuxIndex are never yielded.
                variable = new Variable(varPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "IncreaseStep");

                variable = new Variable(varPart);
                variable.Type = eDBType.Boolean;
                // IsWizardStepAvailable is a Boolean like IncreaseStep. Both are produced only for
                // conditional steps.
                yield return new FormVariable(variable, "IsWizardStepAvailable");

                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                // The logical name "AuxIndex" does not match its generated name. Its VariableDef
                // maps it to "Index_{InternalName}", so any code that looks it up must use
                // "AuxIndex".
                yield return new FormVariable(variable, "AuxIndex");
            }
        }

        #endregion
    }
}
