/*
 * Supplies the default security name for an action. It uses the related transaction's own name
 * when that transaction exists and has Security set, and otherwise an empty string.
 */
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor 
{
    internal class TransactionSecurityNameResolver: ActionSecurityAttributeResolver
    {
         [MethodImpl(MethodImplOptions.NoInlining)]
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            Transaction transaction = GetRelatedTransactionForStandardAction(properties);
            // If either condition fails, control goes to GetNonStandardDefaultValue instead of
            // reading the transaction name.
            if (transaction != null && transaction.GetPropertyValue<bool>("Security"))
            {
                return transaction.Name;
            }
            return this.GetNonStandardDefaultValue(properties);
        }
        
         [MethodImpl(MethodImplOptions.NoInlining)]
        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            // Returns an empty string, not null, so callers get a string in both branches.
            return string.Empty;
        }
    }
}
