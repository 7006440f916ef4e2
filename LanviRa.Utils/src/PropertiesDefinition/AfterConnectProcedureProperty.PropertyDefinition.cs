/*
 * Exposes the definition held by the shared Instance of this KB-object-reference property as a
 * static PropDefinition, so callers can register or look up the property without touching the
 * instance.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework.Services;
using System.Windows.Forms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Types;
using System.Security.Cryptography;

namespace LanviRa.Utils.PropertiesDefinition
{
    public partial class AfterConnectProcedureProperty : KBObjectReferenceProperty
    {
        /// <summary>
        /// Reads through Instance on each access, so it returns the definition of the single shared
        /// object.
        /// </summary>
        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }
    }
}
