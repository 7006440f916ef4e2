/*
 * Modal editor for a responsive-sizes property. It opens a ResponsiveSizesEditorControl seeded
 * with the current value and a grid of cell descriptions, then wraps the outcome in a
 * ValriRexResponsiveSizes. A Columns node yields a single row with one description per child node;
 * other nodes lay out their table elements row by row. A description gets a "+" prefix when its
 * item shows a label, judged by the nearest AttributesInFormSection's descriptionsLayout and by
 * whether the item has a description.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common;
using GarmeLin.ValriRex;
using GarmeLin.ValriRex.Helpers;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.ValriRex.Editor
{
	public class ValriRexResponsiveSizesUITypeEditor : UITypeEditor
	{
		/// <summary>
		/// Only these node types can earn the "+" prefix among Columns children.
		/// </summary>
		private static string[] variableTypes = { "Attribute", "Variable", "VariableInFormSection" };
		private static string[] noSkipContainers = { "AttributesInFormSection" };

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (ResponsiveSizesEditorControl picker = new ResponsiveSizesEditorControl(value as ResponsiveSizes, GetRowCells(context)))
			{
				picker.StartPosition = FormStartPosition.CenterParent;
				// If the dialog is not confirmed, the incoming value is kept and still rewrapped
				// below.
				if (UIServices.Environment.ShowModalDialog(picker) == DialogResult.OK)
				{
					value = picker.Value;
				}
			}
			// The values are copied into a fresh ValriRexResponsiveSizes, so the property always
			// receives this pattern's type even when a plain ResponsiveSizes came in.
			ValriRexResponsiveSizes result = new ValriRexResponsiveSizes();
			result.Values.Clear();
			result.Values.AddRange((value as ResponsiveSizes).Values);
			return result;
		}

		public string[][] GetRowCells(ITypeDescriptorContext context)
		{
			PatternInstanceElement element = (context.Instance as PatternInstanceElementAttributes).Element;
			if (element.Type == "Columns")
				return GetRowCellsForColumnsNodes(element);
			else
				return GetRowCellsForAttributesNodes(element);
		}

		private static string[][] GetRowCellsForAttributesNodes(PatternInstanceElement element)
		{
			var tableElements = TabularAbstractFormHelper.GetTableElements(element);
			var table = TabularWebFormHelper.GetTableRows(tableElements);
			// Flattens rows, cells and cell contents; a table without any element yields null
			// rather than an empty grid.
			if ((from r in table from c in r from child in c select child).Any())
			{
				string labelLayout = (GetNoSkipContainer(element).Attributes as PropertiesObject)["descriptionsLayout"] as string;
				var model = element.Instance.Model;
				// The array is jagged, e.g. rows of 2 and 3 cells give inner arrays of length 2
				// and 3.
				var cellDescriptions = new string[table.Count][];
				int rI = 0;

				foreach (var row in table)
				{
					cellDescriptions[rI] = new string[row.Count];
					int cI = 0;

					foreach (var cell in row)
					{
						cellDescriptions[rI][cI] = TryGetCellDescription(cell, labelLayout, model);

						++cI;
					}
					++rI;
				}
				return cellDescriptions;
			}
			return null;
		}

		private static string TryGetCellDescription(List<IK2BInstanceElement> cell, string descriptionLayout, KBModel model)
		{
			string[] rowDescriptions = cell.Select(child => GetBareDescription(child, model)).ToArray();
			// Joins a cell's item descriptions with " - ", e.g. items A and B, with a labelled
			// first item and a layout other than Top, give "+A - B".
			return $@"{(DataCellHasLabel(cell, descriptionLayout) ? "+" : "")}{string.Join(" - ", rowDescriptions)}";
		}

		private static string GetBareDescription(IK2BInstanceElement child, KBModel model)
		{
			// An item exposing neither interface contributes an empty string, which still takes a
			// slot in the joined text.
			if (child is GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem)
			{
				return (child as GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem).GetResponsiveSizesDescription(model);
			}
			if (child is ITabularSectionComponent)
			{
				return (child as ITabularSectionComponent).GetResponsiveSizesDescription();
			}
			return "";
		}

		private static bool DataCellHasLabel(List<IK2BInstanceElement> cell, string descriptionLayout)
		{
			// Only a cell's first item decides the prefix; an empty cell, or a first item without
			// position data, has no label.
			if (cell.Count >=1){
				var firstObj = cell.First();
				if (firstObj is GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem)
				{
					var elementWithPos = firstObj as GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem;
					return descriptionLayout != null && descriptionLayout != "Top" && !string.IsNullOrEmpty(elementWithPos.GetDescription());
				}
				else return false;
			}
			else return false;
		}

		private static bool DataItemHasLabel(PatternInstanceElement child)
		{
			if (variableTypes.Contains(child.Type))
			{
				PatternInstanceElement cont = GetNoSkipContainer(child);
				// A missing container or layout counts as not Top, so the label is shown whenever
				// the node has a description.
				if (cont == null || cont.Attributes["descriptionsLayout"] == null || "Top" != (string)cont.Attributes["descriptionsLayout"])
				{
					return !string.IsNullOrEmpty((string)child.Attributes["description"]);
				}
			}
			return false;
		}

		private static string TryGetElementDescription(PatternInstanceElement child)
		{
			// Falls back through name, description, controlName, ControlName, Id and the node
			// caption, taking the first non-empty one; e.g. a node with no name but the
			// description "Total" gives "Total".
			return $@"{(DataItemHasLabel(child) ? "+" : "")}{(
				!string.IsNullOrEmpty((string)child.Attributes["name"])
				? (string)child.Attributes["name"]
				: !string.IsNullOrEmpty((string)child.Attributes["description"])
					? (string)child.Attributes["description"]
					:!string.IsNullOrEmpty((string)child.Attributes["controlName"])
						? (string)child.Attributes["controlName"]
						: !string.IsNullOrEmpty((string)child.Attributes["ControlName"])
							? (string)child.Attributes["ControlName"]
							: !string.IsNullOrEmpty((string)child.Attributes["Id"])
								? (string)child.Attributes["Id"]
								: !string.IsNullOrEmpty(child.Caption)
									? child.Caption
									: ""
			)}";
		}

		private static string[][] GetRowCellsForColumnsNodes(PatternInstanceElement element)
		{
			var group = new string[1][];

			var cells = new List<string>();
			foreach (PatternInstanceElement child in element.Children)
			{
				cells.Add(TryGetElementDescription(child));
			}
			group[0] = cells.ToArray();
			return group;
		}

		private static PatternInstanceElement GetNoSkipContainer(PatternInstanceElement element)
		{
			PatternInstanceElement container = element;
			// Walks up the parents to the first AttributesInFormSection node, returning null if
			// the walk passes the root.
			while (container != null && !noSkipContainers.Contains(container.Type))
			{
				container = container.Parent;
			}
			return container;
		}
	}
}
