/*
 * Builds abstract web form markup through WebLayoutHelper for two kinds of multi-value filter: a
 * multiple combo or list, and a tags collection. Callers fill a data struct with control names,
 * CSS classes, captions, images and event names. The public entry points pass that struct down to
 * private helpers, and each helper appends one region of the form to a shared StringBuilder in a
 * fixed order. Every action turns into an image when an image reference is given and into a button
 * otherwise. The result is returned as one string per filter.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils.Helpers;
using System.Collections.Generic;
using System.Text;
using Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes;

namespace Jalnora.SELDAZO.Common
{
    public class MultipleFilterHelper
	{

		#region MULTIPLE COMBO
		public const string TableDefaultClass = null;

		/// <summary>
		/// Passed by value to each helper, so changes made inside a helper never reach the caller.
		/// Unset strings stay null and unset flags stay false. The flags choose which optional
		/// parts are emitted and which grid base class is used.
		/// </summary>
		public struct MultipleComboFilterData
		{
			//Control classes
			public string ComboGridClass;
			public string ComboLabelItemToSelectClass;
			public string ComboTableItemsToSelectContainerClass;
			public string ComboListFilterVariableClass;
			public string GenerateClearSelectionActionClass;
			public string ComboTableListContainerClass;
			public string ComboMainTableClass;
			public string ComboTableContainerClass;
			public string ComboTitleClass;
			public string ComboTableFilterTitleClass;


			//control names
			public string ComboMainTableControlName;
			public string ComboGridControlName;
			public string ComboTableListContainerControlName;
			public string ComboTableContainerControlName;
			public string ComboActionClearListControlName;
			public string ComboLabelItemToSelectControlName;
			public string ComboTableItemsToSelectContainerControlName;
			public string ComboTableFilterTitleControlName;
			public string ComboValuesLabelControlName;
			public string ComboExpandLabelControlName;
			public string itemContainerControlName;


			public string ComboSelectedItemVariable;
			public string variableName;
			public string ComboListFilterVariable;

			//Control attributes
			public bool isMultipleCombo;
			public bool isMultipleList;
			public bool shouldGenerateMultipleComboSearchInList;

			public bool FiltersComboGenerateClearSelectionAction;
			public KBObjectReference FiltersGenerateClearSelectionActionImage;
			public string ComboGenerateClearSelectionActionCaption;
			public string GenerateClearSelectionActionAlternateText;
			public string GenerateClearSelectionActionTooltip;

			public string ComboSearchInListInviteMessage;

			public string ComboExpandLabelCaption;
			public string ToggleListEventName;
			public string ClearListActionEventName;
		}

		/// <summary>
		/// Emits only the list region (optional search field, optional clear action, grid), with no
		/// title and no surrounding table.
		/// </summary>
		public static string GetAbstractWebFormMultipleListFilter(MultipleComboFilterData filterData)
		{
			StringBuilder sb = new StringBuilder();

			GenerateMultipleComboFilterListAbstractForm(sb, filterData);
			
			return sb.ToString();
		}

		/// <summary>
		/// Puts a two-row responsive table inside the main section. The first row holds the title
		/// with its expand label. The second row holds the same list region that
		/// GetAbstractWebFormMultipleListFilter emits.
		/// </summary>
		public static string GetAbstractWebFormMultipleComboFilter(MultipleComboFilterData filterData)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginSection(filterData.ComboMainTableControlName, filterData.ComboMainTableClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			{
				// The container class is concatenated as it is, so a null ComboTableContainerClass
				// gives the class string " ControlBeautify_ParentCollapsableTable" with a leading
				// space.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, filterData.ComboTableContainerControlName, filterData.ComboTableContainerClass + " ControlBeautify_ParentCollapsableTable"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				GenerateMultipleComboFilterTitleAbstractForm(sb, filterData);
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());


				Dictionary<string, object> propertiesMainSectionComunTitleText = new Dictionary<string, object>();
				propertiesMainSectionComunTitleText["labelPosition"] = "None";

				GenerateMultipleComboFilterListAbstractForm(sb, filterData);

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
			}
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Emits in this order, each in its own section item: the search variable when
		/// shouldGenerateMultipleComboSearchInList is set, the clear action when
		/// FiltersComboGenerateClearSelectionAction is set, and then the grid, which is always
		/// emitted.
		/// </summary>
		private static void GenerateMultipleComboFilterListAbstractForm(StringBuilder sb, MultipleComboFilterData filterData)
		{
			sb.Append(WebLayoutHelper.BeginSection(filterData.ComboTableListContainerControlName, filterData.ComboTableListContainerClass));
			if (filterData.shouldGenerateMultipleComboSearchInList)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["labelPosition"] = "None";
				// At this point the dictionary holds only labelPosition, so the Add calls inside
				// SetEditControlInfo do not collide. The invite message is added afterwards, and
				// only when it has non-whitespace characters.
				SetEditControlInfo(properties);
				if (!string.IsNullOrWhiteSpace(filterData.ComboSearchInListInviteMessage))
					properties["inviteMessage"] = filterData.ComboSearchInListInviteMessage;

				sb.Append(WebLayoutHelper.Variable(filterData.ComboListFilterVariable, filterData.ComboListFilterVariableClass, null, properties));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			if (filterData.FiltersComboGenerateClearSelectionAction)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());

				AppendAbstractClearAction(sb, filterData);
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			sb.Append(WebLayoutHelper.BeginSectionItem());
			AppendMultipleComboOrListGrid(sb, filterData);
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
		}

		/// <summary>
		/// The values label and the expand label both carry ToggleListEventName, so clicking either
		/// one fires the same toggle event. Both also use ComboTitleClass.
		/// </summary>
		private static void GenerateMultipleComboFilterTitleAbstractForm(StringBuilder sb, MultipleComboFilterData filterData)
		{
			Dictionary<string, object> propertiesMainSectionComunTitleText = new Dictionary<string, object>() { { "Event", filterData.ToggleListEventName } };

			Dictionary<string, object> propertiesMainSectionExpandTitle = new Dictionary<string, object>()
				{
					{ "GxFormat", (int)eTextBlockFormat.Normal },
					{ "Event", filterData.ToggleListEventName }
				};

			MultipleComboTitleAbstractForm(filterData.ComboTableFilterTitleControlName, filterData.ComboTableFilterTitleClass, filterData.ComboValuesLabelControlName, filterData.ComboTitleClass, filterData.ComboExpandLabelControlName, filterData.ComboTitleClass,
				filterData.ComboExpandLabelCaption, propertiesMainSectionComunTitleText, propertiesMainSectionExpandTitle, sb);
		}

		/// <summary>
		/// Builds a grid whose single cell holds an item section with three items: the
		/// selected-item variable labelled on the left, the value variable with no label and
		/// InputType Values, and the item label text block with an empty caption.
		/// </summary>
		private static void AppendMultipleComboOrListGrid(StringBuilder sb, MultipleComboFilterData filterData)
		{
			Dictionary<string, object> labelProperties = new Dictionary<string, object>();
			labelProperties["labelPosition"] = "Left";

			// For example, isMultipleCombo with ComboGridClass X gives "K2BT_MFCL X". With neither
			// flag set, the base class is null and the result is " X".
			var gridClass = GetMultipleFilterGridBaseClass(filterData) + " " + filterData.ComboGridClass;

			sb.Append(WebLayoutHelper.BeginGrid(filterData.ComboGridControlName, gridClass, null, "", ""));
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, filterData.ComboTableItemsToSelectContainerControlName, filterData.ComboTableItemsToSelectContainerClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginSection(filterData.itemContainerControlName, "K2BT_MultipleFilterItem"));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.Variable(filterData.ComboSelectedItemVariable, null, null, null, labelProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("labelPosition", "None");
			dictionary.Add("InputType", ATT.InputType_Enum.Values);
			sb.Append(WebLayoutHelper.Variable(filterData.variableName, null, null, null, dictionary));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(filterData.ComboLabelItemToSelectControlName, filterData.ComboLabelItemToSelectClass, ""));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());
		}

		/// <summary>
		/// isMultipleCombo is tested first, so it wins when both flags are set.
		/// </summary>
		private static string GetMultipleFilterGridBaseClass (MultipleComboFilterData filterData)
		{
			if (filterData.isMultipleCombo)
				return "K2BT_MFCL";

			if (filterData.isMultipleList)
				return "K2BT_MFLG";

			return null;
		}

		/// <summary>
		/// Maps the clear-selection fields onto the shared action builder. The clear action becomes
		/// an image when FiltersGenerateClearSelectionActionImage is set and a button otherwise.
		/// </summary>
		private static void AppendAbstractClearAction(StringBuilder sb, MultipleComboFilterData filterData)
		{
			AppendActionAbstractWebForm(sb,
				filterData.ComboActionClearListControlName,
				filterData.FiltersGenerateClearSelectionActionImage,
				filterData.GenerateClearSelectionActionClass,
				filterData.ComboGenerateClearSelectionActionCaption,
				filterData.GenerateClearSelectionActionAlternateText,
				filterData.GenerateClearSelectionActionTooltip,
				filterData.ClearListActionEventName);
		}

		/// <summary>
		/// Uses Add, so it throws if the dictionary already has ControlType, EditAutocomplete or
		/// InputType; call it only on a fresh dictionary. Public: part 008's filters set their edit controls through it.
		/// </summary>
		public static void SetEditControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)eControlType.Edit);
			properties.Add("EditAutocomplete", (int)eAutocomplete.No);
			properties.Add("InputType", (int)eInputType.TEXT);
		}

		#endregion

		#region MULTIPLE TAGS COLLECTION
		/// <summary>
		/// Every property dictionary here is handed to WebLayoutHelper as it is. The remove action
		/// has no tooltip field of its own.
		/// </summary>
		public struct TagsCollectionAbstractFormData
		{
			public string containerId;
			public string containerClass;

			public string gridContainerId;
			public string gridContainerClall;
			public string gridId;
			public string gridClass;
			public Dictionary<string, object> gridProperties;

			public string responsiveTableId;
			public string responsiveTableClass;


			public string tagsCollectionId;
			public string tagsCollectionClass;
			public string tagsSelectedId;
			public string tagsSelectedClass;


			public string descVariableId;
			public string descVariableClass;
			public Dictionary<string, object> descVariableProperties;


			public string valueVariableId;
			public string valueVariableClass;
			public Dictionary<string, object> valueVariableProperties;


			public string itemsToSelectId;
			public string itemsToSelectClass;

			public string actualVariableId;
			public string actualVariableClass;
			public Dictionary<string, object> actualVariableProperties;


			public string removeItemId;
			public KBObjectReference removeItemImage;
			public string removeItemClass;
			public string removeItemCaption;
			public string removeItemAlternateText;
			public string removeItemEventName;

			public string addItemId;
			public KBObjectReference addItemImage;
			public string addItemClass;
			public string addItemCaption;
			public string addItemAlternateText;
			public string addItemTooltip;
			public string addItemEventName;
		}

		public static string GetAbstractWebFormTagsCollectionFilter(TagsCollectionAbstractFormData data)
		{
			StringBuilder sb = new StringBuilder();

			AppendTagsCollectionAbstractForm(data, sb);

			return sb.ToString();
		}

		/// <summary>
		/// Nests a container section, grid, responsive table, row and cell, and inside them a tags
		/// collection section with two items. The first item is the selected tag: the remove action
		/// plus the description and value variables. The second is the items to select: the current
		/// variable and the add action. The brace blocks are only visual grouping; the element
		/// nesting follows the Begin and End calls.
		/// </summary>
		private static void AppendTagsCollectionAbstractForm(TagsCollectionAbstractFormData data, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginSection(data.containerId, data.containerClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			{
				// Unlike the combo grid, this grid receives gridProperties as extra properties.
				sb.Append(WebLayoutHelper.BeginGrid(data.gridId, data.gridClass, null, "", "", data.gridProperties));
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, data.responsiveTableId, data.responsiveTableClass));
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					{
						sb.Append(WebLayoutHelper.BeginTableCell());
						{
							sb.Append(WebLayoutHelper.BeginSection(data.tagsCollectionId, data.tagsCollectionClass));
							sb.Append(WebLayoutHelper.BeginSectionItem());
							{
								sb.Append(WebLayoutHelper.BeginSection(data.tagsSelectedId, data.tagsSelectedClass));
								sb.Append(WebLayoutHelper.BeginSectionItem());
								// removeItemAlternateText is passed both as the alternate text and
								// as the tooltip.
								AppendActionAbstractWebForm(sb, data.removeItemId, data.removeItemImage, data.removeItemClass, data.removeItemCaption, data.removeItemAlternateText, data.removeItemAlternateText, data.removeItemEventName);
								sb.Append(WebLayoutHelper.EndSectionItem());

								sb.Append(WebLayoutHelper.BeginSectionItem());
								sb.Append(WebLayoutHelper.Variable(data.descVariableId, data.descVariableClass, "", null, data.descVariableProperties));
								sb.Append(WebLayoutHelper.EndSectionItem());


								sb.Append(WebLayoutHelper.BeginSectionItem());
								sb.Append(WebLayoutHelper.Variable(data.valueVariableId, data.valueVariableClass, null, null, data.valueVariableProperties));
								sb.Append(WebLayoutHelper.EndSectionItem());
								sb.Append(WebLayoutHelper.EndSection());
								sb.Append(WebLayoutHelper.EndSectionItem());

								sb.Append(WebLayoutHelper.BeginSectionItem());
								sb.Append(WebLayoutHelper.BeginSection(data.itemsToSelectId, data.itemsToSelectClass));
								sb.Append(WebLayoutHelper.BeginSectionItem());
								sb.Append(WebLayoutHelper.Variable(data.actualVariableId, data.actualVariableClass, null, null, data.actualVariableProperties));
								sb.Append(WebLayoutHelper.EndSectionItem());


								sb.Append(WebLayoutHelper.BeginSectionItem());
								AppendActionAbstractWebForm(sb, data.addItemId, data.addItemImage, data.addItemClass, data.addItemCaption, data.addItemAlternateText, data.addItemTooltip, data.addItemEventName);
								sb.Append(WebLayoutHelper.EndSectionItem());
								sb.Append(WebLayoutHelper.EndSection());
								sb.Append(WebLayoutHelper.EndSectionItem());


								sb.Append(WebLayoutHelper.EndSection());
							}
						}
					}
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndGrid());
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.EndSection());
		}

		/// <summary>
		/// Without an image, it emits a button with the caption and event, and the alternate text
		/// and tooltip are dropped. With an image, the image is referenced by its EntityKey, alt
		/// and title come from the alternate text and tooltip, and the caption is dropped. eventGX
		/// is set only when the event name is not empty.
		/// </summary>
		private static void AppendActionAbstractWebForm(StringBuilder sb, string actionControl, KBObjectReference actionImage, string actionClass, string actionCaption, string actionAlternateText, string actionTooltip, string eventName)
		{
			if (actionImage == null)
			{
				sb.Append(WebLayoutHelper.Button(actionControl, actionClass, actionCaption, eventName, null));
			}
			else
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = actionAlternateText;
				properties["title"] = actionTooltip;

				if (!string.IsNullOrEmpty(eventName))
				{
					properties["eventGX"] = eventName;
				}

				sb.Append(WebLayoutHelper.Image(actionControl, actionClass, actionImage.EntityKey.ToString(), properties));
			}
		}

		/// <summary>
		/// Emits a section with two items: a label text block with an empty caption, and an expand
		/// text block whose class list is expandClass with K2BT_MFCDA added through CssClasses.
		/// </summary>
		public static void MultipleComboTitleAbstractForm(string sectionId, string sectionClass, string labelId, string labelClass, string expandId, string expandClass, string expandCaption,
			Dictionary<string, object> labelProperties, Dictionary<string, object> expandProperties, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginSection(sectionId, sectionClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(labelId, labelClass, "", labelProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			CssClasses expandCssClasses = new CssClasses(expandClass);
			expandCssClasses.AddClass("K2BT_MFCDA");
			sb.Append(WebLayoutHelper.TextBlock(expandId, expandCssClasses.GetValueForWebFormProperty(), expandCaption, expandProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
		}
		#endregion
	}
}
