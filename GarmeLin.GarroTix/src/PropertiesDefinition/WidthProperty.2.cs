/*
 * Exposes the shared WidthProperty definition as a single static instance of this subclass.
 */
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.UI.Editor;

namespace GarmeLin.GarroTix.PropertiesDefinition
{
    public class WidthProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.WidthProperty
    {
        private static readonly WidthProperty instance = new WidthProperty();

        public static WidthProperty Instance { get { return instance; } }
    }
}
