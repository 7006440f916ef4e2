/*
 * Builds preview objects for pattern instances by creating a transient web panel. The panel
 * receives the generated variables, then the web form source extracted from the generated form
 * XML. The template folder and the error reference both come from the pattern instance.
 */
using System.Xml;
using System.IO;
using Artech.Common.Helpers.IO;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Common.Preview
{
    public abstract class PatternPreviewProvider : BasePreviewProvider
    {
        public PatternPreviewProvider(KBModel model) : base(model) { }

        protected override KBObject GetObjectForElement()
        {
            WebPanel webPanel = new WebPanel(GetPatternInstance().Model);

            GeneratedObject generatedObject = new GeneratedObject(GetPatternInstanceElement());
            generatedObject.AddVariablesToObject(webPanel);

            string webForm = generatedObject.GetWebFormPartContent(webPanel);
            // Only the inner text of the Source element is stored, not the whole Part XML.
            webPanel.WebForm.EditableContent = GetWebFormSource(webForm);

            return webPanel;
        }

        protected string GetWebFormSource(string webForm)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml throws on malformed XML, and SelectSingleNode returns null when /Part/Source
            // is absent, so the InnerText access then throws.
            xmlDoc.LoadXml(webForm);

            return xmlDoc.SelectSingleNode("/Part/Source").InnerText;
        }

        public virtual string GetTemplatesPath()
        {
            // The Templates folder sits directly under the pattern definition's base path.
            return Path.Combine(GetPatternInstance().Definition.DefinitionBasePath, "Templates");
        }

        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            return GetPatternInstance().Name;
        }

    }
}
