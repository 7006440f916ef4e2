/*
 * Task that converts a chosen set of web panels to the web panel designer. Panels come from a
 * comma-separated list of qualified names, from a file of such lines, or from both. ParseLine and
 * ParseFile resolve them into one shared list and drop duplicates. If any name fails to resolve,
 * nothing is converted and the task returns false. Otherwise each panel the converter accepts is
 * converted, and each one it rejects only produces a warning.
 */
namespace LanviRa.KBUtilities.MigrationUtils
{
    using System.Collections.Generic;
    using System.IO;
    using Artech.MsBuild.Common;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using LanviRa.Utils;
    using LanviRa.WebFormToFormDesigner;

    
    public class ConvertToWebPanelDesigner : LanviRa.Utils.Task
    {
        /// <summary>
        /// ParseLine splits this on commas without trimming, so text around a comma is kept as part
        /// of the name.
        /// </summary>
        public string ObjectsList { get; set; } // FqName,FqName
        private string m_objectsListFile;
        /// <summary>
        /// The setter stores the result of ArtechTask.ResolveFilePath for the assigned value, not
        /// the raw value.
        /// </summary>
        public string ObjectsListFile { get { return m_objectsListFile; } set { m_objectsListFile = ArtechTask.ResolveFilePath(value); } }

        public override bool Execute(KBModel model)
        {
            SELDAZOOutput.StartSection("Web form to Web Panel Designer");

            // Setting either property is enough, but leaving both empty is an error.
            if (string.IsNullOrEmpty(ObjectsList) && string.IsNullOrEmpty(ObjectsListFile))
            {
                SELDAZOOutput.Error("At least ObjectsList or ObjectsListFile must be specified");
                return false;
            }

            bool retval = true;

            if (!string.IsNullOrEmpty(ObjectsList))
                SELDAZOOutput.Message("Objects list:" + ObjectsList);

            if (!string.IsNullOrEmpty(ObjectsListFile))
                SELDAZOOutput.Message("Objects list file:" + ObjectsListFile);

            List<WebPanel> objectsList = new List<WebPanel>();

            // The && short-circuits, so the file is not read if the inline list fails. A failure
            // in either parse leaves retval false and skips the whole conversion loop.
            retval = retval && ParseLine(ObjectsList, model, objectsList);
            retval = retval && ParseFile(ObjectsListFile, model, objectsList);


            if (retval)
            {
                // One converter instance is reused for every panel in the list.
                WebFormToFormDesigner converter = new WebFormToFormDesigner();

                foreach (WebPanel panel in objectsList)
                {
                    if (!WebFormToFormDesigner.CanConvert(panel))
                    {
                        SELDAZOOutput.Warning("Web panel "+panel.QualifiedNameString + " cannot be converted."); 
                    }
                    else
                    {
                        converter.ConvertWebPanel(panel);
                    }                    
                }
            }

            SELDAZOOutput.EndSection();

            return retval; 
        }

        /// <summary>
        /// Resolves each comma-separated name to a web panel and appends it to objects unless the
        /// panel is already there. It returns false at the first unknown name, and panels added
        /// before that name stay in the list. For example, "A,B,A" adds A and B and warns once for
        /// the second A.
        /// </summary>
        public static bool ParseLine(string line, KBModel model, List<WebPanel> objects)
        {
            // A null or empty line, or one starting with "//", is treated as a comment and skipped
            // with success.
            if (string.IsNullOrEmpty(line) || line.StartsWith("//"))
                return true;

            foreach (string fqn in line.Split(','))
            {
                WebPanel webPanel = WebPanel.Get(model, new QualifiedName(fqn));
                if (webPanel == null)
                {
                    SELDAZOOutput.Error("Could not find object with fully qualified name: '" + fqn + "'");
                    return false;
                }

                if (!objects.Contains(webPanel))
                    objects.Add(webPanel);
                else
                {
                    SELDAZOOutput.Warning(fqn + " está repetido.");
                }
            }

            return true;
        }

        /// <summary>
        /// Feeds each line of the file to ParseLine and stops at the first line that fails. A null
        /// or empty path counts as success and reads nothing, and ParseLine skips blank lines and
        /// lines starting with //.
        /// </summary>
        public static bool ParseFile(string inputFile, KBModel model, List<WebPanel> objects)
        {
            if (string.IsNullOrEmpty(inputFile))
                return true;

            SELDAZOOutput.Message("Reading file '" + inputFile + "'.");
            using (StreamReader readfile = new StreamReader(inputFile))
            {
                string line = readfile.ReadLine();
                while (line != null)
                {
                    // Returning from inside the using block still disposes the reader.
                    if (!ParseLine(line, model, objects))
                        return false;

                    line = readfile.ReadLine();
                }
            }

            return true;
        }
    }
}
