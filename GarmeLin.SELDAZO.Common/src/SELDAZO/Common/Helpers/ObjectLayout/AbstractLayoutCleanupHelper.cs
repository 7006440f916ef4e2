/*
 * Prunes web form layout XML by removing empty named cells, empty rows and cells, and tables that
 * hold nothing or wrap a single control. One shared XPath decides what counts as a control: any
 * element below a node that is not a row, cell, table, section or item. The row and cell passes
 * collect their matches and remove them afterwards. The table pass changes one table per scan and
 * rescans until nothing changes. Tables whose controlName is in the caller's protected list are
 * kept, and so are the rows and tables that contain them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns;
using LanviRa.Resources;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.SELDAZO.Common.Helpers.ObjectLayout
{
    public static class AbstractLayoutCleanupHelper
    {
        /// <summary>
        /// Relative XPath matching every descendant element other than row, cell, table, section or
        /// item. For row &gt; cell &gt; table &gt; row &gt; cell it matches nothing, so a Count of
        /// 0 means the subtree holds only layout structure.
        /// </summary>
        private static string NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table or self::section or self::item)]";
        /// <summary>
        /// Removes each selected node that has no child nodes at all. ChildNodes also counts text
        /// and comment nodes, so a node holding only text is kept. Throws
        /// PatternApplicationException, naming the expression, when an empty match has no parent.
        /// </summary>
        public static void RemoveXmlNodeIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
        {
            // The matches are copied into a list first, so removing nodes does not disturb the
            // node list being walked.
            foreach (XmlNode cellControl in (from XmlNode xml in webPanelDocument.SelectNodes(xPathExpression.Expression) select xml).ToList())
            {
                if (cellControl != null)
                {
                    if (cellControl.ChildNodes.Count == 0)
                    {
                        XmlNode xmlNodeParent = cellControl.ParentNode;
                        if (xmlNodeParent == null)
                            throw new PatternApplicationException(string.Format(Messages.LayoutErrorElementNotFoundNoLayoutName, xPathExpression.Expression));
                        xmlNodeParent.RemoveChild(cellControl);
                    }
                }
            }
        }

        public static void CleanupDisposableCells(XmlDocument xmlDocumentWebForm, string[] DisposableCells)
        {
            foreach (var controlName in DisposableCells)
            {
                // Each name goes inside double quotes in a document-wide XPath, so every cell with
                // that cellControlName is checked and only the empty ones are removed.
                RemoveXmlNodeIfEmpty(XPathExpression.Compile(string.Format("//cell[@cellControlName=\"{0}\"]", controlName)), xmlDocumentWebForm);
            }
        }

        /// <summary>
        /// Deletes rows that have no control anywhere beneath them. A row is kept if it holds a
        /// table whose controlName is protected, or if it is the last node of its parent.
        /// </summary>
        public static void CleanupEmptyRows(XmlDocument xmlDocumentWebForm, string[] nonDeletableTables)
        {
            var deletableRows = new List<XmlNode>();
            foreach (XmlNode row in xmlDocumentWebForm.SelectNodes("//row"))
            {
                var container = row.SelectNodes(NON_TABLE_XPATH_EXPRESSION);
                if (container.Count == 0)
                {
                    var internalTables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
                    // True when no nested table has a protected controlName. With no nested
                    // tables, All returns true, so a bare empty row qualifies.
                    var nonDeletableRow = internalTables.All(table => table.Attributes["controlName"] == null || !nonDeletableTables.Contains(table.Attributes["controlName"].Value));
                    // NextSibling counts any node type, not only rows, and a row that is the last
                    // child of its parent is never removed here.
                    if (nonDeletableRow && row.NextSibling != null)
                    {
                        deletableRows.Add(row);
                    }
                }
            }
            // Removal waits until the scan ends, so the node list returned by SelectNodes is not
            // changed while it is being enumerated.
            deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
        }

        /// <summary>
        /// Removes cells that have no child nodes and no cellControlName. Named empty cells are
        /// left to CleanupDisposableCells, which decides by name.
        /// </summary>
        public static void CleanupEmptyCells(XmlDocument xmlDocumentWebForm)
        {
            var deletableCells = new List<XmlNode>();
            foreach (XmlNode cell in xmlDocumentWebForm.SelectNodes("//cell"))
            {
                if (cell.ChildNodes.Count == 0)
                    if (cell.Attributes["cellControlName"] == null)
                    {
                        deletableCells.Add(cell);
                    }
            }
            deletableCells.ForEach(deletableCell => deletableCell.ParentNode.RemoveChild(deletableCell));
        }

        /// <summary>
        /// Runs repeated passes over tables that are not directly under an item or group. Each pass
        /// makes at most one change, and the loop stops after a pass with none. A change can empty
        /// or simplify an enclosing table, which the next pass then handles.
        /// </summary>
        public static void CleanupRedundantTables(XmlDocument xmlDocumentWebForm, string[] nonDeletableTables)
        {
            bool modified;

            do
            {
                modified = false;
                foreach (XmlNode table in xmlDocumentWebForm.SelectNodes("//*[not(self::item) and not(self::group)]/table"))
                {
                    if (table.Attributes["controlName"] != null && nonDeletableTables.Contains(table.Attributes["controlName"].Value))//keep empty section
                        continue;

                    if (table.Attributes["class"] != null)//keep them, even when they are empty
                        continue;

                    // A responsiveSizes value of exactly "[]" is treated as absent, so such a
                    // table can still be removed.
                    if (table.Attributes["responsiveSizes"] != null && table.Attributes["responsiveSizes"].Value != "[]")//keep
                        continue;

                    if (table.Attributes["containerSlotName"] != null) // keep them
                        continue;

                    XmlNodeList container = table.SelectNodes(NON_TABLE_XPATH_EXPRESSION);

                    //1 - table with no controls are removed
                    if (container.Count == 0)
                    {
                        //unless a non-deletable table is inside
                        var keepTable = nonDeletableTables.Any(controlName => table.SelectNodes(string.Format(".//table[@controlName='{0}']", controlName)).Count > 0);

                        // A table without controls is still kept when a protected table sits
                        // anywhere inside it, since removing it would take that table along.
                        if (!keepTable)
                        {
                            table.ParentNode.RemoveChild(table);
                            modified = true;
                            // The scan stops after a change because the document has just changed
                            // under the node list; the do-while then starts a fresh query.
                            break;
                        }
                    }

                    //2 - a table holding a single control (and no classed tables or sections inside) is replaced by that control
                    if (container.Count == 1)
                    {
                        // Rule 2 applies only when no protected table and no table or section with
                        // a class lies inside. Replacing the table drops every structural node
                        // between it and the control, so those nodes would be lost.
                        bool hasNonDeletableTable = nonDeletableTables.Any(controlName => table.SelectNodes(string.Format(".//table[@controlName='{0}']", controlName)).Count > 0);
                        bool hasDeletableControls = table.SelectNodes(".//table[@class] | .//section[@class]").Count > 0;
                        if (!hasNonDeletableTable && !hasDeletableControls)
                        {
                            var innerElement = container[0];
                            // container[0] may be deeply nested. For table > row > cell > button,
                            // the button moves up into the table's place, and the row and cell
                            // disappear with the table.
                            table.ParentNode.ReplaceChild(innerElement, table);
                            modified = true;
                            break;
                        }
                    }
                }
            } while (modified);
        }
    }
}
