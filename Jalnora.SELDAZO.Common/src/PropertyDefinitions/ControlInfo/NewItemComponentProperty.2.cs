/*
 * Declares an abstract property type that holds a KBObjectReference and adds nothing to
 * Property<KBObjectReference>.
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
using Artech.Genexus.Common;
using System.Drawing.Design;
using Artech.Common.Util;
using System.ComponentModel.Design;
using Artech.Common.Helpers;
using GarmeLin.Web;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.WebComponents;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Holds the same value type as DatasourceDataProviderProperty, but has no static constructor
    /// naming it and no helper that resolves the referenced object.
    /// </summary>
    public abstract class NewItemComponentProperty : Property<KBObjectReference>
    {
    }
}
