// CommonFilterAttribute (partial): members its other files (and CommonFilter) call: what kind of multiple
// filter it is, the names of its multiple-filter events, its action controls in the
// classic form, the multiple combo in the classic form and the tags collection in the abstract form, and the events
// and subroutine that keep a multiple filter's selection (the collection of selected values) up to date.
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract partial class CommonFilterAttribute
	{
		public bool IsMultipleCombo() => GetMultipleFilterType() == MultipleFilterType.MultipleCombo;

		public bool IsMultipleList() => GetMultipleFilterType() == MultipleFilterType.MultipleList;

		// EVENTS & SUBRS of the multiple filters
		public string MultipleComboRefreshLabelsEvent => "'" + GetName() + "_MultipleComboRefreshLabels'";

		public string TagsCollectionAddItemActionEvent => "'E_" + GetName() + "_TagsCollectionAddItem'";

		public string TagsCollectionRemoveItemActionEvent => "'E_" + GetName() + "_TagsCollectionRemoveItem'";

		/// <summary>A button, or an image raising the event when the settings give an image.</summary>
		private void AppendActionWebForm(StringBuilder sb, string actionControl, KBObjectReference actionImage, string actionClass, string actionCaption, string actionAlternateText, string actionTooltip, string eventName)
		{
			if (actionImage == null)
				sb.Append(WebForm.Button(actionControl, actionClass, actionCaption, eventName));
			else
				sb.Append(WebForm.Image(actionControl, actionClass, actionImage.EntityKey.ToString(), eventName, actionTooltip, new Dictionary<string, object> { { "alt", actionAlternateText } }));
		}

		/// <summary>The item of the values data provider's output SDT with that name.</summary>
		private SDTItem GetDataProviderSDTItemByName(string name)
		{
			SDT outputSDT = GetValuesDataProvider()?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(GetIK2BInstance().Model) as SDT;
			return outputSDT?.SDTStructure.Root.GetItem(name) as SDTItem;
		}

		/// <summary>The multiple combo in the classic form: the selected values label over a grid of the values, each with its check.</summary>
		private string GetWebFormMultipleComboFilter()
		{
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
			var sb = new StringBuilder();
			sb.Append(WebForm.BeginTable(MultipleComboMainTable, settings.GetPropertyValue<string>("MultipleFiltersComboMainTableClass")));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.TextBlock(MultipleComboValuesLabel, settings.GetPropertyValue<string>("MultipleFiltersComboTitleClass"), GetMultipleFiltersNoItemsSelectedLabel()));
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginFreeStyleGrid(MultipleComboGrid, settings.GetPropertyValue<string>("MultipleFiltersComboGridClass")));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.Variable(MultipleComboSelectedItemVariable, settings.GetPropertyValue<string>("MultipleFiltersComboLabelItemToSelectClass")));
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndFreeStyleGrid());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			return sb.ToString();
		}

		/// <summary>The tags collection in the abstract form: the same controls, classes and actions as in the classic form (GetWebFormTagsCollectionFilter).</summary>
		private string GetAbstractWebFormTagsCollectionFilter(Dictionary<string, object> properties)
		{
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
			UpdateProperties(properties, GetEffectiveThemeClass());
			var description = new Dictionary<string, object> { { "readonly", true } };
			MultipleFilterHelper.SetEditControlInfo(description);
			return MultipleFilterHelper.GetAbstractWebFormTagsCollectionFilter(new MultipleFilterHelper.TagsCollectionAbstractFormData
			{
				containerId = TagsCollectionTableContainer,
				containerClass = settings.GetPropertyValue<string>("MultipleFiltersTagsTableContainerClass"),
				gridContainerId = TagsCollectionTableGridContainer,
				gridContainerClall = settings.GetPropertyValue<string>("MultipleFiltersTagsGridContainerClass"),
				gridId = TagsCollectionGrid,
				gridClass = settings.GetPropertyValue<string>("MultipleFiltersTagsGridClass"),
				gridProperties = new Dictionary<string, object>(),
				responsiveTableId = TagsCollectionResponsiveTableInsideGrid,
				tagsCollectionId = TagsCollectionTableAllItems,
				tagsCollectionClass = settings.GetPropertyValue<string>("MultipleFiltersTagsTableAllItemsClass"),
				tagsSelectedId = TagsCollectionTableSelectedItemsContainer,
				tagsSelectedClass = settings.GetPropertyValue<string>("MultipleFiltersTagsTableSelectedItemsContainerClass"),
				descVariableId = MultipleTagsCollectionSelectedDescriptionVariable,
				descVariableClass = settings.GetPropertyValue<string>("MultipleFiltersTagsSelectedDescriptionVariableClass"),
				descVariableProperties = description,
				valueVariableId = MultipleTagsCollectionSelectedValueVariable,
				valueVariableClass = settings.GetPropertyValue<string>("MultipleFiltersTagsInvisibleSelectedValueClass"),
				valueVariableProperties = new Dictionary<string, object> { { "InputType", Artech.Genexus.Common.Properties.ATT.InputType_Enum.HIDDEN }, { "readonly", true } },
				itemsToSelectId = TagsCollectionTableItemsToSelect,
				itemsToSelectClass = settings.GetPropertyValue<string>("MultipleFiltersTagsItemsToSelectClass"),
				actualVariableId = GetName(),
				actualVariableClass = settings.GetPropertyValue<string>("MultipleFiltersTagsVariableClass"),
				actualVariableProperties = properties,
				removeItemId = TagsCollectionRemoveItemAction,
				removeItemImage = settings.GetPropertyValue<KBObjectReference>("RemoveMultipleFilterTagsActionImage"),
				removeItemClass = settings.GetPropertyValue<string>("RemoveMultipleFilterTagsActionClass"),
				removeItemCaption = settings.GetPropertyValue<string>("RemoveMultipleFilterTagsActionCaption"),
				removeItemAlternateText = settings.GetPropertyValue<string>("RemoveMultipleFilterTagsActionAlternateText"),
				removeItemEventName = TagsCollectionRemoveItemActionEvent,
				addItemId = TagsCollectionAddItemAction,
				addItemImage = settings.GetPropertyValue<KBObjectReference>("AddMultipleFilterTagsActionImage"),
				addItemClass = settings.GetPropertyValue<string>("AddMultipleFilterTagsActionClass"),
				addItemCaption = settings.GetPropertyValue<string>("AddMultipleFilterTagsActionCaption"),
				addItemAlternateText = settings.GetPropertyValue<string>("AddMultipleFilterTagsActionAlternateText"),
				addItemTooltip = settings.GetPropertyValue<string>("AddMultipleFilterTagsActionTooltip"),
				addItemEventName = TagsCollectionAddItemActionEvent,
			});
		}

		/// <summary>A report gets the selected values as the filter's own value (the collection as JSON).</summary>
		internal void GetMultipleReportArgumentInicializationCode(StringBuilder sb)
		{
			sb.AppendLine("&" + GetName() + " = &" + MultipleFilterSelectedItemsCollectionVariable + ".ToJson()");
		}

		/// <summary>
		/// The events of a multiple filter. A combo or list: open and close the list, clear the selection, a value's
		/// check adds it to or takes it from the selection, and the subroutine that shows the selection in the values
		/// label. Tags: the add action adds the typed value to the selection, the remove action takes the tag's value
		/// out. Each change refreshes the grid the filter belongs to.
		/// </summary>
		private void AppendMultipleFilterCode(StringBuilder sb)
		{
			if (GetFilterType() != FilterType.MultipleSelection)
				return;
			string selection = "&" + MultipleFilterSelectedItemsCollectionVariable;
			if (IsMultipleCombo() || IsMultipleList())
			{
				sb.AppendLine("Event " + MultipleComboToogleListEvent);
				sb.AppendLine("\t" + MultipleComboTableListContainer + ".Visible = not " + MultipleComboTableListContainer + ".Visible");
				sb.AppendLine("EndEvent");
				sb.AppendLine();
				sb.AppendLine("Event " + MultipleComboClearListActionEvent);
				sb.AppendLine("\t" + selection + ".Clear()");
				sb.AppendLine("\t" + MultipleComboGrid + ".Refresh()");
				sb.AppendLine("\tDo " + MultipleComboRefreshLabelsEvent);
				GetRelatedGrid().AppendForceRefresh(sb);
				sb.AppendLine("EndEvent");
				sb.AppendLine();
				sb.AppendLine("Event " + MultipleComboSelectedItemVariableClickEvent);
				sb.AppendLine("\tIf " + selection + ".IndexOf(&" + MultipleComboItemControlName + ") = 0");
				sb.AppendLine("\t\t" + selection + ".Add(&" + MultipleComboItemControlName + ")");
				sb.AppendLine("\tElse");
				sb.AppendLine("\t\t" + selection + ".RemoveItem(" + selection + ".IndexOf(&" + MultipleComboItemControlName + "))");
				sb.AppendLine("\tEndIf");
				sb.AppendLine("\tDo " + MultipleComboRefreshLabelsEvent);
				GetRelatedGrid().AppendForceRefresh(sb);
				sb.AppendLine("EndEvent");
				sb.AppendLine();
				sb.AppendLine("Sub " + MultipleComboRefreshLabelsEvent);
				sb.AppendLine("\tIf " + selection + ".Count = 0");
				sb.AppendLine("\t\t" + MultipleComboValuesLabel + ".Caption = " + LanviRa.Utils.Helpers.Strings.DelimitText(GetMultipleFiltersNoItemsSelectedLabel()));
				sb.AppendLine("\tElse");
				sb.AppendLine("\t\t" + MultipleComboValuesLabel + ".Caption = " + selection + ".ToJson()");
				sb.AppendLine("\tEndIf");
				sb.AppendLine("EndSub");
			}
			else if (GetMultipleFilterType() == MultipleFilterType.TagsCollection)
			{
				sb.AppendLine("Event " + TagsCollectionAddItemActionEvent);
				sb.AppendLine("\tIf not &" + GetName() + ".IsEmpty() and " + selection + ".IndexOf(&" + GetName() + ") = 0");
				sb.AppendLine("\t\t" + selection + ".Add(&" + GetName() + ")");
				sb.AppendLine("\tEndIf");
				sb.AppendLine("\t&" + GetName() + ".SetEmpty()");
				sb.AppendLine("\t" + TagsCollectionGrid + ".Refresh()");
				GetRelatedGrid().AppendForceRefresh(sb);
				sb.AppendLine("EndEvent");
				sb.AppendLine();
				sb.AppendLine("Event " + TagsCollectionRemoveItemActionEvent);
				sb.AppendLine("\t" + selection + ".RemoveItem(" + selection + ".IndexOf(&" + MultipleTagsCollectionSelectedValueVariable + "))");
				sb.AppendLine("\t" + TagsCollectionGrid + ".Refresh()");
				GetRelatedGrid().AppendForceRefresh(sb);
				sb.AppendLine("EndEvent");
			}
		}
	}
}
