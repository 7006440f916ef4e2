/*
 * Controls when the record count caption is shown and supplies its default through the proxy
 * handed to each resolver. The caption needs the same conditions as the
 * generate-record-count-textblock flag, and the flag itself must also be set, so it reads
 * GenerateRecordCountTextblockProperty.PropertyName.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Enumerators;
using Artech.Common.Helpers.Service;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class RecordCountCaptionProperty : LanviRa.Utils.Property<string>
	{
		private partial class LocalVisibleResolver : IVisibleResolver, IResolver
		{
			public LocalVisibleResolver(IRecordCountPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				// The third entry ties the caption's visibility to changes of the textblock flag.
				return new string[3] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName(), GenerateRecordCountTextblockProperty.PropertyName };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Conditions are checked left to right and stop at the first false one, so the
				// layout object is fetched only after responsive generation and page count display
				// are confirmed.
				return proxy.IsGeneratingResponsive(properties) && proxy.GetDisplayPageCount(properties) && proxy.GetLayoutObject(properties).HasRecordCountTextblock && properties.GetPropertyValue<bool>(GenerateRecordCountTextblockProperty.PropertyName);
			}
		}

		private partial class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			public LocalDefaultResolver(IRecordCountPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The default text comes entirely from the proxy, and it is always reported as
				// found.
				value = proxy.GetRecordCountDefaultValue(properties);
				return true;
			}

			public string[] GetDependencies()
			{
				return null;
			}
		}

		static RecordCountCaptionProperty()
		{
			PropertyName = "RecordCountCaption";
		}
	}
}
