/*
 * Post-processes the XML of a web form for the WebForm designer node. A cleanup pass flattens the
 * table layout, and two updaters adjust the abstract form according to the node's Title and
 * NeedErrorView settings. The cleanup reads the NonDeletableTables list once, as an array, before
 * it starts. It then rescans the whole document after every single change, until a full pass
 * modifies nothing. The updaters either patch or remove specific named controls, and they raise
 * WebPanelDesignerException when a control they expect is absent.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Api;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes pair each variable, method and control key with a visibility setting and a
	// generated name. Three variable names carry an {InternalName} placeholder, and a few
	// VariableDef entries give only the key.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
   [VariableDef("ServerDateVariable" , VariableVisibilityType_Enum.General , "ServerDateVariable" , true)]
   [VariableDef("ServerNowVariable" , VariableVisibilityType_Enum.General , "ServerNowVariable" , true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.General, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.General, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.General, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.General, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Ignore, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.General, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.General, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.General, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.General, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.General, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.General, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.General, "ConfirmMessage", true)]
   [VariableDef("ContextualHelpControlsList" , VariableVisibilityType_Enum.Ignore , "ControlsList" , true)]
   [VariableDef("ContextualHelpControlsListItem" , VariableVisibilityType_Enum.General , "ControlsListItem" , true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Ignore, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Ignore, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Ignore, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.General, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Ignore, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.General, "Window", false)]
   [VariableDef("Message", VariableVisibilityType_Enum.General, "Message", false)]
   [VariableDef("MultiRowCurrentIndex" , VariableVisibilityType_Enum.Ignore , "MultiRowCurrentIndex" , true)]
   [VariableDef("LineSeparatorControlsList" , VariableVisibilityType_Enum.Ignore , "LineSeparatorControlsList" , true)]
   [VariableDef("LineSeparatorControlsListItem" , VariableVisibilityType_Enum.General , "LineSeparatorControlsListItem" , true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.General, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.General, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.General, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.General, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.General, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.General, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.General, "ModalWindowOrigin", true)]
	[MethodDef("Refresh",MethodType_Enum.STDMethod,MethodVisibilityType_Enum.Public,"Refresh",false)]
	[MethodDef("OpenPage",MethodType_Enum.LanviRaMethod,MethodVisibilityType_Enum.Private,"'U_OpenPage'",false)]
	[MethodDef("Start",MethodType_Enum.STDMethod,MethodVisibilityType_Enum.Public,"Start",false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.General, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.General, "ModalEventProgramName", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.STDControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.STDControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.STDControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.General, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.General, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.General, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.General, "PopOverSelectedUrl", true)]
	[MethodDef("ConfirmDialogCancel" , MethodType_Enum.STDMethod , MethodVisibilityType_Enum.Ignore , "K2BT_ConfirmDialog.OnCancelClicked" , true)]
	[ControlDef("PopOverWebComponent" , ControlType_Enum.STDControl , ControlVisibilityType_Enum.Public , "PopOver_WC" , true)]
	[ControlDef("ModalWindow" , ControlType_Enum.STDControl , ControlVisibilityType_Enum.Public , "K2BT_ModalWindow" , true)]
	[ControlDef("ModalWebComponent" , ControlType_Enum.STDControl , ControlVisibilityType_Enum.Public , "K2BT_ModalWindowComponent" , true)]
	[MethodDef("RefreshPage" , MethodType_Enum.LanviRaMethod , MethodVisibilityType_Enum.Private , "'U_RefreshPage'" , false)]
	[MethodDef("StartPage" , MethodType_Enum.LanviRaMethod , MethodVisibilityType_Enum.Private , "'U_StartPage'" , false)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.General, "FoundColumn", true)]
	[MethodDef("ConfirmDialogOK" , MethodType_Enum.STDMethod , MethodVisibilityType_Enum.Ignore , "K2BT_ConfirmDialog.OnOKClicked" , true)]
	[MethodDef("ConfirmNo", MethodType_Enum.STDMethod, MethodVisibilityType_Enum.Ignore, "'ConfirmNo'", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.General, "AttributeName", true)]
	[MethodDef("UserWizardConfirm" , MethodType_Enum.LanviRaMethod , MethodVisibilityType_Enum.Private , "'U_WizardConfirm'" , true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container" , ControlType_Enum.STDControl , ControlVisibilityType_Enum.Public , "Table_LineSeparator_ContextHelp_Container" , true)]
	[VariableDef("Session")]
	[MethodDef("GlobalWizardConfirm" , MethodType_Enum.STDMethod , MethodVisibilityType_Enum.Ignore , "GlobalEvents.SELDAZO_WizardConfirm" , true)]
	[MethodDef("ConfirmYes", MethodType_Enum.STDMethod, MethodVisibilityType_Enum.Ignore, "'ConfirmYes'", true)]
	[MethodDef("ModalWindowCloseEvent" , MethodType_Enum.STDMethod , MethodVisibilityType_Enum.Public , "K2BT_ModalWindow.OnClose" , true)]
	[MethodDef("ModalCancelledGlobalEvent" , MethodType_Enum.STDMethod , MethodVisibilityType_Enum.Public , "GlobalEvents.K2BT_ModalCancelled" , true)]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.General, "ColumnTitle", true)]
	[MethodDef("TransactionConfirmedGlobalEvent" , MethodType_Enum.STDMethod , MethodVisibilityType_Enum.Public , "GlobalEvents.K2BT_ModalConfirmed" , true)]
	[ControlDef("PopOverSection" , ControlType_Enum.STDControl , ControlVisibilityType_Enum.Public , "PopOver_Section" , true)]
	[ControlDef("PopOverUserControlName" , ControlType_Enum.STDControl , ControlVisibilityType_Enum.Public , "PopOver_UC" , true)]
	[MethodDef("PopOverClearComponent" , MethodType_Enum.STDMethod , MethodVisibilityType_Enum.Public , "PopOver_UC.ClearComponent" , true)]
	[MethodDef("PopOverActivateComponent" , MethodType_Enum.STDMethod , MethodVisibilityType_Enum.Public , "PopOver_UC.ActivateComponent" , true)]
	[VariableDef("PopOverControlsSDT" , VariableVisibilityType_Enum.General , "PopOverControls" , true)]
	[VariableDef("PopOverControlsSDTItem" , VariableVisibilityType_Enum.General , "PopOverControlsItem" , true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
	   // Removes tables that hold no matched content and unwraps tables holding exactly one
	   // matched node, until nothing more changes. Every change takes one table node out of the
	   // document, so the table count strictly falls and the loop ends.
	   [MethodImpl(MethodImplOptions.NoInlining)]
		 private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
				// Starts false so an empty document, or one with nothing to remove, finishes after
				// a single pass.
				bool xmlModified = false;
				// Taken once as an array, so the list behind NonDeletableTables is not re-read
				// during the cleanup. ToArray throws ArgumentNullException if that list is null.
				string[] notDeletableTables = GetNonDeletableTables();
				do
				{
						// Reset for each pass; the loop repeats only if this pass removed or
						// replaced a table.
						xmlModified = false;
						// Picks tables whose direct parent element is not an item, group, grid or
						// layout. Tables sitting directly under those four element types are never
						// touched, but a table nested inside another table is still examined.
						foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
						{
								// A table whose controlName appears in the non-deletable list is
								// kept; the match is the default case-sensitive string comparison.
								if (table.Attributes["controlName"] != null && notDeletableTables.Contains(table.Attributes["controlName"].Value))
								{
									continue;
								}
								// Any class attribute, even an empty one, marks the table as
								// styled and keeps it.
								if (table.Attributes["class"] != null)
								{
									continue;
								}
								// An absent responsiveSizes attribute and the exact text "[]" both
								// count as no sizes. Any other value, for example
								// "[{\"size\":\"6\"}]", keeps the table.
								if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")
								{
									continue;
								}
								// A table that names a container slot is kept whatever its value
								// is.
								if (table.Attributes["containerSlotName"] != null)
								{
									continue;
								}
								// Evaluated relative to the table. The number of nodes matched by
								// NON_TABLE_XPATH_EXPRESSION decides what happens: zero leads to
								// removal, exactly one leads to unwrapping, and two or more leave
								// the table in place.
								XmlNodeList children = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
								if (children.Count == 0 && !notDeletableTables.Any(x => table.Attributes["containerSlotName"] == null))
								{
										// Drops the table together with everything inside it.
										table.ParentNode.RemoveChild(table);
										xmlModified = true;
										// The matched node list no longer reflects the document,
										// so the pass stops here. The next pass queries again, and
										// a parent table that has just lost its only content gets
										// reconsidered.
										break;
								}
								if (children.Count == 1 && !notDeletableTables.Any(x => table.Attributes["containerSlotName"] != null))
								{
										// The single matched node takes the table's place in the
										// parent. ReplaceChild first detaches it from inside the
										// table, and everything else in the table is discarded
										// with the table.
										XmlNode child = children[0];
										table.ParentNode.ReplaceChild(child, table);
										xmlModified = true;
										// Restarts the scan for the same reason as after a
										// removal. For example, a table inside a table, each with
										// one matched child, needs two passes to reduce to the
										// inner child.
										break;
								}
						}
				}
				while (xmlModified);
		}

		// The list of controlName values that CleanupRedundantTables must never remove or unwrap.
		// It is stored by reference in _ndt.
		public List<string> NonDeletableTables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ndt;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_ndt = value;
			}
		}

	   // Copies the list so that the cleanup loop works on a fixed set of names.
	   [MethodImpl(MethodImplOptions.NoInlining)]
		 private string[] GetNonDeletableTables() => NonDeletableTables.ToArray();

       // Makes the abstract form's Title textblock match the node's Title property. An empty or
       // null title removes the textblock; otherwise its caption is overwritten and the node is
       // passed to MarkAbstractNode.
       [MethodImpl(MethodImplOptions.NoInlining)]
       private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
       {
	      // Compiled here only for its expression text, which both the removal and the lookup
	      // below use.
	      System.Xml.XPath.XPathExpression transactionTitleExpression = System.Xml.XPath.XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			 if (string.IsNullOrEmpty(Title))
			 {
				 RemoveAbstractNodes(transactionTitleExpression, xmlDocument);
				 return;
			 }
			 // Only the first matching textblock in document order is updated and marked.
			 XmlNode transactionTitleNode = xmlDocument.SelectSingleNode(transactionTitleExpression.Expression);
			 if (transactionTitleNode != null)
			 {
				 // The textblock must already carry a caption attribute; if it does not, the
				 // indexer returns null and this assignment throws.
				 transactionTitleNode.Attributes["caption"].Value = Title;

                MarkAbstractNode(transactionTitleExpression, transactionTitleNode, xmlDocument);
			 }
			 else
			 {
				 // A non-empty title with no Title textblock in the form is treated as a designer
				 // error rather than silently ignored.
				 throw new WebPanelDesignerException(Properties.Resources.TransactionTitleNotFound);
			 }
       }

	   // When NeedErrorView is true, nothing is changed. When it is false, the SELDAZOErrorViewer
	   // errorviewer is removed from the abstract form through RemoveAbstractNodes.
	   [MethodImpl(MethodImplOptions.NoInlining)]
	   private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
	   {
		 if (!NeedErrorView)
		 {
			 System.Xml.XPath.XPathExpression abstractErrorViewerExpression = System.Xml.XPath.XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
			 // Removal expects the error viewer to be present. If the form has no errorviewer
			 // named SELDAZOErrorViewer, this throws instead of doing nothing.
			 if (xmlDocument.SelectNodes(abstractErrorViewerExpression.Expression).Count == 0)
			 {
				throw new WebPanelDesignerException(Properties.Resources.ErrorViewerNotFoundInAbstract);
			 }
			 // Handed the compiled expression, so removal works on the same errorviewer nodes that
			 // were just counted.
			 RemoveAbstractNodes(abstractErrorViewerExpression, xmlDocument);
		 }
	   }
	}
}
