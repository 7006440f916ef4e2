/*
 * Declares through attributes the controls, variables and methods that a wizard node adds to a
 * generated web form, and builds the typed form variables behind the declared variable keys.
 * GetFormVariables is a lazy iterator. It yields scalar variables first, then three variables
 * typed on structured data types looked up in the form designer part's model, and then three more
 * only when ShouldContainConditionalStep returns true. Across both branches, the string keys it
 * yields match the first argument of the eleven VariableDef attributes on the class, one for one.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.FormDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Utils.FormDefinitionEvaluator;
using Artech.Genexus.Common.Nodes;
using Artech.Common.Framework.Services;
using Artech.GXplorer.Common;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Wizard;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef entry below pairs a key with a name pattern.
    // Every control and variable pattern, and most method patterns, contains {InternalName}, so
    // each generated name carries the node's internal name. GlobalWizardNext and
    // U_GlobalWizardNext use fixed names instead. Every USER_GENERATION method pattern starts with
    // U_, and ConfirmNo is the only entry that passes an extra false argument.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableMainWizard", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "TableMainWizard_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Description", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.VISIBLE, "Description_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("WizardStepComponent", ControlType_Enum.APIOBJECT, ControlVisibilityType_Enum.VISIBLE, "StepComponent_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Previous", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.VISIBLE, "Previous_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Next", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.VISIBLE, "Next_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Finish", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.VISIBLE, "Finish_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Cancel", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.VISIBLE, "Cancel_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("K2BWizardStepsUC", ControlType_Enum.DYNAMICVAR, ControlVisibilityType_Enum.VISIBLE, "K2BWizardStepsUC_{InternalName}", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Step", VariableVisibilityType_Enum.VISIBLE, "Step_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardStep", VariableVisibilityType_Enum.VISIBLE, "WizardStep_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepNumber", VariableVisibilityType_Enum.VISIBLE, "StepNumber_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.VISIBLE, "IsWizardStepAvailable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", VariableVisibilityType_Enum.VISIBLE, "WizardData_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Steps", VariableVisibilityType_Enum.VISIBLE, "Steps_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsFinish", VariableVisibilityType_Enum.VISIBLE, "IsFinish_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsValidWizard", VariableVisibilityType_Enum.VISIBLE, "IsValid_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AuxIndex", VariableVisibilityType_Enum.VISIBLE, "Index_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardSDT", VariableVisibilityType_Enum.VISIBLE, "WizardSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IncreaseStep", VariableVisibilityType_Enum.VISIBLE, "IncreaseStep_{InternalName}", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GoToStep", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.WEB, "'GoToStep({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DoNext", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.WEB, "'DoNext({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DoPrevious", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.WEB, "'DoPrevious({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserLoadStep", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.USER_GENERATION, "'U_LoadStep({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserBeforeCompleteWizard", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.USER_GENERATION, "'U_BeforeComplete({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserAfterCompleteSub", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.USER_GENERATION, "'U_AfterComplete({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadConditionalStepControler", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.WEB, "'LoadConditionalStepController({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("InitializeWizardSDT", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.USER_GENERATION, "'U_InitializeWizardSDT({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadStep", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.WEB, "'LoadStep({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Next", MethodType_Enum.WEB_GLOBAL, MethodVisibilityType_Enum.WEB, "'Next({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Previous", MethodType_Enum.WEB_GLOBAL, MethodVisibilityType_Enum.WEB, "'Previous({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Cancel", MethodType_Enum.WEB_GLOBAL, MethodVisibilityType_Enum.WEB, "'Cancel({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Finish", MethodType_Enum.WEB_GLOBAL, MethodVisibilityType_Enum.WEB, "'Finish({InternalName})'")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("FinishSub", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.WEB, "'FinishSub({InternalName})'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.USER_GENERATION, "'U_ConfirmNo({InternalName})'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardNext", MethodType_Enum.WEB_GLOBAL, MethodVisibilityType_Enum.WEB, "GlobalEvents.K2B_WizardNext")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("U_GlobalWizardNext", MethodType_Enum.USER_VISIBLE, MethodVisibilityType_Enum.USER_GENERATION, "'U_WizardNext'")]

    public partial class WizardMainNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Because this is an iterator, nothing below runs until the caller enumerates. The model
		// lookups further down happen only if enumeration gets that far, and enumerating again
		// builds new Variable objects each time.
		public IEnumerable<FormVariable> GetFormVariables(FormDefinitionEvaluatorPart varPart)
		{
			// One local is reassigned and yielded in turn. Each yield hands out a newly created
			// FormVariable, so reusing the local does not alias earlier results.
			FormVariable variable;
			// Scalar variables set only their eDBType in the initializer. The second argument is
			// the attribute key, not the generated control name.
			variable = new FormVariable(new Variable(varPart) { Type = eDBType.BOOLEAN, }, "IsFinish");
			yield return variable;
			variable = new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, }, "WizardStep");
			yield return variable;
			variable = new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, }, "StepNumber");
			yield return variable;
			variable = new FormVariable(new Variable(varPart) { Type = eDBType.CHARACTER, }, "WizardData");
			yield return variable;
			// The key and the generated name can differ: IsValidWizard here corresponds to the
			// IsValid_{InternalName} pattern in its VariableDef.
			variable = new FormVariable(new Variable(varPart) { Type = eDBType.BOOLEAN, }, "IsValidWizard");
			yield return variable;

			// WizardSDT is typed on the object that SDT.GetKBObject returns for the designer
			// model. The `as` cast yields null instead of throwing when that object is not an SDT.
			Variable wizardSDTVariable = new Variable(varPart);
			SDT wizardSDT = SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDTOrBC(wizardSDTVariable, wizardSDT);
			variable = new FormVariable(wizardSDTVariable, "WizardSDT");
			yield return variable;

			Variable stepsVariable = new Variable(varPart);
			// The sdt found here under the qualified name K2BWizardSteps types both Steps and, one
			// level down, Step, so both variables depend on this single lookup.
			SDT sdt = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
			CommonHelpers.DefineVariableOnSDTOrBC(stepsVariable, sdt);
			variable = new FormVariable(stepsVariable, "Steps");
			yield return variable;

			Variable stepVariable = new Variable(varPart);
			// Step is typed on the K2BWizardStepsItem level of the same structure rather than on
			// the whole SDT, so it takes the item type of the collection that Steps uses.
			CommonHelpers.DefineVariableOnSDTOrBCLevel(stepVariable, sdt, "K2BWizardStepsItem");
			variable = new FormVariable(stepVariable, "Step");
			yield return variable;

			// yield break ends the sequence here. Without conditional steps the caller sees eight
			// variables; with them it sees eleven, the last three being IncreaseStep,
			// IsWizardStepAvailable and AuxIndex.
			if (!ShouldContainConditionalStep())
				yield break;

			variable = new FormVariable(new Variable(varPart) { Type = eDBType.BOOLEAN, }, "IncreaseStep");
			yield return variable;
			variable = new FormVariable(new Variable(varPart) { Type = eDBType.BOOLEAN, }, "IsWizardStepAvailable");
			yield return variable;
			// AuxIndex is yielded under the key AuxIndex, but its VariableDef pattern names the
			// generated variable Index_{InternalName}.
			variable = new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, }, "AuxIndex");
			yield return variable;
		}

	}
}
