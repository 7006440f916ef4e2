using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents an <see cref="int"/> property for the ControlInfoCollection MaxSelectionSize entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ControlInfoCollectionMaxSelectionSizeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlInfoCollectionMaxSelectionSizeProperty
	{
		/// <summary>
		/// The maximum selection size resolves through the shared control-info proxy, so its
		/// visibility and default follow the same control-info rules as the other multi-select
		/// options.
		/// </summary>
		public ControlInfoCollectionMaxSelectionSizeProperty()
		    :base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="ControlInfoCollectionMaxSelectionSizeProperty"/> instance.
		/// </summary>
		public new static ControlInfoCollectionMaxSelectionSizeProperty Instance { get; } = new ControlInfoCollectionMaxSelectionSizeProperty();

	}
}
