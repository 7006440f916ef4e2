/*
 * Abstract boolean property base that the CSV export properties take as their enabling flag.
 */
namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	using Artech.Common.Structure.BaseTypes;
	using Artech.Common.Properties;
	using LanviRa.Utils;
	using LanviRa.Resources;

	public abstract class ExportToCsvProperty : Property<bool>
	{

	}
}
