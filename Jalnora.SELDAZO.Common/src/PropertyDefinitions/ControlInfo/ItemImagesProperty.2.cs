/*
 * Abstract property whose value is a BasedOnReference rather than a plain string. It declares no
 * members and sets no PropertyName, so its behavior comes entirely from Property<BasedOnReference>
 * and from concrete subclasses.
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

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemImagesProperty : Property<BasedOnReference>
    {
    }
}
