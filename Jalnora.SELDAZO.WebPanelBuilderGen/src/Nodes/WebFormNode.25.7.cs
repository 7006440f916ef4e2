/*
 * Edits a web panel held as an XmlDocument by locating nodes with XPath strings: it replaces a
 * parent's whole content with one imported element, swaps one node for another, deletes a node,
 * and deletes matched nodes that have no children. The static helpers take every argument as
 * object and cast it at runtime, so passing anything other than an XmlDocument or XmlNode, or a
 * non-string expression, ends in an InvalidCastException. The helpers share no state: each call
 * works only on the document it is given, so calls can come in any order. A lookup that names the
 * SELDAZOSectionRuntimeColumnsManagerContainer section is tolerated: it only writes a warning to
 * the General output pane, where any other missing target throws a WebPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares the node's variables, methods and controls by name, each with a
	// RuleFunction string that is kept exactly as written. Some values are quoted (as in
	// 'U_RefreshPage'), some are dotted (as in K2BT_ModalWindow.OnClose) and some carry an
	// {InternalName} placeholder. Renaming a variable, method or control therefore means editing
	// its string here, because nothing in this file derives it.
	[VariableDef(Name = "ColumnTitle", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "ColumnTitle", IsGridConstat = true)]
	[VariableDef(Name = "AttributeName", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "AttributeName", IsGridConstat = true)]
	[VariableDef(Name = "SelectedByDefault", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "GridColumnSelectedByDefault", IsGridConstat = true)]
	[VariableDef(Name = "GridConfiguration", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "GridConfiguration", IsGridConstat = true)]
	[VariableDef(Name = "CurrentColumn", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "CurrentColumn", IsGridConstat = true)]
	[VariableDef(Name = "ActivityLogProperty")]
	[VariableDef(Name = "PopOverControlsSDT", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "PopOverControls", IsGridConstat = true)]
	[VariableDef(Name = "SavedGridView", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "SavedGridView", IsGridConstat = true)]
	[VariableDef(Name = "ActivityLogProperties")]
	[VariableDef(Name = "FoundColumn", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "FoundColumn", IsGridConstat = true)]
	[VariableDef(Name = "GridColumns", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "GridColumns", IsGridConstat = true)]
	[VariableDef(Name = "PopOverControlsSDTItem", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "PopOverControlsItem", IsGridConstat = true)]
	[VariableDef(Name = "PopOverSelectedUrl", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "PopOverSelectedUrl", IsGridConstat = true)]
	[MethodDef(RuleName = "Refresh", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.Public, RuleFunction = "Refresh", IsAlwaysRegenerableSource = false)]
	[MethodDef(RuleName = "Start", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.Public, RuleFunction = "Start", IsAlwaysRegenerableSource = false)]
	[VariableDef(Name = "ModalEventProgramName", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "ModalEventProgramName", IsGridConstat = true)]
	[MethodDef(RuleName = "RefreshPage", Type = MethodType.CallableFromPage, Visibility = MethodVisibilityType.Internal, RuleFunction = "'U_RefreshPage'", IsAlwaysRegenerableSource = false)]
	[MethodDef(RuleName = "StartPage", Type = MethodType.CallableFromPage, Visibility = MethodVisibilityType.Internal, RuleFunction = "'U_StartPage'", IsAlwaysRegenerableSource = false)]
	[MethodDef(RuleName = "OpenPage", Type = MethodType.CallableFromPage, Visibility = MethodVisibilityType.Internal, RuleFunction = "'U_OpenPage'", IsAlwaysRegenerableSource = false)]
	[VariableDef(Name = "ModalEventReturnValues", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "ModalEventReturnValues", IsGridConstat = true)]
	[VariableDef(Name = "SELDAZOFilterValuesSDTItem", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "SELDAZOFilterValuesSDTItem_{InternalName}", IsGridConstat = true)]
	[VariableDef(Name = "SELDAZOFilterValuesSDT", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "SELDAZOFilterValuesSDT_{InternalName}", IsGridConstat = true)]
	[VariableDef(Name = "GridColumn", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "GridColumn", IsGridConstat = true)]
	[VariableDef(Name = "ModalWindowOrigin", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "ModalWindowOrigin", IsGridConstat = true)]
	[MethodDef(RuleName = "ConfirmNo", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.PrivateOrObjectVisibility, RuleFunction = "'ConfirmNo'", IsAlwaysRegenerableSource = true)]
	[VariableDef(Name = "MultipleFilterItem", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "MultipleFilterItem_{InternalName}", IsGridConstat = true)]
	[VariableDef(Name = "ActivityListItem", Visibility = VariableVisibilityType.ServerOnly, RuleFunction = "ActivityListItem", IsGridConstat = true)]
	[VariableDef(Name = "ConfirmationRequired", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "ConfirmationRequired", IsGridConstat = true)]
	[VariableDef(Name = "ConfirmMessage", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "ConfirmMessage", IsGridConstat = true)]
	[VariableDef(Name = "Window", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "Window")]
	[VariableDef(Name = "ConfirmationSubId", Visibility = VariableVisibilityType.ServerOnly, RuleFunction = "ConfirmationSubId", IsGridConstat = true)]
	[VariableDef(Name = "ActivityList", Visibility = VariableVisibilityType.ServerOnly, RuleFunction = "ActivityList", IsGridConstat = true)]
	[VariableDef(Name = "ContextualHelpControlsList", Visibility = VariableVisibilityType.ServerOnly, RuleFunction = "ControlsList", IsGridConstat = true)]
	[VariableDef(Name = "HttpRequest", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "HttpRequest")]
	[VariableDef(Name = "MultiRowCurrentIndex", Visibility = VariableVisibilityType.ServerOnly, RuleFunction = "MultiRowCurrentIndex", IsGridConstat = true)]
	[VariableDef(Name = "InCollection", Visibility = VariableVisibilityType.ServerOnly, RuleFunction = "InCollection", IsGridConstat = true)]
	[VariableDef(Name = "ContextualHelpControlsListItem", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "ControlsListItem", IsGridConstat = true)]
	[VariableDef(Name = "LineSeparatorControlsList", Visibility = VariableVisibilityType.ServerOnly, RuleFunction = "LineSeparatorControlsList", IsGridConstat = true)]
	[VariableDef(Name = "LineSeparatorControlsListItem", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "LineSeparatorControlsListItem", IsGridConstat = true)]
	[VariableDef(Name = "StepCompleted", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "WizardStepCompleted", IsGridConstat = true)]
	[VariableDef(Name = "WizardData", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "WizardData", IsGridConstat = true)]
	[VariableDef(Name = "ServerNowVariable", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "ServerNowVariable", IsGridConstat = true)]
	[VariableDef(Name = "WizardItemIndex", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "WizardItemIndex", IsGridConstat = true)]
	[VariableDef(Name = "WizardItemInCollection", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "WizardItemInCollection", IsGridConstat = true)]
	[VariableDef(Name = "WizardMainSDT", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "WizardMainSDT", IsGridConstat = true)]
	[VariableDef(Name = "ServerDateVariable", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "ServerDateVariable", IsGridConstat = true)]
	[VariableDef(Name = "TrnContextAtt", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "TrnContextAtt")]
	[VariableDef(Name = "TrnContext", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "TrnContext")]
	[VariableDef(Name = "Message", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "Message")]
	[VariableDef(Name = "GridStateFilterValue", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "GridStateFilterValue", IsGridConstat = true)]
	[VariableDef(Name = "GridState", Visibility = VariableVisibilityType.ServerOnly, RuleFunction = "GridState", IsGridConstat = true)]
	[VariableDef(Name = "GridStateKey", Visibility = VariableVisibilityType.GridConstant, RuleFunction = "GridStateKey", IsGridConstat = true)]
	[MethodDef(RuleName = "ConfirmYes", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.PrivateOrObjectVisibility, RuleFunction = "'ConfirmYes'", IsAlwaysRegenerableSource = true)]
	[ControlDef(Name = "ModalWebComponent", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "K2BT_ModalWindowComponent", IsContextual = true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef(RuleName = "ModalWindowCloseEvent", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.Public, RuleFunction = "K2BT_ModalWindow.OnClose", IsAlwaysRegenerableSource = true)]
	[MethodDef(RuleName = "ModalCancelledGlobalEvent", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.Public, RuleFunction = "GlobalEvents.K2BT_ModalCancelled", IsAlwaysRegenerableSource = true)] //It's necessary for a defined web panel to have isAlwaysRegenerableSource property set to true
	[ControlDef(Name = "TableConditionalConfirm", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "TableConditionalConfirm", IsContextual = true)]
	[ControlDef(Name = "ContextHelpUserControl", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "ContextHelpUserControl", IsContextual = true)]
	[ControlDef(Name = "LineSeparatorUserControl", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "LineSeparatorUserControl", IsContextual = true)]
	[MethodDef(RuleName = "UserWizardConfirm", Type = MethodType.CallableFromPage, Visibility = MethodVisibilityType.Internal, RuleFunction = "'U_WizardConfirm'", IsAlwaysRegenerableSource = true)]
	[MethodDef(RuleName = "GlobalWizardConfirm", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.PrivateOrObjectVisibility, RuleFunction = "GlobalEvents.SELDAZO_WizardConfirm", IsAlwaysRegenerableSource = true)]
	[MethodDef(RuleName = "PopOverActivateComponent", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.Public, RuleFunction = "PopOver_UC.ActivateComponent", IsAlwaysRegenerableSource = true)]
	[MethodDef(RuleName = "TransactionConfirmedGlobalEvent", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.Public, RuleFunction = "GlobalEvents.K2BT_ModalConfirmed", IsAlwaysRegenerableSource = true)] //It's necessary for a defined web panel to have isAlwaysRegenerableSource property set to true
	[MethodDef(RuleName = "PopOverClearComponent", Type = MethodType.ServerOnly, Visibility = MethodVisibilityType.Public, RuleFunction = "PopOver_UC.ClearComponent", IsAlwaysRegenerableSource = true)]
	[ControlDef(Name = "PopOverSection", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "PopOver_Section", IsContextual = true)]
	[ControlDef(Name = "Table_LineSeparator_ContextHelp_Container", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "Table_LineSeparator_ContextHelp_Container", IsContextual = true)]
	[ControlDef(Name = "PopOverUserControlName", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "PopOver_UC", IsContextual = true)]
	[ControlDef(Name = "ModalWindow", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "K2BT_ModalWindow", IsContextual = true)]
	[ControlDef(Name = "PopOverWebComponent", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "PopOver_WC", IsContextual = true)]
	[ControlDef(Name = "ButtonConfirmNo", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "I_ButtonConfirmNo", IsContextual = true)]
	[ControlDef(Name = "ButtonConfirmYes", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "I_ButtonConfirmYes", IsContextual = true)]
	[ControlDef(Name = "Section_CondConf_Dialog", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "Section_CondConf_Dialog", IsContextual = true)]
	[ControlDef(Name = "Confirm_Hidden_ActionsTable", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "Confirm_Hidden_ActionsTable", IsContextual = true)]
	[ControlDef(Name = "Section_CondConf_DialogInner", Type = ControlType.LayoutControl, Visibility = ControlVisibilityType.UserVisible, RuleFunction = "Section_CondConf_Dialog_Inner", IsContextual = true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, 
												IGetCommands, 
												INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, 
												ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, PopOver.IPopOverGenerator, IForm
	{
		#region Static- Methods
		// Replaces all current children of the node matched by parentXPathExprssion with a deep
		// copy of newNodeDocument's root element. webPanelDocument is cast to XmlNode for the
		// lookup but to XmlDocument for the import, so it must be a whole XmlDocument.
		// newNodeDocument must also be an XmlDocument, because only its DocumentElement is copied.
		internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
		{
			// Only the first match is used; if the expression matches several nodes, the later
			// ones are left untouched.
			XmlNode parentNode = ((XmlNode)webPanelDocument).SelectSingleNode((string)parentXPathExprssion);
			// A missing parent is an error unless the expression refers to the runtime columns
			// manager container. In that case the call only warns and leaves the document
			// unchanged.
			if (parentNode == null)
			{
				// The check is made with RuleHelper.CalledFromMethodName against the literal
				// SELDAZOSectionRuntimeColumnsManagerContainer; any other expression that matches
				// nothing throws.
				if (!RuleHelper.CalledFromMethodName((string)parentXPathExprssion, "SELDAZOSectionRuntimeColumnsManagerContainer"))
				{
					throw new WebPanelDesignerException(Resources.ParentNodeNotFoundInWebPanel((string)parentXPathExprssion));
				}
				// The General pane is selected and shown before the warning line is added, so the
				// message appears in that pane.
				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddWarningLine(Resources.RuntimeColumnsManagerContainerNotFound);
			}
			else
			{
				// ImportNode with deep set to true copies the element and its whole subtree into
				// webPanelDocument's ownership. Without the import, AppendChild would reject a
				// node created by a different document.
				XmlNode nodeToAdd = ((XmlDocument)webPanelDocument).ImportNode(((XmlDocument)newNodeDocument).DocumentElement, true);
				XmlNodeList nodes = parentNode.ChildNodes;
				// ChildNodes is a live list, so removing items while walking it directly would
				// skip every other node. Copying it with ToList first lets all of them be removed.
				// For example, with children A, B and C, a direct walk would remove A and C but
				// leave B.
				foreach (XmlNode node in nodes.Cast<XmlNode>().ToList())
				{
					parentNode.RemoveChild(node);
				}
				parentNode.AppendChild(nodeToAdd);
				// The id attribute is removed from the parent that was found, not from the
				// inserted node. If the parent has no id, nothing is changed.
				if (removeIdAttribute && parentNode.Attributes["id"] != null)
				{
					parentNode.Attributes.Remove(parentNode.Attributes["id"]);
				}
			}
		}

		// Swaps the node matched by the expression for newNode in the same position. newNode must
		// already belong to webPanelDocument's document, because ReplaceChild throws an
		// ArgumentException for a node created by another document; nodes from elsewhere should
		// first go through ImportNode, as AddNode does.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode((string)nodeToReplaceXPathExpresison);
			// Precondition: the expression must match a node whose ParentNode is not null. A
			// document node or an attribute has no ParentNode, so matching one fails at this line.
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		// Behaves like the three-argument overload with errorIfNotFound set to true, so a missing
		// node throws unless it is the runtime columns manager container.
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
		{
			RemoveNode(xPathExprssion, webPanelDocument, true);
		}

		// Deletes the first node matched by the expression, handling three cases. A match with a
		// parent is removed. A match without a parent, such as an attribute or the document
		// itself, cannot be removed. No match at all is either thrown as an error, reported as a
		// warning or ignored, depending on the container check and errorIfNotFound.
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument, bool errorIfNotFound)
		{
			// Only the first match is removed; calling again with the same expression removes the
			// next one.
			XmlNode node = ((XmlNode)webPanelDocument).SelectSingleNode((string)xPathExprssion);
			if (node != null)
			{
				XmlNode parentNode = node.ParentNode;
				// SelectSingleNode can return nodes with a null ParentNode, for example an
				// XmlAttribute selected by an @name step. Such a node is treated like a node that
				// was not found.
				if (parentNode == null)
				{
					// Unlike the not-found branches below, this branch never warns for the
					// container; it simply does nothing. With errorIfNotFound false, it also stays
					// silent for any other expression.
					if ((!RuleHelper.CalledFromMethodName((string)xPathExprssion, "SELDAZOSectionRuntimeColumnsManagerContainer")) && errorIfNotFound == true)
					{
						throw new WebPanelDesignerException(Resources.NodeToRemoveNotFoundInWebPanel((string)xPathExprssion));
					}
				}
				else
				{
					parentNode.RemoveChild(node);
				}
			}
			else if (RuleHelper.CalledFromMethodName((string)xPathExprssion, "SELDAZOSectionRuntimeColumnsManagerContainer"))
			{
				// For the container, errorIfNotFound decides between a warning and silence, never
				// an exception. For example, RemoveNode(containerPath, doc, false) on a document
				// without that section returns with no output.
				if (errorIfNotFound == true)
				{
					CommonServices.Output.SelectOutput("General");
					CommonServices.Output.Show();
					CommonServices.Output.AddWarningLine(Resources.RuntimeColumnsManagerContainerNotFound);
				}
			}
			else
			{
				// With errorIfNotFound false, a missing ordinary node is ignored, so callers can
				// remove optional parts without checking for them first.
				if(errorIfNotFound == true)
				{
					throw new WebPanelDesignerException(Resources.NodeToRemoveNotFoundInWebPanel((string)xPathExprssion));
				}
			}
		}
		#endregion
		#region Remove Method
		// Deletes every node matched by the expression that has no child nodes at the moment it is
		// checked. Any child counts, including whitespace text or a comment, so an element holding
		// only a line break is kept. Attributes are not child nodes, so an element that has
		// attributes but no content is removed.
		public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument) {
			// The matches are copied into a list before any removal so that deletions cannot
			// disturb the walk. The matches come in document order, so an ancestor is checked
			// before its descendants. For example, if <a><b/></a> both match, a still holds b when
			// it is checked and stays; only b is removed, and a is left empty.
			foreach (XmlNode xmlNode in webPanelDocument.SelectNodes(xPathExpression.Expression).Cast<XmlNode>().ToList()) {
				// Nodes that already have children are skipped silently; only empty ones reach the
				// removal.
				if (xmlNode != null && xmlNode.ChildNodes.Count == 0) {
					XmlNode parentNode = xmlNode.ParentNode;
					// An empty match with no ParentNode, such as an attribute or the document
					// itself, stops the whole pass with an exception. Nodes removed before that
					// point stay removed.
					if (parentNode == null) {
						throw new WebPanelDesignerException(Resources.NodeToRemoveNotFoundInWebPanel(xPathExpression.Expression));
					}
					parentNode.RemoveChild(xmlNode);
				}
			}
		}
		#endregion
	}
}
