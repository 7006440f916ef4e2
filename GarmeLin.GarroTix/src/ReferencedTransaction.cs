/*
 * Describes one transaction that a generated object links to, together with its optional entity
 * manager, and turns that description into code that builds and stores a transaction context.
 * Either constructor fills the same read-only state, from pattern instance elements or from the
 * transaction's metadata, and nothing changes that state afterwards. PrepareTransaction reads the
 * after-insert, after-update and after-delete values, the edit mode and the given attribute names.
 * It appends one generated statement per line to a StringBuilder and ends with a call that
 * registers the context under the transaction's qualified name.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix.Helpers;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using System.Text;
using Jalnora.SELDAZO.Common.Metadata;
using LanviRa.Utils;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;

namespace GarmeLin.GarroTix
{
    public class ReferencedTransaction: IReferencedTransaction
    {
        private readonly string entityManagerName;
        private readonly Transaction transaction;
        /// <summary>
        /// Names of the entity manager's parameters, in the order they are listed; it stays empty
        /// when there is no entity manager or it has no parameters.
        /// </summary>
        private readonly BaseCollection<string> parametersCollection = new BaseCollection<string>();
        private readonly string _afterInsert = null;
        private readonly string _afterDelete = null;
        private readonly string _afterUpdate = null;
        /// <summary>
        /// Set to true only when a constructor finds an entity manager; in every other case
        /// entityManagerName stays null.
        /// </summary>
        private readonly bool _hasEntityManagerToCall = false;
        private readonly string _entitySecurityName = string.Empty; 
        private readonly GarroTixSettings settings;

        /// <summary>
        /// Builds the state from pattern instance elements; entityManagerElement may be null, and
        /// then no entity manager is recorded. The navigation strings are stored as given and are
        /// only checked later, by PrepareTransaction.
        /// </summary>
        public ReferencedTransaction(TransactionElement transactionElement, EntityManagerElement entityManagerElement, string afterInsert, string afterUpdate, string afterDelete)
        {
            _entitySecurityName = transactionElement.EntitySecurityName; 
            _afterInsert = afterInsert;
            _afterUpdate = afterUpdate;
            _afterDelete = afterDelete;
            settings = transactionElement.Instance.Settings;

            this.transaction = transactionElement.Transaction;
            if (entityManagerElement != null)
            {
                this.entityManagerName = entityManagerElement.ObjectName;
                _hasEntityManagerToCall = true;
                // Either Parameters or its inner list may be null; both cases are treated as
                // having no parameters.
                if (entityManagerElement.Parameters?.Parameters != null)
                {
                    foreach (ParameterElement param in entityManagerElement.Parameters.Parameters)
                    {
                        parametersCollection.Add(param.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same state from the transaction's metadata instead of instance elements; the
        /// security name is read from the transaction's own property.
        /// </summary>
        public ReferencedTransaction(Transaction transaction, GarroTixSettings settings, string afterInsert, string afterUpdate, string afterDelete)
        {
            this.transaction = transaction;
            this.settings = settings;
            _afterInsert = afterInsert;
            _afterUpdate = afterUpdate;
            _afterDelete = afterDelete;
            TransactionMetadata trnMetadata = Jalnora.SELDAZO.Common.Metadata.MetadataManager.GetConsistentMetadataInstance(transaction.Model).GetTransactionMetadata(transaction);
            _entitySecurityName = Jalnora.SELDAZO.Common.PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(transaction);
            // When the transaction has no metadata, no entity manager is recorded and the
            // parameter list stays empty.
            if (trnMetadata != null)
            {
                // Only the first entity manager in the metadata is used; any further ones are
                // ignored.
                EntityManagerMetadata entityManagerMetadata = trnMetadata.EntityManagers.FirstOrDefault();

                if (entityManagerMetadata != null)
                {
                    _hasEntityManagerToCall = true;
                    this.entityManagerName = entityManagerMetadata.Name;
                    foreach (EMParameterMetadata entityManagerInputData in entityManagerMetadata.Parameters)
                    {
                        parametersCollection.Add(entityManagerInputData.Name);
                    }
                }
            }
        }
        public bool HasEntityManagerToCall
        {
            get
            {
                return _hasEntityManagerToCall;
            }
        }
        
        public string EntitySecurityName
        {
            get
            {
                return _entitySecurityName;
            }
        }

        public string EntityManagerName
        {
            get
            {
                return this.entityManagerName;
            }
        }
        public IBaseCollection<string> ParametersCollection
        {
            get
            {
                return parametersCollection;
            }
        }
        public Transaction Transaction
        {
            get
            {
                return this.transaction;
            }
        }

        /// <summary>
        /// Returns the generated code as one string. The edit mode picks which context set-up is
        /// emitted: "PopUp" and "Master Detail" are matched exactly, and any other value uses
        /// returnMode, which is pasted into the code as the name of a K2BTrnReturnMode member.
        /// </summary>
        public string PrepareTransaction(IBaseCollection<string> attNames, string returnMode, string editMode, IEnumerable<IFilterAttribute> filterAttributes, KBModel model)
        {
            StringBuilder sb = new StringBuilder();
            // In pop-up mode the caller URL is the current request's script name plus "?" and its
            // query string, which lets the pop-up return to the calling page.
            if (editMode == "PopUp")
            {
                sb.AppendLine($"&TrnContext = new()");
                sb.AppendLine($"&TrnContext.CallerUrl = {StandardVariables.HttpRequest.Name}.ScriptName + !\"?\" + {StandardVariables.HttpRequest.Name}.QueryString");
                sb.AppendLine("&TrnContext.ReturnMode = K2BTrnReturnMode.PopUp");
                sb.AppendLine("&TrnContext.AfterInsert = new K2BTrnNavigation()");
                // Only "Return to Caller" and "None" are accepted here; any other value, null
                // included, throws, so a transaction that navigates elsewhere after insert or
                // update cannot be opened as a pop-up.
                switch(this._afterInsert)
                {
                    case "Return to Caller":
                        sb.AppendLine("&TrnContext.AfterInsert.AfterTrn = K2BAfterTrnNavigation.ReturnToCaller");
                        break;
                    case "None":
                        sb.AppendLine("&TrnContext.AfterInsert.AfterTrn = K2BAfterTrnNavigation.None");
                        break;
                    default:
                        throw new PatternApplicationException(Messages.AfterInsertValueNotSupportedInPopupEditMode);
                }
                sb.AppendLine("&TrnContext.AfterUpdate = new K2BTrnNavigation()");
                switch (this._afterUpdate)
                {
                    case "Return to Caller":
                        sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.ReturnToCaller");
                        break;
                    case "None":
                        sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.None");
                        break;
                    default:
                        throw new PatternApplicationException(Messages.AfterUpdateValueNotSupportedInPopupEditMode);
                }
                // A null or unknown after-delete value still passes this test, so the navigation
                // object is created with its AfterTrn left unset; only "None" skips the block.
                // Example: null emits the "new K2BTrnNavigation()" line and nothing more.
                if (this._afterDelete != "None")
                {
                    sb.AppendLine("&TrnContext.AfterDelete = new K2BTrnNavigation()");
                    if (this._afterDelete == "Return to Caller")
                    {
                        sb.AppendLine("&TrnContext.AfterDelete.AfterTrn = K2BAfterTrnNavigation.ReturnToCaller");
                    }
                }

            }
            else if (editMode == "Master Detail")
            {
                // The stored after-insert, after-update and after-delete values are ignored here;
                // all three are fixed to None, and the context raises confirm and cancel events
                // instead.
                sb.AppendLine($"&TrnContext = new()");
                sb.AppendLine($"&TrnContext.RaiseAfterConfirmEvent = LanviRa.TransactionUtils.AfterConfirmEventName.TransactionConfirmed");
                sb.AppendLine($"&TrnContext.RaiseAfterCancelEvent = LanviRa.TransactionUtils.AfterCancelEventName.TransactionCancelled");
                sb.AppendLine("&TrnContext.AfterInsert = new K2BTrnNavigation()");
                sb.AppendLine("&TrnContext.AfterInsert.AfterTrn = K2BAfterTrnNavigation.None");
                sb.AppendLine("&TrnContext.AfterUpdate = new K2BTrnNavigation()");
                sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.None");
                sb.AppendLine("&TrnContext.AfterDelete = new K2BTrnNavigation()");
                sb.AppendLine("&TrnContext.AfterDelete.AfterTrn = K2BAfterTrnNavigation.None");
            }
            else if (this._afterInsert != null || this._afterDelete != null || this._afterUpdate != null)
            {
                sb.AppendLine($"&TrnContext = new()");
                sb.AppendLine($"&TrnContext.CallerUrl = {StandardVariables.HttpRequest.Name}.ScriptName + !\"?\" + {StandardVariables.HttpRequest.Name}.QueryString");
                sb.AppendLine($"&TrnContext.ReturnMode = K2BTrnReturnMode.{returnMode}");
                sb.AppendLine("&TrnContext.AfterInsert = new K2BTrnNavigation()");
                // Unlike pop-up mode, a value other than the two known ones falls back to
                // EntityManager navigation. Example: afterInsert null with afterUpdate "None"
                // gives AfterInsert EntityManager and AfterUpdate None.
                switch (this._afterInsert)
                {
                    case "Return to Caller":
                        sb.AppendLine("&TrnContext.AfterInsert.AfterTrn = K2BAfterTrnNavigation.ReturnToCaller");
                        break;
                    case "None":
                        sb.AppendLine("&TrnContext.AfterInsert.AfterTrn = K2BAfterTrnNavigation.None");
                        break;
                    default:
                        sb.AppendLine("&TrnContext.AfterInsert.AfterTrn = K2BAfterTrnNavigation.EntityManager");
                        break;
                }
                sb.AppendLine("&TrnContext.AfterUpdate = new K2BTrnNavigation()");
                switch (this._afterUpdate)
                {
                    case "Return to Caller":
                        sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.ReturnToCaller");
                        break;
                    case "None":
                        sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.None");
                        break;
                    default:
                        sb.AppendLine("&TrnContext.AfterUpdate.AfterTrn = K2BAfterTrnNavigation.EntityManager");
                        break;
                }
                if (this._afterDelete != "None")
                {
                    sb.AppendLine("&TrnContext.AfterDelete = new K2BTrnNavigation()");
                    if (this._afterDelete == "Return to Caller")
                    {
                        sb.AppendLine("&TrnContext.AfterDelete.AfterTrn = K2BAfterTrnNavigation.ReturnToCaller");
                    }
                }
            }

            // Each name is emitted both as a string literal and as the variable reference &name,
            // so the generated code expects a variable with the same name as the attribute. An
            // empty collection adds no attributes.
            foreach (string attr in attNames)
            {
                sb.AppendLine($@"{StandardVariables.TrnContextAtt.Name} = new()");
                sb.AppendLine($@"{StandardVariables.TrnContextAtt.Name}.AttributeName = !""{attr}""");
                sb.AppendLine($@"{StandardVariables.TrnContextAtt.Name}.AttributeValue = &{attr}.ToString()");
                sb.AppendLine($@"{StandardVariables.TrnContext.Name}.Attributes.Add({StandardVariables.TrnContextAtt.Name})");
            }
            // Appends to the same builder, so these lines come after the attribute entries and
            // before the final call.
            Jalnora.SELDAZO.Common.ContextualDefault.InitializeTrnContext(filterAttributes, model, sb);
            // The context is stored only after every line that fills it, keyed by the
            // transaction's qualified name.
            sb.AppendLine($@"K2BSetTrnContextByName(!""{this.Transaction.QualifiedName}"", &TrnContext)");
            return sb.ToString();
        }
    }
}
