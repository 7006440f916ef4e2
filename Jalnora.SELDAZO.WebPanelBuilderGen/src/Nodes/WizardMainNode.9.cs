/*
 * Declares, through attributes, the variables, controls and routines that a wizard node adds to a
 * generated web panel, and builds the variable definitions in GetVariables. GetVariables is a lazy
 * iterator: it creates nothing until a caller enumerates it, and each enumeration builds new
 * Variable objects on the given part. Each variable is typed either with a plain database type or
 * from an SDT, then yielded with a logical name that matches a VariableDef attribute. WizardSDT
 * takes its type from the node's own SDT setting, while Steps and Step use a fixed steps SDT.
 * Three extra variables are produced only when the node needs conditional steps.
 */
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef is the logical name that GetVariables yields; the
	// last is a name pattern containing {InternalName}. The two do not always share a prefix:
	// IsValidWizard maps to "IsValid_" and AuxIndex maps to "Index_", so renaming one side needs a
	// matching check on the other.
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}")]
	[NodeDefinition("WizardMain", false,"Wizard_main", InternalNameVisible=false, InternalNameDescription="Wizard")]
	[ControlDef("Description", ControlType_Enum.LinkButton, ControlVisibilityType_Enum.Internal, "Description_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Panel, ControlVisibilityType_Enum.Internal, "ResponsiveTable_MainAttributes_{InternalName}")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.LinkButton, ControlVisibilityType_Enum.Internal, "Cancel_{InternalName}")]
	[ControlDef("Next", ControlType_Enum.LinkButton, ControlVisibilityType_Enum.Internal, "Next_{InternalName}")]
	[ControlDef("Finish", ControlType_Enum.LinkButton, ControlVisibilityType_Enum.Internal, "Finish_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.LinkButton, ControlVisibilityType_Enum.Internal, "StepComponent_{InternalName}")]
	[ControlDef("Previous", ControlType_Enum.LinkButton, ControlVisibilityType_Enum.Internal, "Previous_{InternalName}")]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.LinkButton, ControlVisibilityType_Enum.Internal, "SELDAZOWizardStepsUC_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}")]
	[ControlDef("TableMainWizard", ControlType_Enum.Panel, ControlVisibilityType_Enum.Internal, "TableMainWizard_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}")]
	[MethodDef("GoToStep", MethodType_Enum.Internal, MethodVisibilityType_Enum.Optional, "'GoToStep({InternalName})'")]
	[MethodDef("LoadStep", MethodType_Enum.Internal, MethodVisibilityType_Enum.Optional, "'LoadStep({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Internal, MethodVisibilityType_Enum.Optional, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Optional, "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDef("DoPrevious", MethodType_Enum.Internal, MethodVisibilityType_Enum.Optional, "'DoPrevious({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.Internal, MethodVisibilityType_Enum.Optional, "'DoNext({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Optional, "'Previous({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Optional, "'Next({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Optional, "'Cancel({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Optional, "'Finish({InternalName})'")]
	[MethodDef("FinishSub", MethodType_Enum.Internal, MethodVisibilityType_Enum.Optional, "'FinishSub({InternalName})'")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Internal, MethodVisibilityType_Enum.UserMethod, "'U_AfterComplete({InternalName})'")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Internal, MethodVisibilityType_Enum.UserMethod, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.Internal, MethodVisibilityType_Enum.UserMethod, "'U_LoadStep({InternalName})'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.UserMethod, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Internal, MethodVisibilityType_Enum.UserMethod, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Internal, MethodVisibilityType_Enum.UserMethod, "'U_WizardNext'")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IDynamicMethodsGenerator, INodeIsVisibleProperty, IMethodsGenerator, ICardComponent
	{
		// Yields eight variables in a fixed order, or eleven when ShouldContainConditionalStep is
		// true. Eleven is one for every VariableDef declared on the class, so adding a VariableDef
		// without a matching yield here leaves that name without a definition.
		public IEnumerable<FormVariable> GetVariables(KBObjectPart varPart)
		{
			WizardMainNode wizard = this;

			// Each variable is created against varPart, the part passed in by the caller, so all
			// of them belong to that part.
			Variable varIsFinish = new Variable(varPart);
			varIsFinish.Type = eDBType.Boolean;
			yield return new FormVariable(varIsFinish, "IsFinish");

			Variable varWizardStep = new Variable(varPart);
			varWizardStep.Type = eDBType.VARCHAR;
			yield return new FormVariable(varWizardStep, "WizardStep");

			// StepNumber is declared as VARCHAR rather than a numeric type.
			Variable varStepNumber = new Variable(varPart);
			varStepNumber.Type = eDBType.VARCHAR;
			yield return new FormVariable(varStepNumber, "StepNumber");

			// LONGVARCHAR is used for WizardData, while the other text variables here are VARCHAR;
			// no length is set in this method.
			Variable varWizardData = new Variable(varPart);
			varWizardData.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(varWizardData, "WizardData");

			// Yielded under "IsValidWizard", which the attributes map to the "IsValid_" pattern
			// rather than a name with the same prefix.
			Variable varIsValid = new Variable(varPart);
			varIsValid.Type = eDBType.Boolean;
			yield return new FormVariable(varIsValid, "IsValidWizard");

			// The SDT is resolved against the model of FormDesignerPart, so WizardSDT follows
			// whichever SDT is set on this node.
			Variable varWizardSDT = new Variable(varPart);
			SDT nodeSDT = wizard.SDT.GetKBObject(wizard.FormDesignerPart.Model) as SDT;
			// The helper applies the SDT's type to the variable, in place of a plain eDBType as
			// used above.
			VariableDefinitionHelper.DefineVariableOnSDTOrBC(varWizardSDT, nodeSDT);
			yield return new FormVariable(varWizardSDT, "WizardSDT");

			Variable varSteps = new Variable(varPart);
			// Steps is always based on the SDT named "SELDAZOWizardSteps", whatever SDT the node
			// uses. Step, below, reuses this same lookup, so both depend on that SDT existing in
			// the model.
			SDT wizardSDT = SDT.Get(wizard.FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
			// Steps is typed as the whole steps SDT, which makes it the collection that Step items
			// belong to.
			VariableDefinitionHelper.DefineVariableOnSDTOrBC(varSteps, wizardSDT);
			yield return new FormVariable(varSteps, "Steps");

			Variable varStep = new Variable(varPart);
			// Step is typed on the "SELDAZOWizardStepsItem" level of the steps SDT, so it holds a
			// single element of Steps. Renaming that level in the SDT breaks this lookup.
			VariableDefinitionHelper.DefineVariableOnSDTOrBCLevel(varStep, wizardSDT, "SELDAZOWizardStepsItem");
			yield return new FormVariable(varStep, "Step");

			// IncreaseStep, IsWizardStepAvailable and AuxIndex are yielded only inside this block.
			// When the check is false, a panel without conditional steps gets none of the three,
			// even though their VariableDef attributes remain on the class.
			if (wizard.ShouldContainConditionalStep())
			{
				Variable varIncreaseStep = new Variable(varPart);
				varIncreaseStep.Type = eDBType.Boolean;
				yield return new FormVariable(varIncreaseStep, "IncreaseStep");

				Variable varIsWizardStepAvailable = new Variable(varPart);
				varIsWizardStepAvailable.Type = eDBType.Boolean;
				yield return new FormVariable(varIsWizardStepAvailable, "IsWizardStepAvailable");

				Variable auxIndex = new Variable(varPart);
				// AuxIndex is NUMERIC with no length or decimals set in this method. It is yielded
				// as "AuxIndex", which the attributes map to the "Index_" pattern.
				auxIndex.Type = eDBType.NUMERIC;
				yield return new FormVariable(auxIndex, "AuxIndex");
			}
		}
	}
}
