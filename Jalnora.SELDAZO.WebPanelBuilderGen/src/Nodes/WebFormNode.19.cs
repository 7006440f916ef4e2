/*
 * Tidies the web form XML and fills in its title and error viewer controls while a web panel form
 * is generated. CleanupRedundantTables repeatedly deletes or flattens `table` elements until a
 * full pass finds nothing more to change. A table is protected if its controlName is in
 * NonDeletableTables or it carries a class, responsive sizes or a container slot. The two Update
 * methods look up a fixed control by XPath. They either fill it through PopulateXmlNode or
 * RemoveNode, or throw a WebPanelDesignerException when a required control is absent. The class
 * state they read is NonDeletableTables, Title and NeedErrorView.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects.Documents;
using Jalnora.Architecture.Common.XmlLanguage;
using Jalnora.Architecture.Common.XmlLanguage.Composition;
using Jalnora.Architecture.Common.Clipboard;


using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.CodeGeneration;
using Jalnora.SELDAZO.Common.Forms.DesignSurface;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Analyzer;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.LanviRaCore.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Class-level declarations list the events, subroutines, variables and user controls this root
	// node contributes, each key paired with its generated name. The filter-values and
	// multiple-filter variables are the only ones whose names carry an {InternalName} token.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Private, "'ConfirmYes'", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("Start", MethodType.Event, MethodVisibilityType.Internal, "Start", false)]
	[MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Internal, "Refresh", false)]
	[MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType.Subroutine, MethodVisibilityType.Public, "'U_WizardConfirm'", true)]
	[MethodDef("OpenPage", MethodType.Subroutine, MethodVisibilityType.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType.Subroutine, MethodVisibilityType.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType.Subroutine, MethodVisibilityType.Public, "'U_RefreshPage'", false)]
	[VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
	[VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
	[VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView", true)]
	[VariableDef("Guid")]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
	[VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]

	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", true)]
	[ControlDef("PopOverUserControlName", ControlType.UserControl, ControlVisibilityType.Private, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType.UserControl, ControlVisibilityType.Private, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType.UserControl, ControlVisibilityType.Private, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType.UserControl, ControlVisibilityType.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType.UserControl, ControlVisibilityType.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.UserControl, ControlVisibilityType.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.UserControl, ControlVisibilityType.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.UserControl, ControlVisibilityType.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType.UserControl, ControlVisibilityType.Private, "ContextHelpUserControl", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Works in passes over the whole document. Each pass changes at most one table, either by
		// deleting an empty one or by replacing a one-child table with that child, and then starts
		// over. The loop stops after a pass in which no candidate qualified, so cascades are
		// handled: a wrapper that becomes single-child after its inner table is flattened is
		// caught on the next pass.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(System.Xml.XmlDocument xmlDocumentWebForm)
		{
			// Set whenever a pass edits the document; it is what drives another pass.
			bool hasChanged = false;
			// The protected names are copied to an array once, so they stay fixed for every pass
			// of this call.
			string[] nonDeletableTablesList = GetNonDeletableTables();
			do
			{
				hasChanged = false;
				// Only tables whose parent is not an item, group, grid or layout element are
				// candidates. For example, `<row><table/></row>` is examined, while
				// `<grid><table/></grid>` is never touched.
				foreach (System.Xml.XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					XmlAttribute controlNameAttribute = table.Attributes["controlName"];
					// A table whose controlName exactly matches a protected entry is kept as is.
					if (controlNameAttribute != null && nonDeletableTablesList.Contains(controlNameAttribute.Value))
						continue;
					if (table.Attributes["class"] != null)
						continue;
					XmlAttribute responsiveSizesAttribute = table.Attributes["responsiveSizes"];
					// An empty JSON array "[]" counts as having no responsive sizes. Any other
					// value keeps the table.
					if (responsiveSizesAttribute != null && responsiveSizesAttribute.Value != "[]")
						continue;
					if (table.Attributes["containerSlotName"] != null)
						continue;
					// Content is counted with the NON_TABLE_XPATH_EXPRESSION query relative to the
					// table. Zero matches leads to deletion and exactly one to flattening; two or
					// more leave the table alone.
					var childrenNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					if (childrenNodes.Count == 0)
					{
						// table.Name is the element name, which is always "table" here because the
						// selection ends in a table step. The test is therefore whether the
						// protected list holds exactly the string "table".
						bool parentIsNotDeletable = nonDeletableTablesList.Any(t => t == table.Name);
						if (!parentIsNotDeletable)
						{
							table.ParentNode.RemoveChild(table);
							hasChanged = true;
							// Stop iterating right after the edit. The node list was selected
							// before the change, so the next pass queries the modified document
							// afresh.
							break;
						}
					}
					else if (childrenNodes.Count == 1)
					{
						// This is a substring match against "table", and it is case-sensitive. An
						// entry such as "table1" blocks flattening, but "MainTable" does not.
						bool isNotDeletable = nonDeletableTablesList.Any(t => t.Contains(table.Name));
						// A styled table anywhere below keeps this wrapper, so its classed
						// descendant is not moved up a level.
						bool hasChild = table.SelectNodes(".//table[@class]").Count > 0;
						if (!isNotDeletable && !hasChild)
						{
							XmlNode childrenNode = childrenNodes[0];
							// ReplaceChild takes the matched node out of the table and puts it in
							// the table's place. Anything else left inside the table is discarded
							// with it.
							table.ParentNode.ReplaceChild(childrenNode, table);
							hasChanged = true;
							break;
						}
					}
				}
			}
			while (hasChanged);
		}
		// This property must be set before CleanupRedundantTables runs. Entries are compared with
		// controlName attributes and with the table element name.
		public List<string> NonDeletableTables { get; set; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			// A null list fails here with a NullReferenceException, before any table is examined.
			return NonDeletableTables.ToArray();
		}
		// Handles the "Title" textblock: it receives the Title caption when one is set, and is
		// handed to PopulateXmlNode otherwise.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(System.Xml.XmlDocument xmlDocument)
		{
			XPathExpression xpath;
			System.Xml.XmlNode node;
			// The compiled expression is used only through its Expression text for the lookup, and
			// is passed whole to RemoveNode or PopulateXmlNode.
			xpath = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			// A null Title makes the lifted negation null, and `?? false` turns that into false.
			// So only a non-null, non-empty Title takes this branch; null and empty both go to
			// PopulateXmlNode.
			if (!Title?.IsEmpty ?? false)
			{
				node = xmlDocument.SelectSingleNode(xpath.Expression);
				if (node != null)
				{
					// The matched textblock must already have a caption attribute. If it is
					// missing, the indexer returns null and setting Value throws.
					node.Attributes["caption"].Value = Title;
					RemoveNode(xpath, node, xmlDocument);
					return;
				}
				else
				{
					// A non-empty Title with no Title textblock in the form is a hard error, not a
					// silent skip.
					throw new WebPanelDesignerException(Messages.TransactionNodeCompilerException_TitleControlIsRequired);
				}
			}
			else
			{
				// With no title text, the control found by the expression is given to
				// PopulateXmlNode, and nothing is thrown even if it is absent.
				PopulateXmlNode(xpath, xmlDocument);
				return;
			}
		}
		// Checks for and handles the SELDAZOErrorViewer control, unless NeedErrorView says to
		// leave the form untouched.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateErrorViewerAbstractForm(System.Xml.XmlDocument xmlDocument)
		{
			XPathExpression xpath;
			// When NeedErrorView is true, the method returns before any lookup, so a missing error
			// viewer causes no exception.
			if (NeedErrorView)
			{
				return;
			}
			xpath = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
			// The form must contain the SELDAZOErrorViewer control; if it is absent, generation
			// stops with a designer exception.
			if (xmlDocument.SelectNodes(xpath.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(Messages.TransactionNodeCompilerException_SELDAZOErrorViewerControlIsRequired);
			}
			else
			{
				// At least one matching error viewer exists at this point, and the compiled
				// expression is handed to PopulateXmlNode for it.
				PopulateXmlNode(xpath, xmlDocument);
			}
		}
	}
}
