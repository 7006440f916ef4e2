/*
 * Reads a property from a property bag and returns it as this project's ConditionType, wrapping
 * the platform type when needed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
namespace Jalnora.SELDAZO.Common.Types
{
	[TypeConverter(typeof(ConditionsConverter))]
	public partial class ConditionType : Jalnora.Genexus.Common.CustomTypes.ConditionType
	{
		/// <summary>
		/// Gets the condition type property value.
		/// </summary>
		/// <param name="ptyBag">The pty bag.</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ConditionType GetConditionTypePropertyValue(IPropertyBag ptyBag, string propertyName)
		{
			object value = ptyBag.GetPropertyValue(propertyName);
			// A missing or null property yields null.
			if (value == null)
			{
				return null;
			}
			// This cast also matches instances of this derived class, so any condition value is
			// rewrapped. Non-condition values fall through to the final cast, which yields null.
			Jalnora.Genexus.Common.CustomTypes.ConditionType item = value as Jalnora.Genexus.Common.CustomTypes.ConditionType;
			if (item != null)
			{
				// The new instance is built from the same Parent and Data as the found value.
				return new ConditionType(item.Parent, item.Data);
			}
			return value as ConditionType;
		}
	}
}
