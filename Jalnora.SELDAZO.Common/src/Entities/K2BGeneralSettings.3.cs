/*
 * Declares a type derived from KBObject and registers it with the object framework through a
 * KBObjectDescriptor attribute and a fixed GUID. Its only member is a private nested Settings
 * class that derives from SingleInstanceObject closed over this type.
 */
using System;
using System.Runtime.InteropServices;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Events;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Navigation;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Explorer;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Forms;
using Artech.Architecture.Common.Collections;
using LanviRa.Resources.UI;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Patterns;
using LanviRa.Resources;
using Artech.Architecture.BL.Framework.Repository;
using Jayrock.Json;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common;
using static Jalnora.SELDAZO.Common.Entities.K2BDomainList;
using Artech.Common.Helpers;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Private and empty, so all its behaviour comes from
        /// SingleInstanceObject&lt;K2BGeneralSettings&gt;, and only code inside K2BGeneralSettings
        /// can reach it.
        /// </summary>
        class Settings : LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings>
        {
        }

    }
}
