/*
 * Declares, through class-level attributes, the variables, controls and methods that a WebFormNode
 * makes available. It also adds a step that prunes row elements with no visible content from the
 * XML of a generated web form. The VariableDef, ControlDef and MethodDef attributes are data
 * attached to the partial class WebFormNode; the code here doesn't read them. CleanupEmptyRows
 * changes the XmlDocument its caller passes in, in place, and relies on GetNonDeletableTables for
 * the table names it checks. Rows are chosen in one pass and removed only after that pass ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region From Class Level

	#region Global WebForm Node Variables

	// Each VariableDef gives a key, a visibility, a name and a flag, though a few entries give
	// only the key. Keys need not match names, as with StepCompleted and WizardStepCompleted.
	// Three names embed an {InternalName} token, so their text differs from the key.
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("OutFile")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("Session")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]

	#endregion

	#region Controls

	[ControlDef("PopOverUserControlName", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]

	#endregion

	#region Methods

	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.External, MethodVisibilityType_Enum.External, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.External, MethodVisibilityType_Enum.External, "Start", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.External, MethodVisibilityType_Enum.External, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.External, MethodVisibilityType_Enum.External, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.External, MethodVisibilityType_Enum.External, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.External, MethodVisibilityType_Enum.External, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.External, MethodVisibilityType_Enum.External, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]

	#endregion
	#endregion

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// NoInlining stops the JIT from inlining CleanupEmptyRows into its callers. A row counts
		// as empty when its subtree holds only row, cell, table, section and item elements and any
		// tables in it pass the line separator test below. For example, <row><cell/></row> is
		// removed, while <row><cell><textblock/></cell></row> is kept.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Candidates are gathered here and removed only after the loop, so the document stays
			// unchanged while the SelectNodes result is being enumerated.
			List<XmlNode> deletableRows = new List<XmlNode>();
			// Fetched once before the loop and later matched with string.Contains, which is a
			// substring test. A table name therefore also matches when it is only part of this
			// text.
			string nonDeletableTables = GetNonDeletableTables();

			// //row finds rows at every depth, in document order. A nested row is visited on its
			// own and is also examined as part of each ancestor row's subtree.
			foreach (XmlNode node in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// Any descendant element outside the five layout kinds means the row shows
				// content, so the row is kept. The * test matches elements only, so text nodes and
				// attributes don't count here.
				if (node.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
				{
					continue;
				}

				// Collects tables anywhere beneath the row, including tables inside nested rows.
				List<XmlNode> tables = new List<XmlNode>(node.SelectNodes(".//table").OfType<XmlNode>());

				// A row with no tables skips this test and is deletable, as long as it passed the
				// element check above.
				if (tables != null && tables.Count() != 0)
				{
					// The row stays unless every table has common_style_name Table_LineSeparator
					// and also has a name found in nonDeletableTables. For example, a single
					// Table_LineSeparator table whose name is in that text lets the row go, while
					// adding a second table with another style keeps it. If a table lacks either
					// attribute, GetNamedItem returns null and reading Value throws
					// NullReferenceException.
					if (!tables.All((table) => (table.Attributes.GetNamedItem("common_style_name").Value == "Table_LineSeparator" &&
												nonDeletableTables.Contains(table.Attributes.GetNamedItem("name").Value))))
					{
						continue;
					}
				}

				// Only rows with a parent are collected, because the removal step below works
				// through ParentNode.
				if (node.ParentNode != null)
				{
					deletableRows.Add(node);
				}
			}

			// Removal runs in document order. When an outer row and an inner row are both
			// collected, the outer one is detached first. The inner row keeps its parent inside
			// the detached subtree, so its RemoveChild call still succeeds.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}
	}
}
