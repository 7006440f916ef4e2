/*
 * Abstract description of an SDT item: its name, item type text and collection flag.
 */
using Artech.Genexus.Common.Objects;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class SDTItemDefinition
	{
		public abstract string GetName ();
		public abstract string GetSdtItem ();
		public abstract bool GetIsCollection ();
	}
}
