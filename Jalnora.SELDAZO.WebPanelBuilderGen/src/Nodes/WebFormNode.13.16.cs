/*
 * Builds a web panel's form markup by loading the panel's HTML template as XML and editing it in
 * place. The title, error viewer and conditional-confirm areas are either filled with generated
 * fragments or removed. The grid container is cut out and kept in GridLayout. Child nodes that
 * generate web forms add their markup to the data section, and a contextual-help user control goes
 * into the hidden-items section when any variable has help text. The control, method and variable
 * names used in the markup are looked up through names declared in the class attributes.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, MethodDef and VariableDef entries below declare the names that GetWebForm
    // passes to GetControlName, GetMethodName and GetExternalValue, such as
    // TableConditionalConfirm, ConfirmYes and ConfirmMessage.
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Read, ControlVisibilityType_Enum.ThroughControlUpdateEvent, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Read, ControlVisibilityType_Enum.ThroughControlUpdateEvent, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Read, ControlVisibilityType_Enum.ThroughControlUpdateEvent, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Read, ControlVisibilityType_Enum.ThroughControlUpdateEvent, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Read, ControlVisibilityType_Enum.ThroughControlUpdateEvent, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Read, ControlVisibilityType_Enum.ThroughControlUpdateEvent, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Read, ControlVisibilityType_Enum.ThroughControlUpdateEvent, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyThisNode, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyThisNode, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'")]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Read, ControlVisibilityType_Enum.ThroughControlUpdateEvent, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Read, ControlVisibilityType_Enum.ThroughControlUpdateEvent, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyThisNode, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.WebLink, "Window")]
    [VariableDef("Message", VariableVisibilityType_Enum.WebLink, "Message")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ThroughControlUpdateEvent, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ThroughControlUpdateEvent, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.WebLink, "TrnContext")]
    [VariableDef("GridState", VariableVisibilityType_Enum.ThroughControlUpdateEvent, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WebLink, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WebLink, "TrnContextAtt")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.WebLink, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.WebLink, "HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WebLink, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ThroughControlUpdateEvent, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WebLink, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ThroughControlUpdateEvent, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ThroughControlUpdateEvent, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ThroughControlUpdateEvent, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WebLink, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ThroughControlUpdateEvent, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WebLink, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WebLink, "ServerDateVariable", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.WebLink, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.WebLink, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.WebLink, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WebLink, "GridColumnSelectedByDefault", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.WebLink, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "Refresh")]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WebLink, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "Start")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.WebLink, "AttributeName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.WebLink, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WebLink, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WebLink, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.WebLink, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WebLink, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.WebLink, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.WebLink, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WebLink, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.WebLink, "FoundColumn", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
        IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
        ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        // Throws WebPanelDesignerException if LayoutObject is null or does not resolve to a
        // WebPanel, if the template root is not GxMultiForm, or if the template has no
        // K2BSection_AllGridContainer div. As a side effect it sets GridLayout. Every fragment
        // parsed here must be well-formed XML with a single root, because each one goes through
        // XmlDocument.LoadXml.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webFormSource;
            StringBuilder innerDialog;

            KBObjectReference layoutObject = this.LayoutObject;
            if (layoutObject == null)
                throw new WebPanelDesignerException(WebPanelDesignerException.InvalidKBObject);

            // The object is resolved against the part's model. The `as` cast turns an object that
            // is not a WebPanel into null, which then raises the same InvalidKBObject error as a
            // missing reference.
            WebPanel panel = layoutObject.GetKBObject(webFormPart.Model) as WebPanel;
            if (panel == null)
                throw new WebPanelDesignerException(WebPanelDesignerException.InvalidKBObject);

            XmlDocument webFormTemplate = new XmlDocument();
            // LoadXml throws XmlException if the panel's template is not well-formed XML, before
            // any of the template checks below run.
            webFormTemplate.LoadXml(panel.GetHTMLTemplate());

            if (webFormTemplate.DocumentElement.Name != "GxMultiForm")
                throw new WebPanelDesignerException(WebPanelDesignerException.InvalidWebFormTemplate);

            // A null or empty Title removes the div whose id ends in Delete. A non-empty Title is
            // instead copied into the div with the id that has no Delete suffix, so the two
            // branches target different elements.
            if (string.IsNullOrEmpty(Title))
            {
                XmlUtil.RemoveNode(webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), webFormTemplate);
            }
            else
            {
                XmlDocument webFormTitle = new XmlDocument();
                // The helper returns markup as a string. It is parsed into its own document so
                // that it can be copied into the template as XML nodes.
                webFormTitle.LoadXml(Jalnora.Genexus.Common.Helpers.WebForm.TextBox("ED_TB_Title", "TextBlock_Title", Title));
                XmlUtil.CopyNodeInto(webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_TitleContainer\"]"), webFormTitle, webFormTemplate, true);
            }

            // The error viewer follows the same pattern as the title: fill the container div when
            // NeedErrorView is set, otherwise remove the div whose id carries the Delete suffix.
            if (this.NeedErrorView)
            {
                XmlDocument errorViewerDialogAppend = new XmlDocument();
                errorViewerDialogAppend.LoadXml(Jalnora.Genexus.Common.Helpers.WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
                XmlUtil.CopyNodeInto(webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), errorViewerDialogAppend, webFormTemplate, true);
            }
            else
            {
                XmlUtil.RemoveNode(webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), webFormTemplate);
            }

            if (this.HasConditionalConfirm())
            {
                // The settings supply the captions and CSS classes of the two confirm buttons. The
                // cast throws InvalidCastException if Part is not a FormDesignerPart.
                WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

                innerDialog = new StringBuilder();
                // The dialog is wrapped in one table so that the fragment has a single root for
                // the LoadXml call further down. Inside the table sit a row and a cell holding the
                // hidden sub-id variable, then three nested sections: dialog, inner, and buttons.
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                innerDialog.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                Dictionary<string, object> variableParameters = new Dictionary<string, object>();
                // ConfirmationSubId is emitted with visible set to false, so it travels with the
                // form without being shown.
                variableParameters.Add("visible", false);
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)GetExternalValue("ConfirmationSubId"), string.Empty, null, variableParameters));

                // A fresh dictionary is created so the visible=false entry does not carry over to
                // the message variable, which is only marked read-only.
                variableParameters = new Dictionary<string, object>();
                variableParameters.Add("ReadOnly", true);

                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)GetExternalValue("ConfirmMessage"), "Attribute_ConditionalConfirm", null, variableParameters));

                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // The Yes and No buttons fire the methods declared as ConfirmYes and ConfirmNo,
                // whose names GetMethodName resolves.
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesClass, GetMethodName("ConfirmYes")));
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoClass, GetMethodName("ConfirmNo")));
                // The three EndSection calls close the buttons, inner and dialog sections in
                // reverse order of opening. The cell, row and table are closed after them.
                // Changing this count breaks the XML nesting.
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());

                innerDialog.Append("</TD></TR>");
                innerDialog.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

                XmlDocument confirmDialogAppend = new XmlDocument();
                confirmDialogAppend.LoadXml(innerDialog.ToString());
                XmlUtil.CopyNodeInto(webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), confirmDialogAppend, webFormTemplate, false);
            }
            else
            {
                // Unlike the title and error viewer, the same K2BSection_ConditionalConfirm div is
                // filled in one branch and removed in the other.
                XmlUtil.RemoveNode(webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), webFormTemplate);
            }

            // The grid container is required. A template without it throws
            // WebformLayoutTemplateNotFound before any data markup is built.
            XmlNode allGridDiv = webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
            if (allGridDiv == null)
                throw new WebPanelDesignerException(WebPanelDesignerException.WebformLayoutTemplateNotFound);

            // The grid div's outer XML is saved to GridLayout before the div is removed. The grid
            // markup therefore stays out of the returned form but is still available through that
            // property.
            GridLayout = allGridDiv.OuterXml;
            XmlUtil.RemoveNode(webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]"), webFormTemplate);

            webFormSource = new StringBuilder();

            // The outer section gives the concatenated child markup a single root for LoadXml. If
            // no child generates a form, the section is empty and still parses.
            webFormSource.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection());

            // Children are visited in collection order, and their markup is appended in that
            // order. Only children that implement IWebFormGenerator contribute; all others are
            // skipped.
            foreach (BaseDesignerNode node in this)
            {
                if (node is IWebFormGenerator)
                    webFormSource.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
            }

            webFormSource.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());

            XmlDocument data = new XmlDocument();
            data.LoadXml(webFormSource.ToString());
            XmlUtil.CopyNodeInto(webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_DataGen\"]"), data, webFormTemplate, false);

            // The builder is reset so that the hidden-items fragment starts empty and does not
            // repeat the data markup already inserted.
            webFormSource = new StringBuilder();
            XmlDocument hiddenItems = new XmlDocument();

            webFormSource.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection());

            // In XPath, @ContextualHelpValue!="" is false when the attribute is absent. These
            // queries therefore match only Variable and SDTVariable nodes whose help value is
            // present and non-empty.
            IBaseCollection<BaseDesignerNode> helpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IBaseCollection<BaseDesignerNode> helpSDTVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // The two counts are summed, so one help-bearing Variable and zero SDTVariables give
            // 1, which is greater than 0 and adds the control. With no matches, the hidden-items
            // section stays empty.
            if (helpVariables.Count + helpSDTVariables.Count > 0)
                webFormSource.Append(Jalnora.Genexus.Common.Helpers.WebForm.UserControl("I_ContextualHelpUserContol", (string)GetExternalValue("ContextualHelpControlsList")));

            webFormSource.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndSection());

            // This fragment is always inserted, even when it holds only the empty wrapping
            // section.
            hiddenItems.LoadXml(webFormSource.ToString());
            XmlUtil.CopyNodeInto(webFormTemplate.SelectSingleNode("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), hiddenItems, webFormTemplate, false);

            // The returned string is the whole edited template. The title, error, confirm, data
            // and hidden-items areas reflect the choices above, and the grid container has been
            // removed.
            return webFormTemplate.OuterXml;
        }
    }
}
