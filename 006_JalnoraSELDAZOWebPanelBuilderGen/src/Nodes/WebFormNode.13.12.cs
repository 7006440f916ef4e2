namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{ 
	#region Using Directives

	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Diagnostics;
	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.UI.Framework.Studio;
	using Artech.Common.Properties;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Design;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.Types;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Entities;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Objects.Panels;
	using Artech.Genexus.Common.Objects.Properties;
	using Artech.Genexus.Common.Objects.Properties.Variables;
	using Artech.Genexus.Common.Output;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.Commands;
	using Artech.Udm.Framework.References;
	using Artech.Common.Framework.Transaction;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Collections;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Collections.Cache.Extensions;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanel;
	using Microsoft.Win32;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
    using System.Xml.XPath;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanel.Collections;
    using Jalnora.SELDAZO.Common.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.Graphics;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.Common.Tools.Utils;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.External;
    using Jalnora.SELDAZO.Common.Tools.Preview;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.Common.Helpers;

    #endregion

    /// <summary>
    /// The root node from which all sources are generated.
    /// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "I_ButtonConfirmYes")]
		
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "I_ButtonConfirmNo")]
		
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), 
		PropertyName = "LineSeparatorUserControl")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), 
		PropertyName = "ContextHelpUserControl")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "Section_CondConf_Dialog")]
		
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "Table_LineSeparator_ContextHelp_Container")]
		
        [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "PopOver_Section")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "Section_CondConf_Dialog_Inner")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "Confirm_Hidden_ActionsTable")]
		
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "TableConditionalConfirm")]
		
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, PropertyName = "'U_RefreshPage'", isOverride = false)]
		
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected, PropertyName = "'ConfirmNo'")]
		
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, PropertyName = "'U_OpenPage'", isOverride = false)]
		
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User, PropertyName = "'U_StartPage'", isOverride = false)]
		
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected, PropertyName = "'ConfirmYes'")]
		
        [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ControlMethod, PropertyName = "PopOver_UC.ActivateComponent")]
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ControlMethod, PropertyName = "PopOver_UC.ClearComponent")]
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected,
		PropertyName = "GlobalEvents.SELDAZO_WizardConfirm")]
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.User,
		PropertyName = "'U_WizardConfirm'", isOverride = true)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "PopOver_UC")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
		
		[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", default(Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum), PropertyName = "PopOver_WC")]
		
        [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "Message", Common = false)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "TrnContext", Common = false)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "Window", Common = false)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, PropertyName = "MultiRowCurrentIndex")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, PropertyName = "InCollection")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "TrnContextAtt", Common = false)]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "ServerDateVariable")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "ServerNowVariable")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "GridStateFilterValue")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "GridStateKey")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, PropertyName = "GridState")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, PropertyName = "ActivityListItem")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, PropertyName = "ActivityList")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "ConfirmationRequired")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "ConfirmMessage")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, PropertyName = "ConfirmationSubId")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "LineSeparatorControlsListItem")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "HttpRequest", Common = false)]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, PropertyName = "LineSeparatorControlsList")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, PropertyName = "ControlsList")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "ControlsListItem")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "WizardData")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "ColumnTitle")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "GridColumnSelectedByDefault")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "AttributeName")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "GridColumns")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "CurrentColumn")]
			[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "GridColumn")]
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ControlMethod, PropertyName = "Start", isOverride = false)]
		[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Protected, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ControlMethod, PropertyName = "Refresh", isOverride = false)]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "MultipleFilterItem_{InternalName}")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "SELDAZOFilterValuesSDT_{InternalName}")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "SELDAZOFilterValuesSDTItem_{InternalName}")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "FoundColumn")]

		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "WizardStepCompleted")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "SavedGridView")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "WizardItemIndex")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "WizardMainSDT")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "WizardItemInCollection")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "PopOverControls")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "PopOverControlsItem")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, PropertyName = "PopOverSelectedUrl")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
		[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
		public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Public Methods
		// Removes rows that carry no real content. Nested rows matched by //row are checked on
		// their own, so an empty inner row can be removed while its outer row stays.
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// A node counts as non-empty when any descendant is something other than a layout
			// container (row, cell, table, section or item). A row holding only nested empty
			// containers is empty.
			Func<XmlNode, bool> IsNotEmpty = xmlNode =>
				xmlNode.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count > 0;

			IEnumerable<XmlNode> rows = xmlDocumentWebForm.SelectNodes("//row").Cast<XmlNode>();

			// This list is not used in this method. Rows are kept or dropped only by their content
			// and by the properties of their inner tables.
			string[] nonDeletableTables = GetNonDeletableTables();

			List<XmlNode> deletableRows = new List<XmlNode>();
			
			foreach (XmlNode row in rows)
			{
				IEnumerable<XmlNode> innerTables = row.SelectNodes(".//table").Cast<XmlNode>()
                                                      .ToList();

				// A row with no inner table is removed only when it holds no real content.
				if (innerTables.Count() == 0)
				{
					if (IsNotEmpty(row))
					{
						continue;
					}
				}
				else if (innerTables.All(innerTable => HasEmptyTableProperties(innerTable)))
				{
					if (IsNotEmpty(row))
					{
						continue;
					}
				}
				else
				{
					// A row containing any table with non-empty properties is always kept, even
					// when it has no content.
					continue;
				}

				// A row with no parent cannot be detached, so it is skipped. This also keeps the
				// later RemoveChild call from failing on a null parent.
				if (row.ParentNode == null)
				{
					continue;
				}
				deletableRows.Add(row);
			}

			// Rows are removed only after the scan finishes. The row list is built lazily from a
			// node list, and removing rows during the loop would change what it holds.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Removes wrapper tables that hold nothing and collapses wrappers around a single node,
		// until a full pass finds nothing to change. Protected control names, styled tables and
		// tables with responsive sizes are skipped.
		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool hasRemovedHierarchy = false;

			string[] nonDeletableTables = GetNonDeletableTables();

			// Only tables whose parent is not an item, group, grid or layout are considered, so
			// tables that sit directly inside those elements are never removed or collapsed.
			IEnumerator tableEnumerator = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table").GetEnumerator();
			while (tableEnumerator.MoveNext())
			{
				XmlNode table = (XmlNode)tableEnumerator.Current;

				XmlNode controlNameNode = table.Attributes.GetNamedItem("controlName");
				if (controlNameNode != null && nonDeletableTables.Contains(controlNameNode.Value))
				{
					continue;
				}

				// A table with any class attribute, even an empty one, is kept, because collapsing
				// it would lose its styling.
				if (table.Attributes.GetNamedItem("class") != null)
				{
					continue;
				}

				XmlNode responsiveSizes = table.Attributes.GetNamedItem("responsiveSizes");
				// An empty responsive sizes list written as "[]" counts the same as a missing
				// attribute. Any other value keeps the table.
				if (responsiveSizes != null && responsiveSizes.Value != "[]")
				{
					continue;
				}

				// How many matches NON_TABLE_XPATH_EXPRESSION finds decides the action: zero
				// removes the table, one collapses the table onto that node, and two or more leave
				// it as it is.
				XmlNodeList gridTables = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
				if (gridTables.Count == 0)
				{
					// The controlName was already checked above, so this test repeats it and never
					// changes the result.
					if (nonDeletableTables.Where(name => table.Attributes?.GetNamedItem("controlName")?.Value == name).Any())
					{
						continue;
					}

					table.ParentNode.RemoveChild(table);
					hasRemovedHierarchy = true;
					// The loop stops after one removal because the node list came from SelectNodes
					// before the change and may still hold nodes that were just detached or moved.
					break;
				}

				if (gridTables.Count == 1)
				{
					// Only this check reads the single remaining child's controlName, so a wrapper
					// holding exactly one protected non-table element is kept even when the
					// wrapper itself has no controlName.
					if (nonDeletableTables.Where(name => table.SelectSingleNode(NON_TABLE_XPATH_EXPRESSION)?.Attributes?.GetNamedItem("controlName")?.Value == name).Any())
					{
						continue;
					}

					XmlNode gridTable = (XmlNode)gridTables[0];
					// The lone child replaces its wrapper in the same position, so the wrapper's
					// attributes are dropped and the child moves up one level.
					table.ParentNode.ReplaceChild(gridTable, table);
					hasRemovedHierarchy = true;
					break;
				}
			}

			if (hasRemovedHierarchy)
			{
				// The document is queried again from scratch after each change, so collapsing one
				// wrapper can expose a parent that now qualifies. It ends when a pass makes no
				// change, and each removal shortens the tree.
				CleanupRedundantTables(xmlDocumentWebForm);
			}
		}

		#region NonDeletableTables

		private List<string> _ndt;

		/// <summary>
		///	Tables that can not be deleted.
		/// </summary>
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

		/// <summary>
		/// Return the tables that can not be deleted.
		/// </summary>
		/// <returns>Table names</returns>
		private string[] GetNonDeletableTables()
		{
			// Throws when NonDeletableTables is null. Both cleanup methods call this, so the list
			// must be set before the layout document is processed.
			return NonDeletableTables.ToArray();
		}
		#endregion
		#endregion

		#region Private Methods

		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Without a title nothing is written, and a missing Title text block is not treated as
			// an error.
			if (!IsNullOrEmptyString(Title))
			{
				XPathExpression pathTitle = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
				XmlNode titleNode = xmlDocument.SelectSingleNode(pathTitle.Expression);
				if (titleNode != null)
				{
					// The text block must already carry a caption attribute. GetNamedItem returns
					// null when it is missing, and setting Value would then throw.
					titleNode.Attributes.GetNamedItem("caption").Value = this.Title;
				}
				else
				{
					// A title set on a form with no text block named Title stops generation with
					// this exception instead of dropping the title without notice.
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Helper.GetResourceString("WebPanelMessage!_MissingAttributeType"));
				}
			}
		}
		#endregion
	}
}
