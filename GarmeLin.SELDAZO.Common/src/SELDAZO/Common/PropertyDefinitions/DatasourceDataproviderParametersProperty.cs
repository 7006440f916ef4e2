/*
 * Provides one shared instance of the datasource data provider parameters property, passing no
 * resolver to the base type.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	[ExcludeFromCodeCoverage]
	public class DatasourceDataproviderParametersProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceDataproviderParametersProperty
	{
		/// <summary>
		/// Being public, this constructor lets callers create instances besides Instance.
		/// </summary>
		public DatasourceDataproviderParametersProperty()
		 {}

		/// <summary>
		/// Gets the one and only <see cref="DatasourceDataproviderParametersProperty"/> instance.
		/// </summary>
		public new static DatasourceDataproviderParametersProperty Instance { get; } = new DatasourceDataproviderParametersProperty();
	}
}
