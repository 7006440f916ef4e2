using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="bool"/> property for the EnableSelectAllAction entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class EnableSelectAllActionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableSelectAllActionProperty
	{
		/// <summary>
		/// The constructor is protected, so only derived types can create more instances, and the
		/// control-info proxy drives this property's resolution.
		/// </summary>
		protected EnableSelectAllActionProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="EnableSelectAllActionProperty"/> instance.
		/// </summary>
		public new static EnableSelectAllActionProperty Instance { get; } = new EnableSelectAllActionProperty();
	}
}
