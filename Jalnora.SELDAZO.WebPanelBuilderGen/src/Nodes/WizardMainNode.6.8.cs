/*
 * Describes part of a wizard designer node and supplies the form variables behind its VariableDef
 * attributes. The class attributes pair an internal id with a name template for each control,
 * variable and method the wizard exposes. GetWizardVariables is an iterator, so its variables are
 * built and the model's SDTs looked up only as a caller enumerates it. It yields eight base
 * variables and three more when ShouldContainConditionalStep returns true, which together cover
 * all eleven VariableDef ids. IsMethodCodeOf matches a parsed code fragment to one MethodDef by
 * its internal id.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Core;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.UserControls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Procedure;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects.Patterns;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef, VariableDef and MethodDef is the internal id that
    // code in this class uses, for example "IsValidWizard" in GetWizardVariables and
    // MethodDefAttribute.InternalId in IsMethodCodeOf. The last string is the generated name
    // template. Every MethodDef whose template starts with U_ is marked PublicReadWrtie, and every
    // other MethodDef is PublicReadOnly. GlobalWizardNext and U_GlobalWizardNext are the only
    // templates without {InternalName}, so their names do not vary with the node's internal name.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("CollapsibleImageClick", MethodType_Enum.EventOrDM, MethodVisibilityType_Enum.PublicReadOnly, "CollapsibleImage_{InternalName}.Click", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TitleClick", MethodType_Enum.EventOrDM, MethodVisibilityType_Enum.PublicReadOnly, "TextBlock_Title_{InternalName}.Click", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Icon", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "CollapsibleImage_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.PublicReadOnly, "IncreaseStep_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TitleCell", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "Finish_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("WizardStepComponent", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "StepComponent_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Description", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "Next_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.PublicReadOnly, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.PublicReadOnly, "IsValid_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.TableLayout, ControlVisibilityType_Enum.PublicReadOnly, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadWrtie, "'U_LoadStep({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardNext", MethodType_Enum.EventOrDM, MethodVisibilityType_Enum.PublicReadOnly, "GlobalEvents.SELDAZO_WizardNext", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.TableLayout, ControlVisibilityType_Enum.PublicReadOnly, "TableMainWizard_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'LoadStep({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardStep", VariableVisibilityType_Enum.PublicReadOnly, "WizardStep_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepNumber", VariableVisibilityType_Enum.PublicReadOnly, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.PublicReadOnly, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.PublicReadOnly, "Step_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'ToggleCollapsibleSection({InternalName})'", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.PublicReadOnly, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.PublicReadOnly, "IsFinish_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TitleTextblock", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "TextBlock_Title_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadWrtie, "'U_WizardNext'", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PublicReadOnly, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.PublicReadOnly, "Steps_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.HTMLObject, ControlVisibilityType_Enum.PublicReadOnly, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'GoToStep({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadWrtie, "'U_AfterComplete({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'DoPrevious({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadWrtie, "'U_BeforeComplete({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'DoNext({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Cancel", MethodType_Enum.EventOrDM, MethodVisibilityType_Enum.PublicReadOnly, "'Cancel({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadWrtie, "'U_InitializeWizardSDT({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Next", MethodType_Enum.EventOrDM, MethodVisibilityType_Enum.PublicReadOnly, "'Next({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Previous", MethodType_Enum.EventOrDM, MethodVisibilityType_Enum.PublicReadOnly, "'Previous({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Finish", MethodType_Enum.EventOrDM, MethodVisibilityType_Enum.PublicReadOnly, "'Finish({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicReadOnly, "'LoadConditionalStepController({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Each yielded FormVariable pairs a Variable with the internal id of one VariableDef on
        // this class. Because the method is an iterator, nothing runs until enumeration, and a
        // caller that stops early never reaches the SDT lookups or the conditional variables.
        // Enumerating it twice creates a second set of Variable objects and repeats the lookups.
        private IEnumerable<FormVariable> GetWizardVariables(Variable varsPart)
        {
            // This is declared up front because both the Steps and the Step variables are defined
            // on it further down.
            Jalnora.Genexus.Common.Objects.SDT stepsSdt;
            // A new Variable is created on varsPart for each entry, and its type is set before the
            // yield. A caller therefore receives a variable that is already typed.
            Variable variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IsFinish");
            variable = new Variable(varsPart);
            variable.Type = eDBType.INT;
            // The ids here are internal ids, not generated names. "WizardStep" corresponds to the
            // template WizardStep_{InternalName}, so for an internal name of Main the generated
            // variable would be WizardStep_Main.
            yield return new FormVariable(variable, "WizardStep");
            variable = new Variable(varsPart);
            variable.Type = eDBType.INT;
            yield return new FormVariable(variable, "StepNumber");
            variable = new Variable(varsPart);
            variable.Type = eDBType.LONGVARCHAR;
            // WizardData is typed as LONGVARCHAR rather than a bounded character type, so the text
            // it holds has no fixed length limit from this definition.
            yield return new FormVariable(variable, "WizardData");
            variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            // This internal id differs from its generated name. Its VariableDef template is
            // IsValid_{InternalName}, not IsValidWizard_{InternalName}.
            yield return new FormVariable(variable, "IsValidWizard");
            variable = new Variable(varsPart);
            // This SDT comes from the SDT member resolved against the designer part's model, not
            // from a lookup by name. The as-cast yields null when the returned object is not a
            // Jalnora.Genexus.Common.Objects.SDT, and that null is passed to DefineVariableOnSDT
            // unchanged.
            Jalnora.Genexus.Common.Objects.SDT wizardSdt = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            CommonHelpers.DefineVariableOnSDT(variable, wizardSdt);
            yield return new FormVariable(variable, "WizardSDT");
            variable = new Variable(varsPart);
            // The steps list is bound by name to the SELDAZOWizardSteps SDT in the model. Both
            // Steps and Step depend on it, so renaming that SDT breaks both variables.
            stepsSdt = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
            CommonHelpers.DefineVariableOnSDT(variable, stepsSdt);
            yield return new FormVariable(variable, "Steps");
            variable = new Variable(varsPart);
            // Step is typed on the SELDAZOWizardStepsItem level of the steps SDT, so it holds one
            // item of the Steps collection rather than the whole list.
            CommonHelpers.DefineVariableOnSDTLevel(variable, stepsSdt, "SELDAZOWizardStepsItem");
            yield return new FormVariable(variable, "Step");
            // When ShouldContainConditionalStep returns false, enumeration ends here and the
            // caller sees eight variables. Otherwise the three below follow, for eleven in total.
            // These are the only VariableDef ids that depend on a condition.
            if (!ShouldContainConditionalStep())
            {
                yield break;
            }
            // IncreaseStep and IsWizardStepAvailable are Boolean flags. AuxIndex is an INT, like
            // WizardStep and StepNumber.
            variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IncreaseStep");
            variable = new Variable(varsPart);
            variable.Type = eDBType.Boolean;
            yield return new FormVariable(variable, "IsWizardStepAvailable");
            variable = new Variable(varsPart);
            variable.Type = eDBType.INT;
            // AuxIndex is another internal id that differs from its template. Its generated name
            // follows Index_{InternalName}, so for an internal name of Main it would be
            // Index_Main.
            yield return new FormVariable(variable, "AuxIndex");
        }

        // The result is true only when the fragment is a MethodCode whose Name equals the
        // attribute's InternalId under the default ordinal, case-sensitive string comparison. A
        // null fragment fails the is test and returns false. For example, with the DoNext
        // MethodDef, a MethodCode named "DoNext" matches, while "donext" or a non-method fragment
        // does not. The as-cast after the is test cannot yield null here.
        private static bool IsMethodCodeOf(CodeFragment m, Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return m is MethodCode && (m as MethodCode).Name == method.InternalId;
        }
    }
}
