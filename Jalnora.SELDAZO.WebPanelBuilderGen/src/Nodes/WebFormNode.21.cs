/*
 * Builds the HTML web form of a WebPanel designer root node by filling an XML layout template.
 * GetWebForm resolves the node's layout object to a UDM object, loads it as an XmlDocument and
 * then edits that one document in place, section by section, each located by a DIV id. Each
 * optional part (title, error viewer, conditional confirmation) is either loaded from freshly
 * built markup or sent to NodeLoader, depending on the node's state. Child nodes that implement
 * IWebFormGenerator add their own HTML into the data section, and a hidden-items section may
 * receive a contextual help control. The edited template is returned as its outer XML string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Models;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.GXplorer.Common;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Collections;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Xml;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Common;
using Jalnora.SELDAZO.Common.Helpers.Html;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declarative metadata for WebFormNode. The first three variable definitions carry an
	// {InternalName} token in their generated name. Every other definition here uses a name with
	// no token.
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Output, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Output, "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Output, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Output, "ModalWindowOrigin")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Output, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Output, "ModalEventProgramName")]

	#region CONTROLS
	[ControlDef("PopOverWebComponent", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.DataProvider, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.DataProvider, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.DataProvider, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.DataProvider, "K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.DataProvider, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.DataProvider, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.DataProvider, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.DataProvider, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.CustomControl, ControlVisibilityType_Enum.DataProvider, "Table_LineSeparator_ContextHelp_Container", true)]
	#endregion

	#region Methods
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.ExternalCallable, "'U_RefreshPage'", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.ExternalCallable, "'U_WizardConfirm'", true)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.ExternalCallable, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.ExternalCallable, "'U_StartPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	#endregion

	[VariableDef("TrnContext", VariableVisibilityType_Enum.Output, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Output, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Output, "TrnContextAtt", false)]
	[VariableDef("ActivityList",VariableVisibilityType_Enum.Input, "ActivityList")]

	#region Non-Generated views

	#region GRID - REDUCED
	[VariableDef("GridState", VariableVisibilityType_Enum.Input, "GridState")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Output, "GridStateKey")]
	#endregion

	#region LINE SEPARATOR
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Input, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Output, "LineSeparatorControlsListItem")]
	[VariableDef("Guid")]
	#endregion

	#region MULTIROW GRID - REDUCED
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Input, "MultiRowCurrentIndex")]
	#endregion
	#endregion

	#region ModalProps
	[VariableDef("Window", VariableVisibilityType_Enum.Output, "Window", false)]
	#endregion

	#region common grid	
	[VariableDef("InCollection", VariableVisibilityType_Enum.Input, "InCollection")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Output, "GridStateFilterValue")]
	#endregion

	#region Wizard View
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Output, "WizardItemIndex")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Output, "WizardItemInCollection")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Output, "SavedGridView")]
	#endregion

	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	#region Contextual Help
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Output, "ControlsListItem")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Input, "ControlsList")]
	#endregion

	#region ConditionalConfirm
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Output, "ServerNowVariable")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Output, "ServerDateVariable")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Input, "ConfirmationSubId")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Output, "ConfirmMessage")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Output, "AttributeName")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Output, "ConfirmationRequired")]
	#endregion

	#region WizardTemplate
	[VariableDef("WizardData", VariableVisibilityType_Enum.Output, "WizardData")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Output, "WizardMainSDT")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Output, "WizardStepCompleted")]
	#endregion

	#region PopOver
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Output, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Output, "PopOverControlsItem")]
	#endregion

	#region GridColumn
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Output, "GridColumn")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Output, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Output, "GridColumnSelectedByDefault")]
	#endregion

	#region Export Function
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	#endregion

	#region Grid Configuration
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Output, "GridConfiguration")]
	#endregion

	#region Detailed Configuration
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Output, "CurrentColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Output, "GridColumns")]
	#endregion

	#region Filters
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Output, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Output, "FoundColumn")]
	#endregion

	#region Activity
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Input, "ActivityListItem")]
	#endregion

	[NodeDefinitionAttribute("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, 
		IMethodsGenerator, 
		IWebFormGenerator, 
		IRulesGenerator, 
		IVariablesDefinitionGenerator, 
		IVariablesGenerator,
		ISelectWebFormGenerator,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
		IHTMLFormProcessor,
		IDynamicVariablesGenerator,
		IPopOverGenerator,
		IForm
	{
		// NoInlining tells the JIT never to inline this method, so it always keeps its own stack
		// frame.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			#region LAYOUT TEMPLATE
			// The layout template is required before anything else. A node with no layout object
			// fails here with FormLayoutNotFound, before any markup is built.
			if (this.LayoutObject == null)
				throw new WebPanelDesignerException(Resources.FormLayoutNotFound);

			// Resolves the layout by its key within this part's model. A key that no longer
			// resolves yields null and is handled just below.
			UdmObject layoutPropObject = UdmObjectHelper.GetUdmObject(this.LayoutObject.Key, this.Part.Model);

			// Same message as the missing-layout case, so a dangling key and an absent layout look
			// the same to the user.
			if (layoutPropObject == null)
				throw new WebPanelDesignerException(Resources.FormLayoutNotFound);

			// Runs only after the null check, because it needs a real object. A layout that
			// reaches itself is rejected with its own message instead of being expanded.
			if (UdmObjectHelper.IsCircularReference(layoutPropObject))
				throw new WebPanelDesignerException(Resources.ErrorViewCircularReference);

			// This document is the single working copy: every later section edits it in place, and
			// its OuterXml is the method's result.
			XmlDocument rmLoaderTemplateDocument = UdmObjectHelper.GetXmlDocument(layoutPropObject);
			#endregion

			#region TITLE TEMPLATE
			// A null or empty Title takes the else branch, so the title container is only filled
			// when there is text to show.
			if (!String.IsNullOrEmpty(this.Title))
			{
				// LoadXml needs well-formed markup with one root, so the TextBlock output has to
				// parse as XML or an XmlException stops the whole form.
				XmlDocument titleContainerLoaderTemplateDocument = new XmlDocument();
				titleContainerLoaderTemplateDocument.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
				// The final true matches the error section's call; the confirmation, data and
				// hidden sections pass false. Keep each flag as it is when copying a section.
				TemplateProcess.NodesLoader("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", titleContainerLoaderTemplateDocument, rmLoaderTemplateDocument, true);
			}
			else
			{
				// The else branch targets the id with the Delete suffix, not the container that
				// the true branch fills.
				TemplateProcess.NodeLoader("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]", rmLoaderTemplateDocument);
			}
			#endregion

			#region ERROR TEMPLATE
			// Same fill-or-NodeLoader pattern as the title, driven by NeedErrorView.
			if (this.NeedErrorView)
			{
				XmlDocument errorViewerContainerLoaderTemplateDocument = new XmlDocument();
				errorViewerContainerLoaderTemplateDocument.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
				TemplateProcess.NodesLoader("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", errorViewerContainerLoaderTemplateDocument, rmLoaderTemplateDocument, true);
			}
			else
			{
				TemplateProcess.NodeLoader("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]", rmLoaderTemplateDocument);
			}
			#endregion

			#region CONDITIONAL CONFIRMATION TEMPLATE
			// Builds the confirmation markup as a string and parses it once at the end. Every
			// opening tag appended in this block must be balanced before the LoadXml call.
			if (this.HasConditionalConfirm())
			{
				// Designer settings provide the captions and theme classes for the Yes and No
				// buttons.
				WebPanelDesignerSettings preferences = this.Part.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> specificAttributes;
				StringBuilder conditionalConfirmationHtml = new StringBuilder();

				conditionalConfirmationHtml.Append(TemplateProcess.ControlLoader(this.GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				// This TR and TD pair stays open until the literal closing tags appended after the
				// buttons.
				conditionalConfirmationHtml.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// ConfirmationSubId is rendered with visible set to false. It is present in the
				// form but not shown.
				specificAttributes = new Dictionary<string, object>() {{"visible", false}};
				conditionalConfirmationHtml.Append(WebForm.Variable(this.GetVariableName("ConfirmationSubId"), string.Empty, null, specificAttributes));

				// The dictionary is replaced, not modified, so the readonly attribute applies only
				// to the ConfirmMessage variable appended below.
				specificAttributes = new Dictionary<string, object>() {{ "readonly", true}};
				// First of three nested tables: dialog, inner and buttons. The three TABLE_END
				// appends further down close them in reverse order.
				conditionalConfirmationHtml.Append(CommonHelper.GetTableBasicWithCSS("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				conditionalConfirmationHtml.Append(CommonHelper.GetTableBasicWithCSS("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				conditionalConfirmationHtml.Append(WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, specificAttributes));

				#region CONFIRM BUTTONS
				conditionalConfirmationHtml.Append(CommonHelper.GetTableBasicWithCSS("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// this.Event("ConfirmYes") refers to the ConfirmYes method declared on the class,
				// whose target is 'ConfirmYes'. Renaming one side breaks the button binding.
				conditionalConfirmationHtml.Append(ControlHelper.GetButton("I_ButtonConfirmYes", preferences.ConfirmCaption, preferences.ConfirmThemeClass, this.Event("ConfirmYes")));
				conditionalConfirmationHtml.Append(ControlHelper.GetButton("I_ButtonConfirmNo", preferences.CancelCaption, preferences.CancelThemeClass, this.Event("ConfirmNo")));
				conditionalConfirmationHtml.Append(HTMLHelper.TABLE_END);
				conditionalConfirmationHtml.Append(HTMLHelper.TABLE_END);
				// The third TABLE_END closes the outer dialog table opened by the first
				// GetTableBasicWithCSS call.
				conditionalConfirmationHtml.Append(HTMLHelper.TABLE_END);
				conditionalConfirmationHtml.Append("</TD></TR>");
				// TR_TABLE_END is the last fragment, after the literal close of the TR and TD
				// opened near the start of this block.
				conditionalConfirmationHtml.Append(HTMLHelper.TR_TABLE_END);
				#endregion

				XmlDocument conditionalConfirmationContainerLoaderTemplateDocument = new XmlDocument();
				// An unbalanced tag anywhere in the appended fragments makes this call throw
				// instead of producing a broken form.
				conditionalConfirmationContainerLoaderTemplateDocument.LoadXml(conditionalConfirmationHtml.ToString());
				// Unlike the title and error sections, this call passes false as its final
				// argument.
				TemplateProcess.NodesLoader("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", conditionalConfirmationContainerLoaderTemplateDocument, rmLoaderTemplateDocument, false);
			}
			else
			{
				// Both branches use the same ConditionalConfirm id; only the true branch supplies
				// markup.
				TemplateProcess.NodeLoader("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", rmLoaderTemplateDocument);
			}
			#endregion

			// The grid container is mandatory. A layout without it throws here after the optional
			// sections were edited, but the exception means no partial form is returned.
			if (rmLoaderTemplateDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
			{
				throw new WebPanelDesignerException(Resources.AllGridContainerNotFound);
			}
			// The check above guarantees the node exists when it is passed to NodeLoader.
			TemplateProcess.NodeLoader("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]", rmLoaderTemplateDocument);

			#region Child Nodes
			// Child markup is collected into one string wrapped in TABLE_BEGIN and TABLE_END so
			// LoadXml receives a single document. With no generating children it is just that
			// empty pair.
			StringBuilder nodesHtml = new StringBuilder();
			nodesHtml.Append(HTMLHelper.TABLE_BEGIN);
			// Children are visited in Items order, so their order in the designer is the order of
			// their HTML in the data section.
			foreach (BaseDesignerNode childNode in this.Items)
			{
				// Children that do not implement IWebFormGenerator contribute nothing and are
				// skipped silently.
				IWebFormGenerator childGenerator = childNode as IWebFormGenerator;
				if (childGenerator != null)
				{
					// Every child gets the same webFormPart; any exception from a child stops the
					// whole form.
					nodesHtml.Append(childGenerator.GetWebForm(webFormPart));
				}
			}
			nodesHtml.Append(HTMLHelper.TABLE_END);

			XmlDocument dataGenLoaderTemplateDocument = new XmlDocument();
			dataGenLoaderTemplateDocument.LoadXml(nodesHtml.ToString());
			// The combined child markup replaces nothing else in the template; it is loaded only
			// under the DataGen container.
			TemplateProcess.NodesLoader("//DIV[@id=\"SELDAZOSection_DataGen\"]", dataGenLoaderTemplateDocument, rmLoaderTemplateDocument, false);
			#endregion

			#region SELDAZOSection_HiddenItemsContainer
			// The builder is reused for a new, independent fragment; the data-section markup has
			// already been loaded.
			nodesHtml = new StringBuilder();
			XmlDocument hiddenItemsContainerLoaderTemplateDocument = new XmlDocument();
			nodesHtml.Append(HTMLHelper.TABLE_BEGIN);

			#region Context Help
			// Looks for any Variable or SDTVariable element whose ContextualHelpValue is not
			// empty. Any() stops at the first match, and the union lets both element kinds share
			// one test.
			if (this.SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]").Union<BaseDesignerNode>(this.SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]")).Any())
			{
				// At most one help control is added, bound to the ContextualHelpControlsList
				// variable, no matter how many variables carry help text.
				nodesHtml.Append(ControlHelper.GetContextHelpControl("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));
			}
			#endregion

			// Without help values the hidden container still receives an empty table pair, so this
			// section is always loaded.
			nodesHtml.Append(HTMLHelper.TABLE_END);
			hiddenItemsContainerLoaderTemplateDocument.LoadXml(nodesHtml.ToString());
			TemplateProcess.NodesLoader("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", hiddenItemsContainerLoaderTemplateDocument, rmLoaderTemplateDocument, false);
			#endregion

			// Returns the serialized template with all section edits applied. webFormPart itself
			// is never modified here; it is only passed on to the children.
			return rmLoaderTemplateDocument.OuterXml;
		}
	}
}
