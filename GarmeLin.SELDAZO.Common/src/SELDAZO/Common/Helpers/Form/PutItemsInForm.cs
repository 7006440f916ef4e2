/*
 * Lays out positioned items as an HTML table (putItems) or as abstract web layout rows
 * (putItemsInAbstractWebForm), delegating all markup and item output to an ItemInForm. putItems
 * first records each row's width at the item that starts it, and the widest row. It then writes
 * the items in order, stretching each row's last cell to fill the widest row. Hidden items get no
 * cells; their output goes inside the cell left open by the previous visible item.
 */
using System;
using System.Text;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.Helpers.Form
{
	public static class PutItemsInForm
	{
		/// <summary>
		/// Counts the columns taken by the items after a row start until the next NextRow item: a
		/// Simple description takes 2, Tabular takes 1, and an item without a description that is not
		/// required takes 0, so it shares the previous cell. Hidden items are skipped.
		/// </summary>
		private static int getColumnSize(int index, int itemsCount, IBaseCollection<IElementRelativePositionItem> itemCollection, ItemInForm itemInForm)
		{
			if (index == itemsCount)
				return 0;

			IElementRelativePositionItem item = itemCollection[index];

			if (!itemInForm.isVisible(item))
				return getColumnSize(index + 1, itemsCount, itemCollection, itemInForm);
			if (item.GetElementRelativePosition() != ElementRelativePositionEnum.NewRow)
			{
				index++;
				if (item.GetDescription().Equals(String.Empty) && !item.IsRequired())
					return getColumnSize(index, itemsCount, itemCollection, itemInForm);
				if (item.DescriptionLayout() == DescriptionLayoutValue.Simple)
					return 2 + getColumnSize(index, itemsCount, itemCollection, itemInForm);
				return 1 + getColumnSize(index, itemsCount, itemCollection, itemInForm);
			}
			return 0;
		}

		/// <summary>
		/// Stores each row's width at the index of the item that starts it and 0 everywhere else,
		/// then returns the widest row. A row starts at each visible NewRow item and also at the
		/// first visible item, whatever its position. For example, rows [Simple NewRow, described
		/// Tabular] and [Simple NewRow] get widths 3 and 2, so 3 is returned. An empty collection
		/// returns 0.
		/// </summary>
		private static int getColumnSize(int[] columnSize, int itemsCount, IBaseCollection<IElementRelativePositionItem> itemCollection, ItemInForm itemInForm)
		{
			int i = 0;
			int maxColumnSize = 0;
			bool isFirst = true;

			while (i < itemsCount)
			{
				IElementRelativePositionItem item = itemCollection[i];

				// Skips hidden items and non-NewRow items and zeroes their entries. The break lets
				// the first visible item start a row even when it is not NewRow.
				while (item.GetElementRelativePosition() != ElementRelativePositionEnum.NewRow || !itemInForm.isVisible(item))
				{
					if (itemInForm.isVisible(item) & isFirst)
						break;
					columnSize[i] = 0;
					i++;
					if (i == itemsCount)
						break;

					item = itemCollection[i];
				}

				if (i < itemsCount)
				{
					isFirst = false;
					// Any layout other than Simple counts as 1 here, while putItems throws for
					// layouts that are neither Simple nor Tabular.
					if (item.DescriptionLayout() == DescriptionLayoutValue.Simple)
					{
						columnSize[i] = 2 + getColumnSize(i + 1, itemsCount, itemCollection, itemInForm);
					}
					else
					{
						columnSize[i] = 1 + getColumnSize(i + 1, itemsCount, itemCollection, itemInForm);
					}

					if (columnSize[i] > maxColumnSize)
						maxColumnSize = columnSize[i];
					i++;
				}
			}
			return maxColumnSize;
		}

		public static String putItems(IBaseCollection<IElementRelativePositionItem> itemCollection, ItemInForm itemInForm)
		{
			int n, k;
			int colSpan, countColSpan, colspanToCell;
			IElementRelativePositionItem item;
			StringBuilder sbItems = new StringBuilder();
			bool isFirst = true;

			int itemsCount = itemCollection.Count;
			int[] columnSize = new int[itemsCount];
			int totalSizeRow = getColumnSize(columnSize, itemsCount, itemCollection, itemInForm);

			k = 0;
			colSpan = 0;
			countColSpan = 0;
			colspanToCell = 1;
			for (n = 0; n < itemsCount; n++)
			{
				item = itemCollection[n];

				if (itemInForm.isVisible(item))
				{
					// Handles a visible item that continues the current row. The first visible
					// item always goes to the row-start branch instead.
					if (item.GetElementRelativePosition() != ElementRelativePositionEnum.NewRow && !isFirst)
					{
						// An item with no description that is not required gets no cell of its
						// own; it is appended into the cell the previous item left open.
						if (item.GetDescription().Equals(String.Empty) && !item.IsRequired())
						{
							sbItems.Append(itemInForm.putNode(item));
						}
						else
						{
							if (item.DescriptionLayout() == DescriptionLayoutValue.Simple)
							{
								sbItems.Append(itemInForm.putStartCell());
								sbItems.Append(itemInForm.putNodeDescription(item));
								sbItems.Append(itemInForm.putEndCell());
								countColSpan = countColSpan + 2;
								colspanToCell = 1;
								// When this item brings the count up to the row's width, its value
								// cell takes the spare columns. With a widest row of 5 and this
								// row at 2, it spans 5 - 2 + 1 = 4, so the row fills 1 + 4 = 5
								// columns.
								if (colSpan == countColSpan)
									colspanToCell = totalSizeRow - countColSpan + 1;
								sbItems.Append(itemInForm.putStartCell(colspanToCell));
								sbItems.Append(itemInForm.putNode(item));
							}
							else if (item.DescriptionLayout() == DescriptionLayoutValue.Tabular)
							{
								countColSpan++;
								colspanToCell = 1;
								if (colSpan == countColSpan)
									colspanToCell = totalSizeRow - countColSpan + 1;
								sbItems.Append(itemInForm.putStartCell(colspanToCell));
								sbItems.Append(itemInForm.putNodeDescription(item));
								sbItems.Append(itemInForm.putNode(item));
							}
							else
							{
								throw new ApplicationException(Messages.WrongItemDescriptionLayoutValue);
							}
						}
					}
					else
					{
						// NoSkipFirstNode is written only when the very first visible item is
						// itself NewRow.
						if (isFirst && item.GetElementRelativePosition() == ElementRelativePositionEnum.NewRow)
							sbItems.Append(itemInForm.NoSkipFirstNode());
						isFirst = false;

						// Starts a new row: colSpan takes this row's width from columnSize, and
						// the running count restarts.
						colSpan = columnSize[n];
						countColSpan = 0;
						if (item.DescriptionLayout() == DescriptionLayoutValue.Simple)
						{
							sbItems.Append(itemInForm.putStartRow());
							sbItems.Append(itemInForm.putStartCell());
							sbItems.Append(itemInForm.putNodeDescription(item));
							sbItems.Append(itemInForm.putEndCell());
							countColSpan = countColSpan + 2;
							colspanToCell = 1;
							if (colSpan == countColSpan)
								colspanToCell = totalSizeRow - countColSpan + 1;
							sbItems.Append(itemInForm.putStartCell(colspanToCell));
							sbItems.Append(itemInForm.putNode(item));
						}
						else if (item.DescriptionLayout() == DescriptionLayoutValue.Tabular)
						{
							countColSpan++;
							colspanToCell = 1;
							if (colSpan == countColSpan)
								colspanToCell = totalSizeRow - countColSpan + 1;
							sbItems.Append(itemInForm.putStartRow());
							sbItems.Append(itemInForm.putStartCell(colspanToCell));
							sbItems.Append(itemInForm.putNodeDescription(item));
							sbItems.Append(itemInForm.putNode(item));
						}
						else
						{
							throw new ApplicationException(Messages.WrongItemDescriptionLayoutValue);
						}
					}

					// Looks ahead to the next visible item to decide how to close the cell just
					// opened. Hidden items passed on the way are emitted here, inside that cell,
					// which is why the hidden branch below writes only before the first visible
					// item.
					k = (n + 1);
					bool flgfl = false;
					while (k != itemsCount && !flgfl)
					{
						item = itemCollection[k];
						k++;
						if (itemInForm.isVisible(item))
						{
							// A following NewRow closes both the cell and the row. A following
							// item with a description or the required flag closes only the cell.
							// Any other item leaves the cell open so it can be appended into it.
							flgfl = true;
							if (item.GetElementRelativePosition() == ElementRelativePositionEnum.NewRow)
							{
								sbItems.Append(itemInForm.putEndCell());
								sbItems.Append(itemInForm.putEndRow());
							}
							else if (!string.IsNullOrEmpty(item.GetDescription()) || item.IsRequired())
							{
								sbItems.Append(itemInForm.putEndCell());
							}
						}
						else
						{
							sbItems.Append(itemInForm.putNoVisibleNode(item));
						}
					}
					// No visible item follows, so the last cell and row are closed, using
					// putEndLastRow.
					if (!flgfl)
					{
						sbItems.Append(itemInForm.putEndCell());
						sbItems.Append(itemInForm.putEndLastRow());
					}

				}
				else
				{
					string sNoVisibleNode = itemInForm.putNoVisibleNode(item);
					// Hidden items before any visible one get a row and cell of their own, but
					// only if they render something.
					if (isFirst && sNoVisibleNode != string.Empty)
					{
						sbItems.Append(itemInForm.putStartRow());
						sbItems.Append(itemInForm.putStartCell());
						sbItems.Append(sNoVisibleNode);
						sbItems.Append(itemInForm.putEndCell());
						sbItems.Append(itemInForm.putEndRow());
					}
				}
			}
			// An empty result, for example from an empty collection, is replaced by
			// putTagsEmptyNode.
			if (String.IsNullOrEmpty(sbItems.ToString()))
				return itemInForm.putTagsEmptyNode();
			return sbItems.ToString();
		}

		/// <summary>
		/// Emits every item, hidden or not, in its own cell, and starts a new row at each NewRow
		/// item except the first. The outer row tags are always written, so an empty collection
		/// still yields one empty row.
		/// </summary>
		public static String putItemsInAbstractWebForm(IBaseCollection<IElementRelativePositionItem> itemCollection, ItemInForm itemInForm)
		{
			StringBuilder sbItems = new StringBuilder();
			sbItems.Append(WebLayoutHelper.BeginTableRow());
			bool isFirst = true;
			foreach (IElementRelativePositionItem item in itemCollection)
			{
				if (item.GetElementRelativePosition() == ElementRelativePositionEnum.NewRow && !isFirst)
				{
					sbItems.Append(WebLayoutHelper.EndTableRow());
					sbItems.Append(WebLayoutHelper.BeginTableRow());
				}

				sbItems.Append(WebLayoutHelper.BeginTableCell());
				sbItems.Append(itemInForm.putAbstractNode(item));
				sbItems.Append(WebLayoutHelper.EndTableCell());
				isFirst = false;
			}

			sbItems.Append(WebLayoutHelper.EndTableRow());

			return sbItems.ToString();
		}
	}
}
