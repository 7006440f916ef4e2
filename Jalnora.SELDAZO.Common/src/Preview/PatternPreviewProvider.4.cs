/*
 * Builds a web panel to preview a pattern instance element. Variables from the generated object
 * are added to a new panel in the instance's model. The generated web form part XML is cut down to
 * its Source text, which becomes the panel's editable form. Templates are looked up under the
 * definition's base path, and load errors are reported by instance name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using System.IO;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Preview
{
	public abstract class PatternPreviewProvider : BasePreviewProvider
	{
		public PatternPreviewProvider(KBModel model)
			: base(model)
		{
		}

		protected override KBObject GetObjectForElement()
		{
			WebPanel webPanel = new WebPanel(base.GetPatternInstance().Model);
			GeneratedObject generatedObject = new GeneratedObject(GetPatternInstanceElement());
			generatedObject.AddVariablesToObject(webPanel);
			string webForm = generatedObject.GetWebFormPartContent(webPanel);
			webPanel.WebForm.EditableContent = GetWebFormSource(webForm);
			return webPanel;
		}

		protected string GetWebFormSource(string webForm)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webForm);
			// The XML must have a root Part element with a Source child; otherwise
			// SelectSingleNode returns null and reading InnerText throws.
			return xmlDocument.SelectSingleNode("/Part/Source").InnerText;
		}

		public virtual string GetTemplatesPath()
		{
			return Path.Combine(base.GetPatternInstance().Definition.DefinitionBasePath, "Templates");
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return base.GetPatternInstance().Name;
		}
	}
}
