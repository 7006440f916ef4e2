/*
 * Builds the web form markup for the designer's root node by loading the chosen master page as an
 * XML document and then filling or removing its placeholder DIVs one after another. The title,
 * error viewer and conditional-confirm sections are each either filled with generated markup or
 * deleted, depending on this node's state. Each child node that implements IWebFormGenerator then
 * adds its own markup to the data section, in Children order, and a contextual help control is
 * added to the hidden items section when any variable needs it. All insertions and removals change
 * the same document, whose outer XML is the result; a missing layout, master page or grid
 * container stops generation with a WebPanelDesignerException.
 */
#pragma warning disable 108
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text; 

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Collections;
using Jalnora.Common.Placements;
using Jalnora.Common.Properties;

using Jalnora.Core.InteractionModel;
using Jalnora.Core.ADM;

using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.UIInteractionModel;

using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Helpers;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Parts.Attributes;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop.ControlTypes;
using LanviRa.Utils.Converters;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The MethodDef, VariableDef and ControlDef lists give each named method, variable and control
    // a type, a visibility and a target name; the keys that GetWebForm passes to GetPropertyValue,
    // GetControlName and GetEventName, such as "ConfirmationSubId", "ConditionalConfirmDialog" and
    // "ConfirmYes", appear in these lists.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("Refresh", MethodType.EventRoutine, MethodVisibilityType.ProgramInterface, "Refresh", false),
     MethodDef("Start", MethodType.EventRoutine, MethodVisibilityType.ProgramInterface, "Start", false),
     MethodDef("GlobalWizardConfirm", MethodType.EventRoutine, MethodVisibilityType.No, "GlobalEvents.SELDAZO_WizardConfirm", true),
     MethodDef("ModalCancelledGlobalEvent", MethodType.EventRoutine, MethodVisibilityType.ProgramInterface, "GlobalEvents.K2BT_ModalCancelled", true),
     MethodDef("TransactionConfirmedGlobalEvent", MethodType.EventRoutine, MethodVisibilityType.ProgramInterface, "GlobalEvents.K2BT_ModalConfirmed", true),
     MethodDef("PopOverActivateComponent", MethodType.EventRoutine, MethodVisibilityType.ProgramInterface, "PopOver_UC.ActivateComponent", true),
     MethodDef("UserWizardConfirm", MethodType.UserEvent, MethodVisibilityType.Yes, "'U_WizardConfirm'", true),
     MethodDef("PopOverClearComponent", MethodType.EventRoutine, MethodVisibilityType.ProgramInterface, "PopOver_UC.ClearComponent", true),
     MethodDef("ConfirmYes", MethodType.EventRoutine, MethodVisibilityType.No, "'ConfirmYes'", true),
     MethodDef("RefreshPage", MethodType.UserEvent, MethodVisibilityType.Yes, "'U_RefreshPage'", false),
     MethodDef("ConfirmDialogOK", MethodType.EventRoutine, MethodVisibilityType.No, "K2BT_ConfirmDialog.OnOKClicked", true),
     MethodDef("OpenPage", MethodType.UserEvent, MethodVisibilityType.Yes, "'U_OpenPage'", false),
     MethodDef("StartPage", MethodType.UserEvent, MethodVisibilityType.Yes, "'U_StartPage'", false),
     MethodDef("ConfirmDialogCancel", MethodType.EventRoutine, MethodVisibilityType.No, "K2BT_ConfirmDialog.OnCancelClicked", true),
     MethodDef("ConfirmNo", MethodType.EventRoutine, MethodVisibilityType.No, "'ConfirmNo'", true),
     MethodDef("ModalWindowCloseEvent", MethodType.EventRoutine, MethodVisibilityType.ProgramInterface, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.No, "ConfirmMessage", true),
     VariableDef("ConfirmationRequired", VariableVisibilityType.No, "ConfirmationRequired", true),
     VariableDef("ActivityLogProperties"),
     VariableDef("ActivityLogProperty"),
     VariableDef("ModalEventProgramName", VariableVisibilityType.No, "ModalEventProgramName", true),
     VariableDef("ModalEventReturnValues", VariableVisibilityType.No, "ModalEventReturnValues", true),
     VariableDef("ServerNowVariable", VariableVisibilityType.No, "ServerNowVariable", true),
     VariableDef("ServerDateVariable", VariableVisibilityType.No, "ServerDateVariable", true),
     VariableDef("WizardData", VariableVisibilityType.No, "WizardData", true),
     VariableDef("GridState", VariableVisibilityType.ProgramInterface, "GridState", true),
     VariableDef("GridStateFilterValue", VariableVisibilityType.No, "GridStateFilterValue", true),
     VariableDef("GridStateKey", VariableVisibilityType.No, "GridStateKey", true),
     VariableDef("MultiRowCurrentIndex", VariableVisibilityType.ProgramInterface, "MultiRowCurrentIndex", true),
     VariableDef("WizardItemIndex", VariableVisibilityType.No, "WizardItemIndex", true),
     VariableDef("WizardItemInCollection", VariableVisibilityType.No, "WizardItemInCollection", true),
     VariableDef("WizardMainSDT", VariableVisibilityType.No, "WizardMainSDT", true),
     VariableDef("PopOverSelectedUrl", VariableVisibilityType.No, "PopOverSelectedUrl", true),
     VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.No, "LineSeparatorControlsListItem", true),
     VariableDef("LineSeparatorControlsList", VariableVisibilityType.ProgramInterface, "LineSeparatorControlsList", true),
     VariableDef("ContextualHelpControlsList", VariableVisibilityType.ProgramInterface, "ControlsList", true),
     VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.No, "ControlsListItem", true),
     VariableDef("ModalWindowOrigin", VariableVisibilityType.No, "ModalWindowOrigin", true),
     VariableDef("CurrentColumn", VariableVisibilityType.No, "CurrentColumn", true),
     VariableDef("AttributeName", VariableVisibilityType.No, "AttributeName", true),
     VariableDef("FoundColumn", VariableVisibilityType.No, "FoundColumn", true),
     VariableDef("ActivityListItem", VariableVisibilityType.ProgramInterface, "ActivityListItem", true),
     VariableDef("ConfirmationSubId", VariableVisibilityType.ProgramInterface, "ConfirmationSubId", true),
     VariableDef("InCollection", VariableVisibilityType.ProgramInterface, "InCollection", true),
     VariableDef("GridColumn", VariableVisibilityType.No, "GridColumn", true),
     VariableDef("GridColumns", VariableVisibilityType.No, "GridColumns", true),
     VariableDef("ActivityList", VariableVisibilityType.ProgramInterface, "ActivityList", true),
     VariableDef("GridConfiguration", VariableVisibilityType.No, "GridConfiguration", true),
     VariableDef("MultipleFilterItem", VariableVisibilityType.No, "MultipleFilterItem_{InternalName}", true),
     VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.No, "SELDAZOFilterValuesSDTItem_{InternalName}", true),
     VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.No, "SELDAZOFilterValuesSDT_{InternalName}", true),
     VariableDef("ColumnTitle", VariableVisibilityType.No, "ColumnTitle", true),
     VariableDef("SelectedByDefault", VariableVisibilityType.No, "GridColumnSelectedByDefault", true),
     VariableDef("PopOverControlsSDTItem", VariableVisibilityType.No, "PopOverControlsItem", true),
     VariableDef("PopOverControlsSDT", VariableVisibilityType.No, "PopOverControls", true),
     VariableDef("StepCompleted", VariableVisibilityType.No, "WizardStepCompleted", true),
     VariableDef("TrnContext", VariableVisibilityType.No, "TrnContext", false),
     VariableDef("TrnContextAtt", VariableVisibilityType.No, "TrnContextAtt", false),
     VariableDef("OutFile"),
     VariableDef("Session"),
     VariableDef("Guid"),
     VariableDef("Message", VariableVisibilityType.No, "Message", false),
     VariableDef("SavedGridView", VariableVisibilityType.No, "SavedGridView", true),
     VariableDef("HttpRequest", VariableVisibilityType.No, "HttpRequest", false),
     VariableDef("Window", VariableVisibilityType.No, "Window", false)]
    [ControlDef("ConditionalConfirmDialog", ControlType.Control, ControlVisibilityType.ProgramInterface, "K2BT_ConfirmDialog", true),
     ControlDef("ContextHelpUserControl", ControlType.Control, ControlVisibilityType.ProgramInterface, "ContextHelpUserControl", true),
     ControlDef("PopOverWebComponent", ControlType.Control, ControlVisibilityType.ProgramInterface, "PopOver_WC", true),
     ControlDef("PopOverUserControlName", ControlType.Control, ControlVisibilityType.ProgramInterface, "PopOver_UC", true),
     ControlDef("ModalWindow", ControlType.Control, ControlVisibilityType.ProgramInterface, "K2BT_ModalWindow", true),
     ControlDef("ModalWebComponent", ControlType.Control, ControlVisibilityType.ProgramInterface, "K2BT_ModalWindowComponent", true),
     ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Control, ControlVisibilityType.ProgramInterface, "Table_LineSeparator_ContextHelp_Container", true),
     ControlDef("PopOverSection", ControlType.Control, ControlVisibilityType.ProgramInterface, "PopOver_Section", true),
     ControlDef("LineSeparatorUserControl", ControlType.Control, ControlVisibilityType.ProgramInterface, "LineSeparatorUserControl", true)]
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

        #region GetWebForm

        // Returns the whole page markup as a string. webFormPart is not read here except to pass
        // it unchanged to every child generator, so each child builds its markup against the same
        // part.
        public string GetWebForm(WebFormPart webFormPart)
        {
            // LayoutObject is cast to WebFormPart on the next step, so a null layout is rejected
            // first with the same message used when no master page value can be read.
            if (LayoutObject == null)
                throw new WebPanelDesignerException("Can't obtain a valid master page");

            object defaultMasterPage = SELDAZOUtils.GetStandardDefaultPropertyValue((WebFormPart) LayoutObject, SELDAZOUtils.MasterPage);
            if (defaultMasterPage == null)
                throw new WebPanelDesignerException("Can't obtain a valid master page");
            // A master page value of type Nothing means none was chosen, which gets its own
            // message, apart from the null case that means the value could not be read at all.
            if (defaultMasterPage is Nothing)
                throw new WebPanelDesignerException("A master page must be selected in the web form's properties");

            // The value is assumed to be a WebPart whose GetXmlDocument returns an XmlDocument;
            // every later insert and remove works on this one document object.
            XmlDocument xmlDoc = (XmlDocument) ((WebPart) defaultMasterPage).GetXmlDocument();

            // With no title, the DIV with id SELDAZOSection_TitleContainerDelete is removed;
            // otherwise a TextBlock holding the title is inserted into the DIV with id
            // SELDAZOSection_TitleContainer.
            if (string.IsNullOrEmpty(Title))
            {
                SELDAZOUtils.RemoveNode(@"//DIV[@id=""SELDAZOSection_TitleContainerDelete""]", xmlDoc);
            }
            else
            {
                XmlDocument xmldoctitle = new XmlDocument();
                // Each generated fragment is parsed into its own XmlDocument before insertion, so
                // the helper's markup must be well-formed XML with a single root element or
                // LoadXml throws.
                xmldoctitle.LoadXml(WebControlClientUtils.CreateTextBlock("ED_TB_Title", "TextBlock_Title", Title));
                SELDAZOUtils.InsertNodes(@"//DIV[@id=""SELDAZOSection_TitleContainer""]", xmldoctitle, xmlDoc, true);
            }

            // The same pattern as the title: an ErrorViewer DIV is inserted when NeedErrorView is
            // true, and otherwise the DIV with id SELDAZOSection_ErrorViewerContainerDelete is
            // removed.
            if (this.NeedErrorView)
            {
                XmlDocument xmldocerrorview = new XmlDocument();
                xmldocerrorview.LoadXml(WebControlClientUtils.CreateDiv("ErrorViewer", "ErrorViewer"));
                SELDAZOUtils.InsertNodes(@"//DIV[@id=""SELDAZOSection_ErrorViewerContainer""]", xmldocerrorview, xmlDoc, true);
            }
            else
            {
                SELDAZOUtils.RemoveNode(@"//DIV[@id=""SELDAZOSection_ErrorViewerContainerDelete""]", xmlDoc);
            }

            // When a conditional confirm is required, the dialog markup replaces the content of
            // SELDAZOSection_ConditionalConfirm; otherwise that section is removed from the page
            // entirely.
            if (HasConditionalConfirm())
            {
                // The project's designer settings supply the captions and widths of the Yes and No
                // buttons, so Part must be a FormDesignerPart here.
                WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart) Part).GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder dialogHTML = new StringBuilder();
                // The dialog is a table with one centred cell holding a hidden ConfirmationSubId
                // variable and three nested DIVs (dialog, inner and buttons). The three CloseDiv
                // calls below close them in reverse order before the cell and table are closed;
                // dropping any of them would leave the markup unbalanced and fail at LoadXml.
                dialogHTML.Append(WebControlClientUtils.OpenTable(GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
                dialogHTML.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // The sub-id variable is emitted with visible set to false, so it is part of the
                // form without being shown.
                Dictionary<string, object> htmlProps = new Dictionary<string, object>(){{"visible", false }};
                dialogHTML.Append(WebForm.Variable((string) GetPropertyValue("ConfirmationSubId"), visibleProperties: htmlProps));

                // The same dictionary variable is reused with a new value so that the confirm
                // message variable, the next one emitted, is read-only.
                htmlProps = new Dictionary<string, object>(){{"ReadOnly", true}};
                dialogHTML.Append(WebControlClientUtils.OpenDiv("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                dialogHTML.Append(WebControlClientUtils.OpenDiv("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                dialogHTML.Append(WebForm.Variable((string) GetPropertyValue("ConfirmMessage"), "Attribute_ConditionalConfirm", visibleProperties: htmlProps));
                dialogHTML.Append(WebControlClientUtils.OpenDiv("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

                // Each button's OnClick is the event name for ConfirmYes or ConfirmNo, both of
                // which appear in the MethodDef list above.
                string confirmHTML = WebControlClientUtils.CreateButton("I_ButtonConfirmYes", webPanelDesignerSettings.ConfirmYesCaption, Width: webPanelDesignerSettings.ConfirmYesWidth, OnClick: GetEventName("ConfirmYes"));
                dialogHTML.Append(confirmHTML);
                string denyHTML = WebControlClientUtils.CreateButton("I_ButtonConfirmNo", webPanelDesignerSettings.ConfirmNoCaption, Width: webPanelDesignerSettings.ConfirmNoWidth, OnClick: GetEventName("ConfirmNo"));
                dialogHTML.Append(denyHTML);

                dialogHTML.Append(WebControlClientUtils.CloseDiv());
                dialogHTML.Append(WebControlClientUtils.CloseDiv());
                dialogHTML.Append(WebControlClientUtils.CloseDiv());
                dialogHTML.Append("</TD></TR>");
                dialogHTML.Append(WebControlClientUtils.CloseTable());

                XmlDocument divForConditionalConfirmDocument = new XmlDocument();
                // The whole dialog, from the opening table to the closing table, is parsed as one
                // document, so the table is its single root element.
                divForConditionalConfirmDocument.LoadXml(dialogHTML.ToString());
                SELDAZOUtils.InsertNodes(@"//DIV[@id=""SELDAZOSection_ConditionalConfirm""]", divForConditionalConfirmDocument, xmlDoc, false);
            }
            else
            {
                SELDAZOUtils.RemoveNode(@"//DIV[@id=""SELDAZOSection_ConditionalConfirm""]", xmlDoc);
            }

            // The container is looked up before it is removed so that a master page without it
            // fails with a clear exception instead of generating a page that lacks the grid area.
            XmlNode newNode = SELDAZOUtils.GetNode(xmlDoc, @"//DIV[@id=""SELDAZOSection_AllGridContainer""]");
            if (newNode == null)
                throw new WebPanelDesignerException("Can't find SELDAZOSection_AllGridContainer in Master Page, please update this object from a pattern based project.");

            // The grid container placeholder is dropped from the master page and the children's
            // markup goes into SELDAZOSection_DataGen instead, so the container never appears in
            // the generated page.
            SELDAZOUtils.RemoveNode(@"//DIV[@id=""SELDAZOSection_AllGridContainer""]", xmlDoc);

            // Children's markup is wrapped in one DIV so that the concatenated fragments form a
            // single root for LoadXml; with no generating children the result is an empty DIV,
            // which still parses.
            StringBuilder strbChildren = new StringBuilder();
            strbChildren.Append(WebControlClientUtils.OpenDiv());
            foreach (BaseDesignerNode childNode in Children)
            {
                // Children that do not implement IWebFormGenerator add nothing. Output follows
                // Children order, so two generating children A and B give a DIV containing A's
                // markup followed by B's.
                if (childNode is IWebFormGenerator)
                    strbChildren.Append(((IWebFormGenerator) childNode).GetWebForm(webFormPart));
            }
            strbChildren.Append(WebControlClientUtils.CloseDiv());

            XmlDocument xmldocchildren = new XmlDocument();
            xmldocchildren.LoadXml(strbChildren.ToString());
            SELDAZOUtils.InsertNodes(@"//DIV[@id=""SELDAZOSection_DataGen""]", xmldocchildren, xmlDoc, false);

            // The wrapper DIV for the hidden items section is always inserted, even when it ends
            // up empty because no variable has contextual help.
            StringBuilder strbConfirmIfNecessary = new StringBuilder();
            XmlDocument xmldoc1 = new XmlDocument();
            strbConfirmIfNecessary.Append(WebControlClientUtils.OpenDiv());

            // Both Variable and SDTVariable nodes are selected where ContextualHelpValue is not
            // empty, and Any returns as soon as one match is found across the union of the two
            // sets.
            IEnumerable<BaseDesignerNode> variablesWithHelp = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IEnumerable<BaseDesignerNode> sdtVariablesWithHelp = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // Only one contextual help user control is added, however many variables have help,
            // and it is given the value of the ContextualHelpControlsList property.
            if (variablesWithHelp.Union(sdtVariablesWithHelp).Any())
                strbConfirmIfNecessary.Append(WebControlClientUtils.CreateUserControl("I_ContextualHelpUserContol", GetPropertyValue("ContextualHelpControlsList")));

            strbConfirmIfNecessary.Append(WebControlClientUtils.CloseDiv());
            xmldoc1.LoadXml(strbConfirmIfNecessary.ToString());
            SELDAZOUtils.InsertNodes(@"//DIV[@id=""SELDAZOSection_HiddenItemsContainer""]", xmldoc1, xmlDoc, false);

            // The result is the master page document after all of the insertions and removals
            // above, serialized with its root element.
            return xmlDoc.OuterXml;
        }
        #endregion
    }
}
