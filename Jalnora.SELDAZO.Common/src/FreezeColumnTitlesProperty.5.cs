/*
 * Defines which freeze-column-titles choices are allowed and builds the default, value-list and
 * visibility resolvers on that rule. GetValidValues always offers Always and Never, and adds
 * Runtime between them only when grid settings are generated. IsValidValue compares the enum's
 * name against that list. The default resolver reads the model-wide FreezeColumnTitles setting and
 * falls back to Never when that setting is not allowed under the current grid-settings flag.
 * Visibility depends only on HasInfiniteScrollInGrid.
 */
using System.Collections.Generic;
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using System.Linq;
using Artech.Common.Properties.UI;
using Artech.Genexus.Common.CustomTypes.Viewers;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common
{
	public abstract partial class FreezeColumnTitlesProperty : Property<FreezeColumnTitlesEnum>
	{

		public static bool IsValidValue(bool generateGridSettings, FreezeColumnTitlesEnum value)
		{
			// Example: IsValidValue(false, Runtime) returns false because Runtime is added only
			// when generateGridSettings is true.
			return GetValidValues(generateGridSettings).Any(id => id.Name == value.ToString());
		}

		public static IEnumerable<ValuesItem> GetValidValues(bool generateGridSettings)
		{
			List<ValuesItem> items = new List<ValuesItem>();
			items.Add(new ValuesItem(FreezeColumnTitlesEnum.Always, FreezeColumnTitlesEnum.Always.ToString()));
			if (generateGridSettings)
			{
				items.Add(new ValuesItem(FreezeColumnTitlesEnum.Runtime, FreezeColumnTitlesEnum.Runtime.ToString()));
			}
			items.Add(new ValuesItem(FreezeColumnTitlesEnum.Never, FreezeColumnTitlesEnum.Never.ToString()));
			return items;
		}

		protected abstract partial class AbstractDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The model-level setting is read from the general-settings object of the model
				// that owns the bag.
				FreezeColumnTitlesEnum valueFromModel = ((PropertiesObject)K2BGeneralSettings.GetK2BGeneralSettings(ResolverHelper.GetModel(properties)))
					.GetPropertyValue<FreezeColumnTitlesEnum>("FreezeColumnTitles");
				if (IsValidValue(GetGenerateGridSettings(properties), valueFromModel))
				{
					value = valueFromModel;
				}
				else
				{
					// Example: the model says Runtime but grid settings are off, so the default
					// becomes Never.
					value = FreezeColumnTitlesEnum.Never;
				}
				// A boxed enum is never null, so this returns true on both branches.
				return value != null;
			}


			public string[] GetDependencies() => null;
		}

		protected abstract partial class AbstractValuesResolver : IValuesResolver
		{
			#region IValuesResolver Members
			public string GetNameFromValue(object value) => value.ToString();
			public bool GetNonExclusiveValuesSupported() => false;
			public object GetValueFromName(string name) => name;
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties) => FreezeColumnTitlesProperty.GetValidValues(GetGenerateGridSettings(properties));
			#endregion
		}

		protected abstract partial class AbstractVisibleResolver : IVisibleResolver
		{
			public bool IsVisible(IPropertyBag properties)
			{
				// The property is hidden whenever the grid uses infinite scroll.
				if (HasInfiniteScrollInGrid(properties))
				{
					return false;
				}
				return true;
			}
		}
	}
}
