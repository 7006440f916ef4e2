/*
 * Declares the datastore string property "CS_SCHEMA", labelled "Database schema". The static
 * constructor creates the single instance, which Instance and PropertyDefinition both read.
 */
using Artech.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class DataStoreSchemaProperty : DatastoreProperty<string>
    {
        private static DataStoreSchemaProperty m_DatastoreSchemaProperty;

        public static DataStoreSchemaProperty Instance
        {
            get { return m_DatastoreSchemaProperty; }
        }

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return m_DatastoreSchemaProperty.Definition;
            }
        }
        static DataStoreSchemaProperty()
        {
            m_DatastoreSchemaProperty = new DataStoreSchemaProperty();
        }
        private DataStoreSchemaProperty() : base("CS_SCHEMA", "Database schema")
        {
        }
    }
}
