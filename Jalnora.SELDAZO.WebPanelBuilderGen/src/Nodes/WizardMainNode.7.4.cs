/*
 * Describes a wizard node for a web panel designer: class attributes declare by logical name the
 * variables, events and controls the node contributes, each with a generated-name pattern that
 * embeds the {InternalName} placeholder. WizardVariables lazily builds the matching variable
 * definitions in a fixed order. It adds three extra variables only when
 * ShouldContainConditionalStep is true. GetCodeForMethod maps a logical method name to an internal
 * id through typeMethodCodes, then returns the code of the first matching fragment in methodCodes.
 * It holds a lock on that collection while it searches.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names in the VariableDef attributes below are the same strings WizardVariables
	// passes to FormVariable, so renaming one side means renaming the other. Among the MethodDef
	// attributes, ConfirmNo is the only one whose last flag is false; all the others pass true.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]

	//Attributes
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IncreaseStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AuxIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsValidWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsFinish", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Steps", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsWizardStepAvailable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Step", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepNumber", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]

	//Methods
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserAfterCompleteSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LoadConditionalStepControler", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("InitializeWizardSDT", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("DoPrevious", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("DoNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GoToStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Cancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Previous", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Next", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Finish", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("FinishSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserBeforeCompleteWizard", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserLoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Standard, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("U_GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]

    //Controls
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ResponsiveTable_ContainerNode", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Layout, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableMainWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Layout, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("K2BWizardStepsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Description", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("WizardStepComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Previous", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Next", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Finish", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Cancel", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]

	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, ICardComponent, INodeIsVisibleProperty, IGetCommands, IVariablesGenerator, IMethodsGenerator, IDynamicMethodsGenerator
	{
		#region Variables

		/// <summary>
		/// Iterator: nothing here runs until a caller enumerates the result, and each new
		/// enumeration creates fresh Variable objects in varPart. The order is IsFinish,
		/// WizardStep, StepNumber, WizardData, IsValidWizard, WizardSDT, Steps, Step, then the
		/// three conditional ones. A caller that stops early never triggers the conditional check.
		/// </summary>
		private IEnumerable<FormVariable> WizardVariables(VariablesPart varPart)
		{
			{
				////* Variable IsFinish
				Variable isFinishVar = new Variable(varPart);
				// IsFinish is a plain boolean; only its type is set here, with no SDT involved.
				isFinishVar.Type = eDBType.BOOLEAN;
				// The second argument is the logical key that ties this variable to its
				// VariableDef entry on the class.
				yield return new FormVariable(isFinishVar, "IsFinish");
			}

			{
				////* Variable WizardStep
				Variable wizardStepVar = new Variable(varPart);
				// WizardStep is numeric; no length or decimals are set here, so they keep whatever
				// Variable starts with.
				wizardStepVar.Type = eDBType.NUMERIC;
				yield return new FormVariable(wizardStepVar, "WizardStep");
			}

			{
				////* Variable StepNumber
				Variable stepNumberVar = new Variable(varPart);
				// StepNumber gets the same bare numeric type as WizardStep.
				stepNumberVar.Type = eDBType.NUMERIC;
				yield return new FormVariable(stepNumberVar, "StepNumber");
			}

			{
				////* Variable WizardData
				Variable WizardDataVar = new Variable(varPart);
				// WizardData is the only character variable in the set; no length is given here.
				WizardDataVar.Type = eDBType.CHARACTER;
				yield return new FormVariable(WizardDataVar, "WizardData");
			}

			{
				////* Variable IsValidWizard
				Variable isValidWizardVar = new Variable(varPart);
				// IsValidWizard, like IsFinish, needs only a boolean type.
				isValidWizardVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isValidWizardVar, "IsValidWizard");
			}

			{
				////* Variable WizardSDT
				Variable wizardSDTVar = new Variable(varPart);
				// The SDT comes from the node's own SDT reference, resolved against the designer
				// part's model. The 'as' cast gives null if the resolved object is not an SDT.
				SDT wizardSDT = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				// The variable is typed by the SDT object through the shared helper instead of by
				// an eDBType value.
				CommonHelpers.DefineVariableOnSDTOrBC(wizardSDTVar, wizardSDT);
				yield return new FormVariable(wizardSDTVar, "WizardSDT");
			}

			////* Variable Steps
			Variable stepsVar = new Variable(varPart);
			// Unlike WizardSDT, this SDT is looked up by the fixed qualified name K2BWizardSteps,
			// so it is the same for every wizard node. It is kept outside a brace block because
			// sdt is used again for Step.
			SDT sdt = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
			// Steps is typed by the whole K2BWizardSteps SDT.
			CommonHelpers.DefineVariableOnSDTOrBC(stepsVar, sdt);
			// Steps is yielded before Step; both rely on the same sdt lookup made just above.
			yield return new FormVariable(stepsVar, "Steps");

			{
				////* Variable Step
				Variable stepVar = new Variable(varPart);
				// Step uses the K2BWizardStepsItem level of the same SDT rather than the SDT
				// itself, so it has a different type from Steps even though both come from one
				// object.
				CommonHelpers.DefineVariableOnSDTOrBCLevel(stepVar, sdt, "K2BWizardStepsItem");
				// Step is the last variable every wizard gets; everything after this point depends
				// on the conditional-step check.
				yield return new FormVariable(stepVar, "Step");
			}

			// Checked only after the eight unconditional variables have been yielded. When it is
			// false the sequence ends with Step, so IncreaseStep, IsWizardStepAvailable and
			// AuxIndex are never created.
			if (!this.ShouldContainConditionalStep())
				yield break;

			{
				////* Variable IncreaseStep
				Variable increaseStepVar = new Variable(varPart);
				// IncreaseStep exists only for wizards with conditional steps.
				increaseStepVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(increaseStepVar, "IncreaseStep");
			}

			{
				////* Variable IsWizardStepAvailable
				Variable isWizardStepAvailableVar = new Variable(varPart);
				// IsWizardStepAvailable is likewise a boolean for the conditional-step case only.
				isWizardStepAvailableVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isWizardStepAvailableVar, "IsWizardStepAvailable");
			}

			{
				////* Variable AuxIndex
				Variable auxIndexVar = new Variable(varPart);
				// AuxIndex is numeric; its VariableDef pattern is Index_{InternalName}, not
				// AuxIndex_{InternalName}.
				auxIndexVar.Type = eDBType.NUMERIC;
				// Last item of the sequence; nothing follows it, so the iterator ends here when
				// conditional steps are on.
				yield return new FormVariable(auxIndexVar, "AuxIndex");
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Returns the code text for a logical method name such as one from the MethodDef
		/// attributes, or an empty string when no fragment matches. The typeMethodCodes[methodName]
		/// lookup sits inside the lambda. So it runs again for each fragment that is a MethodCode,
		/// and never runs when methodCodes holds no MethodCode at all.
		/// </summary>
		private string GetCodeForMethod(string methodName)
		{
            //Filter that recognise if the method existes in the collection of CodeFragments.
            System.Func<CodeFragment, bool> filter = m =>
                m is MethodCode &&
                (m as MethodCode).Name == typeMethodCodes[methodName].InternalId;

			// Declared outside the lock so the value read under the lock can be returned after it
			// is released.
			string code;
			// The search and the read of Code both happen under the methodCodes lock, so they are
			// coordinated with any other code that locks the same collection.
			lock (methodCodes)
			{
                // FirstOrDefault takes the first match in enumeration order, so if two fragments
                // share the same internal id, the later one is ignored. Fragments that are not
                // MethodCode fail the filter and are skipped.
                MethodCode method = methodCodes.FirstOrDefault(filter) as MethodCode;
                // No match turns into string.Empty rather than null, so callers get an empty
                // string and never null from a missing method.
                code = method == null ? string.Empty : method.Code;
			}
			// Returned after the lock is released; the string is already captured, so later
			// changes to methodCodes do not affect it.
			return code;
		}
		#endregion
    }
}
