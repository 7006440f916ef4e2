/*
 * Pattern editor command that opens the transaction held in the current element's
 * "relatedTransaction" property and names it in the menu text. Query shows the command only when a
 * transaction is set and its key differs from the key of the pattern instance's parent.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenRelatedTransaction : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				Transaction relatedTransaction = GetRelatedTransaction();

				// A missing transaction leaves an empty name in the formatted text.
				return string.Format(Messages.OpenRelatedTransaction, (relatedTransaction?.QualifiedNameString ?? string.Empty));
			}
		}

		private Transaction GetRelatedTransaction()
		{
			return BaseElement.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(GetRelatedTransaction(), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			Transaction relatedTransaction = GetRelatedTransaction();
			// Keys are compared rather than references, so a separately loaded copy of the parent
			// still counts as the parent and keeps the command hidden.
			if ((relatedTransaction != null)
				&& (relatedTransaction.Key != BaseElement.Instance.Parent.Key))
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Invisible;
		}
	}
}
