using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the ControlInfo ToggleStyle entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ToggleStyleProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ToggleStyleProperty
	{
		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain this property and
		/// every caller shares one definition object.
		/// </summary>
		ToggleStyleProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="ToggleStyleProperty"/> instance.
		/// </summary>
		public new static ToggleStyleProperty Instance { get; } = new ToggleStyleProperty();
	}
}
