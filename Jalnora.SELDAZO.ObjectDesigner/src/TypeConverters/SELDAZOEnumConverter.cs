/*
 * Converts enum members to and from string only, for display in property editors. ConvertFrom
 * accepts a member name and returns that name as a string, not the enum value. ConvertTo shows a
 * member's Description text when it has one, and its name otherwise.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
	public class SELDAZOEnumConverter : EnumConverter
	{
		private readonly Type _EnumType;

		public SELDAZOEnumConverter(Type enumType) : base(enumType)
		{
			_EnumType = enumType;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(String);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string);
		}

		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			if (value == null)
			{
				return null;
			}

			if (value.GetType() != typeof(String))
			{
				return null;
			}

			foreach (var enumMember in _EnumType.GetFields())
			{
				// Matching is case-sensitive, so "red" does not match the member Red, and
				// unmatched text becomes null instead of throwing.
				if (enumMember.Name == value.ToString())
				{
					return enumMember.Name;
				}
			}

			return null;
		}

		public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
		{
			if (destinationType == null || destinationType != typeof(string))
			{
				return null;
			}

			// The field is looked up by the value's ToString text. A member Red marked
			// [Description("Bright red")] therefore displays as "Bright red", and without the
			// attribute it displays as "Red".
			DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
			
			if (attributes.Length == 0)
			{
				return value.ToString();
			}

			return attributes[0].Description;
		}
	}
}
