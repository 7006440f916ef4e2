/*
 * Provides one shared AddItemCaptionProperty, a subclass of the ControlInfo property with no
 * overrides. The static constructor runs once, so every read of Instance returns the same object.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class AddItemCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemCaptionProperty
    {
        private static AddItemCaptionProperty instance;

        static AddItemCaptionProperty()
        {
            instance = new AddItemCaptionProperty();
        }

        public static AddItemCaptionProperty Instance { get { return instance; } }
    }
}
