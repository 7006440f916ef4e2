using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Opens the GeneXus Transaction related with a pattern instance element.
	/// </summary>
	internal class CommandOpenRelatedTransaction : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				Transaction genexusTransaction = GetRelatedTransaction();
				// An unlinked transaction gives an empty name in the label rather than an
				// exception.
				return string.Format(Messages.OpenRelatedTransaction, genexusTransaction != null ? genexusTransaction.QualifiedNameString : string.Empty);
			}
		}

		private Transaction GetRelatedTransaction()
		{
			return BaseElement.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
		}

		public override void Exec(CommandData cmdData)
		{
            // Query only enables this when the transaction is linked and is not the instance's parent.
            UIServices.DocumentManager.OpenDocument(GetRelatedTransaction(), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			var entityKey = GetRelatedTransaction();
			// Besides being linked, the transaction must not be the instance's parent; the parent
			// itself, already being edited, keeps the command disabled.
			if(entityKey != null && entityKey.Key != BaseElement.Instance.Parent.Key)
			{
				status.State = CommandState.Enabled;
			}
			else
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
