/*
 * Static helpers used by resolvers. One reads the instance's web form defaults. The other finds
 * the grid layout object of the WorkWith or SubWorkWith element that encloses a property's owner.
 */
using System;

using Artech.Architecture.Common.Objects;

using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
	public static class ESResolversHelper
	{
		public static string GetInstanceWebFormDefaults(IPropertyBag properties)
		{
			return ResolversBasicFunctions.GetInstanceWebFormDefaults(properties, "webFormDefaults");
		}
		
		public static LayoutObject GetGridElementLayout(IPropertyBag properties)
		{
			// The bag must be a PropertyManager owned by a PatternInstanceElementAttributes.
			PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;

			// Walks up through the parents; element ends as null when no WorkWith or SubWorkWith
			// ancestor exists.
			for (; element != null; element = element.Parent)
			{
				if (element.Type == "WorkWith" || element.Type == "SubWorkWith")
				{
					break;
				}
			}

			KBObjectReference gridElementLayout = null;
			if (element != null)
			{
				// The root's webFormDefaults picks the responsive or the older reference pair, and
				// EditMode "Master Detail" picks the master-detail one. Any other webFormDefaults
				// value leaves the reference null.
				switch (element.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults"))
				{
					case "Responsive Web Design":
						if (element.Attributes.GetPropertyValue<string>("EditMode") == "Master Detail")
						{
							gridElementLayout = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailResponsiveLayoutObjectReference");
						}
						else
						{
							gridElementLayout = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
						}
						break;
					case "Previous versions compatible":
						if (element.Attributes.GetPropertyValue<string>("EditMode") == "Master Detail")
						{
							gridElementLayout = element.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailLayoutObjectReference");
						}
						else
						{
							gridElementLayout = element.Attributes.GetPropertyValue<KBObjectReference>("LayoutObjectReference");
						}
						break;
				}
			}
			// Looks the reference up through LayoutObjectCache in the instance's model, and
			// returns null when no reference was chosen.
			return (gridElementLayout == null) ? null : LayoutObjectCache.GetLayoutObject(gridElementLayout.EntityKey, element.Instance.Model);
		}
	}
}
