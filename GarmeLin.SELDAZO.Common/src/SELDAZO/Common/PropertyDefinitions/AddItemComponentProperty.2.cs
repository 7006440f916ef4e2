/*
 * Wraps the ControlInfo AddItemComponentProperty in a subclass that adds nothing but a singleton.
 * The static constructor creates the only object before first use, and Instance hands that object
 * to every caller.
 */
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using CommonHelpers = Jalnora.Packages.Patterns.Helpers;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class AddItemComponentProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentProperty
    {
        private static AddItemComponentProperty instance;

        static AddItemComponentProperty()
        {
            instance = new AddItemComponentProperty();
        }

        public static AddItemComponentProperty Instance { get { return instance; } }
    }
}
