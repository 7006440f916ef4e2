/*
 * Declares the generated surface of a wizard designer node (its methods, events, variables and
 * controls) through class-level attributes whose name templates are filled in for each node
 * instance. This part of the partial class also implements the closing step of abstract web-form
 * generation. It hands that step to CardComponentGeneratorHelper, passing on the same
 * StringBuilder the caller is assembling. No other state flows between the caller and the helper
 * here.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Jalnora.SELDAZO.ObjectDesigner.Interop.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Websockets;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// MethodDef entries marked Event declare the wizard's button and global events. NonMandatory
	// entries declare subroutines, and Public or Private sets their visibility. Every VariableDef
	// and ControlDef template, and every MethodDef template except U_GlobalWizardNext and
	// GlobalWizardNext, contains {InternalName}. Each generated name therefore carries this node's
	// internal name, while those two global entries keep one fixed name. InternalNameVisible is
	// false, so the internal name is declared hidden behind the description "Wizard". ConfirmNo is
	// the only MethodDef given an extra trailing false argument. The controls include two
	// containers, TableMainWizard and the responsive main-attributes table; the rest are basic
	// controls.
	[NodeDefinition("WizardMain", false, "Wizard_main", InternalNameDescription = "Wizard", InternalNameVisible = false)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Public, "'U_WizardNext'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext")]
	[MethodDef("LoadStep", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'")]
	[MethodDef("DoPrevious", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'")]
	[MethodDef("FinishSub", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'")]
	[MethodDef("GoToStep", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'")]
	[MethodDef("ConfirmNo", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.NonMandatory, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'")]
	
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Protected, "IsValid_{InternalName}")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Protected, "IncreaseStep_{InternalName}")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Protected, "IsFinish_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Protected, "StepNumber_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Protected, "Steps_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Protected, "IsWizardStepAvailable_{InternalName}")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Protected, "WizardSDT_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Protected, "WizardStep_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.Protected, "Step_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Protected, "Index_{InternalName}")]

	[ControlDef("WizardStepComponent", ControlType_Enum.Basic, ControlVisibilityType_Enum.Protected, "StepComponent_{InternalName}")]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Basic, ControlVisibilityType_Enum.Protected, "K2BWizardStepsUC_{InternalName}")]
	[ControlDef("Next", ControlType_Enum.Basic, ControlVisibilityType_Enum.Protected, "Next_{InternalName}")]
	[ControlDef("Previous", ControlType_Enum.Basic, ControlVisibilityType_Enum.Protected, "Previous_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.Basic, ControlVisibilityType_Enum.Protected, "Cancel_{InternalName}")]
	[ControlDef("Finish", ControlType_Enum.Basic, ControlVisibilityType_Enum.Protected, "Finish_{InternalName}")]
	[ControlDef("Description", ControlType_Enum.Basic, ControlVisibilityType_Enum.Protected, "Description_{InternalName}")]
	[ControlDef("TableMainWizard", ControlType_Enum.Container, ControlVisibilityType_Enum.Protected, "TableMainWizard_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Container, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
	{

		// Ends the abstract web form for this node. The whole step is delegated to
		// CardComponentGeneratorHelper, and only the code builder is passed to it, not the info
		// dictionary. Any change to how this node's web form closes must therefore be made in that
		// helper, not here.
		public void AppendAbstractWebFormEnd(StringBuilder code, IDictionary<string, AbstractWebFormControlInfo> info)
		{
			// The helper writes into the caller's StringBuilder directly, so its output becomes
			// part of the same generated form text that earlier generation steps have built.
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(code);
		}

	}
}
