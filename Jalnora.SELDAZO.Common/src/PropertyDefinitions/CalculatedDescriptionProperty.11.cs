/*
 * Defines a string property whose value is derived from a description formula such as
 * =CustomerName.Title. A regex recognises the formula. The visibility resolver shows the property
 * only when the watched description property holds such a formula. The default resolver parses the
 * formula, looks up the named attribute in the model and returns the requested title or
 * description. Both resolvers depend on the same description property name, which is passed to
 * their constructors.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	using System;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Common.Properties;
	using Artech.Common.Diagnostics;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Properties;
	using Artech.Genexus.Common.Services;
	using Artech.Udm.Framework;
	using Artech.Common.Lists;
	using LanviRa.Utils;
	using LanviRa.Resources;
	using System.Text.RegularExpressions;
	using Artech.Genexus.Common.Resolvers;
	using Jalnora.SELDAZO.Common.Entities;

	public partial class CalculatedDescriptionProperty : Property<string>
	{
		static CalculatedDescriptionProperty()
		{
			CalculatedDescriptionProperty.PropertyName = "CalculatedDescription";
			// Group 1 captures an attribute name that starts with an uppercase letter, and group 2
			// captures one of four property names; IsMatch and Match find the pattern anywhere in
			// the text.
			CalculatedDescriptionProperty.formulaMatcher = new Regex("=([A-Z][A-Za-z0-9]*).(ContextualTitle|Description|Title|ColumnTitle)");
		}

		private static bool IsDynamicPropertyValue(object value)
		{
			// A null value is treated as the empty string, which never matches.
			return CalculatedDescriptionProperty.formulaMatcher.IsMatch((string)value ?? string.Empty);
		}

		/// <summary>
		/// For "=Price.ColumnTitle" this yields attName "Price" and propertyName "ColumnTitle";
		/// when nothing matches, both outputs are null and the method returns false.
		/// </summary>
		private static bool GetDynamicPropertyParameters(object value, out string attName, out string propertyName)
		{
			Match match = CalculatedDescriptionProperty.formulaMatcher.Match((string)value ?? string.Empty);
			if (match.Success)
			{
				attName = match.Groups[1].Value;
				propertyName = match.Groups[2].Value;
				return true;
			}
			attName = null;
			propertyName = null;
			return false;
		}

		private partial class LocalVisibleResolver : IVisibleResolver, IResolver
		{
			public LocalVisibleResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}

			public string[] GetDependencies()
			{
				return new string[] { this.descriptionPropertyName };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Reads the description property from the same bag, so visibility changes when
				// that value gains or loses a formula.
				return CalculatedDescriptionProperty.IsDynamicPropertyValue(properties.GetPropertyValue<string>(this.descriptionPropertyName));
			}
		}

		private partial class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			public LocalDefaultResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				string attName;
				string propertyName;
				Jalnora.Genexus.Common.Objects.Attribute attribute;
				// Goes on only if the formula parses and an attribute with that name exists in the
				// model resolved from the bag; otherwise it falls through to the empty default.
				if (CalculatedDescriptionProperty.GetDynamicPropertyParameters(properties.GetPropertyValue<string>(this.descriptionPropertyName), out attName, out propertyName) && (attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(ResolverHelper.GetModel(properties), attName)) != null)
				{
					if (propertyName == "Description")
					{
						value = attribute.Description;
						return true;
					}
					if (propertyName == "ContextualTitle")
					{
						value = attribute.ContextualTitleProperty;
						return true;
					}
					if (propertyName == "Title")
					{
						value = attribute.Title;
						return true;
					}
					if (propertyName == "ColumnTitle")
					{
						value = attribute.ColumnTitle;
						return true;
					}
				}
				// Returning false with an empty string tells the caller that no default was
				// computed.
				value = (object)string.Empty;
				return false;
			}

			public string[] GetDependencies()
			{
				return new string[] { this.descriptionPropertyName };
			}
		}
	}
}
