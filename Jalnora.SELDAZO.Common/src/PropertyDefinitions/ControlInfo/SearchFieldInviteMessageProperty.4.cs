/*
 * Declares an abstract string-valued property type with no members of its own.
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

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Assigns no PropertyName and overrides nothing, so all of its behaviour comes from
    /// Property&lt;string&gt;.
    /// </summary>
    public abstract class SearchFieldInviteMessageProperty : Property<string>
    {
    }
}
