/*
 * Edits a web panel XML document and gathers variable definitions for a designer root node. Static
 * helpers find nodes by an XPath expression's text, then replace a node's children, replace the
 * node itself, remove it, or remove matches that have no children. The path
 * "SELDAZOSectionRuntimeColumnsManagerContainer" may be absent: instead of throwing, the code
 * clears the "General" output pane and writes a warning. The two GetVariables methods build on
 * each other's kind of sources: child controls and variable nodes for a given variables part, and
 * modal-window and activity log definitions chosen by what the form contains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef attribute pairs a name used by this node with a
	// generated name, and some generated names carry an {InternalName} placeholder, as in
	// "MultipleFilterItem_{InternalName}".
	[ControlDef("ModalWebComponent", ControlType.Control, ControlVisibilityType.Internal, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType.Control, ControlVisibilityType.Internal, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Control, ControlVisibilityType.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Control, ControlVisibilityType.Internal, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Control, ControlVisibilityType.Internal, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType.Control, ControlVisibilityType.Internal, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType.Control, ControlVisibilityType.Internal, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType.Control, ControlVisibilityType.Internal, "PopOver_Section", true)]

	[VariableDef("SelectedByDefault", VariableVisibilityType.ExternalDynamic, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType.ExternalDynamic, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.ExternalDynamic, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.ExternalDynamic, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.ExternalDynamic, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.ExternalDynamic, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.ExternalDynamic, "ModalWindowOrigin", true)]

	[CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.External, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.ExternalDynamic, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.ExternalDynamic, "ModalEventReturnValues", true)]
	[CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType.Subroutine, CodeParseHelper.MethodVisibilityType.Internal, "'U_StartPage'", false)]
	[CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType.Subroutine, CodeParseHelper.MethodVisibilityType.Internal, "'U_OpenPage'", false)]
	[CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.External, "Refresh", false)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]

	[CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.External, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.External, "PopOver_UC.ClearComponent", true)]
	[CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.External, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.Control, ControlVisibilityType.Internal, "K2BT_ConfirmDialog", true)]
	[CodeParseHelper.MethodDef("ModalWindowCloseEvent", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.External, "K2BT_ModalWindow.OnClose", true)]
	[CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.External, "GlobalEvents.K2BT_ModalCancelled", true)]
	[CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType.Subroutine, CodeParseHelper.MethodVisibilityType.Internal, "'U_WizardConfirm'", true)]
	[CodeParseHelper.MethodDef("ConfirmDialogCancel", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[CodeParseHelper.MethodDef("ConfirmDialogOK", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType.Subroutine, CodeParseHelper.MethodVisibilityType.Internal, "'U_RefreshPage'", false)]
	[CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType.Event, CodeParseHelper.MethodVisibilityType.Public, "'ConfirmNo'", true)]

	[VariableDef("TrnContextAtt", VariableVisibilityType.ExternalDynamic, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType.ExternalDynamic, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType.ExternalDynamic, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.ExternalDynamic, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType.External, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType.ExternalDynamic, "Message", false)]
	[VariableDef("Window", VariableVisibilityType.ExternalDynamic, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.ExternalDynamic, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.ExternalDynamic, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.ExternalDynamic, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.External, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType.ExternalDynamic, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.ExternalDynamic, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.ExternalDynamic, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.ExternalDynamic, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.ExternalDynamic, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.ExternalDynamic, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.External, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType.ExternalDynamic, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.ExternalDynamic, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.ExternalDynamic, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.External, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.ExternalDynamic, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.External, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType.External, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.ExternalDynamic, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.ExternalDynamic, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType.External, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.ExternalDynamic, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.ExternalDynamic, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.External, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.ExternalDynamic, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType.ExternalDynamic, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.ExternalDynamic, "GridConfiguration", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Replaces every existing child of the node matched by parentXPathExprssion with a deep
		// copy of newNodeDocument's root element, so the copy becomes that node's only child; when
		// removeIdAttribute is set, the matched parent, not the new node, loses its id attribute.
		internal static void AddNode(System.Xml.XPath.XPathExpression parentXPathExprssion, System.Xml.XmlDocument newNodeDocument, System.Xml.XmlDocument webPanelDocument, bool removeIdAttribute)
		{
			// SelectSingleNode takes only the first match of the expression text, so later matches
			// of the same path are left untouched.
			XmlNode parentNode = webPanelDocument.SelectSingleNode(parentXPathExprssion.Expression);
			if (parentNode == null)
			{
				// Only this exact path may be missing; any other unmatched path is an error in the
				// panel layout and throws.
				if (parentXPathExprssion.Expression != "SELDAZOSectionRuntimeColumnsManagerContainer")
				{
					throw new WebPanelDesignerException("Invalid Xml Path: " + parentXPathExprssion.Expression);
				}
				// Clearing the pane first removes anything earlier written to "General", so the
				// warning is the only line left there; the document is then returned unchanged.
				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Clear();
				CommonServices.Output.AddWarningLine("Runtime columns manager section not found");
				return;
			}
			// The root comes from a different XmlDocument, so it must be imported (deep copy,
			// true) before it can be appended; appending a foreign node would throw.
			XmlNode newNode = (XmlNode)webPanelDocument.ImportNode(newNodeDocument.DocumentElement, true);

			// The children are copied into a list first because ChildNodes is live; removing from
			// it while enumerating it directly would shift positions and skip every other child.
			System.Collections.IEnumerator enumChildren = parentNode.ChildNodes.Cast<XmlNode>().ToList().GetEnumerator();
			try
			{
				while (enumChildren.MoveNext())
				{
					XmlNode removingChildren = (XmlNode)enumChildren.Current;
					parentNode.RemoveChild(removingChildren);
				}
			}
			finally
			{
				System.IDisposable disposable = enumChildren as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// Appending only after all removals guarantees the imported node is the sole child,
			// for example a parent with three children ends with exactly one.
			parentNode.AppendChild(newNode);

			// The check for null is needed because Attributes["id"] returns null when the
			// attribute is absent, and Remove is then skipped.
			if (removeIdAttribute && parentNode.Attributes["id"] != null)
			{
				parentNode.Attributes.Remove(parentNode.Attributes["id"]);
			}
		}

		// Throws a NullReferenceException when the XPath matches nothing or matches the document
		// root. The root of newNode is imported into webPanelDocument before it replaces the
		// node.
		internal static void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlDocument newNode, XmlDocument webPanelDocument)
		{
			XmlNode nodeToReplace = (XmlNode)webPanelDocument.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			// ImportNode makes a copy, so newNode's own document keeps its element and can be
			// reused by later calls.
			nodeToReplace.ParentNode.ReplaceChild(webPanelDocument.ImportNode(newNode.DocumentElement, true), nodeToReplace);
		}

		// Default form that treats a missing node as an error, with the same special handling for
		// the runtime columns manager path.
		internal static void RemoveNode(XPathExpression xPathExprssion, XmlDocument webPanelDocument)
		{
			RemoveNode(xPathExprssion, webPanelDocument, true);
		}

		// Removes the first node matching the expression from its parent; with errorIfNotFound
		// set, a missing node throws, except for the runtime columns manager path, which only
		// writes a warning; with it cleared, a missing node is silently ignored.
		internal static void RemoveNode(XPathExpression xPathExprssion, XmlDocument webPanelDocument, bool errorIfNotFound)
		{
			XmlNode targetNode = (XmlNode)webPanelDocument.SelectSingleNode(xPathExprssion.Expression);

			if (targetNode != null)
			{
				object parentNode = targetNode.ParentNode;

				// A match with no parent, such as the document node itself, throws here for any
				// other path when errorIfNotFound is set.
				if (parentNode == null && xPathExprssion.Expression != "SELDAZOSectionRuntimeColumnsManagerContainer" && errorIfNotFound)
				{
					throw new WebPanelDesignerException("Invalid Xml Path: " + xPathExprssion.Expression);
				}

				((XmlNode)parentNode).RemoveChild(targetNode);
			}
			else if (xPathExprssion.Expression == "SELDAZOSectionRuntimeColumnsManagerContainer")
			{
				// For this optional section a missing node is reported as a warning only, and
				// nothing is written when errorIfNotFound is false.
				if (errorIfNotFound)
				{
					CommonServices.Output.SelectOutput("General");
					CommonServices.Output.Clear();
					CommonServices.Output.AddWarningLine("Runtime columns manager section not found");
				}
			}
			else if (errorIfNotFound)
			{
				throw new WebPanelDesignerException("Invalid Xml Path: " + xPathExprssion.Expression);
			}
		}

		// Removes each node matched by the expression that has no child nodes; matched nodes that
		// still have children, including text, comments or whitespace nodes, are kept.
		public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
		{
			System.Collections.IEnumerator enumSelect = webPanelDocument.SelectNodes(xPathExpression.Expression).GetEnumerator();
			try
			{
				while (enumSelect.MoveNext())
				{
					XmlNode thisXmlNode = (XmlNode)enumSelect.Current;

					// ChildNodes counts text and comment nodes but not attributes, so an element
					// with attributes only still counts as empty and is removed.
					if (thisXmlNode != null && thisXmlNode.ChildNodes.Count == 0)
					{
						XmlNode parentNode = thisXmlNode.ParentNode;
						// A parentless match, such as the document node, cannot be detached, so
						// the method throws with the offending path.
						if (parentNode == null)
						{
							throw new WebPanelDesignerException("Invalid Xml Path: " + xPathExpression.Expression);
						}
						parentNode.RemoveChild(thisXmlNode);
					}
				}
			}
			finally
			{
				System.IDisposable disposable = enumSelect as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		// Lazily yields the form variables for one variables part: first every variable reported
		// by each control from SelectControls, in control order, then the free-standing variable
		// nodes of this node that belong to that part.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (ControlNode control in SelectControls())
			{
				foreach (FormVariable variable in control.GetVariables(varPart))
				{
					yield return variable;
				}
			}

			// Results are selected from base.xmlDo and each match is cast straight to
			// VariableNode, so the selected items must be VariableNode instances.
			IEnumerator enumSelectVariablesNodes = base.xmlDo.SelectNodes("Node[@Type='Variable' and (@Controlled is not(true()))]").GetEnumerator();
			try
			{
				while (enumSelectVariablesNodes.MoveNext())
				{
					VariableNode varNode = (VariableNode)enumSelectVariablesNodes.Current;
					// A node matches when its VariablesPart string equals either the part's Name
					// or its Kind, so a part can be addressed by either.
					if (varPart.Name == varNode.VariablesPart || varPart.Kind == varNode.VariablesPart)
					{
						// Only the name, variable type and programming type of the node are
						// carried into the FormVariable.
						yield return new FormVariable(varNode.Name, varNode.VariableType, varNode.ProgrammingType);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumSelectVariablesNodes as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		// Returns the elements matching "//Filters", typed as FiltersNode.
		private IEnumerable<FiltersNode> SelectFilters()
		{
			return base.SelectElements<FiltersNode>("//Filters");
		}


		// Builds the extra variable definitions the generated panel needs, starting from an empty
		// sequence, so a form that meets neither condition below yields no definitions.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			IEnumerable<VariableDefinition> result = Enumerable.Empty<VariableDefinition>();

			// Modal window variables are added only when the form holds a SELDAZO control that has
			// an add-item option.
			if (this.ContainsSELDAZOControlWithAddItem())
			{
				result = result.Union(ModalWindowHelper.GetVariableDefinitions(this.Model));
			}

			// Activity log variables are needed when the form itself or any of its actions uses
			// ActivityLog; Any stops at the first action that does.
			if (ActivityLogValue == ActivityLogValue.ActivityLog || this.GetActionNodes().Any(x => x.GetActivityLogValue() == ActivityLogValue.ActivityLog))
			{
				// Union drops definitions that compare equal to ones already in the result, so a
				// definition present in both sources appears once.
				result = result.Union(ActivityLog.Variables());
			}
			
			// The Union chain is deferred, so the helper sources are enumerated each time the
			// caller walks the result.
			return result;
		}

		// Yields every element matching "//Action" as ActionNode, lazily, one at a time as the
		// caller enumerates.
		private IEnumerable<ActionNode> GetActionNodes()
		{
			foreach (ActionNode action in SelectElements<ActionNode>("//Action"))
			{
				yield return action;
			}
		}
		
		// Reads the raw value stored under "PopOverControls" in this node's XML through
		// XmlReadNodeValue.
		private string GetAbstractPopOverControls()
		{
			return this.XmlReadNodeValue("PopOverControls");
		}
	}
}
