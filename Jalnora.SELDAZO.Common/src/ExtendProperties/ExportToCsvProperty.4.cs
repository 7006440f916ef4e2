/*
 * Declares an abstract boolean property; the generated object name's visibility resolver reads
 * this value.
 */
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Properties;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract class ExportToCsvProperty : Property<bool>
	{
	}
}
