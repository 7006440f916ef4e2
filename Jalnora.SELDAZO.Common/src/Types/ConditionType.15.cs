/*
 * Reads a condition property and returns it as this derived ConditionType, building a new one from
 * the parent object and data of any base-type value.
 */
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common.Types
{
	[System.ComponentModel.TypeConverter(typeof(Jalnora.SELDAZO.Common.Types.ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
        {
            object value;
            Jalnora.Genexus.Common.CustomTypes.ConditionType originalCondition;
            value = ptyBag.GetPropertyValue(propertyName);
            if (value == null)
            {
                // A missing or null property value gives null.
                return null;
            }
            originalCondition = value as Jalnora.Genexus.Common.CustomTypes.ConditionType;
            // Values that are already this derived type also pass this test, so they are rebuilt
            // as new instances too. The last line therefore returns null for any other value type.
            if ((object)originalCondition != null)
            {
                return new ConditionType((KBObject)originalCondition.Parent, (string)originalCondition.Data);
            }
            return value as ConditionType;
        }
	}
}
