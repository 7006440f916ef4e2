/*
 * Declares an abstract property base for ResponsiveSizes values with no members of its own, and a
 * ComponentPosition property kept as one static instance whose Definition is returned by
 * PropertyDefinition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
	{
	}

	public class ComponentPositionProperty : Property<ComponentPosition>
	{
		private static ComponentPositionProperty s_instance;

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
				return Instance.Definition;
			}
		}
		static ComponentPositionProperty()
		{
			s_instance = new ComponentPositionProperty();
		}
	}
}
