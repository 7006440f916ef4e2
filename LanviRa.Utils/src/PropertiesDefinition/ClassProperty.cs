/*
 * Declares the theme class reference property "Class" as a singleton; the constructor is
 * protected, so subclasses may still derive from it.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ClassProperty : Property<GenericThemeClassReference>
    {
        public static ClassProperty Instance { get; private set; }
        static ClassProperty()
        {
            Instance = new ClassProperty();
        }

        protected ClassProperty() : base("Class", "Class") { }
    }
}
