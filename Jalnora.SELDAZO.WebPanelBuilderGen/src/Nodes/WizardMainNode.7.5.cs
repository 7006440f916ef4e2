/*
 * Describes, through attributes, the controls, variables and events that a wizard node adds to a
 * generated web panel; each generated name comes from a template that embeds {InternalName}, so
 * several wizards can coexist on one panel. IsDynamicMethod filters which declared methods are
 * emitted, using the user code parsed from FormDesignerPart. GetVariables lazily yields the typed
 * form variables behind the VariableDef entries, building the SDT-based ones from objects looked
 * up in FormDesignerPart.Model and adding the conditional-step helpers only when
 * ShouldContainConditionalStep allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Constants Definition
	//Controls.
	[ControlDefAttribute("Next", ControlType_Enum.Block, ControlVisibilityType_Enum.Internal, "Next_{InternalName}", true)]
	[ControlDefAttribute("Previous", ControlType_Enum.Block, ControlVisibilityType_Enum.Internal, "Previous_{InternalName}", true)]
	[ControlDefAttribute("Finish", ControlType_Enum.Block, ControlVisibilityType_Enum.Internal, "Finish_{InternalName}", true)]
	[ControlDefAttribute("Cancel", ControlType_Enum.Block, ControlVisibilityType_Enum.Internal, "Cancel_{InternalName}", true)]
	[ControlDefAttribute("K2BWizardStepsUC", ControlType_Enum.Block, ControlVisibilityType_Enum.Internal, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDefAttribute("WizardStepComponent", ControlType_Enum.Block, ControlVisibilityType_Enum.Internal, "StepComponent_{InternalName}", true)]
	[ControlDefAttribute("Description", ControlType_Enum.Block, ControlVisibilityType_Enum.Internal, "Description_{InternalName}", true)]
    [ControlDefAttribute("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "TableMainWizard_{InternalName}", true)]
    [ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "ResponsiveTable_MainAttributes_{InternalName}", true)]

    #endregion

    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
		InternalNameVisible = false, InternalNameDescription = "Wizard")]
	//Variables
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}", true)]
	
	//Methods
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Block, MethodVisibilityType_Enum.Internal, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Block, MethodVisibilityType_Enum.Internal, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Block, MethodVisibilityType_Enum.Internal, "'Next({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Block, MethodVisibilityType_Enum.Internal, "'Cancel({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'GoToStep({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'FinishSub({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Block, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region IDynamicMethodsGenerator Interface Implementation
		// Decides per declared method whether it is generated: every method other than
		// InitializeWizardSDT is always generated, while InitializeWizardSDT depends on the user
		// having written it.
		public bool IsDynamicMethod(MethodDefAttribute method)
		{
            // The || short-circuits, so the user code is parsed only for InitializeWizardSDT; for
            // example "Next" returns true at once, and InitializeWizardSDT returns true only if a
            // MethodCode fragment named exactly "InitializeWizardSDT" exists.
            return (method.InternalId != "InitializeWizardSDT") || FormDesignerPart.UserCode.Parse().Fragments.Any(m => m is MethodCode && (m as MethodCode).Name == method.InternalId);
		}
		#endregion

		#region IVariablesGenerator Interface Implementation
		// Iterator method: nothing runs until the caller enumerates, and each step builds one
		// Variable, sets its type and pairs it with the internal id of a matching VariableDef
		// above; the SDT lookups therefore happen only when enumeration reaches them.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
            // Each entry gets a new Variable bound to varPart instead of retyping the previous
            // instance.
            Variable variable = new Variable(varPart);
            variable.Type = eDBType.BOOLEAN;
            yield return new FormVariable(variable, "IsFinish");

            variable = new Variable(varPart);
            variable.Type = eDBType.NUMERIC;
            // WizardStep and StepNumber are both numeric, both holding positions within the
            // wizard.
            yield return new FormVariable(variable, "WizardStep");

            variable = new Variable(varPart);
            variable.Type = eDBType.NUMERIC;
            yield return new FormVariable(variable, "StepNumber");

            #region Wizard Data Structure
            variable = new Variable(varPart);
            variable.Type = eDBType.LONGVARCHAR;
            // WizardData is stored as long text rather than as a structured type.
            yield return new FormVariable(variable, "WizardData");
            #endregion

            //system variables
            variable = new Variable(varPart);
            variable.Type = eDBType.BOOLEAN;
            // IsValidWizard is a plain boolean flag, typed like IsFinish.
            yield return new FormVariable(variable, "IsValidWizard");

            variable = new Variable(varPart);
            // The KB object is cast with "as", so anything that is not this SDT type reaches
            // DefineVariableOnSDTOrBC as null rather than raising an exception here.
            Jalnora.Genexus.Common.Objects.SDT wizardSdt = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            CommonHelpers.DefineVariableOnSDTOrBC(variable, wizardSdt);
            yield return new FormVariable(variable, "WizardSDT");

            variable = new Variable(varPart);
            // The steps collection type is resolved by its qualified name K2BWizardSteps in the
            // same model as WizardSDT.
            Jalnora.Genexus.Common.Objects.SDT steps_SDT = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
            CommonHelpers.DefineVariableOnSDTOrBC(variable, steps_SDT);
            yield return new FormVariable(variable, "Steps");

            variable = new Variable(varPart);
            // Step reuses steps_SDT from the previous lookup but is typed on its
            // K2BWizardStepsItem level, so it holds the item structure of the Steps SDT.
            CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, steps_SDT, "K2BWizardStepsItem");
            yield return new FormVariable(variable, "Step");

            // Without conditional steps the enumeration stops after Step with eight variables
            // (IsFinish, WizardStep, StepNumber, WizardData, IsValidWizard, WizardSDT, Steps,
            // Step); with them it yields eleven.
            if (ShouldContainConditionalStep())
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.BOOLEAN;
                // IncreaseStep is a boolean flag, typed the same way as IsWizardStepAvailable
                // below.
                yield return new FormVariable(variable, "IncreaseStep");

                variable = new Variable(varPart);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "IsWizardStepAvailable");

                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                // AuxIndex is numeric, unlike the two boolean helpers before it; it is the last
                // variable yielded, and only on the conditional-step path.
                yield return new FormVariable(variable, "AuxIndex");
            }
		}
		#endregion
    }

}
