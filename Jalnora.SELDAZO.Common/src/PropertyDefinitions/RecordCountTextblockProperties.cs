/*
 * Defines two grid properties that control a record-count textblock: whether to generate it, and
 * its caption. They share visibility conditions taken from an IRecordCountPropertiesProxy supplied
 * by each concrete subclass. The proxy reports responsive generation, page-count display and the
 * layout object. The caption reads the generate flag by its public PropertyName, so both
 * properties must live in the same property bag.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class GenerateRecordCountTextblockProperty : Property<bool>
	{
		public GenerateRecordCountTextblockProperty(IRecordCountPropertiesProxy proxy) : base(PropertyName)
		{
			Category = @"item\Grid";

			// The proxy is captured per instance, so each subclass can apply the same rules to a
			// different kind of object.
			VisibleResolver = new LocalVisibleResolver(proxy);
			DefaultResolver = new LocalDefaultResolver();
		}

		public static readonly string PropertyName = "GenerateRecordCountTextblock";

		private class LocalVisibleResolver : IVisibleResolver
		{
			private readonly IRecordCountPropertiesProxy proxy;

			public LocalVisibleResolver(IRecordCountPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				// Lists the layout and page-count properties, whose values IsVisible depends on.
				return new [] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName() };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// All three conditions must hold. A missing layout object gives null, which is not
				// true, so the property stays hidden instead of throwing.
				return proxy.IsGeneratingResponsive(properties) && proxy.GetLayoutObject(properties)?.HasRecordCountTextblock == true && proxy.GetDisplayPageCount(properties);
			}
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The default comes from the model's general settings under this same property
				// name, so a knowledge-base-wide setting seeds every grid.
				value = SELDAZOGeneralSettings.Get(properties.GetModel()).GetPropertyValue<bool>(PropertyName);
				return true;
			}

			public string[] GetDependencies()
			{
				return null;
			}
		}
	}

	public abstract class RecordCountCaptionProperty : Property<string>
	{
		/// <summary>
		/// Private, unlike the generate flag's name, because nothing outside this class needs to
		/// read the caption by name.
		/// </summary>
		private static readonly string PropertyName = "RecordCountCaption";

        public RecordCountCaptionProperty(IRecordCountPropertiesProxy proxy) : base(PropertyName)
		{
			Category = @"item\Grid";

			VisibleResolver = new LocalVisibleResolver(proxy);
			DefaultResolver = new LocalDefaultResolver(proxy);
        }

        private class LocalVisibleResolver : IVisibleResolver
        {
            private readonly IRecordCountPropertiesProxy proxy;

			public LocalVisibleResolver(IRecordCountPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
            {
                // Adds the generate flag to the dependencies, because turning it off must hide the
                // caption.
                return new [] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName(), GenerateRecordCountTextblockProperty.PropertyName };
			}

            public bool IsVisible(IPropertyBag properties)
            {
                // Repeats the generate flag's conditions and then also requires the flag itself to
                // be on. The caption is therefore never visible when the textblock is not
                // generated.
                return 
                    proxy.IsGeneratingResponsive(properties) && proxy.GetDisplayPageCount(properties) && 
                    proxy.GetLayoutObject(properties)?.HasRecordCountTextblock == true && 
                    properties.GetPropertyValue<bool>(GenerateRecordCountTextblockProperty.PropertyName);
            }
        }

        private class LocalDefaultResolver : IDefaultResolver
		{
			private readonly IRecordCountPropertiesProxy proxy;

			public LocalDefaultResolver(IRecordCountPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The proxy decides the default caption, so each subclass can supply its own text.
				value = proxy.GetRecordCountDefaultValue(properties);
				return true;
			}

			public string[] GetDependencies()
			{
				return null;
			}
		}
	}
}
