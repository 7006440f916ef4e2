/*
 * Abstract boolean NotifyContextChange property with default false and no visibility, validity or
 * default resolvers of its own.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NotifyContextChangeProperty : Property<bool>
	{
		#region PropertyName
		public const string PropertyName = "NotifyContextChange";
		#endregion

		#region Constructors
		public NotifyContextChangeProperty() : base(PropertyName)
		{
			DefaultValue = false;
		}
		#endregion
	}
}
