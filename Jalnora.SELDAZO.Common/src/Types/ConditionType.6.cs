/*
 * Reads a condition property from a property bag as this derived ConditionType. A value of the
 * base condition type is rewrapped into a new instance built from its parent and data. Any other
 * value, including a missing one, yields null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		public static new ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			ConditionType conditionType;
			object value = ptyBag.GetPropertyValue(propertyName);
			if (value is Jalnora.Genexus.Common.CustomTypes.ConditionType baseConditionType)
			{
				conditionType = new ConditionType((KBObject)baseConditionType.Parent, baseConditionType.Data);
			}
			else if (value is ConditionType existingConditionType)
			{
				conditionType = existingConditionType;
			}
			else
			{
				conditionType = null;
			}
			// Whitespace-only data such as "  " becomes null, so blank conditions are returned
			// with null data.
			if (conditionType != null && string.IsNullOrWhiteSpace(conditionType.Data))
			{
				conditionType.Data = null;
			}
			return conditionType;
		}
	}
}
