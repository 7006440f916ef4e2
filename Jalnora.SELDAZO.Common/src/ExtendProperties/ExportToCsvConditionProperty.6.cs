/*
 * Abstract base for a code-valued property tied to an export-to-CSV flag; each subclass passes the
 * flag property to the constructor, which stores it on the instance.
 */
namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Properties;
	using Artech.Udm.Framework.Properties;
	using LanviRa.Utils;
	using LanviRa.Resources;
using Artech.Architecture.Common.Properties;

	public abstract partial class ExportToCsvConditionProperty : Property<Jalnora.Genexus.Common.CustomTypes.Code>
	{
		protected ExportToCsvConditionProperty(ExportToCsvProperty ExportToCsvProperty)
		{
			this.ExportToCsvProperty = ExportToCsvProperty;
		}
	}
}
