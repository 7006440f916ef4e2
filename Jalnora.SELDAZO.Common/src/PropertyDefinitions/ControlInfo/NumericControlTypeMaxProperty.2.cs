/*
 * Declares an abstract string-valued NumericInStringProperty whose static constructor names it
 * "NumericControlTypeMax".
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NumericControlTypeMaxProperty : NumericInStringProperty
	{
		static NumericControlTypeMaxProperty()
		{
			NumericControlTypeMaxProperty.PropertyName = "NumericControlTypeMax";
		}
	}
}
