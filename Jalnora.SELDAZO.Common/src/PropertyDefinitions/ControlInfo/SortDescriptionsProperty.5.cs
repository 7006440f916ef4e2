/*
 * Declares an abstract boolean property type that adds nothing to Property<bool>.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Common.Resources;
using Artech.Common.Properties.Property_Types;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Common.Properties.Serializers;
using Artech.Architecture.Common.Properties;
using GarmeLin;
using GarmeLin.WorkWithDevices;
using Artech.Common;
using Artech.Architecture.Common.Resolvers;
using System.ComponentModel.Design;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Propwindows.Editors;
using Jalnora.SELDAZO.Common.Controls;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Has an empty body, with no static constructor naming the property and no overridden reads.
    /// </summary>
    public abstract class SortDescriptionsProperty : Property<bool>
    {
    }
}
