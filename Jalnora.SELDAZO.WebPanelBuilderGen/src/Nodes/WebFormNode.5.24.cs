/*
 * Builds the web form markup for a designer root node by loading a layout document, filling or
 * removing its named DIV sections, and returning the result as serialized XML. GetWebForm first
 * checks that a layout exists and reports no errors, then handles, in this order, the title, the
 * error viewer, the conditional confirm dialog, the grid container, the child-node markup and the
 * hidden items. Each fragment is built as a string with the section and table helpers, parsed into
 * its own XmlDocument and grafted into the layout by DIV id, so each fragment must be one
 * well-formed element. Child nodes add markup by implementing IWebFormGenerator and all receive
 * the same web form part. The class attributes declare the variables, controls and methods whose
 * names the markup refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes list variables, controls and methods by variableName. GetWebForm refers to
	// several of them by that name through GetControlName, GetMethodName and GetPropertyValue:
	// ConditionalConfirmDialog, ConfirmYes, ConfirmNo, ConfirmationSubId, ConfirmMessage and
	// ContextualHelpControlsList. The lookups below use these variable names as keys, so renaming
	// one of them here means renaming it there too.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef(variableName: "MultiRowCurrentIndex", visibility: VariableVisibilityType_Enum.Public, internalDesc: "MultiRowCurrentIndex", announceSectionsProtected: true)]
    [VariableDef(variableName: "Window", visibility: VariableVisibilityType_Enum.Private, internalDesc: "Window", announceSectionsProtected: false)]
    [VariableDef(variableName: "HttpRequest", visibility: VariableVisibilityType_Enum.Private, internalDesc: "HttpRequest", announceSectionsProtected: false)]
    [VariableDef(variableName: "Message", visibility: VariableVisibilityType_Enum.Private, internalDesc: "Message", announceSectionsProtected: false)]
    [VariableDef(variableName: "TrnContext", visibility: VariableVisibilityType_Enum.Private, internalDesc: "TrnContext", announceSectionsProtected: false)]
    [VariableDef(variableName: "ContextualHelpControlsListItem", visibility: VariableVisibilityType_Enum.Private, internalDesc: "ControlsListItem", announceSectionsProtected: true)]
    [VariableDef(variableName: "ContextualHelpControlsList", visibility: VariableVisibilityType_Enum.Public, internalDesc: "ControlsList", announceSectionsProtected: true)]
    [VariableDef(variableName: "LineSeparatorControlsList", visibility: VariableVisibilityType_Enum.Public, internalDesc: "LineSeparatorControlsList", announceSectionsProtected: true)]
    [VariableDef(variableName: "LineSeparatorControlsListItem", visibility: VariableVisibilityType_Enum.Private, internalDesc: "LineSeparatorControlsListItem", announceSectionsProtected: true)]
    [VariableDef(variableName: "InCollection", visibility: VariableVisibilityType_Enum.Public, internalDesc: "InCollection", announceSectionsProtected: true)]
    [ControlDef(variableName: "PopOverSection", type: ControlType_Enum.Name, visibility: ControlVisibilityType_Enum.Public, internalDesc: "PopOver_Section", announceSectionsProtected: true)]
    [ControlDef(variableName: "Table_LineSeparator_ContextHelp_Container", type: ControlType_Enum.Name, visibility: ControlVisibilityType_Enum.Public, internalDesc: "Table_LineSeparator_ContextHelp_Container", announceSectionsProtected: true)]
    [ControlDef(variableName: "ContextHelpUserControl", type: ControlType_Enum.Name, visibility: ControlVisibilityType_Enum.Public, internalDesc: "ContextHelpUserControl", announceSectionsProtected: true)]
    [ControlDef(variableName: "LineSeparatorUserControl", type: ControlType_Enum.Name, visibility: ControlVisibilityType_Enum.Public, internalDesc: "LineSeparatorUserControl", announceSectionsProtected: true)]
    [ControlDef(variableName: "ConditionalConfirmDialog", type: ControlType_Enum.Name, visibility: ControlVisibilityType_Enum.Public, internalDesc: "K2BT_ConfirmDialog", announceSectionsProtected: true)]
    [VariableDef(variableName: "ConfirmationSubId", visibility: VariableVisibilityType_Enum.Public, internalDesc: "ConfirmationSubId", announceSectionsProtected: true)]
    [VariableDef(variableName: "ConfirmMessage", visibility: VariableVisibilityType_Enum.Private, internalDesc: "ConfirmMessage", announceSectionsProtected: true)]
    [VariableDef(variableName: "ConfirmationRequired", visibility: VariableVisibilityType_Enum.Private, internalDesc: "ConfirmationRequired", announceSectionsProtected: true)]
    [MethodDef(variableName: "UserWizardConfirm", type: MethodType_Enum.User, visibility: MethodVisibilityType_Enum.Private, internalDesc: "'U_WizardConfirm'", announceSectionsProtected: true)]
    [MethodDef(variableName: "GlobalWizardConfirm", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Protected, internalDesc: "GlobalEvents.K2B_WizardConfirm", announceSectionsProtected: true)]
    [MethodDef(variableName: "TransactionConfirmedGlobalEvent", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Abstract, internalDesc: "GlobalEvents.K2BT_ModalConfirmed", announceSectionsProtected: true)]
    [MethodDef(variableName: "ModalCancelledGlobalEvent", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Abstract, internalDesc: "GlobalEvents.K2BT_ModalCancelled", announceSectionsProtected: true)]
    [ControlDef(variableName: "PopOverUserControlName", type: ControlType_Enum.Name, visibility: ControlVisibilityType_Enum.Public, internalDesc: "PopOver_UC", announceSectionsProtected: true)]
    [ControlDef(variableName: "PopOverWebComponent", type: ControlType_Enum.Name, visibility: ControlVisibilityType_Enum.Public, internalDesc: "PopOver_WC", announceSectionsProtected: true)]
    [MethodDef(variableName: "PopOverActivateComponent", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Abstract, internalDesc: "PopOver_UC.ActivateComponent", announceSectionsProtected: true)]
    [MethodDef(variableName: "PopOverClearComponent", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Abstract, internalDesc: "PopOver_UC.ClearComponent", announceSectionsProtected: true)]
    [ControlDef(variableName: "ModalWindow", type: ControlType_Enum.Name, visibility: ControlVisibilityType_Enum.Public, internalDesc: "K2BT_ModalWindow", announceSectionsProtected: true)]
    [ControlDef(variableName: "ModalWebComponent", type: ControlType_Enum.Name, visibility: ControlVisibilityType_Enum.Public, internalDesc: "K2BT_ModalWindowComponent", announceSectionsProtected: true)]
    [MethodDef(variableName: "ModalWindowCloseEvent", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Abstract, internalDesc: "K2BT_ModalWindow.OnClose", announceSectionsProtected: true)]
    [MethodDef(variableName: "ConfirmDialogCancel", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Protected, internalDesc: "K2BT_ConfirmDialog.OnCancelClicked", announceSectionsProtected: true)]
    [MethodDef(variableName: "ConfirmDialogOK", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Protected, internalDesc: "K2BT_ConfirmDialog.OnOKClicked", announceSectionsProtected: true)]
    [MethodDef(variableName: "ConfirmNo", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Protected, internalDesc: "'ConfirmNo'", announceSectionsProtected: true)]
    [MethodDef(variableName: "ConfirmYes", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Protected, internalDesc: "'ConfirmYes'", announceSectionsProtected: true)]
    [MethodDef(variableName: "Refresh", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Abstract, internalDesc: "Refresh", announceSectionsProtected: false)]
    [MethodDef(variableName: "StartPage", type: MethodType_Enum.User, visibility: MethodVisibilityType_Enum.Private, internalDesc: "'U_StartPage'", announceSectionsProtected: false)]
    [MethodDef(variableName: "RefreshPage", type: MethodType_Enum.User, visibility: MethodVisibilityType_Enum.Private, internalDesc: "'U_RefreshPage'", announceSectionsProtected: false)]
    [MethodDef(variableName: "OpenPage", type: MethodType_Enum.User, visibility: MethodVisibilityType_Enum.Private, internalDesc: "'U_OpenPage'", announceSectionsProtected: false)]
    [VariableDef(variableName: "ModalEventReturnValues", visibility: VariableVisibilityType_Enum.Private, internalDesc: "ModalEventReturnValues", announceSectionsProtected: true)]
    [VariableDef(variableName: "ModalEventProgramName", visibility: VariableVisibilityType_Enum.Private, internalDesc: "ModalEventProgramName", announceSectionsProtected: true)]
    [MethodDef(variableName: "Start", type: MethodType_Enum.Instance, visibility: MethodVisibilityType_Enum.Abstract, internalDesc: "Start", announceSectionsProtected: false)]
    [VariableDef(variableName: "OutFile")]
    [VariableDef(variableName: "Session")]
    [VariableDef(variableName: "PopOverControlsSDT", visibility: VariableVisibilityType_Enum.Private, internalDesc: "PopOverControls", announceSectionsProtected: true)]
    [VariableDef(variableName: "ActivityLogProperties")]
    [VariableDef(variableName: "ActivityLogProperty")]
    [VariableDef(variableName: "Guid")]
    [VariableDef(variableName: "PopOverControlsSDTItem", visibility: VariableVisibilityType_Enum.Private, internalDesc: "PopOverControlsItem", announceSectionsProtected: true)]
    [VariableDef(variableName: "GridConfiguration", visibility: VariableVisibilityType_Enum.Private, internalDesc: "GridConfiguration", announceSectionsProtected: true)]
    [VariableDef(variableName: "CurrentColumn", visibility: VariableVisibilityType_Enum.Private, internalDesc: "CurrentColumn", announceSectionsProtected: true)]
    [VariableDef(variableName: "AttributeName", visibility: VariableVisibilityType_Enum.Private, internalDesc: "AttributeName", announceSectionsProtected: true)]
    [VariableDef(variableName: "PopOverSelectedUrl", visibility: VariableVisibilityType_Enum.Private, internalDesc: "PopOverSelectedUrl", announceSectionsProtected: true)]
    [VariableDef(variableName: "FoundColumn", visibility: VariableVisibilityType_Enum.Private, internalDesc: "FoundColumn", announceSectionsProtected: true)]
    [VariableDef(variableName: "GridColumns", visibility: VariableVisibilityType_Enum.Private, internalDesc: "GridColumns", announceSectionsProtected: true)]
	[VariableDef(variableName: "WizardItemInCollection", visibility: VariableVisibilityType_Enum.Private, internalDesc: "WizardItemInCollection", announceSectionsProtected: true)]
    [VariableDef(variableName: "WizardMainSDT", visibility: VariableVisibilityType_Enum.Private, internalDesc: "WizardMainSDT", announceSectionsProtected: true)]
    [VariableDef(variableName: "StepCompleted", visibility: VariableVisibilityType_Enum.Private, internalDesc: "WizardStepCompleted", announceSectionsProtected: true)]
    [VariableDef(variableName: "ActivityListItem", visibility: VariableVisibilityType_Enum.Public, internalDesc: "ActivityListItem", announceSectionsProtected: true)]
    [VariableDef(variableName: "SavedGridView", visibility: VariableVisibilityType_Enum.Private, internalDesc: "SavedGridView", announceSectionsProtected: true)]
    [VariableDef(variableName: "WizardItemIndex", visibility: VariableVisibilityType_Enum.Private, internalDesc: "WizardItemIndex", announceSectionsProtected: true)]
    [VariableDef(variableName: "GridStateFilterValue", visibility: VariableVisibilityType_Enum.Private, internalDesc: "GridStateFilterValue", announceSectionsProtected: true)]
    [VariableDef(variableName: "GridState", visibility: VariableVisibilityType_Enum.Public, internalDesc: "GridState", announceSectionsProtected: true)]
    [VariableDef(variableName: "GridStateKey", visibility: VariableVisibilityType_Enum.Private, internalDesc: "GridStateKey", announceSectionsProtected: true)]
    [VariableDef(variableName: "WizardData", visibility: VariableVisibilityType_Enum.Private, internalDesc: "WizardData", announceSectionsProtected: true)]
    [VariableDef(variableName: "TrnContextAtt", visibility: VariableVisibilityType_Enum.Private, internalDesc: "TrnContextAtt", announceSectionsProtected: false)]
    [VariableDef(variableName: "ServerDateVariable", visibility: VariableVisibilityType_Enum.Private, internalDesc: "ServerDateVariable", announceSectionsProtected: true)]
    [VariableDef(variableName: "ActivityList", visibility: VariableVisibilityType_Enum.Public, internalDesc: "ActivityList", announceSectionsProtected: true)]
    [VariableDef(variableName: "ServerNowVariable", visibility: VariableVisibilityType_Enum.Private, internalDesc: "ServerNowVariable", announceSectionsProtected: true)]

    [VariableDef(variableName: "SelectedByDefault", visibility: VariableVisibilityType_Enum.Private, internalDesc: "GridColumnSelectedByDefault", announceSectionsProtected: true)]
    [VariableDef(variableName: "ColumnTitle", visibility: VariableVisibilityType_Enum.Private, internalDesc: "ColumnTitle", announceSectionsProtected: true)]
    [VariableDef(variableName: "GridColumn", visibility: VariableVisibilityType_Enum.Private, internalDesc: "GridColumn", announceSectionsProtected: true)]
    [VariableDef(variableName: "K2BFilterValuesSDT", visibility: VariableVisibilityType_Enum.Private, internalDesc: "K2BFilterValuesSDT_{InternalName}", announceSectionsProtected: true)]
    [VariableDef(variableName: "MultipleFilterItem", visibility: VariableVisibilityType_Enum.Private, internalDesc: "MultipleFilterItem_{InternalName}", announceSectionsProtected: true)]
    [VariableDef(variableName: "K2BFilterValuesSDTItem", visibility: VariableVisibilityType_Enum.Private, internalDesc: "K2BFilterValuesSDTItem_{InternalName}", announceSectionsProtected: true)]
    [VariableDef(variableName: "ModalWindowOrigin", visibility: VariableVisibilityType_Enum.Private, internalDesc: "ModalWindowOrigin", announceSectionsProtected: true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IForm, IPopOverGenerator
    {
        // Returns the complete form as one XML string. Validation runs before any edit, so a
        // missing or faulty layout throws WebPanelDesignerException and no partial markup is
        // returned. The webFormPart argument is not read here; it is only passed on to each child
        // generator.
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Holds the layout document that each later step edits in place; this is what the
            // method finally serializes.
            XmlDocument webFormXml;
            // Reused buffer that gets a new StringBuilder before each fragment, so no fragment
            // carries text from another.
            StringBuilder sb;

            // Get web form section from the layout
            if (LayoutObject == null)
            {
                // A node with no layout object and a layout whose processor returns no form both
                // raise the same not-found message.
                throw new WebPanelDesignerException(GetLayoutNotFoundMessage());
            }

            // Asks the layout processor for the form of the KB object that owns this designer
            // part; the returned connector is checked twice before its document is read.
            object layoutConnector = LayoutObject.Processor.GetWebForm(this.FormDesignerPart.KBObject);
            if (layoutConnector == null)
            {
                throw new WebPanelDesignerException(GetLayoutNotFoundMessage());
            }
            // Checked before the document is read, so no edit is attempted on a layout that
            // reports errors.
            if (LayoutHasErrors(layoutConnector))
            {
                throw new WebPanelDesignerException(GetInvalidLayoutMessage());
            }

            // The cast requires the connector's document to be an XmlDocument; any other type
            // makes the cast throw InvalidCastException rather than a designer exception.
            webFormXml = (XmlDocument)GetLayoutDocument(layoutConnector);

            // Title viewer
            if (!string.IsNullOrEmpty(Title))
            {
                // The title becomes a single text block with control name ED_TB_Title and class
                // TextBlock_Title, parsed on its own so it can be inserted as a node.
                XmlDocument titleXml = new XmlDocument();
                XmlUtils.UpdateXmlDocument(titleXml, TextBlock("ED_TB_Title", "TextBlock_Title", Title));
                // Places the title block inside the DIV with id K2BSection_TitleContainer.
                XmlUtils.UpdateInnerXmlNode("//DIV[@id=\"K2BSection_TitleContainer\"]", titleXml, webFormXml, true);
            }
            else
            {
                // With a null or empty Title, the DIV removed has id
                // K2BSection_TitleContainerDelete, which is not the id filled in the branch above,
                // so each outcome works on a different DIV of the layout.
                XmlUtils.RemoveXmlNode("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", webFormXml);
            }

            // Error viewer
            if (NeedErrorView)
            {
                // Same pattern as the title: when NeedErrorView is true, the viewer control named
                // ErrorViewer is parsed and placed in K2BSection_ErrorViewerContainer.
                XmlDocument errorViewerXml = new XmlDocument();
                XmlUtils.UpdateXmlDocument(errorViewerXml, ErrorViewer("ErrorViewer", "ErrorViewer"));
                XmlUtils.UpdateInnerXmlNode("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerXml, webFormXml, true);
            }
            else
            {
                // As with the title, the removal targets a separate id ending in Delete rather
                // than the container filled above.
                XmlUtils.RemoveXmlNode("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", webFormXml);
            }

            // Determine if we need to add the confirm modal dialog
            if (HasConditionalConfirm())
            {
                // The captions and theme classes of the Yes and No buttons come from this form
                // part's designer settings, which are read only when a conditional confirm is
                // needed.
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                XmlDocument conditionalConfirmXml;
                Dictionary<string, object> propertiesDictionary;
                sb = new StringBuilder();
                // Builds, in order: a table named after the ConditionalConfirmDialog control, one
                // centered row and cell, a hidden ConfirmationSubId variable, then three nested
                // sections (dialog, inner dialog, buttons) that hold the read-only message and the
                // two buttons. The three EndSection calls below close buttons, inner and dialog in
                // that reverse order, and EndTable closes the table, so the string parses as one
                // element.
                sb.Append(BeginTable(GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
                sb.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // A fresh dictionary for each variable keeps visible=false on the sub id alone;
                // adding ReadOnly to this same dictionary would also hide the message.
                propertiesDictionary = new Dictionary<string, object>();
                propertiesDictionary.Add("visible", false);
                // The property value is cast to string, so the ConfirmationSubId property must
                // hold a string or null.
                sb.Append(WebForm.Variable((string)this.GetPropertyValue("ConfirmationSubId"), string.Empty, null, propertiesDictionary));

                // Second dictionary: the message field stays visible but read-only.
                propertiesDictionary = new Dictionary<string, object>();
                propertiesDictionary.Add("ReadOnly", true);
                sb.Append(BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                sb.Append(BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                sb.Append(WebForm.Variable((string)this.GetPropertyValue("ConfirmMessage"), "Attribute_ConditionalConfirm", null, propertiesDictionary));

                sb.Append(BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button is bound to the name GetMethodName returns for ConfirmYes or
                // ConfirmNo, both declared by MethodDef attributes on the class.
                sb.Append(Button("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesThemeClass, GetMethodName("ConfirmYes")));
                sb.Append(Button("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoThemeClass, GetMethodName("ConfirmNo")));
                sb.Append(EndSection());
                sb.Append(EndSection());
                sb.Append(EndSection());
                sb.Append("</TD></TR>");
                sb.Append(EndTable());

                // Parsed separately; an XmlDocument takes a single root element, which here is the
                // table.
                conditionalConfirmXml = new XmlDocument();
                XmlUtils.UpdateXmlDocument(conditionalConfirmXml, sb.ToString());
                // Unlike the title and the error viewer, the insertion here and the removal below
                // both use the same id, K2BSection_ConditionalConfirm.
                XmlUtils.UpdateInnerXmlNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", conditionalConfirmXml, webFormXml, false);
            }
            else
            {
                XmlUtils.RemoveXmlNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", webFormXml);
            }

            // Grid viewer
            XmlNode pNode = webFormXml.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
            // The grid container is required: a layout without it fails here, after the title,
            // error and confirm sections have already been edited in memory.
            if (pNode == null)
                throw new WebPanelDesignerException("Required DIV element \"K2BSection_AllGridContainer\" not found");

            // Once its presence is confirmed, the container is removed, so it never appears in the
            // returned markup; child markup goes into K2BSection_DataGen below.
            XmlUtils.RemoveXmlNode("//DIV[@id=\"K2BSection_AllGridContainer\"]", webFormXml);

            // Markup of the child nodes
            sb = new StringBuilder();
            // The outer section gives the joined child markup a single root so it can be parsed;
            // with no generating children the fragment is just the empty section.
            sb.Append(BeginSection());
            // Children are visited in their list order, and their markup is appended in that same
            // order.
            foreach (BaseDesignerNode child in Children)
            {
                // Children that do not implement IWebFormGenerator are skipped and add no markup.
                IWebFormGenerator generator = child as IWebFormGenerator;
                if (generator != null)
                {
                    // Each child's returned string is appended without parsing, so a malformed
                    // child fragment only fails when the whole section is parsed below.
                    sb.Append(generator.GetWebForm(webFormPart));
                }
            }
            sb.Append(EndSection());

            XmlDocument dataGenXml = new XmlDocument();
            XmlUtils.UpdateXmlDocument(dataGenXml, sb.ToString());
            // The combined child markup fills K2BSection_DataGen.
            XmlUtils.UpdateInnerXmlNode("//DIV[@id=\"K2BSection_DataGen\"]", dataGenXml, webFormXml, false);

            // Hidden items, with the contextual help control when needed
            sb = new StringBuilder();
            // Hidden items are wrapped in a section even when no control is added, so
            // K2BSection_HiddenItemsContainer always receives at least an empty section.
            XmlDocument hiddenItemsXml = new XmlDocument();
            sb.Append(BeginSection());

            // Looks for Variable and SDTVariable elements whose ContextualHelpValue attribute is
            // not the empty string.
            var varWithContextualHelp = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            var sdtWithContextualHelp = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // Union also drops duplicates, but only whether any element exists matters; for
            // example, one Variable with help and no SDTVariable is enough to add the control.
            if (varWithContextualHelp.Union(sdtWithContextualHelp).Any())
            {
                // The help control is named I_ContextualHelpUserContol exactly as written and
                // receives the ContextualHelpControlsList property value without a cast.
                sb.Append(ContextualHelpUserControl("I_ContextualHelpUserContol", this.GetPropertyValue("ContextualHelpControlsList")));
            }
            sb.Append(EndSection());

            XmlUtils.UpdateXmlDocument(hiddenItemsXml, sb.ToString());
            // Inserted into K2BSection_HiddenItemsContainer; this is the last edit before
            // serialization.
            XmlUtils.UpdateInnerXmlNode("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenItemsXml, webFormXml, false);

            // Returns the whole edited layout, root element included, as an XML string.
            return webFormXml.OuterXml;
        }
    }
}
