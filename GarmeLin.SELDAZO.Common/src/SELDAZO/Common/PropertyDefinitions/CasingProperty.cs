using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the Casing entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class CasingProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CasingProperty
	{
		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain this property and
		/// every caller shares one definition object.
		/// </summary>
		CasingProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="CasingProperty"/> instance.
		/// </summary>
		public new static CasingProperty Instance { get; } = new CasingProperty();
	}
}
