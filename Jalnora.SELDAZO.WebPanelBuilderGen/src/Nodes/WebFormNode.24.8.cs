/*
 * Builds the HTML web form of a web panel node by taking the layout object assigned to the node
 * and filling or removing its placeholder DIV sections. GetWebForm looks up the layout through
 * LayoutHelper against the part's model and then edits one XmlDocument in a fixed order: title,
 * error viewer, conditional-confirm dialog, grid container, generated children and a hidden
 * section for contextual help. Each generated piece is written as HTML into a StringBuilder,
 * loaded into its own XmlDocument and inserted into the layout DIV found by an XPath id. Child
 * nodes supply their own markup through IWebFormGenerator, and the finished layout document is
 * returned as serialized XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Resources;

using LanviRa.Resources;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.Variables;
using Jalnora.Genexus.Common.Helpers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Actions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef, MethodDef and ControlDef attributes declare the variables, events,
	// subroutines and controls that this node contributes. GetWebForm looks up several of them by
	// the key in the first argument, such as "ConfirmationSubId", "ConfirmMessage", "ConfirmYes",
	// "ConfirmNo", "TableConditionalConfirm" and "ContextualHelpControlsList". A renamed key must
	// therefore be changed in both places. Some third arguments carry an {InternalName}
	// placeholder.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IVariablesDefinitionGenerator,
		IGetCommands,
        INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
        INodeIsVisibleProperty,
		ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm
	{
		#region Generation
		// Returns the node's layout HTML with every known placeholder section either filled or
		// removed. It throws WebPanelDesignerException when the layout object is unset, cannot be
		// found, is empty or lacks the grid container section. The webFormPart argument is used
		// only to pass along to child generators.
		public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// This builder is reassigned to a fresh StringBuilder for the confirm dialog, for the
			// children and for the context help block, so no markup carries over from one step to
			// the next.
			StringBuilder webFormInner;

            #region Process HTML

            #region Layout
            // The null check has to come before the lookup, because the lookup needs
            // LayoutObject.Name.
            if (LayoutObject == null)
                throw new WebPanelDesignerException("The layout could not be found.");

            // The lookup is by layout name within the model of this node's part. When no layout
            // has that name, the same "could not be found" error is raised as for an unset layout
            // object.
            var layout = LayoutHelper.GetLayout(LayoutObject.Name, ((IBaseDesignerIntegration)this).Part.Model);
            if (layout == null)
                throw new WebPanelDesignerException("The layout could not be found.");
            if (layout.IsEmpty)
                throw new WebPanelDesignerException("The layout has no content.");

            // This is the single document that every later step changes in place, and its OuterXml
            // is the return value. Any later step that throws therefore discards all earlier
            // edits.
            XmlDocument htmlDocument = layout.GetHtmlDocument();
            #endregion

            #region Title
            // When Title has text, a text block is inserted into the DIV with id
            // SELDAZOSection_TitleContainer. When Title is null or empty, a different DIV, the one
            // with the "Delete" suffix, is removed. A layout has to carry the ids matching
            // whichever case applies.
            if (!string.IsNullOrEmpty(Title))
            {
                XmlDocument titleDocument = new XmlDocument();
                // The text block markup is loaded into a separate document so that its nodes can
                // be inserted into the layout.
                titleDocument.LoadHtml(HtmlCreateTextBlock("ED_TB_Title", "TextBlock_Title", Title));
                htmlDocument.InsertInTag("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", titleDocument, true);
            }
            else
            {
                htmlDocument.RemoveTag("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]");
            }
            #endregion

            #region Error Viewer
            // Follows the same pattern as the title: the error viewer goes into the
            // ErrorViewerContainer DIV when NeedErrorView is true. Otherwise the DIV whose id ends
            // in "Delete" is removed.
            if (this.NeedErrorView)
            {
                XmlDocument errorViewerDocument = new XmlDocument();
                errorViewerDocument.LoadHtml(HtmlCreateErrorViewer("ErrorViewer", "ErrorViewer"));
                htmlDocument.InsertInTag("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", errorViewerDocument, true);
            }
            else
            {
                htmlDocument.RemoveTag("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]");
            }
            #endregion Error Viewer

            #region Conditional Confirm
            // The dialog markup is built only when HasConditionalConfirm returns true. Otherwise
            // the whole ConditionalConfirm DIV is removed, and this step uses the same id for
            // insertion and for removal.
            if (HasConditionalConfirm())
            {
                // The designer settings supply the captions and theme classes of the Yes and No
                // buttons. The cast requires the part to be a FormDesignerPart, and any other part
                // type throws InvalidCastException.
                WebPanelDesignerSettings settings = ((FormDesignerPart)((IBaseDesignerIntegration)this).Part).GetSettingsProperties<WebPanelDesignerSettings>();

                webFormInner = new StringBuilder();
                // The dialog sits inside a table named from the TableConditionalConfirm control
                // definition, with a single centered row and cell.
                webFormInner.Append(HtmlCreateTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                webFormInner.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // The ConfirmationSubId variable is emitted with visible set to false. It is
                // rendered into the form but not shown.
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("visible", false);
                webFormInner.Append(WebForm.Variable((string)GetVariableName("ConfirmationSubId"), string.Empty, (ControlInfo)null, properties));

                //Conditional Message Dialog
                properties = new Dictionary<string, object>();
                properties.Add("ReadOnly", true);
                // Three sections are opened here: dialog, inner and buttons. The three
                // HtmlEndSection calls below close them in reverse order, so adding a section
                // means adding a matching end call.
                webFormInner.Append(HtmlCreateSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                webFormInner.Append(HtmlCreateSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                webFormInner.Append(WebForm.Variable((string)GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", (ControlInfo)null, properties));

                webFormInner.Append(HtmlCreateSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button is bound to the generated name of the ConfirmYes or ConfirmNo event
                // through GetMethodName, and takes its caption and theme class from the settings.
                webFormInner.Append(HtmlCreateButton("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesThemeClass, GetMethodName("ConfirmYes")));
                webFormInner.Append(HtmlCreateButton("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoThemeClass, GetMethodName("ConfirmNo")));
                webFormInner.Append(HtmlEndSection());
                webFormInner.Append(HtmlEndSection());
                webFormInner.Append(HtmlEndSection());
                webFormInner.Append("</TD></TR>");
                webFormInner.Append(HtmlEndTable());

                XmlDocument conditionalConfirmDialog = new XmlDocument();
                conditionalConfirmDialog.LoadHtml(webFormInner.ToString());
                // Unlike the title and error viewer insertions, this call passes no third argument
                // to InsertInTag.
                htmlDocument.InsertInTag("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", conditionalConfirmDialog);
            }
            else
            {
                htmlDocument.RemoveTag("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]");
            }
            #endregion

            #region Grid Container
            // The grid container is checked only to validate the layout. A layout without it is
            // rejected, and a layout with it has the section removed immediately below, so nothing
            // is ever generated into it.
            if (htmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
                throw new WebPanelDesignerException("The layout has no grid container section.");

            htmlDocument.RemoveTag("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]");
            #endregion

            #region Children
            // All child markup is wrapped in a single begin/end section pair before it goes into
            // the DataGen DIV.
            webFormInner = new StringBuilder();
            webFormInner.Append(HtmlBeginSection());

            // Children are visited in their stored order, so the order of the nodes sets the order
            // of the output. Children that do not implement IWebFormGenerator add nothing.
            foreach (BaseDesignerNode child in Children)
            {
                if (child is IWebFormGenerator)
                    webFormInner.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
            }

            webFormInner.Append(HtmlEndSection());

            XmlDocument childrenDocument = new XmlDocument();
            childrenDocument.LoadHtml(webFormInner.ToString());
            htmlDocument.InsertInTag("//DIV[@id=\"SELDAZOSection_DataGen\"]", childrenDocument);
            #endregion

            #region Context Help Controls
            webFormInner = new StringBuilder();
            XmlDocument contextHelpDocument = new XmlDocument();
            webFormInner.Append(HtmlBeginSection());

            // Gathers Variable and SDTVariable nodes whose ContextualHelpValue attribute is not
            // empty. Union drops any node matched by both queries. The list is used only to test
            // whether at least one exists.
            List<BaseDesignerNode> variablesNodes = this.SelectElements("//Variable[@ContextualHelpValue!=\"\"]")
                .Union(this.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]")).ToList<BaseDesignerNode>();
            // A single contextual help user control, bound to the ContextualHelpControlsList
            // variable, is emitted however many variables have help values. With none, an empty
            // section is still inserted into the hidden items DIV.
            if (variablesNodes.Any())
                webFormInner.Append(HtmlCreateUserControl("I_ContextualHelpUserContol", (string)GetVariableName("ContextualHelpControlsList")));

            webFormInner.Append(HtmlEndSection());
            contextHelpDocument.LoadHtml(webFormInner.ToString());
            htmlDocument.InsertInTag("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", contextHelpDocument);
            #endregion

            #endregion

            // The caller receives the whole modified layout document serialized as XML text, not
            // only the generated fragments.
            return htmlDocument.OuterXml;
        }
		#endregion
	}
}
