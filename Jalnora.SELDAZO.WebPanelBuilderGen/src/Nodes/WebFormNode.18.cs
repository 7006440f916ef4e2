/*
 * Builds the XML form of a web panel's responsive layout and prunes layout nodes from a form
 * document. GetAbstractXML generates the layout and checks it, including that a table whose
 * controlName is GlobalGridTable exists. It then hands that table to a helper for preparation and
 * records the highest Form id in m_maxFormId. AddHTMLFormSection counts up from that recorded id:
 * each call takes the next number, wraps the given markup in an html-typed Form element and queues
 * the text in htmlFormSections, so GetAbstractXML must run first for new ids not to clash with
 * those already in the document. CleanupDisposableCells hands cell and section item nodes to a
 * removal helper, and CleanupEmptyRows drops rows that hold only structural elements and no
 * protected table.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Responsive;
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	// The attributes register this node under the name WebForm and declare, by internal name, the
	// methods, variables and controls bound to it. Most MethodDef, VariableDef and ControlDef
	// entries pair that internal name with a type or visibility value, a target name and a boolean
	// flag. Some variable target names embed the {InternalName} token. The class also implements a
	// long list of generator interfaces, and the members below supply the form XML and its cleanup
	// steps.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.WebUser, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WebUser, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.WebUser, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WebUser, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.WebUser, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WebUser, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.WebUser, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WebUser, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef( "PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InternalWebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef( "PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InternalWebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef( "ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InternalWebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef( "ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InternalWebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef( "LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InternalWebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef( "ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InternalWebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "K2BT_ConfirmDialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef( "ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InternalWebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef( "PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InternalWebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef( "Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InternalWebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef( "ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "Guid")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "HttpRequest")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "OutFile")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "Session")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef( "FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "FoundColumn", true)]	
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		
		// Returns the layout as an XmlDocument and, as a side effect, sets m_maxFormId to the
		// highest numeric id among Form elements, which AddHTMLFormSection then counts up from. It
		// throws WebPanelDesignerException when the node has no responsive layout object, when
		// generation yields null, when the result is not a web form document, or when no
		// GlobalGridTable table is present. Only after all four checks pass is the global grid
		// table prepared and the id scan run.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlDocument GetAbstractXML(KBModel model)
		{
			// Without a responsive layout object there is nothing to generate, so the panel is
			// rejected with the unsupported-panel caption.
			if (ResponsiveLayoutObject == null)
				throw new WebPanelDesignerException("Caption_UnsupportedPanelObject1");
			
			// A null layout is reported with the same caption as a missing layout object, so the
			// caller cannot tell the two cases apart.
			object webFormLayout = ResponsiveLayoutObject.LayoutGenerator.Generate(KBObject.Model);
			if (webFormLayout == null)
				throw new WebPanelDesignerException("Caption_UnsupportedPanelObject1");
			
			// Validating first means ToXmlDocument and the cast to XmlDocument below only ever
			// receive a web form document.
			if (!ResponsiveLayoutHelper.IsWebFormDocument(webFormLayout))
				throw new WebPanelDesignerException("Invalid web form layout.");
			
			XmlDocument localXmlWebFormDocument = (XmlDocument)ResponsiveLayoutHelper.ToXmlDocument(webFormLayout);
			
			// Both the existence check and PrepareGlobalGridTable use this expression: the check
			// passes its expression text to SelectSingleNode, and the helper gets the compiled
			// form. It matches any table element whose controlName attribute equals
			// GlobalGridTable.
			XPathExpression globalGridTableExpression = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");
			if (localXmlWebFormDocument.SelectSingleNode(globalGridTableExpression.Expression) == null)
				throw new WebPanelDesignerException("Global grid table not found.");
			
			// Runs only after the existence check, so the helper always receives a document that
			// holds at least one matching table.
			ResponsiveLayoutHelper.PrepareGlobalGridTable(globalGridTableExpression, localXmlWebFormDocument);
			
			// Resetting to zero keeps a previous document's ids from carrying over; if no Form has
			// an id, or every id is zero or negative, the value stays 0 and the first added
			// section gets id 1.
			m_maxFormId = 0;
			foreach (XmlNode current in localXmlWebFormDocument.SelectNodes("//Form"))
			{
				// Forms without an id attribute take no part in the maximum.
				if (current.Attributes["id"] == null)
					continue;
				
				// int.Parse throws on an id that is not a whole number, which ends the whole call
				// instead of skipping that form.
				int currentID = int.Parse(current.Attributes["id"].Value);
				// Keeps a running maximum: for Form ids 3, 7 and 5 in document order the value
				// goes 0, 3, 7 and stays 7 when 5 is reached, because 7 is already greater or
				// equal.
				if (m_maxFormId >= currentID)
					continue;
				
				m_maxFormId = currentID;
			}
			
			return localXmlWebFormDocument;
		}
		
		// Allocates the next Form id, records an html-typed Form element wrapping the given
		// markup, and returns that id. Example: after GetAbstractXML found a highest id of 7, two
		// calls return 8 and 9 and append two strings to htmlFormSections in that order. The ids
		// continue the document's numbering only when m_maxFormId was seeded from the current
		// document beforehand.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int AddHTMLFormSection(string innerXml)
		{
			// Incrementing before use means the returned id is always one above the largest id
			// seen or handed out so far.
			m_maxFormId = m_maxFormId + 1;
			int newFormId = m_maxFormId;
			
			StringBuilder sb = new StringBuilder();
			// The caller must pass a well-formed XML fragment, since it is placed inside the Form
			// element exactly as given.
			sb.Append(string.Format("<Form id=\"{0}\" type=\"html\">", newFormId));
			sb.Append(innerXml);
			sb.Append("</Form>");
			// The section is only queued as text here; this method does not insert it into any
			// XmlDocument.
			htmlFormSections.Add(sb.ToString());
			
			return newFormId;
		}
		
		// Passes all cell elements, then all item elements that are direct children of a section,
		// to RemoveXmlNodesIfEmpty, which decides which of them count as empty and removes those.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			// Cells are pruned before section items, so the item pass sees the document as it
			// stands after the cell pass.
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
			
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//section/item"), xmlDocumentWebForm);
		}
		
		// Removes rows that carry no content. A row qualifies when every element below it is a
		// row, cell, table, section or item, and none of its descendant tables is in the set
		// returned by GetNonDeletableTables. It must also have a parent. Example: a row holding
		// only a cell with an empty table is removed, while a row whose cell holds any other
		// element, or holds a protected table, stays.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Fetched once before the scan so every row is tested against the same protected set.
			var nonDeletableTables = GetNonDeletableTables();
			
			List<XmlNode> deletableRows = new List<XmlNode>();
			
			foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// Any descendant element outside the five layout element names counts as content
				// and keeps the row; the pattern matches elements only, so text nodes and
				// attributes do not take part in this test.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
					continue;
				
				// Collects every table below the row, at any depth, including tables inside nested
				// rows.
				List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				// The double negation reads as: skip the row when at least one of its descendant
				// tables is non-deletable; a row with no tables always passes this test.
				if (tables.Count() != 0 && !tables.All(table => !nonDeletableTables.Contains(table)))
					continue;
				
				// RemoveChild needs a parent, so a row without one is never listed.
				if (row.ParentNode == null)
					continue;
				
				deletableRows.Add(row);
			}
			
			// Removal waits until the scan has finished, so the document is not changed while the
			// SelectNodes result is still being enumerated. Nested deletable rows are all listed
			// in document order, outer before inner. An inner row is then removed from its own
			// parent cell even though its outer row has already been detached, because its parent
			// link remains set.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}
	}
}
