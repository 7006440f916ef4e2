using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the MaskProperty entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class MaskProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MaskProperty
	{
		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain this property and
		/// every caller shares one definition object.
		/// </summary>
		MaskProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="MaskProperty"/> instance.
		/// </summary>
		public new static MaskProperty Instance { get; } = new MaskProperty();
	}
}
