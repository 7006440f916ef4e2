/*
 * Supplies the default collapsed container class from the general settings property
 * ComponentContainerCollapsedClass.
 */
namespace GarmeLin.GarroTix.Editor
{
	public class TableCollapsedComponentContainerResolver : ComponentThemeClassResolver
    {
        protected override string GetClassProperty()
        {
            return "ComponentContainerCollapsedClass";
        }
    }
}
