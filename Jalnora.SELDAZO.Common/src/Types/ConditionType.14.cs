/*
 * Reads a named property from a property bag and returns it as this condition type, or null when
 * the property is missing or holds another kind of value.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.Types
{
	[System.ComponentModel.TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		new public static ConditionType GetConditionTypePropertyValue(Jalnora.Common.Properties.IPropertyBag ptyBag, string propertyName)
		{
			object val = ptyBag.GetPropertyValue(propertyName);

			if (val == null)
				return null;

			// Any base-typed value, including one already of this derived type, is rebuilt into a
			// new instance from its parent, cast to KBObject, and its data.
			Jalnora.Genexus.Common.CustomTypes.ConditionType pt = val as Jalnora.Genexus.Common.CustomTypes.ConditionType;
			if (pt != null)
				return new ConditionType((KBObject)pt.Parent, pt.Data);

			ConditionType condType = val as ConditionType;
			if (condType != null)
				return condType;

			return null;
		}
	}
}
