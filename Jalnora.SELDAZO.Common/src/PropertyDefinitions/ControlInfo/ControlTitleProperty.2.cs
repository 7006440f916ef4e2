/*
 * Exposes one shared ControlTitleProperty through Instance, created by the static constructor. The
 * title is settable and starts as an empty string rather than null.
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class ControlTitleProperty : Property<string>
	{
		private static ControlTitleProperty _instance;

		public static ControlTitleProperty Instance { get { return _instance; } }

		static ControlTitleProperty()
		{
			_instance = new ControlTitleProperty();
		}

		public override string DefaultValue
		{
			get
			{
				return string.Empty;
			}
		}

		public override bool CanSetValue
		{
			get
			{
				return true;
			}
		}
	}
}
