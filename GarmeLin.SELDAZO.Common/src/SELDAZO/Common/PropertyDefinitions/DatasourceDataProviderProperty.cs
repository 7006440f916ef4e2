/*
 * Provides one shared instance of the datasource data provider property using the base type's
 * parameterless constructor.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	[ExcludeFromCodeCoverage]
	public class DatasourceDataProviderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceDataProviderProperty
	{
		/// <summary>
		/// Public, so instances beyond Instance can also be created.
		/// </summary>
		public DatasourceDataProviderProperty()
		 {}

		/// <summary>
		/// Gets the one and only <see cref="DatasourceDataProviderProperty"/> instance.
		/// </summary>
		public new static DatasourceDataProviderProperty Instance { get; } = new DatasourceDataProviderProperty();
	}
}
