using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the OutputValue entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class OutputValueProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.OutputValueProperty
	{
		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain this property and
		/// every caller shares one definition object.
		/// </summary>
		OutputValueProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="OutputValueProperty"/> instance.
		/// </summary>
		public new static OutputValueProperty Instance { get; } = new OutputValueProperty();
	}
}
