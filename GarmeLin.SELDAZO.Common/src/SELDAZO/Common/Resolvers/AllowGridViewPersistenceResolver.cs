/*
 * Subclasses supply three hooks (the responsive check, the name of the per-element grid settings
 * flag, and the layout object), and IsVisible combines them. The flag name returned by the
 * subclass also goes into GetDependencies, so visibility is recomputed when that flag or either
 * layout object property changes.
 */
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	/// <summary>
	/// Visible only when generating responsive, grid settings are on for this element, and the grid
	/// settings layout supports grid views.
	/// </summary>
	public abstract class AllowGridViewPersistenceResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "ResponsiveLayoutObject", "MasterDetailResponsiveLayoutObject", this.GetGenerateGridSettingsProperty() };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			LayoutObject layout = this.GetLayoutObject(properties);
			// This requires the bag to be a PropertyManager whose Owner is
			// PatternInstanceElementAttributes. With any other bag the "as" casts give null and
			// the member access throws.
			PatternInstanceElement gridElement = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
			// The checks run left to right and stop at the first false. A missing layout or grid
			// settings layout passes a null key, and a null cache result does not equal true, so
			// the setting is hidden.
			return this.IsGeneratingResponsive(properties) &&
				   gridElement.Attributes.GetPropertyValue<bool>(this.GetGenerateGridSettingsProperty()) &&
				   Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(layout?.GridSettingsLayout?.EntityKey, properties.GetModel())?.GridSettingsSupportsGridViews == true;
		}

		protected abstract bool IsGeneratingResponsive(IPropertyBag properties);
		protected abstract string GetGenerateGridSettingsProperty();
		protected abstract LayoutObject GetLayoutObject(IPropertyBag properties);
	}
}
