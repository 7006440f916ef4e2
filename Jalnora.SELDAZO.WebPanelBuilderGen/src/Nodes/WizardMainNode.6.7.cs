/*
 * Declares the wizard node's generated controls, variables and methods, and builds the starting
 * set of form variables the wizard needs. The class attributes register each generated item under
 * a name template holding an {InternalName} placeholder. GetInitialVariables yields typed
 * FormVariable entries whose keys match the VariableDef keys on the class: eight always, and three
 * more when ShouldContainConditionalStep returns true. Because the method is an iterator, its SDT
 * lookups and conditional check run only as the caller enumerates it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Model.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Model;

using Jalnora.SELDAZO.ObjectDesigner.Model.Factories.CreatomaticDataProvider;
using Jalnora.SELDAZO.ObjectDesigner.Model.Validation.Core;
using Jalnora.SELDAZO.ObjectDesigner.Model.Validation.Core.Enums;
using Jalnora.SELDAZO.Common.Web.Agent;
using Jalnora.SELDAZO.Common.Web.Definitions;
using SELDAZO.Packages.Editors.UI;
using SELDAZO.Packages.Editors.UI.FormLayout.UserControls;
using SELDAZO.Packages.Editors.UI.FormLayout;
using SELDAZO.Packages.Editors.UI.FormLayout.DesignerArea;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Model.Parts.Commands;
using Jalnora.SELDAZO.Common.Extensions;
using SELDAZO.Packages.Editors.UI.FormLayout.DesignerArea.ThemesHandler;
using System.Resources;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Model.Parts;
using Artech.Common.Framework;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Model;
using Jalnora.SELDAZO.ObjectDesigner.Model.Validation;

using Artech.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Structures;
using Jalnora.SELDAZO.Common.Model.UI;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Model.Overridables;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every attribute except GlobalWizardNext puts {InternalName} in its name template.
	// GlobalWizardNext binds to the fixed GlobalEvents.K2B_WizardNext event, so its name does not
	// change from one wizard node to another. Every MethodDef marked DesignTimeAndRunTime has a
	// 'U_' prefixed name, and every other item here is design-time only. Handler entries bind to
	// events or control clicks, while Method entries name subroutines.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("WizardStepComponent", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "StepComponent_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.DesignTimeOnly, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.DesignTimeOnly, "Index_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.DesignTimeOnly, "Step_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.DesignTimeOnly, "WizardStep_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.DesignTimeOnly, "WizardSDT_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.DesignTimeOnly, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.DesignTimeOnly, "IsValid_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.DesignTimeOnly, "WizardData_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.DesignTimeOnly, "Steps_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.DesignTimeOnly, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.DesignTimeOnly, "IsFinish_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "Finish_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "Next_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "Previous_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "Icon_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Group, ControlVisibilityType_Enum.DesignTimeOnly, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Group, ControlVisibilityType_Enum.DesignTimeOnly, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Panel, ControlVisibilityType_Enum.DesignTimeOnly, "Description_{InternalName}", true)]
	[MethodDef("Next", MethodType_Enum.Handler, MethodVisibilityType_Enum.DesignTimeOnly, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Handler, MethodVisibilityType_Enum.DesignTimeOnly, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Handler, MethodVisibilityType_Enum.DesignTimeOnly, "'Finish({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Handler, MethodVisibilityType_Enum.DesignTimeOnly, "'Cancel({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeOnly, "'LoadStep({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeAndRunTime, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeAndRunTime, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeOnly, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeOnly, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Handler, MethodVisibilityType_Enum.DesignTimeOnly, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeAndRunTime, "'U_WizardNext'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeOnly, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeAndRunTime, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeAndRunTime, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeOnly, "'GoToStep({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Method, MethodVisibilityType_Enum.DesignTimeOnly, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Handler, MethodVisibilityType_Enum.DesignTimeOnly, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Handler, MethodVisibilityType_Enum.DesignTimeOnly, "CollapsibleImage_{InternalName}.Click", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		// Yields entries lazily: nothing runs until the result is enumerated, and enumerating it
		// again builds new Variable objects and repeats both SDT lookups. Each entry's key matches
		// a VariableDef key on the class, so the count is eight, or eleven when the
		// conditional-step check passes.
		private IEnumerable<FormVariable> GetInitialVariables(VariablesPart varsPart)
		{
			// A new Variable is created for every entry instead of retyping one instance, so each
			// yielded FormVariable gets its own object.
			Variable variable = new Variable(varsPart);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "IsFinish");
			variable = new Variable(varsPart);
			variable.Type = eDBType.INT32;
			yield return new FormVariable(variable, "WizardStep");
			variable = new Variable(varsPart);
			variable.Type = eDBType.INT32;
			yield return new FormVariable(variable, "StepNumber");

			// WizardData is the only variable here typed as CHARACTER; the other scalars are
			// BOOLEAN or INT32.
			variable = new Variable(varsPart);
			variable.Type = eDBType.CHARACTER;
			yield return new FormVariable(variable, "WizardData");

			variable = new Variable(varsPart);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "IsValidWizard");

			variable = new Variable(varsPart);
			// The variable's type comes from an SDT that GetKBObject resolves against the designer
			// model, not from a fixed eDBType.
			SDT wizardSDT = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
			CommonHelpers.DefineVariableOnSDT(variable, wizardSDT);
			yield return new FormVariable(variable, "WizardSDT");

			variable = new Variable(varsPart);
			// The K2BWizardSteps SDT is looked up once by qualified name. The result is kept in
			// stepsSDT because the next entry, Step, uses the same object.
			SDT stepsSDT = Jalnora.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
			CommonHelpers.DefineVariableOnSDT(variable, stepsSDT);
			yield return new FormVariable(variable, "Steps");

			variable = new Variable(varsPart);
			// Step is typed on the K2BWizardStepsItem level of the same SDT, so it holds one item
			// of the Steps structure and not the whole SDT. This line relies on stepsSDT from the
			// lookup above, so the two entries must stay in this order.
			CommonHelpers.DefineVariableOnSDTLevel(variable, stepsSDT, "K2BWizardStepsItem");
			yield return new FormVariable(variable, "Step");

			// The three variables in this block exist only when the node needs conditional steps;
			// when the check is false they are never yielded. This matches their use by the
			// LoadConditionalStepControler method declared on the class.
			if (this.ShouldContainConditionalStep())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "IncreaseStep");

				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "IsWizardStepAvailable");

				variable = new Variable(varsPart);
				variable.Type = eDBType.INT32;
				yield return new FormVariable(variable, "AuxIndex");
			}
		}
	}
}
