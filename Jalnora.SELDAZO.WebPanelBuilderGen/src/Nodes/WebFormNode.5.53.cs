/*
 * Post-processes the XML of a web form built for this designer node. CleanupRedundantTables keeps
 * scanning the document and collapses or deletes wrapper table elements that have no styling, no
 * responsive sizes and no protected control name. It starts a fresh scan after each change until a
 * full scan changes nothing. The WP2.0 compatibility helpers edit an abstract form document: they
 * set or remove the Title text block, drop the K2BErrorViewer when no error view is needed, and
 * refill ContentTable with markup from the child nodes. NonDeletableTables holds the control names
 * that the cleanup must leave in place, so it has to hold a list before the cleanup runs.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Navigation;
using Artech.Architecture.UI.Framework.DesignTimeCode;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.WinForms.Preview;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structures;
using Artech.Core.UIParts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Compatibility;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.UIParts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Compatibility;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutGenAbstractors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Wizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.RulesEngine.GenexusUI;
using Jalnora.SELDAZO.ObjectDesigner.RulesEngine.DynamicGeneration;
using Jalnora.SELDAZO.Common.Helpers.RestClient;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common.Sdt;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Translator;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes register the node as "WebForm", with Title as its caption property. They
    // also declare the controls, methods and variables the node contributes. Each declaration
    // pairs a key with the name used in the generated form, and names such as
    // "K2BFilterValuesSDT_{InternalName}" embed a placeholder, so the generated name can differ
    // per node.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "I_ButtonConfirmNo", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "PopOver_UC", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "PopOver_Section", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "TableConditionalConfirm", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebControl, ControlVisibilityType_Enum.VisibleOnWebControl, "Section_CondConf_Dialog_Inner", true)]
    [MethodDef("StartPage", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Body, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Body, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Body, MethodVisibilityType_Enum.PublicNoGizmo, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("Start", MethodType_Enum.Body, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Body, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Body, MethodVisibilityType_Enum.PublicNoGizmo, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Body, MethodVisibilityType_Enum.PublicNoGizmo, "'ConfirmNo'", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        #region Methods

        // Only tables whose direct parent is not an item, group, grid or layout element are
        // candidates. A candidate stays if its own controlName is protected, if it has a class
        // attribute, or if its responsiveSizes holds anything other than "[]" (a missing attribute
        // counts as empty). Otherwise, exactly one child matching NON_TABLE_XPATH_EXPRESSION
        // replaces the table with that child, zero matches delete the table, and two or more keep
        // it.
        private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
        {
            // When set, the scan that just ended changed the tree, so the document must be queried
            // again from the top.
            bool needsRepass;
            // Taken as an array once per call, so every pass checks against the same set of names
            // even if the property is reassigned meanwhile.
            var tables = GetNonDeletableTables();
            do
            {
                // Each pass either stops at its first change or finishes without one. Every change
                // takes one table element out of the document, so the number of passes is bounded
                // by the number of tables.
                needsRepass = false;
                // The loop breaks right after changing the tree instead of continuing over a node
                // list that was selected before the change. A nested wrapper that only becomes
                // redundant after its inner table is unwrapped is caught by the next pass.
                foreach (XmlNode redundantTable in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
                {
                    XmlAttribute controlName = redundantTable.Attributes["controlName"];
                    if (controlName != null && tables.Contains(controlName.Value))
                        continue;
                    if (redundantTable.Attributes["class"] != null)
                        continue;
                    XmlAttribute responsiveSizes = redundantTable.Attributes["responsiveSizes"];
                    // Example: responsiveSizes="[]" lets the table be considered, while any other
                    // value, even an empty string, keeps it.
                    if (responsiveSizes != null && responsiveSizes.Value != "[]")
                        continue;

                    // Only children matching this expression decide the outcome. Content that does
                    // not match is not counted, and it is discarded with the table when the table
                    // is replaced or removed.
                    XmlNodeList tableChildren = redundantTable.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
                    if (tableChildren.Count == 1)
                    {
                        // Even an unstyled single-child wrapper stays if any descendant carries a
                        // protected controlName. For example, a wrapper around a cell that
                        // contains a table named in NonDeletableTables is left alone. Reading
                        // child.Attributes["controlName"].Value does not hit a missing attribute
                        // because the selection already requires @controlName.
                        if (tables.Any(name => redundantTable.SelectNodes(".//*[@controlName]").Cast<XmlNode>().Any(child => child.Attributes["controlName"].Value == name)))
                            continue;
                        XmlNode tableChildNode = tableChildren[0];
                        // ReplaceChild takes the child out of the table and puts it where the
                        // table stood, so the child keeps its subtree and the wrapper disappears.
                        redundantTable.ParentNode.ReplaceChild(tableChildNode, redundantTable);
                        needsRepass = true;
                        break;
                    }
                    else if (tableChildren.Count == 0)
                    {
                        // The same descendant protection applies before a table with no matching
                        // children is deleted together with everything inside it.
                        if (tables.Any(name => redundantTable.SelectNodes(".//*[@controlName]").Cast<XmlNode>().Any(child => child.Attributes["controlName"].Value == name)))
                            continue;
                        // Deleting changes the node set that SelectNodes returned, which is why
                        // the scan restarts rather than moving on to the next entry.
                        redundantTable.ParentNode.RemoveChild(redundantTable);
                        needsRepass = true;
                        break;
                    }
                }
            } while (needsRepass);
        }

        // Control names of tables that CleanupRedundantTables must neither unwrap nor delete,
        // whether they are the candidate itself or anywhere below it.
        public List<string> NonDeletableTables { get => _ndt; set => _ndt = value; }
        // Calls ToArray on the stored list, so the list must be non-null when cleanup starts.
        private string[] GetNonDeletableTables() => NonDeletableTables.ToArray();
        #region Compatibility with WP2.0

        // With an empty or null Title, the Title text block is handed to RemoveNodes and the
        // method returns without updating any caption. With a title, the block must exist and must
        // carry a caption attribute. Its caption is overwritten and the node is written back
        // through UpdateNode. A missing block raises WebPanelDesignerException.
        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression expr = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
            if (string.IsNullOrEmpty(Title))
            {
                RemoveNodes(expr, xmlDocument);
                return;
            }
            // expr.Expression passes the compiled expression's source text, so the lookup matches
            // the same nodes that RemoveNodes and UpdateNode receive.
            XmlNode titleNode = xmlDocument.SelectSingleNode(expr.Expression);
            if (titleNode != null)
            {
                titleNode.Attributes["caption"].Value = Title;
                UpdateNode(expr, titleNode, xmlDocument);
            }
            else
            {
                // The exception message is looked up through TranslationIdUtils.CompatibleName
                // with a text key, so the Spanish literal is paired with that key.
                throw new WebPanelDesignerException(TranslationIdUtils.CompatibleName("No se encontró el nodo textblock con atributo controlName=\"Title\"", _TXT023471FFBC9340AE9D8E96DD81BD1A07));
            }
        }

        // When NeedErrorView is true, the document is left unchanged. Otherwise the template must
        // contain at least one K2BErrorViewer error viewer, or a WebPanelDesignerException is
        // thrown. All viewers matching the expression are then passed to RemoveNodes.
        private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
        {
            if (NeedErrorView)
                return;

            XPathExpression exprErrorViewer = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");
            XmlNodeList errorViewerNodeList = xmlDocument.SelectNodes(exprErrorViewer.Expression);
            // The count check makes a template without the viewer an error rather than a silent
            // no-op.
            if (errorViewerNodeList.Count == 0)
            {
                throw new WebPanelDesignerException(TranslationIdUtils.CompatibleName("No se encontró el nodo errorviewer con atributo controlName=\"K2BErrorViewer\".", _TXT254A22B7A7DB46DEA75DA7B8E388F359));
            }
            RemoveNodes(exprErrorViewer, xmlDocument);
        }

        // Replaces the whole content of the table named ContentTable with the concatenated
        // ToCS(webFormPart) output of this node's children. Whatever the template had inside
        // ContentTable is lost. A missing ContentTable raises WebPanelDesignerException before
        // anything is changed.
        private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
        {
            XPathExpression expr = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");

            XmlNode node = xmlDocument.SelectSingleNode(expr.Expression);
            if (node == null)
            {
                throw new WebPanelDesignerException(TranslationIdUtils.CompatibleName("No se encontró el nodo con atributo name=\"ContentTable\".", _TXT99576BAD419135D80F82B96009A6E8C5));
            }

            // Node updating
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Children are visited in enumeration order, and their fragments are appended in that
            // same order. Children that do not implement IAbstractWebFormGenerator add nothing, so
            // with no such children ContentTable ends up empty.
            foreach (var node2 in this)
            {
                if (node2 is IAbstractWebFormGenerator)
                {
                    // Each child returns its markup as a string. Setting InnerXml parses the
                    // combined string, so the concatenation must form well-formed XML content or
                    // XmlDocument throws an XmlException.
                    sb.Append(((IAbstractWebFormGenerator)node2).ToCS(webFormPart));
                }
            }

            // Update xml tree
            node.InnerXml = sb.ToString();

            // Update xml node in document
            UpdateNode(expr, node, xmlDocument);
        }
        #endregion

        #endregion
    }
}
