/*
 * Holds the single shared "componentPosition" property in category item\Component Definition. It
 * defaults to NewRow and is reached through the static Instance and its PropertyDefinition.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
	public class ComponentPositionProperty : LanviRa.Utils.Property<ComponentPosition>
	{
		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		protected ComponentPositionProperty()
			: base("componentPosition", "Component position")
		{
			Category = @"item\Component Definition";
			Description = "Position of this component relative to the previous component.";
			DefaultValue = ComponentPosition.NewRow;
		}

		public static ComponentPositionProperty Instance { get; } = new ComponentPositionProperty();
	}
}
