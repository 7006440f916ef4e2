/*
 * String-valued switch properties. The base static constructor fills the name, description and
 * default text for the on and off states. The two abstract subclasses each pass one of those
 * triples to the base constructor.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract partial class ControlSwitchPropertyBaseClass : Property<string>
	{
		static ControlSwitchPropertyBaseClass()
		{
			OnTextProperty = "OnText";
			OnTextDescription = "On Text";
			OnTextDefaultValue = "ON";

			OffTextProperty = "OffText";
			OffTextDescription = "Off Text";
			OffTextDefaultValue = "OFF";
		}
	}

	public abstract class SwitchOnProperty : ControlSwitchPropertyBaseClass
	{
		/// <summary>
		/// Reading these statics runs the base static constructor first, so the default text here
		/// is ON.
		/// </summary>
		protected SwitchOnProperty()
			: base(OnTextProperty, OnTextDescription, OnTextDefaultValue)
		{
		}
	}

	public abstract class SwitchOffProperty : ControlSwitchPropertyBaseClass
	{
		/// <summary>
		/// Same pattern as the on state, giving name OffText and default OFF.
		/// </summary>
		protected SwitchOffProperty()
			: base(OffTextProperty, OffTextDescription, OffTextDefaultValue)
		{
		}
	}
}
