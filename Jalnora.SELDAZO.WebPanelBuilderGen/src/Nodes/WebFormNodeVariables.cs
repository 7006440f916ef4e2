/*
 * Attaches the WebForm node definition and its variable and method declarations to WebFormNode
 * through attributes on an empty partial declaration. NodeDefinition names the node WebForm, takes
 * its icon from a resource on the Icons type, sets InternalNameVisible to false and lists Title as
 * the caption property. Each VariableDef gives a key, a Global or Cachable visibility, a name
 * string and a flag, and the three MethodDef entries declare Refresh, Start and the OpenPage
 * event. Together with the attributes in WebFormNodeLayout.cs, these form a single attribute set
 * on the class.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Among the variables, only Window, Message, TrnContext, TrnContextAtt and HttpRequest pass
	// false; every other VariableDef passes true, and all three MethodDef entries here pass false.
	// The name string differs from the key for ContextualHelpControlsList and its item
	// (ControlsList, ControlsListItem), SelectedByDefault (GridColumnSelectedByDefault) and
	// StepCompleted (WizardStepCompleted), so a key and its name string need not match.
	// K2BFilterValuesSDT, K2BFilterValuesSDTItem and MultipleFilterItem are the only names that
	// end in an {InternalName} token rather than fixed text. OpenPage follows the same quoted U_
	// pattern as the private Event methods in the layout declaration.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.Cachable, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Cachable, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Global, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Global, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Cachable, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Global, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Cachable, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Cachable, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Cachable, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Cachable, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Cachable, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Global, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Cachable, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Global, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Global, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Global, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Cachable, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Global, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Cachable, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Cachable, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Cachable, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Cachable, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Cachable, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Cachable, "GridColumnSelectedByDefault", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Cachable, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Undefined, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Cachable, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Undefined, MethodVisibilityType_Enum.Internal, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Cachable, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Cachable, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Cachable, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Cachable, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Cachable, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Cachable, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Cachable, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Cachable, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Cachable, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Cachable, "FoundColumn", true)]
	partial class WebFormNode
	{
	}
}
