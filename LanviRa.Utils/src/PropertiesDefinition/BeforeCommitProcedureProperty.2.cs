/*
 * Declares the before-commit procedure property as a singleton KB-object-reference property. The
 * static constructor builds the one instance under the key "EVENT_BEFORE_COMMIT" with the
 * platform's before-commit display name, and PropertyDefinition hands out that instance's
 * definition. Reading and writing the value goes through the inherited KBObjectReferenceProperty
 * methods.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.ResourceLoader;
using Artech.Common.Converters;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Attributes;
using Artech.Architecture.BL.Framework.Services;
using Artech.Udm.Framework.Properties;
using Artech.Genexus.Common.Parts.WWM;
using System.Windows.Forms;
using Artech.Architecture.Common.Resources;
using LanviRa.Skins;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.BL.Framework.Services.UI.WebForm;
using Artech.Common.ComponentModel;
using Artech.Udm.Framework.References;
using Artech.Common.Helpers.Language;
using Artech.Genexus.Common.Types;
using System.Security.Cryptography;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class BeforeCommitProcedureProperty : KBObjectReferenceProperty
    {
        /// <summary>
        /// The private setter and private constructor keep this the only instance.
        /// </summary>
        public static BeforeCommitProcedureProperty Instance { get; private set; }

        /// <summary>
        /// Runs once, before the first use of Instance or PropertyDefinition, so neither sees a
        /// null instance.
        /// </summary>
        static BeforeCommitProcedureProperty()
        {
            Instance = new BeforeCommitProcedureProperty();
        }

        /// <summary>
        /// The key string identifies the property in a property bag; changing it changes where
        /// values are stored and read.
        /// </summary>
        private BeforeCommitProcedureProperty() : base("EVENT_BEFORE_COMMIT", Artech.Genexus.Common.Properties.JAVA.BeforeCommit_DisplayName)
        {
        }

        /// <summary>
        /// Same pattern as the other procedure properties: callers use the definition rather than
        /// the instance.
        /// </summary>
        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }
    }
}
