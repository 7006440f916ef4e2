/*
 * Holds one shared instance of the horizontal-scroll property; its default resolver copies the
 * HorizontalScroll value from the model's general settings.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common
{
	public partial class HorizontalScrollProperty : Property<HorizontalScrollEnum>
	{
		private static readonly HorizontalScrollProperty instance;

		public static HorizontalScrollProperty Instance { get { return instance; } }

		static HorizontalScrollProperty()
		{
			instance = new HorizontalScrollProperty();
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				SELDAZOGeneralSettings seldaZoGeneralSettings = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(ResolverHelper.GetModel(properties));
				// Stored as the enum's name string rather than the enum, so value is never null
				// and the method returns true.
				value = seldaZoGeneralSettings.GetPropertyValue<HorizontalScrollEnum>("HorizontalScroll").ToString();
				return value!=null;
			}

			public string[] GetDependencies()
			{
				// Null means the default declares no dependencies.
				return null;
			}
		}
	}

}
