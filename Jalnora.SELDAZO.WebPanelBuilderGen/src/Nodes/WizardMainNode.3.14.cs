/*
 * Describes a wizard node for a web-form designer. The attribute list on the class maps each
 * logical name for a generated event, routine, control or variable to a name template. Define
 * builds the typed definitions behind the variable entries. Define is a lazy iterator, so each
 * variable is built only as the caller enumerates, including the SDT lookups against the form
 * designer part's model. Eight variables are always produced, and three more are added when
 * ShouldContainConditionalStep returns true, for eleven in that case.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Print;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorData.PartWriter;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.SDWriter;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Editors.UI.Node;
using EstiloBootstrap;
using LanviRa.Resources;
using LanviRa.WebPanelBuilder;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Nodes;
using System.Collections;
using K2BWebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.Wizard;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region WizardMainNode

	// Each MethodDef, ControlDef and VariableDef pairs a logical name, such as the names Define
	// yields, with a generated-name template. Each template embeds {InternalName}, so the
	// generated names carry the node's internal name; for example, AuxIndex maps to
	// Index_{InternalName}. The NodeDefinition settings hide the internal name and label it
	// Wizard.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main",
		typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Wizard"
	)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("LoadStep", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
	[ControlDef("Icon", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Node, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Node, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Yields one FormVariable per logical variable name, and every name used here matches a
		// VariableDef first argument on the class. Every Variable is constructed with the same
		// varsPart. Because this is an iterator, nothing runs until enumeration, and a caller that
		// stops early never reaches the SDT lookups further down.
		public IEnumerable<FormVariable> Define(string varsPart)
		{
			// A new Variable is created before each yield so each yielded entry keeps its own Type
			// and SDT setting instead of sharing one object with the entries that follow.
			Variable variable = new Variable(varsPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "IsFinish");

			variable = new Variable(varsPart);
			variable.Type = eDBType.INT;
			yield return new FormVariable(variable, "WizardStep");

			variable = new Variable(varsPart);
			variable.Type = eDBType.INT;
			yield return new FormVariable(variable, "StepNumber");

			variable = new Variable(varsPart);
			variable.Type = eDBType.VARCHAR;
			// WizardData is the only plain text variable among the fixed ones; no length is set on
			// it here, only the VARCHAR type.
			yield return new FormVariable(variable, "WizardData");

			variable = new Variable(varsPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "IsValidWizard");

			variable = new Variable(varsPart);
			// The wizard's own SDT comes from the node's SDT property resolved against the form
			// designer part's model. The as cast gives null when the resolved object is not an
			// SDT, and that result goes straight into DefineVariableOnSDT without a check here.
			SDT wizardSDT = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDT(variable, wizardSDT);
			yield return new FormVariable(variable, "WizardSDT");

			variable = new Variable(varsPart);
			// Steps is based on a fixed SDT found by qualified name in the same model, independent
			// of the node's own SDT setting. structureSDT is kept so the next variable can be
			// typed from the same structure without a second lookup.
			SDT structureSDT = Jalnora.Genexus.Common.Objects.SDT.Get(this.FormDesignerPart.Model, new QualifiedName("K2BWizardSteps")) as SDT;
			CommonHelpers.DefineVariableOnSDT(variable, structureSDT);
			yield return new FormVariable(variable, "Steps");

			variable = new Variable(varsPart);
			// Step reuses structureSDT but is typed on its level named K2BWizardStepsItem, so it
			// describes one element of the structure that Steps is built on rather than the whole
			// structure.
			CommonHelpers.DefineVariableOnSDTLevel(variable, structureSDT, "K2BWizardStepsItem");
			yield return new FormVariable(variable, "Step");

			// The last three variables are emitted only when ShouldContainConditionalStep returns
			// true. Otherwise enumeration ends right after Step with eight entries. When it is
			// true, the caller receives eleven.
			if (ShouldContainConditionalStep())
			{
				variable = new Variable(varsPart);
				// IncreaseStep and IsWizardStepAvailable are both Boolean flags and, like
				// AuxIndex, exist only in the conditional case, while their VariableDef attributes
				// are declared on the class regardless.
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "IncreaseStep");

				variable = new Variable(varsPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "IsWizardStepAvailable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.INT;
				// AuxIndex is only the logical name. Its VariableDef template is
				// Index_{InternalName}, so the generated variable name starts with Index rather
				// than AuxIndex; search for that prefix in generated code.
				yield return new FormVariable(variable, "AuxIndex");
			}
		}
	}

	#endregion
}
