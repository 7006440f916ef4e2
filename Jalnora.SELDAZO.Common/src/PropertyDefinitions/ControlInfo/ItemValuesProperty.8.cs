/*
 * Abstract property whose value is a BasedOnReference rather than a plain string. Its static
 * constructor runs once, before the class is first used, and sets PropertyName to "ItemValues".
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Resolvers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties.Attributes;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Properties;
using Jalnora.SELDAZO.Common.Design;
using Artech.Genexus.Common.Messages;
using Artech.Common.Services.AbstractNavigation;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemValuesProperty : Property<BasedOnReference>
    {
        /// <summary>
        /// The same name assignment pattern is used by ItemDescriptionsProperty.
        /// </summary>
        static ItemValuesProperty()
        {
            PropertyName = "ItemValues";
        }

    }
}
