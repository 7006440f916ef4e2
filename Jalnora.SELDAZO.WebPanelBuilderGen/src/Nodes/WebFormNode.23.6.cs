/*
 * Declares the web form root node of the panel designer, a node type derived from
 * BaseDesignerRootNode that is described mainly through class-level attributes rather than code in
 * its body. Those attributes register named controls, methods and variables, each pairing a key
 * with a kind, a visibility and a generated text. A NodeDefinition names the node WebForm, takes
 * its icon from the LanviRa Icons resources, hides the internal name and builds the caption from
 * the Title property. The class also implements a broad set of generator and designer interfaces,
 * covering variables, methods, rules, commands, popovers and form processing, so it can be passed
 * to any consumer typed by one of those contracts.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Rules;
using Artech.Common.Helpers.Structure;
using Artech.Common.Log;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Entities.Data;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Objects.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.CrossRelation;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Navigation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules.AdditionalVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules.RuntimeInitValues;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules.Validators;
using Jalnora.SELDAZO.WebPanelBuilderGen.TreeNodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Windows.Forms;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDefAttribute, MethodDefAttribute and VariableDefAttribute entry passes, in
	// order, a key, a kind enum, a visibility enum, the text written out and a trailing flag. For
	// example, ConfirmDialogOK is an InternalKnownEvent with Private visibility bound to
	// K2BT_ConfirmDialog.OnOKClicked. Method texts take forms such as quoted 'U_StartPage', dotted
	// K2BT_ModalWindow.OnClose or bare Start. Three variable texts carry the literal token
	// {InternalName}. OutFile, Session, ActivityLogProperties, ActivityLogProperty and Guid pass
	// only a key, leaving the rest to that single-argument constructor. The flag is false for
	// Start, Refresh, OpenPage, StartPage, RefreshPage, TrnContextAtt, HttpRequest, Message,
	// TrnContext and Window.
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.AreCustomProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Attribute, "Table_LineSeparator_ContextHelp_Container", true),
	 ControlDefAttribute("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.AreCustomProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Attribute, "PopOver_Section", true),
	 ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.AreCustomProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Attribute, "LineSeparatorUserControl", true),
	 ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.AreCustomProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Attribute, "ContextHelpUserControl", true),
	 MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true),
	 MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true),
	 MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalParameterless, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalFormat, "'U_WizardConfirm'", true),
	 MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true),
	 VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "TrnContextAtt", false),
	 MethodDefAttribute("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true),
	 MethodDefAttribute("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true),
	 MethodDefAttribute("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true),
	 ControlDefAttribute("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.AreCustomProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Attribute, "K2BT_ConfirmDialog", true),
	 VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "GridStateKey", true),
	 MethodDefAttribute("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true),
	 MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true),
	 MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true),
	 MethodDefAttribute("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true),
	 ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.AreCustomProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Attribute, "PopOver_UC", true),
	 VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalParameterless, "LineSeparatorControlsList", true),
	 VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "ControlsListItem", true),
	 VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalParameterless, "InCollection", true),
	 VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalParameterless, "ControlsList", true),
	 NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title"),
	 VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalParameterless, "MultiRowCurrentIndex", true),
	 VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "HttpRequest", false),
	 VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "LineSeparatorControlsListItem", true),
	 ControlDefAttribute("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.AreCustomProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Attribute, "K2BT_ModalWindowComponent", true),
	 ControlDefAttribute("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.AreCustomProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Attribute, "K2BT_ModalWindow", true),
	 VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "Message", false),
	 VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "TrnContext", false),
	 ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.AreCustomProperties, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Attribute, "PopOver_WC", true),
	 VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "Window", false),
	 VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "ConfirmMessage", true),
	 VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalParameterless, "ConfirmationSubId", true),
	 VariableDefAttribute("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "K2BFilterValuesSDT_{InternalName}", true),
	 VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalParameterless, "ActivityList", true),
	 VariableDefAttribute("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "K2BFilterValuesSDTItem_{InternalName}", true),
	 VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "ColumnTitle", true),
	 VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "GridColumnSelectedByDefault", true),
	 VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "GridColumn", true),
	 VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "MultipleFilterItem_{InternalName}", true),
	 MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "Start", false),
	 MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalKnownEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "Refresh", false),
	 MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalParameterless, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalFormat, "'U_OpenPage'", false),
	 VariableDefAttribute("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "ModalWindowOrigin", true),
	 VariableDefAttribute("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "ModalEventReturnValues", true),
	 VariableDefAttribute("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "ModalEventProgramName", true),
	 VariableDefAttribute("OutFile"),
	 VariableDefAttribute("Session"),
	 VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "PopOverControls", true),
	 VariableDefAttribute("ActivityLogProperties"),
	 VariableDefAttribute("ActivityLogProperty"),
	 VariableDefAttribute("Guid"),
	 VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "PopOverControlsItem", true),
	 VariableDefAttribute("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "GridConfiguration", true),
	 VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "CurrentColumn", true),
	 VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "AttributeName", true),
	 VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "PopOverSelectedUrl", true),
	 VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "FoundColumn", true),
	 VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "GridColumns", true),
	 VariableDefAttribute("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "SavedGridView", true),
	 VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "WizardItemIndex", true),
	 VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "WizardItemInCollection", true),
	 VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "ConfirmationRequired", true),
	 MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalParameterless, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalFormat, "'U_StartPage'", false),
	 MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.InternalParameterless, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalFormat, "'U_RefreshPage'", false),
	 VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "ServerNowVariable", true),
	 VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "ServerDateVariable", true),
	 VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "GridStateFilterValue", true),
	 VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "WizardMainSDT", true),
	 VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalParameterless, "GridState", true),
	 VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "WizardData", true),
	 VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.InternalParameterless, "ActivityListItem", true),
	 VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Genexus, "WizardStepCompleted", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, ILanviRaPreview, INodeIsVisibleProperty, IForm, IHTMLFormProcessor, IPopOverGenerator, IDynamicVariablesGenerator
	{
		// Takes no arguments and runs no code of its own. Construction relies on the implicit call
		// to the parameterless BaseDesignerRootNode constructor, and the class-level attributes
		// are metadata that play no part in it.
		public WebFormNode()
		{
		}
	}
}
