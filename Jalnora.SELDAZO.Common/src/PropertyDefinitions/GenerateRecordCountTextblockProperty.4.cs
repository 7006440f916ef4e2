/*
 * Decides when the generate-record-count-textblock flag is shown and where its default comes from.
 * Visibility goes through the record count proxy given by the caller. The default is copied from
 * the same-named property of the model's K2B general settings, so it relies on the static
 * PropertyName set in the static constructor.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Enumerators;
using Artech.Common.Helpers.Service;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class GenerateRecordCountTextblockProperty : LanviRa.Utils.Property<bool>
	{
		private partial class LocalVisibleResolver : IVisibleResolver, IResolver
		{
			public LocalVisibleResolver(IRecordCountPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				// Lists the layout object and page count property names so that visibility is
				// recomputed when either changes.
				return new string[2] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName() };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// All three conditions must hold; because && short-circuits, the layout object is
				// fetched only once responsive generation is confirmed.
				return proxy.IsGeneratingResponsive(properties) && proxy.GetLayoutObject(properties).HasRecordCountTextblock && proxy.GetDisplayPageCount(properties);
			}
		}

		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			public LocalDefaultResolver()
			{
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = ((PropertiesObject)K2BGeneralSettings.GetK2BGeneralSettings(ResolverHelper.GetModel(properties))).GetPropertyValue<bool>(PropertyName);
				return true;
			}

			public string[] GetDependencies()
			{
				// Returns null instead of a list of names, since the default reads no named
				// property of the bag.
				return null;
			}
		}

		static GenerateRecordCountTextblockProperty()
		{
			PropertyName = "GenerateRecordCountTextblock";
		}
	}
}
