/*
 * Declares a form-designer node through its attributes: each ControlDef, VariableDef and method
 * attribute pairs a logical name with a name template that carries the {InternalName} token.
 * GetVariables builds the typed variables behind the VariableDef entries. Every logical variable
 * name it yields matches one VariableDef name, so the two lists must be edited together. The class
 * is partial and implements several generator interfaces; of their members, only GetVariables
 * appears here.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using System.Drawing;
using LanviRa.Resources;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.WebPanelBuilder.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Attr = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.LayoutDataProviders;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every entry below uses the same pattern: a logical name first, then a template with
	// {InternalName}. The method templates differ in form: most are quoted, as in
	// 'Next({InternalName})', one is a dotted control event such as
	// TextBlock_Title_{InternalName}.Click, and one is a fixed GlobalEvents name with no token.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	#region Controls
	[ControlDefAttribute("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Control, "TableMainWizard_{InternalName}", true)]
	[ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Control, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "StepComponent_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "Icon_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "Description_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "Previous_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "Next_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "Finish_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Control, "TitleCell_Title_{InternalName}", true)]
	#endregion
	#region Variables
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}", true)]
	#endregion
	#region Methods
	[Attr("Next", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "'Next({InternalName})'", true)]
	[Attr("Previous", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "'Previous({InternalName})'", true)]
	[Attr("DoNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'DoNext({InternalName})'", true)]
	[Attr("DoPrevious", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'DoPrevious({InternalName})'", true)]
	[Attr("Finish", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "'Finish({InternalName})'", true)]
	[Attr("Cancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "'Cancel({InternalName})'", true)]
	[Attr("ToggleSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'ToggleCollapsibleSection({InternalName})'", true)]
	[Attr("LoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'LoadStep({InternalName})'", true)]
	[Attr("GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2B_WizardNext", true)]
	[Attr("InitializeWizardSDT", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'U_InitializeWizardSDT({InternalName})'", true)]
	[Attr("LoadConditionalStepControler", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'LoadConditionalStepController({InternalName})'", true)]
	[Attr("GoToStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'GoToStep({InternalName})'", true)]

	//Native
	[Attr("TitleClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "TextBlock_Title_{InternalName}.Click", true)]
	[Attr("CollapsibleImageClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "CollapsibleImage_{InternalName}.Click", true)]
	//User
	[Attr("U_GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'U_WizardNext'", true)]
	[Attr("UserAfterCompleteSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'U_AfterComplete({InternalName})'", true)]
	[Attr("UserBeforeCompleteWizard", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'U_BeforeComplete({InternalName})'", true)]
	[Attr("UserLoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'U_LoadStep({InternalName})'", true)]
	#endregion
	public partial class WizardMainNode : BaseDesignerNode,
								  IAbstractWebFormGenerator,
								  INodeGetDefaultValue,
								  Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
								  IVariablesGenerator,
								  IMethodsGenerator,
								  INodeIsVisibleProperty,
								  IDynamicMethodsGenerator,
								  ICardComponent
	{

		#region Variables
		// An iterator, so nothing runs until the caller enumerates the result. Each enumeration
		// builds new Variable objects and repeats both SDT lookups. It yields eight variables
		// every time, and three more when ShouldContainConditionalStep returns true, for eleven in
		// all. The yielded names cover every VariableDef logical name on the class.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// The local is reassigned to a new Variable before each yield. Each yielded
			// FormVariable therefore wraps its own object, and setting the next variable's Type
			// does not touch one already handed to the caller.
			Variable var = new Variable(varsPart);
			var.Type = eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsFinish");
			var = new Variable(varsPart);
			// WizardStep and StepNumber are both plain NUMERIC. Any length or decimal settings
			// beyond the type are left at whatever a new Variable starts with.
			var.Type = eDBType.NUMERIC;
			yield return new FormVariable(var, "WizardStep");
			var = new Variable(varsPart);
			var.Type = eDBType.NUMERIC;
			yield return new FormVariable(var, "StepNumber");
			var = new Variable(varsPart);
			// WizardData takes the long character type, not a bounded one, so its contents are not
			// limited by a declared character length here.
			var.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(var, "WizardData");
			var = new Variable(varsPart);
			var.Type = eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsValidWizard");

			var = new Variable(varsPart);
			// The node's SDT reference is resolved against the designer part's model. The as cast
			// gives null when the object found is not an SDT. That null is passed unchanged to
			// DefineVariableOnSDT, which decides what then happens to WizardSDT's type.
			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			CommonHelpers.DefineVariableOnSDT(var, sdt);
			yield return new FormVariable(var, "WizardSDT");

			var = new Variable(varsPart);
			// Unlike WizardSDT, this SDT is found by the fixed qualified name K2BWizardSteps, not
			// through a node property. The same one is used for both Steps and Step.
			Jalnora.Genexus.Common.Objects.SDT steps = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(var, steps);
			yield return new FormVariable(var, "Steps");
			var = new Variable(varsPart);
			// Step is typed on the K2BWizardStepsItem level of that SDT, so it holds one element
			// of the Steps collection rather than the whole collection.
			CommonHelpers.DefineVariableOnSDTLevel(var, steps, "K2BWizardStepsItem");
			yield return new FormVariable(var, "Step");

			// This check runs only when enumeration reaches it, after the first eight variables
			// have been consumed. A caller that stops early never calls
			// ShouldContainConditionalStep.
			if (ShouldContainConditionalStep())
			{
				// IncreaseStep, IsWizardStepAvailable and AuxIndex exist only in the
				// conditional-step case. Their VariableDef entries stay declared on the class
				// whether or not these variables are yielded.
				var = new Variable(varsPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "IncreaseStep");
				var = new Variable(varsPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "IsWizardStepAvailable");
				var = new Variable(varsPart);
				var.Type = eDBType.NUMERIC;
				// AuxIndex is NUMERIC, like WizardStep and StepNumber.
				yield return new FormVariable(var, "AuxIndex");
			}
		}
		#endregion


	}
}
