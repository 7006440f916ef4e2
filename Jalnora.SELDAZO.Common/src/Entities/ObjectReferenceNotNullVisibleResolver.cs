/*
 * Shows a property only while another property, named at construction, holds a non-null
 * KBObjectReference; that same name is the one reported dependency, so one class serves any
 * reference property.
 */
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.Entities
{
	class ObjectReferenceNotNullVisibleResolver : IVisibleResolver
	{
		private readonly string _propertyReference;

		public ObjectReferenceNotNullVisibleResolver(string propertyReference)
		{
			_propertyReference = propertyReference;
		}

		public string[] GetDependencies()
		{
			return new string[] { _propertyReference };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<KBObjectReference>(_propertyReference) != null;
		}
	}
}
