/*
 * Supplies the variables a card needs when this wizard node is placed in it, as a lazily produced
 * sequence of FormVariable pairs, each a new Variable created on the given variables part plus a
 * logical name. The class attributes declare the node's controls, variables and methods by name,
 * and the logical names yielded here are the same as the names of the eleven VariableDef
 * attributes. Scalar variables get a fixed database type, while WizardSDT, Steps and Step are
 * typed from SDTs looked up in this node's form designer model. The last three variables are added
 * only when ShouldContainConditionalStep returns true.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a logical name with a pattern containing
    // {InternalName}. The VariableDef names are the same strings GetVariablesToAdd passes to
    // FormVariable, so the two lists line up one to one.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Document, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Document, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
		
		#region ICardComponent Members
		/// <summary>
		/// Provides a list of variables that will be created when this 
		/// component is placed in a Card.
		/// </summary>
		/// <param name="cardFormDesignerPart">The part of the WebCard Form Designer where the component is placed.</param>				
		/// <param name="varsPart">The part of the WebCard Variables Designer</param>
		/// <returns>List of variables to be added.</returns>
		IEnumerable<FormVariable> ICardComponent.GetVariablesToAdd(KBObjectPart cardFormDesignerPart, KBObjectPart varsPart)
		{

			// Being an iterator, this body runs only as the caller enumerates. Each Variable is
			// created on varsPart when its item is requested, so a caller that stops early creates
			// fewer variables.
			Variable lIsFinish = new Variable(varsPart);
			lIsFinish.Type = eDBType.Boolean;
			yield return new FormVariable(lIsFinish, "IsFinish");

			// WizardStep and the following StepNumber are both plain INT variables.
			Variable lWizardStep = new Variable(varsPart);
			lWizardStep.Type = eDBType.INT;
			yield return new FormVariable(lWizardStep, "WizardStep");

			Variable lStepNumber = new Variable(varsPart);
			lStepNumber.Type = eDBType.INT;
			yield return new FormVariable(lStepNumber, "StepNumber");

			// WizardData is typed VARCHAR, and no length is set here.
			Variable lWizardData = new Variable(varsPart);
			lWizardData.Type = eDBType.VARCHAR;
			yield return new FormVariable(lWizardData, "WizardData");

			// The local is named lIsValid, but the logical name is IsValidWizard, which matches
			// the VariableDef whose pattern is IsValid_{InternalName}.
			Variable lIsValid = new Variable(varsPart);
			lIsValid.Type = eDBType.Boolean;
			yield return new FormVariable(lIsValid, "IsValidWizard");

			// SDT 
			Variable lWizardSDT = new Variable(varsPart);
			// The type comes from this node's SDT property, resolved through GetKBObject against
			// this.FormDesignerPart.Model rather than the cardFormDesignerPart argument. The as
			// cast yields null when the resolved object is not an SDT.
			CommonHelpers.DefineVariableOnSDT(lWizardSDT, this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT);
			yield return new FormVariable(lWizardSDT, "WizardSDT");

			// One lookup of K2BWizardSteps by qualified name serves both Steps and Step, so both
			// variables are typed from the same SDT instance.
			SDT wizardMainSDT = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));

			Variable lSteps = new Variable(varsPart);
			// Steps is defined on the whole SDT, whereas Step below is defined only on its
			// K2BWizardStepsItem level, so Step holds a single item of the steps structure.
			CommonHelpers.DefineVariableOnSDT(lSteps, wizardMainSDT);
			yield return new FormVariable(lSteps, "Steps");

			Variable lStep = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDTLevel(lStep, wizardMainSDT, "K2BWizardStepsItem");
			yield return new FormVariable(lStep, "Step");

			// This check runs only after the first eight items have been consumed. When it is
			// false, the caller receives IsFinish, WizardStep, StepNumber, WizardData,
			// IsValidWizard, WizardSDT, Steps and Step, which is 8 variables. When it is true,
			// IncreaseStep, IsWizardStepAvailable and AuxIndex are appended, for 11.
			bool lShouldContainConditionalStep = this.ShouldContainConditionalStep();
			if (lShouldContainConditionalStep)
			{
				// IncreaseStep and IsWizardStepAvailable are Boolean and AuxIndex is INT. These
				// three are exactly the VariableDef names not yielded above, so they exist in the
				// card only in the conditional-step case.
				Variable lIncreaseStep = new Variable(varsPart);
				lIncreaseStep.Type = eDBType.Boolean;
				yield return new FormVariable(lIncreaseStep, "IncreaseStep");

				Variable lIsWizardStepAvailable = new Variable(varsPart);
				lIsWizardStepAvailable.Type = eDBType.Boolean;
				yield return new FormVariable(lIsWizardStepAvailable, "IsWizardStepAvailable");

				Variable lAuxIndex = new Variable(varsPart);
				lAuxIndex.Type = eDBType.INT;
				yield return new FormVariable(lAuxIndex, "AuxIndex");
			}
			// Ends the sequence in both branches. Reaching it after the conditional block has no
			// further effect, because the iterator would end there anyway.
			yield break;
		}

		#endregion
    }
}
