/*
 * Builds preview sources for pattern instances. The base provider appends an overflow menu
 * position assignment to the inherited preview variable script. The abstract pattern provider
 * creates a web panel from the current pattern instance element, copies the element's variables
 * into it and generates its web form part. GetWebFormSource then pulls the text of /Part/Source
 * out of that XML and sets it as the panel's editable form. The templates path and the error
 * reference are both taken from the current pattern instance.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages.PatternContributor;
using Jalnora.Architecture.Common.Packages.Preview;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Definition;
using Jalnora.Packages.Patterns.Objects.Definition;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.BL.Framework.Services;

using LanviRa.Utils.Preview;

using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Properties;

namespace Jalnora.SELDAZO.Common.Preview
{
    public class BasePreviewProvider : LanviRaPreviewProvider
    {
        public BasePreviewProvider()
        {
        }

        public BasePreviewProvider(KBModel model) : base(model)
        {
        }

        public override string PreviewVariables()
        {
            // Seeding the builder with the base script keeps the inherited variables first, so the
            // new assignment is appended after them.
            StringBuilder sb = new StringBuilder (base.PreviewVariables());

            // The setting is written as a quoted string assignment; for example, a value of Left
            // yields K2BT_OverflowMenuPosition = "Left"; followed by a line break.
            sb.AppendLine(String.Format("K2BT_OverflowMenuPosition = \"{0}\";", SELDAZOGeneralSettings.Instance.OverflowMenuPosition));
            
            return sb.ToString();
        }
    }

    public abstract class PatternPreviewProvider : BasePreviewProvider
    {
        public PatternPreviewProvider(KBModel model) : base(model)
        {
        }

        protected override KBObject GetObjectForElement()
        {
            WebPanel webPanel = new WebPanel(GetPatternInstance().Model);
            string source = null;

            //Using the instance, generate a source with its variables
            GeneratedObject go = new GeneratedObject(GetPatternInstanceElement());
            // Variables are added before the form part is generated, so the generated content is
            // produced from a panel that already holds them.
            go.AddVariablesToObject(webPanel);
            source = go.GetWebFormPartContent(webPanel);

            // The generated part is XML, and only the inner text of its Source element becomes the
            // panel's form content.
            webPanel.WebForm.EditableContent = GetWebFormSource(source);

            return webPanel;
        }

        protected string GetWebFormSource(string webForm)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, external DTDs and entities referenced by the XML are not
            // fetched while it loads.
            doc.XmlResolver = null;
            doc.LoadXml(webForm);
            // If the XML has no Part root with a Source child, SelectSingleNode returns null and
            // reading InnerText throws.
            return doc.SelectSingleNode("/Part/Source").InnerText;
        }

        public virtual string GetTemplatesPath()
        {
            // The templates folder sits directly under the definition's base path, for example a
            // base path of D:\Defs\List gives D:\Defs\List\Templates.
            return Path.Combine(this.GetPatternInstance().Definition.DefinitionBasePath, "Templates");
        }

        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            return GetPatternInstance().Name;
        }

    }
}
