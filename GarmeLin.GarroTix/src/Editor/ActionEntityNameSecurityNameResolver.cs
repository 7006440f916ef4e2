/*
 * Supplies the default security name for an action. When the action's related transaction exists
 * and its Security property is true, the transaction's EntitySecurityName property is returned; in
 * every other case the non-standard default, an empty string, is used.
 */
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix.Editor 
{
    internal class ActionEntityNameSecurityNameResolver: ActionSecurityAttributeResolver
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
        {
            Transaction transaction = GetRelatedTransactionForStandardAction(properties);
            // A null transaction and one with Security false both fall through, so
            // EntitySecurityName is read only for secured transactions.
            if (transaction != null && transaction.GetPropertyValue<bool>("Security"))
            {
                return transaction.GetPropertyValue<string>("EntitySecurityName");
            }
            return this.GetNonStandardDefaultValue(properties);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override object GetNonStandardDefaultValue(IPropertyBag properties)
        {
            // Returns an empty string rather than null.
            return string.Empty;
        }
    }
}
