/*
 * Declares the object-reference property stored under the key "EVENT_BEFORE_COMMIT", reusing the
 * Java before-commit display name and exposing a single instance.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class BeforeCommitProcedureProperty : KBObjectReferenceProperty
    {
        /// <summary>
        /// The static constructor always runs before this getter, so Instance is already set when
        /// its Definition is read.
        /// </summary>
        public static PropDefinition  PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
        public static BeforeCommitProcedureProperty Instance { get; private set; }
        static BeforeCommitProcedureProperty()
        {
            Instance = new BeforeCommitProcedureProperty();
        }
        private BeforeCommitProcedureProperty() : base("EVENT_BEFORE_COMMIT", Artech.Genexus.Common.Properties.JAVA.BeforeCommit_DisplayName)
        {
        }
    }
}
