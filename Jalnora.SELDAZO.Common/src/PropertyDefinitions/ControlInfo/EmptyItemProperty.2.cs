/*
 * Declares an abstract boolean-valued property with no members of its own, so all behavior comes
 * from its base or subclasses.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class EmptyItemProperty : Property<bool>
	{

	}
}
