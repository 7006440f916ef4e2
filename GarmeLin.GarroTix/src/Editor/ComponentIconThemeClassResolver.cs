/*
 * Supplies the default component icon class from the general settings property ComponentIconClass.
 */
namespace GarmeLin.GarroTix.Editor
{
	public class ComponentIconThemeClassResolver : ComponentThemeClassResolver
    {
        protected override string GetClassProperty()
        {
            return "ComponentIconClass";
        }
    }
}
