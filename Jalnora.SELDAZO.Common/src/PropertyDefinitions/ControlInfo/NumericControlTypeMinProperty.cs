/*
 * Declares an abstract NumericInStringProperty subtype whose static constructor names it
 * NumericControlTypeMin.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NumericControlTypeMinProperty : NumericInStringProperty
    {
		static NumericControlTypeMinProperty()
		{
			PropertyName = "NumericControlTypeMin";
		}
	}
}
