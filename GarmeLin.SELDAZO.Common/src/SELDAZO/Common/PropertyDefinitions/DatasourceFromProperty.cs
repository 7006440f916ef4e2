using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents an <see cref="Jalnora.SELDAZO.Common.ControlInfoObject"/> property for the DatasourceFrom option
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class DatasourceFromProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty
	{
		/// <summary>
		/// Visibility, defaults and read-only state come from the shared control-info resolver
		/// proxy, not from resolvers of its own.
		/// </summary>
		DatasourceFromProperty() : base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="DatasourceFromProperty"/> instance.
		/// </summary>
		public new static DatasourceFromProperty Instance { get; } = new DatasourceFromProperty();
	}
}
