/*
 * Declares a boolean property under the key "IsMain"; MainObjectProperty uses the same key, so
 * both read and write one stored value.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class IsMainProgram : Property<bool>
    {
        public static readonly IsMainProgram Instance = new IsMainProgram();
        private IsMainProgram(): base("IsMain", PRC.MainProgram_DisplayName) { }
    }
}
