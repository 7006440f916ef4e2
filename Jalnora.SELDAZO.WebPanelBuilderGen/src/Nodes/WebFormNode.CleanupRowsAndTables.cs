/*
 * Strips layout noise from a web form XML document. CleanupEmptyRows gathers each row that holds
 * nothing but row, cell, table, section or item elements, and whose inner tables, if any, carry no
 * styling, then deletes those rows once the scan ends. CleanupRedundantTables drops or unwraps
 * unstyled tables, and never touches ones whose controlName appears in GetNonDeletableTables. It
 * rescans the whole document after every single change.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{ 
	#region Using Directives

	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Properties;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Structure;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Entities;
	using Artech.Genexus.Common.Objects;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.References;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Microsoft.Win32;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
    using System.Xml.XPath;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.Common.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.Common.Helpers;

    #endregion

    /// <summary>
    /// The root node from which all sources are generated.
    /// </summary>
		public partial class WebFormNode
	{
		#region Public Methods
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// A node counts as non-empty when any descendant is an element other than row, cell,
			// table, section or item, so a row holding only nested layout wrappers is empty.
			Func<XmlNode, bool> IsNotEmpty = xmlNode =>
				xmlNode.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count > 0;

			IEnumerable<XmlNode> rows = xmlDocumentWebForm.SelectNodes("//row").Cast<XmlNode>();

			string[] nonDeletableTables = GetNonDeletableTables();

			// Rows are only collected during the loop and removed afterwards, so the row list is
			// not edited while it is being walked.
			List<XmlNode> deletableRows = new List<XmlNode>();
			
			foreach (XmlNode row in rows)
			{
				IEnumerable<XmlNode> innerTables = row.SelectNodes(".//table").Cast<XmlNode>()
                                                      .ToList();

				// A row with no tables, or whose tables all have empty properties, is collected
				// only if it is empty. A row with any styled table is always kept.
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
					continue;
				}

				// Removal goes through ParentNode, so a row without a parent is never collected.
				if (row.ParentNode == null)
				{
					continue;
				}
				deletableRows.Add(row);
			}

			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		private void CleanupRedundantTables(XmlDocument xmlDocumentWebForm)
		{
			bool hasRemovedHierarchy = false;

			string[] nonDeletableTables = GetNonDeletableTables();

			// Tables sitting directly under item, group, grid or layout are never selected, so
			// they are never removed here.
			IEnumerator tableEnumerator = xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group) and not(self::grid) and not(self::layout)]/table").GetEnumerator();
			while (tableEnumerator.MoveNext())
			{
				XmlNode table = (XmlNode)tableEnumerator.Current;

				XmlNode controlNameNode = table.Attributes.GetNamedItem("controlName");
				if (controlNameNode != null && nonDeletableTables.Contains(controlNameNode.Value))
				{
					continue;
				}

				if (table.Attributes.GetNamedItem("class") != null)
				{
					continue;
				}

				XmlNode responsiveSizes = table.Attributes.GetNamedItem("responsiveSizes");
				// A responsiveSizes value of "[]" is treated the same as no attribute at all.
				if (responsiveSizes != null && responsiveSizes.Value != "[]")
				{
					continue;
				}

				// The match count decides the outcome. Zero matches removes the table, one match
				// replaces the table with that node, and two or more keep it.
				XmlNodeList gridTables = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
				if (gridTables.Count == 0)
				{
					if (nonDeletableTables.Where(name => table.Attributes?.GetNamedItem("controlName")?.Value == name).Any())
					{
						continue;
					}

					table.ParentNode.RemoveChild(table);
					hasRemovedHierarchy = true;
					// The document changed under the enumerator, so the pass stops and the
					// recursive call runs a fresh query.
					break;
				}

				if (gridTables.Count == 1)
				{
					if (nonDeletableTables.Where(name => table.SelectSingleNode(NON_TABLE_XPATH_EXPRESSION)?.Attributes?.GetNamedItem("controlName")?.Value == name).Any())
					{
						continue;
					}

					XmlNode gridTable = gridTables[0];
					table.ParentNode.ReplaceChild(gridTable, table);
					hasRemovedHierarchy = true;
					break;
				}
			}

			// Each pass makes at most one change, so recursion continues until a pass changes
			// nothing. Its depth grows with the number of tables collapsed.
			if (hasRemovedHierarchy)
			{
				CleanupRedundantTables(xmlDocumentWebForm);
			}
		}

		#region NonDeletableTables

		private List<string> _ndt;
#endregion
#endregion
#region Private Methods
		#endregion
	
		// A table has empty properties when, by the rules CleanupRedundantTables keeps tables by,
		// it carries no class attribute and no responsive sizes other than "[]".
		private static bool HasEmptyTableProperties(XmlNode table)
		{
			// A table with no attributes has neither class nor responsive sizes, so it counts as
			// empty.
			if (table.Attributes == null)
			{
				return true;
			}
			if (table.Attributes.GetNamedItem("class") != null)
			{
				return false;
			}
			XmlNode responsiveSizes = table.Attributes.GetNamedItem("responsiveSizes");
			return responsiveSizes == null || responsiveSizes.Value == "[]";
		}
}
}
