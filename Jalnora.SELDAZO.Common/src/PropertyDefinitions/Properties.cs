/*
 * Defines property definitions whose nested resolvers decide when a property is visible in a
 * property bag and what default value it takes. The record count caption and textblock flag share
 * a proxy that supplies the layout object and page count values. The caption is visible under the
 * same conditions as the flag, plus the flag being true. The calculated description reads a
 * formula such as "=Customer.Title" from another property and defaults to that attribute's text.
 * The date range provider check accepts only a data provider with a specific output type.
 */
using System;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Tools;
using Artech.Genexus.Common.Helpers.Runtime;
using Artech.Genexus.Common.Helpers.DataBase;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class GenerateRecordCountTextblockProperty : Property<bool>
	{
		static GenerateRecordCountTextblockProperty()
		{
			PropertyName = "GenerateRecordCountTextblock";
		}
		private class LocalVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
		{
			/// <summary>
			/// Supplies the names and values of the layout object and display page count
			/// properties, so one resolver serves any owner of those properties.
			/// </summary>
			private IRecordCountPropertiesProxy proxy;
			public LocalVisibleResolver (IRecordCountPropertiesProxy proxy) : base()
			{
				this.proxy = proxy;
			}
			/// <summary>
			/// Lists the properties whose changes should re-run IsVisible; these are the two
			/// proxy-named properties it reads.
			/// </summary>
			public string[] GetDependencies ()
			{
				return new string[2]
				{
					proxy.GetLayoutObjectPropertyName(),
					this.proxy.GetDisplayPageCountPropertyName()
				};
			}
			/// <summary>
			/// The &amp;&amp; chain short-circuits, so GetLayoutObject is called only when
			/// responsive generation is on.
			/// </summary>
			public bool IsVisible (Jalnora.Common.Properties.IPropertyBag properties)
			{
				return
					proxy.IsGeneratingResponsive(properties) &&
					proxy.GetLayoutObject(properties).HasRecordCountTextblock &&
					proxy.GetDisplayPageCount(properties);
			}
		}
		private class LocalDefaultResolver : Jalnora.Common.Properties.IDefaultResolver
		{
			public LocalDefaultResolver () : base()
			{
			}
			/// <summary>
			/// The default is read from the model's general settings under the same property name;
			/// returning true reports that a value was supplied.
			/// </summary>
			public bool GetDefaultValue (Jalnora.Common.Properties.IPropertyBag properties, out object value)
			{
				value = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(ResolverHelper.GetModel (properties)).GetPropertyValue<bool>("GenerateRecordCountTextblock");
				return true;
			}
			/// <summary>
			/// Declares no dependencies, unlike the visible resolver.
			/// </summary>
			public string[] GetDependencies ()
			{
				return null;
			}
		}

	}
}
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class RecordCountCaptionProperty : Property<string>
	{
		static RecordCountCaptionProperty()
		{
			PropertyName = "RecordCountCaption";
		}
		private class LocalVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
		{
			private IRecordCountPropertiesProxy proxy;
			public LocalVisibleResolver (IRecordCountPropertiesProxy proxy) : base()
			{
				this.proxy = proxy;
			}
			public string[] GetDependencies ()
			{
				return new string[3]
				{
					this.proxy.GetLayoutObjectPropertyName(),
					this.proxy.GetDisplayPageCountPropertyName(),
					GenerateRecordCountTextblockProperty.PropertyName
				};
			}
			/// <summary>
			/// Visible under the same three conditions as the textblock flag, plus the flag itself
			/// being true. For example, with responsive generation, a textblock-capable layout and
			/// page count shown but the flag false, the caption stays hidden.
			/// </summary>
			public bool IsVisible (Jalnora.Common.Properties.IPropertyBag properties)
			{
				return
					this.proxy.IsGeneratingResponsive(properties) &&
					this.proxy.GetDisplayPageCount(properties) &&
					this.proxy.GetLayoutObject(properties).HasRecordCountTextblock &&
					properties.GetPropertyValue<bool>(GenerateRecordCountTextblockProperty.PropertyName);
			}
		}
		private class LocalDefaultResolver : Jalnora.Common.Properties.IDefaultResolver
		{
			private IRecordCountPropertiesProxy proxy;
			public LocalDefaultResolver (IRecordCountPropertiesProxy proxy) : base()
			{
				this.proxy = proxy;
			}
			/// <summary>
			/// The default comes entirely from the proxy.
			/// </summary>
			public bool GetDefaultValue (Jalnora.Common.Properties.IPropertyBag properties, out object value)
			{
				value = this.proxy.GetRecordCountDefaultValue(properties);
				return true;
			}
			public string[] GetDependencies ()
			{
				return null;
			}
		}

	}
}
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class CalculatedDescriptionProperty : Property<string>
	{
		private static Regex formulaMatcher;
		static CalculatedDescriptionProperty()
		{
			PropertyName = "CalculatedDescription";
			// Group 1 is a name starting with an uppercase letter and group 2 is one of four
			// property keywords; the match is unanchored, so the formula may appear anywhere in
			// the value.
			formulaMatcher = new Regex("=([A-Z][A-Za-z0-9_]*).(ContextualTitle|Description|Title|ColumnTitle)");
		}
		private class LocalVisibleResolver : Jalnora.Common.Properties.IVisibleResolver
		{
			private string descriptionPropertyName;
			public LocalVisibleResolver (string descriptionPropertyName) : base()
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}
			public string[] GetDependencies ()
			{
				return new string[1]
				{
					this.descriptionPropertyName
				};
			}
			/// <summary>
			/// Visible only while the description property holds a formula the pattern recognises.
			/// </summary>
			public bool IsVisible (Jalnora.Common.Properties.IPropertyBag properties)
			{
				return IsDynamicPropertyValue(properties.GetPropertyValue<string>(this.descriptionPropertyName));
			}
		}
		private class LocalDefaultResolver : Jalnora.Common.Properties.IDefaultResolver
		{
			private string descriptionPropertyName;
			public LocalDefaultResolver (string descriptionPropertyName) : base()
			{
				this.descriptionPropertyName = descriptionPropertyName;
			}
			/// <summary>
			/// Trace for "=Customer.Title": the attribute "Customer" is looked up in the model and
			/// its Title becomes the default. The other three keywords map to Description,
			/// ColumnTitle and ContextualTitleProperty.
			/// </summary>
			public bool GetDefaultValue (Jalnora.Common.Properties.IPropertyBag properties, out object value)
			{
				string externalEntityName;
				string attributeName;
				if (GetDynamicPropertyParameters(properties.GetPropertyValue<string>(this.descriptionPropertyName), out externalEntityName, out attributeName))
				{
					if (attributeName == "Title")
					{
						Jalnora.Genexus.Common.Objects.Attribute attRef = Jalnora.Genexus.Common.Objects.Attribute.Get(ResolverHelper.GetModel(properties), externalEntityName);
						// If no attribute has that name, control falls through to the empty
						// default.
						if (attRef != null)
						{
							value = attRef.Title;
							return true;
						}
					}
					if (attributeName == "Description")
					{
						Jalnora.Genexus.Common.Objects.Attribute attRef = Jalnora.Genexus.Common.Objects.Attribute.Get(ResolverHelper.GetModel(properties), externalEntityName);
						if (attRef != null)
						{
							value = attRef.Description;
							return true;
						}
					}
					if (attributeName == "ColumnTitle")
					{
						Jalnora.Genexus.Common.Objects.Attribute attRef = Jalnora.Genexus.Common.Objects.Attribute.Get(ResolverHelper.GetModel(properties), externalEntityName);
						if (attRef != null)
						{
							value = attRef.ColumnTitle;
							return true;
						}
					}
					if (attributeName == "ContextualTitle")
					{
						Jalnora.Genexus.Common.Objects.Attribute attRef = Jalnora.Genexus.Common.Objects.Attribute.Get(ResolverHelper.GetModel(properties), externalEntityName);
						if (attRef != null)
						{
							value = attRef.ContextualTitleProperty;
							return true;
						}
					}
				}
				// Reached when the value is null, does not match, or names no existing attribute;
				// false reports that no default was resolved.
				value = string.Empty;
				return false;
			}
			/// <summary>
			/// Lists the description property so the default is recomputed when the formula
			/// changes.
			/// </summary>
			public string[] GetDependencies ()
			{
				return new string[1]
				{
					this.descriptionPropertyName
				};
			}
		}
		private static bool IsDynamicPropertyValue(string value)
		{
			return value != null && formulaMatcher.IsMatch(value);
		}
		/// <summary>
		/// Splits a formula into the attribute name and the property keyword, as used by the
		/// default resolver.
		/// </summary>
		private static bool GetDynamicPropertyParameters(string value, out string attName, out string propertyName)
		{
			// Match.Empty is never successful, so a null value takes the failure branch with both
			// outputs null.
			Match match = value != null ? formulaMatcher.Match(value) : Match.Empty;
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
	}
}
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class DateRangeSetProviderProperty : Property<KBObjectReference>
	{
		/// <summary>
		/// Resolves the reference and accepts it only when it is a DataProvider whose OutputSDT
		/// names K2BT_ImageRegionsDefinition. A null reference, a non-data-provider object or a
		/// missing OutputSDT all leave the name null, which adds an error at the given position and
		/// returns false.
		/// </summary>
		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, Jalnora.Common.Location.IPosition position)
		{
			KBObject refObj = objRef != null ? objRef.GetKBObject(model) : null;
			DataProvider dp = refObj as DataProvider;
			string returnTypeName = null;
			if (dp != null)
			{
				KBObjectReference returnTypeRef = dp.GetPropertyValue<KBObjectReference>("OutputSDT");
				if (returnTypeRef != null)
				{
					// The output type is resolved against the data provider's own model.
					returnTypeName = returnTypeRef.GetKBObject(dp.Model).Name;
				}
			}
			if (returnTypeName != "K2BT_ImageRegionsDefinition")
			{
				messages.Add(new OutputError(Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, position));
				return false;
			}
			return true;
		}
		static DateRangeSetProviderProperty()
		{
			PropertyName = "DateRangeSetProvider";
		}
	}
}
