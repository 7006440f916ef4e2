/*
 * Lets a string property be filled from another attribute's text through a formula like
 * =CustomerName.Title. A static regex recognises the formula. One nested resolver shows the
 * property only while a named description property holds a formula. The other parses that formula,
 * finds the attribute in the model and returns the chosen text as the default.
 */
using System;
using LanviRa.Utils;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using System.Text.RegularExpressions;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class CalculatedDescriptionProperty : Property<string>
	{
		/// <summary>
		/// Group 1 captures the attribute name, which must start with an uppercase letter, and
		/// group 2 captures one of four property names; the pattern is unanchored, so it can match
		/// inside a longer string.
		/// </summary>
		static readonly Regex formulaMatcher = new Regex(@"=([A-Z][A-Za-z0-9_]*).(ContextualTitle|Description|Title|ColumnTitle)"); //LIKE: =Attribute.ContextualTitle

		private static bool IsDynamicPropertyValue(object value)
		{
			return (value != null) && formulaMatcher.IsMatch(value.ToString());
		}

		private static bool GetDynamicPropertyParameters(object value, out string attName, out string propertyName)
		{
			// With no match, group 1 reports no success; when the pattern matches, group 2 has
			// matched too, so both outs are filled together.
			Match m = formulaMatcher.Match(value.ToString());

			if (m.Groups[1].Success)
			{
				attName = m.Groups[1].Value;
				propertyName = m.Groups[2].Value;
				return true;
			}
			else
			{
				attName = null;
				propertyName = null;
				return false;
			}
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			private string descriptionPropertyName;

			public LocalVisibleResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}

			#region IVisibleResolver Members

			public string[] GetDependencies()
			{
				return new string[] { descriptionPropertyName };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return IsDynamicPropertyValue(properties.GetPropertyValue<string>(descriptionPropertyName));
			}
			#endregion
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			private string descriptionPropertyName;

			public LocalDefaultResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}


			#region IDefaultResolver Members

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				string attName, propName;
				if (!GetDynamicPropertyParameters(properties.GetPropertyValue<string>(descriptionPropertyName), out attName, out propName))
				{
					value = string.Empty;
					return false;
				}

				// An attribute name that is not found in the model leaves value empty and returns
				// false, just as a formula that does not parse does.
				Attribute att = Attribute.Get(ResolverHelper.GetModel(properties), attName);

				if (att != null)
				{
					if (propName == "ContextualTitle")
					{
						value = att.ContextualTitleProperty;
						return true;
					}

					if (propName == "Title")
					{
						value = att.Title;
						return true;
					}

					if (propName == "Description")
					{
						value = att.Description;
						return true;
					}

					if (propName == "ColumnTitle")
					{
						value = att.ColumnTitle;
						return true;
					}
				}

				value = string.Empty;
				return false;
			}

			public string[] GetDependencies()
			{
				return new string[] { descriptionPropertyName };
			}
			#endregion
		}

		static CalculatedDescriptionProperty()
		{
			PropertyName = "CalculatedDescription";
		}

	}
}
