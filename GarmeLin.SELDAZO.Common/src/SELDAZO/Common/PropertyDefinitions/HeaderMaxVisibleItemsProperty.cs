using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents an <see cref="int"/> property for the HeaderMaxVisibleItems entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class HeaderMaxVisibleItemsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.HeaderMaxVisibleItemsProperty
	{
		/// <summary>
		/// The constructor is protected, so only derived types can create more instances, and the
		/// control-info proxy drives this property's resolution.
		/// </summary>
		protected HeaderMaxVisibleItemsProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="HeaderMaxVisibleItemsProperty"/> instance.
		/// </summary>
		public new static HeaderMaxVisibleItemsProperty Instance { get; } = new HeaderMaxVisibleItemsProperty();
	}
}
