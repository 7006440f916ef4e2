/*
 * Adds a visibility rule and a type check to a property whose value is a KBObjectReference. The
 * nested resolver lists DatasourceFrom as its dependency. It shows the property only when the
 * CalendarNodeProxy reports that value as Attributes. IsValidSelectedAttribute reads the stored
 * reference under PropertyName and resolves it against the bag's model. It then passes the result
 * to the time-based type check in the Helpers class.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Artech.Architecture.Common.Collections;
using Artech.Common.Util;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public abstract partial class ItemDateToProperty : Property<KBObjectReference>
	{
		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(CalendarNodeProxy proxy)
			{
				this.proxy = proxy;
			}
			public string[] GetDependencies()
			{
				// The name listed here matches the value IsVisible reads through the proxy.
				return new string[] { "DatasourceFrom" };
			}
			public bool IsVisible(IPropertyBag properties)
			{
				DataSourceFromValues datasourceFrom = proxy.GetDataSourceFrom(properties);
				return (datasourceFrom == DataSourceFromValues.Attributes);
			}
		}
		public static bool IsValidSelectedAttribute(IPropertyBag properties)
		{
			KBObjectReference objectRef = properties.GetPropertyValue<KBObjectReference>(PropertyName);
			// If no reference is stored, or the resolved object is not an ITypedObject, the ?. and
			// as operators give null, and that null is what the check receives.
			ITypedObject typedObject = objectRef?.GetKBObject(properties.GetModel()) as ITypedObject;

			// The result of this method is exactly the helper's answer for the resolved object.
			return Helpers.Helpers.IsTimeBasedTypedObject(typedObject);
		}
  }
}
