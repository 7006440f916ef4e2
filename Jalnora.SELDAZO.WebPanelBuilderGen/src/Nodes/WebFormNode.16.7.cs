/*
 * Builds the XML form of a web panel's form and lets extra HTML sections be added to it with new
 * form ids. GetAbstractXML takes the form XML from the responsive layout object when there is one,
 * or else from the form object found under the root node. It also sets m_maxFormId to the largest
 * Form id in that XML. AddHTMLFormSection then counts up from that value, so it should run after
 * GetAbstractXML. The private cleanup methods remove empty cells and rows from a form XmlDocument,
 * but rows inside the tables named by GetNonDeletableTables are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Collections.Generic;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Structure.XmlDoc;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers.UIFramework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.TrackedActions;
using Jalnora.SELDAZO.Common.UIFramework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.StyleSheet;
using Jalnora.SELDAZO.WebPanelBuilderGen.StyleSheet.HTML;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.EventHandlers;
using Artech.Common.Helpers.Security;
using Jalnora.SELDAZO.Common.UIFramework.Assemblies.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class-level attributes declare the controls, methods and variables this node
	// contributes. Each maps an identifier to a name string, and some entries carry a trailing
	// false flag. The class is partial, so the fields used below, such as m_maxFormId and
	// htmlFormSections, are declared in another part.
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Complex, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.Complex, ControlVisibilityType_Enum.Public, "PopOver_Section")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Complex, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Complex, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]

	[MethodDef("ConfirmYes", MethodType_Enum.Static, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Static, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Static, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Static, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Static, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Static, MethodVisibilityType_Enum.Subscriber, "K2BT_ModalWindow.OnClose")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Complex, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Static, MethodVisibilityType_Enum.Subscriber, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Static, MethodVisibilityType_Enum.Subscriber, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Static, MethodVisibilityType_Enum.Subscriber, "PopOver_UC.ClearComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Static, MethodVisibilityType_Enum.Subscriber, "GlobalEvents.K2BT_ModalConfirmed")]

	[ControlDef("PopOverUserControlName", ControlType_Enum.Complex, ControlVisibilityType_Enum.Public, "PopOver_UC")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Complex, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent")]
	[ControlDef("ModalWindow", ControlType_Enum.Complex, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Complex, ControlVisibilityType_Enum.Public, "PopOver_WC")]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]



	[MethodDef("Start", MethodType_Enum.Static, MethodVisibilityType_Enum.Subscriber, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Static, MethodVisibilityType_Enum.Subscriber, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
	[MethodDef("StartPage", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Get Abstract XML
		/// <summary>
		/// Create an XmlDocument with the Web Form representation, keeping the highest Form ID found in it.
		/// </summary>
		public XmlDocument GetAbstractXML(KBModel model)
		{
			XmlDocument xmlDocumentWebForm = null;

			// A non-null responsive layout object takes priority, and the path lookup below is
			// then skipped entirely.
			if (ResponsiveLayoutObject != null)
			{
				xmlDocumentWebForm = ResponsiveLayoutObject.GetWebFormXmlDocument(this);
			}
			else
			{
				// The lookup path comes from the node's Name, so a renamed node points to a
				// different form path.
				Object objForm = base.RootNode.FindByPath(
					new UIFrameworkPathBuilder().GetWebFormPath(base.Name));

				// A missing form and a form of the wrong type throw different
				// WebPanelDesignerException messages, so callers get no null document back.
				if (objForm == null)
					throw new WebPanelDesignerException(MessagesSingleton.Instance.Web_Panel_Form_not_found);

				if (!(objForm is KBObject))
					throw new WebPanelDesignerException(MessagesSingleton.Instance.WebPanelError_WebFormRootNode);

				// The KBObject is serialized with both ToXml flags set to false.
				xmlDocumentWebForm = ((KBObject)objForm).ToXml(false, false);
			}



			//SetFormId
			int formId;
			// The counter is reset before scanning, so the result reflects only the document just
			// built. With no Form elements, or only ids of 0 or below, it stays 0.
			m_maxFormId = 0;
			foreach (XmlNode node in xmlDocumentWebForm.SelectNodes("//Form"))
			{
				if (node.Attributes["id"] != null)
				{
					// Int32.Parse throws on a non-numeric id, and the exception propagates out of
					// GetAbstractXML. Form elements without an id attribute are skipped. For
					// example, ids 3, 7 and 5 leave m_maxFormId at 7.
					formId = Int32.Parse(node.Attributes["id"].Value);
					if (formId > m_maxFormId)
						m_maxFormId = formId;
				}
			}

			return xmlDocumentWebForm;
		}
		#endregion

		#region HTML Sections Methods
		/// <summary>
		/// Adds the html section to the web form.
		/// </summary>
		/// <param name="innerXml">The inner XML.</param>
		/// <returns></returns>
		public int AddHTMLFormSection(string innerXml)
		{
			int formId;
			StringBuilder htmlFormSection;

			// The pre-increment hands out the next free id and keeps it as the new maximum. With
			// m_maxFormId at 7, the first call returns 8 and the next returns 9. The ids only
			// continue the document's numbering if GetAbstractXML has set the counter first.
			formId = ++m_maxFormId;

			htmlFormSection = new StringBuilder();
			// The section is built as a string and not as an XmlNode, and it is marked
			// type="html".
			htmlFormSection.Append((String.Format("<Form id=\"{0}\" type=\"html\">",
				formId)));

			// innerXml is added as it is, without escaping, so it must already be well-formed
			// markup for the wrapper to parse.
			htmlFormSection.Append(innerXml);
			htmlFormSection.Append("</Form>");

			// The section is only queued in htmlFormSections, not inserted into any XmlDocument
			// here. The returned id lets the caller refer to it.
			htmlFormSections.Add(htmlFormSection.ToString());

			return formId;
		}
		#endregion

		#region Private Cleanup Methods
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			// Each cell element anywhere in the document is passed to RemoveXmlNodesIfEmpty, which
			// decides which cells count as empty and removes them.
			RemoveXmlNodesIfEmpty(
				XPathExpression.Compile("//cell")
				, xmlDocumentWebForm
			);
		}

		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Rows are collected first and removed after the loop, so the node list is never
			// changed while it is being enumerated.
			List<XmlNode> deletableRows = new List<XmlNode>();            

			XmlNodeList allRowsInTable = xmlDocumentWebForm.SelectNodes("//row");

			// The tables returned here protect only their direct child rows. Rows nested deeper
			// inside those tables are still checked.
			List<XmlNode> nonDeletableTables = GetNonDeletableTables();
			foreach (XmlNode currentRow in allRowsInTable)
            {
                // Despite its name, this flag is true when the row's parent is none of the
                // protected tables. If GetNonDeletableTables returns null, the flag is false and
                // every row is skipped. If it returns an empty list, All yields true and every row
                // is checked.
                bool hasRowInNonDeletableTables = nonDeletableTables?.All(n => currentRow.ParentNode != n) ?? false;
                if (!hasRowInNonDeletableTables)
				{
					continue;
				}

				// A row with no child nodes at all is always removed.
				if (currentRow.FirstChild == null)
				{
					deletableRows.Add(currentRow);
				}
				else if (currentRow.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]")
                    .Count == 0)
				{
					List<XmlNode> childTables = new List<XmlNode>(currentRow.SelectNodes(".//table").OfType<XmlNode>());
					// A layout-only row is removed when it has no tables or when none of its
					// tables is a repeater, as judged by IsRepeaterTable. One repeater table
					// anywhere inside the row keeps it.
					if (childTables.Count == 0
                    || childTables.All(table => (new IsRepeaterTable(table)).Evaluate() == false))
					{
						deletableRows.Add(currentRow);
					}
				}
			}

			// Rows are removed in document order, so an outer row is removed before the rows
			// nested in it. A nested row that was also queued is then removed from the already
			// detached subtree, which leaves the document unchanged.
			deletableRows.ForEach(deletableRow =>
			{
				// This relies on each queued row still having a parent. That holds because a row
				// is only ever detached from its own parent, once.
				deletableRow.ParentNode.RemoveChild(deletableRow);
			});
		}
		#endregion
	}
}
