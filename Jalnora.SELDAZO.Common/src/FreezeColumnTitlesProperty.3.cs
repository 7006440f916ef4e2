/*
 * Decides which freeze-column-titles modes are allowed and what the default is: Always and Never
 * are always allowed, Runtime only when grid settings are generated. GetValidValues builds that
 * list and IsValidValue checks a mode against it. The nested resolvers reuse both: the values
 * resolver returns the list, the default resolver takes the model's general setting but falls back
 * to Never when that setting is not allowed for this grid, and the visible resolver hides the
 * property when the grid has infinite scroll.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common
{
	public abstract partial class FreezeColumnTitlesProperty : Property<FreezeColumnTitlesEnum>
	{
	    public static bool IsValidValue(bool generateGridSettings, FreezeColumnTitlesEnum value)
	    {
	        // Matches by name text, so Runtime with generateGridSettings false finds no item and
	        // gives false.
	        return GetValidValues(generateGridSettings).Any(item => (string)item.Name == value.ToString());
	    }

	    public static IEnumerable<ValuesItem> GetValidValues(bool generateGridSettings)
	    {
	        // Order is Always, then Runtime if allowed, then Never; GetValues returns this same
	        // order.
	        var list = new List<ValuesItem> {new ValuesItem(FreezeColumnTitlesEnum.Always, FreezeColumnTitlesEnum.Always.ToString())};
	        if (generateGridSettings)
	            list.Add(new ValuesItem(FreezeColumnTitlesEnum.Runtime, FreezeColumnTitlesEnum.Runtime.ToString()));
	        list.Add(new ValuesItem(FreezeColumnTitlesEnum.Never, FreezeColumnTitlesEnum.Never.ToString()));
	        return list;
	    }

	    protected abstract partial class AbstractDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                FreezeColumnTitlesEnum newValue = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(ResolverHelper.GetModel(properties))
                                                           .GetPropertyValue<FreezeColumnTitlesEnum>("FreezeColumnTitles");

                // Example: a general setting of Runtime on a grid that generates no settings is
                // rejected, so the default becomes Never.
                if (IsValidValue(GetGenerateGridSettings(properties), newValue))
                    value = newValue;
                else
                {
                    value = FreezeColumnTitlesEnum.Never;
                }
                // Always true, since both branches assign a boxed enum.
                return value != null;
            }

            public string[] GetDependencies()
            {
                return null;
            }
        }

        protected abstract partial class AbstractValuesResolver : IValuesResolver
        {
            public bool GetNonExclusiveValuesSupported()
            {
                return false;
            }

            public string GetNameFromValue(object value)
            {
                return value.ToString();
            }

            /// <summary>
            /// Returns the name string itself, not an enum value.
            /// </summary>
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
	            if (HasInfiniteScrollInGrid(properties))
	                return false;
	            return true;
	        }
	    }
	}
}
