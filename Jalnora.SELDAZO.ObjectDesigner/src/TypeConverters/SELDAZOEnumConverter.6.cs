using System;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using Artech.Architecture.Common.Properties;
namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
	#region Class Definition

	public partial class SELDAZOEnumConverter : EnumConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return (destinationType == typeof(string));
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A null value converts to null rather than throwing.
			if (value == null)
				return null;

			// Non-string input yields null; text typed in the grid is matched against the member
			// names.
			if (value.GetType() != typeof(string))
			{
				return null;
			}
			else
			{
				// For string input, the result is the matching field name as a string, not the
				// enum value itself.
				foreach (FieldInfo fi in _EnumType.GetFields())
				{
					if (fi.Name == value.ToString())
					{
						return fi.Name;
					}
				}
			}
			return null;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				return null;

			if (destinationType == typeof(string))
			{
				// Uses the field's Description attribute when present and falls back to the enum
				// name, so values without one still show.
				DescriptionAttribute[] attributes = (DescriptionAttribute[])(value.GetType().GetField(value.ToString())).GetCustomAttributes(typeof(DescriptionAttribute), false);
				return attributes.Length > 0 ? attributes[0].Description : value.ToString();
			}
			return null;
		}

	}

	#endregion
}
