/*
 * Post-processes an XML web form layout by deleting rows that hold only layout structure,
 * collapsing wrapper tables, setting or removing the title textblock, and removing the error
 * viewer when it is not needed. Both cleanup passes read NonDeletableTables, so that list must be
 * set before they run. Any table whose controlName is in it, or that contains such a control, is
 * kept. CleanupRedundantTables changes at most one table per scan and then rescans the whole
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The partial class carries definition attributes listing variables, methods and controls by
	// key, visibility and generated name. Some names embed an {InternalName} placeholder. The
	// class implements several generator and designer interfaces.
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
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Default, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Default, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Default, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[MethodDef("Start", MethodType_Enum.Default, MethodVisibilityType_Enum.Protected, "Start", false)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Default, MethodVisibilityType_Enum.Default, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Deletes every row whose subtree holds nothing but row, cell and table elements, unless
		// one of its tables has a protected controlName.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Rows are collected first and removed after the loop, so the node list being iterated
			// is not changed mid-walk.
			List<XmlNode> list = new List<XmlNode>();
			string[] nonDeletableTables = GetNonDeletableTables();
			
			// The //row selection includes nested rows, so an empty outer row and its empty inner
			// rows can all be collected; removing an inner row from an already detached outer row
			// still works, since its parent link remains.
			foreach (XmlNode item in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// Any other descendant counts as content and keeps the row. For example,
				// row/cell/table/row/cell/textblock yields one match, so the row stays.
				if (item.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}
				
				// An absent controlName gives null through the ?. operator, and Contains(null) is
				// false, so unnamed tables never block deletion.
				List<XmlNode> source = new List<XmlNode>(item.SelectNodes(".//table").OfType<XmlNode>());
				// A row goes when it has no tables, or none of its tables is protected. A row
				// without a parent cannot be detached and is skipped.
				if ((source.Count == 0
				|| source.All((XmlNode c) => !nonDeletableTables.Contains(c.Attributes["controlName"]?.Value)))
				&& item.ParentNode != null)
				{
					list.Add(item);
				}
			}
			
			list.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}
		
		// Holds the controlName values of tables the cleanup passes must keep.
		public List<string> NonDeletableTables { get; set; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			// Takes an array snapshot for the lambdas below; a null list makes this call throw.
			return this.NonDeletableTables.ToArray();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool flag = false;
			string[] nonDeletableTables = GetNonDeletableTables();
			// Matches tables whose parent is not an item, group, grid or layout element; tables
			// under those parents are never touched here.
			string xpathExpression = "//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table";
			foreach (XmlNode item in xmlDocumentWebForm.SelectNodes(xpathExpression))
			{
				// Only unprotected tables with no class attribute and with responsiveSizes absent
				// or equal to "[]" are candidates, since those attributes would be lost by
				// collapsing.
				if ((item.Attributes["controlName"] == null || !nonDeletableTables.Contains(item.Attributes["controlName"].Value))
				&& item.Attributes["class"] == null
				&& (item.Attributes["responsiveSizes"] == null || item.Attributes["responsiveSizes"].Value == "[]"))
				{
					XmlNodeList xmlNodeList = item.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					
					// Zero matches and no protected control anywhere inside means the table is
					// removed outright.
					if (xmlNodeList.Count == 0 && !nonDeletableTables.Any(name => ContainsControl(item, name)))
					{
						item.ParentNode.RemoveChild(item);
						flag = true;
						// The loop stops after one change because the selected node list no longer
						// reflects the document; the flag triggers a fresh scan.
						break;
					}
					
					// With exactly one match, the table is replaced by that single node, moving it
					// up one level.
					if (xmlNodeList.Count == 1 && !nonDeletableTables.Any(name => ContainsControl(item, name)))
					{
						XmlNode xmlNode = xmlNodeList[0];
						item.ParentNode.ReplaceChild(xmlNode, item);
						flag = true;
						break;
					}
				}
			}
			
			if (flag)
			{
				// Recursion repeats until a full scan makes no change. Each pass alters one table,
				// so depth grows with the number of tables removed or collapsed.
				CleanupRedundantTables(xmlDocumentWebForm);
			}
		}
		
		// Searches only descendants, not the node itself, for an element whose controlName equals
		// the given name exactly.
		private static bool ContainsControl(XmlNode node, string controlName)
		{
			return node.SelectNodes(".//*[@controlName]").OfType<XmlNode>().Any(n => n.Attributes["controlName"].Value == controlName);
		}
		
		// Fills the single Title textblock with the node's Title, or removes every Title textblock
		// when no title is wanted.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			K2BGeneralSettings settings = this.Model.GetModelSettings<K2BGeneralSettings>();
			XPathExpression xpathExpression = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			
			// An empty Title, or the GeneratePanelTitles model setting being false, removes all
			// matching textblocks and ends here.
			if (string.IsNullOrEmpty(this.Title) || !settings.GetPropertyValue<bool>("GeneratePanelTitles"))
			{
				RemoveNodes(xpathExpression, xmlDocument);
				return;
			}
			
			XmlNode titleNode = xmlDocument.SelectSingleNode(xpathExpression.Expression);
			if (titleNode == null)
			{
				// A non-empty title with generation enabled requires the layout to contain a Title
				// textblock; otherwise an error naming the model and this node is thrown.
				throw new WebPanelDesignerException(PredefinedRulesNames.GetTitleError((string)this.Model.Title, this.Model.Key.ToString(), this.Key.ToString(), base.Name));
			}
			
			// The caption attribute must already exist on the textblock; its value is overwritten
			// with Title.
			titleNode.Attributes["caption"].Value = this.Title;
			RemoveOtherNodes(xpathExpression, titleNode, xmlDocument);
		}
		
		// Acts only when NeedErrorView is false. It removes the K2BErrorViewer element, and throws
		// if the layout has none to remove.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			if (!this.NeedErrorView)
			{
				XPathExpression xpathExpression = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");
				if (xmlDocument.SelectNodes(xpathExpression.Expression).Count != 0)
				{
					RemoveNodes(xpathExpression, xmlDocument);
				}
				else
				{
					throw new WebPanelDesignerException(PredefinedRulesNames.GetErrorViewerError((string)this.Model.Title, this.Model.Key.ToString(), this.Key.ToString()));
				}
			}
		}
	}
}
