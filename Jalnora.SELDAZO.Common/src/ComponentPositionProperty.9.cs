/*
 * Keeps one shared ComponentPosition property object, built once by the static constructor, and
 * exposes it and its definition through static getters.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class ComponentPositionProperty : Property<ComponentPosition>
	{
		private static readonly ComponentPositionProperty s_instance;

		public static ComponentPositionProperty Instance
		{
			get
			{
				return s_instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			get
			{
				// Always reads the definition from that single shared instance.
				return Instance.Definition;
			}
		}

		static ComponentPositionProperty()
		{
			s_instance = new ComponentPositionProperty();
		}
	}
}
