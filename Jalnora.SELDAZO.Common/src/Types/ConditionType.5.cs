/*
 * Reads a condition property from a property bag and returns it as this subclass. A value of the
 * base condition type is copied into a new instance that keeps its `Parent` and `Data`. A missing
 * value, or one of any other type, returns null. Data that is empty or only whitespace is set to
 * null on the result.
 */
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;
using System.ComponentModel;
using Artech.Common;
using System.Windows.Forms.Design;
using Artech.Architecture.UI.Framework.Design.ExtendedType;
using Artech.Genexus.Common;
using Artech.Architecture.Common.SDGranularity;
using Artech.Architecture.Language.Intelligence;

namespace Jalnora.SELDAZO.Common.Types
{
    [TypeConverter(typeof(ConditionsConverter))]
    public partial class ConditionType : Genexus.Common.CustomTypes.ConditionType
    {
        public static ConditionType GetConditionTypePropertyValue(Jalnora.Common.Properties.IPropertyBag ptyBag, string propertyName)
        {
            ConditionType conditionType = null;
            object objectValue = ptyBag.GetPropertyValue(propertyName);
            // Instances of this subclass also match the base type here, so they are copied as
            // well.
            if (objectValue is Genexus.Common.CustomTypes.ConditionType condition)
            {
                conditionType = new ConditionType(condition.Parent, condition.Data);
            }
            else if (objectValue is ConditionType propertyValue)
            {
                conditionType = propertyValue;
            }

            // For example, data of `"  "` becomes null, so callers see one value for "no
            // condition" instead of blank strings.
            if (conditionType != null && string.IsNullOrWhiteSpace(conditionType.Data))
            {
                conditionType.Data = null;
            }

            return conditionType;
        }
    }
}
