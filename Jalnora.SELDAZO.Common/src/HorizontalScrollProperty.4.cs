/*
 * Provides a shared property of type HorizontalScrollEnum whose default is copied from the
 * HorizontalScroll setting in the model's general settings.
 */
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common
{
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Resources;
	using Jalnora.Genexus.Common.CustomTypes;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.Genexus.Common.Resources;
    using Jalnora.Genexus.Common.Services;
    using Jalnora.SELDAZO.Common.Entities;

	using LanviRa.Utils;

    public class HorizontalScrollProperty : Property<HorizontalScrollEnum>
	{
		public static HorizontalScrollProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)]get; } = new HorizontalScrollProperty();

		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
                KBModel model = ResolverHelper.GetModel(properties);

                SELDAZOGeneralSettings generals = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(model);
                // The default is stored as the enum's name string; since an enum's ToString never
                // returns null, the method always reports that a default exists.
                value = generals.GetPropertyValue<HorizontalScrollEnum>("HorizontalScroll").ToString();
                return value != null;
            }
			public string[] GetDependencies()
			{
				return null;
			}
		}
	}
}
