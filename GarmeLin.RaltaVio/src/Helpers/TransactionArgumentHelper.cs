// The arguments of the prompt's standard Insert action, which calls the
// prompt's transaction (RaltaVioInstance.PrepareAll): the insert mode, then the transaction's key, passed in the
// prompt's in/out parameter variables of the same names (RaltaVioInstanceGenerator.AddParameters).
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.RaltaVio.Helpers
{
	public static class TransactionArgumentHelper
	{
		public static ArgumentsElement SetTransactionStandardArguments(PromptElement prompt, Transaction transaction)
		{
			ArgumentsElement arguments = new ArgumentsElement();
			arguments.AddArgument().Value = "TrnMode.Insert";
			foreach (TransactionAttribute key in transaction.Structure.Root.PrimaryKey)
				arguments.AddArgument().Value = "&" + key.Name;
			return arguments;
		}
	}
}
