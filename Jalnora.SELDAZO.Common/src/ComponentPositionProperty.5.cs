/*
 * Keeps one shared ComponentPositionProperty, created by the static constructor before first use,
 * and exposes both it and its definition.
 */
#region Using Directives

using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;

#endregion

namespace Jalnora.SELDAZO.Common
{
    public class ComponentPositionProperty : Property<ComponentPosition>
    {
        #region Static

        private static ComponentPositionProperty s_instance;

        public static new ComponentPositionProperty Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Goes through Instance, so Definition is always read from that one shared object.
        /// </summary>
        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }

        static ComponentPositionProperty()
        {
            s_instance = new ComponentPositionProperty();
        }

        #endregion
    }
}
