/*
 * Generates source text for a wizard node. The attributes bind logical keys to name templates for
 * generated variables, controls and subroutines. AppendStartCode emits the start sequence: it sets
 * the current step to 1, builds the steps collection, runs the wizard data initializer and then
 * loads the first step. The step-loading call depends on ShouldContainConditionalStep, which
 * checks whether any child step is conditional. GetVariables adds the card attribute variables to
 * the form. It also adds some helper SDT variables, once per node, when any card attribute comes
 * from a structure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Keys passed to GetVariableName, GetControlName and GetDynamicMethodName below, such as
    // Steps, Step, WizardStep, IncreaseStep, K2BWizardStepsUC, LoadStep and
    // LoadConditionalStepControler, match keys declared in these attributes, so renaming a key
    // here requires renaming it at those calls.
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons),
InternalNameVisible = false,
InternalNameDescription = "Wizard")]
    [MethodDef("DoPrevious", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "K2BWizardStepsUC_{InternalName}", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
    [ControlDef("Description", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "Description_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "Next_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "Finish_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Public, "Previous_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        /// <summary>
        /// True only when a WizardStepsNode child exists and at least one of its WizardStepNode
        /// children has IsConditional set; a missing steps node or a wizard with no conditional
        /// steps gives false.
        /// </summary>
        public bool ShouldContainConditionalStep()
        {
            if (GetChildByType<WizardStepsNode>() != null)
                return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.IsConditional);

            return false;
        }

        /// <summary>
        /// Iterator method, so nothing runs and no variable is added to varsPart until the result
        /// is enumerated. A null result from GetExplicitCardAttributes yields no variables. For
        /// card attributes A (simple), B and C (both from structures), it yields A, then GX_IsFirst
        /// and gx_oidx once when B is reached, and nothing for C; B and C themselves are not
        /// yielded.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            Dictionary<Guid, FormVariable> explicitCardAttributes = GetExplicitCardAttributes();

            if (explicitCardAttributes != null)
            {
                int index = 0;
                bool structureAdded = false;

                // Works on an array snapshot of the dictionary entries, in the dictionary's
                // enumeration order.
                KeyValuePair<Guid, FormVariable>[] cardVariables = explicitCardAttributes.ToArray();
                int cardVariablesLength = cardVariables.Length;

                for (index = 0; index < cardVariablesLength; index++)
                {
                    KeyValuePair<Guid, FormVariable> kvp = cardVariables[index];
                    // A result of Guid.Empty marks an attribute that does not belong to a
                    // structure.
                    Guid structureGuid = VariablesCodeGenerator.GetStructureGuidIfVariableIsFromStructure(kvp.Value.AttributeOrVariable);

                    if (structureGuid == Guid.Empty)
                    {
                        //Si hay referencias a atributos simples (en vez de estructuras), generar la variable local.
                        yield return cardVariables[index].Value;
                    }
                    else
                    {
                        //Si existe referencia a algun atributo de la estructura, generar la variable local isSBFirstTime.
                        if (!structureAdded)
                        {
                            // The flag makes the helper variables be created only for the first
                            // structure attribute, so several structure attributes never add
                            // duplicates.
                            structureAdded = true;
                            yield return new FormPlatformDependantVariable(varsPart.AddSdtVariable("GX_IsFirst", Guid.NewGuid(), Guid.Empty, true), false, true);
                            yield return new FormPlatformDependantVariable(varsPart.AddSdtVariable("gx_oidx", Guid.NewGuid(), null, true), false, true);
                            // This third variable is added to the variables part but, unlike the
                            // two above, is not yielded as a form variable.
                            varsPart.AddSdtVariable("GX_isMetaUserCallable", Guid.NewGuid(), Guid.Empty, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits the call that loads the current step. With conditional steps, it first assigns the
        /// IncreaseStep variable from the bool, which string.Format renders as True or False, and
        /// then calls the conditional controller subroutine. Otherwise it calls LoadStep directly
        /// and the flag is ignored.
        /// </summary>
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (ShouldContainConditionalStep())
            {
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableName("IncreaseStep"), increaseStep));
                sb.AppendLine(" Do " + GetDynamicMethodName("LoadConditionalStepControler"));
            }
            else
            {
                sb.AppendLine("Do " + GetDynamicMethodName("LoadStep"));
            }
        }

        /// <summary>
        /// Start code must end with the step-loading call, after WizardStep is 1 and both
        /// initialization subroutines have run. Passing true gives the conditional controller the
        /// same IncreaseStep value on start as a forward move would.
        /// </summary>
        public void AppendStartCode(StringBuilder sb)
        {
            WizardCodeHelper.AppendStartCode(sb, this, KBObject);
            sb.AppendLine(string.Format("&{0} = 1", GetVariableName("WizardStep")));
            sb.AppendLine(GetControlName("K2BWizardStepsUC") + ".WizardCompleted = False");
            sb.AppendLine("Do " + GetDynamicMethodName("InitializeStepsControl"));
            sb.AppendLine("Do " + GetDynamicMethodName("InitializeWizardSDT"));
            LoadStepMethodToCall(sb, true);
        }

        /// <summary>
        /// Emitted as the body of the InitializeStepsControl subroutine called from
        /// AppendStartCode. It rebuilds the Steps collection with one entry per WizardStepNode, in
        /// child order. Each StepName is inserted into the expression exactly as stored, without
        /// added quotes.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("InitializeStepsControl")]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();

            string stepsVar = (string)GetVariableName("Steps");
            string stepVar = (string)GetVariableName("Step");

            sb.AppendLine(string.Format("&{0} = new()", stepsVar));

            // For steps A and B plus an after-complete panel step, the numbers emitted are 1, 2
            // and 3.
            int stepNumber = 1; // Step numbers are 1 based.

            WizardStepsNode wizardStepsNode = GetChildByType<WizardStepsNode>();
            // Without a WizardStepsNode only the empty collection is created, and the
            // after-complete step below is skipped as well.
            if (wizardStepsNode != null)
            {
                foreach (WizardStepNode child in wizardStepsNode.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine(string.Format("&{0} = new()", stepVar));
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVar, stepNumber));
                    sb.AppendLine(string.Format("&{0}.StepName = {1}", stepVar, child.StepName));
                    sb.AppendLine(string.Format("&{0}.Available = True", stepVar));
                    sb.AppendLine(string.Format("&{0}.Add(&{1})", stepsVar, stepVar));
                    stepNumber++;
                }

                // The extra final step is added only when AfterCompletePanelAsNewStep is set, the
                // panel reference is not null and it resolves in the model to a WebPanel. It
                // reuses the next step number and takes its name from AfterCompletePanelTitle.
                if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetObject(KBObject.Model) as WebPanel != null)
                {
                    sb.AppendLine(string.Format("&{0} = new()", stepVar));
                    sb.AppendLine(string.Format("&{0}.StepNumber = {1}", stepVar, stepNumber));
                    sb.AppendLine(string.Format("&{0}.StepName = {1}", stepVar, this.AfterCompletePanelTitle));
                    sb.AppendLine(string.Format("&{0}.Available = True", stepVar));
                    sb.AppendLine(string.Format("&{0}.Add(&{1})", stepsVar, stepVar));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The generated subroutine holds only two comment lines and acts as an empty place where
        /// the user can fill the WizardSDT variable. AppendStartCode calls it after the steps
        /// control is set up and before the first step is loaded.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("InitializeWizardSDT")]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// This method is executed before the first step is created.");
            sb.AppendLine(string.Format("// In this method &{0} can be initialized to pre load Wizard Data.", GetVariableName("WizardSDT")));

            return sb.ToString();
        }
    }
}
