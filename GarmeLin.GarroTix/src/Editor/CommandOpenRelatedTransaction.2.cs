#region Imports

using System;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;

#endregion

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Opens the transaction stored in the element's relatedTransaction property.
	/// </summary>
	internal class CommandOpenRelatedTransaction : PatternEditorCommand
	{
		/// <summary>
		/// This method must return the item's text. This text will appear in the Patterns Browser, whenever this command
		/// is included in a group which is included in a tab, in a PatternEmittedElement or PatternInstanceElement
		/// If you do not want that behaviour, the return value should be empty ("").
		/// </summary>
		public override String Text
		{ 
			get
			{
				Transaction transaction = GetRelatedTransaction();
				// With no linked transaction, an empty name is formatted into the message.
				return string.Format(Messages.OpenRelatedTransaction, (transaction != null ? transaction.QualifiedNameString : string.Empty));
			}
		}

		private Transaction GetRelatedTransaction()
		{
            return this.BaseElement.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
		}

		/// <summary>
		/// This method is called when the associated item is selected in the Patterns Browser.
		/// </summary>
		/// <param name="cmdData">Commands related data. This fields exists for coherence with Genexus Environment</param>
		public override void Exec(CommandData cmdData)
		{
			// Query disables this command when the link is null or points to the instance's own
			// parent, so Exec only runs in the other cases.
			UIServices.DocumentManager.OpenDocument(GetRelatedTransaction(), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			Transaction transaction = GetRelatedTransaction();
			// The command is disabled when the related transaction is the same object as the
			// instance's parent, compared by key.
			if (transaction != null && transaction.Key != this.BaseElement.Instance.Parent.Key)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Disabled;
		}
	}
}
