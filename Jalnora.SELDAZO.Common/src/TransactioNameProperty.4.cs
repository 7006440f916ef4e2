/*
 * A string-typed property exposed through a single shared static Instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    public class TransactioNameProperty : Property<string>
    {
        public static TransactioNameProperty Instance { get; } = new TransactioNameProperty();
    }
}
