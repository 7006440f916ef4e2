using GarmeLin.RaltaVio.Resources;
using Jalnora.Architecture.Common.Properties;
using System.Xml.Serialization;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Helpers;

namespace GarmeLin.RaltaVio.PropertiesDefinition
{
    /// <summary>
    /// Subclass of the shared width property, exposing its own single instance so this pattern's
    /// definitions refer to a RaltaVio-typed object.
    /// </summary>
    public class WidthProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.WidthProperty
    {
        private static WidthProperty _Instance;

        /// <summary>
        /// Hides the base Instance; callers typed as the base class still get the base singleton.
        /// </summary>
        public static new GarmeLin.RaltaVio.PropertiesDefinition.WidthProperty Instance
        {
            get{ return WidthProperty._Instance; }
        }
        
        static WidthProperty()
        {
            WidthProperty._Instance = new WidthProperty();
        }
    }
}
