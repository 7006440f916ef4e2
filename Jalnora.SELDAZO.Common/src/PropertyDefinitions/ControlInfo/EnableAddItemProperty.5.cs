/*
 * Defines an abstract boolean property registered under the name "EnableAddItem". Its value
 * handling is inherited from Property<bool>.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Common.Resources;
using Artech.Common.Properties.Property_Types;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties.Serializers;
using GarmeLin;
using GarmeLin.WorkWithDevices;
using Artech.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class EnableAddItemProperty : Property<bool>
    {
        /// <summary>
        /// Sets PropertyName once, before first use of the type, so every lookup made through this
        /// property uses "EnableAddItem".
        /// </summary>
        static EnableAddItemProperty()
        {
            PropertyName = "EnableAddItem";
        }
    }
}
