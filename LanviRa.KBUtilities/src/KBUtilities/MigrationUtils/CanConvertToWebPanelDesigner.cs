/*
 * Task that lists every web panel in the model that the converter accepts. It writes their
 * qualified names in one output section, followed by a count, and returns true. It only reports
 * and converts nothing.
 */
namespace LanviRa.KBUtilities.MigrationUtils
{
    using System;
    using System.Collections.Generic;
    using Artech.Architecture.Common.Objects;
    using Artech.MsBuild.Common;
    using Artech.Genexus.Common.Objects;
    using LanviRa.Utils;
    using LanviRa.WebFormToFormDesigner;


    public class CanConvertToWebPanelDesigner : LanviRa.Utils.Task
    {
        public override bool Execute(KBModel model)
        {
            SELDAZOOutput.StartSection("Can convert to Web panel designer");

            List<string> panels = new List<string>();

            foreach (WebPanel panel in WebPanel.GetAll(model))
            {
                if (WebFormToFormDesigner.CanConvert(panel))
                {
                    panels.Add(panel.QualifiedNameString); 
                }
            }

            // Sorting after collecting makes the printed order independent of GetAll's order, and
            // ignores case with invariant culture. For example, "b.Panel" and "A.Panel" print as
            // "A.Panel" and then "b.Panel".
            panels.Sort(StringComparer.InvariantCultureIgnoreCase);

            foreach (string panel in panels)
            {
                SELDAZOOutput.Message(panel);
            }


            SELDAZOOutput.Message(string.Format("{0} convertible web panels found.", panels.Count));
            SELDAZOOutput.EndSection();
            return true;
        }
    }
}
