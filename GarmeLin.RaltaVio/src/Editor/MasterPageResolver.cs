/*
 * Derives the default master page from the layout object chosen for the element. When not
 * generating responsive output it reads "LayoutObjectReference"; otherwise it reads
 * "ResponsiveLayoutObjectReference". The referenced layout object is fetched through
 * LayoutObjectCache, and its MasterPageReference becomes the value. Because the method returns
 * value != null, no default is reported when no layout is set or the layout has no master page.
 * The dependencies name both layout properties.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

namespace GarmeLin.RaltaVio.Editor
{
	internal class MasterPageResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PropertyManager pm = properties as PropertyManager;
			PatternInstanceElement element = (pm.Owner as PatternInstanceElementAttributes).Element;

			value = null;

			if (!ResolversHelper.IsGeneratingResponsive(properties))
			{
				KBObjectReference layoutObject = pm.GetPropertyValue<KBObjectReference>("LayoutObjectReference");

				// Both the reference and its EntityKey must be present before the cache is
				// queried. The null-conditional after GetLayoutObject turns a null cache result
				// into a null value.
				if(layoutObject != null && layoutObject.EntityKey != null)
				{
					WebPanelReference r = LayoutObjectCache.GetLayoutObject(layoutObject?.EntityKey, element.Instance.Model)?.MasterPageReference;
					value = r;
				}
				
			} 
			else if (ResolversHelper.IsGeneratingResponsive(properties))
			{
				KBObjectReference layoutObject = pm.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");

				if (layoutObject != null && layoutObject.EntityKey != null)
				{
					WebPanelReference r = LayoutObjectCache.GetLayoutObject(layoutObject?.EntityKey, element.Instance.Model)?.MasterPageReference;
					value = r;
					
				}		
			}

			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[]
			{
				"LayoutObject",
				"ResponsiveLayoutObject"
			};
		}
	}
}
