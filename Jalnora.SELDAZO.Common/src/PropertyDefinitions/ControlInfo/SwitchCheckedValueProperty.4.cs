/*
 * Defines a concrete string property exposed through one shared instance.
 */
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Common.Resources;
using Artech.Common.Properties.Property_Types;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using GarmeLin;
using GarmeLin.WorkWithDevices;
using Artech.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SwitchCheckedValueProperty : Property<string>
    {
        /// <summary>
        /// The initializer creates a single instance when the type is initialized, and the
        /// getter-only property keeps callers from replacing it.
        /// </summary>
        public static SwitchCheckedValueProperty Instance { get; } = new SwitchCheckedValueProperty();
    }
}
