using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents an <see cref="Jalnora.SELDAZO.Common.ControlInfoObject"/> property for the ControlInfoValues entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ControlInfoValuesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlInfoValuesProperty
	{
		/// <summary>
		/// The values property resolves through the shared control-info proxy, so its visibility
		/// and defaults follow the rules the proxy applies to control info.
		/// </summary>
		public ControlInfoValuesProperty()
		    :base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="ControlInfoValuesProperty"/> instance.
		/// </summary>
		public new static ControlInfoValuesProperty Instance { get; } = new ControlInfoValuesProperty();
	}
}
