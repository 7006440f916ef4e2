/*
 * Fills a layout XML document for a web form by replacing named DIV containers with generated HTML
 * fragments, and returns the result as a string. GetWebForm reads the layout document from
 * LayoutObject. It then works in a fixed order: it fills or removes the title, error viewer and
 * conditional-confirm containers, removes the grid container, and inserts the markup of each child
 * node that is itself an IWebFormGenerator. Last, it fills the hidden-items container, adding a
 * contextual help control when any variable asks for one. Each fragment is built as a string,
 * parsed into its own XmlDocument and passed to LoadSectionContainerDivInfo, so each fragment must
 * be well-formed XML with a single root.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework.Forms;
    using Artech.Common.Collections;
    using Artech.Common.Controls;
    using Artech.Common.Controls.TypeDescriptor;
    using Artech.Common.Helpers;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Properties;
    using Artech.Common.Properties.CustomTypeConverters;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.Layout;
    using Artech.Genexus.Common.Parts.WebForm;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Resources;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.AreasCode;
    using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
    using Jalnora.SELDAZO.WebPanelBuilderGen;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.FormLayouts;
    using Jalnora.SELDAZO.WebPanelBuilderGen.FormProcessor;
    using Jalnora.SELDAZO.WebPanelBuilderGen.HTMLGen;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.RuleGrammar;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Transactions.HTMLGen;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Transactions;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.TrnForm;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Variables;
    using LanviRa;

    using LanviRa.Resources;

    // Each attribute pairs a key with a second name string. GetWebForm looks up several of these
    // keys by name: ConfirmYes and ConfirmNo through GetMethodName, TableConditionalConfirm
    // through GetControlName, and ConfirmationSubId, ConfirmMessage and ContextualHelpControlsList
    // through GetRecordProperty. Some name strings, such as MultipleFilterItem_{InternalName},
    // contain an {InternalName} placeholder.
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Function, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Function, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Function, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Function, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Only the AllGridContainer div is checked for presence before use. The title, error
        // viewer, conditional confirm, DataGen and hidden-items container ids are passed to the
        // helpers without a check.
        public string GetWebForm(WebFormPart webFormPart)
        {
            XmlDocument layoutdoc = null;

            if (LayoutObject == null)
                throw new WebPanelDesignerException("ERR_CouldNotGetLayoutXml");

            // The Xml property is typed object, so it is checked in two steps. Null means no
            // layout could be fetched, and a string means the layout is raw text rather than a
            // parsed document; both stop generation with a keyed WebPanelDesignerException.
            object xmlObj = LayoutObject.Xml;
            if (xmlObj == null)
            {
                throw new WebPanelDesignerException("ERR_CouldNotGetLayoutXml");
            }
            else if (xmlObj is string)
            {
                throw new WebPanelDesignerException("ERR_InvalidLayoutDocType");
            }

            // Any other non-null value must be an XmlDocument here, or the cast throws
            // InvalidCastException. Every later step edits and then serializes this document.
            layoutdoc = (XmlDocument)xmlObj;

            // Title
            if (!String.IsNullOrEmpty(this.Title))
            {
                // With a title, a text block fragment is parsed and placed into the title
                // container. Without one, the removal targets the id with the Delete suffix rather
                // than the container id itself.
                XmlDocument TitleDoc = new XmlDocument();
                TitleDoc.LoadXml(GetTextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
                LoadSectionContainerDivInfo("//DIV[@id=\"K2BSection_TitleContainer\"]", TitleDoc, layoutdoc, true);
            }
            else
                RemoveSectionContainerDiv("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", layoutdoc);

            //Add ErrorViewer if exists 
            if (NeedErrorView)
            {
                // NeedErrorView chooses between inserting an ErrorViewer control group and
                // removing the container with the Delete suffix, in the same pattern as the title
                // step.
                XmlDocument errorViewerDoc = new XmlDocument();
                errorViewerDoc.LoadXml(XmlAreaUtil.GetControlGroup("ErrorViewer", "ErrorViewer"));
                LoadSectionContainerDivInfo("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerDoc, layoutdoc, true);
            }
            else
                RemoveSectionContainerDiv("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", layoutdoc);

            // Add CondConfForm
            if (HasConditionalConfirm())
            {
                // The Yes/No button captions and classes come from the part's designer settings.
                // This cast requires WebPart to be a FormDesignerPart, or it throws
                // InvalidCastException.
                WebPanelDesignerSettings Props = ((FormDesignerPart)this.WebPart).GetSettingsProperties<WebPanelDesignerSettings>();

                // The dialog is built as one string: a table with a single centered cell that
                // holds the hidden subid variable and three nested sections (dialog, inner dialog,
                // buttons) containing the message and both buttons. The string must be balanced,
                // because LoadXml below parses it as a single-root document.
                StringBuilder HTML = new StringBuilder();
                HTML.Append(GetTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                HTML.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // ConfirmationSubId is emitted with visible set to false, so the variable is in
                // the form but not shown.
                Dictionary<string, object> cparms = new Dictionary<string, object>();
                cparms.Add("visible", false);
                HTML.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)this.GetRecordProperty("ConfirmationSubId"), string.Empty, null, cparms));

                // A new dictionary is created instead of reusing the first, so the visible=false
                // entry does not carry over and the message variable gets only ReadOnly=true.
                cparms = new Dictionary<string, object>();
                cparms.Add("ReadOnly", true);

                HTML.Append(GetSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                HTML.Append(GetSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                HTML.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)this.GetRecordProperty("ConfirmMessage"), "Attribute_ConditionalConfirm", null, cparms));

                HTML.Append(GetSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button's event name is resolved through GetMethodName from its ConfirmYes
                // or ConfirmNo key. The literal control ids I_ButtonConfirmYes and
                // I_ButtonConfirmNo are passed directly.
                HTML.Append(GetButton("I_ButtonConfirmYes", Props.ConfirmYesCaption, Props.ConfirmYesClass, GetMethodName("ConfirmYes")));
                HTML.Append(GetButton("I_ButtonConfirmNo", Props.ConfirmNoCaption, Props.ConfirmNoClass, GetMethodName("ConfirmNo")));
                // These three section ends close the buttons, inner dialog and dialog sections,
                // innermost first. Dropping one leaves the markup unbalanced, and LoadXml then
                // throws XmlException.
                HTML.Append(GetSectionEnd());
                HTML.Append(GetSectionEnd());
                HTML.Append(GetSectionEnd());

                // Closes the cell and row opened after the table start, before the table itself is
                // closed.
                HTML.Append("</TD></TR>");
                HTML.Append(GetTableEnd());

                // Unlike the title and error viewer steps, the false branch below removes the same
                // ConditionalConfirm id that this branch fills.
                XmlDocument CondConfMainSectionDoc = new XmlDocument();
                CondConfMainSectionDoc.LoadXml(HTML.ToString());
                LoadSectionContainerDivInfo("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", CondConfMainSectionDoc, layoutdoc, false);
            }
            else
                RemoveSectionContainerDiv("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", layoutdoc);

            // The grid container acts as a required marker. If the layout lacks it, generation
            // stops with ERR_LayoutObjNotNregenerated before any child markup is added; if it is
            // present, it is removed on the next step.
            if (layoutdoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
                throw new WebPanelDesignerException("ERR_LayoutObjNotNregenerated");

            RemoveSectionContainerDiv("//DIV[@id=\"K2BSection_AllGridContainer\"]", layoutdoc);

            // child nodes
            StringBuilder objects = new StringBuilder();
            // All child markup is wrapped in one plain section, so several children's fragments
            // concatenated together still parse as a single-root document. With no generating
            // children, the section is simply empty.
            objects.Append(GetPlainSection());
            foreach (BaseDesignerNode node in this.Nodes)
            {
                // Children are visited in their Nodes order, and each receives the same
                // webFormPart. A child that does not implement IWebFormGenerator adds nothing.
                if (node is IWebFormGenerator)
                    objects.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
            }
            objects.Append(GetSectionEnd());

            // The wrapped child markup is loaded into the DataGen container. Malformed output from
            // any child makes LoadXml throw here, after the earlier containers have already been
            // edited.
            XmlDocument DataGenDoc = new XmlDocument();
            DataGenDoc.LoadXml(objects.ToString());
            LoadSectionContainerDivInfo("//DIV[@id=\"K2BSection_DataGen\"]", DataGenDoc, layoutdoc, false);

            // contextual help controls
            StringBuilder HiddenHTML = new StringBuilder();
            XmlDocument hiddenItemsContainerDoc = new XmlDocument();
            // The hidden-items section is emitted even when it stays empty, so the
            // HiddenItemsContainer div is filled on every run.
            HiddenHTML.Append(GetPlainSection());

            // Under XPath rules, a != comparison on a missing attribute yields false. Only
            // Variable and SDTVariable elements at any depth that carry a non-empty
            // ContextualHelpValue are therefore counted.
            IBaseCollection<BaseDesignerNode> helpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IBaseCollection<BaseDesignerNode> helpSdtVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            // One contextual help control serves all such variables. For example, two help
            // variables and one help SDT variable give a sum of 3, yet a single control bound to
            // the ContextualHelpControlsList variable is added.
            if (helpVariables.Count + helpSdtVariables.Count > 0)
                HiddenHTML.Append(XmlAreaUtil.GetControlUserGroup("I_ContextualHelpUserContol", GetRecordProperty("ContextualHelpControlsList")));

            HiddenHTML.Append(GetSectionEnd());
            hiddenItemsContainerDoc.LoadXml(HiddenHTML.ToString());
            LoadSectionContainerDivInfo("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenItemsContainerDoc, layoutdoc, false);

            // InnerXml serializes the whole edited layout document, with every container filled or
            // removed above, as the method's result.
            return layoutdoc.InnerXml;
        }
    }
}
