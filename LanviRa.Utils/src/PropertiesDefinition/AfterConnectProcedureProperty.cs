using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;

namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// Object-reference property stored under the key "EVENT_AFTER_CONNECT"; values are held as
    /// SELDAZOObjectReference, with None meaning unset.
    /// </summary>
    public partial class AfterConnectProcedureProperty : KBObjectReferenceProperty
    {
        public static AfterConnectProcedureProperty Instance { get; private set; }
        /// <summary>
        /// The static constructor creates the single shared instance before any member of the class
        /// is first used.
        /// </summary>
        static AfterConnectProcedureProperty()
        {
            Instance = new AfterConnectProcedureProperty();
        }
        private AfterConnectProcedureProperty() : base("EVENT_AFTER_CONNECT", Artech.Genexus.Common.Properties.JAVA.AfterConnect_DisplayName)
        {
        }
    }
}
