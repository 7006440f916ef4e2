/*
 * Exposes one shared instance of a property holding a ComponentPosition, plus a static shortcut to
 * that instance's definition.
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
	public class ComponentPositionProperty : Property<ComponentPosition>
	{
		private static readonly ComponentPositionProperty instance;

		public static ComponentPositionProperty Instance { get { return instance; } }
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		/// <summary>
		/// Runs once, before Instance is first read.
		/// </summary>
		static ComponentPositionProperty()
		{
			instance = new ComponentPositionProperty();
		}
	}
}
