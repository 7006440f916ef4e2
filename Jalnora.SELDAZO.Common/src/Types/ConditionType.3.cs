/*
 * Reads a condition property from a property bag and rewraps it as this project's ConditionType,
 * with the same parent object and data.
 */
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		/// <summary>
		/// Returns null when the property value is missing or of another type. Blank or whitespace
		/// data is set to null, so callers need only test Data for null.
		/// </summary>
		public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			ConditionType conditionType = null;
			object propertyValue = ptyBag.GetPropertyValue(propertyName);
			if (propertyValue is Jalnora.Genexus.Common.CustomTypes.ConditionType conditionType2)
			{
				conditionType = new ConditionType((KBObject)conditionType2.Parent, conditionType2.Data);
			}
			if (conditionType != null && string.IsNullOrWhiteSpace(conditionType.Data))
			{
				conditionType.Data = null;
			}
			return conditionType;
		}
	}
}
