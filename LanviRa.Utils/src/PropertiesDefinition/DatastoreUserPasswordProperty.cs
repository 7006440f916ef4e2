/*
 * Declares the datastore string property "USER_PASSWORD", reusing the SQL Server password label.
 * The static constructor creates the instance read by Instance and PropertyDefinition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class DatastoreUserPasswordProperty : DatastoreProperty<string>
    {
        private static DatastoreUserPasswordProperty m_Instance;

        public static DatastoreUserPasswordProperty Instance
        {
            get { return m_Instance; }
        }

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return m_Instance.Definition;
            }
        }
        static DatastoreUserPasswordProperty()
        {
            m_Instance = new DatastoreUserPasswordProperty();
        }
        private DatastoreUserPasswordProperty() : base("USER_PASSWORD", DS_SQLSERVER.UserPassword_DisplayName)
        {
        }
    }
}
