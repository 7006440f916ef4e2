/*
 * Declares a boolean "IsMain" property, shared through a singleton, with a helper that marks an
 * object as a main program. It uses the same key as IsMainProgram, so both classes read and write
 * one stored value.
 */
using Artech.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class MainObjectProperty : Property<bool>
    {
        private static MainObjectProperty instance;

        /// <summary>
        /// Property that allow to set a proceduren like a main porgram
        /// </summary>
        public static MainObjectProperty Instance
        {
            get { return instance; }
        }

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return instance.Definition;
            }
        }
        static MainObjectProperty()
        {
            instance = new MainObjectProperty();
        }
        private MainObjectProperty() : base("IsMain", "Main program") { }


        /// <summary>
        /// The value is written only when it is not already true, so calling this on an object that
        /// is already main leaves the bag untouched.
        /// </summary>
        public static void SetMain(IPropertyBag kbobject)
        {
            if (!Instance.GetValue(kbobject))
            {
                Instance.SetValue(kbobject, true);
            }
        }
    }
}
