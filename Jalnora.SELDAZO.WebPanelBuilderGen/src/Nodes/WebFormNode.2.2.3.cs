/*
 * Prunes a web form layout document in place. CleanupDisposableCells passes every cell element and
 * every item directly under a section to RemoveXmlNodesIfEmpty, which decides which of them go.
 * CleanupEmptyRows removes each attached row whose descendants are all layout containers. A row is
 * spared when it holds any table listed by GetNonDeletableTables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Layout;
using Jalnora.Architecture.Common.Namespaces;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Strings;
using Jalnora.Common.Properties;
using Jalnora.Common.Scripting;
using Jalnora.Common.Storage;
using Jalnora.Common.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Genexus.Common.Parts.WorkWithWeb;
using Jalnora.Genexus.Common.Parts.WWP;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Generation;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Processor;
using Jalnora.SELDAZO.Common.Helpers.PXL;
using Jalnora.SELDAZO.Common.Helpers.Strings;
using Jalnora.SELDAZO.Common.Helpers.Transactions;
using Jalnora.SELDAZO.Common.Helpers.Xml;
using Jalnora.SELDAZO.Common.MultipleSelector;
using Jalnora.SELDAZO.GX;
using Jalnora.SELDAZO.GX.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Definition;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Property;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WinForms;
using Jalnora.LanviRa_Framework.Helpers.Progress;
using Jalnora.LanviRa.Common.Helpers.Transactions;
using Jalnora.Packages.Patterns;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Navigation;
using Jalnora.Udm.Framework.Properties;
using Jalnora.Udm.Framework.References.Graph;
using Jalnora.Udm.Generic;
using Jalnora.Udm.Generic.Base;
using LanviRa.Resources;
using LanviRa_Framework.LanviRa.UtilsTM.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			// The // prefix matches cell elements at any depth in the document. Cells are handed
			// over before section items, in that fixed order.
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//section/item"), xmlDocumentWebForm);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanupEmptyRows(XmlDocument xmlDocumentWebForm)
		{
			// Rows are only collected during the loop and are removed afterwards. Deferring
			// removal leaves the document unchanged while the node list returned by SelectNodes is
			// still being enumerated.
			List<XmlNode> deletableRows = new List<XmlNode>();
			var nonDeletableTables = GetNonDeletableTables();
			foreach (XmlNode current in xmlDocumentWebForm.SelectNodes("//row"))
			{
				// A row survives if any descendant is something other than a row, cell, table,
				// section or item, such as a text or attribute element at any depth. A row with no
				// descendants at all gives a count of 0 and moves on to the table check.
				if (current.SelectNodes(".//*[not(self::row or self::cell or self::table or self::section or self::item)]").Count != 0)
				{
					continue;
				}
				List<XmlNode> currentTableNodes = new List<XmlNode>(current.SelectNodes(".//table").OfType<XmlNode>());
				// The row goes when it contains no tables, or when none of its tables, at any
				// depth, is in the protected set. For example, a row whose only content is a
				// protected table is kept, and so is its whole subtree.
				if (currentTableNodes.Count == 0 || currentTableNodes.All(table => !nonDeletableTables.Contains(table)))
				{
					if (current.ParentNode != null)
					{
						deletableRows.Add(current);
					}
				}
			}
			// Rows are removed in document order. A nested row may be removed after its outer row
			// has already been detached. Its ParentNode is still the detached outer row, so the
			// RemoveChild call still succeeds.
			deletableRows.ForEach(delegate(XmlNode deletableRow)
			{
				deletableRow.ParentNode.RemoveChild(deletableRow);
			});
		}
	}
}
