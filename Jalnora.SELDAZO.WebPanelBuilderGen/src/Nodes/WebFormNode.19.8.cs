/*
 * Builds and edits the XML markup of a web panel's form and lists the variables the form needs, as
 * one part of the partial WebFormNode class. The static helpers all take a placeholder that
 * InternalUtils resolves against the web panel document, then insert, replace or delete the node
 * it points to. A placeholder whose name is SELDAZOSectionRuntimeColumnsManagerContainer is
 * handled differently: when its node is missing, the helpers write a warning to the cleared
 * General output pane and leave the document unchanged, where other names throw
 * WebPanelDesignerException. The variable methods add definitions only when the form needs them:
 * modal window variables when a dynamic combo lets users add items, and activity log variables
 * when the form or any of its actions logs activity.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using System.Xml;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Modeler;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Collections.Generic;
using Artech.Common.Properties;
using System.Xml.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Proxy.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.UI.Framework.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Linq;
using Jalnora.SELDAZO.Common.Translations;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Config;
using Jalnora.SELDAZO.Common.Helpers.ConfigurationDB;
using Artech.Architecture.UI.Framework.UIModeler;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.UI.Framework.Util;
using Artech.Packages.Editors.UI.SecurityPanel;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Runtime.Data;
using Artech.Common.Framework.Security;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.SELDAZOWebPanel;
using Jalnora.SELDAZO.ObjectDesigner.Components;
using Artech.Genexus.Common.Interop;
using Artech.Common.Framework.Layout;
using Artech.Genexus.Common.Composition;
using Jalnora.SELDAZO.Common.Composition;
using Jalnora.SELDAZO.Common.Controls;
using K2BT.WebDesigner.UserControlModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef attribute declares one control, event or
    // subroutine, or variable by an internal key, its kind and visibility, and the name it is
    // given in the generated object. Three variable names carry an {InternalName} token.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGlobal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.VarDataMember, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.VarDataMember, "WizardData", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.VarDataMember, "WizardMainSDT", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGlobal, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGlobal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGlobal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGlobal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.VarDataMember, "Window", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.VarPrivate, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.VarDataMember, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.VarPrivate, "GridState", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.VarDataMember, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.VarDataMember, "GridStateKey", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.VarDataMember, "TrnContextAtt", false)]
    [ControlDef("ModalWebComponent", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.VarDataMember, "ServerNowVariable", true)]
    [ControlDef("ModalWindow", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.VarDataMember, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.VarDataMember, "ServerDateVariable", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.VarPrivate, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.VarDataMember, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.VarDataMember, "LineSeparatorControlsListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.VarDataMember, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.VarPrivate, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.VarDataMember, "ConfirmMessage", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.VarDataMember, "ModalWindowOrigin", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.VarPrivate, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.VarPrivate, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.VarPrivate, "ControlsList", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGlobal, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.VarDataMember, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.VarDataMember, "ModalEventProgramName", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGlobal, "Start", false)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.VarDataMember, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.VarDataMember, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.VarDataMember, "CurrentColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.VarDataMember, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.VarDataMember, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.VarDataMember, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.VarDataMember, "AttributeName", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.VarDataMember, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.VarDataMember, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.VarDataMember, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.VarDataMember, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.VarDataMember, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.VarDataMember, "GridColumn", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.VarDataMember, "PopOverControls", true)]
    [VariableDef("Session")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.VarPrivate, "LineSeparatorControlsList", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.VarDataMember, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.VarDataMember, "WizardItemIndex", true)]
    [VariableDef("OutFile")]
    [VariableDef("Guid")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.VarDataMember, "WizardItemInCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.VarDataMember, "ControlsListItem", true)]
    [VariableDef("ActivityLogProperty")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
        {
            // The placeholder is resolved against the target document, so a placeholder that
            // matches nothing gives null and falls to the branches below.
            XmlNode parentNode = InternalUtils.GetNodeFromPlaceholder(webPanelDocument, parentXPathExprssion) as XmlNode;
            if (parentNode != null)
            {
                // ImportNode makes a deep copy of the new document's root that is owned by the web
                // panel document, because XmlNode.AppendChild rejects a node created by a
                // different document.
                XmlNode newNode = ((XmlDocument)webPanelDocument).ImportNode(((XmlDocument)newNodeDocument).DocumentElement, true);
                // The children are copied into a list first, because removing nodes from the live
                // ChildNodes list while enumerating it would skip every other child.
                foreach (XmlNode node in parentNode.ChildNodes.Cast<XmlNode>().ToList())
                {
                    parentNode.RemoveChild(node);
                }
                // After the loop the imported node is the parent's only child. For example, a
                // parent holding three old elements ends up holding just the new one.
                parentNode.AppendChild(newNode);
            }
            else if (InternalUtils.ExtractNameFromPlaceholder(parentXPathExprssion) == "SELDAZOSectionRuntimeColumnsManagerContainer")
            {
                // A missing runtime columns manager container is a warning and not an error. The
                // General pane is cleared before the message is written, so only this warning
                // shows, and the document is left untouched.
                CommonServices.Output.SelectOutput("General");
                CommonServices.Output.Clear();
                CommonServices.Output.AddWarningLine(Messages.RuntimeColumnsManagerNotFound);
                return;
            }
            else
            {
                // For any other missing parent the exception carries the placeholder's name,
                // formatted into the NoParentNodeFound message.
                throw new WebPanelDesignerException(String.Format(Messages.NoParentNodeFound, InternalUtils.ExtractNameFromPlaceholder(parentXPathExprssion)));
            }

            // The id attribute is removed from the parent that received the new node, not from the
            // imported node. When the parent has no id attribute, nothing changes.
            if (removeIdAttribute)
            {
                if (parentNode.Attributes["id"] != null)
                {
                    parentNode.Attributes.Remove(parentNode.Attributes["id"]);
                    return;
                }
            }
        }

        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            // newNode has to belong to webPanelDocument already, because XmlNode.ReplaceChild
            // rejects a node from a different document. AddNode copies its node across with
            // ImportNode, but this method does not.
            XmlNode nodeToReplace = InternalUtils.GetNodeFromPlaceholder(webPanelDocument, nodeToReplaceXPathExpresison) as XmlNode;
            InternalUtils.GetParentNode(nodeToReplace).ReplaceChild((XmlNode)newNode, nodeToReplace);
        }

        /// <summary>
        /// Overload that sets errorIfNotFound to true, so a missing node either throws or, for the
        /// runtime columns manager container, writes a warning.
        /// </summary>
        internal static void RemoveNode(object xPathExprssion, object webPanelDocument) => RemoveNode(xPathExprssion, webPanelDocument, true);
        /// <summary>
        /// With errorIfNotFound set to false, a missing node makes the call do nothing, and even
        /// the runtime columns manager warning is not written. With it set to true, the same
        /// outcomes as in AddNode follow.
        /// </summary>
        internal static void RemoveNode(object xPathExprssion, object webPanelDocument, bool errorIfNotFound)
        {
            XmlNode nodeToDelete = InternalUtils.GetNodeFromPlaceholder(webPanelDocument, xPathExprssion) as XmlNode;

            if (nodeToDelete == null)
            {
                // The runtime columns manager container is checked before errorIfNotFound, so its
                // absence never throws, whatever the flag is set to.
                if (InternalUtils.ExtractNameFromPlaceholder(xPathExprssion) == "SELDAZOSectionRuntimeColumnsManagerContainer")
                {
                    if (errorIfNotFound)
                    {
                        CommonServices.Output.SelectOutput("General");
                        CommonServices.Output.Clear();
                        CommonServices.Output.AddWarningLine(Messages.RuntimeColumnsManagerNotFound);
                    }
                    return;
                }
                if (errorIfNotFound)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.NoParentNodeFound, InternalUtils.ExtractNameFromPlaceholder(xPathExprssion)));
                }
                return;
            }

            XmlNode parentNode = InternalUtils.GetParentNode(nodeToDelete);
            // All three conditions must hold for this exception to be thrown: there is no parent,
            // the placeholder is not the runtime columns manager container, and the caller asked
            // for errors.
            if (parentNode == null && InternalUtils.ExtractNameFromPlaceholder(xPathExprssion) != "SELDAZOSectionRuntimeColumnsManagerContainer" && errorIfNotFound)
            {
                throw new WebPanelDesignerException(String.Format(Messages.NoParentNodeFound, InternalUtils.ExtractNameFromPlaceholder(xPathExprssion)));
            }
            parentNode.RemoveChild(nodeToDelete);
        }

        /// <summary>
        /// Deletes every node matched by the expression that has no child nodes. Element content,
        /// text and comments all count as children, but attributes do not. For example, an empty
        /// div element with only a class attribute is removed, while the same element holding the
        /// text "x" is kept.
        /// </summary>
        public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
        {
            // The selection is copied into a list so that removing nodes from the document cannot
            // disturb the loop. The query string comes from the expression through
            // ExtractNameFromPlaceholder, the same helper the other methods use.
            foreach (XmlNode node in webPanelDocument.SelectNodes(InternalUtils.ExtractNameFromPlaceholder(xPathExpression)).Cast<XmlNode>().ToList())
            {
                if (node == null)
                {
                    continue;
                }
                if (node.ChildNodes.Count != 0)
                {
                    continue;
                }
                // A matched node without a parent stops the whole pass with an exception. Empty
                // nodes already removed earlier in the loop stay removed.
                XmlNode parentNode = InternalUtils.GetParentNode(node);
                if (parentNode == null)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.NoParentNodeFound, InternalUtils.ExtractNameFromPlaceholder(xPathExpression)));
                }
                parentNode.RemoveChild(node);
            }
        }

        /// <summary>
        /// Each definition from the parameterless overload is wrapped in a FormVariable. The
        /// iterator runs lazily, so the definitions are only computed when the caller enumerates
        /// the result.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            foreach (VariableDefinition vDef in GetVariables())
            {
                yield return new FormVariable(vDef);
            }
            yield break;
        }

        /// <summary>
        /// Starts from an empty sequence and adds the groups of definitions one at a time. If
        /// neither condition holds, the form contributes no variables through this method.
        /// </summary>
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> variables = Enumerable.Empty<VariableDefinition>();
            // The modal window variables are only added when the form has a dynamic combo control
            // that lets users add items.
            if (ContainsSELDAZODynamiccomboControlWithAddItem())
            {
                // Union leaves out any definition that compares equal to one already in the
                // sequence. It is also deferred, so the sequences are only merged when the result
                // is enumerated.
                variables = variables.Union<VariableDefinition>(ModalWindowHelper.GetVariableDefinitions(base.Model));
            }

            // The activity log variables are added once, whether the form itself is set to
            // ActivityLogForm or any number of its action nodes are. Any stops checking at the
            // first action node that matches.
            if (ActivityLogValue == ActivityLogValue.ActivityLogForm ||
                GetActionNodes().Any(x => x.GetActivityLogValue() == ActivityLogValue.ActivityLogForm))
            {
                variables = variables.Union<VariableDefinition>(ActivityLog.Variables());
            }
            return variables;
        }

        /// <summary>
        /// The abstract form's pop-over controls come from the same GetPopOverControls routine, fed
        /// with the pop-over nodes of AbstractWebForm.
        /// </summary>
        private string GetAbstractPopOverControls() => GetPopOverControls(AbstractWebForm.PopOverNodes);
    }
}
