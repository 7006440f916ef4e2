/*
 * Describes the designer node for a multi-step wizard and lists the commands the designer offers
 * for it. The class attributes declare the node's generated methods, variables and controls, each
 * with a name template that contains {InternalName}, so several wizards on one panel get distinct
 * names. The command list is built from the node's current state: always a step-creation command,
 * then optional commands that depend on whether an after-complete panel or SDT is set and whether
 * attributes already exist. The class is partial, so this file holds only the attributes and the
 * command list.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below contains the {InternalName} placeholder; for example,
	// Next_{InternalName} becomes a distinct button name for each wizard instance. The final
	// boolean argument is true for every declaration here except ConfirmNo, which passes false.
	// Core methods use MethodType_Enum.CoreNotChange, and user hooks use names prefixed with U_
	// and VisibleUserEditable visibility.
	[NodeDefinition("WizardMain",
		false,
		@"LanviRa.Resources.Icons, Wizard_Main",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Wizard"
		)]
	[MethodDef("U_GlobalWizardNext",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleUserEditable,
		@"'U_WizardNext'",
		true
		)]
	[MethodDef("GlobalWizardNext",
		MethodType_Enum.CoreNotChange,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"GlobalEvents.SELDAZO_WizardNext",
		true
		)]
	[MethodDef("UserBeforeCompleteWizard",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleUserEditable,
		@"'U_BeforeComplete({InternalName})'",
		true
		)]
	[MethodDef("UserLoadStep",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleUserEditable,
		@"'U_LoadStep({InternalName})'",
		true
		)]
	[MethodDef("GoToStep",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'GoToStep({InternalName})'",
		true
		)]
	[MethodDef("DoPrevious",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'DoPrevious({InternalName})'",
		true
		)]
	[MethodDef("DoNext",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'DoNext({InternalName})'",
		true
		)]
	[VariableDef("AuxIndex",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"Index_{InternalName}",
		true
		)]
	[MethodDef("Previous",
		MethodType_Enum.CoreNotChange,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'Previous({InternalName})'",
		true
		)]
	[VariableDef("IncreaseStep",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"IncreaseStep_{InternalName}",
		true
		)]
	[MethodDef("UserAfterCompleteSub",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleUserEditable,
		@"'U_AfterComplete({InternalName})'",
		true
		)]
	[MethodDef("FinishSub",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'FinishSub({InternalName})'",
		true
		)]
	[MethodDef("Finish",
		MethodType_Enum.CoreNotChange,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'Finish({InternalName})'",
		true
		)]
	[ControlDef("Finish",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.VisibleNotEditable,
		"Finish_{InternalName}"
		,true
		)]
	[MethodDef("LoadStep",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'LoadStep({InternalName})'",
		true
		)]
	[MethodDef("InitializeWizardSDT",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleUserEditable,
		@"'U_InitializeWizardSDT({InternalName})'",
		true
		)]
	[MethodDef("LoadConditionalStepControler",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'LoadConditionalStepController({InternalName})'",
		true
		)]
	[VariableDef("WizardSDT",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"WizardSDT_{InternalName}",
		true
		)]
	[ControlDef("WizardStepComponent",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.VisibleNotEditable,
		"StepComponent_{InternalName}"
		,true
		)]
	[ControlDef("Cancel",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.VisibleNotEditable,
		"Cancel_{InternalName}"
		,true
		)]
	[ControlDef("SELDAZOWizardStepsUC",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.VisibleNotEditable,
		"SELDAZOWizardStepsUC_{InternalName}"
		,true
		)]
	[VariableDef("StepNumber",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"StepNumber_{InternalName}",
		true
		)]
	[VariableDef("IsWizardStepAvailable",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"IsWizardStepAvailable_{InternalName}",
		true
		)]
	[VariableDef("WizardStep",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"WizardStep_{InternalName}",
		true
		)]
	[MethodDef("Next",
		MethodType_Enum.CoreNotChange,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'Next({InternalName})'",
		true
		)]
	[MethodDef("ConfirmNo",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleUserEditable,
		@"'U_ConfirmNo({InternalName})'",
		false
		)]
	[VariableDef("WizardData",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"WizardData_{InternalName}",
		true
		)]
	[VariableDef("Step",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"Step_{InternalName}",
		true
		)]
	[ControlDef("TableMainWizard",
		ControlType_Enum.Table,
		ControlVisibilityType_Enum.VisibleNotEditable,
		"TableMainWizard_{InternalName}"
		,true
		)]
	[ControlDef("ResponsiveTable_ContainerNode",
		ControlType_Enum.Table,
		ControlVisibilityType_Enum.VisibleNotEditable,
		"ResponsiveTable_MainAttributes_{InternalName}"
		,true
		)]
	[VariableDef("Steps",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"Steps_{InternalName}",
		true
		)]
	[VariableDef("IsFinish",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"IsFinish_{InternalName}",
		true
		)]
	[ControlDef("Previous",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.VisibleNotEditable,
		"Previous_{InternalName}"
		,true
		)]
	[ControlDef("Description",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.VisibleNotEditable,
		"Description_{InternalName}"
		,true
		)]
	[VariableDef("IsValidWizard",
		VariableVisibilityType_Enum.VisibleNotEditable,
		@"IsValid_{InternalName}",
		true
		)]
	[MethodDef("UserFinishWizard",
		MethodType_Enum.Show,
		MethodVisibilityType_Enum.VisibleUserEditable,
		@"'U_FinishWizard({InternalName})'",
		true
		)]
	[MethodDef("Cancel",
		MethodType_Enum.CoreNotChange,
		MethodVisibilityType_Enum.VisibleNotEditable,
		@"'Cancel({InternalName})'",
		true
		)]
	[ControlDef("Next",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.VisibleNotEditable,
		"Next_{InternalName}"
		,true
		)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Implemented explicitly, so it is reached only through an IGetCommands reference. As an
		// iterator it runs lazily: each condition is checked only when enumeration reaches it, and
		// every new enumeration checks the node's state again. A result enumerated after the node
		// changes reflects the change.
		IEnumerable<IBaseDesignerNodeCommand> Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands.GetCommands()
		{
			// Local reference to the node; every state check below reads through it.
			var thisAux = this;

			// Yielded first and with no condition, so every wizard node offers at least this one
			// command, even when the other conditions fail.
			yield return new CommandCreateWizardStep();

			// Offered only when an after-complete panel is set, since there is nothing to open
			// otherwise.
			if (thisAux.AfterCompletePanel != null)
				yield return new CommandOpenAfterCompletePanel();

			// Offered only when the node has an SDT assigned; with SDT null the command is left
			// out of the list.
			if (thisAux.SDT != null)
				yield return new CommandOpenWizardSDT();

			// The three attribute-source commands are offered only while the node has no
			// AttributesNode child. Once such a child exists, none of them are yielded, so
			// attributes are added from one source only.
			if (thisAux.GetChildByType<AttributesNode>() == null)
			{
				// The three sources are yielded in this fixed order: transaction, data provider,
				// then SDT.
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				// The SDT attribute source is independent of the SDT check above and is offered
				// whenever attributes are missing, even when SDT is null.
				yield return new CommandAddAttributesFromSDT();
			}
		}
	}
}
