/*
 * Declares, through attributes, the variables, methods and controls a web form root node
 * contributes, and builds the abstract XML form from the responsive layout. GetAbstractXML fetches
 * the layout's XML and validates it, repairs the global grid table, and records the highest
 * numeric id found on any Form element in the shared field m_maxFormId. AddHTMLFormSection then
 * numbers new HTML form sections upward from that field and queues them in htmlFormSections, so
 * its ids follow whatever the most recent GetAbstractXML call found. The two cleanup helpers prune
 * empty cells and section items, and they delete rows that hold only layout structure.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.UIElements;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converter;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.GridNodes;
using LanviRa.Resources;
using Collections = System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, MethodDef and ControlDef entry pairs a key with the name used for
	// generation; three VariableDef names carry an {InternalName} placeholder, unlike the others,
	// which use fixed names.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false,
		CaptionProperties = "Title")] 
	
	[VariableDef("Guid")]
	
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]

	[MethodDef("UserWizardConfirm", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]

	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed")]
	
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn")]

	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault")]
	
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin")]
	
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData")]
	
	
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue")]

	
	
	
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Unknown, "GridState")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView")]

	
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]


	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection")]

	
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]

	
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage")]
	
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked")]

	
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Unknown, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem")]

	
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]

	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Unknown, "ConfirmationSubId")]
	
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Unknown, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Unknown, "ActivityListItem")]
	
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired")]
	
	
	
	[VariableDef("InCollection", VariableVisibilityType_Enum.Unknown, "InCollection")]

	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent")]
	
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Unknown, "MultiRowCurrentIndex")]
	
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Unknown, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	
	
	
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}")]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_WC")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC")]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_Section")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent")]
	
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Public methods
		// Preconditions are a non-null ResponsiveLayoutObject and a layout result that is an
		// XmlDocument containing a table whose controlName is GlobalGridTable; each failure throws
		// WebPanelDesignerException instead of returning null.
		public XmlDocument GetAbstractXML(KBModel model)
		{
			XmlDocument xmlDocumentWebForm;
			XPathExpression xpathExpression;

			if (ResponsiveLayoutObject == null)
				throw new WebPanelDesignerException(DESIGNER_ERROR_GENERATING_ABSTRACT_XML_FORM);

			// The layout is asked for this node's form by Key and returns a plain object, so both
			// null and wrong-type results must be rejected separately below.
			object abstractGenerator = ResponsiveLayoutObject.GetAbstractXML( this.Key);
			
			if (abstractGenerator == null)
				throw new WebPanelDesignerException(DESIGNER_ERROR_GENERATING_ABSTRACT_XML_FORM);

			// A non-null result of another type gets its own error message, distinct from the null
			// case.
			if (!(abstractGenerator is XmlDocument))
				throw new WebPanelDesignerException(AbstractWebFormRootNode.DESIGNER_ERROR_GENERATING_ABSTRACT_XML_FORM_DUE_TO_INVALID_XML);

			xmlDocumentWebForm = (XmlDocument)abstractGenerator;
			// Only the expression's text is passed to SelectSingleNode; the compiled object itself
			// goes on to the repair step.
			xpathExpression = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");

			// The global grid table check comes before the repair, so
			// RepairGlobalGridTableLineSeparatorRow only runs on a document known to contain that
			// table.
			if (xmlDocumentWebForm.SelectSingleNode(xpathExpression.Expression) == null)
				throw new WebPanelDesignerException(DESIGNER_ERROR_GLOBAL_GRID_TABLE_NOT_FOUND);

			RepairGlobalGridTableLineSeparatorRow(xpathExpression, xmlDocumentWebForm);
			// The counter is reset on every call, so ids handed out by AddHTMLFormSection before
			// this call are not remembered; only ids present in this document count.
			m_maxFormId = 0;
			var htmlFormNodes = xmlDocumentWebForm.SelectNodes("//Form");

			foreach (XmlNode formNode in htmlFormNodes)
			{
				// Form elements without an id attribute are ignored and do not affect the maximum.
				if (formNode.Attributes["id"] != null)
				{
					// A non-numeric id makes Convert.ToInt32 throw, which aborts the whole call.
					// For example, ids 1, 3 and 2 leave m_maxFormId at 3. Because the counter
					// starts at 0, negative ids never raise it.
					int formId = Convert.ToInt32(formNode.Attributes["id"].Value);

					if (m_maxFormId < formId)
					{
						m_maxFormId = formId;
					}
				}
			}
			// The same document object received from the layout is returned, already repaired,
			// with m_maxFormId updated.
			return xmlDocumentWebForm;
		}

		// Returns the id assigned to the new section. The section is only queued in
		// htmlFormSections and is not inserted into any XmlDocument here.
		public int AddHTMLFormSection(string innerXml)
		{
			int add = 0;
			StringBuilder builder = new StringBuilder();
			// Ids continue from the current maximum. With m_maxFormId at 3, this call assigns 4
			// and stores 4, so the next call gets 5.
			int newFormId = m_maxFormId + 1;
			add = newFormId;
			m_maxFormId = newFormId;
			// The wrapper always carries type="html". innerXml is appended as given, without
			// escaping, so it must already be well-formed markup for the result to parse.
			builder.AppendFormat("<Form id=\"{0}\" type=\"html\">", add);
			builder.Append(innerXml);
			builder.Append("</Form>");
			// For id 4 the stored string is <Form id="4" type="html"> followed by innerXml and
			// </Form>.
			htmlFormSections.Add(builder.ToString());
			return add;
		}
		
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			// Two node kinds are pruned, every cell anywhere and items that are direct children of
			// a section, in that order; what counts as empty is decided by RemoveXmlNodesIfEmpty.
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//section/item"), xmlDocumentWebForm);
		}

		// Deletes rows that hold only layout structure and no table worth keeping. Tables returned
		// by GetNonDeletableTables always keep their row.
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Rows are collected during the loop and removed only afterwards, so the node list
			// being enumerated is not changed mid-loop.
			var deletableRows = new List<XmlNode>();

			// The non-deletable set is fetched once and reused for every row.
			var nonDeletableTables = GetNonDeletableTables();

			var rows = xmlDocumentWebForm.SelectNodes("//row");

			foreach (XmlNode row in rows)
			{
				// Any descendant element outside the layout kinds row, cell, table, section and
				// item keeps the row. For example, a row whose cell holds any other element is
				// skipped. The XPath * test matches elements only, so text nodes do not keep a
				// row.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
					continue;

				// Collects every table nested at any depth in the row, not only its direct
				// children.
				var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

				// A row is deletable when it holds no table at all, or when no table in it is
				// one of the non-deletable tables. All() alone would be true for an empty list,
				// but the Count check already covers that case.
				if (tables == null || tables.Count() == 0 || tables.All(table => !nonDeletableTables.Contains(table)))
				{
					// Rows with no parent cannot be detached, so they are not listed. A nested row
					// inside a deletable outer row is listed too; it keeps its own parent after
					// the outer row is detached, so removing it later still succeeds.
					if (row.ParentNode != null)
						deletableRows.Add(row);
				}
			}
			
			// Removal runs in document order, so outer rows come before the rows nested inside
			// them.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}
		#endregion
	}
}
