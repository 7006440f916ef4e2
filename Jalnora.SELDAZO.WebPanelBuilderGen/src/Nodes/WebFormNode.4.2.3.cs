using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Validators;
using Artech.Genexus.Common.Parts.WebForm;
using NodeNames = Jalnora.SELDAZO.ODGen.Common.Subtypes.NodeNames;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ODGen.Common.ProcessControls.GenericNodes;
using Jalnora.SELDAZO.ODGen.Common.ProcessControls;
using Jalnora.SELDAZO.ODGen.Common.ProcessControls.Grid.Common;
using Jalnora.SELDAZO.ODGen.Common.ProcessControls.Grid.Common.Validators;
using Jalnora.SELDAZO.ODGen.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ODGen.Common.ProcessControls.Grid;
using Jalnora.SELDAZO.Common.ProcessControls.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Grid.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//structures
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]

	//Wizard
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]

	[MethodDef("Start", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Private, "Refresh", false)]

    public partial class WebFormNode
	{
	}
}
