/*
 * Exposes a shared property object for string values, and its definition, through static
 * accessors.
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
	public class TransactioNameProperty : Property<string>
	{
		private static TransactioNameProperty m_instance = new TransactioNameProperty();

		public static TransactioNameProperty Instance
		{
			get { return m_instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}
	}
}
