/*
 * Declares the wizard node's metadata and supplies the typed form variables it needs. The class
 * attributes register controls, variables and methods, each under a key with a name pattern
 * containing {InternalName}. GetVariables yields one FormVariable per variable key, built from a
 * fresh Variable in the supplied VariablesPart. It always yields eight variables; three more are
 * added only when ShouldContainConditionalStep returns true. The variable types are either plain
 * database types or SDT-based types resolved from the form designer model.
 */
#define TRACE

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Exceptions;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Collections;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Model;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using LanviRa.Resources;

    // In each ControlDef, VariableDef and MethodDef, the first string is the key and the later
    // string is the name pattern. GetVariables passes these same keys to FormVariable; for
    // example, "IsFinish" matches the VariableDef whose pattern is "IsFinish_{InternalName}". A
    // key and its pattern need not share a stem: AuxIndex maps to "Index_{InternalName}" and
    // IsValidWizard maps to "IsValid_{InternalName}". There are eleven VariableDefs, which matches
    // the eight unconditional and three conditional yields below.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
                    InternalNameVisible = false,
                    InternalNameDescription = "Wizard")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Panel, ControlVisibilityType_Enum.Hidden, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "Next_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Panel, ControlVisibilityType_Enum.Hidden, "TableMainWizard_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "Cancel_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "Description_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "Icon_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "Previous_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Text, ControlVisibilityType_Enum.Hidden, "StepComponent_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Hidden, "StepNumber_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Hidden, "WizardSDT_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Hidden, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Hidden, "IsFinish_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Hidden, "Index_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Hidden, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Hidden, "IsValid_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Hidden, "WizardStep_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Hidden, "Steps_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Hidden, "Step_{InternalName}", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Virtual, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("TitleClick", MethodType_Enum.Virtual, MethodVisibilityType_Enum.Hidden, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Virtual, MethodVisibilityType_Enum.Hidden, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("Cancel", MethodType_Enum.Virtual, MethodVisibilityType_Enum.Hidden, "'Cancel({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Virtual, MethodVisibilityType_Enum.Hidden, "'Next({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Action, MethodVisibilityType_Enum.Hidden, "'GoToStep({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Action, MethodVisibilityType_Enum.Hidden, "'DoPrevious({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Action, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Action, MethodVisibilityType_Enum.Hidden, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Action, MethodVisibilityType_Enum.Hidden, "'DoNext({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Action, MethodVisibilityType_Enum.Hidden, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Virtual, MethodVisibilityType_Enum.Hidden, "'Finish({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Virtual, MethodVisibilityType_Enum.Hidden, "'Previous({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Action, MethodVisibilityType_Enum.Hidden, "'LoadStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Action, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Action, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Action, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Action, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // This is an iterator, so nothing runs until the caller enumerates it, and the SDT lookups
        // happen during enumeration rather than at call time. Every yielded key must match a
        // VariableDef key above. With no conditional step the sequence is IsFinish, WizardStep,
        // StepNumber, WizardData, IsValidWizard, WizardSDT, Steps, Step. With a conditional step
        // it continues with IncreaseStep, IsWizardStepAvailable and AuxIndex, giving eleven in
        // all.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            WizardMainNode wizard = this;
            // A new Variable is created before each yield rather than reusing one. This way,
            // setting the type for the next variable cannot alter an object that has already been
            // handed to a FormVariable the caller may still hold.
            Variable variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IsFinish");
            variable = new Variable(varsPart);
            variable.Type = eDBType.NUMERIC;
            // WizardStep and StepNumber are both numeric. They are distinct keys mapped to
            // separate patterns, so each yields its own variable.
            yield return new FormVariable(variable, "WizardStep");
            variable = new Variable(varsPart);
            variable.Type = eDBType.NUMERIC;
            yield return new FormVariable(variable, "StepNumber");
            variable = new Variable(varsPart);
            // WizardData is typed as LONGVARCHAR, unlike the other scalar variables, which are
            // Boolean or NUMERIC.
            variable.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(variable, "WizardData");
            variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IsValidWizard");
            variable = new Variable(varsPart);
            // The node's SDT property is resolved against the form designer model. The `as SDT`
            // cast turns any non-SDT result into null before it is passed to DefineVariableOnSDT.
            CommonHelpers.DefineVariableOnSDT(variable, wizard.SDT.GetKBObject(wizard.FormDesignerPart.Model) as SDT);
            yield return new FormVariable(variable, "WizardSDT");
            variable = new Variable(varsPart);
            // The steps SDT is looked up once by qualified name and reused for both the Steps and
            // Step variables. This keeps the collection variable and its item variable bound to
            // the same SDT instance.
            SDT sDT = Jalnora.Genexus.Common.Objects.SDT.Get(wizard.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
            CommonHelpers.DefineVariableOnSDT(variable, sDT);
            yield return new FormVariable(variable, "Steps");
            variable = new Variable(varsPart);
            // Step is typed on the "K2BWizardStepsItem" level of the same SDT. Steps, by contrast,
            // is typed on the whole SDT, so Step holds a single item of the Steps structure.
            CommonHelpers.DefineVariableOnSDTLevel(variable, sDT, "K2BWizardStepsItem");
            yield return new FormVariable(variable, "Step");
            // The next three variables are only declared when the wizard needs conditional-step
            // handling. As a result, a wizard without conditional steps gets eight variables
            // instead of eleven.
            if (wizard.ShouldContainConditionalStep())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                // IncreaseStep and IsWizardStepAvailable are Booleans that exist only in the
                // conditional case.
                yield return new FormVariable(variable, "IncreaseStep");
                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "IsWizardStepAvailable");
                variable = new Variable(varsPart);
                variable.Type = eDBType.NUMERIC;
                // AuxIndex is numeric and yielded under the key "AuxIndex". Its VariableDef
                // pattern is "Index_{InternalName}", so the key and the generated name pattern
                // differ.
                yield return new FormVariable(variable, "AuxIndex");
            }
        }
    }
}
