/*
 * Builds web form markup for filter controls and registers the variables a generated web panel
 * needs for one filter. GetWebFormTagsCollectionFilter nests tables inside a free-style grid to
 * lay out a tags-style multiple-value filter, taking every class name and the column count from
 * the general settings of the instance's model. The two row generators render one control per
 * optional filter row, named after the filter plus the row number. DefineVariable,
 * DefineVariableForReport and the range helpers all write into the same caller-supplied
 * varDefinitions dictionary through Helper.AddVariable. Which variables get added depends on the
 * based-on type, date granularity, filter type, collection flag and data source.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Variables = Artech.Genexus.Common.Helpers.Variables;
using BasedOnType = Artech.Genexus.Common.Parts.SDT.BasedOnReference.BasedOnType;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract partial class CommonFilterAttribute : BaseVariableElement, IComparable<CommonFilterAttribute>, IElementRelativePositionItem, IBaseItem, Jalnora.SELDAZO.Common.ControlInfoHelpers.IDataItemWithControlInfo, Jalnora.SELDAZO.Common.IFilterAttribute, Jalnora.SELDAZO.Common.IVariableInWebForm, Jalnora.SELDAZO.Common.Helpers.IDataItemWithPills
	{
		/// <summary>
		/// Produces the tags layout as nested blocks: container table, grid container table,
		/// free-style grid, all-items table, then two cells holding the selected-items table and
		/// the items-to-select table. Every Begin call has a matching End call in reverse order
		/// further down, so any added cell or table must keep that pairing or the markup nesting
		/// breaks.
		/// </summary>
		private string GetWebFormTagsCollectionFilter()
		{
			StringBuilder sb = new StringBuilder();
			// Settings come from the model of the owning instance; all CSS classes and the grid
			// column count below are read from this one object.
			SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable(TagsCollectionTableContainer, generalSettings.GetPropertyValue<string>("MultipleFiltersTagsTableContainerClass")));
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable(TagsCollectionTableGridContainer, generalSettings.GetPropertyValue<string>("MultipleFiltersTagsGridContainerClass")));
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			// The free-style grid gets its column count from the MultipleFiltersTagsColumns
			// setting rather than a fixed value.
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(TagsCollectionGrid, generalSettings.GetPropertyValue<string>("MultipleFiltersTagsGridClass"), columns: generalSettings.GetPropertyValue<int>("MultipleFiltersTagsColumns")));
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable(TagsCollectionTableAllItems, generalSettings.GetPropertyValue<string>("MultipleFiltersTagsTableAllItemsClass")));
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable(TagsCollectionTableSelectedItemsContainer, generalSettings.GetPropertyValue<string>("MultipleFiltersTagsTableSelectedItemsContainerClass")));
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			// The remove action sits in the first cell of the selected-items row, before the
			// description and hidden value cells.
			AppendTagsCollectionRemoveItemActionWebForm(sb, generalSettings);
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			// The read-only properties go through MultipleFilterHelper.SetEditControlInfo before
			// use, so that helper can add further control entries to this dictionary.
			Dictionary<string, object> prop = new Dictionary<string, object> { { "readonly", true } };
			MultipleFilterHelper.SetEditControlInfo(prop);
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.Variable(MultipleTagsCollectionSelectedDescriptionVariable, generalSettings.GetPropertyValue<string>("MultipleFiltersTagsSelectedDescriptionVariableClass"), properties: prop));
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			// The selected value is carried in a hidden, read-only input next to the visible
			// description, so the value and its text stay in the same row.
			Dictionary<string, object> invisibleValueProp = new Dictionary<string, object> { { "InputType", Artech.Genexus.Common.Properties.ATT.InputType_Enum.HIDDEN }, { "readonly", true } };
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.Variable(MultipleTagsCollectionSelectedValueVariable, generalSettings.GetPropertyValue<string>("MultipleFiltersTagsInvisibleSelectedValueClass"), properties: invisibleValueProp));
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable(TagsCollectionTableItemsToSelect, generalSettings.GetPropertyValue<string>("MultipleFiltersTagsItemsToSelectClass")));
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			Dictionary<string, object> controlProperties = new Dictionary<string, object>();
			// Properties are first filled from the effective theme class; the checks after this
			// only add keys that are still absent, so theme or control-info values take precedence
			// over these defaults.
			UpdateProperties(controlProperties, GetEffectiveThemeClass());
			if (!controlProperties.ContainsKey("USE_DATEPICKER"))
			{
				controlProperties.Add("USE_DATEPICKER", GetDatePicker());
			}

			// FLAT_DATEPICKER is only added when the date picker is on. For example, GetDatePicker
			// true with no FLAT_DATEPICKER key adds GetDisplayFlat(); with GetDatePicker false the
			// key stays absent.
			if (GetDatePicker() && !controlProperties.ContainsKey("FLAT_DATEPICKER"))
			{
				controlProperties.Add("FLAT_DATEPICKER", GetDisplayFlat());
			}
			// The invite message is added only when none is set yet and GetInviteMessage returns a
			// non-empty string; an empty message leaves the dictionary unchanged.
			if (!controlProperties.ContainsKey("inviteMessage") && (!string.IsNullOrEmpty(this.GetInviteMessage())))
			{
				controlProperties["inviteMessage"] = GetInviteMessage();
			}
			// The input control itself is the filter variable named GetName(), placed in the
			// items-to-select table.
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.Variable(GetName(), generalSettings.GetPropertyValue<string>("MultipleFiltersTagsVariableClass"), properties: controlProperties));
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTableCell());
			// The add action follows the input in the same row, so it appears to the right of the
			// value being added.
			AppendTagsCollectionAddItemActionWebForm(sb, generalSettings);
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());
			return sb.ToString();


		}
		/// <summary>
		/// Reads the image, class, caption, alternate text and tooltip settings with the
		/// AddMultipleFilterTags prefix and hands them, with the add event, to AppendActionWebForm,
		/// which writes into the same builder.
		/// </summary>
		private void AppendTagsCollectionAddItemActionWebForm(StringBuilder sb, SELDAZOGeneralSettings generalSettings)
		{
			AppendActionWebForm(sb, TagsCollectionAddItemAction, generalSettings.GetPropertyValue<KBObjectReference>("AddMultipleFilterTagsActionImage"), generalSettings.GetPropertyValue<string>("AddMultipleFilterTagsActionClass"),
					generalSettings.GetPropertyValue<string>("AddMultipleFilterTagsActionCaption"), generalSettings.GetPropertyValue<string>("AddMultipleFilterTagsActionAlternateText"), generalSettings.GetPropertyValue<string>("AddMultipleFilterTagsActionTooltip"), TagsCollectionAddItemActionEvent);
		}
		/// <summary>
		/// Counterpart of the add helper: reads the RemoveMultipleFilterTags settings and passes
		/// them with the remove event to AppendActionWebForm.
		/// </summary>
		private void AppendTagsCollectionRemoveItemActionWebForm(StringBuilder sb, SELDAZOGeneralSettings generalSettings)
		{
			AppendActionWebForm(sb, TagsCollectionRemoveItemAction, generalSettings.GetPropertyValue<KBObjectReference>("RemoveMultipleFilterTagsActionImage"), generalSettings.GetPropertyValue<string>("RemoveMultipleFilterTagsActionClass"),
					generalSettings.GetPropertyValue<string>("RemoveMultipleFilterTagsActionCaption"), generalSettings.GetPropertyValue<string>("RemoveMultipleFilterTagsActionAlternateText"), generalSettings.GetPropertyValue<string>("RemoveMultipleFilterTagsActionAlternateText"), TagsCollectionRemoveItemActionEvent);
		}
		/// <summary>
		/// Generates the filter control for the variable
		/// with the specified N° or row
		/// </summary>
		/// <param name="row">N° of row</param>
		/// <returns>Filter text generated</returns>
		internal string GenerateAdvancedFiltersControlForRow(int row)
		{
			// Unlike GenerateHTMLAdvancedFiltersControlForRow, this variant converts dynamic
			// control info to static and renders through WebLayoutHelper instead of WebForm.
			Dictionary<string, object> controlProperties = new Dictionary<string, object>();
			ITabularSectionThemeHelper iIGetItemHelper = GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement);
			UpdateProperties(controlProperties, this.GetEffectiveThemeClass());
			// Dynamic combo or radio controls become static ones here, dropping their
			// data-provider keys, so the per-row control carries no data-source settings.
			TransformDynamicControlInfoToStatic(controlProperties);
			// The theme class merges the item's own class with the standard class the tabular
			// section helper returns, computed from an empty properties dictionary.
			string themeClass = Helper.MergeProperty(GetThemeClass(), iIGetItemHelper.StandardThemeClass(new Dictionary<string, object>(), this));
			// The label position is forced after UpdateProperties, so any label setting from the
			// theme is overridden for row controls.
			controlProperties["labelPosition"] = "None";
			// The row control name is the filter name plus the row; for a filter named Country and
			// row 2 it is Country_2.
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameForOptionalFilterRow(row), themeClass, properties: controlProperties);
		}

		/// <summary>
		/// Edits the dictionary in place. Without a ControlType key nothing happens. The stored
		/// value is unboxed as int, so it must hold an int. For DynamicComboBox the type becomes
		/// ComboBox, transform is set, and every listed key present is removed; keys not in the
		/// list remain.
		/// </summary>
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool transform = false;
				if  ((int)varProps["ControlType"] ==  (int)LanviRaControlType_Enum.DynamicComboBox)
				{
					transform =true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
				}

				if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicRadioButton)
				{
					transform =true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.RadioButton;
				}

				if (transform)
				{
					string[] toDelete = new string[] {"DataSourceFrom",
						"DataProvider",
						"DataProviderParameters",
						"ControlItemValues",
						"ControlItemDescription",
						"DPItemValuesFieldSpecifier",
						"DPItemDescriptionFieldSpecifier",
						"ControlWhere",
						"ControlRestrictedBy",
						"FilterOperator",
						"ControlSortDescription" };
					// ToArray copies the matching keys first; removing entries while enumerating
					// Keys directly would throw InvalidOperationException.
					foreach (string key in varProps.Keys.Where((s)=> { return toDelete.Contains(s); }  ).ToArray() )
					{
						varProps.Remove(key);
					}
				}
			}
		}
		/// <summary>
		/// Generates the HTML of the filter control for the variable
		/// with the specified N° or row
		/// </summary>
		/// <param name="row">N° of row</param>
		/// <returns>Filter html code generated</returns>
		internal string GenerateHTMLAdvancedFiltersControlForRow(int row)
		{
			// Same steps as GenerateAdvancedFiltersControlForRow except that dynamic control info
			// is kept and the markup comes from WebForm.Variable.
			Dictionary<string, object> controlProperties = new Dictionary<string, object>();
			ITabularSectionThemeHelper iIGetItemHelper = GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement);
			UpdateProperties(controlProperties, this.GetEffectiveThemeClass());
			string themeClass = Helper.MergeProperty(GetThemeClass(), iIGetItemHelper.StandardThemeClass(new Dictionary<string, object>(), this));
			controlProperties["labelPosition"] = "None";
            return Artech.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameForOptionalFilterRow(row), themeClass, properties: controlProperties);
		}
		internal string GetVariableNameForDataProviderCollection()
		{
			// For a filter named Country this yields Country_DataProviderCollection, the
			// collection variable DefineVariable adds for SelectFewValues multiple filters.
			return GetName() + "_DataProviderCollection";
		}
		internal string GetVariableNameForOptionalFilterRow(int row)
		{
			// Shares its format with the row generators, so the row variable and its control
			// agree; filter Country, row 3 gives Country_3.
			return string.Format("{0}_{1}", GetName(), row);
		}
		/// <summary>
		///  Adds properties and variable to be create the same type as a filter to the dictionary of the WebPanel's variables
		/// </summary>
		/// <param name="varDefinitions">Dictionary with the definition of all the variables for the WebPanel</param>
		/// <param name="varName">Name of the Variable to create</param>
		public void AddVariableWithSameTypeAsFilter(IDictionary<string, string> varDefinitions, string varName)
		{
			// The new variable's type comes from K2BItemName and TypeInfo resolved against the
			// instance model, so it matches the filter's own type.
			Helper.AddVariable(varDefinitions, varName, Helper.ItemHelper.DefineVariable(varName, Helper.TypeInfo(K2BItemName, TypeInfo, GetIK2BInstance().Model)));
		}
		///<summary>
		///Adds a variable based on the SDT used in the dataprovider CI for valid values for the description att parameter, to the dictionary of the WebPanel's variables
		///It will only be used on already valid CIs.
		/// </summary>
		/// <param name="varDefinitions">Dictionary with the definition of all the variables for the WebPanel</param>
		/// <param name="varName">Name of the Variable to create</param>
		/// <exception cref="PatternApplicationException">if CI definition is incorrect, i.e., DataProviderItemDescription doesn't exist, It's not a SDT field, or it has an unsupported data type </exception>
		public void AddVariableBasedOnDataProviderDescription(IDictionary<string, string> varDefinitions, string varName)
		{
			// Branches are tried in order: attribute-based SDT field, domain-based field, string
			// type, numeric type; anything else, including a missing field, ends in
			// PatternApplicationException.
			SDTItem item = GetDataProviderSDTItemByName(GetDataProviderItemDescription());
			if (item != null && item.BasedOn?.BasedOn == BasedOnType.TableAttribute)
			{
				Helper.AddVariable(varDefinitions, varName, Variables.BasedOnAttribute(varName, item.AttributeBasedOn));
			}
			else if (item != null && item.BasedOn?.BasedOn == BasedOnType.Domain)
			{
				Helper.AddVariable(varDefinitions, varName, Variables.BasedOnDomain(varName, item.DomainBasedOn));
			}
			else if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(item?.Type ?? eDBType.UNDEFINED))
			{
				// String fields keep only their type and length from the SDT item.
				Helper.AddVariable(varDefinitions, varName, Variables.Basic(varName, LanviRa.Utils.Variables.DefaultDescription, item.Type, item.Length));
			}
			else if (item != null && item.Type == eDBType.NUMERIC)
			{
				// Numeric fields also carry decimals and sign, so the variable can hold every
				// value the SDT field can.
				Helper.AddVariable(varDefinitions, varName, Variables.Basic(varName, LanviRa.Utils.Variables.DefaultDescription, item.Type, item.Length, item.Decimals, item.Signed));
			}
			else
			{
				throw new PatternApplicationException(string.Format("Unsupported type for SDT field ({0}) selected as ItemDescription in filter {1}", GetDataProviderItemDescription(), GetName()));
			}
		}
		///<summary>
		///Adds properties and variable to be create the same type as a filter to the dictionary of the WebPanel's variables				
		/// </summary>
		/// <param name="varDefinitions">Dictionary with the definition of all the variables for the WebPanel</param>
		/// <param name="varName">Name of the Variable to create</param>
		/// <param name="properties">Additonal properties to be included in the variable properties</param>
		public void AddVariableWithSameTypeAsFilter(IDictionary<string, string> varDefinitions, string varName, Dictionary<string, object> properties)
		{
			// Same as the two-argument overload but goes through KMWVariableDefinitionHelper with
			// extra properties; DefineVariable calls it with null properties.
			Helper.AddVariable(varDefinitions, varName, KMWVariableDefinitionHelper.DefineVariable(varName, Helper.TypeInfo(K2BItemName, TypeInfo, GetIK2BInstance().Model), properties));
		}
		/// <summary>
		/// Adds properties and variable to the dictionary of the WebPanel's variables
		/// </summary>
		/// <param name="varDefinitions">Dictionary with the definition of all the variables for the WebPanel</param>
		internal void DefineVariableForReport(IDictionary<string, string> varDefinitions)
		{
			// Only multiple-value or collection filters add report variables: a collection of the
			// filter's type for selected items and a VARCHAR variable for the JSON form. Other
			// filters add nothing.
			if (GetFilterType() == Jalnora.SELDAZO.Common.FilterType.MULTIPLE_VALUES || IsCollection)
			{
				Dictionary<string, object> prop = new Dictionary<string, object> { { "AttCollection", true } };
				AddVariableWithSameTypeAsFilter(varDefinitions, MultipleFilterSelectedItemsCollectionVariable, prop);
				Helper.AddVariable(varDefinitions, MultipleFilterReportJSonCollectionVariable, Variables.Basic(MultipleFilterReportJSonCollectionVariable, MultipleFilterReportJSonCollectionVariable, eDBType.VARCHAR));
			}
		}
		/// <summary>
		/// Gets the Type of the object the filter is based on
		/// </summary>
		private eDBType GetVariableType()
		{
			// GetBasedOn must return an ITypedObject; otherwise the as cast yields null and
			// reading Type throws NullReferenceException.
			var type = GetBasedOn() as ITypedObject;
			return type.Type;
		}
		/// <summary>
		///  Adds properties and variable to the dictionary of the WebPanel's variables
		/// </summary>
		/// <param name="varDefinitions">Dictionary with the definition of all the variables for the WebPanel</param>
		public override void DefineVariable(IDictionary<string, string> varDefinitions)
		{
			var type = GetVariableType();
			// Dates filtered at day granularity are defined as LONGVARCHAR text rather than the
			// based-on type, with AttCollection following IsCollection.
			if (type == eDBType.DATE && GetEffectiveDateTimeFilterGranularity() == DateTimeFilterGranularity_Enum.MM_DD_YYYY)
			{
				var prop = new Dictionary<string, object> { { "AttCollection", IsCollection } };
				Helper.AddVariable(varDefinitions, K2BItemName, Variables.Basic(K2BItemName, K2BItemName, eDBType.LONGVARCHAR, 0, 0, false, prop));

				// Collection filters also get a text item variable, and the suggest multiple input
				// control adds a text collection for pending values.
				if (IsCollection)
				{
					Helper.AddVariable(varDefinitions, CollectionItemVariableName, Variables.Basic(CollectionItemVariableName, CollectionItemVariableName, eDBType.LONGVARCHAR));
					if ((int)this.GetControlInfo().ControlType == (int)LanviRaControlType_Enum.SuggestMultipleInput)
					{
						prop = new Dictionary<string, object> { { "AttCollection", true } };
						Helper.AddVariable(varDefinitions, GetSuggestPendingValuesVariableName(), Variables.Basic(GetSuggestPendingValuesVariableName(), GetSuggestPendingValuesVariableName(), eDBType.LONGVARCHAR, 0, 0, false, prop));
					}
				}
			}
			else
			{
				// Any other type or granularity uses the base class definition.
				base.DefineVariable(varDefinitions);
			}

			// Dynamic control info fed by a data provider gets an auxiliary validation variable of
			// the filter's own type.
			if (IsDynamicControlInfo && this.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
			{
				AddVariableWithSameTypeAsFilter(varDefinitions, GetAuxVariableForValidationVariableName(), null);
			}

			// Multiple-value or collection filters are checked first, so a collection filter never
			// reaches the date or numeric range branches.
			if (GetFilterType() == Jalnora.SELDAZO.Common.FilterType.MULTIPLE_VALUES || IsCollection)
			{
				DefineVariablesForMultipleFilter(varDefinitions);
			}
			else if (GetFilterType() == Jalnora.SELDAZO.Common.FilterType.DateRange)
			{
				DefineVariablesForDateRangeFilter(varDefinitions, type);
			}
			else if (GetFilterType() == Jalnora.SELDAZO.Common.FilterType.NumericRange)
			{
				DefineVariablesForNumericRangeFilter(varDefinitions);
			}
			else if (GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider && Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
			{
				DataProvider dp = GetValuesDataProvider();
				var result = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;
				if (!result.SDTStructure.Root.IsCollection)
				{
					Helper.AddVariable(varDefinitions, GetDataProviderItemVariableName(), Artech.Genexus.Common.Helpers.Variables.Sdt(GetDataProviderItemVariableName(), result));
				}
				else
				{
					if (result.Module.IsRoot)
					{
						Helper.AddVariable(varDefinitions, GetDataProviderItemVariableName(), Artech.Genexus.Common.Helpers.Variables.Sdt(GetDataProviderItemVariableName(), result.Name + "." + result.SDTStructure.Root.CollectionItemName));
					}
					else
					{
						Helper.AddVariable(varDefinitions, GetDataProviderItemVariableName(), Artech.Genexus.Common.Helpers.Variables.Sdt(GetDataProviderItemVariableName(), result.Name + "." + result.SDTStructure.Root.CollectionItemName + ", " + result.Module.QualifiedName?.ToString()));
					}
				}
			}

			// Independent of the chain above, dynamic data-provider control info adds the
			// provider's item variable and, for SelectFewValues, its collection.
			if (this.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider && this.IsDynamicControlInfo)
			{
				DataProvider dpItem = GetValuesDataProvider();
				SDT sdtItem = dpItem.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.GetIK2BInstance().Model) as SDT;
				// A provider without collection output gets a variable at the level of the root's
				// collection item; otherwise the variable uses the SDT as a whole.
				if (!dpItem.GetPropertyValue<bool>("OutputCollection"))
				{
					string SdtItemFormName = sdtItem.SDTStructure.Root.CollectionItemName;
					Helper.AddVariable(varDefinitions, GetDataProviderItemVariableName(), KMWVariableDefinitionHelper.DefineVariableOnSDTLevel(GetDataProviderItemVariableName(), sdtItem, SdtItemFormName));
				}
				else
				{
					Helper.AddVariable(varDefinitions, GetDataProviderItemVariableName(), Artech.Genexus.Common.Helpers.Variables.Sdt(GetDataProviderItemVariableName(), sdtItem));
				}

				if (GetFilterType() == FilterType.MULTIPLE_VALUES && GetMultipleFilterType() == MultipleFilterType.SelectFewValues)
				{
					// A non-collection SDT is wrapped as a collection for the variable; a
					// collection SDT is used as it is.
					if (!sdtItem.SDTStructure.Root.IsCollection)
					{
						Helper.AddVariable(varDefinitions, GetVariableNameForDataProviderCollection(), KMWVariableDefinitionHelper.DefineVariableAsSDTCollection(GetVariableNameForDataProviderCollection(), sdtItem));
					}
					else
					{
						Helper.AddVariable(varDefinitions, GetVariableNameForDataProviderCollection(), Artech.Genexus.Common.Helpers.Variables.Sdt(GetVariableNameForDataProviderCollection(), sdtItem));
					}
				}
			}
		}
		/// <summary>
		/// From and To variables are always added with the filter's type; further variables depend
		/// on whether predefined ranges or a slider are used.
		/// </summary>
		private void DefineVariablesForNumericRangeFilter(IDictionary<string, string> varDefinitions)
		{
			Helper.AddVariable(varDefinitions, GetRangeFromVariableName(), Helper.ItemHelper.DefineVariable(GetRangeFromVariableName(), Helper.TypeInfo(GetRangeFromVariableName(), TypeInfo, Model)));
			Helper.AddVariable(varDefinitions, GetRangeToVariableName(), Helper.ItemHelper.DefineVariable(GetRangeToVariableName(), Helper.TypeInfo(GetRangeToVariableName(), TypeInfo, Model)));

			// Predefined numeric ranges add a VARCHAR(50) combo box for the chosen range, an item
			// of SELDAZONumericRangeSet.Item, and the range list variables.
			if (GetNumericRangeType() != NumericRangeType_Enum.NoNumericRange)
			{
				Dictionary<string, object> prop = new Dictionary<string, object> { { "ControlType", (int)LanviRaControlType_Enum.ComboBox } };
				Helper.AddVariable(varDefinitions, GetNumericRangeVariableName(), Variables.Basic(GetNumericRangeVariableName(), LanviRa.Utils.Variables.DefaultDescription, eDBType.VARCHAR, 50, null, null, prop));
				Helper.AddVariable(varDefinitions, GetRangeSetItemVariableName(), Artech.Genexus.Common.Helpers.Variables.Sdt(GetRangeSetItemVariableName(), "SELDAZONumericRangeSet.Item"));
				AddRangeListVariables(varDefinitions);
			}
			else if (GetNumericRangeManualInputType() == ManualInputType_Enum.Slider)
			{
				Helper.AddVariable(varDefinitions, GetSliderMaximumVariableName(), Helper.ItemHelper.DefineVariable(GetSliderMaximumVariableName(), Helper.TypeInfo(GetSliderMaximumVariableName(), TypeInfo, Model)));
				Helper.AddVariable(varDefinitions, GetSliderMinimumVariableName(), Helper.ItemHelper.DefineVariable(GetSliderMinimumVariableName(), Helper.TypeInfo(GetSliderMinimumVariableName(), TypeInfo, Model)));
				Helper.AddVariable(varDefinitions, GetSliderStepVariableName(), Helper.ItemHelper.DefineVariable(GetSliderStepVariableName(), Helper.TypeInfo(GetSliderStepVariableName(), TypeInfo, Model)));
			}
		}
		private void DefineVariablesForDateRangeFilter(IDictionary<string, string> varDefinitions, eDBType type)
		{
			// Day-granularity dates get text From and To variables, matching the text main
			// variable DefineVariable creates for the same case.
			if (type == eDBType.DATE && GetEffectiveDateTimeFilterGranularity() == DateTimeFilterGranularity_Enum.MM_DD_YYYY)
			{
				Helper.AddVariable(varDefinitions, GetRangeFromVariableName(), Variables.Basic(GetRangeFromVariableName(), GetRangeFromVariableName(), eDBType.LONGVARCHAR));
				Helper.AddVariable(varDefinitions, GetRangeToVariableName(), Variables.Basic(GetRangeToVariableName(), GetRangeToVariableName(), eDBType.LONGVARCHAR));
			}
			else
			{
				Helper.AddVariable(varDefinitions, GetRangeFromVariableName(), Helper.ItemHelper.DefineVariable(GetRangeFromVariableName(), Helper.TypeInfo(GetRangeFromVariableName(), TypeInfo, Model)));
				Helper.AddVariable(varDefinitions, GetRangeToVariableName(), Helper.ItemHelper.DefineVariable(GetRangeToVariableName(), Helper.TypeInfo(GetRangeToVariableName(), TypeInfo, Model)));
			}

			// Quick dates and range sets both add a VARCHAR(50) combo box and the range list
			// variables; only RANGESET adds the definition and item SDT variables.
			if (GetDateRangeType() == DateRangeType_Enum.QUICKDATE || GetDateRangeType() == DateRangeType_Enum.RANGESET)
			{

				Dictionary<string, object> prop = new Dictionary<string, object> { { "ControlType", (int)LanviRaControlType_Enum.ComboBox } };
				Helper.AddVariable(varDefinitions, GetDateRangeVariableName(), Variables.Basic(GetDateRangeVariableName(), LanviRa.Utils.Variables.DefaultDescription, eDBType.VARCHAR, 50, null, null, prop));
				if (GetDateRangeType() == DateRangeType_Enum.RANGESET)
				{
					Helper.AddVariable(varDefinitions, GetRangeSetDefinitionVariableName(), Artech.Genexus.Common.Helpers.Variables.Sdt(GetRangeSetDefinitionVariableName(), "SELDAZODatetimeRangeSet"));
					Helper.AddVariable(varDefinitions, GetRangeSetItemVariableName(), Artech.Genexus.Common.Helpers.Variables.Sdt(GetRangeSetItemVariableName(), "SELDAZODatetimeRangeSet.Item"));
				}
				AddRangeListVariables(varDefinitions);
			}
		}
	}
}
