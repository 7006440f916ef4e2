/*
 * Generates the abstract web form markup for a web panel node. GetAbstractWebForm loads the
 * model's abstract XML and runs a fixed sequence of passes that all change the same XmlDocument in
 * place: title, error viewer, children content, hidden items, conditional confirm, and extra form
 * sections, followed by three cleanup passes. It then returns the serialized document. The
 * hidden-items pass either removes every HiddenItems textblock placeholder or fills the
 * placeholders with a fragment assembled from string pieces. NonDeletableTables and
 * htmlFormSections are reset at the start of each call, so one generation never sees state left by
 * the previous one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares the variables, controls and events this node contributes; each
	// string argument is the name used in generated code, and some names embed an {InternalName}
	// token.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.AbstractForm, ControlVisibilityType_Enum.Invisible, "K2BT_ConfirmDialog", true)]
	[CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.SELDAZOMethod, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType_Enum.UserEvent, CodeParseHelper.MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
	[CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ExternalAbstract, "PopOver_UC.ActivateComponent", true)]
    [CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.SELDAZOMethod, "'ConfirmYes'", true)]
    [CodeParseHelper.MethodDef("ConfirmDialogOK", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.SELDAZOMethod, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[CodeParseHelper.MethodDef("ConfirmDialogCancel", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.SELDAZOMethod, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.SELDAZOMethod, "'ConfirmNo'", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.AbstractForm, ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl", true)]
    [CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.UserEvent, CodeParseHelper.MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", false)]
    [CodeParseHelper.MethodDef("ModalWindowCloseEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ExternalAbstract, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.AbstractForm, ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.AbstractForm, ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.AbstractForm, ControlVisibilityType_Enum.Invisible, "PopOver_Section", true)]
    [CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ExternalAbstract, "PopOver_UC.ClearComponent", true)]
    [CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ExternalAbstract, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ExternalAbstract, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.SELDAZOMethod, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.SELDAZOMethod, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.SELDAZOMethod, "InCollection", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.SELDAZOMethod, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [ControlDef("ModalWebComponent", ControlType_Enum.AbstractForm, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.AbstractForm, ControlVisibilityType_Enum.Invisible, "PopOver_UC", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [ControlDef("ModalWindow", ControlType_Enum.AbstractForm, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.AbstractForm, ControlVisibilityType_Enum.Invisible, "PopOver_WC", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.SELDAZOMethod, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
    [CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ExternalAbstract, "Refresh", false)]
    [CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType_Enum.UserEvent, CodeParseHelper.MethodVisibilityType_Enum.Internal, "'U_OpenPage'", false)]
    [CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.UserEvent, CodeParseHelper.MethodVisibilityType_Enum.Internal, "'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
    [CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ExternalAbstract, "Start", false)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.SELDAZOMethod, "ActivityListItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.SELDAZOMethod, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.SELDAZOMethod, "ActivityList", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
        Jalnora.SELDAZO.Common.IForm
	{
        // A HiddenItems placeholder must exist, and a missing one is an error. The placeholders
        // are removed when hidden items are not wanted; otherwise one fragment is parsed and
        // attached to the placeholder nodes.
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            // Matches textblock elements at any depth whose controlName attribute is exactly
            // HiddenItems; the same expression drives the count, the removal and the append, so
            // all three act on the same set of nodes.
            XPathExpression expressionForNode = XPathExpression.Compile(@"//textblock[@controlName=""HiddenItems""]");

            // Zero matches means the template lacks the placeholder; throwing here stops a form
            // from being produced silently without its hidden controls.
            if (xmlDocument.SelectNodes(expressionForNode.Expression).Count == 0)
            {
                throw new WebPanelDesignerException(WPBResources.HiddenItemsAbstractFormNotFound);
            }
            else if (!ShouldGenerateHiddenItemsAbstractForm())
            {
                // Dropping the placeholders keeps an empty HiddenItems textblock out of the
                // output.
                RemoveNodes(expressionForNode, xmlDocument);
            }
            else
            {
                // The pieces are appended in a fixed order: container table, optional pop-over
                // controls, optional modal block, then the confirm controller. LoadXml below
                // accepts exactly one root element, so together the pieces must form a single
                // well-formed element, otherwise an XmlException is thrown.
                StringBuilder contentBuilder = new StringBuilder();
                contentBuilder.Append(GetHTMLMap(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

                // This is a property, not a call, so the check adds no arguments; when it is
                // false, no pop-over controls enter the fragment.
                if (ShouldGenerateHTMLContextualHelp)
                {
                    contentBuilder.Append(GetAbstractPopOverControls());
                }

                // The modal window and its web component are included only when some dynamic combo
                // offers an add-new option; otherwise the fragment carries no modal markup.
                if (ContainsSELDAZODynamiccomboControlWithAddItem())
                {
                    // The container start and end pieces bracket the controller, so they must stay
                    // paired and in this order.
                    contentBuilder.Append(GetModalContainerStart());
                    // AppendFormat replaces {0} with the modal window control name and {1} with
                    // the modal web component name; any literal braces in the controller text must
                    // be doubled, or a FormatException is thrown.
                    contentBuilder.AppendFormat(GetModalController(), GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
                    contentBuilder.Append(GetModalContainerEnd());
                }

                // The confirm controller is added whenever this branch runs, whatever the earlier
                // optional pieces were.
                contentBuilder.Append(GetConfirmController());

                XmlDocument hiddenItemsXmlDocument = new XmlDocument();
                // Parsing into a separate document validates the assembled string before it
                // touches the target document.
                hiddenItemsXmlDocument.LoadXml(contentBuilder.ToString());
                // A node owned by another XmlDocument cannot be inserted directly, because .NET
                // throws an ArgumentException; ImportNode with deep=true copies the element and
                // all its descendants into xmlDocument's context.
                XmlNode importedNode = xmlDocument.ImportNode(hiddenItemsXmlDocument.DocumentElement, true);
                // The imported node is passed together with the same XPath expression, so it lands
                // under the HiddenItems textblocks counted above.
                AppendChildToNodes(expressionForNode, importedNode, xmlDocument);
            }
        }

        // Scans every ControlInfo element in the node tree. The result is true as soon as one is a
        // dynamic combo with the add-new option set; Any stops at that first match and returns
        // false when there are no ControlInfo elements at all.
        private bool ContainsSELDAZODynamiccomboControlWithAddItem()
        {
            return Enumerable.Any(SelectElements<ControlInfoNode>("//ControlInfo"), c => c.ControlType == ControlInfo_ControlType_Enum.SELDAZODynamicCombo && c.ComboAddNewOption);
        }
		
        // Each collected section string is parsed into its own document, and its root is
        // deep-imported and appended as the last child of the form's root element. Sections
        // therefore appear in list order, and an empty list leaves the document unchanged. Each
        // string must be well-formed XML with a single root element.
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            foreach (string section in htmlFormSections)
            {
                XmlDocument sectionXmlDocument = new XmlDocument();
                sectionXmlDocument.LoadXml(section);
                xmlDocument.DocumentElement.AppendChild(xmlDocument.ImportNode(sectionXmlDocument.DocumentElement, true));
            }
        }
		
        // Callers get the fully processed form as a string. The passes share one XmlDocument, and
        // each one sees the changes made by the passes before it.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Both collections are recreated on every call, so repeated generations on the same
            // node start empty instead of accumulating entries.
            NonDeletableTables = new List<string>();
            htmlFormSections=new List<string>();
            // Everything below edits this document, which is built from the web form part's model.
            XmlDocument xmlDocument = GetAbstractXML(webFormPart.Model);
			
			// The update passes run before the sections are appended, so any entries the passes
			// add to htmlFormSections are present when UpdateHtmlFormSections reads the list.
			UpdateTitleAbstractForm(xmlDocument);
            UpdateErrorViewerAbstractForm(xmlDocument);
            UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
			// An exception thrown here for a missing placeholder ends the whole generation, and no
			// markup is returned.
			UpdateHiddenItemsAbstractForm(xmlDocument);
            UpdateConditionalConfirmAbstractForm(xmlDocument); 
            // Appending sections after the content passes places them at the end of the root
            // element, after the content those passes produced.
            UpdateHtmlFormSections(xmlDocument);
            // Cleanup runs last so that it sees the complete document, including the hidden-items
            // fragment and the appended sections; running it earlier would miss anything inserted
            // afterwards.
            CleanupDisposableCells(xmlDocument);
            CleanupEmptyRows(xmlDocument);
            CleanupRedundantTables(xmlDocument);

            // OuterXml serializes the whole document, including any XML declaration the loaded
            // template carried.
            return xmlDocument.OuterXml;
        }
    }
}
