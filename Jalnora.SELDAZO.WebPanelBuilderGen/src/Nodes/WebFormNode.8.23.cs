/*
 * Builds the web form markup for a designer root node. It finds the layout whose form matches this
 * part and takes that layout's XML document. It then fills or removes named DIV sections in that
 * document: the title, the error viewer, the conditional confirm dialog, the generated child
 * controls and the hidden items. Each fragment is built as a string, parsed with
 * XmlDocument.LoadXml and swapped in through ReplaceSection, or its section is dropped through
 * RemoveSection. The class attributes declare the keys that GetControlName, GetVariableName and
 * GetMethodName are called with below, such as "TableConditionalConfirm", "ConfirmMessage" and
 * "ConfirmYes".
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The key "TableConditionalConfirm" declared in this attribute list is the one GetWebForm
    // passes to GetControlName when it opens the confirm table.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "TableConditionalConfirm", true)]


    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysPrivate, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.OnlyForCalls, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysPrivate, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysPrivate, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.OnlyForCalls, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PublicMethod, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PublicMethod, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.OnlyForCalls, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysPrivate, "'U_WizardConfirm'", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "PopOver_UC", true)]


    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.HiddenControl, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.PublicProperty, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.PublicProperty, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.PublicProperty, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PrivateVariable, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PrivateVariable, "InCollection", true)]

    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicProperty, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicProperty, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicProperty, "ServerNowVariable", true)]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicProperty, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicProperty, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PrivateVariable, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PrivateVariable, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PrivateVariable, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicProperty, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicProperty, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PrivateVariable, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicProperty, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicProperty, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PrivateVariable, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PrivateVariable, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicProperty, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PublicProperty, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicProperty, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicProperty, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.PublicProperty, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PublicProperty, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicProperty, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PublicProperty, "GridColumn", true)]


    [MethodDef("Start", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PublicMethod, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.PublicMethod, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicProperty, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PublicProperty, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PublicProperty, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicProperty, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicProperty, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.PublicProperty, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicProperty, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicProperty, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicProperty, "WizardItemInCollection", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PublicProperty, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PublicProperty, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PublicProperty, "PopOverSelectedUrl", true)]

    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region WebForm generator

        // NoInlining stops the JIT from inlining this method, so it always runs in its own stack
        // frame.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // xDoc holds the layout document that every step edits and whose InnerXml is returned.
            XmlDocument xDoc;
            // sbUserControls is reused for three separate fragments: the confirm table, the child
            // controls and the hidden items. Each use starts from a new StringBuilder.
            StringBuilder sbUserControls;

            // Without a layout object there is nothing to fill, so generation stops with the
            // generic error resource.
            if (this.LayoutObject == null)
                throw new WebPanelDesignerException(Resources.UNRECOGNIZED_ERROR);

            // Picks the raw layout whose Form equals this part's Name; a null result means no
            // layout matched, and the next check turns that into an error.
            object layout = Jalnora.SELDAZO.Common.Helpers.EnumeratorHelper.SingleOrDefault(this.LayoutObject.RawLayouts, l => l.Form == this.Part.Name);
            if (layout == null)
                throw new WebPanelDesignerException(Resources.UNRECOGNIZED_ERROR);

            // Type is read through dynamic, so a layout object without that member fails at run
            // time. Native layouts are rejected with DYNAMIC_FORM_IN_URL before their XmlDocument
            // is read.
            if (((Layout_Enum)((dynamic)layout).Type) == Layout_Enum.Native)
                throw new WebPanelDesignerException(Resources.DYNAMIC_FORM_IN_URL);

            // All later section replacements and removals are applied to this document, and the
            // method returns its InnerXml.
            xDoc = (XmlDocument)((dynamic)layout).XmlDocument;

            // A null or empty Title takes the else branch. That branch removes the DIV with id
            // K2BSection_TitleContainerDelete, not the K2BSection_TitleContainer id that the
            // replace branch targets.
            if (Title != null && !Title.Equals(""))
            {
                XmlDocument xmlDocTitle = new XmlDocument();
                // TextBlock returns markup as a string; LoadXml throws an XmlException if that
                // string is not well-formed XML.
                xmlDocTitle.LoadXml(TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));

                ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_TitleContainer\"]"), xmlDocTitle, xDoc, true);
            }
            else
            {
                RemoveSection(SectionPath("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), xDoc);
            }

            // The error viewer follows the same pattern as the title: replace one container id
            // when needed, otherwise remove the container id that ends in Delete.
            if (NeedErrorView)
            {
                XmlDocument xmlDocErrorViewer = new XmlDocument();
                xmlDocErrorViewer.LoadXml(ErrorViewerControl("ErrorViewer", "ErrorViewer"));
                ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), xmlDocErrorViewer, xDoc, true);
            }
            else
            {
                RemoveSection(SectionPath("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), xDoc);
            }

            // Both branches target the same K2BSection_ConditionalConfirm id. The branch decides
            // only whether the dialog markup replaces that section or the section is removed.
            if (HasConditionalConfirm())
            {
                // The cast requires Part to be a FormDesignerPart, or an InvalidCastException is
                // thrown. The settings supply the captions and CSS classes of both confirm
                // buttons.
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
                sbUserControls = new StringBuilder();
                // The markup nests as table, row, cell, then three sections: dialog, inner dialog
                // and buttons. Every Begin call needs its matching End so the fragment parses as
                // one rooted XML element.
                sbUserControls.Append(BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                sbUserControls.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // The dictionary passes a visible=false property, so the ConfirmationSubId
                // variable is written into the form but hidden.
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("visible", false);
                sbUserControls.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)GetVariableName("ConfirmationSubId"), string.Empty, null, dic));

                // A fresh dictionary is created so the visible=false entry does not reach the
                // message variable, which gets only ReadOnly=true.
                dic = new Dictionary<string, object>();
                dic.Add("ReadOnly", true);
                sbUserControls.Append(BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                sbUserControls.Append(BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                sbUserControls.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, dic));

                sbUserControls.Append(BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // The button events come from GetMethodName with the keys ConfirmYes and
                // ConfirmNo, matching the MethodDef attributes of the same names.
                sbUserControls.Append(Button("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesClass, GetMethodName("ConfirmYes")));
                sbUserControls.Append(Button("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoClass, GetMethodName("ConfirmNo")));
                // These three EndSection calls close the buttons, inner and dialog sections, in
                // reverse order of opening.
                sbUserControls.Append(EndSection());
                sbUserControls.Append(EndSection());
                sbUserControls.Append(EndSection());

                // The cell and row are closed before EndTable so the tags nest correctly for
                // LoadXml.
                sbUserControls.Append("</TD></TR>");
                sbUserControls.Append(EndTable());

                XmlDocument xmlDocConditionalConfirmSection = new XmlDocument();
                xmlDocConditionalConfirmSection.LoadXml(sbUserControls.ToString());
                // The last argument here is false, while the title and error viewer replacements
                // pass true.
                ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), xmlDocConditionalConfirmSection, xDoc, false);
            }
            else
                RemoveSection(SectionPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), xDoc);

            // Every layout must contain the grid container DIV, or generation fails with
            // GRID_CONTAINER_NOT_FOUND. The section is then removed on the next line, so it acts
            // only as a required marker.
            if (xDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
                throw new WebPanelDesignerException(Resources.GRID_CONTAINER_NOT_FOUND);

            RemoveSection(SectionPath("//DIV[@id=\"K2BSection_AllGridContainer\"]"), xDoc);

            // This container is closed by the EndSection after the loop, so BeginContainer and
            // EndSection must stay paired.
            sbUserControls = new StringBuilder();
            sbUserControls.Append(BeginContainer());

            // Children are visited in order, and each one that implements IWebFormGenerator
            // appends its own markup. Other children add nothing, and with no generating children
            // the container stays empty.
            foreach (BaseDesignerNode node in Children)
            {
                if (node is IWebFormGenerator)
                    sbUserControls.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
            }
            sbUserControls.Append(EndSection());

            XmlDocument xmlDocUserControls = new XmlDocument();
            xmlDocUserControls.LoadXml(sbUserControls.ToString());

            // The collected child markup replaces the K2BSection_DataGen section.
            ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_DataGen\"]"), xmlDocUserControls, xDoc, false);

            sbUserControls = new StringBuilder();
            XmlDocument xmlDocHidden = new XmlDocument();
            sbUserControls.Append(BeginContainer());

            // Under XPath rules, elements that lack a ContextualHelpValue attribute do not match
            // !="", so only elements with a non-empty value are counted. For example, two such
            // Variable elements and zero SDTVariable elements give 2 + 0 = 2, which is above 0, so
            // the help panel is added.
            if (SelectElements("//Variable[@ContextualHelpValue!=\"\"]").Count() + SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]").Count() > 0)
                sbUserControls.Append(Jalnora.Genexus.Common.Helpers.WebForm.DefaultSeparationPanel("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));

            // The container is closed even when no panel was added, so the hidden items section is
            // always replaced, possibly with an empty container.
            sbUserControls.Append(EndSection());
            xmlDocHidden.LoadXml(sbUserControls.ToString());

            ReplaceSection(SectionPath("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), xmlDocHidden, xDoc, false);

            // Returns the serialized markup of the whole edited layout, not only the generated
            // fragments.
            return xDoc.InnerXml;
        }

        #endregion
	}
}
