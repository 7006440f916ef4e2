/*
 * Base for preview providers that show a pattern instance element as a temporary web panel. The
 * panel is created in the instance's model, takes the element's variables from a generated object,
 * and then receives only the source text of the generated web form. The class also places
 * templates in a folder under the pattern definition and uses the instance name in load-error
 * messages.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using System.Xml;
using LanviRa.Utils.WizardSettings;
using System.IO;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Definition;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Preview
{
    public abstract class PatternPreviewProvider : BasePreviewProvider
    {
        public PatternPreviewProvider(KBModel model) :  base(model)
        {
        }

        protected override KBObject GetObjectForElement()
        {
            WebPanel webPanel;
            webPanel = new WebPanel(GetPatternInstance().Model);

            GeneratedObject generatedObj = new GeneratedObject(GetPatternInstanceElement());
            // Variables are added to the panel before the form content is generated from that same
            // panel.
            generatedObj.AddVariablesToObject(webPanel);
            string webform = generatedObj.GetWebFormPartContent(webPanel);

            webPanel.WebForm.EditableContent = GetWebFormSource(webform);
            return webPanel;
        }

        protected string GetWebFormSource(string webForm)
        {
            XmlDocument doc = new XmlDocument();
            // The input must be well-formed XML with a /Part/Source node; LoadXml throws on bad
            // XML, and a missing node gives null, so reading InnerText fails.
            doc.LoadXml(webForm);

            return doc.SelectSingleNode("/Part/Source").InnerText;
        }

        public virtual string GetTemplatesPath()
        {
            return Path.Combine(GetPatternInstance().Definition.DefinitionBasePath, "Templates");
        }

        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            // The instance name identifies which preview could not be loaded.
            return GetPatternInstance().Name;
        }
    }
}
