/*
 * Declares, through attributes, the subroutines, events, controls and variables that a wizard node
 * adds to a web form, and supplies here the variables to create and a rule for method visibility.
 * GetVariables is an iterator that yields one FormVariable per VariableDef id on the class. Eight
 * of them are always produced, typed as boolean, numeric, long text or structured data types
 * looked up in the form's model. The other three are added only when ShouldContainConditionalStep
 * returns true. UserHoldChangeMethodVisibility matches a code fragment to a MethodDef by comparing
 * the fragment's name with the attribute's InternalId.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.General;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below contains {InternalName}, so the events, controls and variables of
	// two wizard nodes on one form get distinct names. U_WizardNext and
	// GlobalEvents.SELDAZO_WizardNext are the exceptions and are the same for every node.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof (Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("GoToStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	
	[MethodDef("DoNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]

	[MethodDef("Cancel", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]

	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]

	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Runs lazily as an iterator. Nothing, including the SDT lookups and the
		// ShouldContainConditionalStep check, executes until the caller enumerates, and it runs
		// again on each enumeration. The second FormVariable argument is always a VariableDef id
		// from the class attributes, e.g. "WizardStep" pairs with the template
		// WizardStep_{InternalName}. All 11 VariableDef ids are yielded when the conditional
		// branch runs, 8 otherwise.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart) {
			// One local is reused, but a new Variable is assigned before every yield, so no two
			// yielded FormVariables share one Variable instance.
			Variable var;

			// Each Variable is built against the passed VariablesPart, and its type is set before
			// the object is yielded.
			var = new Variable(varsPart);
			var.Type = eDBType.BOOLEAN;
			// IsFinish is boolean; its id pairs with the IsFinish_{InternalName} template.
			yield return new FormVariable(var, "IsFinish");
			var = new Variable(varsPart);
			var.Type = eDBType.NUMERIC;
			// WizardStep and StepNumber are both plain numeric variables.
			yield return new FormVariable(var, "WizardStep");
			var = new Variable(varsPart);
			var.Type = eDBType.NUMERIC;
			yield return new FormVariable(var, "StepNumber");
			var = new Variable(varsPart);
			var.Type = eDBType.LONGVARCHAR;
			// WizardData is long text (LONGVARCHAR) rather than a structured type.
			yield return new FormVariable(var, "WizardData");
			var = new Variable(varsPart);
			var.Type = eDBType.BOOLEAN;
			// IsValidWizard pairs with the template IsValid_{InternalName}, whose name differs
			// from its id.
			yield return new FormVariable(var, "IsValidWizard");
			var = new Variable(varsPart);
			// WizardSDT is typed on whatever SDT.GetKBObject returns for the form's model. The as
			// cast makes sdt null when that object is not an SDT.
			SDT sdt = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDT(var, sdt);
			yield return new FormVariable(var, "WizardSDT");
			var = new Variable(varsPart);
			// The Steps type is fetched by its qualified name, SELDAZOWizardSteps, from the same
			// model. It is held in type because Step below reuses it.
			SDT type = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(var, type);
			// Steps carries the whole SDT, while Step on the next variable carries only one item
			// level of it.
			yield return new FormVariable(var, "Steps");
			var = new Variable(varsPart);
			// Step is typed on the SELDAZOWizardStepsItem level of the same SDT, which makes it
			// one element of Steps.
			CommonHelpers.DefineVariableOnSDTLevel(var, type, "SELDAZOWizardStepsItem");
			// Step is the last variable that is always yielded. Enumeration ends here when the
			// check below is false.
			yield return new FormVariable(var, "Step");

			// Only forms that need conditional steps get IncreaseStep, IsWizardStepAvailable and
			// AuxIndex. Without this branch, a VariableDef template such as Index_{InternalName}
			// would have no variable produced for it.
			if (ShouldContainConditionalStep()) {
				var = new Variable(varsPart);
				var.Type = eDBType.BOOLEAN;
				// IncreaseStep and IsWizardStepAvailable are boolean flags; AuxIndex, yielded
				// last, is numeric.
				yield return new FormVariable(var, "IncreaseStep");
				var = new Variable(varsPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "IsWizardStepAvailable");
				var = new Variable(varsPart);
				var.Type = eDBType.NUMERIC;
				yield return new FormVariable(var, "AuxIndex");
			}
		}

		// Returns true only for a MethodCode fragment whose Name equals method.InternalId. For a
		// DoNext MethodDef, a MethodCode named exactly that InternalId matches; any fragment of
		// another type returns false.
		protected override bool UserHoldChangeMethodVisibility(MethodDefAttribute method, CodeFragment fragment) {
			// The is test runs first, so the as cast that follows never yields null, and
			// short-circuit && skips the name comparison for other fragment types.
			return
				fragment is MethodCode &&
				((fragment as MethodCode).Name == method.InternalId);
		}
	}
}
