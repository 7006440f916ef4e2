/*
 * Enumerates the three UX configurations the default property can hold.
 */
namespace LanviRa.Utils.PropertiesDefinition
{
	public enum DefaultUXConfiguration
	{
		SELDAZOModern,
		SELDAZOFlat,
		SELDAZOOrion
	}
}
