/*
 * Builds the abstract web form markup for a web panel designer node, and through class attributes
 * declares the controls, methods and variables that node contributes to generated code.
 * GetAbstractWebForm creates one XmlDocument from the part's model and passes it through a fixed
 * sequence of update calls, then three cleanup calls, each editing it in place. The fields
 * NonDeletableTables and htmlFormSections are shared with the rest of the partial class and are
 * replaced with empty lists at the start of every call. The finished document is returned as a
 * string.
 */
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the node as "WebForm" with the WebPanel icon and Title as its caption property.
	// Each ControlDef, MethodDef and VariableDef pairs a designer key with the name used in
	// generated code: for example, ButtonConfirmYes maps to I_ButtonConfirmYes and StepCompleted
	// maps to WizardStepCompleted. Three variable names contain an {InternalName} template rather
	// than a fixed name: SELDAZOFilterValuesSDT, its item, and MultipleFilterItem. Names written
	// with single quotes, such as 'ConfirmYes', keep those quotes.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "LineSeparatorUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "PopOver_WC", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Normal, "PopOver_UC", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Normal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Normal, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Method, MethodVisibilityType_Enum.Normal, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Normal, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Normal, "MultiRowCurrentIndex", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Normal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Normal, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Normal, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Normal, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Normal, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Normal, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[MethodDef("Refresh", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, "Start", false)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Works on one XmlDocument and returns its markup. webFormPart is used twice: its model
		// builds the document, and the children pass receives the whole part.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Assigning a new list here means nothing gathered into this instance field by an
			// earlier call carries over into this one.
			NonDeletableTables = new List<string>();

			// Reset, like NonDeletableTables, before GetAbstractXML and every pass run, so any of
			// them that use it start from an empty list.
			htmlFormSections = new List<string>();

			// This is a direct cast, so a Model that is not a KBModel throws InvalidCastException
			// before any pass runs. By then both lists above have already been reset.
			XmlDocument doc = GetAbstractXML((KBModel)webFormPart.Model);

			// The update calls run in a fixed order and each one edits doc in place without
			// returning a new document. As a result, every later call sees the changes made by the
			// earlier ones.
			UpdateTitleAbstractForm(doc);

			UpdateErrorViewerAbstractForm(doc);

			// This is the only pass that is given webFormPart in addition to the document.
			UpdateChildrenContentAbstractForm(doc, webFormPart);

			UpdateHiddenItemsAbstractForm(doc);

			UpdateConditionalConfirmAbstractForm(doc);

			// This is the last update pass. It runs after the hidden items and conditional confirm
			// passes, so it sees the document with their changes already applied.
			UpdateHtmlFormSections(doc);

			// Cleanup starts only after all update passes, so it acts on the complete document.
			// Content added by an update pass after cleanup would not be processed by it.
			CleanupDisposableCells(doc);

			// Runs on the document exactly as CleanupDisposableCells left it.
			CleanupEmptyRows(doc);

			// This is the last change to the tree before serialization, and it sees any removals
			// made by the cell and row cleanup.
			CleanupRedundantTables(doc);

			// InnerXml serializes the whole document, including any declaration node it holds,
			// into one string. Callers receive text, not the XmlDocument itself.
			return doc.InnerXml;
		}
	}
}
