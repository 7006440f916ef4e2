/*
 * Renders one form column either as an HTML cell or as an abstract-layout table cell with
 * responsive sizes, and gathers nested positioned items and line separators from its contents.
 * Subclasses supply the size, alignment, items, groups and unique name.
 */
using System.Collections.Generic;
using System.Text;

using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonColumn : IItemContainer, ILayoutGenerator, IK2BInstanceElementContainer
	{
		#region Properties

		public abstract IBaseCollection<IK2BInstanceElement> IItems { get; }

		public abstract string GetWidth();
		public abstract string GetHeight();
		public abstract string GetAlign();
		public abstract string GetVerticalAlign();
		public abstract IBaseCollection<CommonGroup> GetGroups();
		public abstract LanviRaResponsiveSizes GetLanviRaResponsiveSizes();
		public abstract string GetUniqueName();

		#endregion

		#region Implementations

		/// <summary>
		/// Wraps the section built from IItems between cell start and end markup that carries this
		/// column's alignment and size.
		/// </summary>
		public string ToHtml(ItemInForm itemInForm)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(WebFormHelper.BeginCell(GetAlign(), GetVerticalAlign(), GetWidth(), GetHeight()));
			sb.Append(HtmlContent(itemInForm));
			sb.Append(WebFormHelper.EndCell());

			return sb.ToString();
		}

		public string ToAbstractLayout(ItemInForm itemInForm)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginTableCell());
			// The section's name is "Table" followed by the unique name; a unique name Col1 gives
			// TableCol1.
			TabularWebFormHelper.GenerateResponsiveAttributesInFormSection("Table" + GetUniqueName(), GetLanviRaResponsiveSizes(), IItems, sb, itemInForm);
			sb.Append(WebLayoutHelper.EndTableCell());

			return sb.ToString();
		}

		private string HtmlContent(ItemInForm itemInForm)
		{
			return TabularWebFormHelper.PutSection(IItems, itemInForm);
		}

		/// <summary>
		/// Flattens depth-first: positioned items are added directly and not searched further,
		/// containers contribute their own flattened items, and any other element is skipped.
		/// </summary>
		public IList<IElementRelativePositionItem> GetIItems()
		{
			List<IElementRelativePositionItem> itemList = new List<IElementRelativePositionItem>();
			foreach (IK2BInstanceElement element in IItems)
			{
				if (element is IElementRelativePositionItem)
				{
					itemList.Add(element as IElementRelativePositionItem);
				}
				else if (element is IItemContainer)
				{
					itemList.AddRange((element as IItemContainer).GetIItems());
				}
			}
			return itemList;
		}

		/// <summary>
		/// Collects separators only from nested containers; a null IItems yields an empty list.
		/// </summary>
		public IEnumerable<CommonLineSeparator> GetLineSeparators()
		{
			var lineSeparatorList = new List<CommonLineSeparator>();
			if (IItems != null)
			{
				foreach (IK2BInstanceElement element in IItems)
				{
					if (element is IItemContainer)
					{
						lineSeparatorList.AddRange((element as IItemContainer).GetLineSeparators());
					}
				}
			}

			return lineSeparatorList;
		}

		#endregion
	}
}
