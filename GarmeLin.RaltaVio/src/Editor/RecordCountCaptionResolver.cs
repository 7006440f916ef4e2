/*
 * Supplies the default value and visibility of a record-count caption property. The default is
 * read from the model's general settings under "RecordCountCaption". The property is shown only
 * when three things hold: the pattern's web form defaults are "Responsive Web Design", the
 * referenced responsive layout has a record count textblock, and the general setting for
 * generating that textblock is true.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	class RecordCountCaptionResolver : IVisibleResolver, IResolver, IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var model = ResolverHelper.GetModel(properties);
			var settings = SELDAZOGeneralSettings.Get(model);
			// The default always comes from the settings, so returning true marks a value as
			// supplied even if the setting is empty.
			value = settings.GetPropertyValue<string>("RecordCountCaption");
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { "ResponsiveLayoutObject" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			if (ResolversHelper.GetPatternElement(properties).InstancePart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				var model = ResolverHelper.GetModel(properties);
				var layoutReference = properties.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
				// A missing layout reference passes a null key to the cache instead of failing. A
				// null layout then falls through to the hidden result.
				var responsiveLayout = LayoutObjectCache.GetLayoutObject(layoutReference != null ? layoutReference.EntityKey : null, model);

				if (responsiveLayout != null && responsiveLayout.HasRecordCountTextblock)
				{
					var settings = SELDAZOGeneralSettings.Get(model);

					return settings.GetPropertyValue<bool>("GenerateRecordCountTextblock");
				}
			}
			return false;
		}
	}
}
