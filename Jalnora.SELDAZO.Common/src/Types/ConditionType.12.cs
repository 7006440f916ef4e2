/*
 * Reads a condition property and returns it as this derived type, or null when the property is
 * unset or holds some other type.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		public static new ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			object value = ptyBag.GetPropertyValue(propertyName);
			if (value == null)
				return null;
			// Any base-type value, including an instance of this class, is rebuilt as a new object
			// from its Parent and Data.
			if (value is Jalnora.Genexus.Common.CustomTypes.ConditionType)
				return new ConditionType(((Jalnora.Genexus.Common.CustomTypes.ConditionType)value).Parent, ((Jalnora.Genexus.Common.CustomTypes.ConditionType)value).Data);
			if (value is ConditionType)
				return (ConditionType)value;
			return null;
		}
	}
}
