/*
 * Fills an abstract-form XML template for a web panel. It finds placeholder elements by XPath: the
 * ContentTable table and the ConditionalConfirm and HiddenItems textblocks. Each placeholder is
 * either filled with generated HTML fragments or removed when there is nothing to generate. The
 * form sections held by the node are then appended to the document's first child. A missing
 * placeholder raises WebPanelDesignerException, and every fragment is parsed into its own
 * XmlDocument and imported before it is inserted. The class attributes declare the controls,
 * events, web-form methods and variables the node contributes to the generated object.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Helpers.Branding;
using Jalnora.SELDAZO.Common.Helpers.Branding.WebPanel;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.Collections;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Layout.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Types.Items;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts.InOut;
using Artech.Genexus.Common.Types.Collections.Grids;
using Artech.Genexus.Common.Types.Items.Grids;
using Jalnora.SELDAZO.Common.Helpers.GridState;
using Jalnora.SELDAZO.Common.Constants.GridState;
using Jalnora.SELDAZO.Common.Helpers.GridState.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.Layout;
using Artech.Genexus.Common.Layout.Data.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Browser = Common.DesignSystem.Behaviour.Support.Browser;
using Artech.Architecture.UI.Framework.Services.Actions;
using Artech.Architecture.UI.Framework.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Adaptive;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The names declared here are the keys later passed to GenerateKeyValue. For example,
    // "TableConditionalConfirm", "ButtonConfirmYes" and "ConfirmYes" all feed the
    // conditional-confirm fragment, so renaming one here changes what that fragment refers to.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Required, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Required, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Required, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Required, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false,
            "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
            InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    #region LanviRa Variables
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    #endregion
    #region PopOver Variables
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    #endregion
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region AbstractForms
        // Replaces the whole content of the ContentTable element with HTML from the child nodes
        // that implement IAbstractWebFormGenerator, kept in child order. Each child's output is
        // wrapped on both sides by HtmlBodySeparator. With two such children A and B the result is
        // separator, A, separator, separator, B, separator. With no such children the element is
        // left empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
        {
            XPathExpression xPathExpression = null;
            XmlNode xmlNode = null;
            StringBuilder sb = null;

            // The expression matches a table element anywhere in the document whose controlName
            // attribute equals ContentTable.
            xPathExpression = (XPathExpression)XPathUtils.GetNativeXpathExpression("//table[@controlName=\"ContentTable\"]");

            xmlNode = XPathUtils.GetTheNode(xmlDocument, xPathExpression);

            // The template must contain this table; without it there is nowhere to put the child
            // content, so generation stops with the abstract-form error text.
            if (xmlNode == null)
                throw new WebPanelDesignerException(K2BEditorTexts.InvalidHTMLABSTRACTFORMException);

            sb = new StringBuilder();

            // Children that do not implement IAbstractWebFormGenerator contribute nothing, not
            // even separators.
            foreach (BaseDesignerNode node in this)
            {
                if (node is IAbstractWebFormGenerator)
                {
                    sb.Append(HtmlBodySeparator);
                    sb.Append((node as IAbstractWebFormGenerator).GenerateHTML(webFormPart));
                    sb.Append(HtmlBodySeparator);
                }
            }

            // Assigning InnerXml parses the joined text. Every child fragment, together with the
            // separators, must therefore form well-formed XML content, or the assignment throws an
            // XmlException and the old content is kept.
            xmlNode.InnerXml = sb.ToString();

            // Hands the updated node back through the same expression, so the change reaches the
            // document that was passed in.
            XPathUtils.SetTheNode(xPathExpression, xmlNode, xmlDocument);
        }

        // Builds the hidden markup for the confirmation dialog, or returns null when the node has
        // no conditional confirm.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConditionalConfirmHiddenAbstractForm()
        {
            if (this.HasConditionalConfirm())
            {
                WebPanelDesignerSettings settings = GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb = new StringBuilder();

                // The nine arguments are positional and must line up with the placeholders of the
                // TextBlockConfirm template. In order they are: the table, dialog and inner-dialog
                // keys; the ConfirmMessage property text; the actions-table key; the Yes and No
                // button keys; and the ConfirmYes and ConfirmNo event keys. Reordering them puts
                // keys in the wrong slots.
                sb.AppendFormat(K2BAbstractForms.HiddenItems.TextBlockConfirm,
                                this.GenerateKeyValue("TableConditionalConfirm"), this.GenerateKeyValue("Section_CondConf_Dialog"), this.GenerateKeyValue("Section_CondConf_DialogInner"), this.GetPropertyValueString("ConfirmMessage"),
                                this.GenerateKeyValue("Confirm_Hidden_ActionsTable"), this.GenerateKeyValue("ButtonConfirmYes"), this.GenerateKeyValue("ButtonConfirmNo"),
                                this.GenerateKeyValue("ConfirmYes"), this.GenerateKeyValue("ConfirmNo"));
                return sb.ToString();
            }

            // Null tells UpdateConditionalConfirmAbstractForm to delete the placeholder instead of
            // filling it.
            return null;
        }

        // Swaps the ConditionalConfirm textblock placeholder for the confirmation markup, or
        // removes the placeholder when no markup is produced.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            string confirmHidden = null;
            XmlNode confirmNode = null;
            XPathExpression xPathExpression = null;

            confirmHidden = this.GenerateConditionalConfirmHiddenAbstractForm();

            xPathExpression = (XPathExpression)XPathUtils.GetNativeXpathExpression("//textblock[@controlName=\"ConditionalConfirm\"]");
            XmlNode hiddenNode = XPathUtils.GetTheNode(xmlDocument, xPathExpression);

            // The placeholder is required even when no confirmation is generated, because this
            // check runs before the removal branch.
            if (hiddenNode == null)
                throw new WebPanelDesignerException(K2BEditorTexts.NoNodeWithNameFormatException("ConditionalConfirm"));

            // Both null, returned when there is no conditional confirm, and an empty string lead
            // to removal. The form then keeps no empty textblock.
            if (string.IsNullOrEmpty(confirmHidden))
            {
                XPathUtils.RemoveTheNode(xPathExpression, xmlDocument);
                return;
            }

            // The fragment is loaded into a separate document, so it must have exactly one root
            // element; XmlDocument rejects text with several top-level elements.
            XmlDocument confirmNodeXml = new XmlDocument();
            confirmNodeXml.InnerXml = confirmHidden;
            // ImportNode with deep set to true copies the fragment's first node and all its
            // descendants into the target document. A node must belong to that document before
            // SetTheNode can place it there.
            confirmNode = xmlDocument.ImportNode(confirmNodeXml.FirstChild, true);

            XPathUtils.SetTheNode(xPathExpression, confirmNode, xmlDocument);
        }

        // Delegates directly to ShouldGenerateHiddenItems, so the abstract form follows the same
        // rule as the rest of the node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            return this.ShouldGenerateHiddenItems();
        }

        // Fills the HiddenItems placeholder with the helper-control container, any pop-over
        // controls and the form separators, or removes the placeholder when no hidden items are
        // needed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            StringBuilder sb = null;
            XPathExpression xPathExpression = null;

            XmlNode lineSeparatorUserControl = null;

            xPathExpression = (XPathExpression)XPathUtils.GetNativeXpathExpression("//textblock[@controlName=\"HiddenItems\"]");

            XmlNode hiddenItems = XPathUtils.GetTheNode(xmlDocument, xPathExpression);

            // As with ConditionalConfirm, the placeholder is checked before the removal decision,
            // so a template without it always fails here.
            if (hiddenItems == null)
                throw new WebPanelDesignerException(K2BEditorTexts.NoNodeWithNameFormatException("HiddenItems"));

            // When no hidden items are needed, the placeholder is deleted rather than left as an
            // empty textblock.
            if (!this.ShouldGenerateHiddenItemsAbstractForm())
            {
                XPathUtils.RemoveTheNode(xPathExpression, xmlDocument);
                return;
            }

            sb = new StringBuilder();

            // The container template is reused with its LanviRaTable class replaced by
            // "LanviRaTable_Invisible". This keeps the helper controls in the form while hiding
            // the table that holds them.
            sb.Append(Table_LineSeparator_ContextHelp_Container_Text.ToString().Replace(K2BFormRootNodeProperties.LanviRaTable, "LanviRaTable_Invisible"));

            // Pop-over controls are added after the container, so their order in the hidden area
            // follows the order of these appends.
            if (this.ShouldGenerateHiddenItems())
                sb.Append(this.GetAbstractPopOverControls());

            // The abstract separators come last, after the container and any pop-over controls.
            sb.Append(this.HtmlFormSeparatorsAbstract);

            XmlDocument lineSeparatorXml = new XmlDocument();
            // Container, pop-over controls and separators are parsed as one document. Their
            // concatenation must therefore form a single root element, or setting InnerXml throws
            // an XmlException.
            lineSeparatorXml.InnerXml = sb.ToString();

            // Only the first child of the parsed document is imported and inserted. Its
            // descendants come with it because the import is deep.
            lineSeparatorUserControl = xmlDocument.ImportNode(lineSeparatorXml.FirstChild, true);

            XPathUtils.SetTheNode(xPathExpression, lineSeparatorUserControl, xmlDocument);
        }

        #endregion

        #region AbstractFormsExtraTables
        /// <summary>
        /// Appends each generated form section to the document.
        /// </summary>
        /// <param name="xmlDocument">XML Document</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            // Each entry in htmlFormSections is parsed on its own, so every section must be a
            // well-formed fragment with one root element. An empty collection leaves the document
            // unchanged.
            foreach (String table in htmlFormSections)
            {
                XmlDocument mainNodeXml = new XmlDocument();
                mainNodeXml.InnerXml = table;
                XmlNode mainNode = xmlDocument.ImportNode(mainNodeXml.FirstChild, true);
                // Sections are appended in collection order as the last children of the document's
                // first child, so they follow everything already placed there.
                xmlDocument.FirstChild.AppendChild(mainNode);
            }
        }

        #endregion
    }
}
