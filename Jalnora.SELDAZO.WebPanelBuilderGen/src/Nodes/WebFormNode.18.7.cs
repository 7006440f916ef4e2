/*
 * Edits the XML document of a web panel by XPath. Static helpers can put an imported node in place
 * of a parent's children, replace a node, or remove one, and an instance method removes matched
 * nodes that have no children. Two GetVariables overloads list the panel's variables: one reads
 * them from a variables part, the other adds variable definitions when certain conditions hold.
 * The helpers take object parameters and cast them to XmlDocument or XPathExpression, so passing
 * any other type throws InvalidCastException. A missing target throws WebPanelDesignerException,
 * except for the expression "SELDAZOSectionRuntimeColumnsManagerContainer", which writes a warning
 * to the General output pane instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using System.Drawing.Design;
using System.Xml.XPath;

using System.ComponentModel.Design;
using System.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UMLClass;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.UI;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.UI.PropertiesEditor.PropertyEditors;
using Jalnora.Common.Framework.Properties;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.UDP.Types;
using Jalnora.Genexus.Common.VOs;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.UIControls;
using LanviRa.Platform;
using Jalnora.SELDAZO.Common.Helpers.MapRenderer;
using LanviRa.UIControls.Forms.ModalWindow;
using Jalnora.SELDAZO.Common.IDE;
using Jalnora.SELDAZO.WebPanelBuilderGen.HelperClasses;
using Jalnora.SELDAZO.Common.Helpers.Security;
using LanviRa.UI.T4TemplateFormatter;
using Jalnora.GXplorer.Common;
using LanviRa.Utils;
using LanviRa.UI.T4TemplateFormatter.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes tie this node to a set of controls, variables and methods. Each entry
    // gives a key, a kind or visibility value, a target name and a flag. Some target names carry
    // an {InternalName} placeholder, as in SELDAZOFilterValuesSDT_{InternalName}.
    [NodeDefinition("WebForm",false,"LanviRa.Resources.Icons, WebPanel",typeof(Icons),InternalNameVisible = false,CaptionProperties = "Title")]  
    [ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Declaration, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Declaration, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Declaration, "LineSeparatorUserControl", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Declaration, "MultiRowCurrentIndex", true)]
    [ControlDef("ModalWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Declaration, "K2BT_ModalWindowComponent", true)]

    [ControlDef("ModalWindow", default(ControlType_Enum), ControlVisibilityType_Enum.Declaration, "K2BT_ModalWindow", true)]

    [ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Declaration, "PopOver_UC", true)]

    [ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Declaration, "PopOver_WC", true)]

    [VariableDef("PopOverControlsSDT",VariableVisibilityType_Enum.WorkVariable, "PopOverControls",true)]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDTItem",VariableVisibilityType_Enum.WorkVariable, "PopOverControlsItem",true)]
    [VariableDef("GridConfiguration",VariableVisibilityType_Enum.WorkVariable, "GridConfiguration",true)]
    [VariableDef("CurrentColumn",VariableVisibilityType_Enum.WorkVariable, "CurrentColumn",true)]
    [VariableDef("AttributeName",VariableVisibilityType_Enum.WorkVariable, "AttributeName",true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WorkVariable, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.WorkVariable, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.WorkVariable, "GridColumns", true)]
        
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WorkVariable, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WorkVariable, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.WorkVariable, "WizardStepCompleted", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Declaration, "ActivityListItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.WorkVariable, "SavedGridView", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WorkVariable, "ConfirmMessage", true)]

    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WorkVariable, "WizardItemIndex", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WorkVariable, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Declaration, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.WorkVariable, "GridStateKey", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.WorkVariable, "WizardData", true)]

    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Declaration, "ConfirmationSubId", true)]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WorkVariable, "ConfirmationRequired", true)]

    [ControlDef("ConditionalConfirmDialog", default(ControlType_Enum), ControlVisibilityType_Enum.Declaration, "K2BT_ConfirmDialog", true)]

    [VariableDef("ContextualHelpControlsListItem",VariableVisibilityType_Enum.WorkVariable, "ControlsListItem",true)]
    [VariableDef("ContextualHelpControlsList",VariableVisibilityType_Enum.Declaration, "ControlsList",true)]
    [ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Declaration, "ContextHelpUserControl", true)]
    [MethodDef("RefreshPage",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WorkMethod,"'U_RefreshPage'", false)]
    [MethodDef("Refresh",MethodType_Enum.Event, MethodVisibilityType_Enum.TopLevelMethod,"Refresh", false)]
    [MethodDef("OpenPage",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WorkMethod,"'U_OpenPage'", false)]
    [MethodDef("StartPage",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WorkMethod,"'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.WorkVariable, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.WorkVariable, "ModalEventProgramName", true)]

  	[VariableDef("LineSeparatorControlsListItem",VariableVisibilityType_Enum.WorkVariable, "LineSeparatorControlsListItem",true)]
    [VariableDef("LineSeparatorControlsList",VariableVisibilityType_Enum.Declaration, "LineSeparatorControlsList",true)]
    [MethodDef("UserWizardConfirm",MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WorkMethod,"'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm",MethodType_Enum.Event, MethodVisibilityType_Enum.DeclarationMethod,"GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("Start",MethodType_Enum.Event, MethodVisibilityType_Enum.TopLevelMethod,"Start", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.WorkVariable, "HttpRequest", false)]
    [VariableDef("MultipleFilterItem",VariableVisibilityType_Enum.WorkVariable, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT",VariableVisibilityType_Enum.WorkVariable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem",VariableVisibilityType_Enum.WorkVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle",VariableVisibilityType_Enum.WorkVariable, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault",VariableVisibilityType_Enum.WorkVariable, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn",VariableVisibilityType_Enum.WorkVariable, "GridColumn", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.TopLevelMethod, "PopOver_UC.ClearComponent", true)]
    
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.TopLevelMethod, "PopOver_UC.ActivateComponent", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.WorkVariable, "Window", false)]
    [VariableDef("ModalWindowOrigin",VariableVisibilityType_Enum.WorkVariable, "ModalWindowOrigin", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.TopLevelMethod, "K2BT_ModalWindow.OnClose", true)]
    
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.TopLevelMethod, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.TopLevelMethod, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmYes",MethodType_Enum.Event, MethodVisibilityType_Enum.DeclarationMethod,"'ConfirmYes'", true)]
    
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.DeclarationMethod, "K2BT_ConfirmDialog.OnOKClicked", true)]
    
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.DeclarationMethod, "K2BT_ConfirmDialog.OnCancelClicked", true)]

    [MethodDef("ConfirmNo",MethodType_Enum.Event, MethodVisibilityType_Enum.DeclarationMethod,"'ConfirmNo'", true)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WorkVariable, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WorkVariable, "ServerDateVariable", true)]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Declaration, "ActivityList", true)]
    [VariableDef("Session")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    [VariableDef("OutFile")]

    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WorkVariable, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.WorkVariable, "TrnContext", false)]

    [VariableDef("InCollection", VariableVisibilityType_Enum.Declaration, "InCollection", true)]

    [VariableDef("Message", VariableVisibilityType_Enum.WorkVariable, "Message", false)]

    
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator,IForm
    {
        // Finds the parent with the expression string and removes all of its children. It then
        // appends a deep copy of the first child of newNodeDocument and can drop the parent's id
        // attribute. Example: parent <div id="x"><a/><b/></div>, new document <span/>,
        // removeIdAttribute true gives <div><span/></div>. Only the first node that matches the
        // expression is used.
        internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
        {
            XmlNode webPanelParentNode = ((XmlDocument) webPanelDocument).SelectSingleNode(((XPathExpression) parentXPathExprssion).Expression);
            // The expression is compared as an exact, case-sensitive string. Only the runtime
            // columns manager container is allowed to be missing: it shows the General output
            // pane, adds a warning and returns with the document unchanged. Any other missing
            // parent throws, and the message includes the expression text.
            if (webPanelParentNode == null)
            {
                if (((XPathExpression) parentXPathExprssion).Expression != "SELDAZOSectionRuntimeColumnsManagerContainer")
                    throw new WebPanelDesignerException(Constants.WebPanelDesigner_NodeToDeleteNotFoundErrorMessage + ((XPathExpression) parentXPathExprssion).Expression);
                CommonServices.Output.SelectOutput("General");
                CommonServices.Output.Show();
                CommonServices.Output.AddWarningLine(Constants.WebPanelDesigner_RuntimeColumnsManagerContainerNotFoundMessage);
                return;
            }
            // ImportNode with deep set to true copies the node and its whole subtree into
            // webPanelDocument. AppendChild refuses a node owned by a different XmlDocument, so
            // the copy must be made first.
            XmlNode nodeToInsert = ((XmlDocument) webPanelDocument).ImportNode(((XmlDocument) newNodeDocument).FirstChild, true);
            // ChildNodes is a live list. Taking a ToList snapshot first lets every child be
            // removed; removing while looping over the live list would skip every other node.
            foreach (XmlNode current in webPanelParentNode.ChildNodes.Cast<XmlNode>().ToList())
                webPanelParentNode.RemoveChild(current);
            webPanelParentNode.AppendChild(nodeToInsert);
            // The attribute is removed only when the caller asks and the parent really has an id,
            // so a parent without one is left as it is.
            if (removeIdAttribute && webPanelParentNode.Attributes["id"] != null)
                webPanelParentNode.Attributes.Remove(webPanelParentNode.Attributes["id"]);
        }

        // Swaps the first node that matches the expression for newNode in the same position under
        // the same parent. newNode must already belong to webPanelDocument, for example created or
        // imported through it, because ReplaceChild rejects nodes from another document. The
        // expression must match a node that has a parent.
        internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
            XmlNode nodeToReplace = ((XmlDocument) webPanelDocument).SelectSingleNode(((XPathExpression) nodeToReplaceXPathExpresison).Expression);
            nodeToReplace.ParentNode.ReplaceChild((XmlNode) newNode, nodeToReplace);
        }

        // Same as the three-argument overload with errorIfNotFound set to true, so a missing node
        // throws unless it is the runtime columns manager container.
        internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
        {
            WebFormNode.RemoveNode(xPathExprssion, webPanelDocument, true);
        }

        // Removes the first node that matches the expression. When errorIfNotFound is false and
        // nothing matches, it returns quietly. When it is true, a missing node throws, except for
        // the runtime columns manager container, which gets only a warning in the General output
        // pane.
        internal static void RemoveNode(
          object xPathExprssion,
          object webPanelDocument,
          bool errorIfNotFound)
        {
            XmlNode xmlNode = ((XmlDocument) webPanelDocument).SelectSingleNode(((XPathExpression) xPathExprssion).Expression);
            if (xmlNode == null)
            {
                if (!errorIfNotFound)
                    return;
                if (((XPathExpression) xPathExprssion).Expression != "SELDAZOSectionRuntimeColumnsManagerContainer")
                    throw new WebPanelDesignerException(Constants.WebPanelDesigner_NodeToDeleteNotFoundErrorMessage + ((XPathExpression) xPathExprssion).Expression);
                CommonServices.Output.SelectOutput("General");
                CommonServices.Output.Show();
                CommonServices.Output.AddWarningLine(Constants.WebPanelDesigner_RuntimeColumnsManagerContainerNotFoundMessage);
                return;
            }
            // For the document element, ParentNode is the XmlDocument itself. A match on the root
            // element is therefore removed through the document like any other node.
            XmlNode webPanelParentNode = xmlNode.ParentNode;
            if (webPanelParentNode == null && ((XPathExpression) xPathExprssion).Expression != "SELDAZOSectionRuntimeColumnsManagerContainer" && errorIfNotFound)
                throw new WebPanelDesignerException(Constants.WebPanelDesigner_NodeToDeleteNotFoundErrorMessage + ((XPathExpression) xPathExprssion).Expression);
            webPanelParentNode.RemoveChild(xmlNode);
        }

        public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
        {
            // The matched nodes are copied with ToList before removal because the SelectNodes list
            // is evaluated lazily; a node without a parent is treated as an
            // error because the XPath match implies it should have one.
            foreach (XmlNode current in webPanelDocument.SelectNodes(xPathExpression.Expression).Cast<XmlNode>().ToList())
            {
                // Nodes that still have children, including text or comment nodes, are skipped and
                // left in place.
                if (current == null || current.ChildNodes.Count != 0)
                    continue;
                XmlNode parentNode = current.ParentNode;
                if (parentNode == null)
                    throw new WebPanelDesignerException(Constants.WebPanelDesigner_NodeToDeleteNotFoundErrorMessage + xPathExpression.Expression);
                parentNode.RemoveChild(current);
            }
        }

        // Lazily yields a FormVariable for each variable node, grouped by kind in a fixed order:
        // data, web session, work, system, control, then input, output and input-output. Nothing
        // is read until the caller enumerates the result. Each new enumeration reads varsPart and
        // the model again, so changes made in between are seen. The last three groups come from
        // the model that encloses the part, through the base class's part lookups.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {

            foreach (IDataVariableNode      idataVariableNode         in varsPart.DataVariables)                                           yield return varsPart.GetVariable(idataVariableNode  );
            foreach (IWebSessionVariableNode iwebSessionVariableNode  in varsPart.WebSessionVariables)                                     yield return varsPart.GetVariable(iwebSessionVariableNode   );
            foreach (IWorkVariableNode       iworkVariableNode        in varsPart.WorkVariables)                                           yield return varsPart.GetVariable(iworkVariableNode  );
            foreach (ISystemVariableNode     isystemVariableNode      in varsPart.SystemVariables)                                         yield return varsPart.GetVariable(isystemVariableNode);
            foreach (IControlVariableNode    icontrolVariableNode     in varsPart.ControlVariables)                                        yield return varsPart.GetVariable(icontrolVariableNode  );
            foreach (IInputVariableNode      iinputVariableNode       in base.GetVariables(varsPart.EnclosingNode.Model, base.PartI_SDInput)  ) yield return varsPart.GetVariable(iinputVariableNode    );
            foreach (IOutputVariableNode     ioutputVariableNode      in base.GetVariables(varsPart.EnclosingNode.Model, base.PartI_SDOutput) ) yield return varsPart.GetVariable(ioutputVariableNode   );
            // Input-output variables are not read from a separate part. They are taken from the
            // same PartI_SDInput source as the input group and filtered to the entries whose IO is
            // InputOutput.
            foreach (IInputOutputVariableNode iinputOutputVariableNode in base.GetVariables(varsPart.EnclosingNode.Model, base.PartI_SDInput)  .Where<IInputOutputVariableNode>((Func<IInputOutputVariableNode, bool>) (x => x.IO == ParmType_Enum.InputOutput))) yield return varsPart.GetVariable(iinputOutputVariableNode);
        }

        // Builds the extra variable definitions this node needs, starting from an empty sequence.
        // It adds the modal window helper's definitions when the form has a dynamic combo control
        // with add item. It adds the activity log variables when activity logging is on for the
        // node itself or for any of its action nodes. The result is a deferred Union chain, so it
        // is evaluated only when enumerated.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> definitionEnumerable = (IEnumerable<VariableDefinition>) Enumerable.Empty<VariableDefinition>();
            // Union skips definitions that VariableDefinition's equality treats as already
            // present. Example: if both groups supply an equal definition, it appears once, at the
            // position where it first occurs.
            if (this.ContainsSELDAZODynamiccomboControlWithAddItem())
                definitionEnumerable = definitionEnumerable.Union<VariableDefinition>((IEnumerable<VariableDefinition>) ModalWindowHelper.GetVariableDefinitions(this.Model));
            // Any stops at the first action node with logging on. The action nodes are not queried
            // at all when the node's own ActivityLogValue is already On, because the ||
            // short-circuits.
            if (this.ActivityLogValue == ActivityLogValue.On || this.GetActionNodes().Any<ActionNode>((Func<ActionNode, bool>) (x => x.ActivityLogValue == ActivityLogValue.On)))
                definitionEnumerable = definitionEnumerable.Union<VariableDefinition>((IEnumerable<VariableDefinition>) ActivityLog.Variables());
            return (IEnumerable<VariableDefinition>) definitionEnumerable;
        }

        // Returns the pop-over controls text built by GetPopOverControls for the working model
        // node, rather than for this node directly.
        private string GetAbstractPopOverControls()
        {
            return this.GetPopOverControls(this.GetWorkingModelNode());
        }
    }
}
