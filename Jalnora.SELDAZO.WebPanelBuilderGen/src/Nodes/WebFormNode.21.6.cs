/*
 * Edits the XML style document of a web panel: it inserts a fragment under a parent found by
 * XPath, swaps one node for another, removes a single node, or removes every matching node that
 * has no children. Each helper passes the Expression string of the XPathExpression to
 * SelectSingleNode or SelectNodes on the given document or node and changes that tree in place.
 * When a target is missing, a WebPanelDesignerException naming the expression is raised, unless
 * the expression contains "K2BSectionRuntimeColumnsManagerContainer". In that case AddNode, and
 * RemoveNode when errorIfNotFound is true, write a warning to the "General" output and return
 * without touching the document. The class attributes register the controls, events and variables
 * that go with this designer root node.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeVariables.ControlVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeVariables.MethodVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeVariables.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeVariables.Regions;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeVariables.WebVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.JavaScript;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControls.ContextualHelp;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControls.GridControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControls.ModalDialog;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControls.PopUps;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControls.WorkWithPluggable;
using LanviRa.Resources;
using System;
using System.CodeDom;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Framework.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Components.Wizards;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute registers one item for this node: a control (ControlDefAttribute), an event
    // or method (MethodDefAttribute) or a variable (VariableDefAttribute). Each gives an
    // identifier, a kind and a visibility, then a name string and a flag, and some variable names
    // carry the {InternalName} token inside the string. NodeDefinition names the node "WebForm",
    // picks its icon from the Icons resource, and sets Title as the caption property.
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Event, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Event, "GlobalEvents.K2B_WizardConfirm", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.UserEvent, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Event, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerEvent, "K2BT_ModalWindow.OnClose", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerEvent, "GlobalEvents.K2BT_ModalCancelled", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerEvent, "PopOver_UC.ActivateComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerEvent, "PopOver_UC.ClearComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerEvent, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Container, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerEvent, "Start", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ServerEvent, "Refresh", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.UserEvent, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("OutFile")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Session")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Guid")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.UserEvent, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.UserEvent, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    public class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        /// <summary>
        /// Este método se utiliza para agregar un nodo dentro del web panel de la página.
        /// </summary>
        /// <param name="parentXPathExprssion">Xpath del nodo porder del nodo en el documento del web panel que se desea agregar en este Web Panel</param>
        /// <param name="newNodeDocument">Nodo que se desea agregar dentro de la página</param>
        /// <param name="webPanelDocument">documento del style del web panel</param>
        /// <param name="removeIdAttribute">Indica si al agregar un control sacar el atributo id del mismo.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddNode(System.Xml.XPath.XPathExpression parentXPathExprssion, System.Xml.XmlDocument newNodeDocument, System.Xml.XmlDocument webPanelDocument, bool removeIdAttribute)
        {
            // SelectSingleNode returns only the first match in document order, so if the
            // expression matches several containers, only the first gets the new fragment and the
            // others are left as they are.
            System.Xml.XmlNode xmlNode = webPanelDocument.SelectSingleNode(parentXPathExprssion.Expression);
            if (xmlNode == null)
            {
                // A missing runtime columns manager container is not treated as an error here. Any
                // other missing parent stops generation, because the fragment would have nowhere
                // to go.
                if (!parentXPathExprssion.Expression.Contains("K2BSectionRuntimeColumnsManagerContainer"))
                {
                    // The expression text goes into the message so the designer can see which path
                    // failed. Nothing in the document has been changed when this throws.
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.XPathNodeNotFound, parentXPathExprssion.Expression));
                }
                // The output pane is selected and shown before the warning is added, so the line
                // lands in the "General" pane and is visible to the user instead of being written
                // to a hidden pane.
                CommonServices.Output.SelectOutput("General");
                CommonServices.Output.Show();
                CommonServices.Output.AddWarningLine(Messages.RuntimeColumnsManagerContainerNotFound);
                // Returning here leaves webPanelDocument unchanged: the fragment is not imported
                // and the container's children stay where they are.
                return;
            }

            // ImportNode with deep set to true copies the root element of newNodeDocument and all
            // its descendants into the ownership of webPanelDocument. A node from another document
            // can't be appended directly, and importing a copy leaves newNodeDocument itself
            // unmodified.
            System.Xml.XmlNode webPanelElement = webPanelDocument.ImportNode(newNodeDocument.DocumentElement, true);
            // Every existing child of the container is removed, including text, whitespace and
            // comment nodes, not only elements. Each RemoveChild moves the next sibling into
            // FirstChild, so a container with three children takes three passes and the loop stops
            // when HasChildNodes is false.
            while (xmlNode.HasChildNodes)
            {
                xmlNode.RemoveChild(xmlNode.FirstChild);
            }
            // After this append the container holds exactly one child, the imported root element.
            // Calling AddNode again with the same parent replaces the earlier fragment instead of
            // stacking a second copy.
            xmlNode.AppendChild(webPanelElement);

            // The id removed here belongs to the container the XPath found, not to the inserted
            // element. The element keeps whatever id its fragment carried.
            if (removeIdAttribute)
            {
                // The indexer returns null when the container has no id attribute, so the removal
                // only runs when the attribute is really there. A repeated call on a container
                // that has already lost its id does nothing.
                System.Xml.XmlAttribute idAttribute = xmlNode.Attributes["id"];
                if (idAttribute != null)
                {
                    xmlNode.Attributes.Remove(idAttribute);
                }
            }
        }

        /// <summary>
        /// Este método se utiliza para re-aplicar el diseño de un modal si el mismo fue editado desde el CSSeditor.
        /// </summary>
        /// <param name="nodeToReplaceXPathExpresison">Xpath del nodo a reemplazar en el documento del web panel</param>
        /// <param name="newNode">Nodo que se desea colocar</param>
        /// <param name="webPanelDocument">Documento del style del web panel</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ReplaceNode(System.Xml.XPath.XPathExpression nodeToReplaceXPathExpresison, System.Xml.XmlNode newNode, System.Xml.XmlNode webPanelDocument)
        {
            // The first match is swapped for newNode in the same position among its siblings.
            // newNode must already belong to the same document, because ReplaceChild accepts no
            // node from another document context, and if newNode is already somewhere in the tree
            // it is first detached from that place. The expression must match a node that has a
            // parent, since the result is used without a check.
            System.Xml.XmlNode oldNode = webPanelDocument.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
            oldNode.ParentNode.ReplaceChild(newNode, oldNode);
        }

        /// <summary>
        /// Este método se utiliza para eliminar un nodo del web panel de la página.
        /// </summary>
        /// <param name="xPathExprssion">Xpath del nodo del web panel que se desea eliminar</param>
        /// <param name="webPanelDocument">Documento del style del web panel</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RemoveNode(System.Xml.XPath.XPathExpression xPathExprssion, System.Xml.XmlNode webPanelDocument)
        {
            // Passes errorIfNotFound as true. A missing node then throws, except for the runtime
            // columns manager container, which only produces the output warning.
            WebFormNode.RemoveNode(xPathExprssion, webPanelDocument, true);
        }

        /// <summary>
        /// Este método se utiliza para eliminar un nodo del web panel de la página.
        /// </summary>
        /// <param name="xPathExprssion">Xpath del nodo del web panel que se desea eliminar</param>
        /// <param name="webPanelDocument">Documento del style del web panel</param>
        /// <param name="errorIfNotFound"> si es true indica que si no se encuentrael nodo a eliminar se genera un error.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RemoveNode(System.Xml.XPath.XPathExpression xPathExprssion, System.Xml.XmlNode webPanelDocument, bool errorIfNotFound)
        {
            // Only the first node in document order is removed. Any other nodes the expression
            // matches stay in the document.
            System.Xml.XmlNode xmlNodeToRemove = webPanelDocument.SelectSingleNode(xPathExprssion.Expression);
            if (xmlNodeToRemove == null)
            {
                // The runtime columns manager container is allowed to be absent. With
                // errorIfNotFound true the user gets a warning in the "General" pane; with false
                // the call returns silently. Either way nothing is thrown and the document is left
                // unchanged.
                if (xPathExprssion.Expression.Contains("K2BSectionRuntimeColumnsManagerContainer"))
                {
                    if (errorIfNotFound)
                    {
                        CommonServices.Output.SelectOutput("General");
                        CommonServices.Output.Show();
                        CommonServices.Output.AddWarningLine(Messages.RuntimeColumnsManagerContainerNotFound);
                    }
                    return;
                }
                // For any other expression, errorIfNotFound alone decides the outcome: true throws
                // the XPathNodeNotFound error, false makes the call a silent no-op. Callers that
                // remove optional parts pass false so that an absent part is not an error.
                if (errorIfNotFound)
                {
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.XPathNodeNotFound, xPathExprssion.Expression));
                }
                return;
            }

            // ParentNode is null for nodes that have no parent in the tree, such as the document
            // node itself or an XmlAttribute selected by the expression. Those nodes can't be
            // removed by calling RemoveChild on a parent.
            System.Xml.XmlNode xmlNodeParent = xmlNodeToRemove.ParentNode;
            // All three conditions must hold to throw: there is no parent, the expression is not
            // the runtime columns manager container, and errorIfNotFound is true. For example, a
            // parentless match with errorIfNotFound false does not raise this exception.
            if ((xmlNodeParent == null && !xPathExprssion.Expression.Contains("K2BSectionRuntimeColumnsManagerContainer")) && errorIfNotFound)
            {
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.XPathNodeNotFound, xPathExprssion.Expression));
            }
            // Detaches the node together with all its descendants. The parent keeps its other
            // children in their order.
            xmlNodeParent.RemoveChild(xmlNodeToRemove);
        }

        /*
         * Elimina todos los nodos apuntados por un XpathExpresseion cuando ambos son muy complicados de generar y el XPathExpresison puede apuntar a mas de un nodo.
         */
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveXmlNodesIfEmpty(System.Xml.XPath.XPathExpression xPathExpression, System.Xml.XmlNode webPanelDocument)
        {
            // Every match is examined, not just the first. If the expression matches nothing, the
            // loop body never runs and the call returns with no error and no change, unlike
            // RemoveNode. The method uses no instance state.
            foreach (System.Xml.XmlNode toDelete in webPanelDocument.SelectNodes(xPathExpression.Expression))
            {
                // Any child at all keeps a node, whether an element, a text node or a comment.
                // Whitespace text counts too if the document kept it. Attributes are not children,
                // so an element like <div class="x"/> is removed while <div><span/></div> is kept.
                if (toDelete == null || toDelete.ChildNodes.Count != 0)
                {
                    continue;
                }
                System.Xml.XmlNode nodeParent = toDelete.ParentNode;
                if (nodeParent == null)
                {
                    // Unlike RemoveNode there is no flag and no runtime columns manager exception
                    // here. An empty match without a parent, such as the document node, makes the
                    // call throw. Matches handled before it in the same loop stay removed.
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.XPathNodeNotFound, xPathExpression.Expression));
                }
                // Removal does not cascade within one call. Matches come in document order, so a
                // parent is checked while it still holds the child. If the removal leaves that
                // parent empty, it stays, and a second call is needed to remove it.
                nodeParent.RemoveChild(toDelete);
            }
        }
    }
}
