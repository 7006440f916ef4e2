/*
 * Abstract property whose value is a KBObjectReference. It declares no members and sets no
 * PropertyName, so everything it offers comes from Property<KBObjectReference> and from concrete
 * subclasses.
 */
using System.Drawing.Design;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Registration;
using Artech.Architecture.UI.Framework.Resolvers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties.Attributes;
using Jalnora.SELDAZO.Common.Design;
using Artech.Genexus.Common.Messages;
using LanviRa.Utils;
using Resources = Artech.Genexus.Common.CustomTypes.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NewItemComponentProperty : Property<KBObjectReference>
    {
    }
}
