/*
 * Abstract boolean property with no members; the generated-name property's resolver reads it for
 * visibility.
 */
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Common.Location;
using Artech.Architecture.Common.Categories;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract class ExportToCsvProperty : LanviRa.Utils.Property<bool>
	{
	}
}
