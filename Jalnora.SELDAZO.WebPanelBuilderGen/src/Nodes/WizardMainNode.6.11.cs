/*
 * Part of the wizard's designer node. The class-level attributes declare, by id, the subroutines,
 * events, controls and variables a wizard needs, each with a name template. This part builds the
 * typed form variables for those variable ids, and looks up a method's code among code fragments.
 * EnumerateVariables is lazy, so nothing is created or looked up until a caller enumerates it. The
 * conditional-step variables are produced only when ShouldContainConditionalStep is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first string of each definition is an id and the second a name template containing
    // {InternalName}; for example, the variable id "Step" pairs with "Step_{InternalName}".
    // EnumerateVariables yields FormVariables under these same ids, and find matches MethodCode
    // names against a MethodDefAttribute's InternalId, so an id must stay in step with the code
    // that uses it.
    [MethodDef("ToggleSubroutine", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Form_Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.FromUser, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.FromUser, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Form_Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Finish_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Temporary, "IncreaseStep_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Temporary, "IsWizardStepAvailable_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Previous_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Temporary, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Temporary, "IsFinish_{InternalName}", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.FromUser, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.FromUser, "'U_WizardNext'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Form_Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("Previous", MethodType_Enum.Form_Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BWizardStepsUC_{InternalName}", true)]
    [MethodDef("Cancel", MethodType_Enum.Form_Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Form_Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Temporary, "IsValid_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Description_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Temporary, "Step_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Next_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Temporary, "Steps_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Temporary, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Temporary, "Index_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Temporary, "WizardData_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Temporary, "WizardStep_{InternalName}", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.FromUser, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Form_Subroutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Form_Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
		// Iterator that yields the wizard's variables in a fixed order: IsFinish, WizardStep,
		// StepNumber, WizardData, IsValidWizard, WizardSDT, Steps, Step, then IncreaseStep,
		// IsWizardStepAvailable and AuxIndex. That gives 8 variables without conditional steps and
		// 11 with them. Each pass over the result creates new Variable objects and repeats the SDT
		// lookups, because the body runs again on every enumeration.
		private IEnumerable<FormVariable> EnumerateVariables(VariablesPart varsPart)
        {
            // Declared once and reassigned, so each one keeps its value across yields. Each
            // yielded FormVariable still wraps the Variable created just before it.
            Variable variable; SDT wizardStructure; SDT structure;
            // A fresh Variable per definition is needed because FormVariable keeps the instance.
            // Reusing one would leave every yielded entry pointing at the same, last-typed object.
            variable = new Variable(varsPart);
            variable.Type = eDBType.BOOLEAN;
            yield return new FormVariable(variable, "IsFinish");
            variable = new Variable(varsPart);
            variable.Type = eDBType.NUMERIC;
            yield return new FormVariable(variable, "WizardStep");
            variable = new Variable(varsPart);
            variable.Type = eDBType.NUMERIC;
            yield return new FormVariable(variable, "StepNumber");
            variable = new Variable(varsPart);
            variable.Type = eDBType.CHARACTER;
            yield return new FormVariable(variable, "WizardData");
            variable = new Variable(varsPart);
            variable.Type = eDBType.BOOLEAN;
            yield return new FormVariable(variable, "IsValidWizard");
            variable = new Variable(varsPart);
            // Resolves the node's SDT reference against the model of the form designer part. The
            // "as" cast gives null rather than throwing when the resolved object is not an SDT.
            wizardStructure = this.SDT.GetKBObject(FormDesignerPart.Model) as SDT;
            CommonHelpers.DefineVariableOnSDT(variable, wizardStructure);
            yield return new FormVariable(variable, "WizardSDT");
            variable = new Variable(varsPart);
            // The structure is looked up once by its qualified name and reused below. This way
            // Steps and Step are typed from the same SDT.
            structure = global::Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
            CommonHelpers.DefineVariableOnSDT(variable, structure);
            yield return new FormVariable(variable, "Steps");
            variable = new Variable(varsPart);
            // Step is typed on the "K2BWizardStepsItem" level of the structure that types Steps,
            // not on the whole structure.
            CommonHelpers.DefineVariableOnSDTLevel(variable, structure, "K2BWizardStepsItem");
            yield return new FormVariable(variable, "Step");
            // Checked only when enumeration reaches this point, after the first eight variables
            // have been yielded. If it returns false, the iterator ends with 8 variables.
            if (ShouldContainConditionalStep())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "IncreaseStep");
                variable = new Variable(varsPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "IsWizardStepAvailable");
                variable = new Variable(varsPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "AuxIndex");
            }
        }

		// Returns the first fragment that is a MethodCode whose Name equals the attribute's
		// InternalId, or null when none matches, including when the sequence is empty. With
		// duplicates the earliest one wins. A null sequence makes FirstOrDefault throw
		// ArgumentNullException. The result is typed object, so callers must cast it to MethodCode
		// themselves.
		private static object find(IEnumerable<CodeFragment> messages, MethodDefAttribute method)
        {
            // The "is" test runs first and && short-circuits. So the "as" cast is reached only for
            // MethodCode instances and never yields null in the name comparison.
            return messages.FirstOrDefault(m =>
            m is MethodCode &&
            (m as MethodCode).Name == method.InternalId);
        }
    }
}
