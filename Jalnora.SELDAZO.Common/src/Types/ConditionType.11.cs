/*
 * Reads a property value as this project's ConditionType. A value of the base condition type
 * becomes a new instance. A missing property or a value of another type yields null.
 */
using System.ComponentModel;

using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		public static new ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			object value = ptyBag.GetPropertyValue(propertyName);
			if (value != null)
			{
                Jalnora.Genexus.Common.CustomTypes.ConditionType cVal = value as Jalnora.Genexus.Common.CustomTypes.ConditionType;
                // Any base-type value, including an instance of this subclass, is rebuilt as a new
                // object from its Parent and Data.
                if (cVal != null)
                    return new ConditionType(cVal.Parent, cVal.Data);

				if (value is ConditionType)
					return (ConditionType)value;
			}
			return null;
		}
	}
}
