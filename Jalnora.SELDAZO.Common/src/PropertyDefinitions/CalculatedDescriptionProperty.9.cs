/*
 * Derives a string value from another description property when that property holds a formula of
 * the form =AttributeName.Member, where Member is ContextualTitle, Description, Title or
 * ColumnTitle. A static regex built in the static constructor recognises the formula and captures
 * both names. The visibility resolver shows this property only while the source description holds
 * such a formula. The default resolver looks up the named attribute in the model and returns the
 * value of the matching member. Both resolvers report the source description property as their one
 * dependency.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Text.RegularExpressions;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class CalculatedDescriptionProperty : Property<string>
	{
		private static bool IsDynamicPropertyValue(object value)
		{
			// A null value is never dynamic; the match is not anchored, so a formula anywhere in
			// the text, e.g. "Total =Price.Title", also counts.
			return value != null && formulaMatcher.IsMatch((string)value);
		}

		private static bool GetDynamicPropertyParameters(object value, out string attName, out string propertyName)
		{
			Match match = formulaMatcher.Match((string)value);
			if (match.Success)
			{
				// For "=CustomerName.Title", group 1 gives attName "CustomerName" and group 2
				// gives propertyName "Title".
				attName = (string)match.Groups[1].Value;
				propertyName = (string)match.Groups[2].Value;
				return true;
			}
			else
			{
				attName = null;
				propertyName = null;
				return false;
			}
		}

		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}
			public string[] GetDependencies()
			{
				return new[] { descriptionPropertyName };
			}
			public bool IsVisible(IPropertyBag properties)
			{
				return IsDynamicPropertyValue(properties.GetPropertyValue<string>(descriptionPropertyName));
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
				string attName;
				string propertyName;
				// With no formula there is no default, so the value is empty and false is
				// returned.
				if (!GetDynamicPropertyParameters(properties.GetPropertyValue<string>(descriptionPropertyName), out attName, out propertyName))
				{
					value = string.Empty;
					return false;
				}
				else
				{
					Jalnora.Genexus.Common.Objects.Attribute att = Jalnora.Genexus.Common.Objects.Attribute.Get(Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties), attName);
					if (att != null)
					{
						if (propertyName == "ContextualTitle")
						{
							value = att.ContextualTitleProperty;
							return true;
						}
						else if (propertyName == "Description")
						{
							value = att.Description;
							return true;
						}
						else if (propertyName == "Title")
						{
							value = att.Title;
							return true;
						}
						else if (propertyName == "ColumnTitle")
						{
							value = att.ColumnTitle;
							return true;
						}
					}
					// Reached when no attribute with the captured name exists in the model; the
					// default falls back to empty.
					value = string.Empty;
					return false;
				}
			}

			public string[] GetDependencies()
			{
				return new[] { descriptionPropertyName };
			}
		}

		static CalculatedDescriptionProperty()
		{
			PropertyName = "CalculatedDescription";
			// Group 1 must start with an uppercase letter followed by letters or digits, and group
			// 2 is limited to the four members handled by the default resolver.
			formulaMatcher = new Regex("=([A-Z][A-Za-z0-9]*).(ContextualTitle|Description|Title|ColumnTitle)");
		}
	}
}
