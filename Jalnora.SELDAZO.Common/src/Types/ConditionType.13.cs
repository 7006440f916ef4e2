/*
 * Reads a property value as this ConditionType. Null gives null. A value of the base condition
 * type, including this subclass, is wrapped in a new instance built from its parent object and
 * data. Anything else gives null.
 */
using System.ComponentModel;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			object val = ptyBag.GetPropertyValue(propertyName);
			if (val == null)
				return null;

			Jalnora.Genexus.Common.CustomTypes.ConditionType conditionType = val as Jalnora.Genexus.Common.CustomTypes.ConditionType;
			if (conditionType != null)
				return new ConditionType((KBObject)conditionType.Parent, conditionType.Data);
			else
			{
				ConditionType typedVal = val as ConditionType;
				if (typedVal != null)
					return typedVal;
			}
			return null;
		}
	}
}
