/*
 * Editor command that opens the transaction stored in the element's "relatedTransaction" property.
 * Its caption embeds that transaction's qualified name, or an empty string when none is set. Query
 * shows the command only when the transaction exists and has the same key as the pattern
 * instance's parent.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenRelatedTransaction : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				Transaction trn = RelatedTransaction;
				string trnName = string.Format(Messages.OpenRelatedTransaction, trn != null ? trn.QualifiedNameString : string.Empty);
				return trnName;
			}
		}

		private Transaction RelatedTransaction
		{
			get
			{
				PropertiesObject po = BaseElement.Attributes;
				return po.GetPropertyValue<Transaction>("relatedTransaction");
			}
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(RelatedTransaction,new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			Transaction relatedTransaction = this.RelatedTransaction;
			if (relatedTransaction == null)
			{
				status.State = CommandState.Invisible;
				return;
			}

			// A related transaction other than the instance's parent hides the command, so Exec is
			// offered only for the parent transaction.
			if (relatedTransaction.Key != this.BaseElement.Instance.Parent.Key)
			{
				status.State = CommandState.Invisible;
				return;
			}

			status.State = CommandState.Enabled;
		}
	}
}
