/*
 * Represents one tab page of form elements and renders them either as HTML sections or as a
 * responsive abstract-layout table. It also flattens its elements into positioned items and
 * collects line separators from nested containers, for callers that walk the whole form.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using System.Collections.Generic;
using System.Text;
using Artech.Genexus.Common;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonTab : IK2BInstanceElementContainer, IItemContainer, ILayoutGenerator
	{
		public abstract string GetDescription();
		public abstract LanviRaResponsiveSizes GetLanviRaResponsiveSizes();
		public abstract string GetUniqueName();
		public abstract IBaseCollection<IK2BInstanceElement> IItems { get; }

		public string ToHtml(ItemInForm itemInForm)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(TabularWebFormHelper.PutSection(IItems, itemInForm));

			return sb.ToString();
		}

		public string ToAbstractLayout(ItemInForm itemInForm)
		{
			StringBuilder sb = new StringBuilder();

			// The table name is "Table" plus the unique name, e.g. "TableGeneral".
			TabularWebFormHelper.GenerateResponsiveAttributesInFormSection("Table" + GetUniqueName(), GetLanviRaResponsiveSizes(), IItems, sb, itemInForm);

			return sb.ToString();
		}

		/// <summary>
		/// An element that is a positioned item is added as is. Only elements that are not are
		/// expanded as containers, recursively; any other element is dropped.
		/// </summary>
		public IList<IElementRelativePositionItem> GetIItems()
		{
			List<IElementRelativePositionItem> items = new List<IElementRelativePositionItem>();

			foreach (IK2BInstanceElement element in IItems)
			{
				if (element is IElementRelativePositionItem)
				{
					items.Add(element as IElementRelativePositionItem);
				}
				else if (element is IItemContainer)
				{
					items.AddRange((element as IItemContainer).GetIItems());
				}
			}

			return items;
		}

		/// <summary>
		/// Separators come only from nested containers; a null IItems gives an empty list.
		/// </summary>
		public IEnumerable<CommonLineSeparator> GetLineSeparators()
		{
			List<CommonLineSeparator> result = new List<CommonLineSeparator>() { };

			if (IItems != null)
			{
				foreach (IK2BInstanceElement item in IItems)
				{
					if (item is IItemContainer)
					{
						result.AddRange((item as IItemContainer).GetLineSeparators());
					}
				}
			}

			return result;
		}
	}
}
