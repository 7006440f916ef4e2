/*
 * Exposes a single shared string property for the user activity, and its definition is read
 * through that instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class UserActivityProperty : Property<string>
	{
		public static UserActivityProperty Instance { get; } = new UserActivityProperty();

		public static PropDefinition PropertyDefinition => Instance.Definition;
	}
}
