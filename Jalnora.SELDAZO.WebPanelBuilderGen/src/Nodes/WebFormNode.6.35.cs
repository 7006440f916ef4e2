/*
 * Extends the partial WebFormNode with its design-time registrations and with in-place edits to an
 * XmlDocument holding the form's layout. The attribute block declares the controls, methods and
 * variables tied to the node. The private methods rewrite the layout: CleanupEmptyRows drops rows
 * built only from row, cell, table, section and item elements, and CleanupRedundantTables removes
 * empty tables and collapses a bare table that wraps a single child. UpdateTitleAbstractForm
 * copies Title into the layout's Title textblock. Both cleanups read the shared NonDeletableTables
 * list through GetNonDeletableTables, once per call, so that named tables are kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Organizer;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Core;
using Jalnora.Core.UI;
using Jalnora.Core.UI.Library.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers.XMLParser;
using Jalnora.SELDAZO.Common.Helpers.PreviewWindow;
using Jalnora.SELDAZO.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Parsers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.DesignTimeAttributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects.CodeEditor;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects.CodeEditor.SELDAZO.Methods;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects.CodeEditor.SELDAZO.Variables;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects.Helpers.Controls;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects.Helpers.XMLParser;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects.Helpers.XMLParser.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects.Helpers.XMLParser.Logic;
using Jalnora.SELDAZO.ObjectDesigner.GenexusObjects.Helpers.XMLParser.Logic.HTMLEventArguments;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Controls;
using Jalnora.SELDAZO.Packages.Editors.UI.Helpers.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenexusObjects.CodeEditor.SELDAZO.Methods;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenexusObjects.CodeEditor.SELDAZO.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenexusObjects.Helpers.XMLParser;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenexusObjects.Helpers.XMLParser.Logic;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Definition of layout form

	// Every NodeDefinition, ControlDef, MethodDef and VariableDef attribute from here down applies
	// to the WebFormNode class below, since #region lines do not break an attribute list. Some
	// VariableDef custom names carry an {InternalName} placeholder, and two entries give only the
	// variable name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	#region User Controls definition
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", searchControl: true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "TableConditionalConfirm", searchControl: true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", searchControl: true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "ContextHelpUserControl", searchControl: true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", searchControl: true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", searchControl: true)]
	[ControlDef("PopOverSection", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "PopOver_Section", searchControl: true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "PopOver_WC", searchControl: true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", searchControl: true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", searchControl: true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", searchControl: true)]
	#region PopOver Control
	[ControlDef("PopOverUserControlName", ControlType_Enum.Container, ControlVisibilityType_Enum.None, "PopOver_UC", searchControl: true)]
	#endregion

	#endregion

	#region Methods definition

	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", searchMethod: true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Event, "'U_StartPage'", searchMethod: false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", searchMethod: false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", searchMethod: true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", searchMethod: true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", searchMethod: true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PreLoad, "PopOver_UC.ClearComponent", searchMethod: true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PreLoad, "PopOver_UC.ActivateComponent", searchMethod: true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PreLoad, "Refresh", searchMethod: false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Event, "'U_OpenPage'", searchMethod: false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PreLoad, "Start", searchMethod: false)]

	#endregion

	#region Variables definition

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, customName: "TrnContextAtt")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, customName: "GridStateKey", generateHidden: true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, customName: "TrnContext")]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, customName: "Window")]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, customName: "Message")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, customName: "GridState", generateHidden: true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, customName: "WizardData", generateHidden: true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, customName: "WizardStepCompleted", generateHidden: true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, customName: "ServerNowVariable", generateHidden: true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, customName: "GridStateFilterValue", generateHidden: true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, customName: "ServerDateVariable", generateHidden: true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, customName: "ConfirmMessage", generateHidden: true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, customName: "ControlsList", generateHidden: true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, customName: "ConfirmationSubId", generateHidden: true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, customName: "ActivityList", generateHidden: true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, customName: "ActivityListItem", generateHidden: true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, customName: "ControlsListItem", generateHidden: true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, customName: "MultiRowCurrentIndex", generateHidden: true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, customName: "InCollection", generateHidden: true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, customName: "HttpRequest")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, customName: "LineSeparatorControlsList", generateHidden: true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, customName: "LineSeparatorControlsListItem", generateHidden: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, customName: "GridColumn", generateHidden: true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, customName: "SELDAZOFilterValuesSDT_{InternalName}", generateHidden: true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, customName: "GridColumnSelectedByDefault", generateHidden: true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, customName: "AttributeName", generateHidden: true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, customName: "ColumnTitle", generateHidden: true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, customName: "SELDAZOFilterValuesSDTItem_{InternalName}", generateHidden: true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, customName: "MultipleFilterItem_{InternalName}", generateHidden: true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, customName: "ConfirmationRequired", generateHidden: true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, customName: "WizardItemIndex", generateHidden: true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, customName: "WizardMainSDT", generateHidden: true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, customName: "WizardItemInCollection", generateHidden: true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, customName: "PopOverControls", generateHidden: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, customName: "GridColumns", generateHidden: true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, customName: "CurrentColumn", generateHidden: true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, customName: "FoundColumn", generateHidden: true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, customName: "PopOverControlsItem", generateHidden: true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, customName: "PopOverSelectedUrl", generateHidden: true)]

	#endregion

	#region Rules definition
	#endregion

	#region Interface definition

	#region Standard generation interfaces

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		/// <summary>
		/// This method removes all the rows that are empty
		/// </summary>
		/// <param name="xmlDocumentWebForm"> document with all the layout (.gxlayout)</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Snapshot of the protected table names taken once, before any row is examined, so the
			// whole pass checks against the same list.
			string[] nonDeletableTables = GetNonDeletableTables();
			// Rows are collected first and removed only after the scan, so the document is not
			// changed while its node list is being walked.
			List<XmlNode> deletableRows = new List<XmlNode>();

			// Step 1: Go through all the rows
			foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// Skip the row if it has an element other than the horizontal layout elements
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
				{
					// Example: a row whose cell holds a textblock matches the descendant test, so
					// the row stays, along with anything it contains.
					continue;
				}

				// Skip the row if any one of its tables has a property called 'responsiveSizes' or is a non-deletable table
				List<XmlNode> responsiveTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				// A row with no tables at all passes this test. A row whose tables all lack
				// responsiveSizes and carry no protected controlName also passes. Unlike the table
				// cleanup, any responsiveSizes attribute here keeps the row, even one set to "[]".
				if (responsiveTables.Count != 0 &&
					!responsiveTables.All(table => table.Attributes["responsiveSizes"] == null &&
												   !nonDeletableTables.Contains(table.Attributes["controlName"]?.Value)))
				{
					// Example: a row holding one table whose controlName is in the protected list
					// is kept whole, even though it has no content.
					continue;
				}

				// A row with no parent could not be detached by RemoveChild in step 2, so it is
				// left out of the list.
				if (row.ParentNode == null)
				{
					continue;
				}

				// A row nested inside another collected row is also collected. It is removed from
				// its own parent, which may already be detached from the document.
				deletableRows.Add(row);
			}

			// Step 2: Delete all the rows found
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		/// <summary>
		/// this method removes all the tables that have no properties and no content, as they don't impact layout result.
		/// Tables without properties holding a single child table are redundant, they are replaced by the child
		/// </summary>
		/// <param name="xmlDocumentWebForm"> document with all the layout (.gxlayout)</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Set whenever a pass changes the document, which forces another full scan.
			bool hasPropertyTableToRemove = false;
			// Unlike CleanupRows' exact match, this list is used two ways below: an exact
			// controlName match, and a starts-with prefix match.
			string[] nonDeletableTables = GetNonDeletableTables();
			// Each pass makes at most one change and then starts over on a fresh query, so a
			// removal that leaves an outer table empty or with a single child is caught on a later
			// pass. The loop ends on the first pass that changes nothing.
			while (true)
			{
				// Reset at the start of each pass so that a pass with no edits ends the loop.
				hasPropertyTableToRemove = false;
				// Only tables whose parent is not an item, group, grid or layout element are
				// considered. Tables sitting directly under those containers are never removed or
				// replaced here.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// Ignore the table if it is non-deletable
					XmlAttribute controlName = table.Attributes["controlName"];
					// An exact controlName match in the protected list keeps the table as it is.
					if (controlName != null && nonDeletableTables.Contains(controlName.Value))
						continue;

					// Skip processing if table has a class set
					if (table.Attributes["class"] != null)
						continue;

					// Skip processing if table has responsive sizes set
					XmlAttribute responsiveSizes = table.Attributes["responsiveSizes"];
					// An attribute holding only "[]" counts as having no responsive sizes, so such
					// a table can still be removed or collapsed.
					if (responsiveSizes != null && responsiveSizes.Value != "[]")
						continue;

					// The count of nodes matched by NON_TABLE_XPATH_EXPRESSION decides what
					// happens next: zero means removal, one means replacement by that node, and
					// more means the table is kept.
					XmlNodeList childTables = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

					// With no matched content, the table is removed unless its controlName starts
					// with a protected name. Each name is put into the {0} placeholder of the
					// self::* prefix test.
					if (childTables.Count == 0 && !nonDeletableTables.Any(n => table.SelectSingleNode("./self::*[starts-with(@controlName,\"{0}\")]".FormatWithInvariantCulture(n)) != null))
					{
						// Empty table: remove it
						table.ParentNode.RemoveChild(table);
						// After a removal the parent may have become empty, which is why another
						// pass is requested.
						hasPropertyTableToRemove = true;
						// Leaves the foreach at once, because the node list was taken before the
						// removal.
						break;
					}

					// If this isn't a table with a single table child, skip processing
					if (childTables.Count != 1)
						continue;

					// The same prefix test keeps a protected table from being swapped out for its
					// single child.
					if (nonDeletableTables.Any(n => table.SelectSingleNode("./self::*[starts-with(@controlName,\"{0}\")]".FormatWithInvariantCulture(n)) != null))
						continue;

					// Replace the table with its child
					XmlNode childTable = childTables[0];
					// ReplaceChild moves the child node into the table's place, so the wrapper and
					// anything else directly inside it leave the document. Example: a plain table
					// T1 holding only T2 becomes T2 under T1's former parent.
					table.ParentNode.ReplaceChild(childTable, table);
					// T2 now has a new parent and may itself qualify for a collapse, so another
					// pass is needed.
					hasPropertyTableToRemove = true;
					// Restarts the scan, because the node list no longer matches the altered
					// document.
					break;
				}

				// Exit condition: a full pass over all candidate tables made no change.
				if (!hasPropertyTableToRemove)
					break;
			}
		}

		// Protected table names consulted by both cleanup methods. The property reads and writes
		// _ndt directly.
		public List<string> NonDeletableTables
		{
			// Returns the stored list itself, so callers that change it affect later cleanups.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _ndt; }
			// Replaces the whole list. The next GetNonDeletableTables call picks up the new one.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _ndt = value; }
		}

		// Gives each cleanup call a fixed array copy of the names as they are at the moment it
		// starts.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			// ToArray throws if NonDeletableTables is null, so the list must be set before either
			// cleanup runs.
			return NonDeletableTables.ToArray();
		}

		// Writes the node's Title into the caption attribute of the layout's Title textblock.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(System.Xml.XmlDocument xmlDocument)
		{
			// A null or empty Title leaves the layout untouched and skips the presence check
			// below.
			if (!string.IsNullOrEmpty(Title))
			{
				// Matches a textblock element whose controlName is exactly "Title", anywhere in
				// the document.
				XPathExpression xpath = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
				// SelectSingleNode takes the first match in document order, so any later Title
				// textblocks keep their captions.
				XmlNode xmlNode = xmlDocument.SelectSingleNode(xpath.Expression);
				// A missing Title textblock while Title is set is treated as an invalid layout and
				// raises WebPanelDesignerException.
				if (xmlNode != null)
				{
					// Overwrites the existing caption value in place. The attribute has to be
					// present already.
					xmlNode.Attributes["caption"].Value = Title;
				}
				else
				{
					// I should never reach this point
					throw new WebPanelDesignerException("Controlname Title should be present in webpanel layout");
				}
			}
		}
	}

	#endregion

	#endregion

	#endregion
}
