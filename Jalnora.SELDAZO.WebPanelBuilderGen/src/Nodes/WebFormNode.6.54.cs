/*
 * Builds the web form markup for a web panel designer root node. It loads the layout object's web
 * panel form as an XML template and edits it in place, one section div at a time, found by its id.
 * The title, error viewer, conditional confirm and hidden-items sections are either filled with
 * generated fragments or emptied, depending on the node's settings. The grid container is copied
 * into GridLayout and then emptied, and the output of each child generator is placed in the data
 * section. The class attributes register the controls, methods and variables that this generated
 * code refers to.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.VariableDefaultsValues.HelperStructures;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Preview;
using Jalnora.SELDAZO.WebPanelBuilderGen.Genexus;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using SELDAZO.Packages.Editors.Exception;
using SELDAZO.Packages.Editors.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute registers one control, method or variable with its kind, its visibility and
    // the name used in generated code; names such as K2BFilterValuesSDT_{InternalName} carry a
    // placeholder in braces.
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebHTML, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebHTML, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.WebHTML, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.WebHTML, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebHTML, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebHTML, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebHTML, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.System, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.System, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.GamCoreUserOverridable, MethodVisibilityType_Enum.VisibleAndInherited, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.GamCoreUserOverridable, MethodVisibilityType_Enum.VisibleAndInherited, "'U_RefreshPage'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.WebHTML, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebHTML, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.System, MethodVisibilityType_Enum.Visible, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.GamCoreUserOverridable, MethodVisibilityType_Enum.VisibleAndInherited, "'U_WizardConfirm'", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.NoGenerationWindow, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.NoGenerationWindow, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Output, "MultiRowCurrentIndex", true)]
    //Used for user-control iterativity
    [VariableDef("InCollection", VariableVisibilityType_Enum.Output, "InCollection", true)]
    //GExpert Transaction Context
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NoGenerationWindow, "TrnContext", false)]
    //Used for session controls state, (common to version 1.0)
    [VariableDef("GridState", VariableVisibilityType_Enum.Output, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NoGenerationWindow, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NoGenerationWindow, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NoGenerationWindow, "GridStateKey", true)]
    //Web Communication
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NoGenerationWindow, "HttpRequest", false)]
    //Activity management
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NoGenerationWindow, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Output, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NoGenerationWindow, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Output, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Output, "ActivityList", true)]
    //Line separator and Context-help
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Output, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NoGenerationWindow, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Output, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NoGenerationWindow, "ControlsListItem", true)]
    //Server Date variable
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NoGenerationWindow, "ServerDateVariable", true)]

    // Gridlayout common
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NoGenerationWindow, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.NoGenerationWindow, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NoGenerationWindow, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NoGenerationWindow, "GridColumnSelectedByDefault", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NoGenerationWindow, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.GamCoreUserOverridable, MethodVisibilityType_Enum.VisibleAndInherited, "'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NoGenerationWindow, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "Start", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NoGenerationWindow, "AttributeName", true)]

    // Processes wizard user control, common event code
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NoGenerationWindow, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NoGenerationWindow, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NoGenerationWindow, "ServerNowVariable", true)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.NoGenerationWindow, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NoGenerationWindow, "WizardItemInCollection", true)]

    // GridTable control
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NoGenerationWindow, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NoGenerationWindow, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NoGenerationWindow, "WizardItemIndex", true)]

    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NoGenerationWindow, "FoundColumn", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        // The order of steps matters: the grid container has to be read before it is emptied, and
        // each fragment must be well-formed XML with a single root before it is inserted.
        public string GetWebForm(WebFormPart webFormPart)
        {
            // panelObj is assigned inside the else-if condition, so it is only set when
            // LayoutObject exists.
            WebPanel panelObj = null;
            // A missing layout object and a layout object that doesn't resolve to a WebPanel in
            // this model both throw the same exception message.
            if (this.LayoutObject == null)
            {
                throw new WebPanelDesignerException(Resources.ExceptionLayoutObjectIsEmpty);
            }
            else if ((panelObj = this.LayoutObject.GetObject(webFormPart.Model) as WebPanel) == null)
            {
                throw new WebPanelDesignerException(Resources.ExceptionLayoutObjectIsEmpty);
            }

            XmlDocument document = new XmlDocument();
            // The panel's editable form content is the template; if it is not well-formed XML,
            // LoadXml throws an XmlException.
            document.LoadXml(panelObj.WebForm.EditableContent);

            // Multi-form layouts are rejected, because only the single-form section structure
            // below is handled.
            if (document.DocumentElement.Name == "GxMultiForm")
            {
                throw new WebPanelDesignerException(Resources.ExceptionMultiFormNotSupported);
            }

            // A null or empty Title clears the title delete container instead of adding a title
            // text block.
            if (string.IsNullOrEmpty(this.Title))
            {
                // RemoveAll strips the div's children and attributes, but the element itself stays
                // in the document.
                document.SelectSingleNode("//DIV[@id=\"K2BSection_TitleContainerDelete\"]").RemoveAll();
            }
            else
            {
                XmlDocument titleDocument = new XmlDocument();
                // The title resource takes Title as its argument, and the result is parsed into
                // its own document so it can be inserted.
                titleDocument.LoadXml(WebPanelGenHelper.GetResource("ED_TB_Title", "TextBlock_Title", this.Title));
                // The title and error viewer insertions pass true as the last argument, while the
                // confirm, data and hidden-items insertions pass false.
                InsertAllToNode(document, "//DIV[@id=\"K2BSection_TitleContainer\"]", titleDocument, true);
            }

            // When an error viewer is needed, its resource fills the viewer container; otherwise
            // the viewer delete container is cleared.
            if (NeedErrorView)
            {
                XmlDocument errorViewerDocument = new XmlDocument();
                errorViewerDocument.LoadXml(WebPanelGenHelper.GetResource("ErrorViewer", "ErrorViewer"));
                InsertAllToNode(document, "//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerDocument, true);
            }
            else
            {
                document.SelectSingleNode("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]").RemoveAll();
            }

            // The conditional confirm section is built only when HasConditionalConfirm reports a
            // need for it; otherwise the section div is emptied.
            if (HasConditionalConfirm())
            {
                // The designer settings supply the CSS class and style of the Yes and No
                // confirmation buttons.
                WebPanelDesignerSettings settingProperties = ((FormDesignerPart)this.Part).
                    GetSettingsProperties<WebPanelDesignerSettings>();

                //generate confirm controls
                StringBuilder confirmControls = new StringBuilder();

                // Table control
                confirmControls.Append(WebPanelGenHelper.BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                // A single centered cell holds the whole confirm dialog.
                confirmControls.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // ConfirmationSubId is emitted with visible set to false, so it is part of the
                // form but not shown.
                Dictionary<string, object> hiddenVariableAttributes = new Dictionary<string, object>();
                hiddenVariableAttributes.Add("visible", false);
                confirmControls.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, hiddenVariableAttributes));

                // ConfirmMessage is rendered read-only, because it only displays the confirmation
                // text.
                Dictionary<string,object> userVariableAttributes = new Dictionary<string, object>() { { "ReadOnly", true } };

                // The dialog section, the inner section and the buttons section are opened in this
                // order, each one nested in the one before it.
                confirmControls.Append(WebPanelGenHelper.GetResource("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                confirmControls.Append(WebPanelGenHelper.GetResource(GetControlName("Section_CondConf_DialogInner"), "Section_CondConf_DialogInner"));
                confirmControls.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, userVariableAttributes));
                confirmControls.Append(WebPanelGenHelper.GetResource("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

                // Each button gets its resource id, its configured class and style, and the
                // generated name of its confirm event.
                confirmControls.Append(GenerateConfirmationButton("I_ButtonConfirmYes", settingProperties.I_ButtonConfirmYesClass,
                                     settingProperties.I_ButtonConfirmYesStyle, GetEventName("ConfirmYes")));

                confirmControls.Append(GenerateConfirmationButton("I_ButtonConfirmNo", settingProperties.I_ButtonConfirmNoClass,
                                                         settingProperties.I_ButtonConfirmNoStyle, GetEventName("ConfirmNo")));

                confirmControls.Append(WebPanelGenHelper.EndDiv());
                confirmControls.Append(WebPanelGenHelper.EndDiv());
                confirmControls.Append(WebPanelGenHelper.EndDiv());
                // The cell, the row and the table are then closed in the reverse order of opening.
                confirmControls.Append("</TD></TR>");
                confirmControls.Append(WebPanelGenHelper.EndTable());

                XmlDocument confirmDocument = new XmlDocument();
                confirmDocument.LoadXml(confirmControls.ToString());
                // The table element becomes the root of the confirm fragment that is placed into
                // the conditional confirm div.
                InsertAllToNode(document, "//DIV[@id=\"K2BSection_ConditionalConfirm\"]", confirmDocument, false);
            }
            else
            {
                document.SelectSingleNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]").RemoveAll();
            }

            // Of all the sections, only the grid container is checked for absence, and it has its
            // own exception message.
            XmlNode gridContainer = document.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
            if (gridContainer == null)
            {
                throw new WebPanelDesignerException(Resources.ExceptionGridContainerNotFound);
            }

            // The full outer XML is stored before the div is cleared below; capturing it
            // afterwards would give only an empty element.
            this.GridLayout = gridContainer.OuterXml;
            // The div is looked up again and emptied, so the grid markup no longer appears in the
            // form.
            document.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]").RemoveAll();

            StringBuilder xml = new StringBuilder();
            // The wrapping div gives the child output a single root, which LoadXml needs even when
            // no child contributes anything.
            xml.Append(WebPanelGenHelper.BeginDiv());

            // Children are visited in Items order, and only those that implement IWebFormGenerator
            // add markup.
            foreach (BaseDesignerNode item in this.Items)
            {
                if (item is IWebFormGenerator)
                {
                    // Each child builds its own fragment for the same webFormPart, and the
                    // fragments are joined in order.
                    xml.Append(((IWebFormGenerator)item).GetWebForm(webFormPart));
                }
            }

            xml.Append(WebPanelGenHelper.EndDiv());

            XmlDocument dataDocument = new XmlDocument();
            dataDocument.LoadXml(xml.ToString());
            // With no contributing children, the data section receives just an empty div.
            InsertAllToNode(document, "//DIV[@id=\"K2BSection_DataGen\"]", dataDocument, false);

            StringBuilder allHiddenItems = new StringBuilder();
            XmlDocument subDocument = new XmlDocument();
            // The hidden items are also wrapped in one div, so the fragment has a single root.
            allHiddenItems.Append(WebPanelGenHelper.BeginDiv());

            // Plain variables and SDT variables are counted separately, and only those whose
            // ContextualHelpValue is non-empty are counted.
            IBaseCollection<BaseDesignerNode> variablesWithHelp = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IBaseCollection<BaseDesignerNode> sdtVariablesWithHelp = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // For example, with 2 helped variables and 1 helped SDT variable the sum is 3, and one
            // shared contextual help user control is added; with no helped variables, none is
            // added.
            if (variablesWithHelp.Count + sdtVariablesWithHelp.Count > 0)
            {
                // The user control is bound to the ContextualHelpControlsList variable declared on
                // the class.
                allHiddenItems.Append(WebPanelGenHelper.UserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
            }

            allHiddenItems.Append(WebPanelGenHelper.EndDiv());
            // Setting InnerXml parses the fragment just as LoadXml does for the other sections.
            subDocument.InnerXml = allHiddenItems.ToString();
            InsertAllToNode(document, "//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", subDocument, false);

            // The edited template is returned as a single XML string.
            return document.OuterXml;
        }
    }
}
