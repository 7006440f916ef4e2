/*
 * Sets every data provider in the model to the "SecurityLow" integrated security level. Each one
 * that changes is saved and logged, and Run then reports totals inside its own output section.
 * Execute only passes the model to Run.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using System;

namespace LanviRa.KBUtilities.GAMIntegration
{
    public class SetAuthenticationToDataproviders : Task
    {

        public override bool Execute(KBModel model)
        {
            Run(model);
            // Success is reported unconditionally, since Run has no failure path of its own.
            return true;
        }

        public static void Run(KBModel model)
        {
            SELDAZOOutput.StartSection("Set security level to authentication to all dataproviders");

            int total = 0, changed = 0;
            // Only providers not already at "SecurityLow" are saved, so a second run changes
            // nothing and reports zero.
            foreach (DataProvider dataProvider in model.GetObjects<DataProvider>())
            {
                total++;
                if (dataProvider.GetPropertyValue<string>("IntegratedSecurityLevel") != "SecurityLow")
                {
                    dataProvider.SetPropertyValue("IntegratedSecurityLevel", "SecurityLow");
                    dataProvider.Save();
                    SELDAZOOutput.Message("Data provider " + dataProvider.QualifiedNameString + " changed.");
                    changed++;
                }
            }

            // The total counts every provider visited, while the changed count covers only those
            // saved. For example, "12" and "3" means nine were already at "SecurityLow".
            SELDAZOOutput.Message(String.Format("There are {0} dataproviders. {1} of them had integrated security to anything but auhtentication.", total, changed));

            SELDAZOOutput.EndSection();
        }
    }
}
