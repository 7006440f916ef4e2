/*
 * Builds a panel's web form markup by taking a referenced layout web panel as a template and
 * filling it from this node's state and its child nodes. GetWebForm loads the layout's editable
 * XML and adds or removes the title, error viewer and conditional-confirmation sections. It copies
 * the grid container's markup into GridLayout and then drops that container. Next it inserts the
 * markup from each child node that can generate a web form, and a contextual-help control when any
 * variable has help text. It returns the edited XML as a string. GridLayout is written as a side
 * effect of this call, so anything that reads it sees a value only after GetWebForm has run.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;

using LanviRa.ResourceValues;

using LanviRa.Resources;

using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.PropertyProviders;

using Artech.Genexus.Common.Helpers;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Architecture.Common.Misc;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;




namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes declare the variables, methods and controls this root node adds to the
    // generated object, each with the internal name it uses in generated code. The three entries
    // marked IsDynamic carry an {InternalName} placeholder in both their name and their internal
    // name. Some entries set UseAutoCalculateProperty to false and others to true, so keep that
    // value as it is when copying an entry.
    [NodeDefinition(Name = "WebForm", Caption = WebPanelDesignerSettings.SECTION_NODE_DESCRIPTION, ImageProvider = typeof(Icons), ImageName = "WebPanel", CaptionProperties = new string[] { "Title" }, InternalNameVisible = false)]
    [VariableDef("Message", WebPanelDesignerSettings.VARIABLE_MESSAGE_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "Message", UseAutoCalculateProperty = false)]
    [VariableDef("TrnContext", VariablesNames.TRN_CONTEXT, VariableVisibility = VariableVisibilityType.Trn, InternalName = "TrnContext", UseAutoCalculateProperty = false)]
    [VariableDef("Window", VariablesNames.SIMPLE_WINDOW, VariableVisibility = VariableVisibilityType.Trn, InternalName = "Window", UseAutoCalculateProperty = false)]
    [VariableDef("MultiRowCurrentIndex", VariablesNames.MULTIROW_CURRENT_INDEX_DESCRIPTION, VariableVisibility = VariableVisibilityType.Public, InternalName = "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariablesNames.INCOLLECTION_DESCRIPTION, VariableVisibility = VariableVisibilityType.Public, InternalName = "InCollection")]
    [VariableDef("GridStateFilterValue", VariablesNames.GRID_STATE_FILTER_VALUE_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "GridStateFilterValue", UseAutoCalculateProperty = true)]
    [VariableDef("ServerDateVariable", VariablesNames.SERVERDATEVARIABLE_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "ServerDateVariable", UseAutoCalculateProperty = true)]
    [VariableDef("GridState", VariablesNames.GRIDSTATE_DESCRIPTION, VariableVisibility = VariableVisibilityType.Public, InternalName = "GridState", UseAutoCalculateProperty = true)]
    [VariableDef("TrnContextAtt", VariablesNames.TRN_CONTEXT_ATT, VariableVisibility = VariableVisibilityType.Trn, InternalName = "TrnContextAtt", UseAutoCalculateProperty = false)]
    [VariableDef("GridStateKey", VariablesNames.GRID_STATE_KEY_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "GridStateKey", UseAutoCalculateProperty = true)]
    [VariableDef("HttpRequest", WebPanelDesignerSettings.VARIABLE_HTTPREQUEST_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "HttpRequest", UseAutoCalculateProperty = false)]
    [VariableDef("ConfirmationRequired", VariablesNames.CONFIRMATIONREQUIRED_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "ConfirmationRequired", UseAutoCalculateProperty = true)]
    [VariableDef("ConfirmationSubId", VariablesNames.CONFIRMATIONSUBID_DESCRIPTION, VariableVisibility = VariableVisibilityType.Public, InternalName = "ConfirmationSubId", UseAutoCalculateProperty = true)]
    [VariableDef("ActivityListItem", VariablesNames.ACTIVITYLISTITEM_DESCRIPTION, VariableVisibility = VariableVisibilityType.Public, InternalName = "ActivityListItem", UseAutoCalculateProperty = true)]
    [VariableDef("ActivityList", VariablesNames.ACTIVITYLIST_DESCRIPTION, VariableVisibility = VariableVisibilityType.Public, InternalName = "ActivityList", UseAutoCalculateProperty = true)]
    [VariableDef("LineSeparatorControlsList", VariablesNames.LINESEPARATOR_CONTROLS_LIST_NAME, VariableVisibility = VariableVisibilityType.Public, InternalName = "LineSeparatorControlsList", UseAutoCalculateProperty = true)]
    [VariableDef("LineSeparatorControlsListItem", VariablesNames.LINESEPARATOR_CONTROLS_LIST_ITEM_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "LineSeparatorControlsListItem", UseAutoCalculateProperty = true)]
    [VariableDef("ContextualHelpControlsListItem", VariablesNames.CONTEXTUALHELP_CONTROLS_LIST_ITEM_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "ControlsListItem", UseAutoCalculateProperty = true)]
    [VariableDef("ConfirmMessage", VariablesNames.CONFIRMATION_MESSAGE_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "ConfirmMessage", UseAutoCalculateProperty = true)]
    [VariableDef("ContextualHelpControlsList", VariablesNames.CONTEXTUALHELP_CONTROLS_LIST_NAME, VariableVisibility = VariableVisibilityType.Public, InternalName = "ControlsList", UseAutoCalculateProperty = true)]
    [VariableDef("CurrentColumn", VariablesNames.CURRENT_COLUMN_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "CurrentColumn", UseAutoCalculateProperty = true)]
    [VariableDef("AttributeName", VariablesNames.ATTRIBUTENAME_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "AttributeName", UseAutoCalculateProperty = true)]
    [VariableDef("GridColumns", VariablesNames.GRIDCOLUMNS_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "GridColumns", UseAutoCalculateProperty = true)]
    [VariableDef("PopOverSelectedUrl", VariablesNames.POPOVER_SELECTEDURL, VariableVisibility = VariableVisibilityType.Trn, InternalName = "PopOverSelectedUrl", UseAutoCalculateProperty = true)]
    [VariableDef("FoundColumn", VariablesNames.FOUNDCOLUMN_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "FoundColumn", UseAutoCalculateProperty = true)]
    [VariableDef("ColumnTitle", VariablesNames.COLUMNTITLE_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "ColumnTitle", UseAutoCalculateProperty = true)]
    [VariableDef("K2BFilterValuesSDTItem", "K2BFilterValuesSDTItem_{InternalName}", VariableVisibility = VariableVisibilityType.Trn, InternalName = "K2BFilterValuesSDTItem_{InternalName}", UseAutoCalculateProperty = true, IsDynamic = true)]
    [VariableDef("MultipleFilterItem", "MultipleFilterItem_{InternalName}", VariableVisibility = VariableVisibilityType.Trn, InternalName = "MultipleFilterItem_{InternalName}", UseAutoCalculateProperty = true, IsDynamic = true)]
    [VariableDef("K2BFilterValuesSDT", "K2BFilterValuesSDT_{InternalName}", VariableVisibility = VariableVisibilityType.Trn, InternalName = "K2BFilterValuesSDT_{InternalName}", UseAutoCalculateProperty = true, IsDynamic = true)]
    [VariableDef("SelectedByDefault", VariablesNames.GRID_COLUMNS_SELECTEDBYDEFAULT_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "GridColumnSelectedByDefault", UseAutoCalculateProperty = true)]
    [VariableDef("GridColumn", VariablesNames.GRIDCOLUMN_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "GridColumn", UseAutoCalculateProperty = true)]
    [VariableDef("ServerNowVariable", VariablesNames.SERVERNOWVARIABLE_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "ServerNowVariable", UseAutoCalculateProperty = true)]
    [VariableDef("WizardItemInCollection", VariablesNames.WIZARDITEMINCOLLECTION_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "WizardItemInCollection", UseAutoCalculateProperty = true)]
    [VariableDef("WizardMainSDT", VariablesNames.WIZARDMAINSDT_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "WizardMainSDT", UseAutoCalculateProperty = true)]
    [VariableDef("WizardData", VariablesNames.WIZARDDATA_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "WizardData", UseAutoCalculateProperty = true)]
    [VariableDef("StepCompleted", VariablesNames.STEPCOMPLETED_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "WizardStepCompleted", UseAutoCalculateProperty = true)]
    [VariableDef("PopOverControlsSDT", VariablesNames.POPOVER_CONTROLS_SDT_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "PopOverControls", UseAutoCalculateProperty = true)]
    [VariableDef("PopOverControlsSDTItem", VariablesNames.POPOVER_CONTROLS_SDT_ITEM_NAME, VariableVisibility = VariableVisibilityType.Trn, InternalName = "PopOverControlsItem", UseAutoCalculateProperty = true)]
    [VariableDef(name: "ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariablesNames.WIZARDITEMINDEX_DESCRIPTION, VariableVisibility = VariableVisibilityType.Trn, InternalName = "WizardItemIndex", UseAutoCalculateProperty = true)]
    [VariableDef(name: "ActivityLogProperties")]

    //Methods
    [MethodDef("Start", false, MethodType.Handler, MethodVisibilityType.Public, "Start")]
    [MethodDef("Refresh", false, MethodType.Handler, MethodVisibilityType.Public, "Refresh")]
    [MethodDef("UserWizardConfirm", true, MethodType.Function, MethodVisibilityType.Protected, "'U_WizardConfirm'")]
    [MethodDef("PopOverActivateComponent", true, MethodType.Handler, MethodVisibilityType.Public, "PopOver_UC.ActivateComponent")]
    [MethodDef("GlobalWizardConfirm", true, MethodType.Handler, MethodVisibilityType.Private, "GlobalEvents.K2B_WizardConfirm")]
    [MethodDef("ConfirmNo", true, MethodType.Handler, MethodVisibilityType.Private, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", true, MethodType.Handler, MethodVisibilityType.Private, "'ConfirmYes'")]
    [MethodDef("PopOverClearComponent", true, MethodType.Handler, MethodVisibilityType.Public, "PopOver_UC.ClearComponent")]
    [MethodDef("StartPage", false, MethodType.Function, MethodVisibilityType.Protected, "'U_StartPage'")]
    [MethodDef("RefreshPage", false, MethodType.Function, MethodVisibilityType.Protected, "'U_RefreshPage'")]
    [MethodDef("OpenPage", false, MethodType.Function, MethodVisibilityType.Protected, "'U_OpenPage'")]

    //Controls
    [ControlDef("PopOverUserControlName", ControlType.Visible, ControlVisibilityType.Trn, "PopOver_UC", UseAutoCalculateProperty = true)]
    [ControlDef("PopOverSection", ControlType.Visible, ControlVisibilityType.Trn, "PopOver_Section", UseAutoCalculateProperty = true)]
    [ControlDef("ContextHelpUserControl", ControlType.Visible, ControlVisibilityType.Trn, "ContextHelpUserControl", UseAutoCalculateProperty = true)]
    [ControlDef("LineSeparatorUserControl", ControlType.Visible, ControlVisibilityType.Trn, "LineSeparatorUserControl", UseAutoCalculateProperty = true)]
    [ControlDef("TableConditionalConfirm", ControlType.Visible, ControlVisibilityType.Trn, "TableConditionalConfirm", UseAutoCalculateProperty = true)]
    [ControlDef("ButtonConfirmYes", ControlType.Visible, ControlVisibilityType.Trn, "I_ButtonConfirmYes", UseAutoCalculateProperty = true)]
    [ControlDef("ButtonConfirmNo", ControlType.Visible, ControlVisibilityType.Trn, "I_ButtonConfirmNo", UseAutoCalculateProperty = true)]
    [ControlDef("Section_CondConf_Dialog", ControlType.Visible, ControlVisibilityType.Trn, "Section_CondConf_Dialog", UseAutoCalculateProperty = true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType.Visible, ControlVisibilityType.Trn, "Section_CondConf_Dialog_Inner", UseAutoCalculateProperty = true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType.Visible, ControlVisibilityType.Trn, "Confirm_Hidden_ActionsTable", UseAutoCalculateProperty = true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Visible, ControlVisibilityType.Trn, "Table_LineSeparator_ContextHelp_Container", UseAutoCalculateProperty = true)]
    [ControlDef("PopOverWebComponent", ControlType.Visible, ControlVisibilityType.Trn, "PopOver_WC", UseAutoCalculateProperty = true)]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IGetCommands,
        INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
		IHTMLFormProcessor,
        IDynamicVariablesGenerator,
		IPopOverGenerator
    {







        #region GetWebForm


        // Produces this node's web form by editing a copy of the layout panel's form rather than
        // writing markup from scratch. Every section id looked up below must therefore exist in
        // the layout. A layout that cannot be resolved, a multi-form layout, or one with no grid
        // container stops generation with a WebPanelDesignerException. Children that implement
        // IWebFormGenerator receive the same webFormPart, so their GetWebForm calls run in the
        // middle of this one.
        public string GetWebForm(WebFormPart webFormPart)
        {
            WebPanel panel = null;

            // LayoutObject must be set before generation; a missing reference and a reference that
            // does not resolve to a WebPanel both raise the same WEBPANEL_REFERENCEMASTERLAYOUT
            // error.
            Jalnora.Architecture.Common.Objects.KBObjectReference reference = LayoutObject;
            if (reference == null)
                throw new WebPanelDesignerException(LanviRa.ResourceValues.PropertyValues.WEBPANEL_REFERENCEMASTERLAYOUT);
            // The reference is resolved against the model of the part being generated, and the
            // `as` cast yields null for any object that is not a WebPanel, which the next check
            // turns into an exception.
            panel = reference.Get(webFormPart.Model) as WebPanel;
            if (panel == null)
                throw new WebPanelDesignerException(LanviRa.ResourceValues.PropertyValues.WEBPANEL_REFERENCEMASTERLAYOUT);

            XmlDocument webFormDocument = new XmlDocument();
            // Assigning InnerXml parses the layout's editable content, so malformed layout markup
            // throws an XmlException here before any section is touched.
            webFormDocument.InnerXml = panel.WebForm.EditableContent;
            // A layout whose root element is GxMultiForm is rejected with WEBPANEL_NOTVALID_STYLE,
            // because the single-form section lookups below depend on a plain form root.
            if (webFormDocument.DocumentElement.Name == "GxMultiForm")
                throw new WebPanelDesignerException(LanviRa.ResourceValues.PropertyValues.WEBPANEL_NOTVALID_STYLE);

            //Title
            if (!string.IsNullOrWhiteSpace(this.Title))
            {
                XmlDocument sectionTitleContainer = new XmlDocument();
                // The title is wrapped as a label with control name ED_TB_Title and class
                // TextBlock_Title, then parsed into its own document so it can be inserted as XML
                // nodes.
                sectionTitleContainer.InnerXml = Jalnora.Genexus.Common.Helpers.WebForm.HTMLLabel("ED_TB_Title", "TextBlock_Title", this.Title);
                // The unqualified SelectSingleNode calls are members of this node, not of
                // webFormDocument; only the grid-container lookup further down queries
                // webFormDocument directly.
                InsertContent(SelectSingleNode("//DIV[@id=\"K2BSection_TitleContainer\"]"), sectionTitleContainer, webFormDocument, true);
            }
            else
            {
                // With no title, the node removed is K2BSection_TitleContainerDelete, which is a
                // different id from the container the title is inserted into when one is present.
                RemoveNode(SelectSingleNode("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), webFormDocument);
            }

            if (NeedErrorView)
            {
                XmlDocument errorViewContainer = new XmlDocument();
                // The error viewer markup comes from CreateMarkAsDelete, called with ErrorViewer
                // as both of its arguments.
                errorViewContainer.InnerXml = LanviRa.ChangesDelete.ChangesDeleteMgr.CreateMarkAsDelete("ErrorViewer", "ErrorViewer");
                InsertContent(SelectSingleNode("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), errorViewContainer, webFormDocument, true);
            }
            else
            {
                // As with the title, the node removed when NeedErrorView is false carries the
                // Delete-suffixed id, not the insertion target's id.
                RemoveNode(SelectSingleNode("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), webFormDocument);
            }

            //Conditional Confirm
            if (HasConditionalConfirm())
            {
                // The settings supply the captions and default-action values for the Yes and No
                // buttons built below.
                WebPanelDesignerSettings webPanelDesignerSettings = this.GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder stringBuilderConditionalConfirm = new StringBuilder();
                Dictionary<string, object> conditions = new Dictionary<string, object>();

                // The fragment is a table holding one centered row and cell;
                // TableAfterConditionalConfirmButtons closes it at the end, and the TR/TD strings
                // opened here are closed just before that.
                stringBuilderConditionalConfirm.Append(TableBeforeConditionalConfirmButtons("Table_ConditionalConfirm"));
                stringBuilderConditionalConfirm.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                conditions = new Dictionary<string, object>();
                // ConfirmationSubId is emitted with visible set to false, so it goes into the form
                // without being shown.
                conditions.Add("visible", false);
                stringBuilderConditionalConfirm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(ConfirmationSubId.GetHTMLName(), string.Empty, null, conditions));

                conditions = new Dictionary<string, object>();
                // A fresh dictionary is used so that the ReadOnly condition applies only to the
                // ConfirmMessage variable and not to ConfirmationSubId above.
                conditions.Add("ReadOnly", true);

                stringBuilderConditionalConfirm.Append(OpenSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                stringBuilderConditionalConfirm.Append(OpenSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                stringBuilderConditionalConfirm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(ConfirmMessage.GetHTMLName(), "Attribute_ConditionalConfirm", null, conditions));
                // Three sections are now open: the dialog, its inner part, and the buttons
                // container that holds the two buttons.
                stringBuilderConditionalConfirm.Append(OpenSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

                // Each button gets the id that matches its ControlDef (I_ButtonConfirmYes and
                // I_ButtonConfirmNo), a caption and default action from the settings, and the
                // confirm method name it triggers.
                stringBuilderConditionalConfirm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmYes", webPanelDesignerSettings.ButtonConfirmYes, webPanelDesignerSettings.ButtonConfirmYesDefaultAction, ConfirmYesMethodName));
                stringBuilderConditionalConfirm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmNo", webPanelDesignerSettings.ButtonConfirmNo, webPanelDesignerSettings.ButtonConfirmNoDefaultAction, ConfirmNoMethodName));

                // Three closing calls, one for each OpenSection above; keep the two counts equal
                // or the assembled string will not parse as a single XML document when it is
                // loaded below.
                stringBuilderConditionalConfirm.Append(DatagenContentAfter());
                stringBuilderConditionalConfirm.Append(DatagenContentAfter());
                stringBuilderConditionalConfirm.Append(DatagenContentAfter());
                stringBuilderConditionalConfirm.Append("</TD></TR>");
                stringBuilderConditionalConfirm.Append(TableAfterConditionalConfirmButtons());

                //We pass the string to a XML document, then insert it as content of the target html tag
                XmlDocument docConditionalConfirm = new XmlDocument();
                docConditionalConfirm.InnerXml = stringBuilderConditionalConfirm.ToString();
                // The conditional confirm markup goes inside the K2BSection_ConditionalConfirm
                // div. When there is no conditional confirm, that same div is removed instead of
                // being left empty.
                InsertContent(SelectSingleNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), docConditionalConfirm, webFormDocument, false);
            }
            else
            {
                RemoveNode(SelectSingleNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), webFormDocument);
            }

            // This lookup queries webFormDocument directly, and a layout without
            // K2BSection_AllGridContainer is treated as an invalid layout reference.
            XmlNode allGridContainer = webFormDocument.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
            if (allGridContainer == null)
                throw new WebPanelDesignerException(PropertyValues.WEBPANEL_REFERENCEMASTERLAYOUT);
            // The grid markup is captured into GridLayout before its container is removed.
            // Reversing these two steps would lose the markup, since the container is deleted from
            // the document.
            GridLayout = allGridContainer.InnerXml;
            RemoveNode(SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]"), webFormDocument);

            System.Text.StringBuilder datagenContent = new System.Text.StringBuilder();
            datagenContent.Append(DatagenContentBefore());

            // Children are visited in their stored order, and only those implementing
            // IWebFormGenerator contribute markup. Their output is concatenated in that same order
            // between one DatagenContentBefore and one DatagenContentAfter.
            foreach (BaseDesignerNode node in this)
            {
                if (node is IWebFormGenerator)
                    datagenContent.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
            }

            datagenContent.Append(DatagenContentAfter());
            XmlDocument docDataGen = new XmlDocument();
            // The wrapper and all child fragments must together form one well-formed XML document.
            // A child that returns unbalanced markup makes this assignment throw, and nothing gets
            // inserted.
            docDataGen.InnerXml = datagenContent.ToString();

            InsertContent(SelectSingleNode("//DIV[@id=\"K2BSection_DataGen\"]"), docDataGen, webFormDocument, false);

            // A new builder is used so that the hidden items container receives only the
            // contextual-help markup and none of the data content built above.
            datagenContent = new System.Text.StringBuilder();
            XmlDocument docHiddenItems = new XmlDocument();
            datagenContent.Append(DatagenContentBefore());

            // In XPath, the != "" test matches only elements that have a ContextualHelpValue
            // attribute with a non-empty value; elements without the attribute are not selected.
            IBaseCollection<BaseDesignerNode> variablesWithHelp = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IBaseCollection<BaseDesignerNode> sdtVariablesWithHelp = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // One control serves all help texts. For example, two plain variables and one SDT
            // variable with help give 2 + 1 = 3 > 0, and a single control is added, not three.
            // With no matches, the container still receives the empty before/after wrapper.
            if (variablesWithHelp.Count + sdtVariablesWithHelp.Count > 0)
            {
                // The control is tied to the ContextualHelpControlsList variable by its HTML name.
                datagenContent.Append(GetContextualHelpUserControl("I_ContextualHelpUserContol", ContextualHelpControlsList.GetHTMLName()));
            }

            datagenContent.Append(DatagenContentAfter());
            docHiddenItems.InnerXml = datagenContent.ToString();

            InsertContent(SelectSingleNode("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), docHiddenItems, webFormDocument, false);

            // Returns the whole edited layout document serialized as XML.
            return webFormDocument.InnerXml;
        }
        #endregion
    }
}
