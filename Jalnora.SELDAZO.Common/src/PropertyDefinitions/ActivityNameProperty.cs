/*
 * Exposes one shared instance of the activity name property definition.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class ActivityNameProperty : ActivityNamePropertyBase
	{
		protected ActivityNameProperty() { }
		public readonly static ActivityNameProperty Instance = new ActivityNameProperty();
	}
}
