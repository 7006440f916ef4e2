/*
 * Prunes a web form XML document and sets or drops its title element. CleanupEmptyRows and
 * CleanupRedundantTables both read the same table-name list, NonDeletableTables, through
 * GetNonDeletableTables. Any table whose controlName is in that list, and any structure that holds
 * such a table, survives both passes. Rows are removed only when they contain nothing but layout
 * elements. Tables whose parent is not an item, group, grid or layout element are removed or
 * replaced by their single matched child. UpdateTitleAbstractForm either writes Title into the
 * textblock whose controlName is Title or removes that textblock.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.Architecture.Common.Helpers;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.CommonHelpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using System.Xml.XPath;
	using LanviRa.Resources;
	using LanviRa.Utils;
	using LanviRa.Utils.Extensions;
	using LanviRa.Utils.Xml;
	

	
	// Each definition below pairs a key with a separate quoted name, and the two do not always
	// match. For example, ContextualHelpControlsList pairs with ControlsList and SelectedByDefault
	// with GridColumnSelectedByDefault. Renaming a key therefore leaves the quoted name unchanged,
	// and the reverse also holds.
	[MethodDefAttribute("StartPage",MethodType_Enum.RootOnly,MethodVisibilityType_Enum.RootOnly,"'U_StartPage'",false)]
	[MethodDefAttribute("RefreshPage",MethodType_Enum.RootOnly,MethodVisibilityType_Enum.RootOnly,"'U_RefreshPage'",false)]
	[MethodDefAttribute("OpenPage",MethodType_Enum.RootOnly,MethodVisibilityType_Enum.RootOnly,"'U_OpenPage'",false)]
	[MethodDefAttribute("ConfirmNo",MethodType_Enum.RootAndUserControls,MethodVisibilityType_Enum.CollectionAndGrid,"'ConfirmNo'",true)]
	[MethodDefAttribute("ConfirmYes",MethodType_Enum.RootAndUserControls,MethodVisibilityType_Enum.CollectionAndGrid,"'ConfirmYes'",true)]
	[MethodDefAttribute("UserWizardConfirm",MethodType_Enum.RootOnly,MethodVisibilityType_Enum.RootOnly,"'U_WizardConfirm'",true)]
	[MethodDefAttribute("GlobalWizardConfirm",MethodType_Enum.RootAndUserControls,MethodVisibilityType_Enum.CollectionAndGrid,"GlobalEvents.SELDAZO_WizardConfirm",true)]
	[MethodDefAttribute("PopOverActivateComponent",MethodType_Enum.RootAndUserControls,MethodVisibilityType_Enum.RootAndUserControls,"PopOver_UC.ActivateComponent",true)]
	[MethodDefAttribute("PopOverClearComponent",MethodType_Enum.RootAndUserControls,MethodVisibilityType_Enum.RootAndUserControls,"PopOver_UC.ClearComponent",true)]
	[MethodDefAttribute("Start",MethodType_Enum.RootAndUserControls,MethodVisibilityType_Enum.RootAndUserControls,"Start",false)]
	[MethodDefAttribute("Refresh",MethodType_Enum.RootAndUserControls,MethodVisibilityType_Enum.RootAndUserControls,"Refresh",false)]
	
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "ContextHelpUserControl", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "PopOver_UC", true)]
	
	[ControlDefAttribute("PopOverSection", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "PopOver_Section", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "PopOver_WC", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "Table_LineSeparator_ContextHelp_Container", true)]
	
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.BaseControl, ControlVisibilityType_Enum.CollectionAndGridInWebComponents, "TableConditionalConfirm", true)]

	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.CollectionAndGrid, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.CollectionAndGrid, "ActivityListItem", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.RootAndUserControls, "CurrentColumn", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.RootAndUserControls, "FoundColumn", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.RootAndUserControls, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.CollectionAndGrid, "ConfirmationSubId", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.RootAndUserControls, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.CollectionAndGrid, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.RootAndUserControls, "ControlsListItem", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.RootAndUserControls, "GridColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.RootAndUserControls, "GridColumns", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.CollectionAndGrid, "GridState", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.RootAndUserControls, "GridStateFilterValue", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.RootAndUserControls, "GridStateKey", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.CollectionAndGrid, "InCollection", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.CollectionAndGrid, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.RootAndUserControls, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.RootAndUserControls, "Message", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.CollectionAndGrid, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.RootAndUserControls, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.RootAndUserControls, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.RootAndUserControls, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.RootAndUserControls, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.RootAndUserControls, "PopOverControlsItem", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.RootAndUserControls, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.RootAndUserControls, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.RootAndUserControls, "AttributeName", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.RootAndUserControls, "ColumnTitle", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.RootAndUserControls, "ServerDateVariable", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.RootAndUserControls, "ServerNowVariable", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.RootAndUserControls, "WizardStepCompleted", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.RootAndUserControls, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.RootAndUserControls, "TrnContextAtt", false)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.RootAndUserControls, "WizardData", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.RootAndUserControls, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.RootAndUserControls, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.RootAndUserControls, "WizardMainSDT", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.RootAndUserControls, "HttpRequest", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.RootAndUserControls, "Window", false)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ActivityLogProperties")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public  partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Removes every row element whose subtree holds only layout elements and no nested table
		// named in NonDeletableTables. Candidate rows are gathered in a list and removed only
		// after the scan ends, so the loop does not change the document it is walking. A nested
		// empty row is removed through its own parent even when that parent row has already been
		// detached.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			string[] nonDeletableTables=GetNonDeletableTables();
			List<XmlNode> deletableEmptyRows=new List<XmlNode>();
			foreach(XmlNode row in xmlDocumentWebForm.SelectNodes(@"//row"))
			{
				// The nested tables are gathered before the layout-only check because the
				// deletability test further down needs them.
				List<XmlNode> rowNestedTables=new List<XmlNode>(row.SelectNodes(@".//table").OfType<XmlNode>());
				// Any descendant that is not a row, cell, table, section or item keeps the row.
				// For example, a row holding cell > textblock is kept.
				if(row.SelectNodes(@".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count!=0)
					continue;
				// A row whose only content is cell > table with controlName X is removed when X is
				// absent from NonDeletableTables and kept when X is present. A nested table with
				// no controlName never protects the row.
				if(rowNestedTables==null||rowNestedTables.Count()==0||rowNestedTables.All((table)=>table.Attributes["controlName"]==null||!nonDeletableTables.Contains(table.Attributes["controlName"].Value)))
				{
					// A row with no parent cannot be removed through its parent, so it is not
					// collected.
					if(row.ParentNode!=null)
						deletableEmptyRows.Add(row);
				}
			}
			deletableEmptyRows.ForEach((deletableRow)=>deletableRow.ParentNode.RemoveChild(deletableRow));
		}
		
		// Flattens wrapper tables until a full scan changes nothing. Each change removes the table
		// element itself from the document, so the node count falls on every pass and the do-while
		// loop ends. The scan restarts after every single change because the selected node list
		// was built before that change was made.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			string[] nonDeletableTables=GetNonDeletableTables();
			bool found=false;
			do
			{
				found=false;
				// Only tables whose direct parent is not an item, group, grid or layout element
				// are candidates, so tables that sit directly in those containers are never
				// flattened here.
				foreach(XmlNode table in xmlDocumentWebForm.SelectNodes(@"//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table"))
				{
					// A table is kept as it is when its own controlName is protected, when it has
					// any class attribute, or when it has a responsiveSizes attribute that is not
					// the literal "[]". A missing responsiveSizes attribute counts the same as
					// "[]".
					XmlAttribute controlName=table.Attributes["controlName"];
					if(controlName!=null&&nonDeletableTables.Contains(controlName.Value))
						continue;
					if(table.Attributes["class"]!=null)
						continue;
					XmlAttribute responsiveSizes=table.Attributes["responsiveSizes"];
					if(responsiveSizes!=null&&responsiveSizes.Value!="[]")
						continue;
					// The matches of NON_TABLE_XPATH_EXPRESSION, evaluated relative to the table,
					// decide what happens. With no match the table is removed, with exactly one
					// match the table is replaced by that node, and with two or more matches the
					// table stays.
					XmlNodeList responsiveSizesArray=table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
					if(responsiveSizesArray.Count==0)
					{
						// Even an empty-looking table is kept when any table nested inside it
						// carries a protected controlName, because removing the wrapper would take
						// the protected table with it.
						if(nonDeletableTables.Any((deleteList)=>table.SelectNodes(@".//table").OfType<XmlNode>().Any((nestedTable)=>nestedTable.Attributes["controlName"]!=null&&nestedTable.Attributes["controlName"].Value==deleteList)))
							continue;
						table.ParentNode.RemoveChild(table);
						found=true;
						// The break leaves the stale node list and triggers a fresh scan through
						// the found flag.
						break;
					}
					if(responsiveSizesArray.Count!=1)
						continue;
					// The replacement path applies the same protection check, so a single matched
					// node is not hoisted out of a wrapper that contains a protected table.
					if(nonDeletableTables.Any((deleteList)=>table.SelectNodes(@".//table").OfType<XmlNode>().Any((nestedTable)=>nestedTable.Attributes["controlName"]!=null&&nestedTable.Attributes["controlName"].Value==deleteList)))
						continue;
					// The table's position in its parent is taken by the matched node itself. Any
					// other content of the table is dropped with it.
					table.ParentNode.ReplaceChild(responsiveSizesArray[0],table);
					found=true;
					break;
				}
			}
			while(found);
		}
		
		// Holds the controlName values that both cleanup passes must preserve. The value is read
		// only through GetNonDeletableTables.
		public List<string> NonDeletableTables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _ndt; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _ndt = value; }
		}
		
		// Each cleanup method calls this once at its start and reuses the resulting array for
		// every Contains and Any check in its loops.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string[] GetNonDeletableTables()
		{
			return NonDeletableTables.NullSafeToArray<string>();
		}
		
		// The Title textblock survives only when Title is non-empty and the node is abstract or
		// multi-transaction. In every other case it is removed and the method returns without
		// further checks.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpression=@"//textblock[@controlName=""Title""]".CompileXPath();
			if(string.IsNullOrEmpty(Title)||!this.IsAbstractOrMultiTrn())
			{
				xpathExpression.RemoveNode(xmlDocument);
				return;
			}
			XmlNode titleNode=xmlDocument.SelectSingleNode(xpathExpression.Expression);
			// Once the keep conditions hold, the textblock is required, so its absence is reported
			// as a designer exception that quotes the XPath expression.
			if(titleNode==null)
				throw new WebPanelDesignerException("There is not XmlNode with the following XPath expression: "+xpathExpression);
			// The caption attribute of the found textblock receives Title before the node is
			// passed back to ReplaceNode with the same expression.
			titleNode.Attributes["caption"].Value=this.Title;
			xpathExpression.ReplaceNode(titleNode,xmlDocument);
		}
	}
}
