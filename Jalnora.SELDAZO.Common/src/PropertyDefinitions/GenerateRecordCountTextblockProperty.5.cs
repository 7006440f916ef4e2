/*
 * Defines a boolean property for generating a record count textblock. It is shown only when the
 * proxy reports responsive generation, a layout with a record count textblock, and page count
 * display turned on. Its default comes from the model's K2B general settings.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class GenerateRecordCountTextblockProperty : Property<bool>
	{
		static GenerateRecordCountTextblockProperty()
		{
			PropertyName = "GenerateRecordCountTextblock";
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			private IRecordCountPropertiesProxy proxy;

			public LocalVisibleResolver(IRecordCountPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			#region IVisibleResolver Members

			public string[] GetDependencies()
			{
				return new string[] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName() };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// The && chain short-circuits, so GetLayoutObject is called only when responsive
				// generation is on.
				return this.proxy.IsGeneratingResponsive(properties) &&
					this.proxy.GetLayoutObject(properties).HasRecordCountTextblock &&
					this.proxy.GetDisplayPageCount(properties);
			}
			#endregion
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public LocalDefaultResolver()
			{

			}


			#region IDefaultResolver Members

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Always returns true, so the default is the general settings'
				// GenerateRecordCountTextblock value.
				value = K2BGeneralSettings.GetK2BGeneralSettings(ResolverHelper.GetModel(properties)).GetPropertyValue<bool>("GenerateRecordCountTextblock");
				return true;
			}

			public string[] GetDependencies()
			{
				return null;
			}

			#endregion
		}

	}
}
