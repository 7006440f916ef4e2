/*
 * Reads a property from a property bag and returns it as this project's condition type. A base
 * condition is rewrapped from its Parent and Data, and an existing instance is returned as is.
 */
using System.ComponentModel;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			object value = ptyBag.GetPropertyValue(propertyName);
			if (value != null)
			{
				Jalnora.Genexus.Common.CustomTypes.ConditionType genexusCondition = value as Jalnora.Genexus.Common.CustomTypes.ConditionType;
				if (genexusCondition != null)
				{
					return new ConditionType(genexusCondition.Parent, genexusCondition.Data);
				}
				ConditionType condition = value as ConditionType;
				if (condition != null)
				{
					return condition;
				}
			}
			// Null is returned when the property value is null or of any other type.
			return null;
		}
	}
}
