/*
 * Supplies the default container class from the general settings property ComponentContainerClass.
 */
namespace GarmeLin.GarroTix.Editor
{
	public class TableComponentContainerResolver : ComponentThemeClassResolver
    {
        protected override string GetClassProperty()
        {
            return "ComponentContainerClass";
        }
    }
}
