/*
 * Exposes one shared string property object, built once by the static constructor and returned
 * through Instance for every caller.
 */
#region Using Directives

using LanviRa.Utils;
using Artech.Common.Properties;

#endregion

namespace Jalnora.SELDAZO.Common
{
	public class TransactioNameProperty : Property<string>
	{
		#region Static

		private static TransactioNameProperty s_instance;

		public static new TransactioNameProperty Instance
		{
			get { return TransactioNameProperty.s_instance; }
		}

		static TransactioNameProperty()
		{
			s_instance = new TransactioNameProperty();
        }
        #endregion
    }
}
