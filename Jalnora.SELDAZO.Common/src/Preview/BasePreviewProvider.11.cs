/*
 * Provides preview support for pattern instances. The base provider adds the overflow menu
 * position to the preview variables. Pattern providers build a temporary web panel from the
 * pattern instance element and fill its form from the generated web form's source.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Preview
{
    public partial class BasePreviewProvider : LanviRa.Utils.Preview.LanviRaPreviewProvider
    {
        public override string PreviewVariables()
        {
            StringBuilder sb = new StringBuilder(base.PreviewVariables());
            // Appends one assignment line; a position value "X" gives K2BT_OverflowMenuPosition =
            // "X";.
            sb.AppendLine(String.Format("K2BT_OverflowMenuPosition = \"{0}\";", (K2BGeneralSettings.Instance.OverflowMenuPosition)));
            return sb.ToString();
        }
    }

    public abstract class PatternPreviewProvider : BasePreviewProvider
    {
        public PatternPreviewProvider(KBModel model) : base(model) { }

        protected override KBObject GetObjectForElement()
        {
            WebPanel webpanel = new WebPanel(GetPatternInstance().Model);
            GeneratedObject generatedObject = new GeneratedObject(GetPatternInstanceElement());
            // Variables are added to the panel before its web form content is generated for that
            // same panel.
            generatedObject.AddVariablesToObject(webpanel);
            string webFormContent = generatedObject.GetWebFormPartContent(webpanel);
            webpanel.WebForm.EditableContent = GetWebFormSource(webFormContent);
            return webpanel;
        }

        protected string GetWebFormSource(string webForm)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(webForm);
            // Expects XML with root Part and child Source. Malformed XML makes LoadXml throw, and
            // a missing node leaves null, so reading InnerText throws.
            return document.SelectSingleNode("/Part/Source").InnerText;
        }

        /// <summary>
        /// Templates are looked up in a "Templates" folder under the pattern definition's base
        /// path.
        /// </summary>
        public virtual string GetTemplatesPath() { return Path.Combine(GetPatternInstance().Definition.DefinitionBasePath, "Templates"); }

        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            return GetPatternInstance().Name;
        }
    }
}
