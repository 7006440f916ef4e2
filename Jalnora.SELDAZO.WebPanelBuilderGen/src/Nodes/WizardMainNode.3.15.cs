/*
 * Supplies the web-form variables that a wizard node contributes to a generated panel, and a
 * matcher for finding a generated method's code fragment. GetSessionVariables is a lazy iterator
 * that builds each variable on the same variables part. It types each one either with a fixed
 * database type or by binding it to a structured data type resolved from the model, then pairs it
 * with a logical name. A further group of variables is added only when
 * ShouldContainConditionalStep returns true.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Core.UI.Forms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Artech.Common.Helpers.Errors;
using Artech.Common.Framework.Options;
using Artech.Core.UI.Framework.ToolWindows;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Services;
using Artech.Genexus.Common.Layout.Forms;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The logical names that GetSessionVariables yields, such as "WizardStep", "Steps" or
    // "AuxIndex", are the first arguments of the VariableDef attributes listed here. The third
    // argument of each attribute is a name template containing {InternalName}, so a logical name
    // and its generated form name stay linked through this table.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Wizard", InternalNameVisible = false)]    
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click")]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click")]
    [ControlDef("Icon", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Icon_{InternalName}")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}")]
    [ControlDef("CollapsibleImage", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}")]
    [ControlDef("TitleCell", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}")]
    [ControlDef("TitleContainerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Previous_{InternalName}")]
    [ControlDef("Finish", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Finish_{InternalName}")]
    [ControlDef("WizardStepComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}")]
    [ControlDef("Description", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Description_{InternalName}")]
    [ControlDef("Cancel", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Next_{InternalName}")]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode",ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}")]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}")]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}")]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}")]
    [ControlDef("TitleTextblock", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}")]
    [VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}")]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BWizardStepsUC_{InternalName}")]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_LoadStep({InternalName})'")]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext")]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'")]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_WizardNext'")]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_AfterComplete({InternalName})'")]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'")]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_BeforeComplete({InternalName})'")]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'")]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_InitializeWizardSDT({InternalName})'")]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'")]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'")]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'")]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Because this is an iterator, nothing runs until the caller enumerates, and the model
        // lookups for the two structured types happen only when enumeration reaches them. The
        // order is fixed: eight variables always come first, from IsFinish through Step.
        // IncreaseStep, IsWizardStepAvailable and AuxIndex follow only for conditional steps, so a
        // caller receives either 8 or 11 entries.
        public IEnumerable<FormVariable> GetSessionVariables(string varsPart)
        {
            Variable variable = new Variable(varsPart);
            variable.Type = (eDBType)15;
            yield return new FormVariable(variable, "IsFinish");

            // A fresh Variable is created before every yield because the previous instance has
            // already been handed to the caller, and changing its Type would alter what the caller
            // holds.
            variable = new Variable(varsPart);
            variable.Type = (eDBType)4;
            yield return new FormVariable(variable, "WizardStep");

            variable = new Variable(varsPart);
            variable.Type = (eDBType)4;
            yield return new FormVariable(variable, "StepNumber");

            variable = new Variable(varsPart);
            variable.Type = (eDBType)5;
            yield return new FormVariable(variable, "WizardData");

            variable = new Variable(varsPart);
            variable.Type = (eDBType)15;
            yield return new FormVariable(variable, "IsValidWizard");

            variable = new Variable(varsPart);
            // The node's own SDT property is resolved against the model of the form designer part.
            // The `as` cast produces null when the resolved object is not an SDT, and that value
            // is passed straight to DefineVariableOnSDT.
            SDT wizardSdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
            CommonHelpers.DefineVariableOnSDT(variable, wizardSdt);
            yield return new FormVariable(variable, "WizardSDT");

            variable = new Variable(varsPart);
            // Unlike WizardSDT, this type is fetched by a fixed qualified name and does not depend
            // on the node's settings. The same stepsSdt is reused for Step below, so Steps and
            // Step always refer to one type definition.
            SDT stepsSdt = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
            CommonHelpers.DefineVariableOnSDT(variable, stepsSdt);
            yield return new FormVariable(variable, "Steps");

            variable = new Variable(varsPart);
            // Step is typed on the level named "K2BWizardStepsItem" inside the same SDT rather
            // than on the whole type, which keeps its structure tied to the items of Steps.
            CommonHelpers.DefineVariableOnSDTLevel(variable, stepsSdt, "K2BWizardStepsItem");
            yield return new FormVariable(variable, "Step");

            // The yield break ends enumeration at this point. With no conditional step, a foreach
            // over the result stops after Step, having seen eight variables.
            if (!ShouldContainConditionalStep())
            {
                yield break;
            }

            // The three variables from here on are declared only for wizards that contain
            // conditional steps; a wizard without them never gets these form variables.
            variable = new Variable(varsPart);
            variable.Type = (eDBType)15;
            yield return new FormVariable(variable, "IncreaseStep");

            variable = new Variable(varsPart);
            variable.Type = (eDBType)15;
            yield return new FormVariable(variable, "IsWizardStepAvailable");

            variable = new Variable(varsPart);
            variable.Type = (eDBType)4;
            yield return new FormVariable(variable, "AuxIndex");
        }

        // Builds a predicate suited to lookups such as List.Find over code fragments. The `is
        // MethodCode` test runs first, so a fragment of any other kind is rejected before the
        // cast, and the `as` cast is never null when Name is read. The lambda captures the
        // attribute, so method.InternalId is read on every call and compared with the fragment's
        // Name using exact string equality.
        private static Predicate<CodeFragment> MethodCodeMatches(MethodDefAttribute method)
        {
            return m => m is MethodCode && (m as MethodCode).Name == method.InternalId;
        }
    }
}
