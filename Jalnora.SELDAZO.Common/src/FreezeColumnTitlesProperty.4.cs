/*
 * Holds the shared logic for a property that picks Always, Runtime or Never for frozen column
 * titles. GetValidValues builds the allowed list from whether grid settings are generated, and
 * both the values resolver and the default resolver rely on it. The default copies
 * FreezeColumnTitles from the model's general settings but falls back to Never when that value is
 * not in the allowed list. The visibility resolver hides the property when the grid has infinite
 * scroll.
 */
namespace Jalnora.SELDAZO.Common
{
	using System.Collections.Generic;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Resources;
	using Jalnora.Genexus.Common.CustomTypes;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.Genexus.Common.Resources;
	using Jalnora.SELDAZO.Common.Entities;
	using System.Linq;

	using LanviRa.Logging;
	using LanviRa.Resources;
	using LanviRa.Utils;

	using System.Runtime.CompilerServices;

	public abstract partial class FreezeColumnTitlesProperty : Property<FreezeColumnTitlesEnum>
	{
		#region Property Resolvers

		protected abstract partial class AbstractDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				KBModel model = ResolverHelper.GetModel(properties);
				FreezeColumnTitlesEnum freezeColumnTitles = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(model).GetPropertyValue<FreezeColumnTitlesEnum>("FreezeColumnTitles");

				// Example: settings say Runtime but grid settings are not generated, so the list
				// holds only Always and Never, IsValidValue is false and the default becomes
				// Never.
				value = (IsValidValue(GetGenerateGridSettings(properties), freezeColumnTitles)) ? (object)freezeColumnTitles : FreezeColumnTitlesEnum.Never;

				return value != null;
			}

			public string[] GetDependencies()
			{
				return null;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidValue(bool generateGridSettings, FreezeColumnTitlesEnum value)
		{
			// Compares by name, since each ValuesItem is created with the enum value's ToString as
			// its name.
			return GetValidValues(generateGridSettings).Any(item => item.Name == value.ToString());
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<ValuesItem> GetValidValues(bool generateGridSettings)
		{
			List<ValuesItem> validValues = new List<ValuesItem>();
			validValues.Add(new ValuesItem(FreezeColumnTitlesEnum.Always, FreezeColumnTitlesEnum.Always.ToString()));
			// Runtime is added only when grid settings are generated; the list order is Always,
			// Runtime, Never.
			if (generateGridSettings == true)
			{
				validValues.Add(new ValuesItem(FreezeColumnTitlesEnum.Runtime, FreezeColumnTitlesEnum.Runtime.ToString()));
			}
			validValues.Add(new ValuesItem(FreezeColumnTitlesEnum.Never, FreezeColumnTitlesEnum.Never.ToString()));
			return validValues;
		}

		protected abstract partial class AbstractValuesResolver : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				return value.ToString();
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				return name;
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return GetValidValues(GetGenerateGridSettings(properties));
			}
		}

		protected abstract partial class AbstractVisibleResolver : IVisibleResolver
		{
			public bool IsVisible(IPropertyBag properties)
			{
				if (HasInfiniteScrollInGrid(properties) == true)
				{
					return false;
				}

				return true;
			}
		}
		#endregion
	}
}
