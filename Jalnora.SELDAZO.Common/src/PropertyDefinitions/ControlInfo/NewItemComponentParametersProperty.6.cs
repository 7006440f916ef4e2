/*
 * Abstract ObjectParametersType property with an empty body that assigns no PropertyName of its
 * own.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
	{		
	}
}
