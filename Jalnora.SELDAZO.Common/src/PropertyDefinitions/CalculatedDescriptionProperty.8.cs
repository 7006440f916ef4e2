/*
 * Supports a description property whose text can be a formula such as =CustomerName.Title, which
 * names an attribute and one of four of its text properties. A static regex recognizes the
 * formula. The visibility resolver shows the calculated property only when the watched description
 * property holds a matching formula. The default resolver looks the attribute up in the model and
 * returns the value of the named property. Both resolvers declare the watched property name as
 * their only dependency.
 */
using System;
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class CalculatedDescriptionProperty : Property<string>
	{

		static CalculatedDescriptionProperty()
		{
			PropertyName = "CalculatedDescription";

			// Group 1 captures the attribute name, which must start with an uppercase letter, and
			// group 2 captures the property name. The pattern is not anchored, so a formula
			// anywhere in the text matches.
			formulaMatcher = new Regex ("=([A-Z][A-Za-z0-9]*).(ContextualTitle|Description|Title|ColumnTitle)");
		}

		private static bool IsDynamicPropertyValue(object value)
		{
			return value != null && formulaMatcher.IsMatch((string)value);
		}

		private static bool GetDynamicPropertyParameters(Object value, out String attName, out String propertyName)
		{
			// For "=CustomerName.Title", group 1 is "CustomerName" and group 2 is "Title".
			Match m = formulaMatcher.Match((string)value);
			if (!m.Success)
			{
				attName = null;
				propertyName = null;
				return false;
			}

			propertyName = (string)m.Groups[2].Value;
			attName = (string)m.Groups[1].Value;
			return true;
		}

		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}

			public string[] GetDependencies()
			{
				return new string[] {this.descriptionPropertyName};
				}

			public bool IsVisible(IPropertyBag properties)
			{
				return IsDynamicPropertyValue (properties.GetPropertyValue<String>(this.descriptionPropertyName));
			}
		}

		private partial class LocalDefaultResolver : IDefaultResolver
		{
			public LocalDefaultResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				String attName, proName;

				if (GetDynamicPropertyParameters(properties.GetPropertyValue<string>(this.descriptionPropertyName), out attName, out proName))
				{
					Attribute att = Attribute.Get(ResolverHelper.GetModel(properties), attName);
					if (att != null)
					{
						// The cases cover every property name the regex allows, so a formula whose
						// attribute exists always yields a value.
						switch (proName)
						{
							case "Description":
								value = att.Description;
								return true;
							case "Title":
								value = att.Title;
								return true;
							case "ColumnTitle":
								value = att.ColumnTitle;
								return true;
							case "ContextualTitle":
								value = att.ContextualTitleProperty;
								return true;
						}
					}
				}
				// Reached when the text holds no formula or the attribute is not in the model. The
				// empty string together with false signals that no default was computed.
				value = String.Empty;
				return false;
			}

			public string[] GetDependencies()
			{
				return new string[] { this.descriptionPropertyName };
			}
		}
	}
}
