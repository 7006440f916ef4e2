using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the ControlInfo DataproviderItemDetails entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class DataproviderItemDetailsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataproviderItemDetailsProperty
	{
		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain this property and
		/// every caller shares one definition object.
		/// </summary>
		DataproviderItemDetailsProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="DataproviderItemDetailsProperty"/> instance.
		/// </summary>
		public new static DataproviderItemDetailsProperty Instance { get; } = new DataproviderItemDetailsProperty();
	}
}
