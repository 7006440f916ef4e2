/*
 * Declares an abstract string-valued NumericInStringProperty whose static constructor names it
 * "NumericControlTypeMin".
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NumericControlTypeMinProperty : NumericInStringProperty
	{
		static NumericControlTypeMinProperty()
		{
			NumericControlTypeMinProperty.PropertyName = "NumericControlTypeMin";
		}
	}
}
