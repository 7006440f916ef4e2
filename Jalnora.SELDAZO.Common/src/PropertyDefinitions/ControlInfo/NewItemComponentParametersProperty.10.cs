/*
 * Empty abstract property holding ObjectParametersType values; it declares no members and sets no
 * name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
	{
	}
}
