/*
 * Builds the script text for the subroutines and events of a wizard node in a web panel, one body
 * per member declared in the class attributes. Each method tagged with
 * BaseDesignerNodeMethodImplementer returns that body as a string, or null when the member should
 * get no body. Variable names are read with GetAttribute and VariableDefAttribute.VariablePrefix,
 * and calls to other members are built with GetMethodFullCall, so the output refers to names
 * resolved for this node. The conditional-step methods emit code only when
 * ShouldContainConditionalStep is true. They number the WizardStepNode children of the
 * WizardStepsNode child from 1, in child order, so each count matches the step index used in the
 * generated script.
 */
#region Imports

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Links;
using LanviRa.Resources;
using System.Text;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Attributes
	// The {InternalName} placeholder in each name pattern ties the generated variables, controls
	// and members to this node's internal name.
	[MethodDef( "ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true )]
	[MethodDef( "TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true )]
	[MethodDef( "UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_AfterComplete({InternalName})'", true )]
	[MethodDef( "DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true )]
	[MethodDef( "GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true )]
	[MethodDef( "InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_InitializeWizardSDT({InternalName})'", true )]
	[MethodDef( "CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true )]
	[NodeDefinition( "WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof( Icons ), InternalNameDescription = "Wizard", InternalNameVisible = false )]
	[MethodDef( "LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true )]
	[ControlDef( "WizardStepComponent", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true )]
	[ControlDef( "Finish", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true )]
	[VariableDef( "IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true )]
	[VariableDef( "IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true )]
	[ControlDef( "Previous", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true )]
	[VariableDef( "WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true )]
	[VariableDef( "IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true )]
	[MethodDef( "UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_LoadStep({InternalName})'", true )]
	[MethodDef( "LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true )]
	[MethodDef( "U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_WizardNext'", true )]
	[MethodDef( "GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true )]
	[MethodDef( "Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true )]
	[ControlDef( "SELDAZOWizardStepsUC", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true )]
	[MethodDef( "Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true )]
	[MethodDef( "Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true )]
	[ControlDef( "TableMainWizard", ControlType_Enum.GxHtmlTable, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true )]
	[ControlDef( "CollapsibleImage", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true )]
	[VariableDef( "IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true )]
	[ControlDef( "ResponsiveTable_ContainerNode", ControlType_Enum.GxHtmlTable, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true )]
	[ControlDef( "CollapsibleImageContainer", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true )]
	[ControlDef( "TitleCell", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true )]
	[ControlDef( "TitleTextblock", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true )]
	[ControlDef( "Icon", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true )]
	[ControlDef( "TitleContainerTable", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true )]
	[ControlDef( "Description", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true )]
	[VariableDef( "Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true )]
	[ControlDef( "Next", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true )]
	[ControlDef( "Cancel", ControlType_Enum.GxUserControl, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true )]
	[VariableDef( "Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true )]
	[VariableDef( "StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true )]
	[VariableDef( "AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true )]
	[VariableDef( "WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true )]
	[VariableDef( "WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true )]
	[MethodDef( "UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_BeforeComplete({InternalName})'", true )]
	[MethodDef( "DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true )]
	[MethodDef( "Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true )]
	#endregion
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue,
		IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty,
		IDynamicMethodsGenerator, ICardComponent
	{
		#region Methods

		#region Generated Code
		// Emits a jump to the step number held in StepNumber. A higher number than the current
		// step only runs DoNext, while a lower one sets the counter directly and loads that step.
		// For example, with the current step at 3, StepNumber 5 runs DoNext and StepNumber 1 sets
		// the counter to 1 and loads step 1. StepNumber 3 matches neither If, so nothing happens.
		[BaseDesignerNodeMethodImplementer( "GoToStep" )]
		public string GenerateGoToStepSub()
		{
			StringBuilder sb = new StringBuilder();

			// These are script variable names, not values: the first holds the current step, the
			// second holds the requested step.
			string wizardStepsCounter = (string)GetAttribute( VariableDefAttribute.VariablePrefix + "WizardStep" );
			string stepNumberParam = (string)GetAttribute( VariableDefAttribute.VariablePrefix + "StepNumber" );

			WriteLine( sb, "If &" + stepNumberParam + " > &" + wizardStepsCounter );
            WriteLine( sb, "Do " + GetMethodFullCall( "DoNext" ) );
            WriteLine( sb, "Else" );
            WriteLine( sb, "If &" + stepNumberParam + " < &" + wizardStepsCounter );
			WriteLine( sb, "&" + wizardStepsCounter + " = &" + stepNumberParam );
			// Only the backward branch reloads the step here; the forward branch leaves loading to
			// whatever DoNext generates.
			LoadStepMethodToCall( sb, false );
			WriteLine( sb, "EndIf" );
			WriteLine( sb, "EndIf" );
			return sb.ToString();
		}

		// Emits the controller that runs when steps can be skipped by condition. It returns null,
		// and so emits no body, when the wizard has no conditional steps.
		[BaseDesignerNodeMethodImplementer( "LoadConditionalStepControler" )]
		public string LoadConditionalStepController()
		{
			if ( !this.ShouldContainConditionalStep() )
				return null;

			StringBuilder sb = new StringBuilder();
			// When moving backward (IncreaseStep false), every step whose 1-based position is past
			// the current step is marked Available again. For example, with WizardStep 2 and four
			// steps, items 3 and 4 get Available = True.
			WriteLine( sb, "If not &" + GetAttribute( VariableDefAttribute.VariablePrefix + "IncreaseStep" ) );
			WriteLine( sb, "&" + GetAttribute( VariableDefAttribute.VariablePrefix + "AuxIndex" ) + " = 0" );
			WriteLine( sb, "For &" + GetAttribute( VariableDefAttribute.VariablePrefix + "Step" ) + " in &" + GetAttribute( VariableDefAttribute.VariablePrefix + "Steps" ) );
			WriteLine( sb, "&" + GetAttribute( VariableDefAttribute.VariablePrefix + "AuxIndex" ) + " += 1" );
			WriteLine( sb, "If &" + GetAttribute( VariableDefAttribute.VariablePrefix + "AuxIndex" ) + " > &" + GetAttribute( VariableDefAttribute.VariablePrefix + "WizardStep" ) );
			WriteLine( sb, "&" + GetAttribute( VariableDefAttribute.VariablePrefix + "Step" ) + ".Available = True" );
			WriteLine( sb, "EndIf" );
			WriteLine( sb, "EndFor" );
			WriteLine( sb, "EndIf" );

            // count is the 1-based position of the child step. It is written as a literal index,
            // so the third child produces Steps.Item(3).
            int count = 0;
            foreach (WizardStepNode wizardStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
            {
                count++;
                // Only steps whose condition depends on user input and that are set to check
                // Always are re-evaluated here, each at its fixed position.
                if (wizardStep.IsConditionDependantOnTheUser() && wizardStep.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                {
                    // The flag is reset to True before each step's IsStepAvailable call, so a
                    // False left by an earlier step is not copied into this one unless the call
                    // sets it again.
                    WriteLine( sb, "&" + GetAttribute( VariableDefAttribute.VariablePrefix + "IsWizardStepAvailable" ) + " = True" );
                    DisableStepCode(sb, wizardStep, count.ToString());
                }
            }

            // Checks the current step once before the loop, so an already available step skips the
            // loop entirely.
            WriteLine( sb, "Do " + GetMethodFullCall( "CheckConditionsInSteps" ) );
			// Moves the counter one step at a time in the direction given by IncreaseStep until
			// the current step is available. Backward moves stop lowering the counter at 1. For
			// example, moving forward from 3 with step 4 unavailable and step 5 available, the
			// counter becomes 4, then 5, then the loop exits.
			WriteLine( sb, "Do While not &" + GetAttribute( VariableDefAttribute.VariablePrefix + "IsWizardStepAvailable" ) );
            WriteLine( sb, "If &" + GetAttribute( VariableDefAttribute.VariablePrefix + "IncreaseStep" ) );
			WriteLine( sb, "&" + GetAttribute( VariableDefAttribute.VariablePrefix + "WizardStep" ) + " +=1" );
            WriteLine( sb, "Else" );
            WriteLine( sb, "If &" + GetAttribute( VariableDefAttribute.VariablePrefix + "WizardStep" ) + " > 1" );
			WriteLine( sb, "&" + GetAttribute( VariableDefAttribute.VariablePrefix + "WizardStep" ) + " -=1" );
            WriteLine( sb, "EndIf" );
            WriteLine( sb, "EndIf" );
            WriteLine( sb, "Do " + GetMethodFullCall( "CheckConditionsInSteps" ) );
            WriteLine( sb, "EndDo" );
            // LoadStep runs after the loop, so the step loaded is the one the loop settled on.
            WriteLine( sb, "Do " + GetMethodFullCall( "LoadStep" ) );
			return sb.ToString();
		}

		// Emits a Do Case on the current step number, with one Case for each step whose condition
		// depends on the user. The flag starts at True, so a step with no Case counts as
		// available. For example, if only steps 2 and 4 are user dependent, WizardStep 3 matches
		// no Case and stays available.
		[BaseDesignerNodeMethodImplementer( "CheckConditionsInSteps" )]
		public string CheckConditionsInStepsSub()
		{
            if (!ShouldContainConditionalStep())
                return null;

			StringBuilder sb = new StringBuilder();

			WriteLine( sb, "&" + GetAttribute( VariableDefAttribute.VariablePrefix + "IsWizardStepAvailable" ) + " = True" );
            WriteLine(sb, "Do Case");
            int count = 0;
            foreach ( WizardStepNode wizardStep in base.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>() )
            {
                count++;
                if (wizardStep.IsConditionDependantOnTheUser())
                { 
                    WriteLine(sb,"Case &" + GetAttribute( VariableDefAttribute.VariablePrefix + "WizardStep") + " = " + count);
                    // The index passed here is the &WizardStep reference rather than a literal.
                    // Inside this Case it equals count.
                    DisableStepCode( sb, wizardStep, "&" + GetAttribute( VariableDefAttribute.VariablePrefix + "WizardStep" ) );
                }
            }
            WriteLine(sb, "EndCase");
            return sb.ToString();
        }
        [BaseDesignerNodeMethodImplementer( "UserAfterCompleteSub" )]
		public string GenerateAfterCompleteSub()
		{
			// The generated user subroutine body holds only a comment line.
			return "// This method is excecuted after the wizard is completed.";
		}

		// Appends a line that fills the WizardSDT variable by parsing the JSON text held in the
		// WizardData variable.
		public void LoadSDTCode( StringBuilder sb )
		{
			WriteLine( sb, "&" + ( string )GetAttribute( VariableDefAttribute.VariablePrefix + "WizardSDT" ) + ".FromJson(&" + ( string )GetAttribute( VariableDefAttribute.VariablePrefix + "WizardData" ) + ")" );
		}
		// Appends a call to the given step's IsStepAvailable subroutine, then copies the
		// IsWizardStepAvailable flag into that step's Available field in Steps. indexCode is
		// inserted as raw script text, so it can be a number or a variable reference.
		public void DisableStepCode( StringBuilder sb, WizardStepNode wizardStep, string indexCode )
		{
            WriteLine(sb, "Do " + wizardStep.GetMethodFullCall("IsStepAvailable"));
            WriteLine( sb, "&" + GetAttribute( VariableDefAttribute.VariablePrefix + "Steps" ) + ".Item(" + indexCode + ").Available = &" + GetAttribute( VariableDefAttribute.VariablePrefix + "IsWizardStepAvailable" ) );
		}

		// The Cancel event gets a body of a single return only when HasCancelAction is true.
		// Otherwise null leaves the event without a body.
		[BaseDesignerNodeMethodImplementer( "Cancel" )]
		public string GenerateCancelEvent()
		{
			if (HasCancelAction())
			{ 
				StringBuilder sb = new StringBuilder();
				WriteLine( sb, "return" );
				return sb.ToString();
			}
			return null;
		}
        #endregion

        // The Previous event only delegates to the DoPrevious subroutine.
        [BaseDesignerNodeMethodImplementer( "Previous" )]
		public string GeneratePreviousEvent()
		{
			StringBuilder sb = new StringBuilder();
            WriteLine( sb, "Do " + GetMethodFullCall( "DoPrevious" ) );
			return sb.ToString();
		}

		// The Next event delegates to the DoNext subroutine.
		[BaseDesignerNodeMethodImplementer( "Next" )]
		public string GenerateNextEvent()
		{
			StringBuilder sb = new StringBuilder();
            WriteLine( sb, "Do " + GetMethodFullCall( "DoNext" ) );
			return sb.ToString();
		}

		// Finish runs the same DoNext subroutine as Next, so finishing follows the same generated
		// path as advancing a step.
		[BaseDesignerNodeMethodImplementer( "Finish" )]
		public string GenerateFinishEvent()
		{
			StringBuilder sb = new StringBuilder();
            WriteLine( sb, "Do " + GetMethodFullCall( "DoNext" ) );
			return sb.ToString();
		}

		// Only GlobalWizardNext receives a parameter: the WizardData variable. Every other method
		// gets null, meaning no parameter list.
		public string GetMethodParameters( MethodDefAttribute method )
		{
			if ( method.Name == "GlobalWizardNext" )
				return "&" + ( string )GetAttribute( VariableDefAttribute.VariablePrefix + "WizardData" );
			return null;
		}

		// Builds the toggle subroutine from the shared default code, passing it the full call to
		// the CollapsibleImageClick event.
		[BaseDesignerNodeMethodImplementer( "ToggleSubroutine" )]
		public string GenerateToggleSubroutineCode()
		{
			return ( string )ToggleDefaultSubroutineCode( GetMethodFullCall( "CollapsibleImageClick" ) );
		}
		#endregion
	}
}
