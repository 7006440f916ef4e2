/*
 * Declares an abstract property that holds object parameters and is stored under the "Parameters"
 * name.
 */
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceDataproviderParametersProperty : Property<ObjectParametersType>
	{
		public static readonly string PropertyName = "Parameters";
	}
}
