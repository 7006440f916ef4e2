/*
 * Abstract property holding ObjectParametersType values; its static constructor sets the name
 * ImageRegionsDefinitionDataproviderParameters before first use.
 */
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ImageRegionsDefinitionDataproviderParametersProperty : Property<ObjectParametersType>
	{
		static ImageRegionsDefinitionDataproviderParametersProperty()
		{
			PropertyName = "ImageRegionsDefinitionDataproviderParameters";
		}
	}
}
