/*
 * Reads a condition property from a property bag and returns it as this project's condition type,
 * which carries the ConditionsConverter type converter.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using LanviRa.Utils;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.Types
{
    [TypeConverter(typeof(ConditionsConverter))]
    public partial class ConditionType : Genexus.Common.CustomTypes.ConditionType
    {
        public static new ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
        {
            object value = ptyBag.GetPropertyValue(propertyName);
            // A platform condition value is rebuilt as this type from its parent object and its
            // data.
            if (value is Genexus.Common.CustomTypes.ConditionType conditionType)
            {
                return new ConditionType((KBObject)conditionType.Parent, conditionType.Data);
            }
            else if (value is ConditionType conditionTypeConverted)
            {
                return conditionTypeConverted;
            }
            else
            {
                // Any other value, including null, gives null.
                return null;
            }
        }
    }
}
