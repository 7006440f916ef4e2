// The descriptor type that ParameterElement names in its PatternElementClass attribute; nothing
// else reads it (the pattern definition describes the element).
namespace GarmeLin.GarroTix
{
	public class ParameterDescriptor
	{
	}
}
