/*
 * Describes a wizard node for a web-panel designer. The class attributes declare the wizard's
 * controls, events, subroutines and variables, each pairing an id with a name template that
 * carries {InternalName}. GetVariables yields the matching form variables, including SDT-based
 * ones resolved from the model. GetMethods builds one code segment per declared
 * MethodDefAttribute, and GetDynamicMethods builds one fragment from the parsed dynamic code.
 * ShouldContainConditionalStep decides both the three extra step variables and the second
 * container name. The web-form generator and command members return fixed values or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // GetMethods reads the MethodDefAttribute entries here by reflection, so adding or removing
    // one changes the generated methods. The eleven VariableDef ids match, one for one, the names
    // given to FormVariable in GetVariables, so a variable added there needs a matching entry
    // here.
    [NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Wizard")]
    [ControlDefAttribute("Finish", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "Finish_{InternalName}", true)]
    [ControlDefAttribute("Cancel", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "Cancel_{InternalName}", true)]
    [ControlDefAttribute("WizardStepComponent", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "StepComponent_{InternalName}", true)]
    [ControlDefAttribute("K2BWizardStepsUC", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDefAttribute("Next", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "Next_{InternalName}", true)]
    [ControlDefAttribute("Description", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "Description_{InternalName}", true)]
    [ControlDefAttribute("Previous", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "Previous_{InternalName}", true)]
    [ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDefAttribute("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "TableMainWizard_{InternalName}", true)]
    [MethodDefAttribute("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Cancel({InternalName})'", true)]
    [MethodDefAttribute("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Next({InternalName})'", true)]
    [MethodDefAttribute("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Previous({InternalName})'", true)]
    [MethodDefAttribute("FinishSub", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'FinishSub({InternalName})'", true)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDefAttribute("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Finish({InternalName})'", true)]
    [MethodDefAttribute("GoToStep", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'GoToStep({InternalName})'", true)]
    [MethodDefAttribute("DoNext", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'DoNext({InternalName})'", true)]
    [MethodDefAttribute("DoPrevious", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'DoPrevious({InternalName})'", true)]
    [MethodDefAttribute("LoadStep", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'LoadStep({InternalName})'", true)]
    [MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.User, MethodVisibilityType_Enum.Internal, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDefAttribute("UserLoadStep", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
    [MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
    [MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
    [VariableDefAttribute("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}", true)]
    [VariableDefAttribute("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}", true)]
    [VariableDefAttribute("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}", true)]
    [VariableDefAttribute("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}", true)]
    [VariableDefAttribute("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}", true)]
    [VariableDefAttribute("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}", true)]
    [VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}", true)]
    [VariableDefAttribute("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}", true)]
    [VariableDefAttribute("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}", true)]
    [VariableDefAttribute("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        #region ICardComponent Members

        // Always false, so this card never reports that it holds a tab control.
        public bool ContainTabControl
        {
            get
            {
                return false;
            }
        }
        #endregion

        // Always true; the node does not hide itself.
        public bool IsVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Auto-generated method that builds the auxiliary variables for the form
        /// </summary>
        /// <returns>The list of variables to be added to the form</returns>
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            // The model comes from the designer part and is used later to resolve both the wizard
            // SDT and the K2BWizardSteps SDT.
            KBObjectPart part = FormDesignerPart;
            KBModel model = part.Model;

            // Variables are yielded lazily in this order: IsFinish, WizardStep, StepNumber,
            // WizardData, IsValidWizard, WizardSDT, Steps, Step, then the optional three. Each one
            // wraps a fresh Variable created on the supplied varPart.
            FormVariable vIsFinish = new FormVariable(new Jalnora.Genexus.Common.Variable(varPart), "IsFinish");
            vIsFinish.Type = eDBType.BOOLEAN;
            yield return vIsFinish;

            FormVariable vWizardStep = new FormVariable(new Jalnora.Genexus.Common.Variable(varPart), "WizardStep");
            vWizardStep.Type = eDBType.NUMERIC;
            yield return vWizardStep;

            FormVariable vStepNumber = new FormVariable(new Jalnora.Genexus.Common.Variable(varPart), "StepNumber");
            vStepNumber.Type = eDBType.NUMERIC;
            yield return vStepNumber;

            FormVariable vWizardData = new FormVariable(new Jalnora.Genexus.Common.Variable(varPart), "WizardData");
            vWizardData.Type = eDBType.VARCHAR;
            yield return vWizardData;

            FormVariable vIsValidWizard = new FormVariable(new Jalnora.Genexus.Common.Variable(varPart), "IsValidWizard");
            vIsValidWizard.Type = eDBType.BOOLEAN;
            yield return vIsValidWizard;

            // The node's SDT property is cast to a KBObjectReference and resolved against the
            // model. The "as" cast yields null if the resolved object is not an SDT.
            SDT desObj = ((KBObjectReference)SDT).GetKBObject(model) as SDT;
            Jalnora.Genexus.Common.Variable wizardSdtVariable = new Jalnora.Genexus.Common.Variable(varPart);
            CommonHelpers.DefineVariableOnSDTOrBC(wizardSdtVariable, desObj);
            FormVariable vWizardSDT = new FormVariable(wizardSdtVariable, "WizardSDT");
            yield return vWizardSDT;

            // The steps SDT is looked up by its qualified name. It backs two variables: Steps,
            // typed on the whole SDT, and Step, typed on its K2BWizardStepsItem level.
            SDT K2BWizardSteps = Jalnora.Genexus.Common.Objects.SDT.Get(model, new QualifiedName("K2BWizardSteps"));
            Jalnora.Genexus.Common.Variable stepsVariable = new Jalnora.Genexus.Common.Variable(varPart);
            CommonHelpers.DefineVariableOnSDTOrBC(stepsVariable, K2BWizardSteps);
            FormVariable vSteps = new FormVariable(stepsVariable, "Steps");
            yield return vSteps;

            Jalnora.Genexus.Common.Variable stepVariable = new Jalnora.Genexus.Common.Variable(varPart);
            // This uses the level-specific helper, so Step holds one item of the steps collection
            // rather than the whole collection.
            CommonHelpers.DefineVariableOnSDTOrBCLevel(stepVariable, K2BWizardSteps, "K2BWizardStepsItem");
            FormVariable vStep = new FormVariable(stepVariable, "Step");
            yield return vStep;

            // These three variables are only yielded when the wizard has a conditional step, which
            // matches the second container name returned by GetTmpContainerNames under the same
            // check.
            if (ShouldContainConditionalStep())
            {
                FormVariable vIncreaseStep = new FormVariable(new Jalnora.Genexus.Common.Variable(varPart), "IncreaseStep");
                vIncreaseStep.Type = eDBType.BOOLEAN;
                yield return vIncreaseStep;

                FormVariable vIsWizardStepAvailable = new FormVariable(new Jalnora.Genexus.Common.Variable(varPart), "IsWizardStepAvailable");
                vIsWizardStepAvailable.Type = eDBType.BOOLEAN;
                yield return vIsWizardStepAvailable;

                FormVariable vAuxIndex = new FormVariable(new Jalnora.Genexus.Common.Variable(varPart), "AuxIndex");
                vAuxIndex.Type = eDBType.NUMERIC;
                yield return vAuxIndex;
            }

            yield break;
        }

        /// <summary>
        /// Auto-generated method that builds the form methods from the node's method definitions
        /// </summary>
        /// <returns>The list of code segments to be ran</returns>
        IEnumerable<MethodCode> IMethodsGenerator.GetMethods()
        {
            // Reflection with inherit set to true also returns MethodDefAttribute entries declared
            // on base classes. Since C# 5, each foreach iteration captures its own "method", so
            // each predicate compares against that attribute's InternalId.
            foreach (MethodDefAttribute method in GetType().GetCustomAttributes(typeof(MethodDefAttribute), true))
            {
                // The predicate selects code elements that are MethodCode and whose Name equals
                // the attribute id, so each declared method yields exactly one BuildMethod result.
                yield return this.BuildMethod(m => m is MethodCode && (m as MethodCode).Name == method.InternalId);
            }
            yield break;
        }

        /// <summary>
        /// Auto-generated method that builds the dynamic methods of the form
        /// </summary>
        /// <returns>The list of dynamic methods to be called at certain points of the form</returns>
        IEnumerable<CodeFragment> IDynamicMethodsGenerator.GetDynamicMethods()
        {
            // Exactly one fragment is produced, built from whatever ParseDynamicCode returns for
            // this node.
            yield return BuildMethod(this.ParseDynamicCode());

            yield break;
        }

        /// <summary>
        /// Indicates whether the node can be used in standalone mode
        /// </summary>
        public override bool HasStandaloneMode
        {
            // Always false, so the node is never offered in standalone mode.
            get { return false; }
        }

        public bool HasTableContainer()
        {
            // The wizard never reports a table container of its own.
            return false;
        }

        public string[] GetTmpContainerNames()
        {
            // Without a conditional step, only the shared responsive-table container name is
            // returned.
            string[] names = new string[]{ResponsiveTables.tmpUCContainerName};
            // A wizard with a conditional step keeps the default responsive-table container name
            // and adds the KPIs one as a second name, so callers then receive both.
            if (ShouldContainConditionalStep()) { 
                names = new string[]{ResponsiveTables.tmpUCContainerName, KPIs.tmpEnWizLK};
            }
            return names;
        }

        public string MobileLayoutAdjust(string mobileLayout)
        {
            // Returns the mobile layout unchanged; the wizard makes no mobile-specific adjustment.
            return mobileLayout;
        }

        public bool AddsControlsInGXW()
        {
            // Always false, so callers should not expect this node to add controls in GXW.
            return false;
        }

        #region IGetCommands Members

        Jalnora.SELDAZO.ObjectDesigner.Commands.EditorCommand[] Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands.GetCommands()
        {
            // The list stays empty, so the node exposes no editor commands. ToArray yields a
            // ShortcutKeyEditorCommand array, which is returned as an EditorCommand array through
            // array covariance.
            List<LanviRa.Commands.ShortcutKeyEditorCommand> list = new List<LanviRa.Commands.ShortcutKeyEditorCommand>();
            return list.ToArray();
        }
        #endregion

        #region IAbstractWebFormGenerator Members
        object IAbstractWebFormGenerator.Auxiliary
        {
            // No auxiliary object is supplied to the web-form generator.
            get { return null; }
        }

        bool AddWebFormControlDefinition(FormControl parentFormControl)
        {
            // Reports success without changing parentFormControl.
            return true;
        }

        string AddWebFormControlImplementation(FormControl parentFormControl)
        {
            // Always returns an empty string, so no regenerated layout text comes from this node.
            string sRegenerateLayout = string.Empty;
            return sRegenerateLayout;
        }

        // Applies no layout properties; parentFormControl is left as it is.
        void ApplyWebFormLayoutProperties(FormControl parentFormControl)
        {
        }

        // The explicit interface members forward to the private methods above. These are needed
        // because private methods cannot implicitly implement interface members, and keeping the
        // real logic in the private methods lets it be called without casting to the interface.
        bool IAbstractWebFormGenerator.AddWebFormControlDefinition(FormControl parentFormControl)
        {
            return this.AddWebFormControlDefinition(parentFormControl);
        }
        string IAbstractWebFormGenerator.AddWebFormControlImplementation(FormControl parentFormControl)
        {
            return this.AddWebFormControlImplementation(parentFormControl);
        }
        void IAbstractWebFormGenerator.ApplyWebFormLayoutProperties(FormControl parentFormControl)
        {
            this.ApplyWebFormLayoutProperties(parentFormControl);
        }
        #endregion
    }
}
