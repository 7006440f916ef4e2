/*
 * Fills in or removes placeholder nodes in an abstract layout XML document for a web form. Each
 * Update method finds its placeholder with an XPath on the controlName attribute and throws
 * WebPanelDesignerException if the placeholder is needed but absent. It then either removes the
 * placeholder with RemoveXmlNode, or builds markup and hands the result to UpdateXmlNode. The only
 * state the methods share is the XmlDocument passed in. Generated markup is either parsed in place
 * through InnerXml, or parsed into a separate XmlDocument and imported, so every fragment built
 * here has to be well-formed XML.
 */
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The markup below refers to controls and methods by the first argument of these declarations.
    // For example, GetControlName("ButtonConfirmYes") and GetMethodName("ConfirmYes") match the
    // entries here, so renaming a first argument means renaming every lookup that uses it.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.UserEvent, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType_Enum.UserEvent, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.UserEvent, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
    [CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
    [CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType_Enum.UserEvent, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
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
    [CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Standard, "Start", false)]
    [CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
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
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Removes the error viewer placeholder only when NeedErrorView is false. When it is true
        // the document is left untouched, and a missing placeholder goes unreported.
        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            if (!NeedErrorView)
            {
                // Only the expression string is used for the lookup, while the compiled expression
                // itself goes to RemoveXmlNode.
                XPathExpression xPathExpression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
                // Checking before removal means a layout that lacks the SELDAZOErrorViewer
                // placeholder fails with a descriptive exception instead of silently producing no
                // change.
                if (xmlDocument.SelectSingleNode(xPathExpression.Expression) == null)
                    throw new WebPanelDesignerException("Can not parse from Layout object the node for the Abstract Error Viewer.");
                RemoveXmlNode(xPathExpression, xmlDocument);
            }

        }

        // Rebuilds the body of the ContentTable placeholder with one table row per child that
        // implements IAbstractWebFormGenerator, in Children order. Other children add nothing. For
        // example, with three children of which two are generators, the table gets exactly two
        // rows. With no qualifying children the table is left with empty content.
        private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
        {
            XPathExpression xPathExpression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
            XmlNode xmlNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
            // A missing ContentTable is treated as a broken layout and aborts generation.
            if (xmlNode == null)
                throw new WebPanelDesignerException("Can not parse from Layout object the node for the content.");

            StringBuilder xmlInnerXml = new StringBuilder();
            foreach (BaseDesignerNode childNode in Children)
            {
                // Children that do not produce abstract form markup are skipped rather than
                // rendered as empty rows.
                if (childNode is IAbstractWebFormGenerator)
                {
                    // Each child fragment is wrapped in its own row and cell, so the string
                    // assigned below must parse as XML content: a malformed child fragment makes
                    // the InnerXml assignment throw.
                    xmlInnerXml.Append("<tr><td>");
                    xmlInnerXml.Append(XmlHelper.GetXmlInnerXml(childNode as IAbstractWebFormGenerator, webFormPart));
                    xmlInnerXml.Append("</td></tr>");
                }
            }

            // Assigning InnerXml discards whatever the placeholder table held before, so repeated
            // runs do not accumulate rows.
            xmlNode.InnerXml = xmlInnerXml.ToString();

            // The same node, now holding the new rows, is passed back with its XPath so
            // UpdateXmlNode can apply it to the document.
            UpdateXmlNode(xPathExpression, xmlNode, xmlDocument);
        }

        // Builds the hidden conditional confirmation dialog as an XML string, or returns null when
        // HasConditionalConfirm is false. The result is a single outer div: a hidden table
        // container holding a dialog section with the message text and a two-button table. The Yes
        // and No buttons call the ConfirmYes and ConfirmNo method names on click.
        private string GenerateConditionalConfirmHiddenAbstractForm()
        {
            if (HasConditionalConfirm())
            {
                Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings webPanelDesignerSettings = Part.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                StringBuilder divConditionalConfirmHiddenAbstract = new StringBuilder();
                // The outer div carries display:none, so the whole confirmation block is hidden in
                // the rendered layout.
                divConditionalConfirmHiddenAbstract.AppendFormat(@"<div id=""{0}"" controlName=""{0}"" data-gx-control-type=""table"" class=""LanviRaTable_ConditionalConfirm"" style=""display:none"">", GetControlName("TableConditionalConfirm"));

                divConditionalConfirmHiddenAbstract.AppendFormat("<tr><td>");
                divConditionalConfirmHiddenAbstract.AppendFormat(@"<div id=""{0}"" controlName=""{0}"" class=""LanviRaTable_ConditionalConfirm_Dialog"" style=""height:auto; display:none;"">", GetControlName("Section_CondConf_Dialog"));
                // A numeric character reference is used for the non-breaking space because
                // XmlDocument rejects the HTML-only named entity when this string is parsed later.
                divConditionalConfirmHiddenAbstract.AppendFormat("&#160;");
                // The span id is the inner section's control name plus "_Text", and its content is
                // the generated variable name for ConfirmMessage rather than a message value.
                divConditionalConfirmHiddenAbstract.AppendFormat("<div id=\"{0}\" controlName=\"{0}\"><p class=\"LanviRaTable_ConditionalConfirm_Text\"><span id=\"{0}_Text\">{1}</span></p></div>", GetControlName("Section_CondConf_DialogInner"), GetVariableName("ConfirmMessage"));
                divConditionalConfirmHiddenAbstract.AppendFormat(@"<table id=""{0}"" controlName=""{0}"" class=""LanviRaTable_ConditionalConfirm_Buttons"" style=""display: block;""><TR>", GetControlName("Confirm_Hidden_ActionsTable"));
                divConditionalConfirmHiddenAbstract.AppendFormat(@"<TD id=""{0}"" controlName=""{0}"" class=""LanviRaTable_Invisible"">", GetControlName("ButtonConfirmYes"));
                divConditionalConfirmHiddenAbstract.AppendFormat(@"<input id=""{0}"" class=""LanviRaButton_Primary"" type=""button"" onclick=""{1}"" />", GetControlName("ButtonConfirmYes"), GetMethodName("ConfirmYes"));
                divConditionalConfirmHiddenAbstract.AppendFormat("</TD>");
                divConditionalConfirmHiddenAbstract.AppendFormat(@"<TD id=""{0}"" controlName=""{0}"" class=""LanviRaTable_Invisible"">", GetControlName("ButtonConfirmNo"));
                divConditionalConfirmHiddenAbstract.AppendFormat(@" <input id=""{0}"" class=""LanviRaButton_Secondary"" type=""button"" onclick=""{1}"" />", GetControlName("ButtonConfirmNo"), GetMethodName("ConfirmNo"));
                divConditionalConfirmHiddenAbstract.AppendFormat("</TD>");
                divConditionalConfirmHiddenAbstract.AppendFormat("</TR></table>");
                divConditionalConfirmHiddenAbstract.AppendFormat(@"</div>");
                divConditionalConfirmHiddenAbstract.AppendFormat("</td></tr>");
                // This closes the outer div. Every element opened above is closed in reverse
                // order, leaving exactly one root element, which the parse in
                // UpdateConditionalConfirmAbstractForm requires.
                divConditionalConfirmHiddenAbstract.AppendFormat("</div>");

                return divConditionalConfirmHiddenAbstract.ToString();
            }

            // Null signals that no confirmation markup exists, which the caller treats as a
            // request to remove the placeholder.
            return null;
        }

        // Replaces the ConditionalConfirm textblock with the generated dialog, or removes the
        // textblock when there is none. The placeholder must exist in either case, so a layout
        // without it always throws.
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            // The markup is generated before the placeholder check, so an exception raised while
            // generating it surfaces before the layout is validated.
            string conditionalConfirmHiddenAbstract = GenerateConditionalConfirmHiddenAbstractForm();

            XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
            if (xmlDocument.SelectSingleNode(xPathExpression.Expression) == null)
                throw new WebPanelDesignerException("Can not parse from Layout object the node for the conditional confirm.");

            // IsNullOrEmpty covers the null return from
            // GenerateConditionalConfirmHiddenAbstractForm.
            if (string.IsNullOrEmpty(conditionalConfirmHiddenAbstract))
            {
                RemoveXmlNode(xPathExpression, xmlDocument);
            }
            else
            {
                // The markup is parsed into its own document first, so a malformed fragment throws
                // here instead of corrupting the layout document.
                XmlDocument divDocument = new XmlDocument();
                divDocument.InnerXml = conditionalConfirmHiddenAbstract;
                // ImportNode is required because XmlDocument refuses to insert a node owned by
                // another document. The deep flag copies the whole dialog subtree, not just the
                // outer div.
                XmlNode divNode = xmlDocument.ImportNode(divDocument.DocumentElement, true);
                UpdateXmlNode(xPathExpression, divNode, xmlDocument);
            }
        }

        // Hidden items are generated only for wizard forms.
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            return IsWizard();
        }

        // For wizards, replaces the HiddenItems textblock with an invisible container div holding
        // the pop-over controls. For every other form it removes the textblock. As with the other
        // placeholders, a missing HiddenItems node throws before either branch runs.
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
            XmlNode hiddenItemNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
            if (hiddenItemNode == null)
                throw new WebPanelDesignerException("Can not parse from Layout object the node for the hidden items.");

            if (ShouldGenerateHiddenItemsAbstractForm())
            {
                StringBuilder hiddenItemsInnerXml = new StringBuilder();
                // The container uses the Table_LineSeparator_ContextHelp_Container control name
                // and the LanviRaTable_Invisible class, so it does not show in the layout.
                hiddenItemsInnerXml.AppendFormat(@"<div id=""{0}"" controlName=""{0}"" class=""{1}"">", GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible");

                if (IsWizard())
                    hiddenItemsInnerXml.Append(GetAbstractPopOverControls());

                // Closing the container keeps a single root element for the separate document
                // created next.
                hiddenItemsInnerXml.AppendFormat("</div>");

                XmlDocument hiddenItemsDocument = new XmlDocument();
                hiddenItemsDocument.InnerXml = hiddenItemsInnerXml.ToString();
                // The variable now refers to the imported container, not the original placeholder.
                // UpdateXmlNode locates the placeholder again through the XPath.
                hiddenItemNode = xmlDocument.ImportNode(hiddenItemsDocument.DocumentElement, true);
                UpdateXmlNode(xPathExpression, hiddenItemNode, xmlDocument);
            }
            else
            {
                // Non-wizard forms drop the placeholder entirely instead of keeping an empty
                // textblock.
                RemoveXmlNode(xPathExpression, xmlDocument);
            }
        }
    }
}
