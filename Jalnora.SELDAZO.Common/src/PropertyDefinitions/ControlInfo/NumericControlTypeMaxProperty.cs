/*
 * Declares an abstract NumericInStringProperty subtype whose static constructor names it
 * NumericControlTypeMax.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NumericControlTypeMaxProperty : NumericInStringProperty
    {
		static NumericControlTypeMaxProperty()
		{
			PropertyName = "NumericControlTypeMax";
		}
	}
}
