/*
 * Exposes one shared UncheckValueProperty through Instance, built by the static constructor. The
 * settable string defaults to "F", the counterpart of CheckedValueProperty's "T".
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class UncheckValueProperty : Property<string>
	{
		private static UncheckValueProperty _instance;

		public static UncheckValueProperty Instance { get { return _instance; } }

		static UncheckValueProperty()
		{
			_instance = new UncheckValueProperty();
		}

		public override string DefaultValue
		{
			get
			{
				return "F";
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
