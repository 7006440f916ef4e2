/*
 * Fills placeholders in the abstract form XML of a web panel designer root node. The methods that
 * look for a marked element build its XPath with GetModificableContent and, when the search finds
 * nothing, throw WebPanelDesignerException with a resource message instead of continuing. Content
 * comes from three sources: markup returned by child nodes implementing IAbstractWebFormGenerator,
 * markup strings built here from control, variable and method names looked up by key, and the
 * stored htmlFormSections strings. The confirm dialog, hidden items and section markup are each
 * parsed into a separate XmlDocument and imported before they are placed, because XmlNode
 * insertion only accepts nodes owned by the same document.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;

    using Artech.Architecture.Common.Objects;
    using Artech.Common.Diagnostics;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
    using Artech.Udm.Framework.References;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Collections.Wizard.Definition;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;

    using Process = System.Diagnostics.Process;
    using Container = Artech.Architecture.Common.Objects.Container;
    using Jalnora.SELDAZO.Common.Extensors;
    using Jalnora.SELDAZO.Common.Helpers;
    using LanviRa.Utils;
    using LanviRa.Utils.Helpers;
    using SELDAZOUtilsPart = global::LanviRa.Utils;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Text;

    // The keys used below with GetAttribute, GetVariableName and GetMethodName, such as
    // TableConditionalConfirm, ConfirmMessage, ButtonConfirmYes and ConfirmYes, are among the keys
    // these ControlDef, VariableDef and MethodDef attributes declare, each paired with a second
    // name string.
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Empties the SELDAZOErrorViewer element through UpdateEmptyElement only when
        // NeedErrorView is false. When the viewer is needed, the document is left untouched and no
        // lookup is made, so a template without the viewer element raises an error only in the
        // not-needed case. NoInlining keeps this method, like the others here, from being inlined
        // into its callers by the JIT.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            if (!NeedErrorView)
            {
                XPathExpression expression = GetModificableContent("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
                // SelectNodes takes the expression's string form. A count of zero means the
                // template lacks the element, and that is treated as an error rather than silently
                // skipped.
                if (xmlDocument.SelectNodes(expression.Expression).Count != 0)
                {
                    this.UpdateEmptyElement(xmlDocument, expression);
                }
                else
                {
                    throw new WebPanelDesignerException(Properties.Resources.UpdateErrorViewerFailed);
                }
            }
        }

        // Rebuilds the ContentTable element. It adds one tr per child node that implements
        // IAbstractWebFormGenerator, in ChildNodesCollection order, and the child's
        // AbstractGetForm output becomes that row's contents. Children that don't implement the
        // interface add nothing. If no child qualifies, the built string is empty, so the InnerXml
        // assignment removes the table's existing children before UpdateElement runs.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
        {
            XPathExpression expression = GetModificableContent("//table[@controlName=\"ContentTable\"]");
            // Only the first match is used. A null result means the template has no ContentTable,
            // and the method throws.
            XmlNode node = xmlDocument.SelectSingleNode(expression.Expression);
            if (node != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (BaseDesignerNode childNode in ChildNodesCollection)
                {
                    if (childNode is IAbstractWebFormGenerator)
                    {
                        sb.Append("<tr>");
                        // The child's markup goes between the tr tags unchanged. Whatever it
                        // returns must keep the joined fragment well-formed XML, or the InnerXml
                        // assignment below throws XmlException.
                        sb.Append((childNode as IAbstractWebFormGenerator).AbstractGetForm(webFormPart));
                        sb.Append("</tr>");
                    }
                }
                // The rows are joined into one string and assigned as the node's markup, then handed
                // to UpdateElement; each child contributes the cells of exactly one row.
                node.InnerXml = sb.ToString();
                // The node passed here was found in xmlDocument itself and has already been
                // changed in place. Unlike the other update methods, no ImportNode step is needed.
                this.UpdateElement(xmlDocument, expression, node);
            }
            else
            {
                throw new WebPanelDesignerException(Properties.Resources.UpdateContentTableFailed);
            }
        }

        // Builds the hidden conditional-confirm dialog markup. An outer table holds a div, and
        // inside it a table with the ConfirmMessage textblock in one row and a nested table of the
        // two buttons in the next. Returns null when HasConditionalConfirm is false, and
        // UpdateConditionalConfirmAbstractForm reads that null as an instruction to empty the
        // placeholder.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConditionalConfirmHiddenAbstractForm()
        {
            if (this.HasConditionalConfirm())
            {
                // Get Settings
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                // Placeholders 0 to 6 take control and variable names; 7 and 8 take the event
                // names for the two buttons. The doubled braces are format escapes. With an event
                // name such as EvYes, the first button gets args='{ EventName: "EvYes" }', while a
                // single brace would make AppendFormat throw FormatException. The names are
                // inserted without escaping, so they must not contain quotes or angle brackets,
                // because the result is later parsed as XML.
                sb.AppendFormat(
                    "<table controlName=\"{0}\" includetableplaceholdertags='true'>" +
                    "<tbody>" +
                    "<tr>" +
                    "<td><div controlName=\"{1}\">" +
                    "<table controlName=\"{2}\">" +
                    "<tbody>" +
                    "<tr>" +
                    "<td><textblock controlName=\"{3}\"></textblock></td>" +
                    "</tr>" +
                    "<tr>" +
                    "<td><table controlName=\"{4}\">" +
                    "<tbody>" +
                    "<tr>" +
                    "<td><container type=\"Button\" controlName=\"{5}\" args='{{ EventName: \"{7}\" }}'></container></td>" +
                    "<td><container type=\"Button\" controlName=\"{6}\" args='{{ EventName: \"{8}\" }}'></container></td>" +
                    "</tr>" +
                    "</tbody></table></td>" +
                    "</tr>" +
                    "</tbody>" +
                    "</table>" +
                    "</div></td>" +
                    "</tr>" +
                    "</tbody>" +
                    "</table>",
                    this.GetAttribute("TableConditionalConfirm"),
                    this.GetAttribute("Section_CondConf_Dialog"),
                    this.GetAttribute("Section_CondConf_DialogInner"),
                    this.GetVariableName("ConfirmMessage"),
                    this.GetAttribute("Confirm_Hidden_ActionsTable"),
                    this.GetAttribute("ButtonConfirmYes"),
                    this.GetAttribute("ButtonConfirmNo"),
                    this.GetMethodName("ConfirmYes"),
                    this.GetMethodName("ConfirmNo"));

                return sb.ToString();
            }

            return null;
        }

        // Replaces the ConditionalConfirm textblock placeholder with the generated dialog, or
        // empties the placeholder when no dialog is generated. The markup is generated before the
        // placeholder lookup, so it is built even when the lookup then fails and the method
        // throws.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            string contentConditionalConfirm = GenerateConditionalConfirmHiddenAbstractForm();
            XPathExpression expression = GetModificableContent("//textblock[@controlName=\"ConditionalConfirm\"]");

            if (xmlDocument.SelectNodes(expression.Expression).Count != 0)
            {
                // IsNullOrEmpty covers the null returned when the node has no conditional confirm.
                if (string.IsNullOrEmpty(contentConditionalConfirm))
                {
                    this.UpdateEmptyElement(xmlDocument, expression);
                }
                else
                {
                    XmlDocument xmlDocHTMLConditionalConfirm = new XmlDocument();
                    // LoadXml requires a single root element. The generated markup's outer table
                    // is that root, so it becomes DocumentElement.
                    xmlDocHTMLConditionalConfirm.LoadXml(contentConditionalConfirm);
                    // The whole dialog subtree is deep-copied into xmlDocument, because XmlNode
                    // insertion methods reject nodes owned by another document.
                    XmlNode node = xmlDocument.ImportNode(xmlDocHTMLConditionalConfirm.DocumentElement, true);
                    this.UpdateElement(xmlDocument, expression, node);
                }
            }
            else
            {
                throw new WebPanelDesignerException(Properties.Resources.UpdateConditionalConfirmFailed);
            }
        }

        // True when GetPopOverControls reports at least one control. This count is the only
        // condition that decides whether the hidden items table is generated.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            return this.GetPopOverControls().Count > 0;
        }

        // Replaces the HiddenItems textblock placeholder with a table whose class is
        // LanviRaTable_Invisible and whose single cell holds the abstract pop-over controls
        // markup. When there are no pop-over controls, the placeholder is emptied instead. A
        // template without the placeholder throws in either case.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression expression = GetModificableContent("//textblock[@controlName=\"HiddenItems\"]");
            if (xmlDocument.SelectNodes(expression.Expression).Count != 0)
            {
                if (this.ShouldGenerateHiddenItemsAbstractForm())
                {
                    StringBuilder sb = new StringBuilder();
                    // These opening tags must stay paired with the closing string appended after
                    // the pop-over markup, so that tempDoc can parse the whole string as one root
                    // table.
                    sb.Append(string.Format("<table controlName=\"{0}\" class=\"{1}\"><tbody><tr><td>", this.GetAttribute("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
                    if (this.GetPopOverControls().Count > 0)
                    {
                        sb.Append(this.GetAbstractPopOverControls());
                    }
                    sb.Append("</td></tr></tbody></table>");

                    // Parsing in a separate document means malformed pop-over markup fails here
                    // with XmlException before this method changes xmlDocument.
                    XmlDocument tempDoc = new XmlDocument();
                    tempDoc.LoadXml(sb.ToString());

                    XmlNode node = xmlDocument.ImportNode(tempDoc.DocumentElement, true);
                    this.UpdateElement(xmlDocument, expression, node);
                }
                else
                {
                    this.UpdateEmptyElement(xmlDocument, expression);
                }
            }
            else
            {
                throw new WebPanelDesignerException(Properties.Resources.UpdateHiddenItemsFailed);
            }
        }

        // Appends every stored section string at the end of the document element, after its
        // existing children, in the order htmlFormSections enumerates them. Unlike the other
        // methods, it looks up no placeholder and throws no exception of its own. Each string must
        // be well-formed XML with one root element, or LoadXml throws XmlException, and any
        // sections parsed before the failing one stay appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            foreach (var section in this.htmlFormSections)
            {
                XmlDocument xmlSection = new XmlDocument();
                xmlSection.LoadXml(section);
                // Each section is deep-imported first, because AppendChild rejects a node that
                // belongs to a different XmlDocument.
                XmlNode nodeBody = xmlDocument.ImportNode(xmlSection.DocumentElement, true);
                xmlDocument.DocumentElement.AppendChild(nodeBody);
            }
        }
    }
}
