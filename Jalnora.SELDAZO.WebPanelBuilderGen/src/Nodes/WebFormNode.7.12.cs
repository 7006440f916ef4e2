/*
 * Post-processes the XmlDocument that holds a web form's abstract layout. CleanupRedundantTables
 * repeatedly removes table elements that match nothing and collapses tables that match exactly one
 * node into that node. It keeps tables named in NonDeletableTables and tables that carry a class,
 * a non-empty responsiveSizes or a containerSlotName. UpdateTitleAbstractForm copies Title into
 * the form's title textblock, and UpdateErrorViewerAbstractForm only checks, depending on
 * NeedErrorView, that the K2BErrorViewer errorviewer is present. Both methods throw
 * WebPanelDesignerException when the element they need is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Logger;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.SDT_ToolObjects;
using Artech.Common.Helpers.Structure;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.GenexusLayoutNodes.GeneratorTransformers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.GenexusLayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Attributes on a partial class are merged across all of its declarations, so this attribute
	// list and these interfaces apply to the whole WebFormNode type.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebController, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebController, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebController, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebController, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebController, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebController, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebController, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("Guid")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebController, ControlVisibilityType_Enum.Internal, "K2BT_ConfirmDialog", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebController, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineOnly, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineOnly, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineOnly, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubroutineOnly, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]	
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,
	                            IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Repeats passes over the document, changing at most one table per pass and starting over,
		// until a full pass changes nothing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{			
			// Records whether the current pass changed the tree; it is cleared again after each
			// changing pass.
			bool bRemove = false;
			// Copied once before the loop, so changes to NonDeletableTables made while cleanup
			// runs are not seen.
			string[] nonDeletableTables = GetNonDeletableTables();
			while (true)
			{
				// Picks table elements whose direct parent is not item, group, grid or layout, so
				// tables directly under those elements are never touched. The query is rerun on
				// every pass because the previous pass changed the tree.
				XmlNodeList nodesTables = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table");
				foreach (XmlNode table in nodesTables)
				{
					// Array Contains compares with default string equality, so this skip needs an
					// exact, case-sensitive name match.
					if (table.Attributes["controlName"] != null && nonDeletableTables.Contains(table.Attributes["controlName"].Value))
					{
						continue;
					}
					if (table.Attributes["class"] != null)
					{
						continue;
					}
					// An attribute value of exactly "[]" counts as no sizes; any other value, even
					// an empty string, keeps the table.
					if (table.Attributes["responsiveSizes"] != null && !table.Attributes["responsiveSizes"].Value.Equals("[]"))
					{
						continue;
					}
					if (table.Attributes["containerSlotName"] != null)
					{
						continue;
					}
					// The count of nodes matched by NON_TABLE_XPATH_EXPRESSION, evaluated relative
					// to this table, picks the case below: zero removes it, one collapses it, more
					// leaves it.
					XmlNodeList nodesCells = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					// The case-insensitive check also protects tables whose controlName differs
					// only in letter case from a listed name, which the exact match above let
					// through. A table without controlName compares against null and is never
					// protected here.
					if (nodesCells.Count == 0 && !nonDeletableTables.Any(name => name.Equals(table.Attributes["controlName"]?.Value, StringComparison.CurrentCultureIgnoreCase)))
					{
						table.ParentNode.RemoveChild(table);
						bRemove = true;
						// The node list was built before the change, so the pass stops and the
						// query is rerun. Removing a table can leave its parent table with fewer
						// matches, making the parent a new candidate on the next pass.
						break;
					}
					// Two or more matches keep the table as it is, as does a protected name.
					if (nodesCells.Count != 1 || nonDeletableTables.Any(name => name.Equals(table.Attributes["controlName"]?.Value, StringComparison.CurrentCultureIgnoreCase)))
					{
						continue;
					}
					// ReplaceChild moves this single node out of the table into the table's place
					// under the same parent. The table and anything else inside it are dropped.
					// For example, a table wrapping one matched cell becomes just that cell.
					XmlNode cell = nodesCells[0]; // keep the first node
					table.ParentNode.ReplaceChild(cell, table);
					bRemove = true;
					break;
				}

				// A pass that reached the end of the list without a change means no table meets
				// the removal or collapse rules any more.
				if (!bRemove)
					return;
				bRemove = false;
			}
		}		

		// Names of tables that CleanupRedundantTables must never remove or collapse, stored in
		// _ndt. It is read only through GetNonDeletableTables at the start of a cleanup.
		public List<string> NonDeletableTables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _ndt;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				_ndt = value;
			}
		}

		// Returns an array copy of NonDeletableTables. A null list makes the List<T>.ToArray
		// instance call throw NullReferenceException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		// Writes Title into the caption of the first textblock with controlName "Title", or throws
		// WebPanelDesignerException when Title is set but no such textblock exists.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Search in the abstract form for the textblock that has 'controlName'='Title'.
			var xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");

			// An empty Title leaves the document as it is and also skips the check that the title
			// textblock exists.
			if (Title.IsNullOrEmpty())
			{
				return;
			}

			// Only the compiled expression's text is used. SelectSingleNode returns the first
			// match in document order, so any later textblock named Title keeps its caption.
			var abstractTitle = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			if (abstractTitle == null)
			{
				throw new WebPanelDesignerException(BaseWebFormNodeErrorStrings.ErrorMissingTitleInAbstractForm);
			}

			// The textblock must already have a caption attribute; without one the indexer returns
			// null and this assignment throws NullReferenceException.
			abstractTitle.Attributes["caption"].Value = Title;
		}
		
		// Validates and never changes the document: it throws WebPanelDesignerException when the
		// K2BErrorViewer errorviewer is absent.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			// When NeedErrorView is true the method returns at once and no presence check is made.
			if (NeedErrorView)
			{
				return;
			}
			// Search in the abstract form for the errorviewer that has 'controlName'='K2BErrorViewer'.
			var xPathExpression = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");
			// Only the existence of a matching errorviewer is tested; how many there are and which
			// attributes they carry are not checked.
			if (xmlDocument.SelectSingleNode(xPathExpression.Expression) == null)
			{
				throw new WebPanelDesignerException(BaseWebFormNodeErrorStrings.ErrorMissingErrorViewerInAbstractForm);
			}
		}
		
    }
}
