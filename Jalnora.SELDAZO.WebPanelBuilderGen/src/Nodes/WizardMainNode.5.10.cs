/*
 * Supplies the variables that a wizard node adds to a generated web form, as one part of a partial
 * class whose attributes declare the node's controls, variables and methods by logical name and
 * name pattern. GetVariables is an iterator: it creates each variable against the given variables
 * part, sets its type, and wraps it with a logical name. Each of those names matches the first
 * argument of one VariableDefAttribute on the class. Eight variables are always produced. Three
 * more follow only when ShouldContainConditionalStep returns true, and nothing runs until the
 * caller starts enumerating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core.UI.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.GridQuery.UI;
using Artech.Genexus.Common.Options;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Navigator.Services;
using Jalnora.SELDAZO.ObjectDesigner.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Commands.ObjectReference;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Artech.Packages.K2B.Editors.UI.DesignSurfaceUtilities;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Artech.Common.Helpers.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef attribute pairs a logical name with a pattern.
    // Most patterns embed {InternalName}. The GlobalWizardNext pattern
    // "GlobalEvents.K2B_WizardNext" and the U_GlobalWizardNext pattern "'U_WizardNext'" do not, so
    // those two names stay the same whatever the node's internal name is. Renaming a logical name
    // here means renaming the matching string in GetVariables too, such as "IsFinish" or "Steps".
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
      InternalNameVisible = false,
      InternalNameDescription = "Wizard")]
	
	[MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalPublic, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDefAttribute("TitleClick", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalPublic, "TextBlock_Title_{InternalName}.Click", true)]
	
	[ControlDefAttribute("Icon", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "Icon_{InternalName}", true)]
	[ControlDefAttribute("CollapsibleImageContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDefAttribute("CollapsibleImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "CollapsibleImage_{InternalName}", true)]
	[VariableDefAttribute("IncreaseStep", VariableVisibilityType_Enum.InternalPublic, "IncreaseStep_{InternalName}", true)]
	[ControlDefAttribute("TitleCell", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "TitleCell_Title_{InternalName}", true)]
	
	[ControlDefAttribute("TitleContainerTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "TitleContainerTable_{InternalName}", true)]
	[ControlDefAttribute("Previous", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "Previous_{InternalName}", true)]
	[ControlDefAttribute("Finish", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "Finish_{InternalName}", true)]
    [ControlDefAttribute("WizardStepComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "StepComponent_{InternalName}", true)]
	[ControlDefAttribute("Description", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "Description_{InternalName}", true)]
	[ControlDefAttribute("Cancel", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "Cancel_{InternalName}", true)]
	[ControlDefAttribute("Next", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "Next_{InternalName}", true)]
	
	[VariableDefAttribute("WizardSDT", VariableVisibilityType_Enum.InternalPublic, "WizardSDT_{InternalName}", true)]
	[VariableDefAttribute("IsValidWizard", VariableVisibilityType_Enum.InternalPublic, "IsValid_{InternalName}", true)]
	[ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.GridContainer, ControlVisibilityType_Enum.InternalPublic, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDefAttribute("TableMainWizard", ControlType_Enum.GridContainer, ControlVisibilityType_Enum.InternalPublic, "TableMainWizard_{InternalName}", true)]
	[VariableDefAttribute("WizardStep", VariableVisibilityType_Enum.InternalPublic, "WizardStep_{InternalName}", true)]
	[VariableDefAttribute("StepNumber", VariableVisibilityType_Enum.InternalPublic, "StepNumber_{InternalName}", true)]
	[VariableDefAttribute("AuxIndex", VariableVisibilityType_Enum.InternalPublic, "Index_{InternalName}", true)]
	[VariableDefAttribute("Step", VariableVisibilityType_Enum.InternalPublic, "Step_{InternalName}", true)]
	[VariableDefAttribute("IsWizardStepAvailable", VariableVisibilityType_Enum.InternalPublic, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDefAttribute("IsFinish", VariableVisibilityType_Enum.InternalPublic, "IsFinish_{InternalName}", true)]
	[ControlDefAttribute("TitleTextblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "TextBlock_Title_{InternalName}", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.InternalPublic, "WizardData_{InternalName}", true)]
	[VariableDefAttribute("Steps", VariableVisibilityType_Enum.InternalPublic, "Steps_{InternalName}", true)]
	[ControlDefAttribute("K2BWizardStepsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.InternalPublic, "K2BWizardStepsUC_{InternalName}", true)]
	
	[MethodDefAttribute("UserLoadStep", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPrivate, "'U_LoadStep({InternalName})'", true)]
	[MethodDefAttribute("GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalPublic, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDefAttribute("LoadStep", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPublic, "'LoadStep({InternalName})'", true)]
	[MethodDefAttribute("ToggleSubroutine", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPublic, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDefAttribute("U_GlobalWizardNext", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPrivate, "'U_WizardNext'", true)]
	[MethodDefAttribute("GoToStep", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPublic, "'GoToStep({InternalName})'", true)]
	[MethodDefAttribute("UserAfterCompleteSub", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPrivate, "'U_AfterComplete({InternalName})'", true)]
	[MethodDefAttribute("DoPrevious", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPublic, "'DoPrevious({InternalName})'", true)]
	[MethodDefAttribute("UserBeforeCompleteWizard", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPrivate, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDefAttribute("DoNext", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPublic, "'DoNext({InternalName})'", true)]
	[MethodDefAttribute("Cancel", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalPublic, "'Cancel({InternalName})'", true)]
	[MethodDefAttribute("InitializeWizardSDT", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPrivate, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDefAttribute("Next", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalPublic, "'Next({InternalName})'", true)]
	[MethodDefAttribute("Previous", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalPublic, "'Previous({InternalName})'", true)]
	[MethodDefAttribute("Finish", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalPublic, "'Finish({InternalName})'", true)]
	[MethodDefAttribute("LoadConditionalStepControler", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.InternalPublic, "'LoadConditionalStepController({InternalName})'", true)]	
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Implemented explicitly, so it is reachable only through an IVariablesGenerator
		// reference. Being an iterator, the body runs step by step as the caller enumerates. The
		// model lookups for WizardSDT and Steps therefore happen only when enumeration reaches
		// them, and the conditional check runs only after the first eight variables have been
		// taken.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varsPart)
		{
			// Only the type is set on each plain variable here; length and other attributes keep
			// whatever the Variable constructor leaves.
			Variable vars10 = new Variable(varsPart);
			vars10.Type = eDBType.BOOLEAN;
			yield return new FormVariable(vars10, "IsFinish");

			// WizardStep and StepNumber are both numeric but are separate variables, declared as
			// "WizardStep_{InternalName}" and "StepNumber_{InternalName}".
			Variable vars = new Variable(varsPart);
			vars.Type = eDBType.NUMERIC;
			yield return new FormVariable(vars, "WizardStep");

			Variable vars6 = new Variable(varsPart);
			vars6.Type = eDBType.NUMERIC;
			yield return new FormVariable(vars6, "StepNumber");

			// WizardData is the one character-typed variable in the set.
			Variable vars11 = new Variable(varsPart);
			vars11.Type = eDBType.CHARACTER;
			yield return new FormVariable(vars11, "WizardData");

			// The logical name "IsValidWizard" maps to the pattern "IsValid_{InternalName}", not
			// to a name built from the logical name itself.
			Variable vars2 = new Variable(varsPart);
			vars2.Type = eDBType.BOOLEAN;
			yield return new FormVariable(vars2, "IsValidWizard");

			// The structure type comes from the node's own SDT property, resolved to a KB object
			// in the form designer part's model. The "as SDT" cast gives null when that object is
			// not an SDT, and the result is passed on without a check.
			Variable varsSdt = new Variable(varsPart);
			CommonHelpers.DefineVariableOnSDT(varsSdt, this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT);
			yield return new FormVariable(varsSdt, "WizardSDT");

			Variable vars12 = new Variable(varsPart);
			// Unlike WizardSDT, this structure is looked up by the fixed qualified name
			// "K2BWizardSteps" rather than taken from a node property. The same instance is reused
			// for Step below.
			SDT sdt = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(vars12, sdt);
			yield return new FormVariable(vars12, "Steps");

			Variable vars8 = new Variable(varsPart);
			// Step is typed on the "K2BWizardStepsItem" level of the Steps structure, so it holds
			// a single item of that collection rather than the whole collection.
			CommonHelpers.DefineVariableOnSDTLevel(vars8, sdt, "K2BWizardStepsItem");
			yield return new FormVariable(vars8, "Step");

			// yield break ends the sequence here, so when ShouldContainConditionalStep is false
			// the caller gets exactly eight variables. The three below are declared on the class
			// regardless, but they are only generated for wizards with a conditional step.
			if (!this.ShouldContainConditionalStep())
				yield break;

			// IncreaseStep is declared with the pattern "IncreaseStep_{InternalName}" and is typed
			// boolean.
			Variable vars5 = new Variable(varsPart);
			vars5.Type = eDBType.BOOLEAN;
			yield return new FormVariable(vars5, "IncreaseStep");

			// IsWizardStepAvailable is a boolean, produced only in the conditional-step case.
			Variable vars9 = new Variable(varsPart);
			vars9.Type = eDBType.BOOLEAN;
			yield return new FormVariable(vars9, "IsWizardStepAvailable");

			// The logical name "AuxIndex" maps to the pattern "Index_{InternalName}". It is the
			// only numeric variable in the conditional group.
			Variable vars7 = new Variable(varsPart);
			vars7.Type = eDBType.NUMERIC;
			yield return new FormVariable(vars7, "AuxIndex");
		}
	}
}
