/*
 * Defines a caption string property for the record count. It is visible under the same proxy
 * checks as GenerateRecordCountTextblockProperty plus that property's own value in the bag, and
 * its default is supplied by the proxy.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class RecordCountCaptionProperty : Property<string>
	{
		static RecordCountCaptionProperty()
		{
			PropertyName = "RecordCountCaption";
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
				// Listing GenerateRecordCountTextblockProperty.PropertyName ties visibility to the
				// flag read in IsVisible, alongside the two proxy-named properties.
				return new string[] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName(), GenerateRecordCountTextblockProperty.PropertyName };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Page count display is checked before the layout object here, so when it is off
				// GetLayoutObject is never called; the flag is read last by its shared static
				// name.
				return this.proxy.IsGeneratingResponsive(properties) &&
					this.proxy.GetDisplayPageCount(properties) &&
					this.proxy.GetLayoutObject(properties).HasRecordCountTextblock &&
					properties.GetPropertyValue<bool>(GenerateRecordCountTextblockProperty.PropertyName);
			}
			#endregion
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			private IRecordCountPropertiesProxy proxy;

			public LocalDefaultResolver(IRecordCountPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}


			#region IDefaultResolver Members

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = this.proxy.GetRecordCountDefaultValue(properties);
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
