/*
 * Declares the datastore string property "USER_ID" with the SQL Server user id label. The static
 * constructor creates the instance that both static accessors return.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class DatastoreUserNameProperty : DatastoreProperty<string>
    {
        private static DatastoreUserNameProperty m_Instance;

        public static DatastoreUserNameProperty Instance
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
        static DatastoreUserNameProperty()
        {
            m_Instance = new DatastoreUserNameProperty();
        }
        private DatastoreUserNameProperty(): base("USER_ID",DS_SQLSERVER.UserId_DisplayName)
        {
        }
    }
}
