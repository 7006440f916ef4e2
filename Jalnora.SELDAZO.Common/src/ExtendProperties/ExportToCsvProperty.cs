/*
 * Declares an abstract boolean property type with no members of its own.
 */
using System.Drawing.Design;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract class ExportToCsvProperty : Property<bool>
	{
	}
}
