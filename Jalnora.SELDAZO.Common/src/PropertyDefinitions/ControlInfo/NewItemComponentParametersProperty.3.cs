/*
 * Declares an abstract property whose value is an ObjectParametersType, with no name or behavior
 * of its own.
 */
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
	{
	}
}
