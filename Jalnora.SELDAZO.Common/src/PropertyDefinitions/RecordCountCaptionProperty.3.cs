/*
 * Caption text property for the record count. Its visibility repeats the three proxy checks used
 * by GenerateRecordCountTextblock. It also requires that property to be true in the same bag, so
 * the caption appears only when the textblock will be generated. The proxy also supplies the
 * default caption.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Localization;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class RecordCountCaptionProperty : Property<string>
	{
		static RecordCountCaptionProperty()
		{
			PropertyName = "RecordCountCaption";
		}

		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(IRecordCountPropertiesProxy proxy) => this.proxy = proxy;

			/// <summary>
			/// Adds GenerateRecordCountTextblock's name to the dependencies so that switching it
			/// off hides the caption.
			/// </summary>
			public string[] GetDependencies() => new[] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName(), GenerateRecordCountTextblockProperty.PropertyName };

			public bool IsVisible(IPropertyBag properties) => proxy.IsGeneratingResponsive(properties) && proxy.GetDisplayPageCount(properties) && proxy.GetLayoutObject(properties).HasRecordCountTextblock && properties.GetPropertyValue<bool>(GenerateRecordCountTextblockProperty.PropertyName);
		}

		private partial class LocalDefaultResolver : IDefaultResolver
		{
			public LocalDefaultResolver(IRecordCountPropertiesProxy proxy) => this.proxy = proxy;

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The proxy computes the default; it is always reported as present.
				value = proxy.GetRecordCountDefaultValue(properties);
				return true;
			}

			public string[] GetDependencies() => null;
		}
	}
}
