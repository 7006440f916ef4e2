/*
 * Prunes wrapper tables from a web form's XML layout and writes the node's Title into the layout's
 * title text block. CleanupRedundantTables repeats passes over candidate tables. Each pass deletes
 * one empty table or moves the single node a table wraps out in front of it, then restarts, until
 * a whole pass changes nothing. Both the table filter and the containment checks rely on
 * NonDeletableTables, a list of controlName values that protects tables with those names and any
 * table holding such a control. UpdateTitleAbstractForm sets the caption of the text block whose
 * controlName is Title, and throws when a title is set but no such block exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using LanviRa.Themes;
using Artech.Udm.Framework;
using Artech.Core.UI;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interactions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   // These attributes attach the node's named variables, methods and controls, each with its
   // visibility and target name. Names written with {InternalName} carry that placeholder as
   // written.
   [MethodDef("Start", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Hidden, "Start", false)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindowComponent")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "K2BT_ConfirmDialog")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindow")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnOKClicked", true)] 
    [MethodDef("ConfirmYes", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)] 
    [MethodDef("ConfirmNo", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.ReadOnly, MethodVisibilityType_Enum.Editable, "'U_WizardConfirm'", true)]
    [MethodDef("OpenPage", MethodType_Enum.ReadOnly, MethodVisibilityType_Enum.Editable, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.ReadOnly, MethodVisibilityType_Enum.Editable, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.ReadOnly, MethodVisibilityType_Enum.Editable, "'U_RefreshPage'", false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Redundant, "ModalWindowOrigin", shouldGenerateAssignment: true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Redundant, "ModalEventProgramName", shouldGenerateAssignment: true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Redundant, "ModalEventReturnValues", shouldGenerateAssignment: true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Redundant, "WizardStepCompleted", shouldGenerateAssignment: true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Redundant, "WizardData", shouldGenerateAssignment: true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Hidden, 
		"GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Hidden, 
		"GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("ActivityLogProperties")] 
	[VariableDef("ActivityLogProperty")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Redundant, "GridConfiguration", shouldGenerateAssignment: true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", shouldGenerateAssignment: true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Redundant, "ControlsListItem", shouldGenerateAssignment: true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Redundant, "HttpRequest", shouldGenerateAssignment: false)] 
	[MethodDef("Refresh", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", shouldGenerateAssignment: true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", shouldGenerateAssignment: true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", shouldGenerateAssignment: true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "PopOver_UC")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Redundant, "GridStateKey", shouldGenerateAssignment: true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Redundant, "GridStateFilterValue", shouldGenerateAssignment: true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Redundant, "ServerNowVariable", shouldGenerateAssignment: true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Redundant, "ServerDateVariable", shouldGenerateAssignment: true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Visible, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Redundant, "Window", shouldGenerateAssignment: false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", shouldGenerateAssignment: true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Redundant, "WizardMainSDT", shouldGenerateAssignment: true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Redundant, "WizardItemIndex", shouldGenerateAssignment: true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Redundant, "WizardItemInCollection", shouldGenerateAssignment: true)]
	[VariableDef("Session")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.WriteOnly, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "PopOver_Section")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "PopOver_WC")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Redundant, "MultipleFilterItem_{InternalName}", shouldGenerateAssignment: true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Redundant, "Message", shouldGenerateAssignment: false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Redundant, "ConfirmMessage", shouldGenerateAssignment: true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Redundant, "AttributeName", shouldGenerateAssignment: true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Redundant, "CurrentColumn", shouldGenerateAssignment: true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Redundant, "GridColumn", shouldGenerateAssignment: true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Redundant, "GridColumns", shouldGenerateAssignment: true)]
    [VariableDef("Guid")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Redundant, "ColumnTitle", shouldGenerateAssignment: true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Redundant, "K2BFilterValuesSDT_{InternalName}", shouldGenerateAssignment: true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Redundant, "K2BFilterValuesSDTItem_{InternalName}", shouldGenerateAssignment: true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", shouldGenerateAssignment: true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Redundant, "PopOverControls", shouldGenerateAssignment: true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Redundant, "PopOverControlsItem", shouldGenerateAssignment: true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Redundant, "PopOverSelectedUrl", shouldGenerateAssignment: true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Redundant, "GridColumnSelectedByDefault", shouldGenerateAssignment: true)] 
    [VariableDef("OutFile")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Redundant, "TrnContext", shouldGenerateAssignment: false)] 
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Redundant, "TrnContextAtt", shouldGenerateAssignment: false)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Redundant, "SavedGridView", shouldGenerateAssignment: true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Redundant, "FoundColumn", shouldGenerateAssignment: true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", shouldGenerateAssignment: true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Redundant, "ConfirmationRequired", shouldGenerateAssignment: true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Redundant, "LineSeparatorControlsListItem", shouldGenerateAssignment: true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", shouldGenerateAssignment: true)]
	public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm
    {
        // This is the set of controlName values that CleanupRedundantTables must preserve. The
        // getter hands out the stored list itself, so callers that add to it change what later
        // cleanups protect. It must be non-null before cleanup runs, because GetNonDeletableTables
        // calls ToArray on it.
        public List<string> NonDeletableTables { 
            get => _ndt; 
            set => _ndt = value; 
}

        // ToArray takes a copy, so one cleanup run keeps working from the names present when it
        // started even if the list changes meanwhile.
        private string[] GetNonDeletableTables()
        {
            return NonDeletableTables.ToArray();
        }

		// Runs to a fixed point: each pass makes at most one change and then starts over. Each
		// change either removes a table or moves one node out of it, and the loop stops after the
		// first pass that finds nothing to do.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			var modified = false;
			var nonDeletableTables = GetNonDeletableTables();
			// The foreach breaks right after any edit so the next pass re-queries the edited
			// document, instead of continuing over a node list built before the edit.
			do
			{
				modified = false;
				// Only tables whose direct parent is not an item, group, grid or layout element
				// are candidates. For example, a table directly inside a row can be pruned, but a
				// table directly inside an item never is.
				foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					var controlName = table.Attributes["controlName"];
					// A table whose own name is protected is kept as is.
					if (controlName != null && nonDeletableTables.Contains(controlName.Value))
					{
						continue;
					}
					// Any class attribute, even an empty one, marks the table as styled and keeps
					// it.
					if (table.Attributes["class"] != null)
					{
						continue;
					}
					var responsiveSizes = table.Attributes["responsiveSizes"];
					// If responsiveSizes is missing or holds exactly "[]", removal is allowed. Any
					// other value, including "[ ]" with a space, keeps the table.
					if (responsiveSizes != null && responsiveSizes.Value != "[]")
					{
						continue;
					}
					if (table.Attributes["containerSlotName"] != null)
					{
						continue;
					}

					// The number of nodes matched here picks the outcome. Zero matches means
					// delete, one means unwrap, and two or more means keep.
					var nonTableXMLNodes = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					// An empty table is still kept if any protected control sits anywhere beneath
					// it, because deleting the table would delete that control too.
					if (nonTableXMLNodes.Count == 0 && !nonDeletableTables.Any(i => ContainsControl(table, i)))
					{
						table.ParentNode.RemoveChild(table);
						modified = true;
						break;
					}
					// A table with two or more matched nodes is doing real grouping work and is
					// left in place.
					if (nonTableXMLNodes.Count != 1)
					{
						continue;
					}

					// Unwrapping is refused if a protected control is inside, or if any nested
					// table carries a class attribute, so styled inner tables are never
					// reparented. The table's own name was already checked above, and
					// ContainsControl looks only at descendants.
					var containsNonDeletableTable = nonDeletableTables.Any(i => ContainsControl(table, i));
					var tableHasStyleClassAttribute = table.SelectNodes(".//table[@class]").Count > 0;
					if (containsNonDeletableTable || tableHasStyleClassAttribute)
					{
						continue;
					}

					// InsertBefore moves the node, since XmlNode detaches an existing node from
					// its old parent first. The node lands just before the table, which stays
					// behind holding whatever else remains. A later pass can then delete that
					// table once it has no matches left. For example, a table wrapping one text
					// block becomes the text block followed by a leftover table, and the next pass
					// removes the table.
					var referenceToFirstChild = nonTableXMLNodes[0];
					table.ParentNode.InsertBefore(referenceToFirstChild, table);
					modified = true;
					break;
				}
			}
			while (modified);
		}

		// Compares every descendant carrying a controlName attribute for an exact, case-sensitive
		// match. The table node itself is not included, and a table with no named descendants
		// yields false.
		private static bool ContainsControl(XmlNode table, string controlName)
		{
			return table.SelectNodes(".//*[@controlName]").Cast<XmlNode>().Any(n => n.Attributes["controlName"].Value == controlName);
		}

        // Writes Title into the caption of the layout's title text block. It must run on a layout
        // that already contains that block whenever Title is set.
        private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
        {
            // With no title to apply, the layout keeps whatever caption it already has and no
            // lookup is done.
            if (Title.IsNullOrEmpty())
            {
                return;
            }

            // Only the expression's source string is used below. It matches the first textblock
            // anywhere in the document whose controlName equals "Title" exactly.
            var xPathExpression = XPathExpression.Compile(@"//textblock[@controlName=""Title""]");

            XmlNode titleNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
            if (titleNode != null)
            {
                // The matched block must already have a caption attribute. If that attribute is
                // missing, the indexer returns null and this line throws NullReferenceException
                // rather than adding the attribute.
                titleNode.Attributes["caption"].InnerText = Title;
            }
            else
            {
                // A non-empty Title with no matching text block is reported as a designer error
                // instead of being silently dropped.
                throw new WebPanelDesignerException(Resources.ExceptionNoTitleFoundInPanelContent);
            }
        }
    }
}
