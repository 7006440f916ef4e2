/*
 * Subclasses report a business component's name, transaction, transaction name and whether it is a
 * collection.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Factory;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonBusinessComponentDefinition
	{
		public abstract string GetName();
		public abstract Transaction GetTransaction();
		public abstract string GetTransactionName();
		public abstract bool GetIsCollection();
	}
}
