/*
 * Exposes one shared string property, TransactioNameProperty, which the static constructor creates
 * once and Instance returns.
 */
using Jalnora.Common.Properties;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class TransactioNameProperty: Property<string>
	{
		public static TransactioNameProperty Instance
		{
			get 
			{
				return instance;
			}
		}

		static TransactioNameProperty()
		{
			instance = new TransactioNameProperty();
		}
	}
}
