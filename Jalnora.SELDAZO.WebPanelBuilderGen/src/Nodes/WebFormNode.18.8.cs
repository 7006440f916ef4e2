/*
 * Produces the final web form markup by editing the layout form's XML document one placeholder DIV
 * at a time, in a fixed order: title, error viewer, conditional confirm dialog, grid container,
 * generated child content and contextual help. Each section is built as a markup string, loaded
 * into its own XmlDocument, and then either put into its placeholder with UpdateXML or dropped
 * with RemoveXML. Child nodes that implement IWebFormGenerator supply their own markup through the
 * same GetWebForm call, so generation walks down the node tree. The method throws
 * WebPanelDesignerException when the layout object or form is missing or empty, or when the grid
 * container placeholder is absent. Otherwise it returns the edited layout XML as a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Exceptions;

using Jalnora.SELDAZO.ObjectDesigner.Generator.Messaging;

//Images
using Src = LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Repository;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Core.UI;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Properties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of several of these ControlDef, MethodDef and VariableDef attributes
    // matches a key that GetWebForm passes to GetControlName, GetMethodName or GetProperty, such
    // as ConditionalConfirmDialog, ConfirmYes, ConfirmNo, ConfirmationSubId, ConfirmMessage and
    // ContextualHelpControlsList.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Src.Icons),InternalNameVisible=false,CaptionProperties="Title")]
    [ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.All, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.All, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.All, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.All, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.All, "PopOver_Section", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.All, "K2BT_ConfirmDialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.All, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.All, "ContextHelpUserControl", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.All, "LineSeparatorUserControl", true)]


    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.LineSeparator, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.LineSeparator, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.LineSeparator, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.Conditional, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.Conditional, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.Conditional, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.Conditional, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.Conditional, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Mandatory, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.LineSeparator, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.LineSeparator, "PopOver_UC.ClearComponent", true)]
    [MethodDef("Start", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.LineSeparator, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.LineSeparator, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Mandatory, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Mandatory, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Mandatory, "'U_RefreshPage'", false)]

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.LineSeparator, "HttpRequest", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Conditional, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.LineSeparator, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.LineSeparator, "GridStateFilterValue", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.LineSeparator, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.LineSeparator, "TrnContextAtt", false)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.LineSeparator, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.LineSeparator, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.LineSeparator, "ModalEventProgramName", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.LineSeparator, "WizardData", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.LineSeparator, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Conditional, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.LineSeparator, "ConfirmMessage", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.LineSeparator, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.LineSeparator, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.LineSeparator, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.LineSeparator, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.LineSeparator, "ServerNowVariable", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.LineSeparator, "AttributeName", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.LineSeparator, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.LineSeparator, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Conditional, "InCollection", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.LineSeparator, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.LineSeparator, "WizardMainSDT", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.LineSeparator, "FoundColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Conditional, "MultiRowCurrentIndex", true)]

    //POPOVER VARIABLES
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.LineSeparator, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.LineSeparator, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.LineSeparator, "PopOverControlsItem", true)]

    // ACTIVITY LOG VARIABLES
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Conditional, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Conditional, "ActivityListItem", true)]

    //LINE SEPARATOR
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Conditional, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.LineSeparator, "LineSeparatorControlsListItem", true)]

    //CONTEXTUAL HELP
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Conditional, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.LineSeparator, "ControlsListItem", true)]

    //SAVE GRID VIEW
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.LineSeparator, "SavedGridView", true)]

    // WIZARD LINE SEPARATOR
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.LineSeparator, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.LineSeparator, "WizardItemIndex", true)]

    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("Guid")]

    //KW2GRID

    [VariableDef("GridColumns", VariableVisibilityType_Enum.LineSeparator, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.LineSeparator, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.LineSeparator, "CurrentColumn", true)]

	//GRID COLUMNS
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.LineSeparator, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.LineSeparator, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.LineSeparator, "GridColumn", true)]


    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,IRulesGenerator, IVariablesDefinitionGenerator,
        IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
        ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm

    {


        // Matches Variable elements whose ContextualHelpValue is not the empty string. Under XPath
        // 1.0, != against a missing attribute compares an empty node-set and yields false, so
        // elements with no such attribute are not selected.
        private const string ATTRIBUTE_XPATH = "//Variable[@ContextualHelpValue!=\"\"]";
        private const string SDT_XPATH = "//SDTVariable[@ContextualHelpValue!=\"\"]";

        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // The three guards are checked in order: a null layout object and a missing form of
            // the root's type both report FORM_EMPTY, while a form that exists but is empty
            // reports LAYOUT_FORM_EMPTY.
            if (this.LayoutObject == null)
            {
                throw new WebPanelDesignerException(WebPanelDesignerMessages.FORM_EMPTY());
            }
            // Looks up the layout part whose type matches the root node's type.
            var layoutForm = this.LayoutObject.Parts.Get(this.Root.Type);
            if (layoutForm == null)
            {
                throw new WebPanelDesignerException(WebPanelDesignerMessages.FORM_EMPTY());
            }
            if (layoutForm.IsEmpty)
            {
                throw new WebPanelDesignerException(WebPanelDesignerMessages.LAYOUT_FORM_EMPTY());
            }
            // The cast throws InvalidCastException if Document is not an XmlDocument. Every later
            // RemoveXML and UpdateXML call edits this one document.
            XmlDocument xmlDataGenerator = (XmlDocument)layoutForm.Document;

            //TITLEBAR
            if (string.IsNullOrEmpty(Title))
            {
                // A null or empty Title removes the title's Delete DIV. Note that the removal
                // targets a different id from the container that the else branch fills.
                RemoveXML("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]", xmlDataGenerator);
            }
            else
            {
                XmlDocument xmlTitleContainer = new XmlDocument();
                // Renders Title as a text block and loads it as its own document, so that
                // UpdateXML can insert it into the title container.
                StringUtil.LoadXml(xmlTitleContainer, WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
                UpdateXML("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", xmlTitleContainer, xmlDataGenerator, true);
            }

            // Follows the same pattern as the title: when NeedErrorView is true, an ErrorViewer is
            // inserted into its container; otherwise the error viewer's Delete DIV is removed.
            if (NeedErrorView)
            {
                XmlDocument xmlErrorViewerContainer = new XmlDocument();
                StringUtil.LoadXml(xmlErrorViewerContainer, WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
                UpdateXML("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", xmlErrorViewerContainer, xmlDataGenerator, true);
            }
            else
            {
                RemoveXML("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]", xmlDataGenerator);
            }

			bool hasConditionalConfirm = HasConditionalConfirm();
            if(hasConditionalConfirm)
            {
                // Casting Root to FormDesignerPart throws InvalidCastException when the root is
                // another type. The settings supply the prefix and suffix for both buttons.
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.Root).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder dialogCode = new StringBuilder();
				dialogCode.Append(WebForm.Dictionary2GXFormTag(this.GetControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				dialogCode.Append(@"<TR align=""center"" valign=""middle""><TD>");
                Dictionary<string, object> data = new Dictionary<string, object>();
				data.Add("visible", false);
				// The dictionary holds extra attributes for the variable. Here visible is false,
				// so the ConfirmationSubId variable is rendered but hidden.
				dialogCode.Append(WebForm.Variable((string)this.GetProperty("ConfirmationSubId"), string.Empty, null, data));
                data = new Dictionary<string, object>();
				data.Add("ReadOnly", true);

                #region Dialog
                dialogCode.Append(WebForm.GetOffLineStart("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                dialogCode.Append(WebForm.GetOffLineStart("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				dialogCode.Append(WebForm.Variable((string)this.GetProperty("ConfirmMessage"), "Attribute_ConditionalConfirm", null, data));
                dialogCode.Append(WebForm.GetOffLineStart("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

                #region Boton confirmar eliminacion
                dialogCode.Append(WebForm.Button("I_ButtonConfirmYes", settings.SuffixConfirmYes, settings.PrefixConfirmYes, this.GetMethodName("ConfirmYes")));
                #endregion
                #region Boton cancelar eliminacion
                dialogCode.Append(WebForm.Button("I_ButtonConfirmNo", settings.SuffixConfirmNo, settings.PrefixConfirmNo, this.GetMethodName("ConfirmNo")));
                #endregion

                dialogCode.Append(WebForm.GetOffLineEnd());
                dialogCode.Append(WebForm.GetOffLineEnd());
                dialogCode.Append(WebForm.GetOffLineEnd());
                #endregion

                dialogCode.Append(@"</TD></TR>");
				dialogCode.Append(GetWebFormDialogEndCode());

                XmlDocument xmlConditionalConfirm = new XmlDocument();
                StringUtil.LoadXml(xmlConditionalConfirm, dialogCode.ToString());
                UpdateXML("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", xmlConditionalConfirm, xmlDataGenerator, false);
            }
            else
            {
                RemoveXML("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", xmlDataGenerator);
            }

            // The all-grid container must be present in the layout and is always removed when
            // found. If it is missing, generation stops with ALL_GRID_CONTAINER_NOT_FOUND, before
            // any child markup is generated.
            if (xmlDataGenerator.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") != null)
            {
                RemoveXML("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]", xmlDataGenerator);
            }
            else
            {
                throw new WebPanelDesignerException(WebPanelDesignerMessages.ALL_GRID_CONTAINER_NOT_FOUND());
            }

            //Variables
            StringBuilder rulesCode = new StringBuilder();
            // Child markup is wrapped between one GetOffLineStart and one GetOffLineEnd, so
            // everything the children produce is parsed as a single fragment.
            rulesCode.Append(WebForm.GetOffLineStart());
            // Children are visited in their collection order, and that order sets the order of
            // their markup. Children that do not implement IWebFormGenerator contribute nothing.
            foreach(BaseDesignerNode node in this.Children)
            {
                if (node is IWebFormGenerator)
                {
					// Each child receives the same webFormPart and may itself loop over its own
					// children, which is how nested nodes get rendered.
					rulesCode.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
				}
            }
            rulesCode.Append(WebForm.GetOffLineEnd());
            XmlDocument xmlDataGen = new XmlDocument();
            StringUtil.LoadXml(xmlDataGen, rulesCode.ToString());
            // The combined child markup is placed into the DataGen placeholder.
            UpdateXML("//DIV[@id=\"SELDAZOSection_DataGen\"]", xmlDataGen, xmlDataGenerator, false);

            //CONTEXTUAL HELP
            rulesCode = new StringBuilder();
            XmlDocument xmlHiddenItemsContainer = new XmlDocument();
            rulesCode.Append(WebForm.GetOffLineStart());
            // Union combines the Variable and SDTVariable matches and drops duplicates using
            // default equality. Only the presence of at least one match is tested here.
            var attributesList = base.SelectElements(ATTRIBUTE_XPATH).Union(base.SelectElements(SDT_XPATH));
            if (attributesList.Any())
            {
                // A single contextual help control is added, bound to the
                // ContextualHelpControlsList property, no matter how many elements matched.
                rulesCode.Append(WebForm.ContextualHelpUserControl("I_ContextualHelpUserContol", this.GetProperty("ContextualHelpControlsList")));
            }
            // The wrapper is closed and loaded even when nothing matched, so the hidden items
            // container then receives an empty section.
            rulesCode.Append(WebForm.GetOffLineEnd());
            StringUtil.LoadXml(xmlHiddenItemsContainer, rulesCode.ToString());
            UpdateXML("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", xmlHiddenItemsContainer, xmlDataGenerator, false);

			// Returns the serialized layout document, including every insertion and removal made
			// above.
			return xmlDataGenerator.OuterXml;
        }
    }
}
