/*
 * Fills the named placeholders of an XML form template for a WebForm node's abstract web form. The
 * placeholders are the error viewer, the content table, the conditional-confirm dialog and the
 * hidden-items table. Each Update method finds its placeholder by an XPath on controlName. It then
 * fills the placeholder through UDMUpdateField or removes it through UDMDeleteField. A missing
 * placeholder raises WebPanelDesignerException, except the error viewer, which is only checked
 * when it must be deleted. Generated fragments are parsed into a separate XmlDocument and imported
 * before insertion. Control, variable and method names come from the definition attributes on the
 * class, through the GetNode...Name lookups.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Entities;
using LanviRa.CodeParse;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WWP;
using Jalnora.SELDAZO.Common.Utils;
using LanviRa.Discovery.Tracker;
using LanviRa.Utils;
using Jalnora.SELDAZO.Api.Dashboard.EfficiencyKPIs;
using Jalnora.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using System.Web;
using Jalnora.Udm.Framework.Expressions;
using LanviRa.Utils.Exceptions;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Core.Common.Types;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Udm.Framework;

using LanviRa.Resources;
using Jalnora.Genexus.Common.Collections;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Architecture.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.FormWizard;
using LanviRa.Casts;
using Jalnora.SELDAZO.Common.Constructors;


using Jalnora.Common.Framework.Storage;

using Jalnora.Genexus.Misc;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef pairs a logical key with a declared name. The
    // methods below pass keys such as "TableConditionalConfirm" or "ConfirmMessage" to
    // GetNodeControlName, GetNodeVariableName and GetNodeMethodName. Renaming a key here must be
    // matched at every lookup that uses it. Some declared names differ from their keys, for
    // example the key "Section_CondConf_DialogInner" is declared with
    // "Section_CondConf_Dialog_Inner".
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
    [MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Global, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Global, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Global, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Global, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Global, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Global, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Global, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Global, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Global, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Global, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Global, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Global, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Global, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Global, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Global, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Global, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Global, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Global, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Global, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Global, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Global, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Global, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Global, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Global, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Global, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Global, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Global, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Global, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Global, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Global, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Global, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Global, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region IAbstractWebFormGenerator Members		
        // Deletes the SELDAZOErrorViewer from the template when this form does not need an error
        // view; when it does, the template is left unchanged.
        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            if (!this.NeedErrorView)
            {
                // The expression matches any errorviewer element whose controlName is
                // SELDAZOErrorViewer. The same compiled expression is used for the count check and
                // is handed to UDMDeleteField.
                XPathExpression xpSectionScript = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
                if (xmlDocument.SelectNodes(xpSectionScript.Expression).Count != 0)
                {
                    UDMDeleteField(xpSectionScript, xmlDocument);
                }
                else
                {
                    // A template without the viewer only fails here, when the viewer has to be
                    // removed. With NeedErrorView true, a missing viewer raises nothing.
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException("SELDAZOErrorViewer");
                }
            }
        }

        // Rebuilds the template's ContentTable from this node's children. Every child that
        // implements IAbstractWebFormGenerator renders its own abstract form, and those pieces are
        // joined into the table's content. Without a ContentTable the generation stops with an
        // exception.
        private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
        {
            XPathExpression xpContent = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
            XmlNode contentNode = xmlDocument.SelectSingleNode(xpContent.Expression);
            if (contentNode != null)
            {
                StringBuilder propertyValue = new StringBuilder();
                // Enumerating the node yields its children in order, so child order sets the order
                // of the content. Children that don't implement the interface contribute nothing.
                foreach (BaseDesignerNode baseDesignerNode in this)
                {
                    if ((baseDesignerNode is IAbstractWebFormGenerator))
                    {
                        // Each piece is wrapped in two line breaks on each side. With generator
                        // children A and B the text is two breaks, A, four breaks, B, two breaks.
                        propertyValue.Append(SELDAZOAreaConstants.HTML_CORRECT_LINEBREAK);
                        propertyValue.Append(SELDAZOAreaConstants.HTML_CORRECT_LINEBREAK);
                        propertyValue.Append(((IAbstractWebFormGenerator)baseDesignerNode).GetAbstractWebForm(webFormPart));
                        propertyValue.Append(SELDAZOAreaConstants.HTML_CORRECT_LINEBREAK);
                        propertyValue.Append(SELDAZOAreaConstants.HTML_CORRECT_LINEBREAK);
                    }
                }

                // Setting InnerXml parses the joined text, so all child fragments together must be
                // well-formed XML or an XmlException is thrown. Whatever the table held before is
                // replaced. If no child is a generator, nothing is appended and the table is left
                // with no content.
                contentNode.InnerXml = propertyValue.ToString();
                UDMUpdateField(xpContent, contentNode, xmlDocument);
            }
            else
            {
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException("Undefined Content area");
            }
        }

        // Builds the markup for the conditional-confirm dialog: a table holding the dialog
        // sections, the ConfirmMessage variable and the Yes and No buttons wired to the ConfirmYes
        // and ConfirmNo events. Returns null when the form has no conditional confirm, and the
        // caller takes that as the signal to delete the placeholder.
        string GenerateConditionalConfirmHiddenAbstractForm()
        {
            // Code required to generate the hidden items for the confirm conditional dialog
            if (this.HasConditionalConfirm())
            {
                WebPanelDesignerSettings settings = this.FormPart.GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder result = new StringBuilder();

                // GetConditionalConfirmTable appends its markup to result. Every name is resolved
                // from an attribute key, so the dialog uses the same names that the attribute
                // declarations give this node.
                GetConditionalConfirmTable(result,
                    GetNodeControlName("TableConditionalConfirm"),
                    GetNodeControlName("Section_CondConf_Dialog"),
                    GetNodeControlName("Section_CondConf_DialogInner"),
                    GetNodeVariableName("ConfirmMessage"),
                    GetNodeControlName("Confirm_Hidden_ActionsTable"),
                    GetNodeControlName("ButtonConfirmYes"),
                    GetNodeControlName("ButtonConfirmNo"),
                    GetNodeMethodName("ConfirmYes"),
                    GetNodeMethodName("ConfirmNo"));

                return result.ToString();
            }
            return null;
        }

        // Replaces or removes the ConditionalConfirm textblock placeholder, depending on whether
        // the dialog markup was produced.
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            // The markup is generated before the placeholder check, so it is built even when the
            // method ends in the exception below.
            string hiddenInsert = GenerateConditionalConfirmHiddenAbstractForm();

            // remove conditional confirm position if not required
            XPathExpression xpConditionalConfirm = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

            if (xmlDocument.SelectNodes(xpConditionalConfirm.Expression).Count != 0)
            {
                // A null or empty result means no conditional confirm is needed, so the
                // placeholder is deleted instead of filled.
                if (!String.IsNullOrEmpty(hiddenInsert))
                {
                    XmlDocument hidden = new XmlDocument();
                    // LoadXml requires the generated markup to have exactly one root element.
                    hidden.LoadXml(hiddenInsert);
                    // ImportNode with deep set to true copies the whole dialog subtree into
                    // xmlDocument's context. Nodes owned by the temporary document cannot be
                    // inserted into the template directly.
                    XmlNode hiddenNode = xmlDocument.ImportNode(hidden.DocumentElement, true);
                    UDMUpdateField(xpConditionalConfirm, hiddenNode, xmlDocument);
                }
                else
                {
                    UDMDeleteField(xpConditionalConfirm, xmlDocument);
                }
            }
            else
            {
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException("Undefined ConditionalConfirm");
            }
        }

        // Fills the HiddenItems placeholder with an invisible container table, or deletes the
        // placeholder when nothing hidden is needed. The placeholder must exist in every template,
        // otherwise generation stops with an exception.
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            // Code required to generate hidden items used in all templates
            XPathExpression xpHiddenItems = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
            if (xmlDocument.SelectNodes(xpHiddenItems.Expression).Count != 0)
            {
                if (ShouldGenerateHiddenItemsAbstractForm())
                {
                    StringBuilder hiddenItems = new StringBuilder();
                    // AddLineSeparatorControls writes the container table under the resolved
                    // "Table_LineSeparator_ContextHelp_Container" name with the class
                    // "LanviRaTable_Invisible". The explicit "</table>" appended later closes it,
                    // so this output must leave the table open or LoadXml fails.
                    hiddenItems.Append(AddLineSeparatorControls(this.GetNodeControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

                    if (ShouldGenerateHiddenItemsAbstractForm())
                    {
                        // The popover controls are placed inside the same container, after the
                        // line-separator controls and before the closing tag.
                        hiddenItems.Append(this.GetAbstractPopOverControls());
                    }
                    hiddenItems.Append("</table>");

                    XmlDocument hidden = new XmlDocument();
                    // As with the confirm dialog, the text is parsed on its own and then imported
                    // with its whole subtree. It must form a single well-formed table element.
                    hidden.LoadXml(hiddenItems.ToString());
                    XmlNode hiddenNode = xmlDocument.ImportNode(hidden.DocumentElement, true);
                    UDMUpdateField(xpHiddenItems, hiddenNode, xmlDocument);
                }
                else
                {
                    UDMDeleteField(xpHiddenItems, xmlDocument);
                }
            }
            else
            {
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException("Undefined HiddenItems");
            }
        }

        // Hidden items are needed when there is a conditional confirm or at least one
        // line-separator control. For example, with no conditional confirm and a count of 0 the
        // result is false and the placeholder is deleted. With a conditional confirm but no line
        // separators the container is still built and holds only the popover controls.
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            return HasConditionalConfirm() || LineSeparatorControlsList.Get.Count > 0;
        }
        #endregion		

    }
}
