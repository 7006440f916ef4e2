/*
 * Defines the string property "activityName", labelled "User Activity" and empty by default, with
 * visibility decided by the security resolver.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ActivityNamePropertyBase : LanviRa.Utils.Property<string>
	{
		protected ActivityNamePropertyBase()
			: base("activityName", "User Activity")
		{
			this.Category = "item\\Security";
			this.DefaultValue = string.Empty;
			this.VisibleResolver = SecurityProperty.VisibleWhenHasSecurity;
		}
	}
}
