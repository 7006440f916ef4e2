/*
 * Declares an abstract property type whose value is an ObjectParametersType. It adds no members
 * and assigns no PropertyName, so all of its behaviour comes from Property<ObjectParametersType>.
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
using Artech.Genexus.Common.Filters;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Architecture.Common.Categories;
using System.Drawing.Design;
using Artech.Genexus.Common.Resolvers;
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
    /// Holds the same value type as DatasourceDataproviderParametersProperty, but unlike that class
    /// it has no static constructor that sets a property name.
    /// </summary>
    public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
    {
    }
}
