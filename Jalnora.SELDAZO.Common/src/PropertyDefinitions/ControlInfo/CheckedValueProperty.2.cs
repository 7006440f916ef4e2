/*
 * Exposes one shared CheckedValueProperty through Instance, built by the static constructor. The
 * settable string defaults to "T", the counterpart of UncheckValueProperty's "F".
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class CheckedValueProperty : Property<string>
	{
		private static CheckedValueProperty _instance;

		public static CheckedValueProperty Instance { get { return _instance; } }

		static CheckedValueProperty()
		{
			_instance = new CheckedValueProperty();
		}

		public override string DefaultValue
		{
			get
			{
				return "T";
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
