// The descriptor type that OrdersElement names in its PatternElementClass attribute; nothing
// else reads it (the pattern definition describes the element).
namespace GarmeLin.GarroTix
{
	public class OrdersDescriptor
	{
	}
}
