/*
 * Exposes one shared ComponentPositionProperty instance, built once in the static constructor, and
 * its property definition through static accessors. Also declares an empty abstract base for
 * properties whose value is ResponsiveSizes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    public partial class ComponentPositionProperty : Property<ComponentPosition>
    {
        public static ComponentPositionProperty Instance
        {
            get
            {
                return _instance;
            }
        }

        public static PropDefinition PropertyDefinition
        {
            get
            {
                // Definition comes from the Property base class, so every caller gets the
                // definition of the one shared instance.
                return Instance.Definition;
            }
        }

        /// <summary>
        /// The runtime runs this once, before the first static member access, so Instance is never
        /// read before it is set.
        /// </summary>
        static ComponentPositionProperty()
        {
            _instance = new ComponentPositionProperty();
        }
    }

    public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
    {
    }
}
