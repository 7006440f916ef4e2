/*
 * Fills an abstract web form template, held as an XmlDocument, for this web panel node. Each
 * Update method finds one placeholder element through an XPath expression built with
 * CreateExpression and read back with GetExpression. It then removes that placeholder through
 * RemoveNodes or rewrites it through ReplaceNodes. A template that lacks a placeholder the current
 * settings depend on raises WebPanelDesignerException with a localized message. The class
 * attributes register the node as WebForm, name Title as its caption property, and declare the
 * named events, subroutines, variables and controls the node works with.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Resources;
using Jalnora.Common.Properties;

using LanviRa.Resources;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using StringCollection = List<string>;

	using Jalnora.Genexus.Common.Entities;
	

	// CaptionProperties names Title, the same property that UpdateTitleAbstractForm writes into
	// the template's Title textblock. Several of the variable names below contain the literal
	// token {InternalName}.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, @"GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, @"GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, @"PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, @"'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, @"PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, @"K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, @"K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, @"ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, @"ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, @"'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, @"ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, @"Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, @"ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, @"'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, @"'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, @"PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Global, @"Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, @"PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, @"PopOver_Section", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, @"GridColumnSelectedByDefault", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, @"WizardStepCompleted", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, @"GridConfiguration", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, @"PopOverSelectedUrl", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, @"FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, @"PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, @"ModalWindowOrigin", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, @"K2BT_ModalWindowComponent", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, @"HttpRequest", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, @"TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, @"TrnContextAtt", false)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, @"K2BT_ModalWindow", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, @"Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, @"Window", false)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("Session")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
	

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
											IWebFormGenerator, ObjectDesigner.Interop.IRulesGenerator,
											ObjectDesigner.Interop.IVariablesDefinitionGenerator, IGetCommands,
											INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
											INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
											Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Wraps the _ndt field directly. The getter hands out the stored list itself, so callers
		// that add to it change the node's state. The setter replaces the reference and does not
		// reject null.
		public StringCollection NonDeletableTables
		{
			get
			{
				return _ndt;
			}
			set
			{
				_ndt = value;
			}
		}
		// ToArray copies the current list contents into a new array, so later edits to
		// NonDeletableTables do not reach the returned array. If the property has been set to
		// null, this call throws NullReferenceException.
		string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		// A null or empty Title removes every matching Title textblock, and does so without first
		// checking that one exists. A non-empty Title is written into the first match's caption
		// attribute. If the template has no Title textblock, the method throws STR_WithOutTitle.
		void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpression = null;
			XmlNode xmlNode = null;
			xpathExpression = (XPathExpression)CreateExpression("//textblock[@controlName=\"Title\"]");
			// This branch is checked before the lookup, so a template without a Title textblock
			// only fails when a title is actually set.
			if(string.IsNullOrEmpty(Title))
			{
				RemoveNodes(xpathExpression, xmlDocument);
				return;
			}
			// SelectSingleNode returns only the first match, so any later duplicates are left for
			// ReplaceNodes to handle with the same expression.
			xmlNode = xmlDocument.SelectSingleNode(GetExpression(xpathExpression));
			if(xmlNode != null)
			{
				// Set the caption attribute to the specified title.
				xmlNode.Attributes["caption"].Value = Title;
				// The node has already been changed in place, and it is passed along with the
				// expression that found it. ReplaceNodes therefore receives the element that now
				// carries the new caption.
				ReplaceNodes(xpathExpression, xmlNode, xmlDocument);
				return;
			}
			else
			{
				throw new WebPanelDesignerException(GxLanguageHelper.GetResource(KBObjectDesigner.Assembly, "STR_WithOutTitle"));
			}
		}
		
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpression = null;
			// The error viewer is checked only when it is not needed. In that case the template
			// must contain SELDAZOErrorViewer so it can be removed; when it is needed, the
			// template is not checked here at all.
			if(!NeedErrorView)
			{
				xpathExpression = (XPathExpression)CreateExpression("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
				XmlNodeList xmlNodeList = xmlDocument.SelectNodes(GetExpression(xpathExpression));
				// Every matching SELDAZOErrorViewer element is removed in one call. A count of
				// zero means the template cannot drop its error viewer, and that case throws
				// STR_WithOutErrorViewer.
				if(xmlNodeList.Count > 0)
				{
					RemoveNodes(xpathExpression, xmlDocument);
				}
				else
				{
					throw new WebPanelDesignerException(GxLanguageHelper.GetResource(KBObjectDesigner.Assembly, "STR_WithOutErrorViewer"));
				}
			}
		}

		// Rebuilds the ContentTable placeholder from this node's children. The table must exist,
		// otherwise WebPanelArchitectureNoTblContent is thrown. Children are visited in
		// enumeration order, and only those implementing IAbstractWebFormGenerator contribute
		// markup. For example, two such children produce two GXHeaderControlsPanel/GXTabPanel
		// wrappers in a row, the first child's body first.
		void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression xpathExpression = null;
			XmlNode xmlNode = null;
			xpathExpression = (XPathExpression)CreateExpression("//table[@controlName=\"ContentTable\"]");
			xmlNode = xmlDocument.SelectSingleNode(GetExpression(xpathExpression));
			if(xmlNode == null)
				throw new WebPanelDesignerException(AbstractFormResources.GetMessage("WebPanelArchitectureNoTblContent"));
				
			StringBuilder folderControlsBuilder = new StringBuilder();
			
			// Enumerates this node, which yields its child designer nodes. Children that are not
			// generators are skipped and add no wrapper.
			foreach(BaseDesignerNode nodo in this)
			{
				if(nodo is IAbstractWebFormGenerator)
				{
					folderControlsBuilder.Append(@"<div class=""GXHeaderControlsPanel"">");
					folderControlsBuilder.Append(@"<div class=""GXTabPanel"">");
					// Each child's body goes into the same builder that is later assigned to
					// InnerXml. Every fragment therefore has to be well-formed XML, or the
					// assignment below throws XmlException.
					folderControlsBuilder.Append((nodo as IAbstractWebFormGenerator).GetBodyContent(webFormPart));
					folderControlsBuilder.Append(@"</div>");//GXTabPanel
					folderControlsBuilder.Append(@"</div>");//GXHeaderControlsPanel
				}
			}
			// Setting InnerXml parses the generated markup into child elements of the node.
			// With no contributing children, the table's content becomes empty.
			xmlNode.InnerXml = folderControlsBuilder.ToString();
			ReplaceNodes(xpathExpression, xmlNode, xmlDocument);
		}

		#region Conditional confirm
		// Returns null when HasConditionalConfirm is false. Otherwise it returns the HTML that the
		// ConditionalConfirmDialog child generates for WebPart. The caller treats both null and
		// empty as "no confirm" and drops the placeholder.
		string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if(HasConditionalConfirm())
			{
				StringBuilder builder = new StringBuilder();
				// Looks the child up by the fixed name ConditionalConfirmDialog and uses it
				// through its IAbstractWebFormGenerator interface to get the markup.
				builder.Append(((IAbstractWebFormGenerator)(Child.GetChildByName<ConditionalConfirmDialog>(@"ConditionalConfirmDialog"))).GetHTMLContent(WebPart));
				return builder.ToString();
			}
			return null;
		}
				
		// The HTML is generated first. The ConditionalConfirm textblock is then required whether
		// or not a confirm is needed, and its absence throws
		// WebPanelArchitectureNoConditionalConfirm. After that, the placeholder is either removed
		// or replaced by the dialog markup.
		void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpression = null;
			string conditionalConfirmHtml = null;
			XmlDocument xmlCondConfirmDoc = null;

			conditionalConfirmHtml = GenerateConditionalConfirmHiddenAbstractForm();

			xpathExpression = (XPathExpression)CreateExpression("//textblock[@controlName=\"ConditionalConfirm\"]");
			// Count <= 0 behaves the same as Count == 0, since SelectNodes never returns a
			// negative count.
			if(xmlDocument.SelectNodes(GetExpression(xpathExpression)).Count <= 0)
				throw new WebPanelDesignerException(AbstractFormResources.GetMessage("WebPanelArchitectureNoConditionalConfirm"));
			
			if(string.IsNullOrEmpty(conditionalConfirmHtml))
			{
				// If the confirm has no content, we remove the div container as well.
				RemoveNodes(xpathExpression, xmlDocument);
				return;
			}
			// The dialog markup is parsed into a separate document, so it needs a single root
			// element. DocumentElement is that root.
			xmlCondConfirmDoc = new XmlDocument();
			xmlCondConfirmDoc.InnerXml = conditionalConfirmHtml;
			// A node parsed in one XmlDocument cannot be inserted into another. ImportNode with
			// deep set to true copies the root and all its descendants into xmlDocument before the
			// replacement.
			XmlNode condConfirmNode = xmlDocument.ImportNode(xmlCondConfirmDoc.DocumentElement, true);
			ReplaceNodes(xpathExpression, condConfirmNode, xmlDocument);
		}

		#endregion
		// Hidden items are generated for a simple grid, or when a SELDAZO control supports adding
		// items.
		bool ShouldGenerateHiddenItemsAbstractForm()
		{
			// The || short-circuits, so ContainsSELDAZOControlWithAddItem is only evaluated when
			// IsSimpleGridControl returns false.
			return IsSimpleGridControl() || ContainsSELDAZOControlWithAddItem();
		}
	}
}
