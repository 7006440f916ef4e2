/*
 * Turns a form section's items into generated text. Each code-emitting method walks the items and
 * appends lines to a StringBuilder that the caller supplies, while ToHtml and ToAbstractLayout
 * pass the raw IItems to TabularWebFormHelper for layout markup. The item-level methods go through
 * GetIItems, which flattens nested containers into one list that is built on the first call and
 * then cached. GetVariables filters that list down to variables. Subclasses supply the items,
 * name, responsive sizes and model, and may wrap the HTML or add a table class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Factory;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils.Helpers;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonAttributesInFormSection : IK2BInstanceElementContainer, IItemContainer, ILayoutGenerator
	{
		public abstract IBaseCollection<CommonAttribute> GetAttributes();

		public abstract IBaseCollection<CommonGroup> GetGroups();

		public abstract string GetUniqueName();

		public abstract LanviRaResponsiveSizes GetLanviRaResponsiveSizes();

		public abstract IBaseCollection<IK2BInstanceElement> IItems
		{
			get;
		}

		/// <summary>
		/// Flattened item list, null until GetIItems first runs and never rebuilt afterwards, so
		/// later changes to IItems are not picked up.
		/// </summary>
		private IBaseCollection<IElementRelativePositionItem> _items;

		protected abstract KBModel GetModel();

		/// <summary>
		/// Generates the link expressions of the items that have a link
		/// </summary>
		public void LinkExpressions(StringBuilder sb)
		{
			// Walks the flattened list, so items inside nested containers also contribute link
			// lines, and items without a link are skipped.
			foreach (IBaseItem item in this.GetIItems())
			{
				if (item.GetLink() != null)
				{
					sb.AppendLine(item.GetLink().LinkExpression(item.GetBaseItemName())); ;
				}
			}
		}

		/// <summary>
		/// Creates the variables that defines the code for this section
		/// </summary>
		public void DefineVariables(IDictionary<string, string> varDefinitions)
		{
			foreach (CommonVariableInFormSection var in GetVariables())
			{
				var.DefineVariable(varDefinitions);
			}
		}

		/// <summary>
		/// Returns all the variables from the section
		/// </summary>
		public IBaseCollection<CommonVariableInFormSection> GetVariables()
		{
			// Keeps only the flattened items that report GetIsVariable, in list order.
			var varList = new BaseCollection<CommonVariableInFormSection>();

			foreach (IElementRelativePositionItem item in GetIItems())
			{
				if (item.GetIsVariable())
				{
					varList.Add(item as CommonVariableInFormSection);
				}
			}

			return varList;
		}

		public IList<IElementRelativePositionItem> GetIItems()
		{
			// Position items are kept as they are, containers add whatever their own GetIItems
			// returns, and any other elements are dropped. For example, IItems [a, container(b,
			// c)] gives [a, b, c].
			if (this._items == null)
			{
				this._items = new BaseCollection<IElementRelativePositionItem>();
				foreach (IK2BInstanceElement item in this.IItems)
				{
					if (item is IElementRelativePositionItem)
					{
						this._items.Add(item as IElementRelativePositionItem);
					}
					else if (item is IItemContainer)
					{
						this._items.AddRange((item as IItemContainer).GetIItems());
					}
				}
			}
			return this._items;
		}
		public IEnumerable<CommonLineSeparator> GetLineSeparators()
		{
			List<CommonLineSeparator> lineSeparators = new List<CommonLineSeparator>();
			// Only containers add separators, and directly held items add none; a null IItems
			// yields an empty list.
			if (this.IItems != null)
			{
				foreach (IK2BInstanceElement item in this.IItems)
				{
					if (item is IItemContainer)
					{
						lineSeparators.AddRange((item as IItemContainer).GetLineSeparators());
					}
				}

			}
			return lineSeparators;
		}

		public void RulesCode(StringBuilder sb)
		{
			foreach (CommonVariableInFormSection item in GetVariables())
			{
				// The null-conditional call skips variables that have no prompt.
				item.GetPrompt()?.RulesCode(item.VariableName, sb);
			}
		}
		public void ItemsStartValues(StringBuilder sb)
		{
			foreach (CommonVariableInFormSection itemWith in this.GetVariables())
			{
				//If the start value is not set, dont generate no value assignments
				if (!string.IsNullOrEmpty(itemWith.GetOnStartValue()))
				{
					// A variable named V with start value S produces the line "V = S".
					sb.AppendLine(string.Format("{0} = {1}", itemWith.VariableName, itemWith.GetOnStartValue()));
				}
			}
		}


		public void ItemsStartCode(StringBuilder sb)
		{
			// Every flattened item emits its start code, not only variables, in list order.
			foreach (IElementRelativePositionItem item in GetIItems()) 
			{
				item.ItemStartCode(sb);
			}
		}

		public void ItemsRefreshCode(StringBuilder sb)
		{
			foreach (CommonVariableInFormSection itemWith in GetVariables())
			{
				//Defaut value is an empty string, so basically doesn't generate code to manage the Change of this variable
				if (itemWith.GetOnRefreshValue() != string.Empty)
				{
					sb.AppendLine(string.Format("{0} = {1}", itemWith.VariableName, itemWith.GetOnRefreshValue()));
				}
			}
			// After the refresh assignments, each data item with pills gets its outside-grid pill
			// initialization appended.
			var dataItems = GetIItems().OfType<IDataItemWithPills>();
			foreach (var dataItem in dataItems)
			{
				DataItemWithPillsHelper.AppendPillOusideGridInitialization(dataItem, sb);

			}

		}

		public void ItemsLoadCode(StringBuilder sb)
		{
			// Selects items by their actual type here rather than through GetIsVariable.
			foreach (CommonVariableInFormSection cv in GetIItems().OfType<CommonVariableInFormSection>())
			{
				cv.ItemLoadCode(sb);
			}
		}

		public bool HasContextualHelp				
		{
			get
			{
				// Becomes true as soon as one flattened item has a non-empty contextual help
				// value, and is false for an empty section.
				foreach (IElementRelativePositionItem item in GetIItems())
				{
					if (!string.IsNullOrEmpty(item.GetContextualHelpValue()))
					{
						return true;
					}
				}
				return false;
			}
		}

		protected virtual void GenerateBeginToHTml(StringBuilder sb)
		{
			
		}

		protected virtual void GenerateEndToHTml(StringBuilder sb)
		{
			// Nothing by default
		}

		public string ToHtml(ItemInForm itemInForm)
		{
			StringBuilder sb = new StringBuilder();
			// The subclass hooks wrap the section markup, and the base versions write nothing.
			this.GenerateBeginToHTml(sb);
			sb.Append(TabularWebFormHelper.PutSection(this.IItems, itemInForm));
			this.GenerateEndToHTml(sb);
			return sb.ToString();
		}

		public string ToAbstractLayout(ItemInForm itemInForm)
		{
			// The default table name is "Table" followed by the unique name, with an empty theme
			// class.
			return this.ToAbstractLayout("Table" + this.GetUniqueName(), itemInForm, String.Empty);
		}

		public string ToAbstractLayout(string tableName, ItemInForm itemInForm, string themeClass)
		{
			StringBuilder sb = new StringBuilder();
			// The theme class is merged with the subclass table class through AddUniqueWord before
			// it reaches the helper.
			TabularWebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, this.GetLanviRaResponsiveSizes(), this.IItems, sb, itemInForm, LanviRa.Utils.Helpers.UniqueWordList.AddUniqueWord(themeClass, this.GetAbstractLayoutTableClass()));
			return sb.ToString();
		}

		/// <summary>
		/// The base supplies null, and subclasses override this to name an extra class for the
		/// layout table.
		/// </summary>
		protected virtual string GetAbstractLayoutTableClass()
		{
			return null;
		}
	}
}
