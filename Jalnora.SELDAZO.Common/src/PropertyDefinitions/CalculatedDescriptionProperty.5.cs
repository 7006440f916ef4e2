/*
 * Decides whether this property is shown, and what its default is, from a second property whose
 * name is passed to both resolvers. When that second property holds a formula such as
 * "=Customer.Title", this property becomes visible. Its default is then read from the matching
 * text of the named attribute in the model. The static constructor sets the property name and
 * builds the one shared regex that both static helpers use.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using System;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class CalculatedDescriptionProperty : Property<string>
	{
		/// <summary>
		/// The match is not anchored, so a formula anywhere in the text counts; null is rejected
		/// before the cast.
		/// </summary>
		private static bool IsDynamicPropertyValue(object value) => value != null && formulaMatcher.IsMatch((string)value);

		private static bool GetDynamicPropertyParameters(object value, out string attName, out string propertyName)
		{
			// Null becomes an empty string, which never matches, so the method returns false and
			// both outputs are null.
			Match match = formulaMatcher.Match((string)value ?? string.Empty);
			if (match.Success)
			{
				// For "=Customer.Title", group 1 gives "Customer" and group 2 gives "Title".
				attName = match.Groups[1].Value;
				propertyName = match.Groups[2].Value;
				return true;
			}
			attName = null;
			propertyName = null;
			return false;

		}

		static CalculatedDescriptionProperty()
		{
			PropertyName = "CalculatedDescription";
			// The regex is built once here and reused by every call to either helper.
			formulaMatcher = new Regex("=([A-Z][A-Za-z0-9_]*).(ContextualTitle|Description|Title|ColumnTitle)");
		}

		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(string descriptionPropertyName) => this.descriptionPropertyName = descriptionPropertyName;

			public string[] GetDependencies() => new[] { descriptionPropertyName };

			/// <summary>
			/// Visible only while the watched description property holds a formula.
			/// </summary>
			public bool IsVisible(IPropertyBag properties) => IsDynamicPropertyValue(properties.GetPropertyValue<string>(descriptionPropertyName));
		}

		private partial class LocalDefaultResolver : IDefaultResolver
		{
			public LocalDefaultResolver(string descriptionPropertyName) => this.descriptionPropertyName = descriptionPropertyName;

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				string attName, propertyName;
				Jalnora.Genexus.Common.Objects.Attribute attribute;

				// Plain text, empty or null in the watched property yields an empty default and
				// reports that no default was produced.
				if (!GetDynamicPropertyParameters(properties.GetPropertyValue<string>(descriptionPropertyName), out attName, out propertyName))
				{
					value = string.Empty;
					return false;
				}

				// The attribute is looked up by name in the model behind the property bag; if no
				// attribute has that name, the method falls through to the empty result below.
				attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(ResolverHelper.GetModel(properties), attName);
				if (attribute != null)
				{
					switch (propertyName)
					{
						case "Description":
							value = attribute.Description;
							return true;
						case "Title":
							value = attribute.Title;
							return true;
						case "ContextualTitle":
							value = attribute.ContextualTitleProperty;
							return true;
						case "ColumnTitle":
							value = attribute.ColumnTitle;
							return true;
					}
				}
				value = string.Empty;
				return false;
			}

			public string[] GetDependencies() => new[] { descriptionPropertyName };
		}
	}
}
