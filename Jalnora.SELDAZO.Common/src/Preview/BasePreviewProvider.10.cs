/*
 * Provides preview support. BasePreviewProvider appends an overflow-menu setting to the inherited
 * preview variables script. PatternPreviewProvider builds an in-memory WebPanel for a pattern
 * instance element. It adds the generated variables to the panel, generates the web form part XML,
 * and stores that XML's Source text as the panel's editable form.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;

using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Definition;
using LanviRa.Utils.Language;
using Artech.Genexus.Common.Entities;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.Preview
{
    public class BasePreviewProvider : LanviRaPreviewProvider
    {
        /// <summary>
        /// Decorate PreviewVariables
        /// </summary>
        public override String PreviewVariables()
        {
            StringBuilder sb = new StringBuilder(base.PreviewVariables());
            // With a setting value X, this appends the line K2BT_OverflowMenuPosition = "X"; after
            // the inherited output.
            sb.AppendLine(string.Format("K2BT_OverflowMenuPosition = \"{0}\";", K2BGeneralSettings.Instance.OverflowMenuPosition));
            return sb.ToString();
        }
    }

    public abstract class PatternPreviewProvider : BasePreviewProvider
    {
        public PatternPreviewProvider(KBModel model) : base(model) { }

        protected override KBObject GetObjectForElement()
        {
            WebPanel webPanel;

            // The panel is created in the same model as the pattern instance.
            webPanel = new WebPanel(this.GetPatternInstance().Model);

            string webForm;
            GeneratedObject generated = new GeneratedObject(this.GetPatternInstanceElement());
            // Variables are added before the form content is generated from the same panel.
            generated.AddVariablesToObject(webPanel);
            webForm = generated.GetWebFormPartContent(webPanel);
            webPanel.WebForm.EditableContent = this.GetWebFormSource(webForm);

            return webPanel;
        }

        protected string GetWebFormSource(string webForm)
        {
            XmlDocument templateDoc = new XmlDocument();
            // Expects XML with a root Part element and a Source child; the text of that Source
            // node becomes the result.
            templateDoc.LoadXml(webForm);
            return templateDoc.SelectSingleNode("/Part/Source").InnerText;
        }

        public virtual string GetTemplatesPath()
        {
            // The cast requires the instance definition to be a PatternDefinition; the result is
            // its base path joined with "Templates".
            return Path.Combine(((PatternDefinition)this.GetPatternInstance().Definition).DefinitionBasePath, "Templates");
        }

        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            return this.GetPatternInstance().Name;
        }
    }
}
