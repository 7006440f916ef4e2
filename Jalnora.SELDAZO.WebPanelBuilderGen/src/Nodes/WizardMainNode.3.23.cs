/*
 * Declares, through class attributes, the controls, variables and subroutines or events that a
 * wizard node adds to a generated web form, each with a name template holding {InternalName}. The
 * member shown supplies the form variables behind the variable declarations. It yields them
 * lazily, one FormVariable at a time, pairing a new Variable with a logical name that matches a
 * VariableDefAttribute name on the class. Most get a plain type, and three are typed from
 * structured data types looked up in the designer's model. The conditional-step check cuts the
 * sequence short, so the variable count depends on that node setting.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;




namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each attribute is the logical name other members use, such as
	// "WizardStep" in Yield below, and the third is the name template containing {InternalName}.
	// Controls and methods may share a logical name, for example "Next", "Previous", "Finish" and
	// "Cancel", because they are declared with different attribute types.
	[ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisible, "ResponsiveTable_MainAttributes_{InternalName}", generateControlMethods: true)]

	[VariableDefAttribute("WizardStep", VariableVisibilityType_Enum.NotVisible, "WizardStep_{InternalName}", generateEvents: true)]

	[VariableDefAttribute("StepNumber", VariableVisibilityType_Enum.NotVisible, "StepNumber_{InternalName}", generateEvents: true)]

	[VariableDefAttribute("AuxIndex", VariableVisibilityType_Enum.NotVisible, "Index_{InternalName}", generateEvents: true)]

	[MethodDefAttribute("GoToStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.NotVisible, "'GoToStep({InternalName})'", generateEvents: true)]

	[VariableDefAttribute("Step", VariableVisibilityType_Enum.NotVisible, "Step_{InternalName}", generateEvents: true)]

	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.NotVisible, "WizardData_{InternalName}", generateEvents: true)]

	[VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.NotVisible, "IsValid_{InternalName}", generateEvents: true)]

	[MethodDefAttribute("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "TextBlock_Title_{InternalName}.Click", generateEvents: true)]

	[ControlDefAttribute("TableMainWizard", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NotVisible, "TableMainWizard_{InternalName}", generateControlMethods: true)]

	[ControlDefAttribute("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "TextBlock_Title_{InternalName}", generateControlMethods: true)]

	[MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Visible, "'U_AfterComplete({InternalName})'", true)]

	[MethodDefAttribute("ToggleSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.NotVisible, "'ToggleCollapsibleSection({InternalName})'", true)]

	[VariableDefAttribute("IsWizardStepAvailable", VariableVisibilityType_Enum.NotVisible, "IsWizardStepAvailable_{InternalName}", generateEvents: true)]

	[MethodDefAttribute("LoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.NotVisible, "'LoadStep({InternalName})'", generateEvents: true)]

	[MethodDefAttribute("UserLoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.Visible, "'U_LoadStep({InternalName})'", true)]

	[MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "GlobalEvents.K2B_WizardNext", true)]

	[MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.Sub, MethodVisibilityType_Enum.Visible, "'U_InitializeWizardSDT({InternalName})'", true)]

	[MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.Sub, MethodVisibilityType_Enum.NotVisible, "'LoadConditionalStepController({InternalName})'", generateEvents: true)]

	[MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.Visible, "'U_WizardNext'", true)]

	[VariableDefAttribute("IncreaseStep", VariableVisibilityType_Enum.NotVisible, "IncreaseStep_{InternalName}", generateEvents: true)]

	[VariableDefAttribute("WizardSDT", VariableVisibilityType_Enum.NotVisible, "WizardSDT_{InternalName}", generateEvents: true)]

	[VariableDefAttribute("IsFinish", VariableVisibilityType_Enum.NotVisible, "IsFinish_{InternalName}", generateEvents: true)]

	[MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.Sub, MethodVisibilityType_Enum.Visible, "'U_BeforeComplete({InternalName})'", generateEvents: true)]

	[MethodDefAttribute("DoNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.NotVisible, "'DoNext({InternalName})'", generateEvents: true)]

	[MethodDefAttribute("DoPrevious", MethodType_Enum.Sub, MethodVisibilityType_Enum.NotVisible, "'DoPrevious({InternalName})'", generateEvents: true)]

	[VariableDefAttribute("Steps", VariableVisibilityType_Enum.NotVisible, "Steps_{InternalName}", generateEvents: true)]

	[ControlDefAttribute("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "Finish_{InternalName}", generateControlMethods: true)]

	[ControlDefAttribute("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "StepComponent_{InternalName}", generateControlMethods: true)]

	[MethodDefAttribute("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'Finish({InternalName})'", true)]

	[MethodDefAttribute("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'Cancel({InternalName})'", true)]

	[MethodDefAttribute("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'Previous({InternalName})'", true)]

	[ControlDefAttribute("K2BWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "K2BWizardStepsUC_{InternalName}", generateControlMethods: true)]

	[MethodDefAttribute("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'Next({InternalName})'", true)]

	[ControlDefAttribute("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "Previous_{InternalName}", generateControlMethods: true)]

	[ControlDefAttribute("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "Description_{InternalName}", generateControlMethods: true)]

	[ControlDefAttribute("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "Cancel_{InternalName}", generateControlMethods: true)]

	[ControlDefAttribute("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "Icon_{InternalName}", generateControlMethods: true)]

	[ControlDefAttribute("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "CollapsibleImageContainer_{InternalName}", generateControlMethods: true)]

	[MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "CollapsibleImage_{InternalName}.Click", generateEvents: true)]

	[ControlDefAttribute("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "CollapsibleImage_{InternalName}", generateControlMethods: true)]

	[ControlDefAttribute("Next", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "Next_{InternalName}", generateControlMethods: true)]

	[ControlDefAttribute("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "TitleContainerTable_{InternalName}", generateControlMethods: true)]

	[ControlDefAttribute("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NotVisible, "TitleCell_Title_{InternalName}", generateControlMethods: true)]

	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    public partial class WizardMainNode : BaseDesignerNode, ICardComponent, IGetCommands, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, IMethodsGenerator, IDynamicMethodsGenerator
	{
		#region Specific_IVariableGenerator


		// Being an iterator, nothing here runs until the caller enumerates, so the model lookups
		// for the structured types happen during enumeration, not when Yield is called. Each brace
		// block scopes its own local named variable, so the blocks can repeat the same pattern
		// without name clashes. Every logical name passed to FormVariable must match a
		// VariableDefAttribute name on the class, or the pairing with the declared template would
		// not line up.
		IEnumerable<FormVariable> IVariablesGenerator.Yield(VariablesPart varsPart)
		{
			{
				var variable = new Variable(varsPart);
                // IsFinish is a Boolean flag and is always the first variable yielded.
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "IsFinish");
			}
			{
                var variable = new Variable(varsPart);
                // WizardStep is typed as VARCHAR text, not as a number.
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "WizardStep");
			}
			{
				var variable = new Variable(varsPart);
                // StepNumber is also VARCHAR, even though its name suggests a number.
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "StepNumber");
			}
			{
				var variable = new Variable(varsPart);
                // WizardData uses LONGVARCHAR, the long text type, unlike the shorter VARCHAR
                // variables.
                variable.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(variable, "WizardData");
			}
			{
				var variable = new Variable(varsPart);
                // IsValidWizard is another Boolean and is yielded whatever the node settings are.
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "IsValidWizard");
			}
			{
				var variable = new Variable(varsPart);
                // The node's own SDT property is resolved against the designer part's model; the
                // as cast gives null when the resolved object is not an SDT.
                SDT sdt = this.SDT.GetKBObject(FormDesignerPart.Model) as SDT;
                // The helper gives the new variable its type from the SDT resolved above, and the
                // result is then yielded as WizardSDT.
                CommonHelpers.DefineVariableOnSDT(variable, sdt);
                yield return new FormVariable(variable, "WizardSDT");
			}
			{
				var variable = new Variable(varsPart);
                // The K2BWizardSteps type is looked up once by qualified name in the same model
                // and is then shared by both Steps and Step.
                SDT wizardSDTKBObject = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
                CommonHelpers.DefineVariableOnSDT(variable, wizardSDTKBObject);
                yield return new FormVariable(variable, "Steps");

                // A new Variable is built here instead of reusing the one already yielded as
                // Steps, so Step gets its own object.
                variable = new Variable(varsPart);
                // Step is typed on the K2BWizardStepsItem level of that SDT, not on the SDT as a
                // whole as Steps is.
                CommonHelpers.DefineVariableOnSDTLevel(variable, wizardSDTKBObject, "K2BWizardStepsItem");
                yield return new FormVariable(variable, "Step");
			}
			{
				// yield break ends the entire iterator, not just this block. When
				// ShouldContainConditionalStep returns false, IncreaseStep, IsWizardStepAvailable
				// and AuxIndex are all left out, and eight variables are yielded. When it returns
				// true, all eleven are yielded.
				if (! this.ShouldContainConditionalStep())
					yield break;

				var variable = new Variable(varsPart);
                // IncreaseStep is a Boolean flag and is produced only on the conditional-step
                // path.
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "IncreaseStep");
			}
			{
				var variable = new Variable(varsPart);
                // IsWizardStepAvailable is reached only when the conditional-step check above
                // passed.
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "IsWizardStepAvailable");
			}
			{
				var variable = new Variable(varsPart);
                // AuxIndex is the last variable yielded. It is declared VARCHAR, and like the two
                // before it, it exists only when the node contains a conditional step.
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "AuxIndex");
			}
		}
		#endregion Specific_IVariableGenerator


	}


}
