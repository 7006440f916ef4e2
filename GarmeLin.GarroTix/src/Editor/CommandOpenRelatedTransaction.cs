/*
 * Opens the transaction stored in the element's relatedTransaction attribute and puts that
 * transaction's qualified name in the menu text. Query offers the command only for a transaction
 * other than the pattern instance's own parent, compared by Key.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Artech.Architecture.Common.Descriptors;


namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenRelatedTransaction : PatternEditorCommand
    {
        public CommandOpenRelatedTransaction(Artech.Packages.Patterns.Objects.PatternInstanceElement baseElement) 
            : base(baseElement)
        { }
        
        public override string Text
        {
            get
            {
                var relatedTransaction = this.GetRelatedTransaction();
                // With no related transaction, the name slot in the formatted label is left empty.
                return string.Format(LanviRa.Resources.Messages.OpenRelatedTransaction, relatedTransaction?.QualifiedNameString ?? string.Empty);
            }
        }
        
        private Transaction GetRelatedTransaction()
        {
            return BaseElement.Attributes
                .GetPropertyValue<Transaction>("relatedTransaction");
        }
        
        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(GetRelatedTransaction(), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The transaction is read once for both tests; a null transaction and one whose Key
            // equals the parent's Key both end in None.
            var transaction = this.GetRelatedTransaction();

            // We don't want to show the options when the transaction is the
            // same than the BaseElement's Parent.
            if (transaction != null && transaction.Key != BaseElement.Instance.Parent.Key)
            {
                status.State = CommandState.Enabled;
            }
            else
            {
                status.State = CommandState.None;
            }
        }
    }
}
