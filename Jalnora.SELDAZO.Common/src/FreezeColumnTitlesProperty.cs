/*
 * Defines the FreezeColumnTitles property, whose allowed values depend on whether grid settings
 * are generated: Runtime is offered only when they are, while Always and Never are always offered.
 * Subclasses supply that flag through the abstract resolvers. The default resolver takes the
 * model's general setting when it is allowed and otherwise falls back to Never. The values
 * resolver offers the same allowed set, and the visible resolver hides the property when the grid
 * has infinite scroll.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public abstract class FreezeColumnTitlesProperty : Property<FreezeColumnTitlesEnum>
	{
		protected FreezeColumnTitlesProperty() : base("FreezeColumnTitles", "FreezeColumnTitles")
		{
		}

		public static bool IsValidValue(bool generateGridSettings, FreezeColumnTitlesEnum value)
		{
			// The match is by enum name, so with generateGridSettings false a value of Runtime is
			// reported as not valid.
			return GetValidValues(generateGridSettings).Any(item => item.Name == value.ToString());
		}

		public static IEnumerable<ValuesItem> GetValidValues(bool generateGridSettings)
		{
			List<ValuesItem> values = new List<ValuesItem>();

			// Values come back in the order Always, Runtime, Never, with Runtime present only for
			// generated grid settings.
			values.Add(new ValuesItem(FreezeColumnTitlesEnum.Always, FreezeColumnTitlesEnum.Always.ToString()));

			if (generateGridSettings)
				values.Add(new ValuesItem(FreezeColumnTitlesEnum.Runtime, FreezeColumnTitlesEnum.Runtime.ToString()));

			values.Add(new ValuesItem(FreezeColumnTitlesEnum.Never, FreezeColumnTitlesEnum.Never.ToString()));

			return values;
		}

		protected abstract class AbstractDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				bool generateGridSettings = GetGenerateGridSettings(properties);
				FreezeColumnTitlesEnum generalSettingsValue = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties)).GetPropertyValue<FreezeColumnTitlesEnum>("FreezeColumnTitles");

				// For example, a general setting of Runtime with no grid settings generated is not
				// in the allowed list, so the default becomes Never.
				if (IsValidValue(generateGridSettings, generalSettingsValue))
					value = generalSettingsValue;
				else
					value = FreezeColumnTitlesEnum.Never;

				return (value != null);
			}

			public string[] GetDependencies()
			{
				return null;
			}

			protected abstract bool GetGenerateGridSettings(IPropertyBag properties);
		}

		protected abstract class AbstractValuesResolver : IValuesResolver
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

			protected abstract bool GetGenerateGridSettings(IPropertyBag properties);
		}

		protected abstract class AbstractVisibleResolver : IVisibleResolver
		{
			public abstract string[] GetDependencies();

			public abstract bool HasInfiniteScrollInGrid(IPropertyBag properties);

			public bool IsVisible(IPropertyBag properties)
			{
				if (HasInfiniteScrollInGrid(properties))
					return false;
				else
					return true;
			}
		}

	}
}
