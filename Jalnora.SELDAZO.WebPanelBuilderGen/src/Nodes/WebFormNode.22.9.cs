/*
 * Strips formatting-only tables from a web form's layout XML and updates the form's title text
 * block. CleanupRedundantTables scans tables whose parent is not an item, group, grid or layout
 * element. It deletes tables with no content and replaces tables with a single content node by
 * that node. After each change it starts the scan over, until a full pass changes nothing. Tables
 * named in NonDeletableTables, or marked by class, responsiveSizes or containerSlotName
 * attributes, are kept. UpdateTitleAbstractForm either removes the Title text block or writes the
 * Title property into its caption.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Diff;
using Jalnora.SELDAZO.Common.Helpers.Elements;
using Jalnora.SELDAZO.Common.Helpers.Parser;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Rules;
using Jalnora.SELDAZO.Common.Library;
using Jalnora.SELDAZO.Common.Model.Functions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Genexus;
using Jalnora.SELDAZO.ObjectDesigner.Interface;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Converters;
using Jalnora.SELDAZO.ObjectDesigner.LayoutXmlReference;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Preview.Rendering;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using LanviRa.Resources;
using LanviRa.Utils;
using Control = Jalnora.SELDAZO.ObjectDesigner.Interface.Control;
using Exception = Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Label = Jalnora.SELDAZO.ObjectDesigner.Interface.Label;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the node type "WebForm" and the fixed controls, events, user events and variables
	// it carries, each paired with the name it has in the generated form; some of those names
	// include an {InternalName} placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title"),
	ControlDef("ModalWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "K2BT_ModalWindowComponent", true),
	ControlDef("ContextHelpUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "ContextHelpUserControl", true),
	ControlDef("LineSeparatorUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "LineSeparatorUserControl", true),
	ControlDef("PopOverSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "PopOver_Section", true),
	ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "Table_LineSeparator_ContextHelp_Container", true),
	ControlDef("PopOverUserControlName", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "PopOver_UC", true),
	ControlDef("ModalWindow", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "K2BT_ModalWindow", true),
	ControlDef("PopOverWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "PopOver_WC", true),
	ControlDef("TableConditionalConfirm", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "TableConditionalConfirm", true),
	ControlDef("ButtonConfirmNo", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "I_ButtonConfirmNo", true),
	ControlDef("ButtonConfirmYes", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "I_ButtonConfirmYes", true),
	ControlDef("Section_CondConf_Dialog", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "Section_CondConf_Dialog", true),
	ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "Confirm_Hidden_ActionsTable", true),
	ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Container, ControlVisibilityType_Enum.Fixed, "Section_CondConf_Dialog_Inner", true),
	MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "K2BT_ModalWindow.OnClose", true),
	MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "GlobalEvents.K2BT_ModalCancelled", true),
	MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "GlobalEvents.K2BT_ModalConfirmed", true),
	MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.EventsForm, "GlobalEvents.SELDAZO_WizardConfirm", true),
	MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserDefined, "'U_WizardConfirm'", true),
	MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "PopOver_UC.ActivateComponent", true),
	MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "PopOver_UC.ClearComponent", true),
	VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Fixed, "ModalEventProgramName", true),
	VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Fixed, "ModalEventReturnValues", true),
	VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Fixed, "SELDAZOFilterValuesSDTItem_{InternalName}", true),
	VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Fixed, "SELDAZOFilterValuesSDT_{InternalName}", true),
	VariableDef("GridColumn", VariableVisibilityType_Enum.Fixed, "GridColumn", true),
	VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Fixed, "ModalWindowOrigin", true),
	MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.EventsForm, "'ConfirmNo'", true),
	VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Fixed, "MultipleFilterItem_{InternalName}", true),
	VariableDef("ActivityListItem", VariableVisibilityType_Enum.EventsForm, "ActivityListItem", true),
	VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Fixed, "ConfirmationRequired", true),
	VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Fixed, "ConfirmMessage", true),
	VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.EventsForm, "ConfirmationSubId", true),
	VariableDef("ActivityList", VariableVisibilityType_Enum.EventsForm, "ActivityList", true),
	VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.EventsForm, "ControlsList", true),
	VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.EventsForm, "LineSeparatorControlsList", true),
	VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.EventsForm, "MultiRowCurrentIndex", true),
	VariableDef("InCollection", VariableVisibilityType_Enum.EventsForm, "InCollection", true),
	VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Fixed, "ControlsListItem", true),
	VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Fixed, "LineSeparatorControlsListItem", true),
	VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Fixed, "WizardItemIndex", true),
	VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Fixed, "WizardItemInCollection", true),
	VariableDef("StepCompleted", VariableVisibilityType_Enum.Fixed, "WizardStepCompleted", true),
	VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Fixed, "WizardMainSDT", true),
	VariableDef("WizardData", VariableVisibilityType_Enum.Fixed, "WizardData", true),
	VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Fixed, "ServerNowVariable", true),
	VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Fixed, "ServerDateVariable", true),
	VariableDef("TrnContext", VariableVisibilityType_Enum.Fixed, "TrnContext", false),
	VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Fixed, "TrnContextAtt", false),
	VariableDef("Message", VariableVisibilityType_Enum.Fixed, "Message", false),
	VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Fixed, "GridStateFilterValue", true),
	VariableDef("GridState", VariableVisibilityType_Enum.EventsForm, "GridState", true),
	VariableDef("GridStateKey", VariableVisibilityType_Enum.Fixed, "GridStateKey", true),
	VariableDef("Window", VariableVisibilityType_Enum.Fixed, "Window", false),
	VariableDef("HttpRequest", VariableVisibilityType_Enum.Fixed, "HttpRequest", false),
	MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "Start", false),
	MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, "Refresh", false),
	MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserDefined, "'U_StartPage'", false),
	MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserDefined, "'U_RefreshPage'", false),
	MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.UserDefined, "'U_OpenPage'", false),
	VariableDef("GridColumns", VariableVisibilityType_Enum.Fixed, "GridColumns", true),
	VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Fixed, "GridColumnSelectedByDefault", true),
	MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.EventsForm, "'ConfirmYes'", true),
	VariableDef("ColumnTitle", VariableVisibilityType_Enum.Fixed, "ColumnTitle", true),
	VariableDef("AttributeName", VariableVisibilityType_Enum.Fixed, "AttributeName", true),
	VariableDef("GridConfiguration", VariableVisibilityType_Enum.Fixed, "GridConfiguration", true),
	VariableDef("CurrentColumn", VariableVisibilityType_Enum.Fixed, "CurrentColumn", true),
	VariableDef("ActivityLogProperty"),
	VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Fixed, "PopOverControls", true),
	VariableDef("SavedGridView", VariableVisibilityType_Enum.Fixed, "SavedGridView", true),
	VariableDef("ActivityLogProperties"),
	VariableDef("FoundColumn", VariableVisibilityType_Enum.Fixed, "FoundColumn", true),
	VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Fixed, "PopOverControlsItem", true),
	VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Fixed, "PopOverSelectedUrl", true)
	]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Changes the document in place and has no result. Each removal or replacement can expose
		// a parent table that has just become redundant, so the outer loop runs until a whole pass
		// makes no change. Every change deletes or replaces a table node, so the number of tables
		// falls on each pass and the loop ends.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			string[] NonDeletableTables;
			IEnumerator tablesCollector;
			XmlNodeList tableContent;
			XmlNode firstChild;
			// Set only when the document was changed, which means the table list has to be
			// selected again.
			bool retry = false;

			// Retrieve all non deletable tables (so we skip them in the cleanup process)
			NonDeletableTables = GetNonDeletableTables();

			do
			{
				// Reset on each pass, so a pass that finds nothing to remove ends the do-while.
				retry = false;

				// Retrieve all tables except those directly inside item, group, grid and layout
				tablesCollector = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table").GetEnumerator();
				try
				{
					// The node list was selected before this pass began, so it is only walked
					// until the first change to the document.
					while (tablesCollector.MoveNext())
					{
						XmlNode table = (XmlNode)tablesCollector.Current;

						// Skip cleanup for non deletable tables
						if (table.Attributes["controlName"] != null && NonDeletableTables.Contains(table.Attributes["controlName"].Value))
						{
							// A table whose own controlName is protected is kept even when it is
							// empty.
							continue;
						}

						// Closed object?
						if (table.Attributes["class"] != null)
						{
							// A table with any class attribute is kept, whatever the value of that
							// attribute.
							continue;
						}

						// Ux25 check
						if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
						{
							// Tables whose responsiveSizes attribute is present and holds anything
							// other than the literal "[]" are kept; "[]" counts the same as having
							// no responsive sizes.
							continue;
						}

						// Slot?
						if (table.Attributes["containerSlotName"] != null)
						{
							// A table that declares a container slot is kept, because removing it
							// would take the slot away too.
							continue;
						}

						// The content count decides the case: zero nodes matched by
						// NON_TABLE_XPATH_EXPRESSION under this table means it is removed, exactly
						// one means it is replaced, and two or more means it stays.
						tableContent = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

						// has no content at all (tables only used for formatting)
						if (tableContent.Count == 0 && !NonDeletableTables.Any((nonDeletableTable) =>
						{
							// Also protects the table when any element below it, at any depth, has
							// an element name equal to one of the protected names, so such a
							// descendant keeps its enclosing table.
							return table.SelectNodes($".//*[name()='{nonDeletableTable}']").Count > 0;
						}))
						{
							// Detaches the table together with its whole subtree, which may still
							// hold other tables that did not match the content expression.
							table.ParentNode.RemoveChild(table);
							retry = true;
							// The list that was selected is out of date once the tree changes, so
							// this pass stops here and the outer loop selects the tables again.
							break;
						}

						// a single content element -> replace the table by it
						if (tableContent.Count == 1 && !NonDeletableTables.Any((nonDeletableTable) =>
						{
							return table.SelectNodes($".//*[name()='{nonDeletableTable}']").Count > 0;
						}))
						{
							// The one matched node may sit at any depth inside the table; it is
							// taken from there as it is.
							firstChild = tableContent.Item(0);
							// The matched node takes the table's place in the parent, in the same
							// position. It is first removed from its spot inside the table, and
							// everything else in the table's subtree is dropped along with the
							// table.
							table.ParentNode.ReplaceChild(firstChild, table);
							retry = true;
							break;
						}
					}
				}
				finally
				{
					// The enumerator from XmlNodeList is released only if it implements
					// IDisposable, whether the pass ends normally, by break or by an exception.
					if (tablesCollector is IDisposable disposable)
					{
						disposable.Dispose();
					}
				}
			} while (retry);
		}

		// Element names of tables that the cleanup must keep; it is compared both with a table's
		// controlName attribute and with the element names of its descendants. It must be set
		// before CleanupRedundantTables runs.
		public List<string> NonDeletableTables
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

		// Returns a copy of the list as an array, so changes made to the list later do not affect
		// a cleanup that has already started.
		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray<string>();
		}

		// Depends on the layout holding a textblock whose controlName is "Title" every time a
		// title is to be shown; if that node is missing, this method throws instead of adding one.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// The compiled expression is passed on to RemoveTitle and UpdateTitleNode; this method
			// itself uses only its Expression string.
			XPathExpression xpExpr = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");

			// Both a null or empty Title and a false ShouldShowTitle lead to removal, so the text
			// block is written to only when there is a title and it is meant to be shown.
			if (string.IsNullOrEmpty(Title) || !ShouldShowTitle())
			{
				RemoveTitle(xpExpr, xmlDocument);
				return;
			}

			// Takes the first matching text block in document order; any further matches are not
			// updated here.
			XmlNode data = xmlDocument.SelectSingleNode(xpExpr.Expression);

			if (data == null)
			{
				// Thrown when a title is to be shown but the layout has no text block to hold it.
				throw new Exception.WebPanelDesignerException(Messages.WebPanelBuilder_MissingTitle2);
			}

			// Assumes the text block already has a caption attribute; the value is replaced and no
			// new attribute is created.
			data.Attributes["caption"].Value = Title;
			// Called only after the caption holds the current title, and it gets the same node and
			// expression used here.
			UpdateTitleNode(xpExpr, data, xmlDocument);
		}
	}
}
