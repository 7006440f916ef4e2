/*
 * When a pattern instance is removed from a transaction, clears the changes the instance made to
 * transactions. It loads the instance settings, clears each other listed transaction, saves it and
 * reports the result to the output, then clears the parent transaction itself without saving it
 * here. For a parent that is not a Transaction, no transaction is cleared.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	#region K2B Process (Delete)

	class K2BESDeleteProcess : PatternDeleteProcess
	{
        public override void UpdateParentObject(KBObject parent, PatternInstance instance)
        {
            // The base update runs first; the clearing below then works on the loaded instance
            // settings.
            base.UpdateParentObject(parent, instance);

            GarroTixInstance data = GarroTixInstance.Load(instance);

            foreach (var tsettings in data.Transactions)
            {
                // The parent transaction is skipped in this loop and cleared after it, so it is
                // not saved here.
                if (parent is Transaction && tsettings.TransactionName != (parent as Transaction).Name)
                {
                    K2BESTransactionUpdater.Clear(data, tsettings.Transaction);

                    try
                    {
                        tsettings.Transaction.Save();
                        CommonServices.Output.AddLine(string.Format(Messages.K2BESDeleteClearTransactionSuccess, tsettings.Transaction.Name));
                    }
                    catch (ValidationException ex)
                    {
                        CommonServices.Output.AddLine(string.Format(Messages.K2BESDeleteClearTransactionFailed, tsettings.Transaction.Name, ex.Message));
                    }
                }
            }
            if (parent is Transaction)
            {
                K2BESTransactionUpdater.Clear(data, parent as Transaction);
            }
        }
    }

	#endregion
}
