/*
 * Declares an abstract ObjectParametersType property whose static constructor assigns it the name
 * "Parameters".
 */
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Udm.Framework.References;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Types;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using Jalnora.Genexus.Common.CustomTypeConverters;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceDataproviderParametersProperty : Property<ObjectParametersType>
	{
		/// <summary>
		/// Runs once, before the type's first use, so the name is in place before any subclass
		/// instance exists.
		/// </summary>
		static DatasourceDataproviderParametersProperty()
		{
			PropertyName = "Parameters";
		}
	}
}
