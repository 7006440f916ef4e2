/*
 * Arranges form items into a grid of rows, cells and controls, and writes them out as responsive
 * web-form markup. GetTableRows is the core: it walks the items once and uses each item's relative
 * position (Above, Right) and type to decide where rows and cells break. The rendering path starts
 * at GenerateResponsiveAttributesInFormSection, which goes to AppendAttributesSectionRow, then
 * AppendAttributesSectionCell, then AppendAttributesSectionNoSkipCell. The last of these picks a
 * container layout from GetCellType and emits each control through AppendAllAttributeControl and
 * AppendAttribute. Default column widths and per-item label widths are built as JSON strings and
 * turned into responsive-size objects by a converter. No state is shared between calls except the
 * read-only width table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.CommonElements;
using LanviRa.Utils.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;

namespace GarmeLin.SELDAZO.Common.Helpers.Form
{
	public static class TabularWebFormHelper
	{
		/// <summary>
		/// Lookup from a cell's share of a 12-column grid (index 0 to 12) to the width written into
		/// the JSON. For example, a cell spanning 4 of 12 columns gets width 33. Every index the
		/// width builders compute stays within 0 to 12.
		/// </summary>
		private static readonly int[] columnPercentualSize = new int[] { 0, 8, 17, 25, 33, 42, 50, 58, 67, 75, 83, 92, 100 };

		#region Public Methods

		/// <summary>
		/// Returns an empty string when no components remain after grouping. A single component is
		/// rendered bare. With several, each one is wrapped in a section whose class is taken from
		/// the helper of the first input element.
		/// </summary>
		public static string PutSection(IBaseCollection<IK2BInstanceElement> htmlComponents, ItemInForm itemInForm)
		{
			IList<ITabularSectionComponent> components = GetTabularSectionComponents(htmlComponents);

			if (components.Count == 0)
				return string.Empty;

			StringBuilder sb = new StringBuilder();

			if (components.Count == 1) 
			{
				sb.Append(components[0].ToHtml(itemInForm));
			}
			else 
			{
				// The section class comes from the first raw element, not the first grouped
				// component, so the first element decides the wrapper for every section.
				IGetItemHelper helper = ((IList<IK2BInstanceElement>)htmlComponents)[0].GetInstance<IGetItemHelper>();
				string tabularSection = helper.GetItemHelper(((IList<IK2BInstanceElement>)htmlComponents)[0]).StandardSectionTabularSectionComponent(((IList<IK2BInstanceElement>)htmlComponents)[0]);

				foreach (ITabularSectionComponent tsc in components)
				{
					sb.Append(WebFormHelper.BeginSection(tabularSection));
					sb.Append(tsc.ToHtml(itemInForm));
					sb.Append(WebFormHelper.EndSection());
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Merges each run of consecutive relative-position items into one attributes component and
		/// passes every other item through as its own component. For example, [A, B, S, C] with S a
		/// section component becomes [attrs(A,B), S, attrs(C)].
		/// </summary>
		private static IList<ITabularSectionComponent> GetTabularSectionComponents(IBaseCollection<IK2BInstanceElement> htmlComponents)
		{
			IList<ITabularSectionComponent> result = new List<ITabularSectionComponent>();
			bool grouped = true;
			IBaseCollection<IElementRelativePositionItem> attributes = null;
			foreach (IK2BInstanceElement item in htmlComponents)
			{
				if (item is IElementRelativePositionItem)
				{
					// `grouped` is true at the start and after any non-attribute item. It marks
					// that the next attribute item must open a new group.
					if (grouped)
					{
						// The collection is created and handed to the new component on the first
						// item of a run. The rest of the run is then added to that same
						// collection.
						attributes = new BaseCollection<IElementRelativePositionItem>();
						result.Add(new TabularAttributesSectionComponent(attributes));
						grouped = false;
					}

					attributes.Add(item as IElementRelativePositionItem);
				}
				else
				{
					grouped = true;
					result.Add(item as ITabularSectionComponent);
				}
			}

			return result;
		}
		#endregion

		#region K2B Item Methods
		/// <summary>
		/// This method and the next three gate their value on visibility. An invisible item reports
		/// no help, no side texts and not required, so it never triggers a side-text region or a
		/// separate description.
		/// </summary>
		public static string ItemContextualHelpValue(IElementRelativePositionItem item)
		{
			return item.GetVisible() ? item.GetContextualHelpValue() : string.Empty;
		}

		public static bool ItemRequired(IElementRelativePositionItem item)
		{
			return item.GetVisible() && item.IsRequired();
		}

		public static string ItemLeftText(IElementRelativePositionItem item)
		{
			return item.GetVisible() ? item.GetLeftText() : string.Empty;
		}

		public static string ItemRightText(IElementRelativePositionItem item)
		{
			return item.GetVisible() ? item.GetRightText() : string.Empty;
		}

		#endregion

		/// <summary>
		/// Returns null for empty input and for any setting value other than the two handled layout
		/// strategies. The setting is read from the model's general settings on every call.
		/// </summary>
		public static LanviRaResponsiveSizes GetDefaultResponsiveSizesValueForAttributesSection(IEnumerable<IK2BInstanceElement> htmlComponents, KBModel model)
		{
			if (htmlComponents.Count() > 0)
			{
				NoSkipResponsiveSizesDefault_Enum defaultResponsiveSizesValue = SELDAZOGeneralSettings.Get(model).GetPropertyValue<NoSkipResponsiveSizesDefault_Enum>("NoSkipResponsiveSizesDefault");
				switch (defaultResponsiveSizesValue)
				{
					case NoSkipResponsiveSizesDefault_Enum.AlignFields:
						return GetDefaultResponsiveSizesValueAlignFields(htmlComponents);
					case NoSkipResponsiveSizesDefault_Enum.MaximizeSpaceUsage:
						return GetDefaultResponsiveSizesValueMaximizeSpaceUsage(htmlComponents);
				}
			}
			return null;
		}

		/// <summary>
		/// Splits each row independently into equal cell widths on a 12-column grid. Rows with
		/// fewer cells get wider cells, so columns of different rows need not line up.
		/// </summary>
		private static LanviRaResponsiveSizes GetDefaultResponsiveSizesValueMaximizeSpaceUsage(IEnumerable<IK2BInstanceElement> htmlComponents) 
		{
			List<List<List<IK2BInstanceElement>>> rows = GetTableRows(htmlComponents);

			// A layout with no controls at all yields null instead of an empty size definition.
			if (rows.SelectMany(r => r).SelectMany(c => c).Count() == 0) return null;

			StringBuilder builder = new StringBuilder();
			builder.Append("[{\"scale\":\"sm\",\"rows\":[");

			string[] rowStrings = new string[rows.Count];

			int rowIndex = 0;
			foreach (var row in rows)
			{
				// A row holding only a section component gets an empty cell list "[]", so no
				// widths are assigned to it.
				if (row.Count == 1 && row.First().First() is ITabularSectionComponent)
				{
					rowStrings[rowIndex] = "[]";
				}
				else
				{
					int columns = row.Count();
					// Clamping to 1..12 keeps the computed spans between 1 and 12, so they are
					// valid indexes into the width table.
					if (columns < 1) 
					{
						columns = 1;
					}
					else if (columns > 12) 
					{
						columns = 12;
					}

					
					// Any remainder goes to the leftmost cells, one extra column each. For
					// example, 5 cells give columnLength 2 and restColumns 2, so spans are
					// [3,3,2,2,2] and widths are [25,25,17,17,17].
					int columnLength = 12 / columns;
					int restColumns = 12 - (columns * columnLength);
					
					int[] cells = new int[columns];

					for (int i = 0 ; i < columns ; i++)
					{
						cells[i] = i < restColumns ? columnLength + 1 : columnLength;
					}

					rowStrings[rowIndex] = "[" + string.Join(",", cells.Select(cols => string.Format("{{\"width\":{0}}}",columnPercentualSize[cols] )).ToArray()) + "]";
				}
				rowIndex++;
			}
			
			builder.Append(string.Join(",", rowStrings));
			builder.Append("]}]");

			return new LanviRaResponsiveSizesConverter().ConvertFrom(builder.ToString()) as LanviRaResponsiveSizes;
		}

		/// <summary>
		/// Uses the widest row's cell count as the grid column count for every row, so cell N has
		/// the same width in all rows and fields line up vertically.
		/// </summary>
		private static LanviRaResponsiveSizes GetDefaultResponsiveSizesValueAlignFields(IEnumerable<IK2BInstanceElement> htmlComponents)
		{
			List<List<List<IK2BInstanceElement>>> rows = GetTableRows(htmlComponents);

			if (rows.SelectMany(r => r).SelectMany(c => c).Count() == 0) return null;

			// The column count is the largest number of cells in any row, clamped to 1..12 below.
			int columns = rows != null && rows.Count > 0 ? rows.Max(row => row.Count) : 1;

			if (columns < 1) 
			{
				columns = 1;
			}
			else if (columns > 12)
			{
				columns = 12;
			}

			// The first restColumns cells of each row get one extra column. For example, a maximum
			// of 5 cells gives 12/5 = 2 with remainder 2, so spans are [3,3,2,2,2]. A shorter
			// 2-cell row then gets [3,3], i.e. widths 25 and 25.
			int restColumns = 12 % columns;

			int[][] columnDistribution = new int[rows.Count][];

			//Get the content types and cell distribution for each row
			int rowIndex = 0;
			foreach (var row in rows)
			{
				columnDistribution[rowIndex] = new int[row.Count];
				// Unlike the maximize strategy, a section-only row gets one full-width cell (12
				// columns, width 100) instead of an empty list.
				if (row.Count == 1 && row.First().First() is ITabularSectionComponent)
				{
					columnDistribution[rowIndex][0] = 12;
				}
				else
				{
					int colsUsed = 0;
					foreach (var cell in row)
					{
						if (colsUsed < restColumns)
						{
							columnDistribution[rowIndex][colsUsed] = 12/columns + 1;
						}
						else 
						{
							columnDistribution[rowIndex][colsUsed] = 12/columns;
						}
						colsUsed++;
					}
				}
				rowIndex++;
			}

			StringBuilder builder = new StringBuilder();
			// Only the "sm" scale is written. Any other scale values are left to the converter and
			// the size object's own defaults.
			builder.Append("[{\"scale\":\"sm\",\"rows\":[");

			string[] rowStrings = new string[rows.Count];

			rowIndex = 0;
			foreach (int[] cells in columnDistribution)
			{
				rowStrings[rowIndex] = "["+string.Join(",", cells.Select(cellColumns => string.Format("{{\"width\":{0}}}",columnPercentualSize[cellColumns] )).ToArray()) + "]";
				rowIndex++;
			}
			
			builder.Append(string.Join(",", rowStrings));
			builder.Append("]}]");

			return new LanviRaResponsiveSizesConverter().ConvertFrom(builder.ToString()) as LanviRaResponsiveSizes;
		}

		/// <summary>
		/// Lays out the items of a container element. Elements that are not item containers yield
		/// an empty sequence, which the overload below turns into an empty row list.
		/// </summary>
		public static List<List<List<IK2BInstanceElement>>> GetTableRows(IK2BInstanceElement element)
		{
			IEnumerable<IK2BInstanceElement> attsAndVars;
			if (element is IItemContainer)
			{
				attsAndVars = (element as IItemContainer).GetIItems().Select(i => i as IK2BInstanceElement);
			}
			else
			{
				attsAndVars = Enumerable.Empty<IK2BInstanceElement>();
			}
			
			return GetTableRows(attsAndVars);
		}

		//Return a List of rows -> List of cells -> List of controls
		public static List<List<List<IK2BInstanceElement>>> GetTableRows(IEnumerable<IK2BInstanceElement> htmlComponents)
		{
			List<List<List<IK2BInstanceElement>>> rows = new List<List<List<IK2BInstanceElement>>>();
			List<List<IK2BInstanceElement>> cells = new List<List<IK2BInstanceElement>>();
			List<IK2BInstanceElement> controls = new List<IK2BInstanceElement>();
			cells.Add(controls);
			rows.Add(cells);

			bool needsNewRow = false;

			foreach (IK2BInstanceElement item in htmlComponents)
			{
				bool skipItem = false;

				// A section component in the previous iteration forces this item onto a fresh row,
				// so sections always sit alone in their row.
				if (needsNewRow)
				{
					cells = new List<List<IK2BInstanceElement>>();
					controls = new List<IK2BInstanceElement>();
					cells.Add(controls);
					rows.Add(cells);
					needsNewRow = false;
				}

				if (item is IElementRelativePositionItem)
				{
					IElementRelativePositionItem noSkipItem = item as IElementRelativePositionItem;
					// Items excluded from the form are not placed, but the row break requested by
					// a preceding section has already happened.
					if (noSkipItem.ShouldBeIncludedInForm())
					{
						if (noSkipItem.GetElementRelativePosition() == ElementRelativePositionEnum.Above && (cells.Count != 1 || controls.Count != 0))
						{
							//Create new Row
							cells = new List<List<IK2BInstanceElement>>();
							controls = new List<IK2BInstanceElement>();
							cells.Add(controls);
							rows.Add(cells);
						}
						else if (noSkipItem.GetElementRelativePosition() == ElementRelativePositionEnum.Right && controls.Count > 0)
						{
							// Create new Cell
							controls = new List<IK2BInstanceElement>();
							cells.Add(controls);
						}
					}
					else
					{
						skipItem = true;
					}
				}
				else if (item is ITabularSectionComponent)
				{
					// A section opens its own row unless the current row is still the untouched
					// single empty cell, which it then reuses.
					if (cells.Count != 1 || controls.Count != 0)
					{
						//Create new Row
						cells = new List<List<IK2BInstanceElement>>();
						controls = new List<IK2BInstanceElement>();
						cells.Add(controls);
						rows.Add(cells);
					}
					needsNewRow = true;
				}
				
				if (!skipItem)
				{
					controls.Add(item);
				}
			}

			// The only cell that can be empty here is the fresh one from a new row, so this drops
			// a trailing empty row. With empty input it leaves an empty list.
			if (controls.Count == 0)
			{
				rows.Remove(cells);
			}

			return rows;
		}

		/// <summary>
		/// Appends nothing when there are no elements or when no element survives the layout.
		/// Otherwise the table class is the theme class prepended to the fixed base class.
		/// </summary>
		public static void GenerateResponsiveAttributesInFormSection(string tableId, ResponsiveSizes sizes, IEnumerable<IK2BInstanceElement> elements, StringBuilder sb, ItemInForm itemInForm, string themeClass) 
		{
			if (elements.Count() > 0)
			{
				if (sb == null) 
				{
					sb = new StringBuilder();
				}

				List<List<List<IK2BInstanceElement>>> tableRows = GetTableRows(elements);

				if (tableRows.SelectMany(r => r).SelectMany(c => c).Count() > 0)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(sizes, tableId, Strings.Prepend(themeClass, "K2BT_NGA")));

					foreach (List<List<IK2BInstanceElement>> row in tableRows)
					{
						AppendAttributesSectionRow(row, sb, itemInForm);
					}
					sb.Append(WebLayoutHelper.EndTable());
				}
			}
		}

		/// <summary>
		/// Same rendering with no theme class.
		/// </summary>
		internal static void GenerateResponsiveAttributesInFormSection(string tableId, ResponsiveSizes sizes, IEnumerable<IK2BInstanceElement> elements, StringBuilder sb, ItemInForm itemInForm) 
		{
			GenerateResponsiveAttributesInFormSection(tableId, sizes, elements, sb, itemInForm, null);
		}

		private static void AppendAttributesSectionRow(List<List<IK2BInstanceElement>> row, StringBuilder sb, ItemInForm itemInForm)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			foreach (List<IK2BInstanceElement> cell in row)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				AppendAttributesSectionCell(cell, sb, itemInForm);
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		private static void AppendAttributesSectionCell(List<IK2BInstanceElement> cell, StringBuilder sb, ItemInForm itemInForm)
		{
			// A cell holding one item that is not a relative-position item is rendered through the
			// section component's own layout. Any other single item of that kind produces no
			// markup. All other cells go through the attribute-cell renderer.
			if (cell.Count == 1 && !(cell.First() is IElementRelativePositionItem))
			{
				IK2BInstanceElement onlyItem = cell.First();
				if (onlyItem is ITabularSectionComponent)
				{
					sb.Append((onlyItem as ITabularSectionComponent).ToAbstractLayout(itemInForm));
				}
			}
			else
			{
				AppendAttributesSectionNoSkipCell(cell, sb, itemInForm);
			}
		}

		/// <summary>
		/// Only relative-position items count. Other items are ignored, and an empty cell reports
		/// true.
		/// </summary>
		public static bool AllCellInvisible(List<IK2BInstanceElement> cell)
		{
			foreach (IK2BInstanceElement item in cell)
			{
				if ((item is IElementRelativePositionItem) && (item as IElementRelativePositionItem).GetVisible())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Locates the item's cell in the container's layout. Returns true when the item is not
		/// found, and true when the item is not the first control of a multi-item cell. For the
		/// first control of a multi-item cell, returns true only if some item in the cell is
		/// visible. For a single-item cell, returns true only when the description is joined and
		/// laid out Left.
		/// </summary>
		public static bool ShouldHideItem(IElementRelativePositionItem noSkipItem, IK2BInstanceElementContainer instanceElementContainer)
		{
			List<IK2BInstanceElement> currentCell = GetCurrentCell(noSkipItem, instanceElementContainer);
			if (currentCell != null)
			{
				if (currentCell.Count > 1)
				{
					IK2BInstanceElement firstCellControl = currentCell.First();
					if (firstCellControl is IElementRelativePositionItem && (firstCellControl as IElementRelativePositionItem).GetBaseItemName() == noSkipItem.GetBaseItemName())
					{
						return !AllCellInvisible(currentCell);
					}
					else
					{
						return true;
					}
				}
				else 
				{
					// In a single-item cell the only control is the matched item, so the cast
					// refers to the item being checked.
					return !ShouldGenerateSeparateDescription(currentCell) && (currentCell.First() as IElementRelativePositionItem).DescriptionLayout() == DescriptionLayoutValue.Left;
				}
			}
			return true;
		}

		/// <summary>
		/// Matching is by base item name, not by reference, and the first match in row-then-cell
		/// order wins. The container's layout is rebuilt on every call.
		/// </summary>
		public static List<IK2BInstanceElement> GetCurrentCell(IElementRelativePositionItem noSkipItem, IK2BInstanceElementContainer instanceElementContainer) 
		{
			foreach (List<List<IK2BInstanceElement>> row in GetTableRows(instanceElementContainer.IItems))
			{
				foreach (List<IK2BInstanceElement> cell in row)
				{
					foreach (IK2BInstanceElement item in cell)
					{
						if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).GetBaseItemName() == noSkipItem.GetBaseItemName())
						{
							return cell;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Evaluated for the cell's first element, which for multi-item cells defers to
		/// UseUniqueDescriptionInCell.
		/// </summary>
		public static bool ShouldGenerateSeparateDescription(List<IK2BInstanceElement> cellElements)
		{
			return TabularWebFormHelper.SimpleItemNeedsSeparateDescription(cellElements.First() as IElementRelativePositionItem, cellElements);
		}

		/// <summary>
		/// Cells with more than one element are decided only by whether the first item's
		/// description can serve the whole cell. A lone item needs a separate description when
		/// forced, or when it has visible side text, contextual help or pills, or when it is
		/// required but has no description.
		/// </summary>
		public static bool SimpleItemNeedsSeparateDescription(IElementRelativePositionItem item, IList<IK2BInstanceElement> cellElements)
		{
			if (cellElements != null && cellElements.Count > 1)
			{
				return UseUniqueDescriptionInCell(cellElements);
			}
			else
			{
				if (!item.ForceGenerateSeparateDescription() && 
					string.IsNullOrEmpty(TabularWebFormHelper.ItemLeftText(item)) &&
					string.IsNullOrEmpty(TabularWebFormHelper.ItemRightText(item)) &&
					string.IsNullOrEmpty(TabularWebFormHelper.ItemContextualHelpValue(item)))
				{
					IDataItemWithPills dataItem = item as IDataItemWithPills;
					return (dataItem != null && DataItemWithPillsHelper.HasPills(dataItem)) || (string.IsNullOrEmpty(item.GetDescription()) && TabularWebFormHelper.ItemRequired(item));
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>
		/// True when every element after the first is a relative-position item with an empty
		/// description, so the first item's description labels the cell. A one-element list is
		/// trivially true, and any non-attribute element makes it false.
		/// </summary>
		public static bool UseUniqueDescriptionInCell(IList<IK2BInstanceElement> cellElements)
		{
			for (int i = 1; i < cellElements.Count(); i++)
			{
				if (cellElements[i] is IElementRelativePositionItem)
				{
					if (!string.IsNullOrEmpty((cellElements[i] as IElementRelativePositionItem).GetDescription()))
					{
						return false;
					}
				}
				else 
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Order matters: the separate-description check runs first. So a multi-item cell where
		/// only the first item has a description becomes SingleItemSeparateDescription, not
		/// MoreItems.
		/// </summary>
		private static CellType GetCellType(List<IK2BInstanceElement> cell)
		{
			CellType cellType;
			if (ShouldGenerateSeparateDescription(cell))
			{
				cellType = CellType.SingleItemSeparateDescription;
			}
			else if (cell.Count == 1)
			{
				cellType = CellType.SingleItemJoinedDescription;
			}
			else
			{
				cellType = CellType.MoreItems;
			}

			return cellType;
		}

		/// <summary>
		/// Renders a cell of attribute items in one of four shapes. The shape depends on the cell
		/// type and, for multi-item cells, on whether the first item's description is laid out Left
		/// or Top. Row, column and parent row lengths locate the cell in its parent's layout so
		/// label widths can be read from the parent's responsive sizes.
		/// </summary>
		private static void AppendAttributesSectionNoSkipCell(List<IK2BInstanceElement> cellElements, StringBuilder sb, ItemInForm itemInForm)
		{
			CellType cellType = GetCellType(cellElements);
			IElementRelativePositionItem initialItem = cellElements.First() as IElementRelativePositionItem;

			int row;
			int column;
			GetItemPositionInParent(cellElements.First(), out row, out column);
			int[] parentRowLengths = GetParentRowsLength(cellElements.First());

			// Any layout other than Top is treated as "Left" for container and text-block classes.
			string descriptionLayoutString = initialItem.DescriptionLayout() == DescriptionLayoutValue.Top ? "Top" : "Left";
			DescriptionLayoutValue descriptionLayoutValue = initialItem.DescriptionLayout();
			ResponsiveSizes columnCellSize = null;
			LanviRa.Utils.Helpers.CssClasses containerClasses = new LanviRa.Utils.Helpers.CssClasses("K2BT_NGA");
			LanviRaResponsiveSizes parentResponsiveSizes = GetParentResponsiveSizes(cellElements.First());

			if (cellType == CellType.SingleItemSeparateDescription)
			{
				// Label and control share the container using widths from
				// GetAttributeContainerResponsiveSizes. An item with no description gets null
				// sizes and no description block.
				TabularMainContainerHelper mch = TabularMainContainerHelper.CreateItemContainer(initialItem.GetDescription(), true, descriptionLayoutString, cellType, containerClasses, true);
				columnCellSize = GetAttributeContainerResponsiveSizes(initialItem, parentResponsiveSizes, row, column, parentRowLengths);
				mch.BeginContainer(sb, initialItem.GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), columnCellSize);
				if (!string.IsNullOrEmpty(initialItem.GetDescription()))
				{
					mch.BeginItemContainer(sb);
					CreateDescriptionTextBlock(initialItem, sb);
					mch.EndItemContainer(sb);
				}
				mch.BeginItemContainer(sb);
				// A side-text section is needed when the first item has side content, or when
				// other items share the cell and each must be emitted with its full control set.
				if (ShouldGenerateSideTextRegion(initialItem) || cellElements.Count > 1)
				{
					string sideTextContainerTableClass = "LanviRaTable_SideTextContainer";
					sb.Append(WebLayoutHelper.BeginSection(initialItem.GetTableContainerControlName() + "CellContainer", sideTextContainerTableClass));
					AppendAllAttributeControl(sb, itemInForm, cellElements.First(), true, cellType, descriptionLayoutValue);
					for (int i = 1 ; i < cellElements.Count ; i++) 
					{
						AppendAllAttributeControl(sb, itemInForm, cellElements[i], true, cellType, descriptionLayoutValue);										
					}
					sb.Append(WebLayoutHelper.EndSection());
				}
				else
				{
					AppendAttribute(itemInForm, initialItem, sb, true, cellType, descriptionLayoutValue);
				}
				mch.EndItemContainer(sb);
				mch.EndContainer(sb);
			}
			else if (cellType == CellType.SingleItemJoinedDescription)
			{
				// With a joined description the label is produced by the attribute control itself,
				// so columnCellSize stays null and no label-width split is applied.
				TabularMainContainerHelper mch = TabularMainContainerHelper.CreateItemContainer(initialItem.GetDescription(), true, descriptionLayoutString, cellType, containerClasses, true);
				mch.BeginContainer(sb, initialItem.GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), columnCellSize);
				mch.BeginItemContainer(sb);
				AppendAttribute(itemInForm, cellElements.First() as IElementRelativePositionItem, sb, false, cellType, descriptionLayoutValue);
				mch.EndItemContainer(sb);
				mch.EndContainer(sb);
			}
			else if (descriptionLayoutValue == DescriptionLayoutValue.Left)
			{
				// Multiple items with side by side description

				LanviRa.Utils.Helpers.CssClasses multipleCellContainerClasses = new LanviRa.Utils.Helpers.CssClasses("K2BT_CellMultipleItems");
				multipleCellContainerClasses.AddClass("K2BT_CellDescriptionLeft");

				string sideTextContainerTableClass = "LanviRaTable_SideTextContainer";
				TabularMainContainerHelper mch = TabularMainContainerHelper.CreateItemContainer(initialItem.GetDescription(), true, descriptionLayoutString, cellType, containerClasses, true);

				//RESPONSIVE SIZES
				columnCellSize = GetAttributeContainerResponsiveSizes(initialItem, parentResponsiveSizes, row, column, parentRowLengths);												
				mch.BeginContainer(sb, initialItem.GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), columnCellSize);
				// Reassigned after the outer container has used the base class, so the items added
				// inside get an empty class set.
				containerClasses = new LanviRa.Utils.Helpers.CssClasses();

				if (!string.IsNullOrEmpty(initialItem.GetDescription()))
				{
					mch.BeginItemContainer(sb);
					CreateDescriptionTextBlock(initialItem, sb);
					mch.EndItemContainer(sb);
				}
				mch.BeginItemContainer(sb);
				sb.Append(WebLayoutHelper.BeginSection(initialItem.GetTableContainerControlName() + "CellContainer", multipleCellContainerClasses.GetValueForWebFormProperty()));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				if (ShouldGenerateSideTextRegion(initialItem))
				{
					sb.Append(WebLayoutHelper.BeginSection(initialItem.GetTableContainerControlName() + "SideTextContainer", sideTextContainerTableClass));
					AppendAllAttributeControl(sb, itemInForm, cellElements.First(), true, cellType, descriptionLayoutValue);
					sb.Append(WebLayoutHelper.EndSection());
				}
				else
				{
					AppendAttribute(itemInForm, cellElements.First() as IElementRelativePositionItem, sb, true, cellType, descriptionLayoutValue);
				}
				sb.Append(WebLayoutHelper.EndSectionItem());
				
				// The first item was emitted above inside its own section item, so the loop covers
				// only the remaining items.
				foreach (IK2BInstanceElement item in cellElements.Skip(1))
				{
					AddItemInMultipleCell (sb, itemInForm, cellType, cellElements, descriptionLayoutString, descriptionLayoutValue, columnCellSize, containerClasses, "LanviRaTable_SideTextContainer", item);																
				}
				sb.Append(WebLayoutHelper.EndSection());
				mch.EndItemContainer(sb);
				mch.EndContainer(sb);
			}
			else
			{
				// Top-description multi-item cells get no outer container. Every item, including
				// the first, goes through AddItemInMultipleCell with the base class and null
				// sizes.
				LanviRa.Utils.Helpers.CssClasses multipleCellContainerClasses = new LanviRa.Utils.Helpers.CssClasses("K2BT_CellMultipleItems");
				string sideTextContainerTableClass = "LanviRaTable_SideTextContainer";
				sb.Append(WebLayoutHelper.BeginSection(initialItem.GetTableContainerControlName() + "CellContainer", multipleCellContainerClasses.GetValueForWebFormProperty()));
				foreach (IK2BInstanceElement item in cellElements)
				{
					AddItemInMultipleCell (sb, itemInForm, cellType, cellElements, descriptionLayoutString, descriptionLayoutValue, columnCellSize, containerClasses, sideTextContainerTableClass, item);					
				}
				sb.Append(WebLayoutHelper.EndSection());
			}
		}

		/// <summary>
		/// Whether the item gets its own description block is decided with the whole cell passed
		/// in. For a cell of more than one element, that gives the same answer for every item. The
		/// outer section item is emitted only when the container helper generates a container,
		/// which keeps the open and close tags paired.
		/// </summary>
		private static void AddItemInMultipleCell(StringBuilder sb, ItemInForm itemInForm, CellType cellType, IList<IK2BInstanceElement> cellElements, string descriptionLayoutString, DescriptionLayoutValue descriptionLayoutValue, ResponsiveSizes sizes, LanviRa.Utils.Helpers.CssClasses containerClasses, string sideTextContainerTableClass, IK2BInstanceElement item)
		{
			TabularMainContainerHelper mch = TabularMainContainerHelper.CreateItemContainer((item as IElementRelativePositionItem).GetDescription(), true, descriptionLayoutString, cellType, containerClasses, false);
			IElementRelativePositionItem nsItem = item as IElementRelativePositionItem;
			if (SimpleItemNeedsSeparateDescription(nsItem, cellElements))
			{
				if (mch.GeneratesContainer) 
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
				}
				mch.BeginContainer(sb, (item as IElementRelativePositionItem).GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), sizes);
				sb.Append(WebLayoutHelper.BeginSectionItem());
				CreateDescriptionTextBlock(item as IElementRelativePositionItem, sb);
				sb.Append(WebLayoutHelper.EndSectionItem());
				if (ShouldGenerateSideTextRegion(nsItem))
				{
					sb.Append(WebLayoutHelper.BeginSectionItem());
					sb.Append(WebLayoutHelper.BeginSection(nsItem.GetTableContainerControlName() + "SideContainer", sideTextContainerTableClass));
					AppendAllAttributeControl(sb, itemInForm, item, true, cellType, descriptionLayoutValue);
					sb.Append(WebLayoutHelper.EndSection());
					sb.Append(WebLayoutHelper.EndSectionItem());
				}
				else
				{
					AppendAllAttributeControl(sb, itemInForm, item, true, cellType, descriptionLayoutValue);
				}
				mch.EndContainer(sb);
				if (mch.GeneratesContainer) 
				{
					sb.Append(WebLayoutHelper.EndSectionItem());
				}
			}
			else
			{
				// Joined-description path: the item is always wrapped in a section item, and its
				// control carries its own label.
				sb.Append(WebLayoutHelper.BeginSectionItem());
				mch.BeginContainer(sb, (item as IElementRelativePositionItem).GetTableContainerControlName(), containerClasses.GetValueForWebFormProperty(), sizes);
				mch.BeginItemContainer(sb);
				AppendAllAttributeControl(sb, itemInForm, item, false, cellType, descriptionLayoutValue);
				mch.EndItemContainer(sb);
				mch.EndContainer(sb);
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
		}

		/// <summary>
		/// Same test as the single-item separate-description rule, except that there is no forced
		/// flag.
		/// </summary>
		private static bool ShouldGenerateSideTextRegion(IElementRelativePositionItem element)
		{
			if (string.IsNullOrEmpty(TabularWebFormHelper.ItemLeftText(element)) && 
				string.IsNullOrEmpty(TabularWebFormHelper.ItemRightText(element)) && 
				string.IsNullOrEmpty(TabularWebFormHelper.ItemContextualHelpValue(element)))
			{
				IDataItemWithPills dataItem = element as IDataItemWithPills;
				return (dataItem != null && DataItemWithPillsHelper.HasPills(dataItem)) || (string.IsNullOrEmpty(element.GetDescription()) && TabularWebFormHelper.ItemRequired(element));
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Emits pieces in a fixed order: a required marker for an unlabeled required item, left
		/// text, the attribute itself in a section item, right text, the help image, then the pills
		/// control. Side texts and help are emitted only when the item is visible.
		/// </summary>
		private static void AppendAllAttributeControl(StringBuilder sb, ItemInForm itemInForm, IK2BInstanceElement item, bool shouldGenerateSeparateDescription, CellType cellType, DescriptionLayoutValue descriptionLayoutValue)
		{
			IElementRelativePositionItem nsItem = item as IElementRelativePositionItem;
			if (string.IsNullOrEmpty(nsItem.GetDescription()) && TabularWebFormHelper.ItemRequired(nsItem))
			{
				TabularMainContainerHelper.AppendEmptyLabelRequiredText(sb, nsItem.GetLabelControlName(), nsItem.GetDescriptionTheme());
			}

			// If item has left text add it
			if (!string.IsNullOrEmpty(TabularWebFormHelper.ItemLeftText(nsItem)))
			{
				TabularMainContainerHelper.AppendSideTextTextBlock(sb, nsItem.GetLeftTextControlName(), nsItem.GetLeftTextTheme(), TabularWebFormHelper.ItemLeftText(nsItem));
			}

			sb.Append(WebLayoutHelper.BeginSectionItem());
			AppendAttribute(itemInForm, nsItem, sb, shouldGenerateSeparateDescription, cellType, descriptionLayoutValue);
			sb.Append(WebLayoutHelper.EndSectionItem());

			// If item has right text add it
			if (!string.IsNullOrEmpty(TabularWebFormHelper.ItemRightText(nsItem)))
			{
				TabularMainContainerHelper.AppendSideTextTextBlock(sb, nsItem.GetRightTextControlName(), nsItem.GetRightTextTheme(), TabularWebFormHelper.ItemRightText(nsItem));
			}

			// If item has context help add it
			if (!string.IsNullOrEmpty(TabularWebFormHelper.ItemContextualHelpValue(nsItem)))
			{
				TabularMainContainerHelper.AppendContextHelp(sb, item.Instance.Model, nsItem.GetContextualHelpImageControlName());
			}

			// If item is DataItemWithPills add pills user control
			IDataItemWithPills dataItem = nsItem as IDataItemWithPills;
			if (dataItem != null)
			{
				DataItemWithPillsHelper.AppendPillUserControlWebFormIfNecessary(dataItem, sb, item.Instance.Model);
			}
		}

		private static void CreateDescriptionTextBlock(IElementRelativePositionItem nsItem, StringBuilder sb) 
		{
			sb.Append(WebLayoutHelper.TextBlock(nsItem.GetLabelControlName(), TabularMainContainerHelper.GetTextBlockClasses((nsItem.DescriptionLayout() == DescriptionLayoutValue.Top) ? "Top" : "Left", nsItem.GetDescriptionTheme(), nsItem.IsRequired()).GetValueForWebFormProperty(), nsItem.GetDescription()));
		}

		/// <summary>
		/// labelPosition is None when a separate text block already shows the description, and
		/// otherwise follows the layout. An empty labelWidth is set for Left-labelled items that
		/// share a cell with others.
		/// </summary>
		public static void AppendAttribute(ItemInForm itemInForm, IElementRelativePositionItem nsItem, StringBuilder sb, bool shouldGenerateSeparateDescription, CellType cellType, DescriptionLayoutValue descriptionLayoutValue)
		{
			Dictionary<string, object> additionalProperties = new Dictionary<string, object>();
			if (shouldGenerateSeparateDescription)
			{
				additionalProperties["labelPosition"] = "None";
			}
			else if (descriptionLayoutValue == DescriptionLayoutValue.Top)
			{
				additionalProperties["labelPosition"] = "Top";
			}
			else
			{
				additionalProperties["labelPosition"] = "Left";

				if (cellType == CellType.MoreItems && !shouldGenerateSeparateDescription)
				{
					additionalProperties["labelWidth"] = "";
				}
			}

			// In an attribute-as-variable form, attributes are rendered read-only through the
			// variable layout with the form's name suffix. Items that are already variables use
			// the normal layout.
			if (itemInForm is AttAsVarItemInForm && !nsItem.GetIsVariable())
			{
				additionalProperties["readonly"] = true;
				sb.Append(nsItem.AbstractLayoutVariableValue(additionalProperties, (itemInForm as AttAsVarItemInForm).SuffixAttAsVarName));
			}
			else
			{
				sb.Append(nsItem.AbstractLayoutValue(additionalProperties));
			}
		}

		/// <summary>
		/// Unlike the item-based overload, this considers only side texts and
		/// required-without-description, not contextual help, pills or a forced flag.
		/// </summary>
		public static bool ShouldGenerateSeparateDescription(string description, string leftText, string rightText, bool required)
		{
			return !string.IsNullOrEmpty(leftText) ||
				!string.IsNullOrEmpty(rightText) ||
				(string.IsNullOrEmpty(description) && required);
		}

		//Function to calculate responsive sizes from a custom responsive sizes element and a scale
		private static uint GetLabelSizeFromResponsiveSizesForScale(LanviRaResponsiveSizes rs, ResponsiveScale scale, int row, int column, int[] rowLengths)
		{
			if (rs != null)
			{
				// Defaults are propagated for the parent's row lengths before any values are read.
				// The recursive calls repeat this.
				rs.PropagateDefaults(rowLengths);

				uint defaultLabelSize = 25;
				ResponsiveScaleValues scaleValues = rs.Values.FirstOrDefault(v => v.Scale == scale);
				if (scaleValues != null)
				{
					if (!scaleValues.DefaultLabelWidthIsDefault)
					{
						defaultLabelSize = scaleValues.DefaultLabelWidthPercentage;
					}
					else
					{
						switch (scale)
						{
							case ResponsiveScale.xs:
							case ResponsiveScale.sm:
								defaultLabelSize = 25;
								break;
							case ResponsiveScale.md:
								defaultLabelSize = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.sm, row, column, rowLengths);
								break;
							case ResponsiveScale.lg:
								defaultLabelSize = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.md, row, column, rowLengths);
								break;
						}
					}

					// The position is range-checked, so an item whose position was not found, or
					// that lies outside the defined rows, keeps the scale default.
					if (row < scaleValues.Rows.Count && column < scaleValues.Rows[row].Cells.Count)
					{
						ResponsiveCellValues cell = scaleValues.Rows[row].Cells[column];
						if (!cell.LabelWidthIsDefault)
						{
							defaultLabelSize = cell.LabelWidthPercentage;
						}
					}
				}
				return defaultLabelSize;
			}
			return 25;
		}

		/// <summary>
		/// Returns null for items without a description. Otherwise it builds sm, md and lg scales,
		/// each with one row of two cells: label width and the rest of 100. For example, label 25
		/// gives [25, 75], and a cell override of 40 on md gives [40, 60].
		/// </summary>
		public static LanviRaResponsiveSizes GetAttributeContainerResponsiveSizes(IElementRelativePositionItem node, LanviRaResponsiveSizes rs, int row, int column, int[] rowLengths)
		{
			if (string.IsNullOrEmpty(node.GetDescription()))
			{
				return null;
			}

			uint defaultLabelWidthSm = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.sm, row, column, rowLengths);
			uint defaultLabelWidthMd = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.md, row, column, rowLengths);
			uint defaultLabelWidthLg = GetLabelSizeFromResponsiveSizesForScale(rs, ResponsiveScale.lg, row, column, rowLengths);

			string sizes = "[{{\"scale\":\"sm\",\"rows\":[[{{\"width\":{0}}}, {{\"width\":{1}}}]]}},{{\"scale\":\"md\",\"rows\":[[{{\"width\":{2}}}, {{\"width\":{3}}}]]}},{{\"scale\":\"lg\",\"rows\":[[{{\"width\":{4}}}, {{\"width\":{5}}}]]}}]";
			string result = string.Format(sizes, defaultLabelWidthSm, (100-defaultLabelWidthSm), defaultLabelWidthMd, (100-defaultLabelWidthMd),defaultLabelWidthLg, (100-defaultLabelWidthLg));


			return new LanviRaResponsiveSizesConverter().ConvertFrom(result) as LanviRaResponsiveSizes;
		}

		/// <summary>
		/// Appends the required class, space-separated, to any existing theme class. Non-required
		/// items leave it unchanged.
		/// </summary>
		public static void GenerateRequiredDescriptionAndTheme(bool isRequired, ref string themeClass)
		{
			if (isRequired)
			{
				themeClass = !string.IsNullOrEmpty(themeClass) ? themeClass + " Attribute_Required" : "Attribute_Required";
			}
		}

		public static string GetDescriptionTextBlockControlId(string attName)
		{ 
			return "TextBlock" + attName;
		}

		/// <summary>
		/// Number of cells in each row of the parent's layout. For example, rows [[A],[B]] and
		/// [[C]] give [2, 1].
		/// </summary>
		private static int[] GetParentRowsLength(IK2BInstanceElement element)
		{
			return TabularWebFormHelper.GetTableRows(element.Parent).Select(l => l.Count).ToArray();
		}

		/// <summary>
		/// Finds the cell by reference containment, counting from zero. If the element is not
		/// found, row ends equal to the row count and column equal to the last row's cell count,
		/// which the label-width lookup then treats as out of range.
		/// </summary>
		private static void GetItemPositionInParent(IK2BInstanceElement element, out int row, out int column)
		{
			List<List<List<IK2BInstanceElement>>> tableRows = TabularWebFormHelper.GetTableRows(element.Parent);
			row = 0;
			column = 0;
			foreach (List<List<IK2BInstanceElement>> r in tableRows)
			{
				column = 0;
				foreach (List<IK2BInstanceElement> c in r)
				{
					if (c.Contains(element))
						return;
					column++;
				}
				row++;
			}
		}

		/// <summary>
		/// Parent types are tested in this fixed order. Any other parent yields null, and label
		/// widths then fall back to 25.
		/// </summary>
		private static LanviRaResponsiveSizes GetParentResponsiveSizes(IK2BInstanceElement element)
		{
			if (element.Parent is CommonAttributesInFormSection)
			{
				return (element.Parent as CommonAttributesInFormSection).GetLanviRaResponsiveSizes();
			}
			if (element.Parent is CommonTab)
			{
				return (element.Parent as CommonTab).GetLanviRaResponsiveSizes();
			}
			if (element.Parent is CommonGroup)
			{
				return (element.Parent as CommonGroup).GetLanviRaResponsiveSizes();
			}
			if (element.Parent is CommonLineSeparator)
			{
				return (element.Parent as CommonLineSeparator).GetLanviRaResponsiveSizes();
			}
			if (element.Parent is CommonColumn)
			{
				return (element.Parent as CommonColumn).GetLanviRaResponsiveSizes();
			}
			if (element.Parent is CommonFilter)
			{
				return (element.Parent as CommonFilter).GetLanviRaResponsiveSizes();
			}
			return null;
		}
	}
}
