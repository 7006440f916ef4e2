/*
 * Abstract description of a structured data type: its name, SDT object, SDT name and collection
 * flag.
 */
using Artech.Genexus.Common.Objects;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonSDTDefinition
	{
		public abstract string GetName ();
		public abstract SDT GetSDT();
		public abstract string GetSDTName();
		public abstract bool GetIsCollection();
	}
}
