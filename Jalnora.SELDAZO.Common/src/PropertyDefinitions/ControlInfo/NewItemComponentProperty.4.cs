/*
 * Declares an abstract property that holds a KB object reference and has no members of its own.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentProperty : Property<KBObjectReference>
	{
	}
}
