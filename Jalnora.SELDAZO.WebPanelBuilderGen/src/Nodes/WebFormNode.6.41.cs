/*
 * Builds the web form markup for the root node of a designer object and returns it as an XML
 * string. GetWebForm resolves an XML template from LayoutObject. It then works through the
 * template's DIV sections in a fixed order: title, error viewer, conditional confirm dialog, grid
 * container, data area and hidden items. Each section is either filled or deleted. Every fragment
 * is built as markup text, parsed into its own XmlDocument, and then swapped into the template
 * with TemplateSection.Replace or dropped with TemplateSection.Remove. The data area is filled by
 * asking each child node that implements IWebFormGenerator for its own markup.
 */
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys that GetMethodName, GetControlName and GetVariableName receive below, such as
    // "ConfirmYes", "TableConditionalConfirm", "ConfirmationSubId", "ConfirmMessage" and
    // "ContextualHelpControlsList", all appear as the first argument of these declarations.
    [MethodDef("PopOverClearComponent", MethodType_Enum.Procedimiento, MethodVisibilityType_Enum.SolamenteEvento, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Procedimiento, MethodVisibilityType_Enum.MuestraBloqueUID, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Html, MethodVisibilityType_Enum.SinMenua, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Procedimiento, MethodVisibilityType_Enum.SolamenteEvento, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Tag, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel"
        , typeof(LanviRa.Resources.Icons), InternalNameVisible = false
    , CaptionProperties = "Title")]
    [MethodDef("ConfirmYes", MethodType_Enum.Procedimiento, MethodVisibilityType_Enum.MuestraBloqueUID, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Html, MethodVisibilityType_Enum.SinMenua, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Html, MethodVisibilityType_Enum.SinMenua, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Procedimiento, MethodVisibilityType_Enum.MuestraBloqueUID, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Procedimiento, MethodVisibilityType_Enum.SolamenteEvento, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Html, MethodVisibilityType_Enum.SinMenua, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Procedimiento, MethodVisibilityType_Enum.SolamenteEvento, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns the finished form as the OuterXml of the edited template document. It throws
        // WebPanelDesignerException if the layout object is missing, if the template cannot be
        // resolved or has errors, or if the template lacks the grid container section. webFormPart
        // is not read here and is only passed on to the child generators.
        public string GetWebForm(WebFormPart webFormPart)
        {
            // The same exception message is used for this check and for the null-template check
            // below, so a caller cannot tell the two failures apart from the message.
            if (this.LayoutObject == null)
            {
                throw new WebPanelDesignerException(WebFormDesignerMessages.WEBFORM_NODE_SHOULD_DERIVE_FROM_ROOT_NODE_WEBPANEL_EXCEPTION);
            }
            // The template is resolved against the KBObject of this node's part. All three checks
            // run before any section is touched.
            var template = this.LayoutObject.WebFormTemplate.Resolve(this.Part.KBObject);
            if (template == null)
            {
                throw new WebPanelDesignerException(WebFormDesignerMessages.WEBFORM_NODE_SHOULD_DERIVE_FROM_ROOT_NODE_WEBPANEL_EXCEPTION);
            }
            if (template.HasErrors)
            {
                throw new WebPanelDesignerException(WebFormDesignerMessages.XSL_GENERATION_STARTUP_EXCEPTION);
            }
            // All Find, Replace and Remove calls below target this document, and the string
            // returned at the end is built from it.
            XmlDocument WForm = template.Document;

            // With a non-empty title the title container is replaced by a text block. With a null
            // or empty title, the removal targets the id that ends in "Delete", not the container
            // id used in the replace branch.
            if (!(string.IsNullOrEmpty(this.Title)))
            {
                XmlDocument titleAux = new XmlDocument();
                // LoadXml throws XmlException unless the generated fragment is well-formed XML
                // with a single root element.
                titleAux.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
                TemplateSection.Replace(TemplateSection.Find("//DIV[@id=\"K2BSection_TitleContainer\"]"), titleAux, WForm, true);
            }
            else
            {
                TemplateSection.Remove(TemplateSection.Find("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), WForm);
            }

            // Same fill-or-remove pattern as the title: an error viewer replaces its container, or
            // else the DIV whose id ends in "Delete" is removed.
            if (NeedErrorView)
            {
                XmlDocument errorViewerAux = new XmlDocument();
                errorViewerAux.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
                TemplateSection.Replace(TemplateSection.Find("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), errorViewerAux, WForm, true);
            }
            else
            {
                TemplateSection.Remove(TemplateSection.Find("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), WForm);
            }

            // The dialog markup nests as table, row and cell, then a hidden ConfirmationSubId
            // variable, then a Dialog section holding an Inner section. The Inner section holds
            // the read-only ConfirmMessage and a buttons section with Yes and No buttons.
            if (HasConditionalConfirm())
            {
                // The cast throws InvalidCastException if Part is not a FormDesignerPart. Both
                // buttons take their caption and CSS class from these settings.
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder templateBuilder = new StringBuilder();
                templateBuilder.Append(WebForm.BeginTable(this.GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                templateBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // Passing visible set to false keeps ConfirmationSubId in the form while hiding
                // it.
                Dictionary<string, object> hiddenParms = new Dictionary<string, object>();
                hiddenParms.Add("visible", false);
                templateBuilder.Append(WebForm.Variable(this.GetVariableName("ConfirmationSubId"), string.Empty, null, hiddenParms));

                // ReadOnly set to true makes the message display-only inside the dialog.
                Dictionary<string, object> readOnlyParms = new Dictionary<string, object>();
                readOnlyParms.Add("ReadOnly", true);
                templateBuilder.Append(WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                templateBuilder.Append(WebForm.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                templateBuilder.Append(WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, readOnlyParms));
                templateBuilder.Append(WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button is wired to the generated name of the ConfirmYes or ConfirmNo
                // method, so clicking it raises that event.
                templateBuilder.Append(WebForm.Button("I_ButtonConfirmYes", settings.ConfirmYesButtonCaption, settings.ConfirmYesButtonClass, this.GetMethodName("ConfirmYes")));
                templateBuilder.Append(WebForm.Button("I_ButtonConfirmNo", settings.ConfirmNoButtonCaption, settings.ConfirmNoButtonClass, this.GetMethodName("ConfirmNo")));
                // The three EndSection calls close the buttons, inner and dialog sections in that
                // order. Changing the nesting without matching closes makes LoadXml below fail.
                templateBuilder.Append(WebForm.EndSection());
                templateBuilder.Append(WebForm.EndSection());
                templateBuilder.Append(WebForm.EndSection());
                templateBuilder.Append("</TD></TR>");
                templateBuilder.Append(WebForm.EndTable());

                XmlDocument conditionalConfirmAux = new XmlDocument();
                conditionalConfirmAux.LoadXml(templateBuilder.ToString());
                TemplateSection.Replace(TemplateSection.Find("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), conditionalConfirmAux, WForm, false);
            }
            else
            {
                // Unlike the title and error viewer, this branch removes the same DIV id that the
                // other branch replaces.
                TemplateSection.Remove(TemplateSection.Find("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), WForm);
            }

            // The grid container is required: its absence is the only template-shape problem this
            // method reports with its own exception.
            if (WForm.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
            {
                throw new WebPanelDesignerException(WebFormDesignerMessages.ALL_GRID_CONTAINER_NOT_FOUND_EXCEPTION);
            }
            // After the existence check, the grid container is always removed, whatever the node
            // contains.
            TemplateSection.Remove(TemplateSection.Find("//DIV[@id=\"K2BSection_AllGridContainer\"]"), WForm);

            // Wrapping the child outputs in one section gives the parsed fragment a single root
            // element, as LoadXml requires.
            StringBuilder insideNodes = new StringBuilder();
            insideNodes.Append(WebForm.BeginSection());
            // Children are visited in collection order and each one's markup is appended in that
            // order. Nodes that do not implement IWebFormGenerator add nothing. If no child does,
            // the data area gets an empty section.
            foreach (BaseDesignerNode node in this.BaseDesignerNodes)
            {
                if (node is IWebFormGenerator)
                {
                    insideNodes.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }
            insideNodes.Append(WebForm.EndSection());
            XmlDocument tmpInsideNodes = new XmlDocument();
            tmpInsideNodes.LoadXml(insideNodes.ToString());
            TemplateSection.Replace(TemplateSection.Find("//DIV[@id=\"K2BSection_DataGen\"]"), tmpInsideNodes, WForm, false);

            // The hidden items section is always built and inserted, even when it ends up empty.
            StringBuilder hiddenNodes = new StringBuilder();
            XmlDocument tmpHiddenNodes = new XmlDocument();
            hiddenNodes.Append(WebForm.BeginSection());
            // In XPath, an != comparison against a missing attribute is false, so these queries
            // match only Variable and SDTVariable elements whose ContextualHelpValue attribute is
            // present and non-empty.
            IBaseCollection<BaseDesignerNode> helpVariables = this.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IBaseCollection<BaseDesignerNode> helpSdtVariables = this.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // Only one contextual help user control is added, however many variables match. For
            // example, one matching Variable and two matching SDTVariables give 3, which is
            // greater than 0, and still produce a single control bound to
            // ContextualHelpControlsList.
            if (helpVariables.Count + helpSdtVariables.Count > 0)
            {
                hiddenNodes.Append(WebForm.UserControl("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));
            }
            hiddenNodes.Append(WebForm.EndSection());
            tmpHiddenNodes.LoadXml(hiddenNodes.ToString());
            TemplateSection.Replace(TemplateSection.Find("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), tmpHiddenNodes, WForm, false);

            // The returned string holds the whole template with every section above already filled
            // or removed.
            return WForm.OuterXml;
        }
    }
}
