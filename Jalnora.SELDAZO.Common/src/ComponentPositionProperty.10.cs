/*
 * Exposes a shared property object for ComponentPosition values, and its definition, through
 * static accessors.
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
	public class ComponentPositionProperty : Property<ComponentPosition>
	{
		private static ComponentPositionProperty m_instance = new ComponentPositionProperty();

		public static ComponentPositionProperty Instance
		{
			get { return m_instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			// Every call reads the definition of the same static instance.
			get { return Instance.Definition; }
		}
	}
}
