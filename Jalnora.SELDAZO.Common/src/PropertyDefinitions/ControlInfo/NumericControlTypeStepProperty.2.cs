/*
 * Declares an abstract string-valued NumericInStringProperty whose static constructor names it
 * "NumericControlTypeStep" before first use.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NumericControlTypeStepProperty : NumericInStringProperty
	{
		static NumericControlTypeStepProperty()
		{
			NumericControlTypeStepProperty.PropertyName = "NumericControlTypeStep";
		}
	}
}
