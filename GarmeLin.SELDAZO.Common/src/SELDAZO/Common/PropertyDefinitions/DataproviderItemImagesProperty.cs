using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the ControlInfo DataproviderItemImages entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class DataproviderItemImagesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataproviderItemImagesProperty
	{
		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain this property and
		/// every caller shares one definition object.
		/// </summary>
		DataproviderItemImagesProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="DataproviderItemImagesProperty"/> instance.
		/// </summary>
		public new static DataproviderItemImagesProperty Instance { get; } = new DataproviderItemImagesProperty();
	}
}
