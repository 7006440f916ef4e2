using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the ControlInfo DataProviderItemDescriptions entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class DataProviderItemDescriptionsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemDescriptionsProperty
	{
		/// <summary>
		/// The constructor is public, so other instances can be made, but callers share the
		/// Instance below, which takes the base class's default resolvers.
		/// </summary>
		public DataProviderItemDescriptionsProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="DataProviderItemDescriptionsProperty"/> instance.
		/// </summary>
		public new static DataProviderItemDescriptionsProperty Instance { get; } = new DataProviderItemDescriptionsProperty();
	}
}
