/*
 * Simplifies a web form XML document before use. It repeatedly deletes or unwraps table elements
 * whose content is empty or a single node. It also sets or removes the title text block, and
 * removes the error viewer when it is not needed. CleanupRedundantTables reads the protected
 * control names through GetNonDeletableTables, so the NonDeletableTables property must be filled
 * before cleanup runs. UpdateTitleAbstractForm and UpdateErrorViewerAbstractForm both throw
 * WebPanelDesignerException when the element they expect to edit or remove is absent.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Design.Commands;
using Jalnora.Architecture.Common.Design.ContextualCommands;
using Jalnora.Architecture.Common.Design.PropertyEditor.Interop;
using Jalnora.Architecture.Common.Interop.Progress;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Descriptors;
using Jalnora.Architecture.UI.Framework.Images;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Framework.Wizard;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Controls;
using Jalnora.Core.UI.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Panels;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.C_CodeDomGx;
using Jalnora.SELDAZO.Common.CodeDomsGx;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Desktop;
using Jalnora.SELDAZO.Common.Events;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ModalScreenHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.LogHelper;
using Jalnora.SELDAZO.Common.ModelHelpers;
using Jalnora.SELDAZO.Common.ModelHelpers.Mobile_Reference;
using Jalnora.SELDAZO.Common.ModelHelpers.ReferenceControl;
using Jalnora.SELDAZO.Common.NewAfterView;
using Jalnora.SELDAZO.Common.ProfileHelper;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.SmartComponents;
using Jalnora.SELDAZO.Common.Tabcontrol;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.WebControls;
using Jalnora.SELDAZO.DesignSystem;
using Jalnora.SELDAZO.DesignSystem.Used_in_Generator;
using Jalnora.SELDAZO.ModelExchange;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Events;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Netcore;
using Jalnora.SELDAZO.ObjectDesigner.Netcore.ModelHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Netcore.ModelHelpers.Mobile_Reference;
using Jalnora.SELDAZO.ObjectDesigner.Netcore.ModelHelpers.ReferenceControl;
using Jalnora.SELDAZO.ObjectDesigner.Netcore.ModelHelpers.ReferenceValue;
using Jalnora.SELDAZO.ObjectDesigner.Netcore.Parts.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Netcore.Services;
using Jalnora.SELDAZO.ObjectDesigner.Paging;
using Jalnora.SELDAZO.ObjectDesigner.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.PropertyEditing;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Reference;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Tabbing;
using Jalnora.SELDAZO.ObjectDesigner.Tools;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Used_In_NetCore;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.WorkDocument;
using Jalnora.SELDAZO.SmartComponents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Cli;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridStates;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ControlNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.TableContentNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.WebPanelNetCore;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.WebPanelNetCore.TableContentNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.WebPanelNotNetCore;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.WebPanelNotNetCore.TableContentNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.SharingPatternHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.SharingPatterns;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.LanviRa.Utils;
using Jalnora.LanviRa.Utils.UI;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using K2Packages.UI.Modals;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef, MethodDef and ControlDef attributes declare, by name, the variables,
	// events, subroutines and structural controls tied to this node; the members below in this
	// part of the partial class only edit an XmlDocument passed in by the caller.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties="Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Structural, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Structural, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Structural, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Structural, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Structural, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Structural, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Structural, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Structural, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Structural, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator
		, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator
		, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Removes a table that has no nodes matching NON_TABLE_XPATH_EXPRESSION, or replaces it
		// with its single matching node. Each pass stops after the first change and the do-while
		// starts a new pass, so the query is rerun on the edited document and parents whose
		// contents just changed are counted afresh. Cleanup ends only after a full pass changes
		// nothing. Tables with two or more matching nodes are left as they are.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// Fetched once per call and reused by every pass; if NonDeletableTables was never
			// assigned, this call throws before any table is examined.
			string[] nonDeletableTables = GetNonDeletableTables();
			bool changed;

			do
			{
				// Reset at the start of each pass; it is set only by the removal or replacement
				// branches, which also end the pass.
				changed = false;

				// Selects table elements whose direct parent is not an item, group, grid or layout
				// element, so tables sitting directly under those four element types are never
				// touched here.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// A table whose own controlName is in the protected list is skipped outright;
					// the match is exact and case-sensitive, through string equality on the array.
					XmlAttribute controlName = table.Attributes["controlName"];
					if (controlName != null && nonDeletableTables.Contains(controlName.Value))
					{
						continue;
					}

					// The mere presence of a class attribute, even with an empty value, keeps the
					// table, since styling would be lost if it were flattened.
					if (table.Attributes["class"] != null)
					{
						continue;
					}

					// A responsiveSizes value of exactly "[]" counts as no sizes and lets the
					// table through; any other text, including "[ ]" with a space, keeps it.
					XmlAttribute responsiveSizes = table.Attributes["responsiveSizes"];
					if (responsiveSizes != null && responsiveSizes.Value != "[]")
					{
						continue;
					}

					// A table that fills a named container slot is kept whatever its content.
					if (table.Attributes["containerSlotName"] != null)
					{
						continue;
					}

					// The count of these nodes picks the action: 0 removes the table, 1 replaces
					// it with that node, and 2 or more leave it.
					XmlNodeList children = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

					// An empty table, for example one whose nodes are all excluded by the
					// expression, is dropped together with everything inside it.
					if (children.Count == 0)
					{
						// Even with no matching nodes, a protected control may be nested somewhere
						// below this table; removing the table would delete it, so the table
						// stays.
						if (nonDeletableTables.Any(name => table.SelectSingleNode(".//*[@controlName='" + name + "']") != null))
						{
							continue;
						}

						// Removing a node while walking the list from SelectNodes would leave the
						// enumeration out of step with the document; the break right after hands
						// control back to the do-while for a fresh query.
						table.ParentNode.RemoveChild(table);
						changed = true;
						break;
					}

					if (children.Count == 1)
					{
						// Same protection as the empty case: replacing the table with one node
						// would discard any protected control elsewhere inside it.
						if (nonDeletableTables.Any(name => table.SelectSingleNode(".//*[@controlName='" + name + "']") != null))
						{
							continue;
						}

						// The single matching node is moved into the table's position in its
						// parent. Anything else inside the table that the expression did not match
						// is dropped with the table.
						XmlNode child = children.Item(0);
						table.ParentNode.ReplaceChild(child, table);
						changed = true;
						break;
					}
				}
			}
			while (changed);
		}

		// List of control names whose tables, and tables containing them, must survive cleanup; it
		// has no initializer here, so it stays null until a caller sets it.
		public List<string> NonDeletableTables { get; set; }

		// Returns an array copy of NonDeletableTables; a null property makes this throw.
		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		// When Title is non-empty and IsTitleVisible returns true, the first textblock whose
		// controlName is Title gets Title as its caption and is handed to ReplaceNode with the
		// same expression. Otherwise every matching textblock is removed through RemoveNodes.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Compiled once so the same expression text serves both the lookup and the ReplaceNode
			// or RemoveNodes call.
			XPathExpression titleExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");

			if (!string.IsNullOrEmpty(Title) && IsTitleVisible())
			{
				XmlNode titleNode = xmlDocument.SelectSingleNode(titleExpression.Expression);
				// A visible, non-empty title with no Title text block in the template is treated
				// as a designer error, not silently skipped.
				if (titleNode == null)
				{
					throw new WebPanelDesignerException(Resources.DesignerError);
				}

				// The caption attribute must already exist on the node; the code writes its value
				// but never creates it.
				titleNode.Attributes["caption"].Value = Title;
				ReplaceNode(titleExpression, titleNode, xmlDocument);
				return;
			}

			// Reached both for an empty Title and for a hidden one, so a title that is set but
			// hidden is still removed from the document.
			RemoveNodes(titleExpression, xmlDocument);
		}

		// Leaves the document untouched when NeedErrorView is true. Otherwise it removes every
		// errorviewer whose controlName is SELDAZOErrorViewer.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			if (NeedErrorView)
			{
				return;
			}

			// Only the viewer with this exact controlName is targeted; other errorviewer elements
			// in the form are not affected.
			XPathExpression errorViewerExpression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");

			// Removing an error viewer that is not there is reported as a designer error. The
			// template must always contain the SELDAZOErrorViewer element for this path.
			if (xmlDocument.SelectNodes(errorViewerExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(Resources.DesignerErrorErrorViewer);
			}

			// Removes all matches, so a template holding two such viewers loses both.
			RemoveNodes(errorViewerExpression, xmlDocument);
		}
	}
}
