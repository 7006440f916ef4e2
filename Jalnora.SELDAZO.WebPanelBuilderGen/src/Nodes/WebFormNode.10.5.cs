/*
 * Describes the WebForm root node of the web panel designer. The attribute list declares the
 * variables, controls, events and subroutines the node contributes. The code below edits the
 * panel's XML layout and decides which extra variables the form needs. AddNode, ReplaceNode,
 * RemoveNode and RemoveXmlNodesIfEmpty locate nodes by XPath and splice, swap or delete them in
 * place, so they all mutate the document they are given. GetVariables adds the modal window set
 * and the activity log set only when their conditions hold, and the FormVariable overload wraps
 * that same result for the generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The node's contributions are declared entirely through these attributes, grouped by feature:
    // modal windows, pop-overs, the implicit confirmation dialog, line separators, activity log,
    // contextual help, grid state and wizard data. A few variable names carry an {InternalName}
    // token rather than a fixed name, and each MethodDef pairs a key with the event or subroutine
    // name written in quotes or with a control prefix.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("SavedGridView", VariableVisibilityType.Read, "SavedGridView", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]

    [VariableDef("GridColumns", VariableVisibilityType.Read, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Read, "CurrentColumn", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Read, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Read, "WizardItemIndex", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Read, "GridColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType.Read, "ColumnTitle", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Read, "WizardStepCompleted", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Read, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Read, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Read, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Read, "WizardMainSDT", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Read, "ModalWindowOrigin", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Read, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Read, "AttributeName", true)]

    [ControlDef("ModalWindow", ControlType.Else, ControlVisibilityType.Visible, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType.Else, ControlVisibilityType.Visible, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Read, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Read, "ModalEventReturnValues", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Read, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Read, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Read, "PopOverSelectedUrl", true)]
    [ControlDef("PopOverSection", ControlType.Else, ControlVisibilityType.Visible, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType.Else, ControlVisibilityType.Visible, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType.Else, ControlVisibilityType.Visible, "PopOver_WC", true)]

    //Start implicit Confirmation modal
    [ControlDef("ConditionalConfirmDialog", ControlType.Else, ControlVisibilityType.Visible, "K2BT_ConfirmDialog", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.UserDefined, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Read, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Read, "ConfirmMessage", true)]
    //End implicit Confirmation modal

    // Start implicit LineSeparator code
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.UserDefined, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Read, "LineSeparatorControlsListItem", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.Else, ControlVisibilityType.Visible, "LineSeparatorUserControl", true)]
    // End implicit LineSeparator code

    // Start Activity log handling variables
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityListItem", VariableVisibilityType.UserDefined, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType.UserDefined, "ActivityList", true)]
    // End Activity log handling variables

    [VariableDef("HttpRequest", VariableVisibilityType.Read, "HttpRequest", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.UserDefined, "MultiRowCurrentIndex", true)]

    [VariableDef("Window", VariableVisibilityType.Read, "Window", false)]

    [VariableDef("InCollection", VariableVisibilityType.UserDefined, "InCollection", true)]

    [VariableDef("TrnContext", VariableVisibilityType.Read, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Read, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType.Read, "Message", false)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.UserDefined, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Read, "ControlsListItem", true)]
    [ControlDef("ContextHelpUserControl", ControlType.Else, ControlVisibilityType.Visible, "ContextHelpUserControl", true)]

    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Else, ControlVisibilityType.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("WizardData", VariableVisibilityType.Read, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Read, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType.UserDefined, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType.Read, "GridStateKey", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Read, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Read, "ServerNowVariable", true)]

    [VariableDef("GridConfiguration", VariableVisibilityType.Read, "GridConfiguration", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Read, "GridColumnSelectedByDefault", true)]

    [MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Protected, "Refresh", false)]
    [MethodDef("RefreshPage", MethodType.Subroutine, MethodVisibilityType.Subroutine, "'U_RefreshPage'", false)]
    [MethodDef("Start", MethodType.Event, MethodVisibilityType.Protected, "Start", false)]
    [MethodDef("StartPage", MethodType.Subroutine, MethodVisibilityType.Subroutine, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Public, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType.Subroutine, MethodVisibilityType.Subroutine, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Protected, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Protected, "K2BT_ModalWindow.OnClose", true)]

    [MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]

    [MethodDef("OpenPage", MethodType.Subroutine, MethodVisibilityType.Subroutine, "'U_OpenPage'", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Replaces the whole content of the node matched by the XPath with a deep copy of the root
        // element of newNodeDocument. Each argument is typed object and cast on entry, so
        // webPanelDocument and newNodeDocument must both be XmlDocument instances. If the XPath
        // matches nothing, the method writes a warning and returns only when the expression names
        // the runtime columns manager container. For any other expression it throws
        // WebPanelDesignerException with the expression in the message.
        internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
        {
            XmlDocument document = (XmlDocument)webPanelDocument;
            XmlNode parentNode = document.SelectSingleNode(parentXPathExprssion.ToString());
            if (parentNode == null)
            {
                if (parentXPathExprssion.ToString().Contains("SELDAZOSectionRuntimeColumnsManagerContainer"))
                {
                    // The warning goes to the General output pane, which is selected and shown
                    // first so the message is visible. The document is left untouched.
                    CommonServices.Output.SelectOutput("General");
                    CommonServices.Output.Show();
                    CommonServices.Output.AddWarningLine(Strings.WebPanel_RuntimeColumnsManagerNotFound);
                    return;
                }

                throw new WebPanelDesignerException(string.Format(Strings.WebPanel_RemoveNode, parentXPathExprssion.ToString()));
            }

            // A node from another XmlDocument cannot be appended directly, so it is imported
            // first. Passing true copies the whole subtree, not just the element.
            XmlNode newNode = document.ImportNode(((XmlDocument)newNodeDocument).DocumentElement, true);

            // ChildNodes is a live list, so it is copied before removal; removing while iterating
            // it directly would skip every other child. After the loop the parent holds only the
            // imported node.
            foreach (XmlNode child in parentNode.ChildNodes.Cast<XmlNode>().ToList())
            {
                parentNode.RemoveChild(child);
            }

            parentNode.AppendChild(newNode);

            // The id is removed from the parent container, not from the inserted node, and only
            // when the flag is set. The Attributes indexer yields null for a missing attribute,
            // which is why the presence check comes first.
            if (removeIdAttribute && parentNode.Attributes["id"] != null)
            {
                parentNode.Attributes.Remove(parentNode.Attributes["id"]);
            }
        }

        // Swaps the node found by the XPath for newNode in the same position under the same
        // parent. webPanelDocument is cast to XmlNode, so any node can serve as the XPath context.
        // newNode must already belong to that document, because ReplaceChild rejects a node
        // created by a different XmlDocument.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode nodeToBeReplaced = ((XmlNode)webPanelDocument).SelectSingleNode(nodeToReplaceXPathExpresison.ToString());

            nodeToBeReplaced.ParentNode.ReplaceChild((XmlNode)newNode, nodeToBeReplaced);
        }

        // Convenience overload that treats a missing node as an error, with the same container
        // exception as the three-argument form.
        internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
        {
            RemoveNode(xPathExprssion, webPanelDocument, true);
        }

        // There are three outcomes. A matched node is detached from its parent. An unmatched
        // runtime columns manager container never throws; it only warns when errorIfNotFound is
        // true. Any other unmatched expression throws when errorIfNotFound is true and otherwise
        // returns silently. For example, RemoveNode("//X", doc, false) with no X present just
        // returns.
        internal static void RemoveNode(object xPathExprssion, object webPanelDocument, bool errorIfNotFound)
        {
            XmlNode nodeToRemove = ((XmlNode)webPanelDocument).SelectSingleNode(xPathExprssion.ToString());
            if (nodeToRemove == null)
            {
                if (xPathExprssion.ToString().Contains("SELDAZOSectionRuntimeColumnsManagerContainer"))
                {
                    if (errorIfNotFound)
                    {
                        CommonServices.Output.SelectOutput("General");
                        CommonServices.Output.Show();
                        CommonServices.Output.AddWarningLine(Strings.WebPanel_RuntimeColumnsManagerNotFound);
                    }
                }
                else if (errorIfNotFound)
                {
                    throw new WebPanelDesignerException(string.Format(Strings.WebPanel_RemoveNode, xPathExprssion.ToString()));
                }

                return;
            }

            XmlNode parentNode = nodeToRemove.ParentNode;
            // The exception here needs all three conditions: no parent, an expression that does
            // not mention the container, and errorIfNotFound set.
            if (parentNode == null && !xPathExprssion.ToString().Contains("SELDAZOSectionRuntimeColumnsManagerContainer") && errorIfNotFound)
            {
                throw new WebPanelDesignerException(string.Format(Strings.WebPanel_RemoveNode, xPathExprssion.ToString()));
            }

            parentNode.RemoveChild(nodeToRemove);
        }

        // Deletes every node matched by the expression that has no child nodes at all, leaving
        // non-empty matches in place. Text and whitespace nodes count as children, so an element
        // holding only whitespace is kept.
        public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
        {
            // The matches are copied with ToList before removal, so removing a matched node does
            // not disturb the iteration over the remaining matches.
            foreach (XmlNode nodeToRemove in webPanelDocument.SelectNodes(xPathExpression.ToString()).Cast<XmlNode>().ToList())
            {
                // ChildNodes.Count covers every node type, so a match with a single comment or
                // text child is skipped just like one with element children.
                if (nodeToRemove == null || nodeToRemove.ChildNodes.Count != 0)
                {
                    continue;
                }

                XmlNode parentNode = nodeToRemove.ParentNode;

                // A matched node without a parent cannot be detached, so the whole call stops with
                // the designer exception. Nodes removed earlier in the loop stay removed.
                if (parentNode == null)
                    throw new WebPanelDesignerException(string.Format(Strings.WebPanel_RemoveNode, xPathExpression.ToString()));

                parentNode.RemoveChild(nodeToRemove);
            }
        }

        #region IVariablesGenerator Members
        // Adapts each VariableDefinition from the parameterless GetVariables into a FormVariable
        // carrying the same ID, name and type. Because of yield return, nothing is computed until
        // the caller enumerates, and the definitions are rebuilt on each enumeration.
        public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (LanviRa.Utils.VariableDefinition variable in GetVariables())
            {
                yield return new FormVariable(variable.ID, variable.Name, variable.Type);
            }
        }

        #endregion

        #region IVariablesDefinitionGenerator Members

        // Variables are added only when they are needed. The modal window set is added when some
        // SELDAZO control has an add-item action. The activity log set is added when the page
        // itself or any active action node has ActivityLogValue.Yes. Union removes duplicates by
        // the default equality of VariableDefinition. When neither condition holds, the result is
        // empty.
        public System.Collections.Generic.IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
        {
            // Starting from an empty sequence lets both optional sets be chained with Union in
            // either combination. Union and the calls feeding it run lazily, only when the result
            // is enumerated.
            System.Collections.Generic.IEnumerable<LanviRa.Utils.VariableDefinition> varList = Enumerable.Empty<LanviRa.Utils.VariableDefinition>();
            if (ContainsSELDAZOControlWithAddItem())
            {
                varList = varList.Union(ModalWindowHelper.GetVariableDefinitions(base.Model));
            }
            // The || short-circuits, so action nodes are scanned only when the page's own setting
            // is not Yes. Any stops at the first action node whose ActivityLog() returns Yes,
            // which avoids walking every model when an early match exists.
            if (ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes || GetActionNodes().Any(x => x.ActivityLog() == LanviRa.Utils.ActivityLogValue.Yes))
            {
                varList = varList.Union(LanviRa.Utils.ActivityLog.Variables());
            }
            return varList;
        }
        #endregion
        
        // Yields the active action nodes of every model that ModelObject.Iterator returns for the
        // main object collection looked up by this fixed key. The iteration is deferred, so a
        // caller using Any pulls nodes model by model and stops once satisfied.
        private IEnumerable<ActionNode> GetActionNodes()
        {
            foreach (KBModel model in ModelObject.Iterator(Model, MainObjectCollection.Get(new EntityKey(new Guid("ada7e070-08f4-465b-a465-93e53692eca8")))))
            {
                var actionNodes = ActivityLogHelper.GetActiveActionNodes(model);

                foreach (var actionNode in actionNodes)
                {
                    yield return actionNode;
                }
            }
        }
    }
}
