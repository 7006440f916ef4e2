// The attribute service of the generic filter, which the instance generator registers with the
// IDE (for attributes and for stored attributes) when it is first loaded. Nothing asks it for anything yet.
using Artech.Architecture.Common.Services;

namespace GarmeLin.GarroTix
{
	public class GenericFilterAttService : IAttributeService, IPhysicalAttributeService
	{
	}
}
