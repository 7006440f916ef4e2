/*
 * Exposes the string property "CommitOnExit" through a singleton, with typed accessors that
 * convert between the stored string and PRC.CommitOnExit_Enum.
 */
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class CommitOnExitProperty : Property<string>
    {
        public static readonly CommitOnExitProperty Instance = new CommitOnExitProperty();

        private CommitOnExitProperty() : base("CommitOnExit", Artech.Genexus.Common.Properties.PRC.CommitOnExit_DisplayName) { }

        public PRC.CommitOnExit_Enum GetValue(IPropertyBag propertyObj)
        {
            return Enumeration.GetEnum<PRC.CommitOnExit_Enum>(base.GetValue(propertyObj));
        }

        /// <summary>
        /// The inner SetValue call passes a string, so it resolves to the base string setter and
        /// does not recurse into this overload.
        /// </summary>
        public void SetValue(IPropertyBag kbobject, PRC.CommitOnExit_Enum value)
        {
            SetValue(kbobject, Enumeration.GetValue<PRC.CommitOnExit_Enum>(value));
        }
    }
}
