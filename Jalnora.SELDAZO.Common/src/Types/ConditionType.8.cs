/*
 * Reads a condition property from a property bag as this subclass. A value of the Genexus
 * condition type is copied into a new instance with the same parent and data, and any other value
 * is cast directly, giving null if it doesn't match. Blank condition text is then cleared.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using LanviRa.Utils.Language;
using LanviRa.Resources;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.Types
{
    [TypeConverter(typeof(ConditionsConverter))]
    public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
    {
        public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
        {
            ConditionType result = null;
            object propVal = ptyBag.GetPropertyValue(propertyName);
            var conditionType = propVal as Genexus.Common.CustomTypes.ConditionType;
            if (conditionType != null)
                result = new ConditionType(conditionType.Parent, conditionType.Data);
            else
                result = propVal as ConditionType;

            // Whitespace-only data such as "  " becomes null, so blank and empty conditions both
            // end with a null Data.
            if (result != null && string.IsNullOrWhiteSpace(result.Data))
                result.Data = null;

            return result;
        }
    }
}
