/*
 * Stores an object version as a hidden string property under "K2BT_ObjectVersion", with typed
 * accessors that convert to and from System.Version.
 */
using Artech.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ObjectVersionProperty : Property<string>
    {
        /// <summary>
        /// new System.Version() is 0.0, so the stored default string is "0.0".
        /// </summary>
        private static readonly System.Version EmptyVersion = new System.Version();
        public static readonly ObjectVersionProperty Instance = new ObjectVersionProperty();

        public ObjectVersionProperty() : base("K2BT_ObjectVersion", DisplayName: "LanviRa object version")
        {
            Category = Categories.LanviRa;
            DefaultValue = EmptyVersion.ToString();
            Visible = false;
        }

        /// <summary>
        /// This hides the base string getter. Text that cannot be parsed, such as "" or "abc",
        /// gives 0.0, while "1.2.3" gives version 1.2.3.
        /// </summary>
        public System.Version GetValue(IPropertyBag kbobject)
        {
            System.Version ver;
            if (!System.Version.TryParse(base.GetValue(kbobject), out ver))
            {
                return EmptyVersion;
            }
            return ver;
        }

        public void SetValue(IPropertyBag kbobject, System.Version value)
        {
            base.SetValue(kbobject, value.ToString());
        }
    }
}
