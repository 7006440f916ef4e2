/*
 * Declares an abstract string property whose static constructor names it NoResultsFoundText.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NoResultsFoundTextProperty : LanviRa.Utils.Property<string>
    {
		static NoResultsFoundTextProperty()
		{
			PropertyName = "NoResultsFoundText";
		}
	}
}
