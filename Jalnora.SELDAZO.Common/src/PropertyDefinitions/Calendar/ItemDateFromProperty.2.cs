/*
 * Declares the calendar property holding a KBObjectReference. It has a static check that the
 * referenced object is a time-based typed object, and a nested resolver that shows the property
 * only when the proxy reports the data source as Attributes.
 */
using System.Windows.Forms.Design;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public abstract class ItemDateFromProperty : Property<KBObjectReference>
	{
		#region Public Methods

		/// <summary>
		/// Validates if the selected attribute (if any) is a valid Calendar Item Date From attribute. 
		/// </summary>
		/// <param name="properties">The properties being validated.</param>
		public static bool IsValidSelectedAttribute(IPropertyBag properties)
		{
			KBObjectReference itemDateFromReference = properties.GetPropertyValue<KBObjectReference>(PropertyName);
			// The null-conditional gives null when no reference is set, and the as cast gives null
			// for objects that are not ITypedObject, so either case reaches IsTimeBasedTypedObject
			// as null.
			ITypedObject selectedAttribute = itemDateFromReference?.GetKBObject(ResolverHelper.GetModel(properties)) as ITypedObject;
			return selectedAttribute.IsTimeBasedTypedObject();
		}
		#endregion

		#region Local Classes

		private class LocalVisibleResolver : IVisibleResolver
		{
			private readonly CalendarNodeProxy proxy;

			public LocalVisibleResolver(CalendarNodeProxy proxy)
			{
				this.proxy = proxy;
			}
			
			public string[] GetDependencies()
			{
				return new [] {"DatasourceFrom"};
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return proxy.GetDataSourceFrom(properties) == DataSourceFromValues.Attributes;
			}
		}

		#endregion
	}
}
