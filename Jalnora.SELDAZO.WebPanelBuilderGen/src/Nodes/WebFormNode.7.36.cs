/*
 * Builds the abstract web-form XML for a web form node. It loads the part's model into an
 * XmlDocument, runs a fixed series of update passes and then three cleanup passes over that one
 * document, and returns the serialized markup. Each pass gets the same XmlDocument instance and
 * edits it in place, so every pass sees what the earlier ones did, and changing their order
 * changes the output. The two list fields NonDeletableTables and htmlFormSections are replaced at
 * the start of each call and are the state the passes can share. The class attributes declare the
 * named variables, methods and controls the node works with, each with a visibility kind.
 */
using System.Collections.Generic;
using System.CodeDom;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Commands;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.CodeParser;
using Jalnora.SELDAZO.Common.Helpers.FrameworkLib;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Udm;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Frameworks;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Gh;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes pair each logical key with the name used in the generated object. For
	// example, StepCompleted maps to WizardStepCompleted, and ButtonConfirmYes maps to
	// I_ButtonConfirmYes. Three variable names carry the {InternalName} token, so those entries
	// differ from the fixed names beside them. The boolean on each VariableDef, MethodDef and
	// ControlDef is true for most entries and false for a few, such as TrnContext, Window, Start
	// and Refresh.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.WhenNeeded, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.WhenNeeded, "ActivityList", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.WhenNeeded, "ActivityListItem", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.WhenNeeded, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.WhenNeeded, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.WhenNeeded, "InCollection", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.WhenNeeded, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.WhenNeeded, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.WhenNeeded, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.WhenNeeded, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.WhenNeeded, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WhenNeeded, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenNeeded, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenNeeded, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenNeeded, "'ConfirmNo'", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.NotNeed, ControlVisibilityType_Enum.NotNeed, "PopOver_WC", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// NoInlining stops the JIT from inlining this method, so it always keeps its own stack
		// frame. GetAbstractWebForm returns the whole form as an XML string, and nothing in this
		// method is cached between calls.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Both lists are replaced before the model is read, so entries from an earlier call
			// never reach this one. The lists are reset even when the call later fails. For
			// example, a null webFormPart still clears them and then throws a
			// NullReferenceException at the next step.
			NonDeletableTables = new List<string>();
			// htmlFormSections starts empty here and is read only after the other update passes
			// have run. Any sections those passes add are therefore in place when
			// UpdateHtmlFormSections runs.
			htmlFormSections = new List<string>();

			// The returned document is the single working copy for the rest of the method.
			// webFormPart is used only to reach its Model here and again in
			// UpdateChildrenContentAbstractForm.
			XmlDocument xmlLibrary = GetAbstractXML(webFormPart.Model);

			// The update passes run first, in this order, each mutating xmlLibrary directly rather
			// than returning a new document.
			UpdateTitleAbstractForm(xmlLibrary);
			UpdateErrorViewerAbstractForm(xmlLibrary);
			// This is the only pass that also receives webFormPart, so the part's contents enter
			// the document here, after the title and error viewer passes.
			UpdateChildrenContentAbstractForm(xmlLibrary, webFormPart);
			UpdateHiddenItemsAbstractForm(xmlLibrary);
			// This pass runs after the hidden-items pass, so it sees any nodes that pass added or
			// changed.
			UpdateConditionalConfirmAbstractForm(xmlLibrary);
			// This pass comes last among the updates so that htmlFormSections holds whatever the
			// earlier passes recorded.
			UpdateHtmlFormSections(xmlLibrary);

			// Cleanup runs only after every update, so it acts on the finished content. Cells are
			// handled before rows. If this pass leaves a row with no cells, CleanupEmptyRows can
			// then catch that row, and running the steps the other way round would miss it.
			CleanupDisposableCells(xmlLibrary);
			CleanupEmptyRows(xmlLibrary);
			// Tables are handled last, after cells and rows have already been pruned.
			// NonDeletableTables was reset at the start of the call and is the list this step can
			// consult.
			CleanupRedundantTables(xmlLibrary);

			// OuterXml serializes the whole document, root element included, in its state after
			// all nine passes.
			return xmlLibrary.OuterXml;
		}
	}
}
