/*
 * Wraps a collection of form items in a table, in one of two forms. ToHtml builds HTML rows with
 * PutItemsInForm.putItems inside a WebForm table, and ToAbstractLayout builds abstract layout with
 * putItemsInAbstractWebForm inside a responsive table that gets a numbered container name. Both
 * read the table theme class from the first item, which is cast to IK2BInstanceElement to reach
 * its item helper. The ItemInForm passed in decides how each row, cell and node is written. A
 * static counter shared by all instances numbers the containers.
 */
using System;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common.Helpers.Form
{
	public class TabularAttributesSectionComponent : ITabularSectionComponent, ILayoutGenerator
	{
		private readonly IBaseCollection<IElementRelativePositionItem> _Items;

		public string GetResponsiveSizesDescription()
		{
			return "Attributes Section";
		}

		/// <summary>
		/// The static counter makes container IDs unique across instances until
		/// ResetTableContainerIndex is called; it is not thread-safe.
		/// </summary>
		private static int _TableContainerIndex = 0;

		public static void ResetTableContainerIndex()
		{
			_TableContainerIndex = 0;
		}

		/// <summary>
		/// Post-increment hands out the current value and then advances, so calls after a reset
		/// give 0, 1, 2 in turn.
		/// </summary>
		private static int NextTableContainerIndex()
		{
			return _TableContainerIndex++;
		}

		public TabularAttributesSectionComponent(IBaseCollection<IElementRelativePositionItem> items)
		{
			_Items = items;
		}

		public String ToHtml(ItemInForm itemInForm)
		{
			// An empty collection returns an empty string, since the theme class is read from the
			// first item.
			if (_Items.Count == 0)
			{
				return string.Empty;
			}

			StringBuilder sbFormResult = new StringBuilder();
			sbFormResult.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, (_Items[0] as IK2BInstanceElement).GetInstance<IGetItemHelper>().GetItemHelper(_Items[0] as IK2BInstanceElement).StandardTableContainerThemeClass(_Items[0]), 0, 0, null));
			sbFormResult.Append(PutItemsInForm.putItems(_Items, itemInForm));
			sbFormResult.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());
			return sbFormResult.ToString();
		}

		/// <summary>
		/// Because of the early return, an empty collection does not use up a container index.
		/// </summary>
		public String ToAbstractLayout(ItemInForm itemInForm)
		{
			if (_Items.Count == 0)
			{
				return string.Empty;
			}

			StringBuilder sbFormResult = new StringBuilder();
			// Example: the first container built after a reset is TabularSectionItemContainer0.
			sbFormResult.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, string.Format("TabularSectionItemContainer{0}", NextTableContainerIndex().ToString()), (_Items[0] as IK2BInstanceElement).GetInstance<IGetItemHelper>().GetItemHelper(_Items[0] as IK2BInstanceElement).StandardTableContainerThemeClass(_Items[0])));
			// Unlike ToHtml, this output keeps hidden items and gives each item its own cell.
			sbFormResult.Append(PutItemsInForm.putItemsInAbstractWebForm(_Items, itemInForm));
			sbFormResult.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

			return sbFormResult.ToString();
		}
	}
}
