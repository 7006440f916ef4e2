/*
 * Declares the datastore string property "CS_DBNAME", reusing the SQL Server database name label.
 * Its single instance is created in the static constructor and read by Instance and
 * PropertyDefinition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class DatastoreDatabaseNameProperty : DatastoreProperty<string>
    {
        private static DatastoreDatabaseNameProperty m_Instance;
        public static DatastoreDatabaseNameProperty Instance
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
        static DatastoreDatabaseNameProperty()
        {
            m_Instance = new DatastoreDatabaseNameProperty();
        }
        private DatastoreDatabaseNameProperty() : base("CS_DBNAME", DS_SQLSERVER.DatabaseName_DisplayName)
        {
        }
    }
}
