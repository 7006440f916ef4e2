/*
 * Abstract property whose value is a BasedOnReference rather than a plain string. Its static
 * constructor runs once, before the class is first used, and sets PropertyName to
 * "ItemDescriptions".
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Resolvers;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties.Attributes;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Properties;
using Jalnora.SELDAZO.Common.Design;
using Artech.Genexus.Common.Messages;
using Artech.Common.Services.AbstractNavigation;

using Jalnora.SELDAZO.Common.PropertieDescriptionProviders;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemDescriptionsProperty : Property<BasedOnReference>
    {
        /// <summary>
        /// Among the BasedOnReference properties shown, only this one and ItemValuesProperty assign
        /// a PropertyName; the Category, Details, Images and TrailingText variants do not.
        /// </summary>
        static ItemDescriptionsProperty()
        {
            PropertyName = "ItemDescriptions";
        }

    }
}
