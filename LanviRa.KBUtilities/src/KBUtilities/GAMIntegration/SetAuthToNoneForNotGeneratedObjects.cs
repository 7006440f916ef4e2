/*
 * Sets IntegratedSecurityLevel to "SecurityNone" on each web panel whose GenerateObject property
 * is false, saving and logging every panel it changes. Counts and a summary are written inside one
 * output section. Execute only calls Run and always returns true.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using System;
using System.Linq;

namespace LanviRa.KBUtilities.GAMIntegration
{
    public class SetAuthToNoneForNotGeneratedObjects : Task
    {

        public override bool Execute(KBModel model)
        {
            Run(model);
            return true;
        }

        //We can't know if a panel is actively used on webpanel or menus, so we set to Auth to none webpanels that are not being generated
        public static void Run(KBModel model)
        {
            SELDAZOOutput.StartSection("Set integrated security level to None to objects not generated");

            int total = 0, changed = 0;

            foreach (KBObject webpanel in model.GetObjects<WebPanel>().Where(x => !x.GetPropertyValue<bool>("GenerateObject")))
            {
                total++;
                // A property still at its default is rewritten too, so each matched panel ends
                // with an explicitly set "SecurityNone".
                if (webpanel.GetProperty("IntegratedSecurityLevel").IsDefault || webpanel.GetPropertyValue<string>("IntegratedSecurityLevel") != "SecurityNone")
                {
                    webpanel.SetPropertyValue("IntegratedSecurityLevel", "SecurityNone");
                    webpanel.Dirty = true;
                    webpanel.Save();
                    SELDAZOOutput.Message("Web panel " + webpanel.QualifiedNameString + " changed.");
                    changed++;
                }
            }

            // Example: with 10 panels not generated and 3 rewritten, this prints "10 web panels
            // are not generated. 3 of them...". Panels already set explicitly to "SecurityNone"
            // count toward total only.
            SELDAZOOutput.Message(String.Format("{0} web panels are not generated. {1} of them had integrated security to anything but none.", total, changed));

            SELDAZOOutput.EndSection();
        }
    }
}
