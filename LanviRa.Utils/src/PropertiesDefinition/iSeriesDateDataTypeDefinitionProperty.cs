/*
 * Declares the iSeries date data type enum property "DB2400_DATE_DATATYPE", exposed as a singleton
 * plus its PropDefinition, with DB2_NATIVE_AS400 as its default.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class iSeriesDateDataTypeDefinitionProperty : Property<DS_AS400NATIVE.DateDataTypeDefinition_Enum>
    {
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
        /// <summary>
        /// The auto-property initializer runs during type initialization, so PropertyDefinition
        /// always finds Instance set.
        /// </summary>
        public static iSeriesDateDataTypeDefinitionProperty Instance { get; } = new iSeriesDateDataTypeDefinitionProperty();

        private iSeriesDateDataTypeDefinitionProperty() : base("DB2400_DATE_DATATYPE", DS_AS400NATIVE.DateDataTypeDefinition_DisplayName)
         {
            this.ValuesType = typeof(DS_AS400NATIVE.DateDataTypeDefinition_Values);
            this.DefaultValue = DS_AS400NATIVE.DateDataTypeDefinition_Enum.DB2_NATIVE_AS400;
        }
    }
   
}
