/*
 * Opens the transaction stored in the "relatedTransaction" property of the selected pattern
 * element. Text uses that transaction's qualified name in its caption. Query shows the command
 * only when such a transaction is set and it is not the object that owns the pattern instance.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using GarmeLin.GarroTix.Editor;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenRelatedTransaction : PatternEditorCommand
	{
		public override string Text
		{
			get 
			{
				Transaction relatedTrn = this.GetRelatedTransaction();
				string relatedGxObjectQualifiedName = (object)relatedTrn != null ? relatedTrn.QualifiedNameString : string.Empty;
				// This format is given only one argument, the qualified name, which is empty when
				// no transaction is set.
				return string.Format(LanviRa.Resources.Messages.OpenRelatedTransaction, relatedGxObjectQualifiedName);
			}
		}

		private Transaction GetRelatedTransaction()
		{
			// The property is read as a Transaction, so the value is typed before Query compares
			// keys.
			Transaction relatedTransaction = this.BaseElement.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
			return relatedTransaction;
		}

		public override void Exec(CommandData cmdData)
		{
			// Default open options are used, and the transaction is looked up again when the
			// command runs.
			UIServices.DocumentManager.OpenDocument(this.GetRelatedTransaction(), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			Transaction relatedTrn = this.GetRelatedTransaction();
			// Comparing keys with the instance's parent hides the command when the related
			// transaction is the very object the pattern instance belongs to. A null transaction
			// short-circuits before the comparison.
			if (relatedTrn != null && relatedTrn.Key != (this.BaseElement).Instance.Parent.Key)
			{
				status.State = CommandState.Enabled;
				return;
			}

			status.State = CommandState.Hidden;
		}
	}
}
