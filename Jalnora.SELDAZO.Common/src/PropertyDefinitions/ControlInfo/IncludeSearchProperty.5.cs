/*
 * Defines an abstract boolean property registered under the name "IncludeSearch". It takes all
 * value handling from Property<bool>.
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
using Artech.Genexus.Common.Parts.WebComponents;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class IncludeSearchProperty : Property<bool>
    {
        /// <summary>
        /// Runs once before the type is first touched, so PropertyName is already "IncludeSearch"
        /// when any value is read or written.
        /// </summary>
        static IncludeSearchProperty()
        {
            PropertyName = "IncludeSearch";
        }
    }
}
