/*
 * Keeps one shared string property object for a transaction name, created by the static
 * constructor and exposed with its definition.
 */
using Artech.Common.Properties;
using Artech.LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class TransactioNameProperty : LanviRa.Utils.Property<string>
	{
		public static TransactioNameProperty Instance { get { return iu; } }
		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

	    static TransactioNameProperty()
	    {
	        iu = new TransactioNameProperty();
	    }
	}
}
