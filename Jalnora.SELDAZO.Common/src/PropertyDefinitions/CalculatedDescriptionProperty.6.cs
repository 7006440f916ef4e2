/*
 * Shows or hides the calculated description property and supplies its default from a formula held
 * in another description property. A value such as "=CustomerName.Title" makes the property
 * visible, and the default resolver then reads that title from the named attribute in the model.
 * Both resolvers share the static regex built in the static constructor, through
 * IsDynamicPropertyValue and GetDynamicPropertyParameters.
 */
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Helpers.Enumerators;
using Artech.Common.Helpers.Service;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using System;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class CalculatedDescriptionProperty : LanviRa.Utils.Property<string>
	{
		private partial class LocalVisibleResolver : IVisibleResolver, IResolver
		{
			public LocalVisibleResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}

			/// <summary>
			/// Visibility is re-evaluated only when the description property changes, since it is
			/// the only input IsVisible reads.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[1] { descriptionPropertyName };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return IsDynamicPropertyValue(properties.GetPropertyValue<string>(descriptionPropertyName));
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
				// Example: "=CustomerName.ColumnTitle" gives attName "CustomerName" and
				// propertyName "ColumnTitle"; a description without the pattern skips to the empty
				// value and false result.
				if (GetDynamicPropertyParameters(properties.GetPropertyValue<string>(descriptionPropertyName), out attName, out propertyName))
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(ResolverHelper.GetModel(properties), attName);
					// An attribute name that the model does not hold also falls through to the
					// empty default.
					if (attribute != null)
					{
						switch (propertyName)
						{
						case "ContextualTitle":
							value = attribute.ContextualTitleProperty;
							break;
						case "Title":
							value = attribute.Title;
							break;
						case "Description":
							value = attribute.Description;
							break;
						case "ColumnTitle":
							value = attribute.ColumnTitle;
							break;
						// Any other keyword gives an empty value and false, the same result as a
						// failed match.
						default:
							value = string.Empty;
							return false;
						}
						return true;
					}
				}
				value = string.Empty;
				return false;
			}

			public string[] GetDependencies()
			{
				return new string[1] { descriptionPropertyName };
			}
		}

		private static bool IsDynamicPropertyValue(object value)
		{
			if (value != null)
			{
				return formulaMatcher.IsMatch((string)value);
			}
			return false;
		}

		private static bool GetDynamicPropertyParameters(object value, out string attName, out string propertyName)
		{
			Match match = formulaMatcher.Match((string)value);
			// Group 0 is the whole match, and groups 1 and 2 hold the attribute name and the
			// keyword.
			if (match.Groups[0].Success)
			{
				attName = (string)match.Groups[1].Value;
				propertyName = (string)match.Groups[2].Value;
				return true;
			}
			attName = null;
			propertyName = null;
			return false;
		}

		static CalculatedDescriptionProperty()
		{
			PropertyName = "CalculatedDescription";
			// The pattern is not anchored, and the character between the name and the keyword may
			// be any single character, so text around the formula still counts as dynamic.
			formulaMatcher = new Regex("=([A-Z][A-Za-z0-9_]*).(ContextualTitle|Description|Title|ColumnTitle)");
		}
	}
}
