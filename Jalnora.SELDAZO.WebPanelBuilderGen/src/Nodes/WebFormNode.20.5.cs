/*
 * Builds the extra variable definitions this web form contributes, and provides XPath-driven
 * helpers that edit a web panel's XML layout. GetVariables adds modal-window variables when a K2B
 * control with add-item exists. It adds activity-log variables when logging is on for the form or
 * for any action node found through GetActionNodes. AddNode, ReplaceNode, RemoveNode and
 * RemoveXmlNodesIfEmpty locate nodes with an XPath expression and mutate the given document in
 * place. They report a missing target as a WebPanelDesignerException built from resource
 * "WebPanelDesigner.cs_075" and the path. AddNode and RemoveNode tolerate a missing target
 * silently when its path ends with "K2BSectionRuntimeColumnsManagerContainer".
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.XPath;
    using Artech.Architecture.Common.Description;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.UI.Framework.Helpers;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.FormBuilder;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Defaults;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.ObjectVariables;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Views.SectionDesigner;
    using LanviRa.Resources;
    using LanviRa.Utils;
    using Jalnora.SELDAZO.ObjectDesigner.Interop.Impl;
    using System.Text;

    // These attributes register the node with the designer and list the methods, variables and
    // controls it declares; each entry pairs the name used inside the designer with the name
    // string given as its fourth argument.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible=false)]
    [MethodDef("Start", MethodType.Private, MethodVisibilityType.Protected, "Start", false)]
    [MethodDef("Refresh", MethodType.Private, MethodVisibilityType.Protected, "Refresh", false)]
    [MethodDef("GlobalWizardConfirm", MethodType.Private, MethodVisibilityType.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType.Event, MethodVisibilityType.Event, "'U_WizardConfirm'", true)]
    [MethodDef("OpenPage", MethodType.Event, MethodVisibilityType.Event, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType.Event, MethodVisibilityType.Event, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType.Event, MethodVisibilityType.Event, "'U_StartPage'", false)]

    [MethodDef("ModalWindowCloseEvent", MethodType.Private, MethodVisibilityType.Protected, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Private, MethodVisibilityType.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Private, MethodVisibilityType.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Protected, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Protected, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Protected, "ModalWindowOrigin", true)]

    [ControlDef("ModalWindow", ControlType.Private, ControlVisibilityType.Private, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType.Private, ControlVisibilityType.Private, "K2BT_ModalWindowComponent", true)]

    [ControlDef("PopOverSection", ControlType.Private, ControlVisibilityType.Private, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType.Private, ControlVisibilityType.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType.Private, ControlVisibilityType.Private, "PopOver_WC", true)]
    [MethodDef("PopOverClearComponent", MethodType.Private, MethodVisibilityType.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Private, MethodVisibilityType.Protected, "PopOver_UC.ActivateComponent", true)]

    [MethodDef("ConfirmDialogOK", MethodType.Private, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType.Private, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.Private, ControlVisibilityType.Private, "K2BT_ConfirmDialog", true)]
    [MethodDef("ConfirmYes", MethodType.Private, MethodVisibilityType.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType.Private, MethodVisibilityType.Public, "'ConfirmNo'", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Protected, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Protected, "ConfirmationRequired", true)]

    [ControlDef("LineSeparatorUserControl", ControlType.Private, ControlVisibilityType.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType.Private, ControlVisibilityType.Private, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Private, ControlVisibilityType.Private, "Table_LineSeparator_ContextHelp_Container", true)]

    [VariableDef("ServerDateVariable", VariableVisibilityType.Protected, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Protected, "ServerNowVariable", true)]

    [VariableDef("GridState", VariableVisibilityType.Private, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Protected, "GridStateFilterValue", true)]
    [VariableDef("WizardData", VariableVisibilityType.Protected, "WizardData", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Protected, "HttpRequest", false)]
    [VariableDef("Window", VariableVisibilityType.Protected, "Window", false)]
    [VariableDef("StepCompleted", VariableVisibilityType.Protected, "WizardStepCompleted", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Protected, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Protected, "WizardItemInCollection", true)]
    [VariableDef("InCollection", VariableVisibilityType.Private, "InCollection", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Protected, "SavedGridView", true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Protected, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Protected, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType.Protected, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Protected, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType.Protected, "Message", false)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityListItem", VariableVisibilityType.Private, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType.Private, "ActivityList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Private, "ConfirmationSubId", true)]

    [VariableDef("SelectedByDefault", VariableVisibilityType.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Protected, "GridColumn", true)]

    [VariableDef("MultipleFilterItem", VariableVisibilityType.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Protected, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType.Protected, "ColumnTitle", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Protected, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Protected, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Protected, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Protected, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Protected, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, IPopOverGenerator, IForm
    {
        #region Methods

        #region VariablesGenerator Methods

        // Combines definition sets from the two features below, each added only when its condition
        // holds, and returns the empty sequence when neither applies.
        public IEnumerable<VariableDefinition>  GetVariables()
        {
            // Starting from an empty sequence rather than null lets each feature be added with
            // Union and keeps the return value non-null.
            IEnumerable<VariableDefinition> vd = Enumerable.Empty<VariableDefinition>();
            if (ContainsK2BControlWithAddItem())
            {
                // Union keeps the first of any definitions that are equal under
                // VariableDefinition's default equality, so a definition supplied twice appears
                // once.
                vd = vd.Union(ModalWindowHelper.GetVariableDefinitions(this.Model));
            }
            
            // The form-level value is tested first, so when it is True the action nodes are never
            // searched; otherwise Any stops at the first action node whose value is True. Every
            // node from GetActionNodes must implement IActivityLog, or the cast throws
            // InvalidCastException.
            if ((ActivityLogValue == ActivityLogValue.True) ||
                 GetActionNodes().Any(x => ((IActivityLog)x).ActivityLogValue == ActivityLogValue.True))
            {
                vd = vd.Union(ActivityLog.Variables());
            }

            return vd;
        }
        #endregion

        // An iterator, so the search runs only when the caller enumerates, and runs again on each
        // enumeration; each result of the ActionNode path search is cast to ActionNode.
        private IEnumerable<ActionNode> GetActionNodes()
        {
            foreach (ObjectNode n in this.Search(new NodeFullPath<ActionNode>()))
            {
                yield return (ActionNode)n;
            }
        }

        // Replaces all children of the single node matched by the parent expression with a deep
        // copy of the new document's root element. With removeIdAttribute set, it also drops the
        // parent's own "id" attribute; the inserted element keeps its attributes.
        internal static void AddNode(XPathExpression parentXPathExprssion, XmlDocument newNodeDocument, XmlDocument webPanelDocument, bool removeIdAttribute)
        {
            XmlNode document = webPanelDocument.SelectSingleNode(parentXPathExprssion.Expression);
            // When nothing matches, a path ending in the runtime-columns container is skipped
            // quietly and the layout is left as it was; any other path throws.
            if (document == null)
            {
                if (parentXPathExprssion.Expression.EndsWith("K2BSectionRuntimeColumnsManagerContainer")) {
                    return;
                }
                throw new WebPanelDesignerException(Resources.GetString("WebPanelDesigner.cs_075", parentXPathExprssion.Expression));
            }

            // Importing into webPanelDocument is required because a node owned by newNodeDocument
            // cannot be appended to another document; the deep import also copies the whole
            // subtree.
            XmlNode xmlNode = webPanelDocument.ImportNode(newNodeDocument.DocumentElement, true);

            // ToList snapshots the live ChildNodes collection first; removing while iterating it
            // directly would shift indexes and leave every second child behind.
            foreach (XmlNode childNode in document.ChildNodes.Cast<XmlNode>().ToList())
            {
                document.RemoveChild(childNode);
            }
            // After the loop the parent holds exactly one child. For example, a parent with three
            // cells ends up holding only the imported element.
            document.AppendChild(xmlNode);

            // Attributes is null for non-element nodes, but here the matched parent is expected to
            // be an element; the check only guards against the attribute being absent.
            if (removeIdAttribute && document.Attributes["id"] != null)
            {
                document.Attributes.Remove(document.Attributes["id"]);
            }
        }

        // Swaps the single matched node for newNode at the same position under its parent. The
        // expression must match a node that has a parent, and newNode must already belong to the
        // same document, since ReplaceChild rejects a node from another document.
        internal static void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode webPanelDocument)
        {
            XmlNode document = webPanelDocument.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            document.ParentNode.ReplaceChild(newNode, document);
        }

        // Convenience overload that treats a missing node as an error.
        internal static void RemoveNode(XPathExpression xPathExprssion, XmlNode webPanelDocument)
        {
            WebFormNode.RemoveNode(xPathExprssion, webPanelDocument, true);
        }

        // Detaches the first node the expression matches, taking its whole subtree with it.
        internal static void RemoveNode(XPathExpression xPathExprssion, XmlNode webPanelDocument, bool errorIfNotFound)
        {
            XmlNode child = webPanelDocument.SelectSingleNode(xPathExprssion.Expression);
            // A matched node is removed from its parent, so its former siblings close up around
            // the gap.
            if (child != null)
            {
                XmlNode parentNode = child.ParentNode;
                if (parentNode == null && !xPathExprssion.Expression.EndsWith("K2BSectionRuntimeColumnsManagerContainer") && errorIfNotFound)
                {
                    throw new WebPanelDesignerException(Resources.GetString("WebPanelDesigner.cs_075", xPathExprssion.Expression));
                }
                parentNode.RemoveChild(child);
            }
            else if (xPathExprssion.Expression.EndsWith("K2BSectionRuntimeColumnsManagerContainer"))
            {
                return;
            }
            else if (errorIfNotFound)
            {
                throw new WebPanelDesignerException(Resources.GetString("WebPanelDesigner.cs_075", xPathExprssion.Expression));
            }
        }

        // Removes every matched node that has no child nodes at all. Whitespace text and comments
        // count as children, so such nodes stay, while attributes do not count. It makes a single
        // pass: a parent that becomes empty only because its children were removed here is not
        // removed, since document order checks the parent first, while it still has children.
        public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
        {
            // The matches are copied to a list so that removals cannot disturb the node list being
            // iterated.
            foreach (XmlNode xmlNode in webPanelDocument.SelectNodes(xPathExpression.Expression).Cast<XmlNode>().ToList())
            {
                if (xmlNode == null || xmlNode.ChildNodes.Count != 0)
                {
                    continue;
                }
                // An empty matched node must have a parent to be removed; if it has none, the
                // method throws instead of skipping it.
                XmlNode parentNode = xmlNode.ParentNode;
                if (parentNode == null)
                {
                    throw new WebPanelDesignerException(Resources.GetString("WebPanelDesigner.cs_075", xPathExpression.Expression));
                }
                parentNode.RemoveChild(xmlNode);
            }
        }

        #endregion
    }
}
