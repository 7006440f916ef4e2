/*
 * Builds the list of form variables that the wizard node adds to its web panel. The list holds a
 * finish flag, step counters, a character buffer, a validity flag, a variable typed on the node's
 * own SDT, a wizard-steps collection and one item of it. Three more entries are added only when
 * the node has conditional steps. Each entry pairs a newly created Variable with a logical name,
 * and the caller enumerates the iterator to get them. Because it is an iterator, the SDT lookups
 * and the conditional-step check run only while the caller enumerates, not when the method is
 * called.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeModel;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Artech.Architecture.Common.Objects;
using Artech.Core.Helpers;
using Artech.Common.Objects;
using Artech.Common.Measuring;
using Artech.Udm.Framework.Handlers;
using Artech.Extensions.Expressions;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Interfaces;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Interfaces;
using SELDAZO.Packages.Editors.UI.Windows;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities.FormulaUtils.CustomFormulaEval;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef entries below list the same eleven logical names that GetVariables yields,
	// from IsFinish to AuxIndex, and each pattern contains {InternalName}. If a yielded name is
	// renamed or added, the matching VariableDef has to be changed with it.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("CollapsibleImage", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "Next_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Never, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "Description_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "Icon_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Never, "TableMainWizard_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "Finish_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "Previous_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "Cancel_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.Never, "StepComponent_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Never, "IncreaseStep_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Never, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Never, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Never, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Never, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Never, "IsFinish_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Never, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Never, "IsValid_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Never, "WizardStep_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Never, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Never, "Steps_{InternalName}", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region GetVariables

		// Implemented explicitly, so it is reachable only through an IVariablesGenerator
		// reference. Every Variable is built with varsPart as its parent part, and the eight
		// unconditional entries come first, in a fixed order.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varsPart)
		{
			// Before each yield, var is assigned a fresh Variable, so the type or SDT binding set
			// for one entry is never the starting state of the next.
			Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varsPart);
			// Boolean variable yielded under the logical name IsFinish.
			var.Type = eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsFinish");
			var = new Jalnora.Genexus.Common.Variable(varsPart);
			// WizardStep and StepNumber are both plain numeric variables, and no length or
			// decimals are set here.
			var.Type = eDBType.NUMERIC;
			yield return new FormVariable(var, "WizardStep");
			var = new Jalnora.Genexus.Common.Variable(varsPart);
			var.Type = eDBType.NUMERIC;
			yield return new FormVariable(var, "StepNumber");
			var = new Jalnora.Genexus.Common.Variable(varsPart);
			// WizardData is a character variable, and no length is set on it in this method.
			var.Type = eDBType.CHARACTER;
			yield return new FormVariable(var, "WizardData");
			var = new Jalnora.Genexus.Common.Variable(varsPart);
			// IsValidWizard is a boolean, like IsFinish.
			var.Type = eDBType.BOOLEAN;
			yield return new FormVariable(var, "IsValidWizard");
			var = new Jalnora.Genexus.Common.Variable(varsPart);
			// Gets the node's SDT object from the designer model. The as cast gives null instead
			// of throwing when the result is not an SDT, and that value is passed on to
			// DefineVariableOnSDT unchanged.
			Jalnora.Genexus.Common.Objects.SDT wizardSdt = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			// Types the variable from the SDT object itself, rather than through an eDBType value
			// as the scalar entries above are.
			CommonHelpers.DefineVariableOnSDT(var, wizardSdt);
			yield return new FormVariable(var, "WizardSDT");
			var = new Jalnora.Genexus.Common.Variable(varsPart);
			// Looks up the K2BWizardSteps SDT by qualified name in the same model. Unlike the as
			// cast above, this direct cast throws if the object found is of another type. The
			// result ksdt is used for both the Steps and Step variables.
			Jalnora.Genexus.Common.Objects.SDT ksdt = (Jalnora.Genexus.Common.Objects.SDT)Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new Jalnora.Architecture.Common.Objects.QualifiedName("K2BWizardSteps"));
			// Steps is typed on the whole K2BWizardSteps SDT.
			CommonHelpers.DefineVariableOnSDT(var, ksdt);
			yield return new FormVariable(var, "Steps");
			var = new Jalnora.Genexus.Common.Variable(varsPart);
			// Step is typed on the K2BWizardStepsItem level of the same SDT, so it describes a
			// single item, while Steps describes the whole SDT. If that level name does not exist
			// in the SDT, this is the line that depends on it.
			CommonHelpers.DefineVariableOnSDTLevel(var, ksdt, "K2BWizardStepsItem");
			yield return new FormVariable(var, "Step");
			// Evaluated only when enumeration reaches this point, after the eight unconditional
			// entries have already been yielded. When it returns false, the iterator ends with
			// exactly eight variables.
			if (this.ShouldContainConditionalStep())
			{
				// IncreaseStep and IsWizardStepAvailable are booleans, and AuxIndex is numeric.
				// They are yielded only in the conditional case, together with the
				// LoadConditionalStepController subroutine declared among the class attributes.
				var = new Jalnora.Genexus.Common.Variable(varsPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "IncreaseStep");
				var = new Jalnora.Genexus.Common.Variable(varsPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "IsWizardStepAvailable");
				var = new Jalnora.Genexus.Common.Variable(varsPart);
				var.Type = eDBType.NUMERIC;
				// Numeric variable yielded under the logical name AuxIndex; its VariableDef
				// pattern starts with Index_ rather than AuxIndex_.
				yield return new FormVariable(var, "AuxIndex");
			}
		}
		#endregion
	}
}
