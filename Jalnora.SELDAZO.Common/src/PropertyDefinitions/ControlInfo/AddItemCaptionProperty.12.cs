/*
 * Declares an abstract string-valued property with no members of its own, so all it offers comes
 * from Property<string> and from concrete subclasses.
 */
using System.Drawing.Design;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties.Attributes;
using Jalnora.SELDAZO.Common.Design;
using Artech.Genexus.Common.Messages;
using LanviRa.Utils;
using Artech.Common.Services.AbstractNavigation;
using Artech.Architecture.UI.Framework.Resolvers;
using Resources = Artech.Architecture.UI.Framework.Properties.Resources;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Unlike several sibling properties, it sets no PropertyName in a static constructor.
    /// </summary>
    public abstract class AddItemCaptionProperty : Property<string>
    {
    }
}
