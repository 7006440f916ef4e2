/*
 * Declares the variables that a wizard node in a web panel designer adds to the generated object.
 * The attributes on the partial class register logical names for controls, variables and methods,
 * each paired with a generated-name template that embeds {InternalName}. GetVariables is a lazy
 * iterator that yields a FormVariable for each variable logical name, with its data type, in a
 * fixed order. Eight variables are always produced: scalar flags and counters, a long text field,
 * and three variables based on structured data types. Three more are added only when
 * ShouldContainConditionalStep returns true.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Xml;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Entities;
using Artech.Common.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.BaseEditor.Helpers;
using LanviRa.Resources;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.UI.Helpers;
using Artech.WebPanel.Common.ADM;

 

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef logical name here must match a name that GetVariables yields. Some logical
    // names differ from their templates, such as AuxIndex using "Index_{InternalName}" and
    // IsValidWizard using "IsValid_{InternalName}". Renaming only one side breaks the match
    // between a yielded variable and its definition.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main",
        typeof(Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Wizard")]

    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Visible, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Visible, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Visible, "Index_{InternalName}", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'GoToStep({InternalName})'", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Visible, "Step_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Visible, "WizardData_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Visible, "IsValid_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}.Click", true)]

    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "TableMainWizard_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "TextBlock_Title_{InternalName}", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ToExtend, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'ToggleCollapsibleSection({InternalName})'", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Visible, "IsWizardStepAvailable_{InternalName}", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ToExtend, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ToExtend, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ToExtend, "'U_WizardNext'", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Visible, "IncreaseStep_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Visible, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Visible, "IsFinish_{InternalName}", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ToExtend, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'DoPrevious({InternalName})'", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Visible, "Steps_{InternalName}", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}.Click", true)]
    [ControlDef("Finish", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "StepComponent_{InternalName}", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Cancel({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Previous({InternalName})'", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "K2BWizardStepsUC_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Next({InternalName})'", true)]
    [ControlDef("Previous", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "Previous_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "Cancel_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "Next_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "TitleContainerTable_{InternalName}", true)]

    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands,
                                          IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Because this method uses yield return, no Variable is created until a caller enumerates
        // the result. Every new enumeration builds fresh Variable objects on varsPart rather than
        // reusing earlier ones. The yielded sequence has 8 entries, or 11 when the
        // conditional-step group applies.
        public IEnumerable<FormVariable> GetVariables(Part varsPart)
        {
            // Each Variable is created on varsPart with its type set in the initializer, so it is
            // typed before it is wrapped and yielded.
            var isFinish = new Variable(varsPart)
            {
                Type = eDBType.Boolean
            };
            // The string passed to FormVariable is the logical name and must match a VariableDef
            // on the class exactly, including case.
            yield return new FormVariable(isFinish, "IsFinish");
            // WizardStep and StepNumber are both numeric and differ only by their logical names
            // and templates.
            var wizardStep = new Variable(varsPart)
            {
                Type = eDBType.NUMERIC
            };
            yield return new FormVariable(wizardStep, "WizardStep");
            var stepNR = new Variable(varsPart)
            {
                Type = eDBType.NUMERIC
            };
            yield return new FormVariable(stepNR, "StepNumber");
            // WizardData uses LONGVARCHAR, a long text type, unlike the numeric and Boolean
            // scalars around it.
            var dataVar = new Variable(varsPart)
            {
                Type = eDBType.LONGVARCHAR
            };
            yield return new FormVariable(dataVar, "WizardData");
            var isValidForm = new Variable(varsPart)
            {
                Type = eDBType.Boolean
            };
            yield return new FormVariable(isValidForm, "IsValidWizard");
            // No Type is set on this variable; its type comes from the DefineVariableOnSDT call
            // that follows, which binds it to the SDT returned on the next line.
            var wizardSDT = new Variable(varsPart);
            // The as cast gives null when the returned object is not an SDT, and that value goes
            // straight into DefineVariableOnSDT without a check.
            var stepData = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
            CommonHelpers.DefineVariableOnSDT(wizardSDT, stepData);
            yield return new FormVariable(wizardSDT, "WizardSDT");
            var steps = new Variable(varsPart);
            // The K2BWizardSteps SDT is looked up once and reused for both Steps and Step, so the
            // two variables are always typed from the same definition.
            var outputCollection = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
            // Steps is typed as the whole K2BWizardSteps SDT.
            CommonHelpers.DefineVariableOnSDT(steps, outputCollection);
            yield return new FormVariable(steps, "Steps");
            var step = new Variable(varsPart);
            // Step is typed as the K2BWizardStepsItem level of the same SDT, so it holds one
            // element of Steps rather than the whole structure.
            CommonHelpers.DefineVariableOnSDTLevel(step, outputCollection, "K2BWizardStepsItem");
            yield return new FormVariable(step, "Step");

            // When ShouldContainConditionalStep returns false, enumeration ends after Step, and
            // IncreaseStep, IsWizardStepAvailable and AuxIndex are never created.
            if (ShouldContainConditionalStep())
            {
                // IncreaseStep and IsWizardStepAvailable are Boolean flags that exist only in the
                // conditional-step group.
                var increaseStep = new Variable(varsPart)
                {
                    Type = eDBType.Boolean
                };
                yield return new FormVariable(increaseStep, "IncreaseStep");
                var isAvailableStep = new Variable(varsPart)
                {
                    Type = eDBType.Boolean
                };
                yield return new FormVariable(isAvailableStep, "IsWizardStepAvailable");
                // AuxIndex is numeric, and its VariableDef template is "Index_{InternalName}"
                // rather than one built from "AuxIndex".
                var index = new Variable(varsPart)
                {
                    Type = eDBType.NUMERIC
                };
                yield return new FormVariable(index, "AuxIndex");
            }
        }
    }
}
