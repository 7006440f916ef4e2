/*
 * Supplies the WebForm designer node's variables and a set of static helpers that edit a web panel
 * XML document by XPath. GetVariables is a lazy iterator: for each form structure it looks up a
 * matching PartSDT<> type by reflection and yields whatever that type's Variables accessor
 * returns. AddNode, ReplaceNode and the RemoveNode overloads find a node with SelectSingleNode on
 * the ToString text of their XPath argument. They then replace a parent's content, swap a node in
 * place, or detach it, while RemoveXmlNodesIfEmpty removes every childless match. When AddNode, or
 * RemoveNode asked to report misses, finds no match, it throws WebPanelDesignerException; if the
 * expression names K2BSectionRuntimeColumnsManagerContainer it instead writes a warning to the
 * General output pane and leaves the document unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes above the class declare, by name, the events and subroutines (MethodDef),
	// standard controls (ControlDef) and variables (VariableDef) of the WebForm node, each with a
	// visibility and the name it takes in the generated object. Some targets are quoted subroutine
	// names such as 'U_StartPage', others are qualified events such as
	// K2BT_ConfirmDialog.OnOKClicked, and the filter variables embed an {InternalName}
	// placeholder, as in K2BFilterValuesSDT_{InternalName}. NodeDefinition names the node
	// "WebForm" and lists Title in CaptionProperties.
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Property, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Property, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Property, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Property, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Property, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Property, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Property, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Property, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Property, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Property, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Property, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Property, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Property, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Property, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Property, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Property, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Property, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Property, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Property, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Property, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Property, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Property, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Property, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Property, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Property, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Property, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Property, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Property, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Property, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Property, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Property, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Property, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Property, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Property, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Property, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Property, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region IVariablesGenerator Members
		// Yields the variables of each structure in Structures, found by reflection. As an
		// iterator, it reads no structure until the caller enumerates, and any exception from the
		// reflective call surfaces during enumeration rather than at the call. For each structure,
		// at most one matching type contributes: the first one whose Variables accessor returns a
		// non-null sequence.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Each structure is handled on its own, so variables from several structures come out
			// one after another in Structures order.
			foreach (FormStructure str in this.Structures)
			{
				Type genType = typeof(FormVariable);
				// The candidate types come from the assembly that defines the structure's runtime
				// type, not from this node's assembly, and GetTypes also returns open generic
				// definitions.
				foreach (Type innerType in str.GetType().Assembly.GetTypes())
				{
					// A candidate must be a generic type built from PartSDT<> whose base type's
					// first generic argument derives from FormVariable; a type argument equal to
					// FormVariable itself fails IsSubclassOf.
					if (innerType.IsGenericType &&
						innerType.GetGenericTypeDefinition() == typeof(PartSDT<>) &&
						innerType.BaseType.GetGenericArguments()[0].IsSubclassOf(genType))
					{
						// GetProperty with only a name finds public properties, so a matching type
						// without a public Variables property is skipped and the scan goes on.
						PropertyInfo genProp = innerType.GetProperty("Variables");
						if (genProp != null)
						{
							// Takes the first accessor that GetAccessors(true) returns, public or
							// not, and calls it on the structure with varPart as its single
							// argument.
							MethodInfo genPropGetMethod = genProp.GetAccessors(true)[0];
							object[] paramObj = new object[] { varPart };
							// The as cast turns a result of any other type into null, which is
							// then handled like no result at all.
							IEnumerable<FormVariable> variables = genPropGetMethod.Invoke(str, paramObj) as IEnumerable<FormVariable>;
							// A null result leaves the type scan running, so a later matching type
							// in the same assembly can still supply the variables.
							if (variables != null)
							{
								foreach (FormVariable var in variables)
								{
									yield return var;
								}

								// Stops the type scan once one sequence has been yielded, so the
								// outer loop moves on to the next structure.
								break;
							}
						}
					}
				}
			}
		}

		#endregion

		#region Extra

		// Replaces all children of the node matched by the XPath with a deep copy of the root
		// element of newNodeDocument. Both document arguments are cast to XmlDocument, so both
		// must be one, and the XPath is the ToString text of the first argument.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
		{
			// SelectSingleNode returns the first match in document order, so only one parent is
			// changed even if the expression matches several nodes.
			XmlNode parentNode = ((XmlNode)webPanelDocument).SelectSingleNode(parentXPathExprssion.ToString());
			
			if (parentNode == null)
			{
				// A missing parent is an error unless the expression mentions
				// K2BSectionRuntimeColumnsManagerContainer; in that case nothing is changed and a
				// warning goes to the General output pane.
				if (!parentXPathExprssion.ToString().Contains("K2BSectionRuntimeColumnsManagerContainer"))
					throw new WebPanelDesignerException(string.Format(ExceptionsMessages.XpathExprssion_NoMatch_Exception_Message, parentXPathExprssion.ToString()));

				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddWarningLine(ExceptionsMessages.RuntimeColumnsManager_NotFound_Warning_Message);
				return;
			}

			// ImportNode gives the copy to the web panel document as its owner. Appending a node
			// owned by another XmlDocument would throw, and the deep import brings along all
			// descendants and attributes.
			XmlNode newNode = ((XmlDocument)webPanelDocument).ImportNode(((XmlDocument)newNodeDocument).DocumentElement, true);

			// Clears the existing children first, so the imported element becomes the only child;
			// a parent that held three elements ends up with just the new one.
			while (parentNode.FirstChild != null)
			{
				parentNode.RemoveChild(parentNode.FirstChild);
			}
			parentNode.AppendChild(newNode);

			// The id removal applies to the parent that now holds the new element, not to the
			// imported element itself.
			if (removeIdAttribute)
			{
				if (parentNode.Attributes["id"] != null)
					parentNode.Attributes.Remove(parentNode.Attributes["id"]);
			}
		}

		// Puts newNode in place of the first node the XPath matches, at the same position under
		// its parent. newNode must belong to webPanelDocument, for instance by being created or
		// imported through it, or ReplaceChild throws. The expression must match a node that has a
		// parent.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode oldNode = ((XmlNode)webPanelDocument).SelectSingleNode(nodeToReplaceXPathExpresison.ToString());
			XmlNode parentOld = oldNode.ParentNode;
			parentOld.ReplaceChild((XmlNode)newNode, oldNode);
		}

		// Behaves as the three-argument overload with errorIfNotFound true, so a missing node
		// throws unless the expression names the runtime columns manager container.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
		{
			RemoveNode(xPathExprssion, webPanelDocument, true);
		}

		// Detaches the first node the XPath matches from its parent. When errorIfNotFound is true,
		// a missing node follows the same rule as in AddNode: an exception in general, a warning
		// for the runtime columns manager container.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument, bool errorIfNotFound)
		{
			XmlNode nodeToRemove = ((XmlNode)webPanelDocument).SelectSingleNode(xPathExprssion.ToString());
			
			if (nodeToRemove == null)
			{
				// This check comes before the container test, so callers passing false get neither
				// an exception nor a warning when nothing matches.
				if (!errorIfNotFound)
					return;

				if (!xPathExprssion.ToString().Contains("K2BSectionRuntimeColumnsManagerContainer"))
				{
					throw new WebPanelDesignerException(string.Format(ExceptionsMessages.XpathExprssion_NoMatch_Exception_Message, xPathExprssion.ToString()));

				}

				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddWarningLine(ExceptionsMessages.RuntimeColumnsManager_NotFound_Warning_Message);
				return;
			}

			System.Xml.XmlNode parentNodeToRemove = nodeToRemove.ParentNode;
			// A matched node with no parent, such as the document node itself or an attribute
			// (XmlAttribute.ParentNode is null), throws here when errorIfNotFound is true and the
			// expression does not name the container.
			if (parentNodeToRemove == null && !xPathExprssion.ToString().Contains("K2BSectionRuntimeColumnsManagerContainer") && errorIfNotFound)
			{
				throw new WebPanelDesignerException(string.Format(ExceptionsMessages.XpathExprssion_NoMatch_Exception_Message, xPathExprssion.ToString()));
			}
			parentNodeToRemove.RemoveChild(nodeToRemove);
		}

		/// <summary>
		/// Remueve los nodos con el xpath especificado, si el nodo no tiene hijos.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
		{
			// Unlike the static helpers, this is an instance method: it takes the Expression text
			// of an XPathExpression and acts on every match, not just the first.
			XmlNodeList nodeListToRemove = webPanelDocument.SelectNodes(xPathExpression.Expression);
			foreach (XmlNode nodeToRemove in nodeListToRemove)
			{
				// HasChildNodes counts text and whitespace text nodes as children, so an empty
				// element is removed while one holding only text or whitespace is kept. Only the
				// matched nodes are checked, and a parent left empty by a removal is not
				// rechecked.
				if (nodeToRemove == null || nodeToRemove.HasChildNodes)
				{
					continue;
				}

				System.Xml.XmlNode parentNodeToRemove = nodeToRemove.ParentNode;
				// A match with no parent throws with the same no-match message used for missing
				// nodes, formatted with the expression's ToString text.
				if (parentNodeToRemove == null)
				{
					throw new WebPanelDesignerException(string.Format(ExceptionsMessages.XpathExprssion_NoMatch_Exception_Message, xPathExpression.ToString()));
				}

				parentNodeToRemove.RemoveChild(nodeToRemove);
			}
		}
		#endregion

	}
}
