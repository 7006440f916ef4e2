/*
 * Reads a property as this project's ConditionType. A null value yields null. Any base
 * ConditionType, including one of this subclass, is rebuilt as a new instance from its Parent and
 * Data.
 */
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			object propertyValue = ptyBag.GetPropertyValue(propertyName);
			if (propertyValue == null)
			{
				return null;
			}
			Jalnora.Genexus.Common.CustomTypes.ConditionType conditionType = propertyValue as Jalnora.Genexus.Common.CustomTypes.ConditionType;
			if (conditionType != null)
			{
				return new ConditionType(conditionType.Parent, conditionType.Data);
			}
			ConditionType conditionType2 = propertyValue as ConditionType;
			if (conditionType2 == null)
			{
				return null;
			}
			return conditionType2;
		}
	}
}
