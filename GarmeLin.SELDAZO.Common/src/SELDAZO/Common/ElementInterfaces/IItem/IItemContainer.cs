// Its callers are the item containers (CommonFilter, CommonAttributesInFormSection, CommonGroup, CommonTab, the pattern levels).
using System.Collections.Generic;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common.ElementInterfaces.IItem
{
	/// <summary>
	/// An element that holds positioned items and the line separators between them.
	/// </summary>
	public interface IItemContainer
	{
		IList<IElementRelativePositionItem> GetIItems();
		IEnumerable<CommonLineSeparator> GetLineSeparators();
	}
}
