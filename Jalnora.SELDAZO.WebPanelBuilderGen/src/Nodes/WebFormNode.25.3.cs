/*
 * Edits a web panel's XML document in place by XPath: one method makes an imported copy of another
 * document's root the only child of a matched parent, one swaps a matched node for a given node,
 * two overloads delete a matched node, and one deletes matched nodes that have no children. The
 * static helpers take their documents and XPath expressions as object and cast or ToString them,
 * so a wrong argument type fails with InvalidCastException. A missing target raises
 * WebPanelDesignerException, except when the XPath text contains
 * "SELDAZOSectionRuntimeColumnsManagerContainer". In that case the "General" output pane is
 * cleared and given a warning, or nothing is reported.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Xml;
	using System.Xml.XPath;
	using System.Runtime.CompilerServices;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using System.Collections.Generic;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.Udm.Framework.Handlers.Types;
	using System.Linq;
	using Jalnora.SELDAZO.WebPanelDesignerCommon.Extensions;
	using Jalnora.SELDAZO.ObjectDesigner.Nodes;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.Architecture.Common.Services;

	// Each ControlDefAttribute, VariableDefAttribute and MethodDefAttribute pairs a key with a
	// kind, a visibility and a name, and some names carry an "{InternalName}" placeholder;
	// NodeDefinitionAttribute names the node "WebForm" and gives "Title" as its caption property.
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.HideVariable, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.HideVariable, "PopOverControlsItem", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.WebForm, MethodVisibilityType_Enum.NonVisible, "PopOver_UC.ClearComponent", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.HideVariable, "PopOverSelectedUrl", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.WebForm, MethodVisibilityType_Enum.NonVisible, "PopOver_UC.ActivateComponent", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HideVariable, "LineSeparatorControlsListItem", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HideVariable, "ControlsListItem", true)]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.WebForm, MethodVisibilityType_Enum.NonVisible, "K2BT_ModalWindow.OnClose", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.WebForm, MethodVisibilityType_Enum.NonVisible, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.WebForm, MethodVisibilityType_Enum.NonVisible, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.HideVariable, "ModalEventProgramName", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.HideVariable, "ModalEventReturnValues", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.HideVariable, "ModalWindowOrigin", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.HideVariable, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.HideVariable, "WizardStepCompleted", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.HideMethod, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.HideVariable, "WizardItemInCollection", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.HideVariable, "ConfirmMessage", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.HideVariable, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.HideVariable, "WizardItemIndex", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.HideMethod, "'U_OpenPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.HideMethod, "'U_StartPage'", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.HideMethod, "'U_RefreshPage'", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.HideVariable, "Window", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.HideVariable, "Message", false)]
	[VariableDefAttribute("Session")]
	[MethodDefAttribute("Start", MethodType_Enum.WebForm, MethodVisibilityType_Enum.NonVisible, "Start", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.WebForm, MethodVisibilityType_Enum.NonVisible, "Refresh", false)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.HideVariable, "WizardMainSDT", true)]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.HideVariable, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.HideVariable, "TrnContextAtt", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.HideVariable, "HttpRequest", false)]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.HideVariable, "ServerNowVariable", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.HideVariable, "ServerDateVariable", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.HideVariable, "GridStateFilterValue", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.HideVariable, "GridStateKey", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.HideVariable, "SavedGridView", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.HideVariable, "FoundColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.HideVariable, "GridColumns", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.HideVariable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.HideVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.HideVariable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.HideVariable, "GridConfiguration", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.HideVariable, "GridColumn", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.HideVariable, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.HideVariable, "ColumnTitle", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.HideVariable, "CurrentColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.HideVariable, "AttributeName", true)]
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = new string[] { "Title" })]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,
		IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Common.IForm
	{
		#region Node generation methods

		// Works like "replace contents": every existing child of the parent found by the XPath is
		// removed and one deep copy of newNodeDocument's root element is appended, so if parent P
		// holds A, B and C, P afterwards holds only the copy. The id attribute on P can optionally
		// be dropped.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
		{
	        XmlDocument document = (XmlDocument)webPanelDocument;
	        // SelectSingleNode returns the first match in document order, or null when nothing
	        // matches, which the branch below handles.
	        XmlNode parentNode = document.SelectSingleNode(parentXPathExprssion.ToString());
	        if (parentNode == null)
	        {
	            // The runtime columns manager container may legitimately be absent, so this case
	            // only warns. Clearing the pane first discards whatever was already shown in
	            // "General".
	            if (parentXPathExprssion.ToString().Contains("SELDAZOSectionRuntimeColumnsManagerContainer"))
	            {
	                CommonServices.Output.SelectOutput("General");
	                CommonServices.Output.Clear();
	                CommonServices.Output.AddWarningLine("The runtime columns manager container was not found.");
	                return;
	            }

	            throw new WebPanelDesignerException("Can't find the xml node: " + parentXPathExprssion.ToString());
	        }

	        // ImportNode with deep = true copies the element and all its descendants into this
	        // document's ownership; appending a node owned by another XmlDocument directly would
	        // throw ArgumentException. newNodeDocument itself is left unchanged.
	        XmlNode newNode = document.ImportNode(((XmlDocument)newNodeDocument).DocumentElement, true);
	        // ToList takes a snapshot of the children first, because ChildNodes is live and
	        // removing items while enumerating it directly would skip nodes, e.g. with A, B and C
	        // only A and C would go.
	        foreach (XmlNode item in parentNode.ChildNodes.Cast<XmlNode>().ToList())
	        {
	            parentNode.RemoveChild(item);
	        }
	        // Appending after the clear makes the imported copy the parent's sole child, whatever
	        // it held before.
	        parentNode.AppendChild(newNode);

	        // The removal happens only when the caller asks for it and the attribute exists;
	        // without the null check Attributes.Remove would receive null.
	        if (removeIdAttribute && parentNode.Attributes["id"] != null)
	            parentNode.Attributes.Remove(parentNode.Attributes["id"]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			// No null check is made: the XPath must match a node that has a parent, or a
			// NullReferenceException follows. newNode is inserted as given, not imported, so it
			// must already belong to the same document.
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(nodeToReplaceXPathExpresison.ToString());
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
		{
            // Delegates with errorIfNotFound = true, so a missing node throws, or warns for the
            // runtime columns manager container.
            WebFormNode.RemoveNode(xPathExprssion, webPanelDocument, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveNode(object xPathExprssion, object webPanelDocument, bool errorIfNotFound)
		{
            // Only the first match is removed; further nodes matching the same XPath stay in the
            // document.
            XmlNode nodeToRemove = ((XmlNode)webPanelDocument).SelectSingleNode(xPathExprssion.ToString());
            if (nodeToRemove == null)
            {
                // For the container, a miss is never an exception. With errorIfNotFound true the
                // "General" pane is cleared and warned; with false the method returns silently.
                if (xPathExprssion.ToString().Contains("SELDAZOSectionRuntimeColumnsManagerContainer"))
                {
                    if (errorIfNotFound)
                    {
                        CommonServices.Output.SelectOutput("General");
                        CommonServices.Output.Clear();
                        CommonServices.Output.AddWarningLine("The runtime columns manager container was not found.");
                    }
                    return;
                }

                // Every other miss throws only when errorIfNotFound is true; otherwise the call is
                // a no-op.
                if (errorIfNotFound)
                    throw new WebPanelDesignerException("Can't find the xml node: " + xPathExprssion.ToString());
                return;
            }
            // A node can be found by XPath and still have no ParentNode, which the check below
            // accounts for.
            XmlNode parentNode = nodeToRemove.ParentNode;

            // The parentNode could be null if the node is inside a gx control (i.e ContextHelpControl caption)
    	    if (errorIfNotFound && (parentNode == null && !xPathExprssion.ToString().Contains("SELDAZOSectionRuntimeColumnsManagerContainer")))
                throw new WebPanelDesignerException("Can't find the xml node: " + xPathExprssion.ToString());

            // When the parent is null and no exception was raised (errorIfNotFound false, or the
            // container path), the node is left where it is and nothing is reported.
            if (parentNode != null)
                    parentNode.RemoveChild(nodeToRemove);
		}

        // Unlike the static helpers this is an instance method and takes typed arguments. It
        // removes each node matched by the expression that has no child nodes at all. Only the
        // matched node goes: a parent emptied by the removal is not revisited, so for P containing
        // only an empty E, E is removed but P stays.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
        {
            // The expression text is evaluated against the given node, so relative XPath is
            // resolved from webPanelDocument rather than from the document root.
            foreach (XmlNode node in webPanelDocument.SelectNodes(xPathExpression.Expression))
            {
                // Each match is tested on its own; a node with children is left untouched and the
                // loop moves on.
                if (node != null)
                {
                    // Attributes are not child nodes, so an element with only attributes counts as
                    // empty, while any text, comment or whitespace child keeps it. The loop body
                    // always leaves on its first pass, by break or throw, so it acts as a single
                    // check.
                    while (node.ChildNodes.Count == 0)
                    {
                        XmlNode parentNode = node.ParentNode;
                        if (parentNode == null)
                        {
                            // A matched empty node without a parent, such as a detached or
                            // document-level node, stops the whole pass with an exception; matches
                            // already removed stay removed.
                            throw new WebPanelDesignerException("Can't find the xml node: " + xPathExpression.ToString());
                        }
                        else
                        {
                            parentNode.RemoveChild(node);
                            // Leaving after one removal is required because the detached node
                            // still has no children and would otherwise be tested again with a
                            // null parent.
                            break;
                        }
                    }
                }

            }
        }

		#endregion
	}
}
