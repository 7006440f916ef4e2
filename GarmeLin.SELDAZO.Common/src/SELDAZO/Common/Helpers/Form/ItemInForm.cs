/*
 * Base renderer that PutItemsInForm calls to emit each item and the HTML table markup around it:
 * rows, cells with an optional colspan, descriptions and hidden items. Subclasses override single
 * pieces to change the markup or the attributes handed to the item. The default renderer is a
 * shared instance created on first access. Item output goes through the item's HtmlValue,
 * HtmlDescription or AbstractLayoutValue, each given an empty attribute dictionary.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common.Helpers.Form
{
	public class ItemInForm
	{
		private static ItemInForm _itemInForm;

		protected ItemInForm()
		{
		}

		public static ItemInForm GetItemInForm
		{
			get
			{
				if (_itemInForm == null)
				{
					_itemInForm = new ItemInForm();
				}

				return _itemInForm;
			}
		}

		public virtual string putNode(IElementRelativePositionItem item)
		{
			Dictionary<string, object> formAttributes = new Dictionary<string, object>();
			return item.HtmlValue(formAttributes);
		}

		public virtual string putAbstractNode(IElementRelativePositionItem item)
		{
			Dictionary<string, object> formAttributes = new Dictionary<string, object>();
			return item.AbstractLayoutValue(formAttributes);
		}

		/// <summary>
		/// Called for hidden items. The default emits the same HtmlValue as putNode, so a subclass
		/// must override it to change what hidden items render.
		/// </summary>
		public virtual string putNoVisibleNode(IElementRelativePositionItem item)
		{
			Dictionary<string, object> formAttributes = new Dictionary<string, object>();
			return item.HtmlValue(formAttributes);
		}

		public virtual string putNodeDescription(IElementRelativePositionItem item)
		{
			Dictionary<string, object> formAttributes = new Dictionary<string, object>();
			return item.HtmlDescription(formAttributes);
		}

		public virtual bool isVisible(IElementRelativePositionItem item)
		{
			return item.GetVisible();
		}

		public virtual string putStartRow()
		{
			return "<TR>";
		}

		public virtual string putEndRow()
		{
			return "</TR>";
		}

		public virtual string putEndLastRow()
		{
			return "</TR>";
		}

		public virtual string putStartCell()
		{
			return "<TD>";
		}

		public virtual string putStartCell(int colSpan)
		{
			// For a colSpan of 3 this yields <TD colspan="3" >.
			return "<TD colspan=\"" + colSpan.ToString() + "\" >";
		}

		public virtual string putEndCell()
		{
			return "</TD>";
		}

		/// <summary>
		/// putItems returns this in place of an empty result.
		/// </summary>
		public virtual string putTagsEmptyNode()
		{
			return "";
		}

		public virtual string NoSkipFirstNode()
		{
			return "";
		}

		public virtual bool hasEditableVariables()
		{
			return false;
		}
	}
}
