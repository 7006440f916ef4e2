// The descriptor type that OrderAttributeElement names in its PatternElementClass attribute; nothing
// else reads it (the pattern definition describes the element).
namespace GarmeLin.GarroTix
{
	public class OrderAttributeDescriptor
	{
	}
}
