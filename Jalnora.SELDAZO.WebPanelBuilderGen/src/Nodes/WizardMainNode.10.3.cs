/*
 * Defines a wizard node for the web panel designer. Class-level attributes register the node and
 * declare, by key, the routines, events, controls and variables a wizard uses, each with a name
 * template built around {InternalName}. GetVariables supplies the typed form variables behind the
 * variable keys. It is a lazy iterator that builds one Variable per key on the given
 * VariablesPart. It types the step-tracking variables as Boolean, integer or text, and types the
 * three SDT-based ones from knowledge base objects found through FormDesignerPart.Model, adding
 * three more only when ShouldContainConditionalStep returns true.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Artech.Architecture.Common.Attributes;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Diagnostics;
    using Artech.Architecture.Common.InternalName;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.Common.Versioning;
    using Artech.Architecture.UI.Framework.Controls;
    using Artech.Common.Helpers.Structure;
    using Artech.Core.Common.Commands;
    using Artech.Core.UI.Framework.CommandGroups;
    using Artech.Core.UI.Framework.Commands;
    using Artech.Core.UI.Framework.Properties;
    using Artech.Core.UI.Framework.Services;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.AppGeneratorHelpers;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Nodes;
    using Jalnora.SELDAZO.Common.Nodes.Internal;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Udm.Framework;
    using Artech.Udm.Framework.References;
    using Artech.Udm.Framework.ReverseEngineering;
    using LanviRa.Resources;

    // InternalName is hidden in the designer and described as "Wizard". In the MethodDef,
    // ControlDef and VariableDef attributes that follow, the first argument is the key and the
    // quoted template gives the generated name. For an instance with internal name W1, the Next
    // control becomes Next_W1 and the DoNext routine becomes 'DoNext(W1)'. The GlobalWizardNext
    // event and U_GlobalWizardNext routine have no {InternalName} in their templates, so every
    // wizard instance maps them to the same name.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription="Wizard")]
    [MethodDef("DoNext", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Frame, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "Icon_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "Description_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Frame, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "Previous_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "Next_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "Finish_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}", true)]

	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}", true)]


	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Because this is an iterator, no Variable is created until the caller enumerates the
		// result, and each new enumeration rebuilds them all and repeats the SDT lookups. The
		// string passed with each FormVariable is a VariableDef key, not the final name:
		// "IsValidWizard" matches the key whose template is IsValid_{InternalName}. Eight
		// variables always come out, and with conditional steps all eleven declared keys are
		// covered.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// Each key gets its own Variable built on varsPart; the local is reassigned rather
			// than reused, and the type is set before the FormVariable is yielded.
			Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			// IsFinish is yielded first; the order of the yields here is the order the caller
			// receives them in.
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "IsFinish");

			// WizardStep and StepNumber are both plain integers, while WizardData after them is
			// text-typed.
			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.INT;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "WizardStep");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.INT;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "StepNumber");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "WizardData");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "IsValidWizard");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			// Unlike Steps, the wizard SDT is not looked up by a fixed name but taken from
			// SDT.GetKBObject for the current model. The as cast gives null when the result is not
			// an SDT of this type, and that null reaches DefineVariableOnSDTOrBC unchanged.
			Jalnora.Genexus.Common.Objects.SDT wizardSdt = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			// The variable's type comes from the SDT as a whole here, not from one of its levels
			// as with Step below.
			CommonHelpers.DefineVariableOnSDTOrBC(variable, wizardSdt);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "WizardSDT");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			// The steps collection type is looked up by the fixed name "SELDAZOWizardSteps", so
			// that SDT must exist in the knowledge base. If the lookup finds nothing, stepsSdt is
			// null and is passed to both this definition and the item-level definition below.
			Jalnora.Genexus.Common.Objects.SDT stepsSdt = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("SELDAZOWizardSteps"));
			// Steps is typed with the same whole-SDT call used for WizardSDT above, only with the
			// collection type in place of the wizard SDT.
			CommonHelpers.DefineVariableOnSDTOrBC(variable, stepsSdt);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Steps");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			// Step is typed as one item of the steps collection, the "SELDAZOWizardStepsItem"
			// level, so that generated code can iterate over Steps into it. It reuses stepsSdt
			// rather than looking the type up again, so Step and Steps always share one type.
			CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, stepsSdt, "SELDAZOWizardStepsItem");
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Step");

			// When ShouldContainConditionalStep returns false, yield break ends the sequence right
			// after Step. The caller then receives eight variables, and IncreaseStep,
			// IsWizardStepAvailable and AuxIndex are never created. The check runs only when
			// enumeration reaches this point, after the first eight have already been yielded.
			if (!ShouldContainConditionalStep())
				yield break;

			// The three conditional-step variables are two Booleans, IncreaseStep and
			// IsWizardStepAvailable, and one integer index.
			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "IncreaseStep");

			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.Boolean;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "IsWizardStepAvailable");

			// AuxIndex is an integer; for internal name W1 its VariableDef template gives
			// Index_W1, so the key and the generated name differ.
			variable = new Jalnora.Genexus.Common.Variable(varsPart);
			variable.Type = Jalnora.Genexus.Common.eDBType.INT;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "AuxIndex");
		}
	}
}
