/*
 * Writes one GeneXus procedure call per context variable of the model into the StringBuilder,
 * passing that variable as its argument.
 */
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static partial class Helpers
	{
		public static class ContextHelper
		{
			/// <summary>
			/// Create Context Load procedures calls
			/// </summary>
			public static void ContextLoadCode(StringBuilder sb, KBModel model)
			{
				foreach (IContextVariable contextVariable in GlobalSettings.GetContextVariables(model))
				{
					// Prefers the load procedure's qualified name and falls back to the stored
					// name; e.g. variable UserId with LoadUser gives LoadUser(&UserId).
					sb.AppendLine((((KBObject)contextVariable.LoadProcedure)?.QualifiedNameString ?? contextVariable.LoadProcedureName) + "(&" + contextVariable.Name + ")");
				}
			}
		}
	}
}
