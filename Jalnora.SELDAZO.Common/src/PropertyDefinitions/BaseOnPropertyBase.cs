namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Base for the BasedOn property, holding a reference to the object a control is based on.
	/// </summary>
	public abstract class BaseOnPropertyBase : LanviRa.Utils.Property<Jalnora.SELDAZO.Common.Types.BasedOnReference>
	{
		/// <summary>
		/// The property name.
		/// </summary>
		public const string Name = "BasedOn";

		/// <summary>
		/// Constructor.
		/// </summary>
		protected BaseOnPropertyBase()
			: base(BaseOnPropertyBase.Name, "Based on")
		{
		}
	}
}
