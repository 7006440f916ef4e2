using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the ClearSelectionActionCaptionProperty entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ClearSelectionActionCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ClearSelectionActionCaptionProperty
	{
		/// <summary>
		/// The constructor is protected, so only derived types can create more instances, and the
		/// control-info proxy drives this caption's resolution.
		/// </summary>
		protected ClearSelectionActionCaptionProperty() :
		    base(ControlInfoResolverProxy.Instance)
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="ClearSelectionActionCaptionProperty"/> instance.
		/// </summary>
		public new static ClearSelectionActionCaptionProperty Instance { get; } = new ClearSelectionActionCaptionProperty();
	}
}
