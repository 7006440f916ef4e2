using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
    {
		/// <summary>
		/// Returns null when the property is missing or is not a condition. Any condition value,
		/// including one of this derived type, passes the first cast check and is rebuilt as a new
		/// instance from its parent and data.
		/// </summary>
		public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			object propertyValue;
			Jalnora.Genexus.Common.CustomTypes.ConditionType valueAsOriginalType;
			ConditionType valueAsM9;
			if ((propertyValue = ptyBag.GetPropertyValue(propertyName)) == null)
			{
				return null;
			}
			if ((object)(valueAsOriginalType = (propertyValue as Jalnora.Genexus.Common.CustomTypes.ConditionType)) != null)
			{
				// Parent is cast to KBObject and Data to string, so values of other types throw
				// here.
				return new ConditionType((KBObject)valueAsOriginalType.Parent, (string)valueAsOriginalType.Data);
			}
			if ((object)(valueAsM9 = propertyValue as ConditionType) != null)
			{
				return valueAsM9;
			}
			return null;
		}
	}
}
