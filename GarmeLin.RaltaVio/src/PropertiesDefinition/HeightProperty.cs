using GarmeLin.RaltaVio.Resources;
using Jalnora.Architecture.Common.Properties;
using System.Xml.Serialization;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Helpers;

namespace GarmeLin.RaltaVio.PropertiesDefinition
{
    /// <summary>
    /// Subclass of the shared height property, exposing its own single instance so this pattern's
    /// definitions refer to a RaltaVio-typed object.
    /// </summary>
    public class HeightProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.HeightProperty
    {
        private static HeightProperty _Instance;

        /// <summary>
        /// Hides the base Instance; callers typed as the base class still get the base singleton.
        /// </summary>
        public static new GarmeLin.RaltaVio.PropertiesDefinition.HeightProperty Instance
        {
            get{ return HeightProperty._Instance; }
        }
        
        static HeightProperty()
        {
            HeightProperty._Instance = new HeightProperty();
        }
    }
}
