/*
 * Builds the web form markup for this root designer node by loading the layout document it selects
 * and then filling or removing marked DIV sections in it. It handles the title, the error viewer,
 * the conditional confirmation dialog, the generated content and the hidden items, and returns the
 * resulting XML as a string. Child nodes that implement IWebFormGenerator supply their own
 * fragments, which are concatenated in Content order. Each fragment is built as a string and
 * parsed with XmlDocument.LoadXml before insertion, so every fragment must be well-formed XML with
 * a single root element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys declared in these VariableDef, MethodDef and ControlDef attributes are the ones
    // GetWebForm passes to GetVariableName, GetMethodName and GetControlName. Examples are
    // "ConfirmationSubId", "ConfirmMessage", "ConfirmYes" and "TableConditionalConfirm". Renaming
    // a key here without updating those calls breaks the lookup.
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InsertOnMethod, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InsertOnMethod, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InsertOnMethod, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("PopOverClearComponent", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("OpenPage", Common.CodeParseHelper.MethodType_Enum.UserEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [MethodDef("UserWizardConfirm", Common.CodeParseHelper.MethodType_Enum.UserEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", Common.CodeParseHelper.MethodType_Enum.UserEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", Common.CodeParseHelper.MethodType_Enum.UserEvent, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
    [MethodDef("Start", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "Start", false)]
    [MethodDef("Refresh", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.InsertOnMethod, "GridColumn", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.InsertOnMethod, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.InsertOnMethod, "TrnContext", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InsertOnMethod, "TrnContextAtt", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InsertOnMethod, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InsertOnMethod, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.InsertOnMethod, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.InsertOnMethod, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InsertOnMethod, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InsertOnMethod, "ConfirmMessage", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InsertOnMethod, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InsertOnMethod, "ControlsListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InsertOnMethod, "ServerNowVariable", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.InsertOnMethod, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.InsertOnMethod, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.InsertOnMethod, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InsertOnMethod, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InsertOnMethod, "PopOverSelectedUrl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.InsertOnMethod, "Window", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InsertOnMethod, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.InsertOnMethod, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.InsertOnMethod, "ColumnTitle", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InsertOnMethod, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InsertOnMethod, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InsertOnMethod, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.InsertOnMethod, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.InsertOnMethod, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InsertOnMethod, "PopOverControls", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        CaptionProperties = "Title", InternalNameVisible = false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        // Works on a single XmlDocument taken from the layout, editing its sections in a fixed
        // order and returning its OuterXml. It throws WebPanelDesignerException when there is no
        // layout object, when no layout matches the configured name, when the layout is invalid,
        // or when the AllGridContainer placeholder is missing. The webFormPart argument is not
        // used here directly and is only forwarded to each child generator.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public String GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Both a missing layout object and a missing named layout produce the same not-found
            // message, so the exception alone does not tell the two cases apart.
            if (LayoutObject == null)
                throw new Exception.WebPanelDesignerException(LayoutNotFoundMessage());

            // FindLayout looks up the layout whose name is returned by GetLayoutName among all
            // layouts of the layout object; a null result is treated as not found.
            object layout = FindLayout(GetLayouts(LayoutObject), GetLayoutName(LayoutObject));
            if (layout == null)
                throw new Exception.WebPanelDesignerException(LayoutNotFoundMessage());
            if (IsLayoutInvalid(layout))
                throw new Exception.WebPanelDesignerException(InvalidLayoutMessage());

            // Every later insert and removal edits this document in place, and it is the document
            // serialized on return; the cast requires GetLayoutDocument to return an XmlDocument.
            XmlDocument res = (XmlDocument)GetLayoutDocument(layout);

            // A null or empty Title removes the container whose id ends in "Delete". A non-empty
            // Title instead fills the container without that suffix and leaves the "Delete" one in
            // place.
            if (String.IsNullOrEmpty(Title))
            {
                RemoveSection(SelectElement("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), res);
            }
            else
            {
                XmlDocument titleDocument = new XmlDocument();
                // The title text block markup is parsed on its own, so LoadXml throws XmlException
                // if TextBlock_GetWebForm returns text that is not a single well-formed element.
                titleDocument.LoadXml(TextBlock_GetWebForm("ED_TB_Title", "TextBlock_Title", Title));
                InsertInSection(SelectElement("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleDocument, res, true);
            }

            // Mirrors the title step: the error viewer fragment goes into the container without
            // the "Delete" suffix, otherwise the "Delete" container is removed.
            if (NeedErrorView)
            {
                XmlDocument errorDocument = new XmlDocument();
                errorDocument.LoadXml(ErrorViewer_GetWebForm("ErrorViewer", "ErrorViewer"));
                InsertInSection(SelectElement("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorDocument, res, true);
            }
            else
            {
                RemoveSection(SelectElement("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), res);
            }

            // When a conditional confirmation exists, it builds a table with a single centered
            // cell. The cell holds a hidden ConfirmationSubId variable followed by three nested
            // sections: dialog, inner dialog and buttons. The buttons section contains Yes and No
            // buttons wired to the ConfirmYes and ConfirmNo events.
            if (this.HasConditionalConfirm())
            {
                // The cast assumes LayoutObject is a FormDesignerPart; the Yes/No labels and image
                // URLs for the buttons are read from its WebPanelDesignerSettings.
                WebPanelDesignerSettings settings = (((FormDesignerPart)LayoutObject).GetSettingsProperties<WebPanelDesignerSettings>());
                StringBuilder conditionalConfirmCode = new StringBuilder();
                conditionalConfirmCode.Append(Table_GetStartTag(GetControlName(this, "TableConditionalConfirm"), "Table_ConditionalConfirm"));
                conditionalConfirmCode.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                Dictionary<string, object> attributes = new Dictionary<string, object>();
                // The ConfirmationSubId variable is emitted with visible set to false, so it is
                // placed in the form without being shown.
                attributes.Add("visible", false);
                conditionalConfirmCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName(this, "ConfirmationSubId"), string.Empty, null, attributes));

                // A fresh dictionary is created so the ConfirmMessage variable gets only ReadOnly
                // and does not inherit the visible=false flag used for ConfirmationSubId.
                attributes = new Dictionary<string, object>();
                attributes.Add("ReadOnly", true);
                conditionalConfirmCode.Append(Section_GetStartTag("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                conditionalConfirmCode.Append(Section_GetStartTag("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                conditionalConfirmCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName(this, "ConfirmMessage"), "Attribute_ConditionalConfirm", null, attributes));
                conditionalConfirmCode.Append(Section_GetStartTag("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                conditionalConfirmCode.Append(Button_GetWebForm("I_ButtonConfirmYes", settings.CondConfButtonYesLabel, settings.CondConfButtonYesImageUrl, GetMethodName(this, "ConfirmYes")));
                conditionalConfirmCode.Append(Button_GetWebForm("I_ButtonConfirmNo", settings.CondConfButtonNoLabel, settings.CondConfButtonNoImageUrl, GetMethodName(this, "ConfirmNo")));
                // These three end tags close the buttons, inner dialog and dialog sections opened
                // above, in reverse order. Adding or removing a start tag without a matching end
                // tag makes the LoadXml call below fail.
                conditionalConfirmCode.Append(Section_GetEndTag());
                conditionalConfirmCode.Append(Section_GetEndTag());
                conditionalConfirmCode.Append(Section_GetEndTag());
                conditionalConfirmCode.Append("</TD></TR>");
                conditionalConfirmCode.Append(Table_GetEndTag());

                XmlDocument conditionalConfirmDocument = new XmlDocument();
                conditionalConfirmDocument.LoadXml(conditionalConfirmCode.ToString());
                // Unlike the title and error viewer steps, the same container id is used both for
                // insertion and for removal here, and the last argument is false rather than true.
                InsertInSection(SelectElement("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), conditionalConfirmDocument, res, false);
            }
            else
            {
                RemoveSection(SelectElement("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), res);
            }

            // The AllGridContainer placeholder is required, and it is checked directly on res
            // before being removed. A layout without it is rejected instead of being silently
            // ignored.
            if (res.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
                throw new Exception.WebPanelDesignerException(AllGridContainerNotFoundMessage());
            RemoveSection(SelectElement("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), res);

            // Wrapping all child fragments in one outer section gives the concatenated markup a
            // single root, which LoadXml needs when two or more children contribute elements.
            StringBuilder formCode = new StringBuilder();
            formCode.Append(Section_GetStartTag());
            // Children are visited in Content order, so their markup appears in the same order.
            // Nodes that do not implement IWebFormGenerator add nothing.
            foreach (BaseDesignerNode current in this.Content)
            {
                if (current is IWebFormGenerator)
                {
                    formCode.Append(((IWebFormGenerator)current).GetWebForm(webFormPart));
                }
            }
            formCode.Append(Section_GetEndTag());

            XmlDocument dataGenDocument = new XmlDocument();
            dataGenDocument.LoadXml(formCode.ToString());
            InsertInSection(SelectElement("//DIV[@id=\"SELDAZOSection_DataGen\"]"), dataGenDocument, res, false);

            // The builder is replaced rather than reused so that none of the data section markup
            // leaks into the hidden items fragment.
            formCode = new StringBuilder();
            XmlDocument hiddenDocument = new XmlDocument();
            formCode.Append(Section_GetStartTag());

            // These queries count plain variables and SDT variables anywhere in the designer tree
            // whose ContextualHelpValue attribute is not empty.
            Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> contextalHelpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> contextalHelpSDTVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // The help control is added once if either count is positive. For example, 0 plain
            // variables and 2 SDT variables give 0 + 2 = 2, so one control bound to the
            // ContextualHelpControlsList variable is emitted.
            if (contextalHelpVariables.Count + contextalHelpSDTVariables.Count > 0)
            {
                formCode.Append(ContextualHelpUserControl_GetWebForm("I_ContextualHelpUserContol", GetVariableName(this, "ContextualHelpControlsList")));
            }
            // The hidden items section is always inserted, even when it holds no contextual help
            // control and is therefore an empty section.
            formCode.Append(Section_GetEndTag());

            hiddenDocument.LoadXml(formCode.ToString());
            InsertInSection(SelectElement("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), hiddenDocument, res, false);
            // The caller receives the serialized layout document with all section edits applied,
            // not the individual fragments.
            return res.OuterXml;
        }
    }
}
