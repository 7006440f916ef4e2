/*
 * Exposes a single shared string property for the transaction name, and its definition is read
 * through that instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class TransactioNameProperty : Property<string>
	{
		public static TransactioNameProperty Instance { get; } = new TransactioNameProperty();

		public static PropDefinition PropertyDefinition => Instance.Definition;
	}
}
