/*
 * Exposes the shared HeightProperty definition as a single static instance of this subclass.
 */
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.UI.Editor;

namespace GarmeLin.GarroTix.PropertiesDefinition
{
    public class HeightProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.HeightProperty
    {
        private static readonly HeightProperty instance = new HeightProperty();

        public static HeightProperty Instance { get { return instance; } }
    }
}
