using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="bool"/> property for the IsNumericMask entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class IsNumericMaskProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.IsNumericMaskProperty
	{
		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain this property and
		/// every caller shares one definition object.
		/// </summary>
		IsNumericMaskProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="IsNumericMaskProperty"/> instance.
		/// </summary>
		public new static IsNumericMaskProperty Instance { get; } = new IsNumericMaskProperty();
	}
}
