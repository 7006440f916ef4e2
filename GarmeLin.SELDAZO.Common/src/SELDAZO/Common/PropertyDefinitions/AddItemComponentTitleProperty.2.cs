/*
 * Adds a singleton to the ControlInfo AddItemComponentTitleProperty without changing any of its
 * behavior.
 */
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using CommonHelpers = Jalnora.Packages.Patterns.Helpers;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class AddItemComponentTitleProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentTitleProperty
    {
        /// <summary>
        /// Set only by the static constructor and read only through Instance, so every caller
        /// shares one object.
        /// </summary>
        private static AddItemComponentTitleProperty instance;

        static AddItemComponentTitleProperty()
        {
            instance = new AddItemComponentTitleProperty();
        }

        public static AddItemComponentTitleProperty Instance { get { return instance; } }
    }
}
