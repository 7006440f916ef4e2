/*
 * Reads a condition property from a property bag and wraps it as this subclass by passing its
 * Parent and Data to a new instance. Blank or whitespace-only Data becomes null, and a missing or
 * differently typed value returns null.
 */
using Artech.Genexus.Common.Parsers;
using System.ComponentModel;
using System.Drawing.Design;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;

namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverterAttribute(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			ConditionType result = null;
			object property = ptyBag.GetPropertyValue(propertyName);
			Jalnora.Genexus.Common.CustomTypes.ConditionType cType = property as Jalnora.Genexus.Common.CustomTypes.ConditionType;
			if (cType != null)
			{
				result = new ConditionType(cType.Parent, cType.Data);
			}
			else
			{
				result = null;
			}
			// Example: Data "  " returns a ConditionType whose Data is null; a null result skips
			// this step.
			if (result != null && string.IsNullOrWhiteSpace(result.Data))
				result.Data = null;
			return result;
		}
	}
}
