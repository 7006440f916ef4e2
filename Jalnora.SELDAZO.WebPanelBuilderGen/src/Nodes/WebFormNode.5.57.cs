/*
 * Rewrites an XmlDocument that holds a web form layout, as part of the partial WebFormNode class.
 * CleanupRedundantTables repeatedly deletes layout tables that wrap nothing, or replaces a table
 * with its single piece of content, until a full pass changes nothing. Tables named in
 * NonDeletableTables, or that contain a control with one of those names, are left alone. The
 * abstract-form helpers set or remove the Title textblocks, remove the SELDAZOErrorViewer when
 * NeedErrorView is false, and refill ContentTable with markup built from the child nodes.
 * NonDeletableTables must be assigned before cleanup runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Class Attributes declaration
	// Each ControlDef, MethodDef and VariableDef pairs a key with a name string plus type and
	// visibility enum values; several variable names carry an {InternalName} placeholder.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Default, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Default, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Global, MethodVisibilityType_Enum.Global, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Global, MethodVisibilityType_Enum.Global, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Default, MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Global, MethodVisibilityType_Enum.Global, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Default, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Global, MethodVisibilityType_Enum.Global, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Default, MethodVisibilityType_Enum.Protected, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	#endregion Class Attributes declaration
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Each pass scans the candidate tables and makes at most one change. For example, a
		// wrapper table with one cell holding another table is replaced by that cell on one pass;
		// the inner table is then examined on a fresh pass.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			// The list is copied to an array once, so changes to NonDeletableTables during the
			// loop are not seen.
			string[] nonDeletableTables = GetNonDeletableTables();

			bool repeat;
			do
			{
				// This is set only when the tree was changed, so the loop ends after the first
				// pass that removes or replaces nothing.
				repeat = false;

				// Only table elements whose parent is not an item, group, grid or layout element
				// are candidates; tables directly under those four are never touched.
				IEnumerator enumerator = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table").GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						XmlNode table;
						table = (XmlNode)enumerator.Current;

						XmlAttribute controlNameAttribute = table.Attributes["controlName"];
						// A table whose own controlName is in the protected list is kept as is,
						// whatever its content.
						if (controlNameAttribute != null && nonDeletableTables.Contains(controlNameAttribute.Value))
							continue;

						// A class attribute keeps the table even when its value is empty.
						if (table.Attributes["class"] != null)
							continue;

						XmlAttribute responsiveSizesAttribute = table.Attributes["responsiveSizes"];
						// A missing responsiveSizes or the exact text "[]" counts as no sizes; any
						// other value, even an empty array written with spaces, keeps the table.
						if (responsiveSizesAttribute != null && responsiveSizesAttribute.Value != "[]")
							continue;

						// The number of nodes this expression matches below the table chooses the
						// case: zero means removal, one means replacement, and two or more keep
						// the table.
						XmlNodeList tdNodeList = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
						// Removal also requires that no descendant carries a protected
						// controlName, so a table wrapping a protected control survives even when
						// it is otherwise empty.
						if (tdNodeList.Count == 0 &&
							!nonDeletableTables.Any((control) => table.SelectSingleNode(".//*[@controlName=\"" + control + "\"]") != null))
						{
							table.ParentNode.RemoveChild(table);
							repeat = true;
							// The node list was taken before the change, so the pass stops here
							// and a new query runs on the updated tree.
							break;
						}

						if (tdNodeList.Count == 1 &&
							!nonDeletableTables.Any((control) => table.SelectSingleNode(".//*[@controlName=\"" + control + "\"]") != null))
						{
							XmlNode tdNode = tdNodeList.Item(0);
							// ReplaceChild first detaches the matched node from its current place
							// inside the table, then puts it where the table was; everything else
							// in the table is dropped.
							table.ParentNode.ReplaceChild(tdNode, table);
							repeat = true;
							break;
						}
					}
				}
				finally
				{
					// Disposes the enumerator if it supports it, as a foreach statement would.
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			} while (repeat);
		}

		// If this is null, GetNonDeletableTables throws ArgumentNullException from ToArray.
		public List<string> NonDeletableTables { get; set; }

		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		#region Abstract related method

		// Fills in the caption of the Title textblock, or removes every Title textblock when there
		// is no title or panel titles are turned off in the KB settings.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			SELDAZOGeneralSettings settings = (SELDAZOGeneralSettings)SELDAZOGeneralSettings.Get(this.KBModel);
			// The compiled expression is used only for its Expression string.
			XPathExpression expression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			// Both conditions must hold; an empty Title alone is enough to remove the textblocks.
			if (!String.IsNullOrEmpty(Title) && settings.GetPropertyValue<bool>("GeneratePanelTitles"))
			{
				XmlNode xmlNode = xmlDocument.SelectSingleNode(expression.Expression);
				if (xmlNode == null)
					throw new WebPanelDesignerException("");

				// Only the first matching textblock gets the caption; a missing caption attribute
				// would cause a NullReferenceException here.
				xmlNode.Attributes["caption"].Value = Title;
			}
			else
			{
				// The matches are copied to a list before removal, so that detaching nodes does
				// not disturb the iteration.
				foreach (XmlNode titleNode in xmlDocument.SelectNodes(expression.Expression).Cast<XmlNode>().ToList())
					titleNode.ParentNode.RemoveChild(titleNode);
			}
		}

		// When NeedErrorView is true the document is left unchanged. Otherwise at least one
		// SELDAZOErrorViewer must exist, and all of them are removed.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression expression;
			if (!NeedErrorView)
			{
				expression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
				XmlNodeList errorViewerNodes = xmlDocument.SelectNodes(expression.Expression);
				if (errorViewerNodes.Count == 0)
					throw new WebPanelDesignerException("");

				foreach (XmlNode errorViewerNode in errorViewerNodes.Cast<XmlNode>().ToList())
					errorViewerNode.ParentNode.RemoveChild(errorViewerNode);
			}
		}

		// Replaces everything inside the first ContentTable with the abstract-form chunks of the
		// child nodes.
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression expression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode contenTableNode = xmlDocument.SelectSingleNode(expression.Expression);
			if (contenTableNode == null)
				throw new WebPanelDesignerException("");

			StringBuilder sbHTMLChunks = new StringBuilder();
			// Children keep their collection order; children that do not implement
			// IAbstractWebFormGenerator contribute nothing, so with none of them ContentTable ends
			// up empty.
			foreach (BaseDesignerNode childNode in ((BaseCollection<BaseDesignerNode>)Childs))
			{
				if (childNode is IAbstractWebFormGenerator)
				{
					// The empty-string appends add no text, so the result is just the chunks
					// joined in child order.
					sbHTMLChunks.Append("");
					sbHTMLChunks.Append("");
					sbHTMLChunks.Append(((IAbstractWebFormGenerator)childNode).GetChunkAbstractForm(webFormPart));
					sbHTMLChunks.Append("");
					sbHTMLChunks.Append("");
				}
			}

			// Setting InnerXml drops the table's previous children and parses the joined chunks as
			// an XML fragment; markup that is not well formed throws XmlException.
			contenTableNode.InnerXml = sbHTMLChunks.ToString();
		}
		#endregion

	}
}
