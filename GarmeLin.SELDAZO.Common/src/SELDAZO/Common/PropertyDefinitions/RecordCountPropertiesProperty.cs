/*
 * Registers the record count textblock and caption properties. Through a proxy, it supplies them
 * with what they need from the property bag: the responsive layout object, the default record
 * count caption from the model's web panel designer settings, whether responsive generation is on,
 * and the page count flag. Each property builds its own proxy, but the proxy holds no state, so
 * every proxy answers the same for the same bag.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	[ExcludeFromCodeCoverage]
	public static class RecordCountPropertiesHelper
	{
		/// <summary>
		/// Adds the textblock flag before the caption, so the collection lists them in that order.
		/// </summary>
		public static void AddRecordCountProperties(PatternElementCustomProperties props)
		{
			props.Properties.Add(GenerateRecordCountTextblockProperty.Instance.Definition);
			props.Properties.Add(RecordCountCaptionProperty.Instance.Definition);
		}
	}

	/// <summary>
	/// Represents a <see cref="bool"/> property for the GenerateRecordCountTextblock entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class GenerateRecordCountTextblockProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.GenerateRecordCountTextblockProperty
	{
		public GenerateRecordCountTextblockProperty() :
		    base(new RecordCountPropertiesProxy())
        {
		}

		/// <summary>
		/// Gets the one and only <see cref="GenerateRecordCountTextblockProperty"/> instance.
		/// </summary>
		public static readonly GenerateRecordCountTextblockProperty Instance = new GenerateRecordCountTextblockProperty();
	}

	/// <summary>
	/// Represents a <see cref="string"/> property for the RecordCountCaption entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class RecordCountCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.RecordCountCaptionProperty
	{
		public RecordCountCaptionProperty() :
		    base(new RecordCountPropertiesProxy())
        {
		}

		/// <summary>
		/// Gets the one and only <see cref="RecordCountCaptionProperty"/> instance.
		/// </summary>
		public static readonly RecordCountCaptionProperty Instance = new RecordCountCaptionProperty();

	}

	[ExcludeFromCodeCoverage]
	internal class RecordCountPropertiesProxy : IRecordCountPropertiesProxy
	{
		public LayoutObject GetLayoutObject(IPropertyBag properties)
		{
			var layoutObjectReference = properties.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
			// With no reference the result is null. Otherwise the cached layout object is looked
			// up by the reference's entity key within the bag's model.
			return
			    layoutObjectReference == null
			    			? null
				: LayoutObjectCache.GetLayoutObject(
				layoutObjectReference.EntityKey,
				ResolverHelper.GetModel(properties));
		}

		/// <summary>
		/// Must match the key read in GetLayoutObject.
		/// </summary>
		public string GetLayoutObjectPropertyName() => "ResponsiveLayoutObjectReference";

		public string GetRecordCountDefaultValue(IPropertyBag properties)
		{
			// The default caption comes from model-wide designer settings, not from the element
			// itself.
			return Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Get(ResolverHelper.GetModel(properties)).RecordCountCaption;
		}

		public bool IsGeneratingResponsive(IPropertyBag properties)
		{
			return ResolversHelper.IsGeneratingResponsive(properties);
		}

		public bool GetDisplayPageCount(IPropertyBag properties)
		{
			return properties.GetPropertyValue<bool>("pageCount");
		}

		public string GetDisplayPageCountPropertyName()
		{
			// Returns the same key that GetDisplayPageCount reads; keep the two in step.
			return "pageCount";
		}
	}
}
