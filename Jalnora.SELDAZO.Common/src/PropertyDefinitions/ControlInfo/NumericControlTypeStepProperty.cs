/*
 * Declares an abstract NumericInStringProperty subtype whose static constructor sets the name
 * NumericControlTypeStep.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NumericControlTypeStepProperty : NumericInStringProperty
    {
		static NumericControlTypeStepProperty()
		{
			PropertyName = "NumericControlTypeStep";
		}
	}
}
