namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// None is the default from StandardActivityTypeProperty, and the members keep their implicit
	/// order, 0 to 6.
	/// </summary>
	public enum StandardActivityType
	{
		List,
		Display,
		Insert,
		Update,
		Delete,
		None,
		// Used by the actions and elements of part 009 (GarmeLin.GarroTix) (Write: an action's default
		// activity type when it is not a standard one).
		Export,
		EntityInlineAction,
		Undefined,
		Unknown,
		Write
	}
}
