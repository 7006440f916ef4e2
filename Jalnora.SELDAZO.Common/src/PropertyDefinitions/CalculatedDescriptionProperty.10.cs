/*
 * Defines a string property filled from an attribute when a description property holds a formula
 * such as "=Customer.Title". One regex both detects the formula and splits it into attribute name
 * and property name. The visible resolver uses the detection to show the property only for such
 * formulas. The default resolver uses the split to find the attribute in the model and return the
 * named text. Both resolvers depend only on the description property whose name they are built
 * with.
 */
using Artech.Architecture.Common.Integration.Categories;
using System;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Location;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class CalculatedDescriptionProperty : Property<string>
	{
		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}
			public string[] GetDependencies()
			{
				return new string[] { descriptionPropertyName };
			}
			public bool IsVisible(IPropertyBag properties)
			{
				return
					IsDynamicPropertyValue(properties.GetPropertyValue<string>(descriptionPropertyName));

			}
		}
		static bool IsDynamicPropertyValue(object value)
		{
			// The pattern is not anchored, so text around the formula still matches, e.g. "See
			// =Customer.Title".
			return formulaMatcher.IsMatch((string)value);
		}
		private partial class LocalDefaultResolver : IDefaultResolver
		{
			public LocalDefaultResolver(string descriptionPropertyName)
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				string attName, propertyName;
				// Every failure sets value to an empty string and returns false, so no default is
				// taken: no formula, an unknown attribute, or an unmatched property name.
				if(GetDynamicPropertyParameters(properties.GetPropertyValue<string>(descriptionPropertyName), out attName, out propertyName))
				{
					Jalnora.Genexus.Common.Objects.Attribute att = Jalnora.Genexus.Common.Objects.Attribute.Get(Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties), attName);
					if (att != null)
					{
						// ContextualTitle reads the attribute's ContextualTitleProperty; the other
						// three names read the member of the same name.
						if (propertyName == "ContextualTitle")
						{
							value = att.ContextualTitleProperty;
						}
						else
						{
							if (propertyName == "Description")
							{
								value = att.Description;
							}
							else
							{
								if (propertyName == "Title")
								{
									value = att.Title;

								}
								else
								{
									if (propertyName == "ColumnTitle")
									{
										value = att.ColumnTitle;
									}
									else
									{
										value = string.Empty;
										return false;
									}
								}
							}

						}
					}
					else
					{
						value = string.Empty;
						return false;
					}
					// Reached only when the attribute exists and one of the four names matched.
					return true;
				}
				else
				{
					value = string.Empty;
					return false;
				}
			}

			public string[] GetDependencies()
			{
				return new string[] { descriptionPropertyName };
			}
		}

		static bool GetDynamicPropertyParameters(object value, out string attName, out string propertyName)
		{
			Match m = formulaMatcher.Match((string)value);
			if (m.Success)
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


		/// <summary>
		/// Group 1 is the attribute name, an upper-case letter then letters or digits; group 2 is
		/// one of four property names, e.g. "=Customer.Title" gives "Customer" and "Title".
		/// </summary>
		static Regex formulaMatcher = new Regex("=([A-Z][A-Za-z0-9]*).(ContextualTitle|Description|Title|ColumnTitle)");
		static CalculatedDescriptionProperty()
		{
			PropertyName = "CalculatedDescription";
		}


	}
}
