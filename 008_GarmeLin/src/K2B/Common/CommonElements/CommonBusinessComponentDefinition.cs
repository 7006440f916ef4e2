using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Factory;

namespace GarmeLin.K2B.Common.CommonElements
{
	/// <summary>
	/// Abstract description of a business component; subclasses supply the name, transaction and
	/// whether it is a collection.
	/// </summary>
	public abstract class CommonBusinessComponentDefinition
	{
		public abstract string GetName();
		public abstract Transaction GetTransaction();
		public abstract string GetTransactionName();
		public abstract bool GetIsCollection();
	}
}
