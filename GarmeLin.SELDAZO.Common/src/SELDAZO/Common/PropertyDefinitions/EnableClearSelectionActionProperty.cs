using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="bool"/> property for the EnableClearSelectionActionProperty entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class EnableClearSelectionActionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableClearSelectionActionProperty
	{
		/// <summary>
		/// The constructor is protected, so only derived types can create more instances, and the
		/// control-info proxy drives this property's resolution.
		/// </summary>
		protected EnableClearSelectionActionProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="EnableClearSelectionActionProperty"/> instance.
		/// </summary>
		public new static EnableClearSelectionActionProperty Instance { get; } = new EnableClearSelectionActionProperty();
	}
}
