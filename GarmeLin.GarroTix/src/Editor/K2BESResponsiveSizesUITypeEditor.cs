/*
 * Property-grid editor for responsive sizes. It opens a modal dialog seeded with the current value
 * and a grid of cell descriptions that mirror the layout of the edited element, then returns the
 * result as a K2BESResponsiveSizes. GetRowCells picks the layout source by element type. Column
 * nodes give one row, component nodes are split into rows by their position property, and any
 * other node is laid out through the tabular form helpers. A cell's text starts with "+" when its
 * item shows a description label not placed on top.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using System;
using System.ComponentModel;
using System.Collections;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using System.Drawing.Design;
using GarmeLin.GarroTix.Helpers;
using GarmeLin.SELDAZO.Common;
using Artech.Common.Properties;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using System.Linq;
using System.Collections.Generic;
using Artech.Common.Collections;


namespace GarmeLin.GarroTix.Editor
{
    public class K2BESResponsiveSizesUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The form receives the current value and the computed rows; a dialog that is not
            // confirmed leaves value as it was passed in.
            using (var responsiveSizesForm = new ResponsiveSizesEditorControl(value as ResponsiveSizes, GetRowCells(context)))
            {
                responsiveSizesForm.StartPosition = FormStartPosition.CenterParent;
                DialogResult result = UIServices.Environment.ShowModalDialog(responsiveSizesForm);

                if (result == DialogResult.OK)
                {
                    value = responsiveSizesForm.Value;
                }
            }

            // The values are always copied into a new K2BESResponsiveSizes, even on cancel, so the
            // property ends up holding that type.
            ResponsiveSizes nativeResponsiveSizes = new K2BESResponsiveSizes();

            nativeResponsiveSizes.Values.Clear();
            nativeResponsiveSizes.Values.AddRange((value as ResponsiveSizes).Values);
            return nativeResponsiveSizes;

        }

        /// <summary>
        /// Element types treated as data items whose description can be shown as a label.
        /// </summary>
        private static readonly string[] variableTypes = {"FilterAttribute", "Attribute", "Variable", "VariableInFormSection" };

        /// <summary>
        /// Containers whose descriptionsLayout setting governs label placement; the nearest one up
        /// the parent chain is used.
        /// </summary>
        private static readonly string[] noSkipContainers = {
            "AttributesInFormSection",
            "Filter",
            "AdvancedFilters",
            "LayoutAttributes"
        };

        /// <summary>
        /// Columns and ColumnsFilters give one row of child names, and Components and
        /// BusinessAnalysisView give rows of component codes. Other types use the tabular layout,
        /// which returns null when there are no cells.
        /// </summary>
        public string[][] GetRowCells(ITypeDescriptorContext context)
        {
            PatternInstanceElement element = (context.Instance as PatternInstanceElementAttributes).Element;
            if (element.Type == "Columns" || element.Type == "ColumnsFilters")
            {
                return GetRowCellsForColumnsNodes(element);
            }
            if (element.Type == "Components" || element.Type == "BusinessAnalysisView")
            {
                return GetRowCellsForComponentsNodes(element);
            }
            else
            {
                return GetRowCellsForAttributesNodes(element);
            }
        }

        private string[][] GetRowCellsForComponentsNodes(PatternInstanceElement element)
        {
            // Children are grouped in order, and a NewRow position starts a new row only if the
            // current row is non-empty. For example, children A, B (NewRow), C, D (NewRow) give
            // rows [A], [B, C], [D].
            List<List<PatternInstanceElement>> cellsPerRow = new List<List<PatternInstanceElement>>();
            List<PatternInstanceElement> currentRow = new List<PatternInstanceElement>();

            foreach (PatternInstanceElement child in element.Children)
            {
                if (ComponentPositionProperty.Instance.GetValue(child.Attributes) == ComponentPosition.NewRow && !currentRow.IsEmpty())
                {
                    cellsPerRow.Add(currentRow);
                    currentRow = new List<PatternInstanceElement>();
                }
                currentRow.Add(child);
            }
            if (!currentRow.IsEmpty())
            {
                cellsPerRow.Add(currentRow);
            }

            string[][] rowsCells;
            int startRow = 0;
            // A titled element inside a Cards component group gets an extra first row holding only
            // "Title", so the component rows start at index 1.
            if (!string.IsNullOrEmpty(element.Attributes.GetPropertyValue<string>("Title")) 
                && element.Parent.Type == "Components" 
                && element.Parent.Attributes.GetPropertyValue<string>("componentDistribution") == "Cards")
            {
                rowsCells = new string[cellsPerRow.Count + 1][];
                rowsCells[0] = new string[] { "Title" };
                startRow = 1;
            }
            else
            {
                rowsCells = new string[cellsPerRow.Count][];
            }

            foreach (List<PatternInstanceElement> rowCells in cellsPerRow)
            {
                rowsCells[startRow] = new string[rowCells.Count];
                int column = 0;
                foreach (PatternInstanceElement cellElement in rowCells)
                {
                    rowsCells[startRow][column] = cellElement.Attributes.GetPropertyValue<string>("code");
                    column++;
                }
                startRow++;
            }

            return rowsCells;
        }

		private static string[][] GetRowCellsForAttributesNodes(PatternInstanceElement element)
		{
			// Filter items are flagged before rows are built from the same table elements.
			IBaseCollection<IK2BInstanceElement> tableElements = TabularAbstractFormHelper.GetTableElements(element);
			UpdateForceDisplayInProperty(element, tableElements);
			List<List<List<IK2BInstanceElement>>> tableRows = TabularWebFormHelper.GetTableRows(tableElements);
			// When no row contains any item, null is returned instead of an empty grid.
			if (tableRows.SelectMany((List<List<IK2BInstanceElement>> r) => r).SelectMany((List<IK2BInstanceElement> c) => c).Any())
			{
				// The label layout comes from the nearest no-skip container. Without one it is
				// null, and no cell gets the "+" mark.
				string descriptionLayout = (string)GetNoSkipContainer(element)?.Attributes["descriptionsLayout"];
				KBModel model = element.Instance.Model;
				string[][] array = new string[tableRows.Count][];
				int num = 0;
				foreach (List<List<IK2BInstanceElement>> item in tableRows)
				{
					array[num] = new string[item.Count];
					int cellIndex = 0;
					foreach (List<IK2BInstanceElement> cell in item)
					{
						// Each cell joins its items' descriptions with " - " and gets a "+" prefix
						// when its first item has a label and the layout is not Top. For example,
						// items A and B under layout Left give "+A - B".
						array[num][cellIndex] = TryGetCellDescription(cell, descriptionLayout, model);
						cellIndex++;
					}
					num++;
				}
				return array;
			}
			return null;
		}

		private static void UpdateForceDisplayInProperty(PatternInstanceElement element, IEnumerable<IK2BInstanceElement> elements)
		{
			// Walks up to the first Filter node, which may be the element itself, and stops there.
			// If that Filter's parent also has an Attributes child, every filter attribute item
			// gets ForceDisplayInPropertyValidity set.
			for (PatternInstanceElement patternInstanceElement = element; patternInstanceElement != null; patternInstanceElement = patternInstanceElement.Parent)
			{
				if (!(patternInstanceElement.Type == "Filter"))
					continue;

				if (patternInstanceElement.Parent.Children.Any((PatternInstanceElement c) => c.Type == "Attributes"))
				{
					foreach (FilterAttributeElement item in elements.OfType<FilterAttributeElement>())
					{
						item.ForceDisplayInPropertyValidity = true;
					}
				}
				break;
			}
		}

		private static string TryGetCellDescription(List<IK2BInstanceElement> cell, string descriptionLayout, KBModel model)
		{
			return (DataCellHasLabel(cell, descriptionLayout) ? "+" : "") + string.Join(" - ", cell.Select((IK2BInstanceElement child) => GetBareDescription(child, model)).ToArray());
		}

		private static string GetBareDescription(IK2BInstanceElement child, KBModel model)
		{
			// Only relative-position items and tabular section components describe themselves.
			// Other items contribute an empty string, which leaves an empty slot between
			// separators.
			if (child is IElementRelativePositionItem)
			{
				return (child as IElementRelativePositionItem).GetResponsiveSizesDescription(model);
			}

			if (child is ITabularSectionComponent)
			{
				return (child as ITabularSectionComponent).GetResponsiveSizesDescription();
			}

			return "";
		}

		private static bool DataCellHasLabel(List<IK2BInstanceElement> cell, string descriptionLayout)
		{
			// An empty cell, or one led by another kind of item, never gets the label mark.
			if (cell.Count < 1)
				return false;

			IK2BInstanceElement first = cell.First();
			if (first is IElementRelativePositionItem)
			{
				IElementRelativePositionItem item = first as IElementRelativePositionItem;
				return descriptionLayout != null && descriptionLayout != "Top" && !string.IsNullOrEmpty(item.GetDescription());
			}
			return false;
		}

		private static string[][] GetRowCellsForColumnsNodes(PatternInstanceElement element)
        {
            // Columns form a single row with one cell per child, in child order.
            string[][] rowsCells = new string[1][];
            List<string> columns = new List<string>();
            foreach (PatternInstanceElement child in element.Children)
            {
                columns.Add(TryGetElementDescription(child));
            }
            rowsCells[0] = columns.ToArray();
            return rowsCells;
        }

        private static bool DataItemHasLabel(PatternInstanceElement child)
        {
            if (!variableTypes.Contains(child.Type))
                return false;

            PatternInstanceElement noSkipParent = GetNoSkipContainer(child);

            // A label counts when the child has a non-empty description and there is no container,
            // no layout, or a layout other than Top.
            return noSkipParent is null || noSkipParent.Attributes["descriptionsLayout"] is null || "Top" != (string)noSkipParent.Attributes["descriptionsLayout"] ?
                !string.IsNullOrEmpty((string)child.Attributes["description"]) :
                false;
        }

        private static string TryGetElementDescription(PatternInstanceElement child)
        {
            // After the label mark, uses the first non-empty of name, description, controlName,
            // ControlName, title and Id, or an empty string if none is set.
            return (DataItemHasLabel(child) ? "+" : "") +
                (!string.IsNullOrEmpty((string)child.Attributes["name"]) ?
                (string)child.Attributes["name"] :
                (!string.IsNullOrEmpty((string)child.Attributes["description"]) ?
                (string)child.Attributes["description"] :
                (!string.IsNullOrEmpty((string)child.Attributes["controlName"]) ?
                (string)child.Attributes["controlName"] :
                (!string.IsNullOrEmpty((string)child.Attributes["ControlName"]) ?
                (string)child.Attributes["ControlName"] :
                (!string.IsNullOrEmpty((string)child.Attributes["title"]) ?
                (string)child.Attributes["title"] :
                (!string.IsNullOrEmpty((string)child.Attributes["Id"]) ?
                (string)child.Attributes["Id"] :
                ""))))));

        }

        /// <summary>
        /// Returns the element itself if it is a no-skip container, otherwise its nearest such
        /// ancestor, or null when there is none.
        /// </summary>
        private static PatternInstanceElement GetNoSkipContainer(PatternInstanceElement element)
        {
            PatternInstanceElement current = element;
            while (current != null && !noSkipContainers.Contains(current.Type))
            {
                current = current.Parent;
            }
            return current;
        }
    }
}
