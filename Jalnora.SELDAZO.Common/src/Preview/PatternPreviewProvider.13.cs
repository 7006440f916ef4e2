/*
 * Builds the preview object for a pattern instance element. It creates a web panel in the
 * instance's model and adds the generated object's variables to it. It then sets the panel's form
 * to the Source text taken from the generated web form part XML. The templates folder comes from
 * the pattern definition, and load-failure messages cite the instance name.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;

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
			GeneratedObject generatedObject = new GeneratedObject(base.GetPatternInstanceElement());
			generatedObject.AddVariablesToObject(webPanel);
			string webFormPartContent = generatedObject.GetWebFormPartContent(webPanel);
			webPanel.WebForm.EditableContent = GetWebFormSource(webFormPartContent);
			return webPanel;
		}

		protected string GetWebFormSource(string webForm)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webForm);
			// The part XML must have a root Part element with a Source child. The text of Source
			// is returned, with markup and entities decoded.
			return xmlDocument.SelectSingleNode("/Part/Source").InnerText;
		}

		public virtual string GetTemplatesPath()
		{
			return System.IO.Path.Combine(base.GetPatternInstance().Definition.DefinitionBasePath, "Templates");
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return base.GetPatternInstance().Name;
		}
	}
}
