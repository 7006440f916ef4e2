/*
 * Edits a web panel's XML document by XPath and answers questions about this web form node for the
 * generator. AddNode, ReplaceNode and RemoveNode each find a single node with SelectSingleNode and
 * change the document in place. RemoveXmlNodesIfEmpty deletes childless matches. AddNode and
 * RemoveNode treat a miss on the exact expression "SELDAZOSectionRuntimeColumnsManagerContainer"
 * as a warning in the General output pane instead of an exception. GetVariables lazily joins
 * several variable sources into one sequence, and GetDynamicVariables adds wizard SDT item
 * variables when the form sits inside a wizard. The remaining predicates read the form's own
 * elements or its transaction's properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.Language.Parsing.ObjClass;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Variables;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using LanviRa.Resources;
using Jalnora.Udm.Framework.Properties;
using Jalnora.Core.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, methods and controls tied to this node type. Some
	// pattern names contain an {InternalName} placeholder, while others are fixed names or quoted
	// event names.
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Read, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ActivityLogProperties")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties="Title")]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Read, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Read, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.WebMethod , MethodVisibilityType_Enum.AllSubTypes | MethodVisibilityType_Enum.Staticaly, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.AllSubTypes | MethodVisibilityType_Enum.Staticaly, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.ServerMethod, MethodVisibilityType_Enum.Private, "'U_OpenPage'")]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "ContextHelpUserControl", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "LineSeparatorUserControl", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.ServerMethod, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.ServerMethod, MethodVisibilityType_Enum.Private, "'U_RefreshPage'")]
	[MethodDefAttribute("StartPage", MethodType_Enum.ServerMethod, MethodVisibilityType_Enum.Private, "'U_StartPage'")]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.AllContent, "'ConfirmNo'", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.AllContent, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.AllContent, "'ConfirmYes'", true)]
	[MethodDefAttribute("Start", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.AllSubTypes | MethodVisibilityType_Enum.Staticaly, "Start")]
	[MethodDefAttribute("Refresh", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.AllSubTypes | MethodVisibilityType_Enum.Staticaly, "Refresh")]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Assign, "ActivityListItem", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Assign, "ActivityList", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Assign, "ConfirmationSubId", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Read, "ConfirmationRequired", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Read, "HttpRequest")]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Assign, "GridState", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Read, "GridStateKey", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Read, "ServerDateVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Read, "GridStateFilterValue", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Read, "TrnContextAtt")]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Assign, "InCollection", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Assign, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Read, "TrnContext")]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Read, "Message")]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Read, "ConfirmMessage", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Read, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Assign, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Read, "ControlsListItem", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Assign, "ControlsList", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Read, "GridColumns", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Read, "CurrentColumn", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Read, "FoundColumn", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Read, "ServerNowVariable", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Read, "PopOverControlsItem", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Read, "PopOverSelectedUrl", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "PopOver_Section", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "PopOver_WC", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "PopOver_UC", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "TableConditionalConfirm", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.AllContent, ControlVisibilityType_Enum.AllContent, "Section_CondConf_Dialog_Inner", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Read, "GridColumn", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Read, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Read, "AttributeName", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Read, "ColumnTitle", true)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Read, "Window")]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Read, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Read, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Read, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Read, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Read, "WizardStepCompleted", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Read, "PopOverControls", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Replaces every child of the node that parentXPathExprssion selects with a deep import of
		// newNodeDocument's root element. The document is passed as object: it is cast to XmlNode
		// to run the query and to XmlDocument to import, so it must be an XmlDocument.
		internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
		{
			XmlNode parentNode = ((XmlNode)webPanelDocument).SelectSingleNode(parentXPathExprssion.ToString());
			// A missing parent only throws for ordinary expressions. For the
			// runtime-columns-manager container, the method logs a warning and returns, leaving
			// the document unchanged.
			if (parentNode == null)
			{
				if (parentXPathExprssion.ToString() != "SELDAZOSectionRuntimeColumnsManagerContainer")
				{
					throw new WebPanelDesignerException(WebFormNodeResources.NodeNotFoundInXpathExpression + parentXPathExprssion.ToString());
				}
				IOutputService output = CommonServices.Output;
				output.SelectOutput("General");
				output.Show();
				output.AddWarningLine(WebFormNodeResources.RuntimeColumnsManagerContainerNotFound);
				return;
			}
			// ImportNode with deep = true copies the whole subtree into webPanelDocument.
			// AppendChild would reject a node that belongs to another document.
			XmlNode newNode = ((XmlDocument)webPanelDocument).ImportNode(((XmlDocument)newNodeDocument).DocumentElement, true);
			// The children are copied into a list first, because removing them while iterating the
			// live ChildNodes list would skip every other node.
			foreach (XmlNode child in parentNode.ChildNodes.Cast<XmlNode>().ToList())
			{
				parentNode.RemoveChild(child);
			}
			parentNode.AppendChild(newNode);
			// The parent's own id attribute is dropped only when the caller asks for it and the
			// attribute exists. The Remove call is guarded because it is given the looked-up
			// attribute.
			if (removeIdAttribute && parentNode.Attributes["id"] != null)
			{
				parentNode.Attributes.Remove(parentNode.Attributes["id"]);
			}
		}

		// Swaps the first node matched by the expression for newNode in the same parent.
		// XmlNode.ReplaceChild requires newNode to belong to webPanelDocument's owner document, so
		// it must have been created or imported there.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode node = ((XmlNode)webPanelDocument).SelectSingleNode(nodeToReplaceXPathExpresison.ToString());
			node.ParentNode.ReplaceChild((XmlNode)newNode, node);
		}

		// Deletes the first node matched by the expression. It handles a miss the same way AddNode
		// does: it throws for ordinary expressions, and for the runtime-columns-manager container
		// it writes a warning to the General output pane.
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
		{
			XmlNode node = ((XmlNode)webPanelDocument).SelectSingleNode(xPathExprssion.ToString());
			if (node != null)
			{
				XmlNode parentNode = node.ParentNode;
				// A matched node without a parent, such as the document itself, is an error for
				// ordinary expressions.
				if (parentNode == null && xPathExprssion.ToString() != "SELDAZOSectionRuntimeColumnsManagerContainer")
				{
					throw new WebPanelDesignerException(WebFormNodeResources.NodeNotFoundInXpathExpression + xPathExprssion.ToString());
				}
				parentNode.RemoveChild(node);
				// A successful removal returns here, so the warning and exception paths below run
				// only when nothing matched.
				return;
			}
			if (xPathExprssion.ToString() != "SELDAZOSectionRuntimeColumnsManagerContainer")
			{
				throw new WebPanelDesignerException(WebFormNodeResources.NodeNotFoundInXpathExpression + xPathExprssion.ToString());
			}
			IOutputService output = CommonServices.Output;
			output.SelectOutput("General");
			output.Show();
			output.AddWarningLine(WebFormNodeResources.RuntimeColumnsManagerContainerNotFound);
		}

		// Deletes each matched node that has no child nodes. Attributes do not count as children,
		// but whitespace or text nodes do, so a node that holds only whitespace is kept.
		public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
		{
			// The match set is copied to a list before any node is removed. XmlNode.SelectNodes
			// returns matches in document order, so an ancestor is tested before its descendants,
			// and a parent that becomes empty only through these removals is not removed.
			foreach (XmlNode item in webPanelDocument.SelectNodes(xPathExpression.Expression).Cast<XmlNode>().ToList())
			{
				if (item == null || item.ChildNodes.Count != 0)
				{
					continue;
				}
				XmlNode parentNode = item.ParentNode;
				// A matched node with no parent, such as the document element's owner, cannot be
				// detached and is reported as an error.
				if (parentNode == null)
				{
					throw new WebPanelDesignerException(WebFormNodeResources.NodeNotFoundInXpathExpression + xPathExpression.Expression);
				}
				parentNode.RemoveChild(item);
			}
		}

		// Combines six sources in this order: wizard-logic variables, business-component
		// variables, filter-value variables, the variables of every action node, pop-over
		// variables and contextual-help variables. Each of the four Make* calls receives its own
		// call to base.GetVariables. Duplicates are not removed, and nothing runs until the caller
		// enumerates the result.
		public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varsPart)
		{
			foreach (var val in Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(Enumerable.Concat(MakeVariablesWithWizardLogic(base.GetVariables(varsPart)), MakeVariablesWithBusinessComponent(base.GetVariables(varsPart))), GetSELDAZOFilterValuesVariables()), GetActionNodes().SelectMany(actionNode => actionNode.GetVariables(varsPart))), MakeVariablesWithPopOvers(base.GetVariables(varsPart))), MakeVariablesWithContextualHelp(base.GetVariables(varsPart))))
			{
				// Every element must be a FormVariable; the cast throws InvalidCastException for
				// any other type.
				yield return (FormVariable)val;
			}
			yield break;
		}

		// Passes this node and its transaction's name to PopOverHelper.
		private string GetAbstractPopOverControls()
		{
			return PopOverHelper.GetAbstractPopOverControls(this, GetTransaction().Name);
		}

		// Returns a new collection on every call. The collection is empty unless the form is
		// inside a wizard.
		public System.Collections.Generic.ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute> collection = new Collection<Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute>();
			if (this.IsInsideWizard())
			{
				Jalnora.Common.Collections.BaseCollection<string> baseCollection = new Jalnora.Common.Collections.BaseCollection<string>();
				Jalnora.Common.Collections.BaseCollection<string> baseCollection2 = new Jalnora.Common.Collections.BaseCollection<string>();
				// Both collections are filled by GetWizardSDTFields. Only the second one is
				// consulted below, to decide per grid whether a selection-initialization variable
				// is needed.
				this.GetWizardSDTFields(baseCollection, baseCollection2);
				foreach (BaseGridNode grid in SelectGrids())
				{
					if (ShouldGenerateSelectionInitialization(grid, baseCollection2))
					{
						// For a grid named "Grid1", both the internal name and the pattern name
						// become "WizardSDT_Grid1". The variable is declared with Read visibility.
						string internalName = GetWizardSDTItemInternalName(grid.InternalName);
						string patternName = GetWizardSDTItemPatternName(grid.InternalName);
						Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute variableDef = new Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute(internalName, VariableVisibilityType_Enum.Read, patternName, true);
						collection.Add(variableDef);
					}
				}
			}
			return collection;
		}

		// Builds the internal name for a wizard SDT item by prefixing "WizardSDT_".
		// GetWizardSDTItemPatternName produces the identical string for the same input.
		public string GetWizardSDTItemInternalName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

		// Builds the pattern name for a wizard SDT item, for example "WizardSDT_Orders" for
		// "Orders". This matches GetWizardSDTItemInternalName.
		public string GetWizardSDTItemPatternName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
		}

		// The leading "//" searches from the document root, not only below this node. Any Action
		// element whose Confirm attribute is exactly "Conditional" makes this true.
		internal bool HasConditionalConfirm()
		{
			return SelectSingleElement("//Action[@Confirm = \"Conditional\"]") != null;
		}

		// True as soon as one grid returned by SelectGrids reports a semantic date-range filter.
		// It is false when there are no grids.
		private bool IncludesSemanticDateRangeFilter()
		{
			return SelectGrids().Any((BaseGridNode g) => g.IncludesSemanticDateRangeFilter());
		}

		// The ".//Grid" query is relative, so it finds Grid elements anywhere below this node.
		// Each match is treated as a GridNode to ask whether it allows runtime column selection.
		private bool FoundGridWithRuntimeSelection()
		{
			return ((IEnumerable<BaseDesignerNode>)base.SelectElements(".//Grid")).Any((BaseDesignerNode grid) => (grid as GridNode).HasRuntimeColumnSelection());
		}

		// Uses an ordinal, case-sensitive string comparison, so a missing (null) WebUX property or
		// any other spelling yields false.
		internal bool HasSmoothUX()
		{
			return this.GetTransaction().Properties.GetPropertyValue<string>("WebUX") == "SMOOTH";
		}

		// True only when the transaction's AUTO_REFRESH property is exactly "VARS_CHANGE". A null
		// or different value yields false.
		internal bool HasAutomaticRefresh()
		{
			return this.GetTransaction().Properties.GetPropertyValue<string>("AUTO_REFRESH") == "VARS_CHANGE";
		}
	}
}
