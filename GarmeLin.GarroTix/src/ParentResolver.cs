using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Methods to return the Main transaction and the transactions of an entity
    /// </summary>
    public static class ParentResolver
    {
        /// <summary>
        /// MainTransaction
        /// </summary>
        /// <param name="parentObject"></param>
        /// <returns></returns>
        public static Transaction MainTransaction(KBObject parentObject)
        {
            // Only a Transaction parent is accepted; any other object raises a
            // PatternApplicationException.
            if (parentObject is Transaction)
                return parentObject as Transaction;
            else
                throw new PatternApplicationException("Entity has not Main Transaction");
        }

        #region TRANSACTION

        /// <summary>
        /// Boolean to define if is the Transaction is entityBased
        /// </summary>
        /// <param name="parentObject"></param>
        /// <returns></returns>
        public static bool IsEntityBased(KBObject parentObject)
        {
            // Always false.
            return false; //entityBased is not valid on GX2.0
        }

        /// <summary>
        /// Entity Transactions
        /// </summary>
        /// <param name="parentObject"></param>
        /// <returns></returns>
        public static IBaseCollection<Transaction> EntityTransactions(KBObject parentObject)
        {
            // The collection holds exactly one transaction, the parent itself, or an exception is
            // raised.
            IBaseCollection<Transaction> entityTransactionList = new BaseCollection<Transaction>();
            if (parentObject is Transaction)
            {
                entityTransactionList.Add(parentObject as Transaction);
                return entityTransactionList;
            }
            else
                throw new PatternApplicationException("Entity has not Main Transaction");
        }

        #endregion
    }
}
