/*
 * Builds the source text of the wizard's generated subroutines and events as strings, one
 * StringBuilder per method, with the generated variable names fetched through GetImplicitValue by
 * the definition names declared on the class. Previous calls DoPrevious, which lowers the step
 * number and reloads; GoToStep moves backward directly but moves forward only through DoNext. When
 * the wizard has conditional steps, the conditional-step controller and CheckConditionsInSteps
 * work as a pair: the controller refreshes step availability, then keeps re-checking the current
 * step and shifting the step number in the direction given by IncreaseStep until an available step
 * is found. DisableStepCode is the shared piece both use to store one step's availability.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.J2B.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.UIFormControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.BaseClasses;
using LanviRa.Common.GxObjectSDTE;
using Jalnora.SELDAZO.ObjectDesigner.Spec;
using LanviRa.ConfigGeneratorsObjectDesigner.DataModel.Main;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.K2BUIControlsManagement;
using System.Collections;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef attributes declare each name that the generator
    // methods below look up, such as WizardStep, Steps, AuxIndex and IsWizardStepAvailable.
    // Renaming one here means renaming the matching GetImplicitValue or GetLocalMethodCall
    // argument too.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")] 
	[ControlDef("Icon", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, Prefix = "Icon_{InternalName}", Optional = true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, Prefix = "CollapsibleImageContainer_{InternalName}", Optional = true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, Prefix = "CollapsibleImage_{InternalName}", Optional = true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, Prefix = "IncreaseStep_{InternalName}", Optional = true)]
	[ControlDef("TitleCell", ControlType_Enum.Cell, ControlVisibilityType_Enum.Internal, Prefix = "TitleCell_Title_{InternalName}", Optional = true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, Prefix = "TitleContainerTable_{InternalName}", Optional = true)] 
	[ControlDef("Previous",ControlType_Enum.Button,ControlVisibilityType_Enum.Internal,Prefix="Previous_{InternalName}", Optional=true)]	
	[ControlDef("Finish",ControlType_Enum.Button,ControlVisibilityType_Enum.Internal,Prefix="Finish_{InternalName}", Optional=true)]	
	[ControlDef("WizardStepComponent",ControlType_Enum.WebComponent,ControlVisibilityType_Enum.Internal,Prefix="StepComponent_{InternalName}",Optional=true)]
	[ControlDef("Description",ControlType_Enum.Label,ControlVisibilityType_Enum.Internal,Prefix="Description_{InternalName}", Optional=true)]	
	[ControlDef("Cancel",ControlType_Enum.Button,ControlVisibilityType_Enum.Internal,Prefix="Cancel_{InternalName}", Optional=true)]	
	[ControlDef("Next",ControlType_Enum.Button,ControlVisibilityType_Enum.Internal,Prefix="Next_{InternalName}", Optional=true)]	
	[VariableDef("WizardSDT",VariableVisibilityType_Enum.Internal,Prefix="WizardSDT_{InternalName}", Optional=true)]	
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, Prefix = "IsValid_{InternalName}", Optional = true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Internal, Prefix = "ResponsiveTable_MainAttributes_{InternalName}", Optional = true)]
    [ControlDef("TableMainWizard", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Internal, Prefix = "TableMainWizard_{InternalName}", Optional = true)]
    [VariableDef("WizardStep",VariableVisibilityType_Enum.Internal,Prefix="WizardStep_{InternalName}", Optional=true)]		
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, Prefix = "StepNumber_{InternalName}", Optional = true)]	    
	[VariableDef("AuxIndex",VariableVisibilityType_Enum.Internal,Prefix="Index_{InternalName}", Optional=true)]		
	[VariableDef("Step",VariableVisibilityType_Enum.Internal,Prefix="Step_{InternalName}", Optional=true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, Prefix = "IsWizardStepAvailable_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, Prefix = "IsFinish_{InternalName}")]
	[ControlDef("TitleTextblock", ControlType_Enum.Label, ControlVisibilityType_Enum.Internal, Prefix = "TextBlock_Title_{InternalName}", Optional = true)]	
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, Prefix = "CollapsibleImage_{InternalName}.Click",OpenCodeEditor=true, Optional = true)] 
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, Prefix = "TextBlock_Title_{InternalName}.Click", OpenCodeEditor = true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, Prefix = "WizardData_{InternalName}", Optional = true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Internal, Prefix = "Steps_{InternalName}", Optional = true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, Prefix = "SELDAZOWizardStepsUC_{InternalName}")]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, Prefix = "'U_LoadStep({InternalName})'", OpenCodeEditor = true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, Prefix = "GlobalEvents.SELDAZO_WizardNext", OpenCodeEditor = true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, Prefix = "'LoadStep({InternalName})'")]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, Prefix = "'ToggleCollapsibleSection({InternalName})'", OpenCodeEditor = false)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, Prefix = "'U_WizardNext'", OpenCodeEditor = false)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, Prefix = "'GoToStep({InternalName})'")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, Prefix = "'U_AfterComplete({InternalName})'", OpenCodeEditor = true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, Prefix = "'DoPrevious({InternalName})'")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, Prefix = "'U_BeforeComplete({InternalName})'", OpenCodeEditor = true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, Prefix = "'DoNext({InternalName})'")]
    [MethodDef("Cancel",MethodType_Enum.Event,MethodVisibilityType_Enum.Internal,Prefix="'Cancel({InternalName})'", OpenCodeEditor=true)]			    
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, Prefix = "'U_InitializeWizardSDT({InternalName})'", OpenCodeEditor = true)]	
	[MethodDef("Next",MethodType_Enum.Event,MethodVisibilityType_Enum.Internal,Prefix="'Next({InternalName})'", OpenCodeEditor=true)]				
	[MethodDef("Previous",MethodType_Enum.Event,MethodVisibilityType_Enum.Internal,Prefix="'Previous({InternalName})'", OpenCodeEditor=true)]								
	[MethodDef("Finish",MethodType_Enum.Event,MethodVisibilityType_Enum.Internal,Prefix="'Finish({InternalName})'", OpenCodeEditor=true)]					
	[MethodDef("LoadConditionalStepControler",MethodType_Enum.Subroutine,MethodVisibilityType_Enum.Internal,Prefix="'LoadConditionalStepController({InternalName})'",Optional=true)]	
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {    
		// Emits the DoPrevious subroutine, which steps the wizard back by one. It is shared by the
		// Previous event.
		[BaseDesignerNodeMethodImplementer("DoPrevious")]
		public string GenerateDoPreviousSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStep = (string)this.GetImplicitValue("WizardStep");
			// The guard keeps the generated step number from dropping below 1; on step 1 nothing
			// happens.
			sb.AppendLine("If &" + wizardStep + " > 1");
			sb.AppendLine(" &" + wizardStep + " =  &" + wizardStep + " - 1");
			// Whatever LoadStepMethodToCall appends lands inside the If block, so it runs only
			// when the step number actually changed.
			LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Emits GoToStep, which compares the requested step in StepNumber with the current
		// WizardStep. For example, at step 3, a request for 1 sets the step to 1 and reloads. A
		// request for 5 only calls DoNext, and the StepNumber value is not passed on. A request
		// for 3 emits no action.
		[BaseDesignerNodeMethodImplementer("GoToStep")]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();
			string wizardStep = (string) this.GetImplicitValue("WizardStep");			
			string fieldToGo = (string) this.GetImplicitValue("StepNumber");
			sb.AppendLine("If &" + fieldToGo + " > &" + wizardStep);
			sb.AppendLine("Do " + this.GetLocalMethodCall("DoNext"));
			sb.AppendLine("Else");
			// The nested If means an equal target falls through both branches without reloading
			// the step.
			sb.AppendLine("If &" + fieldToGo + " < &" + wizardStep);
			sb.AppendLine("&" + wizardStep + " = &" + fieldToGo);
			this.LoadStepMethodToCall(sb, false);
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}				
		
		// Emits the subroutine that settles on an available step after a move. It returns null
		// when ShouldContainConditionalStep is false, so wizards without conditional steps get no
		// body.
		[BaseDesignerNodeMethodImplementer("LoadConditionalStepControler")]
		public string LoadConditionalStepController()
		{
			IEnumerator<WizardStepNode> childrenEnumerator;			
			StringBuilder sb;
			int i;
			if (!ShouldContainConditionalStep())
				return null;			
			sb = new StringBuilder();
			// When not moving forward (IncreaseStep false), every step after the current one is
			// marked Available again. AuxIndex counts positions from 1. For example, at step 2
			// with four steps, steps 3 and 4 are reset to available.
			sb.AppendLine("If not &" + (string)this.GetImplicitValue("IncreaseStep"));
			sb.AppendLine("&" + (string)this.GetImplicitValue("AuxIndex") + " = 0");
			sb.AppendLine("For &" + (string)this.GetImplicitValue("Step") + " in &" + (string)this.GetImplicitValue("Steps"));
			sb.AppendLine("&" + (string) this.GetImplicitValue("AuxIndex") + " += 1");			
			sb.AppendLine("If &" + (string) this.GetImplicitValue("AuxIndex") + " > &" + (string) this.GetImplicitValue("WizardStep"));
			sb.AppendLine("&" + (string) this.GetImplicitValue("Step") + ".Available = True");					
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndIf");
			
			// i is incremented before the skip tests, so it keeps the 1-based position among all
			// WizardStepNode children, including steps that are skipped, and it is used as a
			// literal index into Steps.
			i = 0;
			childrenEnumerator = GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().GetEnumerator();			
			try
			{
				while (childrenEnumerator.MoveNext())
				{			
					i++;
					if (!childrenEnumerator.Current.HasCondition())
						continue;
					// Only steps whose StepCheckCondition is Always are re-evaluated here. The
					// other conditioned steps are checked only when they become current, through
					// CheckConditionsInSteps.
					if (childrenEnumerator.Current.StepCheckCondition != WizardStepNode.StepCheckConditionEnum.Always)
						continue;
					// The flag is reset to True before each step's check, so the value stored by
					// DisableStepCode depends only on that step's own check.
					sb.AppendLine("&" + (string) this.GetImplicitValue("IsWizardStepAvailable") + " = True");				
					this.DisableStepCode(sb, childrenEnumerator.Current, i.ToString());				
				}
			}
			finally
			{
				if (childrenEnumerator != null)
					childrenEnumerator.Dispose();
			}
			// Checks the current step first, then loops: it moves up one step when going forward
			// and down one (but not below 1) when going back, re-checking until
			// IsWizardStepAvailable is true. Only then does it call LoadStep.
			sb.AppendLine("Do " + GetLocalMethodCall("CheckConditionsInSteps"));
			sb.AppendLine("Do While not &" + (string)this.GetImplicitValue("IsWizardStepAvailable"));
			sb.AppendLine("If &" + (string)this.GetImplicitValue("IncreaseStep"));
			sb.AppendLine("&" + (string)this.GetImplicitValue("WizardStep") + " +=1");
			sb.AppendLine("Else");
			sb.AppendLine("If &" + (string)this.GetImplicitValue("WizardStep") + " > 1");
			sb.AppendLine("&" + (string)this.GetImplicitValue("WizardStep") + " -=1");
			sb.AppendLine("EndIf");										
			sb.AppendLine("EndIf");
			sb.AppendLine("Do " + GetLocalMethodCall("CheckConditionsInSteps"));
			sb.AppendLine("EndDo");		
			sb.AppendLine("Do " + GetLocalMethodCall("LoadStep"));			
			return sb.ToString();
		}
		
		// Emits CheckConditionsInSteps. It sets IsWizardStepAvailable to True and then, in a Do
		// Case, runs the availability check only for the current step when that step has a
		// condition. It returns null under the same condition as the controller above.
		[BaseDesignerNodeMethodImplementer("CheckConditionsInSteps")]
		public string CheckConditionsInStepsSub()
		{
			IEnumerator<WizardStepNode> childrenEnumerator;			
			StringBuilder sb;
			int i;
			if (!ShouldContainConditionalStep())
				return null;			
			sb = new StringBuilder();
			// If the current step has no condition, no Case matches and the flag stays True, which
			// ends the caller's Do While loop.
			sb.AppendLine("&" + (string)this.GetImplicitValue("IsWizardStepAvailable") + " = True");
			sb.AppendLine("Do Case");
			
			i = 0;
			childrenEnumerator = GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().GetEnumerator();
			try
			{
				while (childrenEnumerator.MoveNext())
				{				
					i++;
					if (!childrenEnumerator.Current.HasCondition())
						continue;
					// For example, a condition on the third child emits "Case &<WizardStep> = 3".
					// Inside that case, &<WizardStep> equals 3, so it can serve as the index.
					sb.AppendLine(string.Format("Case &{0} = {1}", (string)this.GetImplicitValue("WizardStep"), i));
					DisableStepCode(sb, childrenEnumerator.Current, "&" + (string)this.GetImplicitValue("WizardStep"));
				}
			}
			finally
			{
				if (childrenEnumerator != null)
					childrenEnumerator.Dispose();
			}
			sb.AppendLine("EndCase");	
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserAfterCompleteSub")]
		public string GenerateAfterCompleteSub()
		{
			// Default body offered for the user's after-complete subroutine: a single comment
			// line.
			return "// This method is excecuted after the wizard is completed.";
		}	                

                [MethodImpl(MethodImplOptions.NoInlining)]
                public void LoadSDTCode(StringBuilder sb)
                {
                    // Emits a line that fills the wizard SDT variable by parsing the JSON held in
                    // the WizardData variable.
                    sb.AppendLine("&" + (string)this.GetImplicitValue("WizardSDT") + ".FromJson(&" + (string)this.GetImplicitValue("WizardData") + ")");
                }

                // Appends a call to the given step's IsStepAvailable subroutine, then copies
                // IsWizardStepAvailable into that step's Available field in Steps. indexCode is
                // either a literal position such as "3" or a variable reference such as "&" plus
                // the WizardStep name.
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
                {
                    sb.AppendLine("Do " + wizardStep.GetLocalMethodCall("IsStepAvailable"));
                    // The flag is read immediately after the step's check runs, so whatever value
                    // it holds at that point is what Available receives.
                    sb.AppendLine("&" + (string)this.GetImplicitValue("Steps") + ".Item(" + indexCode + ").Available = &" + (string)this.GetImplicitValue("IsWizardStepAvailable"));
                }		                
		
		// The Cancel event gets a body consisting only of "return" when HasCancelAction is true;
		// otherwise it returns null.
		[BaseDesignerNodeMethodImplementer("Cancel")]
		public string GenerateCancelEvent()
		{
			if(HasCancelAction())
			{
				StringBuilder sb = new StringBuilder();						
				sb.AppendLine("return");				
				return sb.ToString();					
			}
			return null;
		}

		// The Previous event only calls DoPrevious, so the bounds check and reload logic live in
		// one subroutine.
		[BaseDesignerNodeMethodImplementer("Previous")]
		public string GeneratePreviousEvent()
		{			
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do " + this.GetLocalMethodCall("DoPrevious"));									
			return sb.ToString();										
		}
	}
}
