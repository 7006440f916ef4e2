/*
 * Converts enum values to and from strings for property editing. Converting to a string shows a
 * member's Description attribute text, or its name when it has none. Converting from a string
 * returns the matching member name as a string, not an enum value, and gives null when nothing
 * matches.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
	public partial class SELDAZOEnumConverter : EnumConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return (sourceType == typeof(string));
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return (destinationType == typeof(string));
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if ((value == null))
			{
				return null;
			}
			if ((value.GetType() != typeof(string)))
			{
				return null;
			}

			// GetFields with no binding flags returns the enum type's public fields, and the loop
			// below tests their names against the input.
			FieldInfo[] fi = EnumType.GetFields();

			for (int i = 0; i < fi.Length; i++)
			{
				FieldInfo info = fi[i];
				// Ordinal, case-sensitive match: "red" does not match a member named Red, so that
				// input falls through to null.
				if (info.Name == value.ToString())
				{
					return info.Name;
				}
			}

			return null;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if ((destinationType == null))
			{
				return null;
			}
			if ((destinationType != typeof(string)))
			{
				return null;
			}

			// Finds the field named by the value's text, so Color.Red looks up field Red and reads
			// its Description attributes without inherited ones.
			DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).
				GetCustomAttributes(typeof(DescriptionAttribute), false);

			if ((attributes.Length == 0))
			{
				// No description attribute
				return value.ToString();
			}
			return attributes[0].Description;
		}
		
	}
}
