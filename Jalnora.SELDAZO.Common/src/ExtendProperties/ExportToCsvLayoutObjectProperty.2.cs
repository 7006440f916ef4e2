/*
 * Property that references a web panel to use as the CSV export layout. Clearing it also clears
 * the export flag, and it is visible only while that flag is on, through the generated-name
 * resolver.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvLayoutObjectProperty : KBObjectReferenceProperty
    {
        static ExportToCsvLayoutObjectProperty()
        {
            // The registered instance is the web panel variant, so only web panels are offered.
            Instance = new WebPanelInstance();
        }

        public class WebPanelInstance : ExportToCsvLayoutObjectProperty
        {
            public WebPanelInstance()
            {
                // Limits the selectable object types to the web panel type GUID.
                ObjectTypes = new[] { WebPanel.CustomTypeGUID };
            }
        }

        private ExportToCsvProperty ExportToCsvProperty = ExportToCsvProperty.Instance;

        /// <summary>
        /// Same order as the condition property: the flag is cleared first, then the reference.
        /// </summary>
        public override void ClearValue(IPropertyBag properties)
        {
            ExportToCsvProperty.ClearValue(properties);

            base.ClearValue(properties);
        }

        public override IVisibleResolver VisibleResolver
        {
            get
            {
                return new ExportToCsvGeneratedObjectNameProperty.VisibleResolverInstance(ExportToCsvProperty);
            }
        }
    }
}
