using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the ControlInfo DataproviderItemTrailingText entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class DataproviderItemTrailingTextProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataproviderItemTrailingTextProperty
	{
		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain this property and
		/// every caller shares one definition object.
		/// </summary>
		DataproviderItemTrailingTextProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="DataproviderItemTrailingTextProperty"/> instance.
		/// </summary>
		public new static DataproviderItemTrailingTextProperty Instance { get; } = new DataproviderItemTrailingTextProperty();
	}
}
