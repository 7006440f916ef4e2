/*
 * Declares what a wizard node contributes to a web form and returns those pieces to the form
 * generator. The class attributes map logical keys to name templates that contain {InternalName}.
 * GetVariables yields the wizard's typed variables and binds the step list to a structure named
 * SELDAZOWizardSteps. GetMethodsInternal and GetDynamicMethods build new lists of form methods
 * each time they are called, using the keys declared in the MethodDef attributes. The *_MethodCode
 * and *_EventCode members, like the remaining interface members, contribute no code of their own
 * and return fixed results.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Parts.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	// The first argument of each VariableDef, ControlDef and MethodDef attribute is the key the
	// code below refers to, for example "IsFinish" in GetVariables, "Finish" in GetControl and
	// "GlobalWizardNext" in MethodFormMethod. Keys and name templates do not always match:
	// AuxIndex maps to Index_{InternalName} and WizardStepComponent to
	// StepComponent_{InternalName}, so search by key, not by the generated name.
	[NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.WithoutUI, "IsValid_{InternalName}", true)]
	[VariableDefAttribute("Steps", VariableVisibilityType_Enum.WithoutUI, "Steps_{InternalName}", true)]
	[VariableDefAttribute("WizardStep", VariableVisibilityType_Enum.WithoutUI, "WizardStep_{InternalName}", true)]
	[VariableDefAttribute("StepNumber", VariableVisibilityType_Enum.WithoutUI, "StepNumber_{InternalName}", true)]
	[VariableDefAttribute("IncreaseStep", VariableVisibilityType_Enum.WithoutUI, "IncreaseStep_{InternalName}", true)]
	[VariableDefAttribute("WizardSDT", VariableVisibilityType_Enum.WithoutUI, "WizardSDT_{InternalName}", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.WithoutUI, "WizardData_{InternalName}", true)]
	[VariableDefAttribute("AuxIndex", VariableVisibilityType_Enum.WithoutUI, "Index_{InternalName}", true)]
	[VariableDefAttribute("Step", VariableVisibilityType_Enum.WithoutUI, "Step_{InternalName}", true)]
	[VariableDefAttribute("IsFinish", VariableVisibilityType_Enum.WithoutUI, "IsFinish_{InternalName}", true)]
	[VariableDefAttribute("IsWizardStepAvailable", VariableVisibilityType_Enum.WithoutUI, "IsWizardStepAvailable_{InternalName}", true)]

	/*-------------------------------------------------------------------------
	 *							Controls
	 * ------------------------------------------------------------------------
	 */

    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Base, "ResponsiveTable_MainAttributes_{InternalName}", true)]	
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Base, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "StepComponent_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "Finish_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "Previous_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "Next_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "Cancel_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "Description_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Base, "Icon_{InternalName}", true)]

	/*-------------------------------------------------------------------------
	 *							Methods
	 * ------------------------------------------------------------------------
	 */

	[MethodDefAttribute("Finish", MethodType_Enum.EventBlockStatement, MethodVisibilityType_Enum.Base, "'Finish({InternalName})'", true)]
	[MethodDefAttribute("Cancel", MethodType_Enum.EventBlockStatement, MethodVisibilityType_Enum.Base, "'Cancel({InternalName})'", true)]
	[MethodDefAttribute("Previous", MethodType_Enum.EventBlockStatement, MethodVisibilityType_Enum.Base, "'Previous({InternalName})'", true)]
	[MethodDefAttribute("Next", MethodType_Enum.EventBlockStatement, MethodVisibilityType_Enum.Base, "'Next({InternalName})'", true)]
	[MethodDefAttribute("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Base, "'DoNext({InternalName})'", true)]
	[MethodDefAttribute("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Base, "'DoPrevious({InternalName})'", true)]
	[MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_AfterComplete({InternalName})'", true)]
	[MethodDefAttribute("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Base, "'GoToStep({InternalName})'", true)]
	[MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardNext'", true)]
	[MethodDefAttribute("GlobalWizardNext", MethodType_Enum.EventBlockStatement, MethodVisibilityType_Enum.Base, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDefAttribute("TitleClick", MethodType_Enum.EventBlockStatement, MethodVisibilityType_Enum.Base, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.EventBlockStatement, MethodVisibilityType_Enum.Base, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDefAttribute("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Base, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDefAttribute("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_LoadStep({InternalName})'", true)]
	[MethodDefAttribute("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Base, "'LoadStep({InternalName})'", true)]
	[MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Base, "'LoadConditionalStepController({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{

		// This is an iterator, so none of this body runs until the caller enumerates the result,
		// and the structure lookups happen at that point. Each Variable is created on varsPart,
		// given its type, and yielded with a key that must match a VariableDef key on the class.
		// Variables come out in this order: IsFinish, WizardStep, StepNumber, WizardData,
		// IsValidWizard, WizardSDT, Steps, Step, and then the three conditional ones.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varsPart)
		{
			Variable isFinish = new Variable(varsPart);
			isFinish.Type = eDBType.Boolean;
			yield return new FormVariable(isFinish, "IsFinish");

			Variable wizardStep = new Variable(varsPart);
			wizardStep.Type = eDBType.NUMERIC;
			yield return new FormVariable(wizardStep, "WizardStep");

			Variable stepNumber = new Variable(varsPart);
			stepNumber.Type = eDBType.NUMERIC;
			yield return new FormVariable(stepNumber, "StepNumber");

			Variable wizardData = new Variable(varsPart);
			wizardData.Type = eDBType.CHARACTER;
			yield return new FormVariable(wizardData, "WizardData");

			Variable isValidWizard = new Variable(varsPart);
			isValidWizard.Type = eDBType.Boolean;
			yield return new FormVariable(isValidWizard, "IsValidWizard");

			Variable wizardSDT = new Variable(varsPart);
			// The node's own SDT property is resolved against the model of FormDesignerPart. The
			// as cast yields null when the object found is not a structure.
			SDT sdt = this.SDT.GetKBObject(FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDT(wizardSDT, sdt);
			yield return new FormVariable(wizardSDT, "WizardSDT");

			Variable steps = new Variable(varsPart);
			// Steps is bound to a structure looked up by the fixed qualified name
			// "SELDAZOWizardSteps", so that structure must exist in the model for the steps list
			// to be typed.
			SDT stepsSDT = Jalnora.Elderen.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(steps, stepsSDT);
			yield return new FormVariable(steps, "Steps");

			Variable step = new Variable(varsPart);
			// Step takes the type of a single item of the steps structure, the
			// "SELDAZOWizardStepsItem" level, so that it can hold one element of Steps.
			CommonHelpers.DefineVariableOnSDTLevel(step, stepsSDT, "SELDAZOWizardStepsItem");
			yield return new FormVariable(step, "Step");

			// ShouldContainConditionalStep returns true, so this yield break is never reached and
			// IncreaseStep, IsWizardStepAvailable and AuxIndex are always yielded. This check is
			// the single place where those three variables could be made optional.
			if (!ShouldContainConditionalStep())
			{
				yield break;
			}

			Variable increaseStep = new Variable(varsPart);
			increaseStep.Type = eDBType.Boolean;
			yield return new FormVariable(increaseStep, "IncreaseStep");

			Variable isWizardStepAvailable = new Variable(varsPart);
			isWizardStepAvailable.Type = eDBType.Boolean;
			yield return new FormVariable(isWizardStepAvailable, "IsWizardStepAvailable");

			Variable auxIndex = new Variable(varsPart);
			auxIndex.Type = eDBType.NUMERIC;
			yield return new FormVariable(auxIndex, "AuxIndex");
		}
		
		
	    // Returns the constant true. It controls both whether GetVariables yields the three
	    // conditional variables and whether the enumeration stops at Step.
	    private bool ShouldContainConditionalStep()
	    {
            return true;
	    }

        // The interface method and the public GetMethods both delegate to GetMethodsInternal. Each
        // call therefore gets a new collection, and a caller that changes its list does not affect
        // lists handed to other callers.
        IEnumerable<FormMethod> IMethodsGenerator.GetMethods()
        {
            return GetMethodsInternal();
        }

        public Collection<FormMethod> GetMethods()
		{
            return GetMethodsInternal();
		}

        // The list starts with the four button methods, which are bound to controls through
        // GetControl. The remaining entries are bound by MethodDef key through MethodFormMethod.
        private Collection<FormMethod> GetMethodsInternal()
        {
            Collection<FormMethod> methods = new Collection<FormMethod>();

            // GetControl takes a ControlDef key. The second argument, "UserFinish", is the same
            // name as the UserFinish_MethodCode member below, and the same pairing holds for
            // Cancel, Previous and Next.
            FormMethod finish = ControlFormMethod(GetControl("Finish"), "UserFinish", true, "W", "SDTCardG");
            methods.Add(finish);

            FormMethod cancel = ControlFormMethod(GetControl("Cancel"), "UserCancel", true, "W", "SDTCardG");
            methods.Add(cancel);

            FormMethod previous = ControlFormMethod(GetControl("Previous"), "UserPrevious", true, "W", "SDTCardG");
            methods.Add(previous);

            FormMethod next = ControlFormMethod(GetControl("Next"), "UserNext", true, "W", "SDTCardG");
            methods.Add(next);
            // GlobalWizardNext maps to the event GlobalEvents.SELDAZO_WizardNext rather than to a
            // per-instance name, so it is not suffixed with {InternalName} like the other hooks.
            FormMethod globalWizardNext = MethodFormMethod("GlobalWizardNext", "U_GlobalWizardNext", true, "W", null);
            methods.Add(globalWizardNext);

            // The second argument joins two names with a semicolon. GetDynamicMethods passes the
            // identical string, so both places must change together.
            FormMethod beforeComplete = MethodFormMethod("UserBeforeCompleteWizard", "U_BeforeComplete;U_BeforeCompleteWizard", true, "W", "SDTCardG");
            methods.Add(beforeComplete);

            FormMethod afterComplete = MethodFormMethod("UserAfterCompleteSub", "U_AfterComplete", true, "W", "SDTCardG");
            methods.Add(afterComplete);

            FormMethod titleClick = MethodFormMethod("TitleClick", "Title_Click", true, "W", null);
            methods.Add(titleClick);

			// This entry passes String.Empty where the other entries before it pass "W".
			FormMethod collapsibleImageClick = MethodFormMethod("CollapsibleImageClick", "CollapsibleImage_Click", true, String.Empty, null);
			methods.Add(collapsibleImageClick);
			
			FormMethod loadStep = MethodFormMethod("LoadStep", "LoadStep", true, "W", null);
            methods.Add(loadStep);

            // This is the only entry whose third argument is false. It is also the only one that
            // passes string.Empty for both of the last two arguments.
            FormMethod loadConditionalControl = MethodFormMethod("LoadConditionalStepControler", "LoadConditionalStepController", false, String.Empty, string.Empty);
            methods.Add(loadConditionalControl);

			return methods;
        }

        // outputSource is not consulted, so every output source gets the same eight subroutines,
        // in this order. UserAfterCompleteSub and UserBeforeCompleteWizard are also returned by
        // GetMethodsInternal with the same name strings, so renaming either one means editing both
        // lists.
        Collection<IFormMethodDynamic> IDynamicMethodsGenerator.GetDynamicMethods(XPaths.KBObjectNode.OutputSource outputSource)
        {
            Collection<IFormMethodDynamic> methods = new Collection<IFormMethodDynamic>();
            // GoToStep, DoNext and DoPrevious are created here only. They have no entry in
            // GetMethodsInternal, although each has a *_MethodCode member below.
            methods.Add(GetStandardSubroutine("GoToStep", "GoToStep"));
            methods.Add(GetStandardSubroutine("DoNext", "DoNext"));
            methods.Add(GetStandardSubroutine("DoPrevious", "DoPrevious"));
            // The key ToggleSubroutine pairs with the name ToggleCollapsibleSection, which matches
            // the MethodDef template 'ToggleCollapsibleSection({InternalName})'.
            methods.Add(GetStandardSubroutine("ToggleSubroutine", "ToggleCollapsibleSection"));
            methods.Add(GetStandardSubroutine("UserLoadStep", "U_LoadStep"));
            methods.Add(GetStandardSubroutine("UserAfterCompleteSub", "U_AfterComplete"));
            methods.Add(GetStandardSubroutine("UserBeforeCompleteWizard", "U_BeforeComplete;U_BeforeCompleteWizard"));
            methods.Add(GetStandardSubroutine("InitializeWizardSDT", "U_InitializeWizardSDT"));
            return methods;
        }

        // Leaves both tree and eventCodeFragment untouched, so no code for the title click is
        // produced here.
        void TitleClick_EventCode(ParseTree tree, CodeFragment eventCodeFragment)
		{
		}

		// LoadStep is registered in GetMethodsInternal, but this member adds nothing to the tree
		// or to subCodeFragment.
		void LoadStep_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment subCodeFragment)
		{
        }

		// The methods for Finish, Cancel, Previous and Next all leave methodCodeFragment as they
		// received it.
		void UserFinish_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
        {

        }
        void UserCancel_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
        {            
        }

		void UserPrevious_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
        {  
           
		}

		void UserNext_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
        {
        }

        // Adds nothing for U_GlobalWizardNext. Its MethodDef is marked User visibility.
        void U_GlobalWizardNext_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
        {
        }

        // Leaves the fragment unchanged for both names in U_BeforeComplete;U_BeforeCompleteWizard.
        void UserBeforeCompleteWizard_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
        {
        }

		

		void UserAfterCompleteSub_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
		{
		}

        // The key keeps the spelling LoadConditionalStepControler, which must match the MethodDef
        // key and the entry in GetMethodsInternal. It adds nothing to the fragment.
        void LoadConditionalStepControler_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
        {   
		}
		
		void ToggleSubroutine_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
		{
		}

		void UserLoadStep_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
		{
		}

		// GoToStep, DoNext and DoPrevious are returned by GetDynamicMethods, and all three leave
		// the tree and the fragment untouched.
		void GoToStep_MethodCode(ParseTree tree, Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment methodCodeFragment)
        {
        }

		 void DoNext_MethodCode(ParseTree tree, CodeFragment methodCodeFragment)
		 {
		 }

		 void DoPrevious_MethodCode(ParseTree tree, CodeFragment methodCodeFragment)
		 {
		 }
        // InitializeWizardSDT maps to U_InitializeWizardSDT, whose MethodDef is marked User
        // visibility. This member adds nothing to the fragment.
        void InitializeWizardSDT_MethodCode(ParseTree tree, CodeFragment methodCodeFragment)
        {
        }
		
		// Adds no entries to commands and returns false.
		bool IGetCommands.AddCommands(CommandList commands)
		{
            return false;
		}

		// Like TitleClick_EventCode, this produces nothing for the image click. Its registration
		// passes String.Empty where TitleClick passes "W".
		void CollapsibleImageClick_EventCode(ParseTree tree, CodeFragment eventCodeFragment)
		{
		}

        // addRule is not used, and the method returns true on every call.
        bool IAbstractWebFormGenerator.AddMethodsSuggested(IDesignerExpressionMethodHelper addRule)
        {
            return true;
        }

		// Returns null for any internalName, so no expression is offered for any of the methods
		// listed in GetMethodsInternal.
		Expression IMethodsGenerator.GetExpressionMethod(string internalName)
		{
            return null;
		}

        // Returns false for every method passed in, whatever its kind or name.
        bool IMethodsGenerator.OwnerMethod(ILanguageNode method)
        {
            return false;
        }
        // Returns false for every name and never assigns to value, so the caller's value stays as
        // it was passed in.
        bool INodeGetDefaultValue.GetDefaultValue(BaseDesignerNode.InheritedPropertyList properties, string name, ref object value)
        {
            return false;
        }
	}
}
