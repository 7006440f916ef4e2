/*
 * Lists the Always, Runtime and Never values for freezing column titles, with Runtime offered only
 * when grid settings are generated. The default comes from the model's general settings and falls
 * back to Never when it is not in the list. The values resolver and IsValidValue both use
 * GetValidValues, so the choices shown and the default checked always match.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    public abstract partial class FreezeColumnTitlesProperty : Property<FreezeColumnTitlesEnum>
    {
        public static bool IsValidValue(bool generateGridSettings, FreezeColumnTitlesEnum value)
        {
            // The match is by name. With generateGridSettings false and value Runtime, no item is
            // named "Runtime", so the result is false.
            return GetValidValues(generateGridSettings).Any((ValuesItem item) => (string)item.Name == value.ToString());
        }

        public static IEnumerable<ValuesItem> GetValidValues(bool generateGridSettings)
        {
            // The list order (Always, then Runtime if allowed, then Never) is the order in which
            // the values are offered.
            List<ValuesItem> list = new List<ValuesItem>();
            list.Add(new ValuesItem(FreezeColumnTitlesEnum.Always, FreezeColumnTitlesEnum.Always.ToString()));
            if (generateGridSettings)
            {
                list.Add(new ValuesItem(FreezeColumnTitlesEnum.Runtime, FreezeColumnTitlesEnum.Runtime.ToString()));
            }
            list.Add(new ValuesItem(FreezeColumnTitlesEnum.Never, FreezeColumnTitlesEnum.Never.ToString()));
            return list;
        }

        protected abstract partial class AbstractDefaultResolver : IDefaultResolver, IResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The model-wide FreezeColumnTitles setting is read from the general settings of
                // the model that owns this property bag.
                FreezeColumnTitlesEnum value2 = ((PropertiesObject)Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.GetK2BGeneralSettings((KBModel)ResolverHelper.GetModel(properties))).GetPropertyValue<FreezeColumnTitlesEnum>("FreezeColumnTitles");
                // A global Runtime setting is invalid when this bag does not generate grid
                // settings, so Never is used in its place.
                if (!IsValidValue(GetGenerateGridSettings(properties), value2))
                {
                    value = FreezeColumnTitlesEnum.Never;
                }
                else
                {
                    value = value2;
                }
                // The enum is boxed into a non-null object, so this always returns true.
                return value != null;
            }

            public string[] GetDependencies()
            {
                return null;
            }
        }

        protected abstract partial class AbstractValuesResolver : IValuesResolver, IResolver
        {
            public string GetNameFromValue(object value)
            {
                // Names are the enum member names, the same strings GetValidValues puts in each
                // item's Name.
                return value.ToString();
            }

            public bool GetNonExclusiveValuesSupported()
            {
                // False means only one value can be selected at a time.
                return false;
            }

            public object GetValueFromName(string name)
            {
                // The name string itself is returned, not a FreezeColumnTitlesEnum.
                return name;
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                return GetValidValues(GetGenerateGridSettings(properties));
            }
        }

        protected abstract partial class AbstractVisibleResolver : IVisibleResolver, IResolver
        {
            public bool IsVisible(IPropertyBag properties)
            {
                // When the grid uses infinite scroll, the freeze option is hidden whatever its
                // value is.
                if (HasInfiniteScrollInGrid(properties))
                {
                    return false;
                }
                return true;
            }
        }
    }
}
