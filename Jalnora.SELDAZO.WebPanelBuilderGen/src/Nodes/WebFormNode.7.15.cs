/*
 * Produces the web form XML for this designer root by taking the stored layout document, then
 * filling or deleting its placeholder DIVs. It checks that a layout exists for the root's KB
 * object and is not outdated, and then edits that layout document in order. It swaps in or drops
 * the title and the error viewer, builds or drops the conditional-confirm dialog, and removes the
 * all-grid container. It then replaces the data placeholder with the markup of every child node
 * that generates web form content, and fills the hidden-items placeholder. The control, variable
 * and method names come from the keys declared on the class attributes, and the result is the
 * edited document's inner XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Genexus.Common.Helpers;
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
using WebPanelResources = Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The MethodDef, ControlDef and VariableDef attributes declare the keys that GetWebForm
    // resolves through GetMethodName, GetControlName and GetVariableName. Examples are
    // "ConfirmYes" and "ConfirmNo", "ConditionalConfirmDialog", and the variables
    // "ConfirmationSubId", "ConfirmMessage" and "ContextualHelpControlsList". Renaming a key here
    // without changing the matching lookup breaks that lookup.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("RefreshPage", MethodType_Enum.Reusable, MethodVisibilityType_Enum.OnlyWhenUsed, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Reusable, MethodVisibilityType_Enum.OnlyWhenUsed, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Reusable, MethodVisibilityType_Enum.OnlyWhenUsed, "'U_OpenPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.AlwaysIncluded, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.AlwaysIncluded, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Reusable, MethodVisibilityType_Enum.OnlyWhenUsed, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.AlwaysIncluded, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.AlwaysIncluded, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.OnlyWhenImplemented, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.OnlyWhenImplemented, "PopOver_UC.ClearComponent", true)]
    [MethodDef("Start", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.OnlyWhenImplemented, "Start", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.AlwaysIncluded, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.OnlyWhenImplemented, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.OnlyWhenImplemented, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("Refresh", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.OnlyWhenImplemented, "Refresh", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.FixedByGenexus, MethodVisibilityType_Enum.OnlyWhenImplemented, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.AlwaysIncluded, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.AlwaysIncluded, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.AlwaysIncluded, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.AlwaysIncluded, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.AlwaysIncluded, "PopOver_WC", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.AlwaysIncluded, "K2BT_ConfirmDialog", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Normal, ControlVisibilityType_Enum.AlwaysIncluded, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.AlwaysIncluded, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.AlwaysIncluded, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.OnlyWhenUsed, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.OnlyWhenUsed, "ServerDateVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.OnlyWhenUsed, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.OnlyWhenUsed, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.OnlyWhenUsed, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.OnlyWhenUsed, "WizardItemIndex", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.AlwaysIncluded, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.OnlyWhenUsed, "GridStateKey", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.OnlyWhenUsed, "SavedGridView", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.OnlyWhenUsed, "HttpRequest", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.OnlyWhenUsed, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.OnlyWhenUsed, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.OnlyWhenUsed, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.OnlyWhenUsed, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.OnlyWhenUsed, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.AlwaysIncluded, "InCollection", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.OnlyWhenUsed, "ConfirmMessage", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.AlwaysIncluded, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.AlwaysIncluded, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.OnlyWhenUsed, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.OnlyWhenUsed, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.AlwaysIncluded, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.OnlyWhenUsed, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.OnlyWhenUsed, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.OnlyWhenUsed, "ModalEventReturnValues", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.OnlyWhenUsed, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.AlwaysIncluded, "LineSeparatorControlsList", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.OnlyWhenUsed, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.OnlyWhenUsed, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.OnlyWhenUsed, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.OnlyWhenUsed, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.AlwaysIncluded, "ControlsList", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.AlwaysIncluded, "MultiRowCurrentIndex", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.OnlyWhenUsed, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.OnlyWhenUsed, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.OnlyWhenUsed, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.OnlyWhenUsed, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.OnlyWhenUsed, "PopOverSelectedUrl", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.OnlyWhenUsed, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.OnlyWhenUsed, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.OnlyWhenUsed, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.OnlyWhenUsed, "GridColumns", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.OnlyWhenUsed, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.OnlyWhenUsed, "WizardStepCompleted", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, IRulesGenerator, IVariablesDefinitionGenerator, IDynamicVariablesGenerator, IAbstractWebFormGenerator, IGetCommands, ISelectWebFormGenerator, ILanviRaPreview, IHTMLFormProcessor, IPopOverGenerator, IForm, INodeGetDefaultValue
    {
        // NoInlining stops the JIT from inlining this method, so it keeps its own frame in stack
        // traces. The method edits the XmlDocument object returned by layout.Document directly,
        // with no copy made here, and then serializes it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Two separate cases raise the same LayoutNotGenerated error: there is no layout
            // object at all, or the layout object holds no layout for Root.KBObject.
            if (LayoutObject == null)
            {
                throw new WebPanelDesignerException(WebPanelResources.LayoutNotGenerated);
            }
            var layout = LayoutObject.Layouts.Get(Root.KBObject);
            if (layout == null)
            {
                throw new WebPanelDesignerException(WebPanelResources.LayoutNotGenerated);
            }
            // An outdated layout is rejected instead of being patched, so the layout has to be
            // regenerated before this call can succeed.
            if (layout.IsOutdated)
            {
                throw new WebPanelDesignerException(WebPanelResources.LayoutOutdated);
            }
            // The cast throws InvalidCastException if the layout's document is not an XmlDocument.
            // All edits below are made on this same object.
            var doc = (XmlDocument)layout.Document;

            if (string.IsNullOrEmpty(Title))
            {
                // With no title, the DIV whose id ends in "Delete" is removed. With a title, a
                // different DIV, SELDAZOSection_TitleContainer, is replaced. The layout is
                // expected to nest or pair the two ids. The same pattern is used for the error
                // viewer below.
                VisibleXmlUtil.Remove(doc, "//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]");
            }
            else
            {
                XmlDocument docTitleContainer = new XmlDocument();
                // LoadXml needs the TextBlock output to be well-formed XML with a single root
                // element; otherwise an XmlException leaves this method.
                docTitleContainer.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
                VisibleXmlUtil.Replace(doc, "//DIV[@id=\"SELDAZOSection_TitleContainer\"]", docTitleContainer, evenThoseInvisible: true);
            }

            if (NeedErrorView)
            {
                XmlDocument docErrorViewer = new XmlDocument();
                // The error viewer is loaded as its own document before it replaces the
                // placeholder, so the same single-root, well-formed rule applies to its markup.
                docErrorViewer.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
                VisibleXmlUtil.Replace(doc, "//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", docErrorViewer, evenThoseInvisible: true);
            }
            else
            {
                VisibleXmlUtil.Remove(doc, "//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]");
            }

            // The dialog is built as one string. The outer table has a centered row and cell that
            // hold the hidden sub-id variable and three nested sections: dialog, inner, and
            // buttons. The inner section holds the read-only message, and the buttons section
            // holds the Yes and No buttons. The string is then parsed once, so every start call
            // needs its matching end.
            if (HasConditionalConfirm())
            {
                // Root is cast to FormDesignerPart to read the web panel designer settings. Those
                // settings supply the CSS class and style of the two confirm buttons.
                WebPanelDesignerSettings wpSettings = ((FormDesignerPart)Root).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.TableStart(GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
                sb.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // ConfirmationSubId is written with "visible" set to false and an empty class. It
                // is part of the form but not shown.
                var subIdProperties = new Dictionary<string, object>();
                subIdProperties.Add("visible", false);
                sb.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, subIdProperties));

                // "ReadOnly" is set to true so the message variable displays the confirmation text
                // without being editable.
                var messageProperties = new Dictionary<string, object>();
                messageProperties.Add("ReadOnly", true);
                sb.Append(WebForm.SectionStart("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                sb.Append(WebForm.SectionStart("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                sb.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, messageProperties));

                //Botones en el dialog de condconf
                sb.Append(WebForm.SectionStart("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button fires the event resolved from its MethodDef key. "ConfirmYes" and
                // "ConfirmNo" are declared with the event names 'ConfirmYes' and 'ConfirmNo'.
                sb.Append(WebForm.Button("I_ButtonConfirmYes", wpSettings.ConfirmYesButtonClass, wpSettings.ConfirmYesButtonStyle, GetMethodName("ConfirmYes")));
                sb.Append(WebForm.Button("I_ButtonConfirmNo", wpSettings.ConfirmNoButtonClass, wpSettings.ConfirmNoButtonStyle, GetMethodName("ConfirmNo")));
                // The three SectionEnd calls close, in reverse order, the sections opened for the
                // buttons, the inner dialog and the dialog. That gives three starts and three
                // ends; dropping one makes LoadXml fail below.
                sb.Append(WebForm.SectionEnd());
                sb.Append(WebForm.SectionEnd());
                sb.Append(WebForm.SectionEnd());
                sb.Append("</TD></TR>");
                sb.Append(WebForm.TableEnd());

                XmlDocument docConditionalConfirm = new XmlDocument();
                docConditionalConfirm.LoadXml(sb.ToString());
                // This replacement passes evenThoseInvisible: false, unlike the title and error
                // viewer replacements, which pass true.
                VisibleXmlUtil.Replace(doc, "//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", docConditionalConfirm, evenThoseInvisible: false);
            }
            else
            {
                // Unlike the title and error viewer, this removal targets the same id that the
                // replacement uses, not a separate id ending in "Delete".
                VisibleXmlUtil.Remove(doc, "//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]");
            }

            // A layout without the all-grid container is treated as invalid and aborts generation,
            // even though the container is removed right after.
            if (doc.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
            {
                throw new WebPanelDesignerException(WebPanelResources.AllGridContainerNotFound);
            }
            // After checking that the all-grid container exists, this step drops it entirely. The
            // rows generated below go into SELDAZOSection_DataGen instead.
            VisibleXmlUtil.Remove(doc, "//DIV[@id=\"SELDAZOSection_AllGridContainer\"]");

            // All child output is wrapped in one section so LoadXml always receives a single root
            // element. For example, three generating children give one section holding three
            // fragments, and no generating children give an empty section.
            StringBuilder sbRows = new StringBuilder();
            sbRows.Append(WebForm.SectionStart());
            // Children are visited in ChildNodes order, and that order becomes the order of the
            // rows in the form. A child that does not implement IWebFormGenerator adds nothing.
            foreach (BaseDesignerNode node in ChildNodes)
            {
                if (node is IWebFormGenerator)
                {
                    // Each child receives the same webFormPart and returns its own markup. That
                    // markup is appended as text, so a child returning malformed XML makes the
                    // LoadXml call below throw.
                    sbRows.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }
            sbRows.Append(WebForm.SectionEnd());
            XmlDocument docDataGen = new XmlDocument();
            docDataGen.LoadXml(sbRows.ToString());
            VisibleXmlUtil.Replace(doc, "//DIV[@id=\"SELDAZOSection_DataGen\"]", docDataGen, evenThoseInvisible: false);

            // The hidden section is always emitted, even when empty, so the hidden-items
            // placeholder is always replaced and never left in the layout.
            StringBuilder sbHidden = new StringBuilder();
            XmlDocument docHidden = new XmlDocument();
            sbHidden.Append(WebForm.SectionStart());
            // In XPath, comparing a missing attribute with != gives false. So only Variable and
            // SDTVariable elements that carry a non-empty ContextualHelpValue match, and elements
            // without the attribute are skipped.
            IEnumerable<BaseDesignerNode> contextualHelpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IEnumerable<BaseDesignerNode> contextualHelpSdtVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // Union removes duplicates, and Any stops at the first match. Whether one variable or
            // ten have a help value, the user control is added exactly once.
            if (contextualHelpVariables.Union(contextualHelpSdtVariables).Any())
            {
                // The single contextual help user control is bound to the
                // ContextualHelpControlsList variable. That variable is declared AlwaysIncluded,
                // so it exists whether or not the control is emitted.
                sbHidden.Append(WebForm.UserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
            }
            sbHidden.Append(WebForm.SectionEnd());
            docHidden.LoadXml(sbHidden.ToString());
            VisibleXmlUtil.Replace(doc, "//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", docHidden, evenThoseInvisible: false);

            // InnerXml serializes the whole edited layout document, including every replacement
            // and removal made above.
            return doc.InnerXml;
        }
    }
}
