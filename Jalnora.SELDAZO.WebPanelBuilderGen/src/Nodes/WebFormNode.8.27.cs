/*
 * Declares the WebForm designer node entirely through attribute metadata on one class that derives
 * from BaseDesignerRootNode and implements the generator, command, preview and form interfaces,
 * while its body adds no members. Each ControlDef, VariableDef and MethodDef pairs an internal key
 * with the Name that appears in the output. A visibility value of Code, Abstract or User marks
 * each entry. The entries cover confirmation dialogs, pop-overs, wizard steps, grid state, grid
 * columns, filters, contextual help and line separators. Some entries also set Synchronize, and
 * some set a Header that links a method to a control or another method.
 */
using System;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Core.BO;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Services.Tasks.LanviRaPreview;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Validations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validations;
using Forms.DataBinder;
using LanviRa.Resources;
using LanviRa.Utils;
using Graphic.Controls.SELDAZOListView;
using System.Windows.Forms;
using conditions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The NodeDefinition registers the node as "WebForm", hides its internal name and takes its
	// caption from the "Title" property. Names may differ from their keys; for example,
	// "SelectedByDefault" becomes "GridColumnSelectedByDefault", and "ContextualHelpControlsList"
	// becomes "ControlsList". Three filter variables embed the "{InternalName}" token in their
	// Name. Method strings take two forms: quoted event names like "'U_OpenPage'", or dotted
	// references like "PopOver_UC.ActivateComponent". The dotted form points at the Name that
	// ControlDef gives to "PopOverUserControlName". Renaming a control's Name therefore means
	// updating every method string and Header that repeats it.
	[NodeDefinition("WebForm", Image = typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", Name = "PopOver_UC")]
	[ControlDef("PopOverWebComponent", Name = "PopOver_WC")]
	[VariableDef("Message", Visibility=VariableVisibilityType_Enum.Code, Name = "Message", Synchronize = false)]
	[VariableDef("TrnContext", Visibility=VariableVisibilityType_Enum.Code, Name = "TrnContext", Synchronize = false)]
	[VariableDef("Window", Visibility=VariableVisibilityType_Enum.Code, Name = "Window", Synchronize = false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Abstract, Name = "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Abstract, Name = "InCollection")]
	[VariableDef("TrnContextAtt", Visibility=VariableVisibilityType_Enum.Code, Name = "TrnContextAtt", Synchronize = false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Code, Name = "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Code, Name = "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Code, Name = "GridStateFilterValue")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Code, Name = "GridStateKey")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Abstract, Name = "GridState")]
	[VariableDef("HttpRequest", Visibility=VariableVisibilityType_Enum.Code, Name = "HttpRequest", Synchronize = false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Abstract, Name = "ActivityListItem")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Abstract, Name = "ActivityList")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Code, Name = "ConfirmationRequired")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Code, Name = "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Abstract, Name = "ConfirmationSubId")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Code, Name = "LineSeparatorControlsListItem")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Abstract, Name = "LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Abstract, Name = "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Code, Name = "ControlsListItem")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Code, Name = "WizardData")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Code, Name = "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Code, Name = "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Code, Name = "AttributeName")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Code, Name = "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Code, Name = "CurrentColumn")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Code, Name = "GridColumn")]	
	[MethodDef("Start", MethodType_Enum.Code, MethodVisibilityType_Enum.Abstract, "Start", Synchronize=false)]
	[MethodDef("Refresh", MethodType_Enum.Code, MethodVisibilityType_Enum.Abstract, "Refresh", Synchronize=false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Code, Name = "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Code, Name = "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Code, Name = "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Code, Name = "FoundColumn")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Code, Name = "WizardStepCompleted")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Code, Name = "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Code, Name = "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Code, Name = "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Code, Name = "WizardItemInCollection")]
	#pragma warning disable 0169 // unused variables
    // These VariableDef are dynamically added during the variable generation process, under a RMA/WorkWithForWeb/GridContainerClass Object
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    #pragma warning restore 0169
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Code, Name = "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Code, Name = "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Code, Name = "PopOverSelectedUrl")]

	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_OpenPage'", Synchronize=false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_StartPage'", Synchronize=false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_RefreshPage'", Synchronize=false)]

	[MethodDef("ConfirmYes", MethodType_Enum.Code, MethodVisibilityType_Enum.Code, "'ConfirmYes'", Header="Confirm")]
	[MethodDef("ConfirmNo", MethodType_Enum.Code, MethodVisibilityType_Enum.Code, "'ConfirmNo'", Header="Confirm")]
	[ControlDef("TableConditionalConfirm", Name = "TableConditionalConfirm")]
	[ControlDef("Confirm_Hidden_ActionsTable", Name = "Confirm_Hidden_ActionsTable")]
	[ControlDef("Section_CondConf_DialogInner", Name ="Section_CondConf_Dialog_Inner")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", Name = "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ContextHelpUserControl", Name = "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", Name="LineSeparatorUserControl")]
	[ControlDef("Section_CondConf_Dialog", Name = "Section_CondConf_Dialog")]
	[ControlDef("ButtonConfirmNo", Name = "I_ButtonConfirmNo")]
	[ControlDef("ButtonConfirmYes", Name = "I_ButtonConfirmYes")]	
	[ControlDef("PopOverSection", Name = "PopOver_Section")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Code, MethodVisibilityType_Enum.Abstract, "PopOver_UC.ActivateComponent", Header="PopOver_UC")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Code, MethodVisibilityType_Enum.Abstract, "PopOver_UC.ClearComponent", Header="PopOver_UC")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Code, MethodVisibilityType_Enum.Code, "GlobalEvents.SELDAZO_WizardConfirm", Header="UserWizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardConfirm'")]	
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
			

	}
}
