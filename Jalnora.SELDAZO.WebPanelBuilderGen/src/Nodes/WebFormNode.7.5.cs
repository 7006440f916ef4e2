/*
 * Post-processes the XML document that describes a generated web form, as one part of the partial
 * WebFormNode class. CleanupRedundantTables repeatedly flattens the layout by deleting empty table
 * elements and unwrapping tables that hold a single child, while keeping tables that are protected
 * by name, carry layout attributes or contain protected controls. UpdateTitleAbstractForm and
 * UpdateErrorViewerAbstractForm either adjust or strip the title textblock and the error viewer of
 * the abstract form, and throw WebPanelDesignerException when the expected node is absent. The
 * protected names come from NonDeletableTables, which has to be assigned before the cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Util;
using Jalnora.SELDAZO.Common;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.User;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GXDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Utility;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Utility.Syntax;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layouts;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeChildContainers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControlsInstances;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utility;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef attribute names one variable, control or event
	// together with a visibility and a target name; a few target names contain the {InternalName}
	// placeholder.
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
		Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
		IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		// Backing field for NonDeletableTables; it stays null until the property is assigned.
		List<string> _ndt;

		// Walks the document one change at a time: each pass queries the tables afresh, makes at
		// most one removal or replacement, and starts over until a whole pass changes nothing.
		void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Read once per call, so NonDeletableTables must already be assigned here; a null list
			// would make the ToArray call fail.
			string[] nonDeletableTables = GetNonDeletableTables();
			bool checkNextTable = true;

			while(checkNextTable)
			{
				checkNextTable = false;
				// Only table elements whose direct parent is not an item, group, grid or layout
				// element are candidates; the query is rerun each pass because the previous pass
				// changed the tree.
				XmlNodeList tmp = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table");

				foreach(XmlNode table in tmp)
				{
					// tables marked as non deletable are kept
					XmlAttribute controlName = table.Attributes["controlName"];
					// A table whose own controlName is in the protected list is never touched,
					// whatever it contains.
					if(controlName != null && nonDeletableTables.Contains(controlName.Value))
						continue;

					// only tables without layout attributes can be removed
					if(table.Attributes["class"] != null)
						continue;

					// A responsiveSizes value of "[]" counts as no responsive sizing, so such a
					// table can still be removed; any other value keeps it.
					XmlAttribute responsiveSizes = table.Attributes["responsiveSizes"];
					if(responsiveSizes != null && responsiveSizes.Value != "[]")
						continue;

					if(table.Attributes["containerSlotName"] != null)
						continue;

					// The children counted for the empty and single-child checks are those
					// selected by NON_TABLE_XPATH_EXPRESSION relative to this table, not simply
					// its XML child nodes.
					XmlNodeList children = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

					// A table is dropped when the expression selects nothing inside it and no
					// descendant carries a protected controlName; a protected control nested
					// anywhere inside keeps the table.
					if(children.Count == 0 && !nonDeletableTables.Any(name => table.SelectSingleNode(".//*[@controlName='" + name + "']") != null))
					{
						// empty table, simple to remove it
						table.ParentNode.RemoveChild(table);
						// After a change the enumeration stops, because the node list was taken
						// before the table was detached; the flag forces a fresh query. Two
						// redundant tables therefore take three passes: one for each change and a
						// final pass that finds nothing.
						checkNextTable = true;
						break;
					}

					// Tables with two or more selected children stay as they are.
					if(children.Count != 1)
						continue;

					// Same protected-descendant test as for empty tables, evaluated again for the
					// single-child case.
					bool hasNonDeletableChild = nonDeletableTables.Any(name => table.SelectSingleNode(".//*[@controlName='" + name + "']") != null);
					// Any descendant table with a class attribute keeps the wrapper, including the
					// case where the single child is itself such a table.
					bool hasChildTables = table.SelectNodes(".//table[@class]").Count > 0;

					if(hasNonDeletableChild || hasChildTables)
						continue;

					// table with a single child, replace the table with its child
					table.ParentNode.ReplaceChild(children[0], table);
					// ReplaceChild moves the child out of the table into the table's place, so
					// anything else inside the table that the expression did not select is dropped
					// together with the table.
					checkNextTable = true;
					break;
				}
			}
		}

		// List of controlName values whose tables, and any tables containing them, the cleanup
		// must keep.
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

		// Copies the list into an array; it is called once per cleanup run.
		string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		/// <summary>
		/// Update the title of the abstract web panel
		/// </summary>
		void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpression;
			XmlNode titleNode;

			// The compiled expression is used here only for its text, which is passed to the
			// lookup below and to RemoveNodes and UpdateAbstractNode.
			xpathExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");

			// With a null or empty title, or with the title hidden, every matching textblock is
			// removed so the form shows no empty title.
			if(string.IsNullOrEmpty(this.Title) || !IsTitleVisible())
			{
				RemoveNodes(xpathExpression, xmlDocument);
				return;
			}

			// Only the first matching textblock receives the caption.
			titleNode = xmlDocument.SelectSingleNode(xpathExpression.Expression);

			// A visible title requires the textblock to be present in the document; its absence is
			// reported with a resource-based message.
			if(titleNode == null)
				throw new WebPanelDesignerException(Resources.GetString("xmlDocument.SelectSingleNode"));

			// The textblock must carry a caption attribute, since the indexer returns null for a
			// missing attribute.
			titleNode.Attributes["caption"].Value = this.Title;
			// The caption is set before UpdateAbstractNode is called, so that call receives the
			// node with the new title already in place.
			UpdateAbstractNode(xpathExpression, titleNode, xmlDocument);
		}

		void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpression;

			// When the form needs the error viewer, the document is left unchanged.
			if(!this.NeedErrorView)
			{
				xpathExpression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");

				// At least one viewer named SELDAZOErrorViewer must exist before removal; finding
				// none is treated as an error rather than as nothing to do.
				if(xmlDocument.SelectNodes(xpathExpression.Expression).Count == 0)
					throw new WebPanelDesignerException(Resources.GetString("xmlDocument.SelectSingleNode"));

				RemoveNodes(xpathExpression, xmlDocument);
			}
		}

	}
}
