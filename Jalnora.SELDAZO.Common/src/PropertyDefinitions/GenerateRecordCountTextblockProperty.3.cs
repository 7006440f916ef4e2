/*
 * Boolean property that is shown only when responsive generation is on, the layout object has a
 * record count textblock, and page count display is enabled. All three are read through the proxy.
 * Its default comes from the model-wide general settings property of the same name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class GenerateRecordCountTextblockProperty : Property<bool>
	{
		static GenerateRecordCountTextblockProperty()
		{
			PropertyName = "GenerateRecordCountTextblock";
		}

		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(IRecordCountPropertiesProxy proxy) => this.proxy = proxy;

			/// <summary>
			/// Lists the layout and page-count property names so that visibility is re-evaluated
			/// when either changes; the responsive check is not listed.
			/// </summary>
			public string[] GetDependencies() => new[] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName() };

			/// <summary>
			/// Short-circuit order means the layout object is fetched only when responsive
			/// generation is on.
			/// </summary>
			public bool IsVisible(IPropertyBag properties) => proxy.IsGeneratingResponsive(properties) && proxy.GetLayoutObject(properties).HasRecordCountTextblock && proxy.GetDisplayPageCount(properties);
		}
		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Always reports a default, taken from the general settings of the model the bag
				// belongs to.
				value = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(ResolverHelper.GetModel(properties)).GetPropertyValue<bool>("GenerateRecordCountTextblock");
				return true;
			}

			public string[] GetDependencies() => null;
		}
	}
}
