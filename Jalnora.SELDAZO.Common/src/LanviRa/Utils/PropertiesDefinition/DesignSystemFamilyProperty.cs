/*
 * Declares the model-level property that holds the design-system family, which the general
 * settings seed with Fluent or Material when they first create their object.
 */
#region using

using System.Drawing.Design;

using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Properties;

using LanviRa.Resources;
using LanviRa.Utils;

using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.Objects.Properties;

using System.ComponentModel;

#endregion

namespace LanviRa.Utils.PropertiesDefinition
{
    #region Design Platform Property

    public class DesignSystemFamilyProperty : ModelProperty<DesignSystemFamily>
    {
        /// <summary>
        /// Shares the common GlobalConstants identifiers and differs from the other properties only
        /// in its localized description and its DesignSystemFamily value type.
        /// </summary>
        public static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                GlobalConstants.GUIDPropertyClass,
                GlobalConstants.GUIDPropertyToSet,
                GlobalConstants.Description,
                LanviRa.Resources.Messages.DefaultDesignSystemFamilyPropertyDescription,
                typeof(DesignSystemFamily)
            );

        /// <summary>
        /// Accessor used for GetValue and SetValue calls. The class has no private constructor, so
        /// other instances can still be created.
        /// </summary>
        public static readonly DesignSystemFamilyProperty Instance = new DesignSystemFamilyProperty();
    }

    #endregion
}
