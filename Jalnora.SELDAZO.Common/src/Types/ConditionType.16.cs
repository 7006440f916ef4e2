/*
 * Reads a condition-typed property from a property bag and returns it as this project's condition
 * type, or null.
 */
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.Types
{
    [TypeConverter(typeof(ConditionsConverter))]
    public partial class ConditionType : Genexus.Common.CustomTypes.ConditionType
    {
        public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
        {
            // Base condition values are rewrapped as a new instance that shares their parent
            // object and data; a null value or one of another type yields null.
            object obj = ptyBag.GetPropertyValue(propertyName);
            Genexus.Common.CustomTypes.ConditionType ct = obj as Genexus.Common.CustomTypes.ConditionType;
            if (ct != null)
                return new ConditionType((KBObject)ct.Parent, ct.Data);
            ConditionType condLanguage = obj as ConditionType;
            if (condLanguage != null)
                return condLanguage;
            return null;
        }
    }
}
