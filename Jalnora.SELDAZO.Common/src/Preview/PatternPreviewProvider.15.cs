/*
 * Builds a preview object for a pattern instance element. It renders DKT templates into part XML
 * and loads the results into a new WebPanel. GetObjectForElement calls GetPartContent twice, first
 * with the variables template and then with the web form template. Each call passes the panel, its
 * web form, the instance and the element to the template as properties. Template warnings are
 * written to the Windows event log and do not stop generation.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Files.FileTypes;
using Artech.Common.Helpers.Templates;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Preview
{
    public abstract class PatternPreviewProvider : LanviRaPreviewProvider
    {
        protected override KBObject GetObjectForElement()
        {
            WebPanel result = new WebPanel(this.GetPatternInstance().Model);

            // Turns the opening tag of the Variables part type and every closing Part tag into
            // Variables tags. The text can then be deserialized into result.Variables.
            Jalnora.Genexus.Common.VariableTransformation.Deserialize<KMString>(this.GetPartContent(result, result.WebForm, this.GetPatternInstance(), this.GetPatternInstanceElement(),
                                               this.GetTemplatesPath(), this.GetVariablesDKT()).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>")
                                                                                               .Replace("</Part>", "</Variables>"),
                result.Variables);

            string partContent = this.GetPartContent(result, result.WebForm, this.GetPatternInstance(), this.GetPatternInstanceElement(),
                                               this.GetTemplatesPath(), this.GetWebFormDKT());
            result.WebForm.EditableContent = GetWebFormSource(partContent);
            return result;
        }

        protected string GetWebFormSource(string webForm)
        {
            XmlDocument document = new XmlDocument();
            // A null resolver means external DTDs and entities referenced by the XML are not
            // fetched.
            document.XmlResolver = null;
            document.LoadXml(webForm);
            // Expects a root Part element with a Source child, whose text becomes the form source.
            // If that node is missing, the call throws a NullReferenceException.
            return document.SelectSingleNode("/Part/Source").InnerText;
        }

        protected string GetPartContent(KBObject obj, KBObjectPart part, PatternInstance instance, PatternInstanceElement element,
                                        string path, string dktName)
        {
            Generator.GeneratorParameters parameters = new Generator.GeneratorParameters();
            // The path is appended to the startup path with no separator added, and ".dkt" is
            // appended to dktName.
            string templatePath = System.IO.Path.Combine(PathHelper.StartupPath + path, dktName + ".dkt");
            parameters.Properties = new Dictionary<string, object>()
            { { "Object", obj }, { "Part", part }, { "Instance", instance }, { "Element", element } };


            List<string> warnings;
            string result = Generator.GenerateToString(templatePath, parameters, out warnings);
            // All warnings go into one Error entry under the LanviRa source, joined by newlines.
            // The generated text is still returned.
            if (warnings.Count > 0)
            {
                EventLog.WriteEntry("LanviRa", String.Join(Environment.NewLine, warnings), EventLogEntryType.Error);
            }
            return result;
        }

        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            return this.GetPatternInstance().Name;
        }
    }


}
