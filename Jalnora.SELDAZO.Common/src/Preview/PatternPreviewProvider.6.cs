/*
 * Builds the object shown in a pattern preview. A new web panel in the pattern instance's model
 * receives the variables and web form generated from the instance element. The generated web form
 * part arrives as XML, and GetWebFormSource takes the text of its /Part/Source node as the panel's
 * editable form content. It also derives the templates folder from the definition's base path and
 * names the instance in load-failure messages.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Definition;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;
using System.Xml;
using System.IO;
using Artech.Genexus.Common.Parts;


namespace Jalnora.SELDAZO.Common.Preview
{
    public abstract class PatternPreviewProvider : BasePreviewProvider
    {
        public PatternPreviewProvider(KBModel model) : base(model)
        { }

        protected override KBObject GetObjectForElement()
        {
            WebPanel webPanel = new WebPanel(GetPatternInstance().Model);

            GeneratedObject generatedObject = new GeneratedObject(this.GetPatternInstanceElement());
            generatedObject.AddVariablesToObject(webPanel);
            string webForm = generatedObject.GetWebFormPartContent(webPanel);
            webPanel.WebForm.EditableContent = GetWebFormSource(webForm);

            return webPanel;
        }

        protected string GetWebFormSource(string webForm)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(webForm);
            // LoadXml throws XmlException on malformed XML, and when no /Part/Source node exists
            // SelectSingleNode returns null, so reading InnerText throws NullReferenceException.
            return xmlDoc.SelectSingleNode("/Part/Source").InnerText;
        }
		public virtual string GetTemplatesPath()
		{
			// Example: a definition base path of C:\Patterns\Work gives
			// C:\Patterns\Work\Templates.
			return Path.Combine(this.GetPatternInstance().Definition.DefinitionBasePath, "Templates");
		}
        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            return this.GetPatternInstance().Name;
        }
    }
}
