/*
 * Builds a web panel's form markup by taking the layout's XML document and filling or pruning its
 * placeholder DIVs, identified by id. The sections are the title, the error viewer, the
 * conditional-confirm dialog, the data section and the hidden items. Each section is either built
 * as an XML fragment and copied into its placeholder with Util.CloneAndAppend, or its placeholder
 * is deleted with Util.RemoveElement. The data section is the concatenated output of every child
 * node that implements IWebFormGenerator, each called in child order with the same WebFormPart.
 * The edited layout document is serialized back to a string as the result.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utility;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utility;

using LanviRa.Resources;

using WebForm = Artech.Genexus.Common.Helpers.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare the named controls, methods and variables that belong to this node,
    // each with a kind, a visibility and a generated name. GetWebForm passes the first argument of
    // several of them to GetControlName and GetVariableName, for example
    // "TableConditionalConfirm", "ConfirmationSubId" and "ConfirmMessage", and it refers to the
    // "ConfirmYes" and "ConfirmNo" events when binding the dialog buttons.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Predefined, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Predefined, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false,
        CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Predefined, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Predefined, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
        IMethodsGenerator, IWebFormGenerator, IRulesGenerator, ISelectWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region WebForm Implementations
        // NoInlining stops the JIT from inlining this method into its callers, so it always runs
        // as its own call frame.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Each document and builder stays null unless the branch that needs it runs, so a form
            // without a title or a confirm dialog never allocates those pieces.
            XmlDocument layoutDocument = null, dataGenDocument = null, hiddenItemsDocument = null, titleDocument = null, errViewerDoc = null, conditionalConfirmDoc = null;
            StringBuilder innerSectionsContent = null, conditionalConfirmContent = null;
            WebPanelDesignerSettings settings = null;
            Dictionary<string, object> parameters = null;

            // Three guards run before any markup is built: the layout object must exist, its
            // layout must resolve for the root's KB object, and that layout must not be empty. A
            // failure throws WebPanelDesignerException, so a partial form is never returned.
            if (LayoutObject == null)
            {
                throw new WebPanelDesignerException(Messages.LayoutObjectNotFound);
            }
            var layout = LayoutObject.Layout.GetLayout(base.Root.KBObject);
            if (layout == null)
            {
                throw new WebPanelDesignerException(Messages.LayoutObjectNotFound);
            }
            if (layout.IsEmpty)
            {
                throw new WebPanelDesignerException(Messages.LayoutIsEmpty);
            }
            // The cast throws InvalidCastException if GetDocument yields another type. Every later
            // step edits this one document in place, and its text is the method's result.
            layoutDocument = (XmlDocument)layout.GetDocument();

            // With a non-empty Title, a text block holding the title is cloned into
            // K2BSection_TitleContainer. Otherwise the element with id
            // K2BSection_TitleContainerDelete is removed instead, so the layout is expected to
            // wrap the title area in a DIV with that id.
            if (!string.IsNullOrEmpty(Title))
            {
                titleDocument = new XmlDocument();
                titleDocument.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
                Util.CloneAndAppend("//DIV[@id=\"K2BSection_TitleContainer\"]", titleDocument, layoutDocument, true);
            }
            else
            {
                Util.RemoveElement("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", layoutDocument);
            }

            // The error viewer follows the same pattern: it is inserted into
            // K2BSection_ErrorViewerContainer when NeedErrorView is true, and otherwise the
            // element with id K2BSection_ErrorViewerContainerDelete is removed.
            if (NeedErrorView)
            {
                errViewerDoc = new XmlDocument();
                errViewerDoc.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
                Util.CloneAndAppend("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errViewerDoc, layoutDocument, true);
            }
            else
            {
                Util.RemoveElement("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", layoutDocument);
            }

            // The confirm dialog is built as one table containing a single centered cell. The
            // settings are read only in this branch, and the cast of Root to FormDesignerPart
            // throws if the root is another part type.
            if (HasConditionalConfirm())
            {
                settings = ((FormDesignerPart)base.Root).GetSettingsProperties<WebPanelDesignerSettings>();

                conditionalConfirmContent = new StringBuilder();
                conditionalConfirmContent.Append(WebForm.Begin_Table(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                conditionalConfirmContent.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // A fresh dictionary is created for each call, so the "visible" flag given to the
                // hidden ConfirmationSubId variable does not carry over to the read-only
                // ConfirmMessage variable.
                parameters = new Dictionary<string, object>();
                parameters.Add("visible", false);
                conditionalConfirmContent.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, parameters));

                parameters = new Dictionary<string, object>();
                parameters.Add("ReadOnly", true);
                // The DIVs nest as dialog, then inner, then buttons, and they are closed in
                // reverse order further down.
                conditionalConfirmContent.Append(WebForm.Begin_Div("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                conditionalConfirmContent.Append(WebForm.Begin_Div("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                conditionalConfirmContent.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, parameters));
                conditionalConfirmContent.Append(WebForm.Begin_Div("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button takes its caption and visibility from the designer settings. Its
                // click is bound to the event name that K2BControlEventsProvider resolves for this
                // node's ConfirmYes or ConfirmNo method.
                conditionalConfirmContent.Append(WebForm.Button("I_ButtonConfirmYes", settings.ConfirmYesButtonCaption, settings.ShowOKButton, K2BControlEventsProvider.Utility_GetEventName(this, "ConfirmYes")));
                conditionalConfirmContent.Append(WebForm.Button("I_ButtonConfirmNo", settings.ConfirmNoButtonCaption, settings.ShowCancelButton, K2BControlEventsProvider.Utility_GetEventName(this, "ConfirmNo")));
                // These three closings must match the three Begin_Div calls above, or the LoadXml
                // call below throws on malformed markup.
                conditionalConfirmContent.Append(WebForm.End_Div());
                conditionalConfirmContent.Append(WebForm.End_Div());
                conditionalConfirmContent.Append(WebForm.End_Div());
                conditionalConfirmContent.Append("</TD></TR>");
                conditionalConfirmContent.Append(WebForm.End_Table());

                conditionalConfirmDoc = new XmlDocument();
                // LoadXml needs exactly one root element, and here the table serves as that root.
                conditionalConfirmDoc.LoadXml(conditionalConfirmContent.ToString());
                Util.CloneAndAppend("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", conditionalConfirmDoc, layoutDocument, false);
            }
            else
            {
                // Without a conditional confirm, the placeholder itself is removed, so no empty
                // section is left in the page.
                Util.RemoveElement("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", layoutDocument);
            }

            // K2BSection_AllGridContainer must be present in every layout, or the build fails.
            // Once found, it is always removed, so it never appears in the output.
            if (layoutDocument.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
            {
                throw new WebPanelDesignerException(Messages.AllGridContainerNotFound);
            }
            Util.RemoveElement("//DIV[@id=\"K2BSection_AllGridContainer\"]", layoutDocument);

            // The children's markup is wrapped in a single DIV so the fragment has one root
            // element for LoadXml, whatever the number of children. With no generating children,
            // the fragment is just an empty DIV and is still appended.
            innerSectionsContent = new StringBuilder();
            innerSectionsContent.Append(WebForm.Begin_Div());
            // Disposing the explicit enumerator through using matches what foreach does. Children
            // that do not implement IWebFormGenerator contribute nothing.
            using (IEnumerator<BaseDesignerNode> en = Children.GetEnumerator())
            {
                while (en.MoveNext())
                {
                    if (en.Current is IWebFormGenerator)
                    {
                        innerSectionsContent.Append(((IWebFormGenerator)en.Current).GetWebForm(webFormPart));
                    }
                }
            }
            innerSectionsContent.Append(WebForm.End_Div());

            dataGenDocument = new XmlDocument();
            dataGenDocument.LoadXml(innerSectionsContent.ToString());
            // The concatenated children's markup lands in K2BSection_DataGen.
            Util.CloneAndAppend("//DIV[@id=\"K2BSection_DataGen\"]", dataGenDocument, layoutDocument, false);

            // The builder is replaced here so that the hidden-items fragment does not repeat the
            // data section's markup.
            innerSectionsContent = new StringBuilder();
            hiddenItemsDocument = new XmlDocument();
            innerSectionsContent.Append(WebForm.Begin_Div());

            // In XPath, @ContextualHelpValue!="" matches only elements that have the attribute
            // with a non-empty value; elements without the attribute are not selected. Both plain
            // and SDT variables are counted.
            var temple = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            var temple2 = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // One user control serves every variable with contextual help, bound to the
            // ContextualHelpControlsList variable. For example, two matching Variables and no
            // SDTVariables add the control once, and zero matches add nothing.
            if (temple.Count + temple2.Count > 0)
            {
                innerSectionsContent.Append(WebForm.UserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
            }
            innerSectionsContent.Append(WebForm.End_Div());

            // The hidden-items DIV is appended even when it is empty.
            hiddenItemsDocument.LoadXml(innerSectionsContent.ToString());
            Util.CloneAndAppend("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenItemsDocument, layoutDocument, false);

            // InnerXml serializes the whole edited layout, with every section filled or removed,
            // as the form text.
            return layoutDocument.InnerXml;
        }
        #endregion
    }
}
