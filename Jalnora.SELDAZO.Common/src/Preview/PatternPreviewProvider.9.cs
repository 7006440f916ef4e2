/*
 * Builds a preview object for a pattern instance. A fresh web panel in the instance's model
 * receives the element's variables and a web form whose source comes from the generated form part
 * XML. Templates are looked up under the definition's base path, and load errors name the
 * instance.
 */
using System.IO;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Framework.ExtensionMethods;
using LanviRa.Utils.PatternPreview;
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
			WebPanel wp = new WebPanel(GetPatternInstance().Model);
			GeneratedObject serverParms = new GeneratedObject(GetPatternInstanceElement());
			// Variables are added to the panel before its form part content is generated from it.
			serverParms.AddVariablesToObject(wp);
			string webFormSource = GetWebFormSource(serverParms.GetWebFormPartContent(wp));
			wp.WebForm.EditableContent = webFormSource;
			return wp;
		}

		protected string GetWebFormSource(string webForm)
		{
			XmlDocument webFormXML = new XmlDocument();
			webFormXML.LoadXml(webForm);
			// Only the text of the /Part/Source node is kept as the editable form source.
			return (string)webFormXML.SelectSingleNode("/Part/Source").InnerText;
		}

		public virtual string GetTemplatesPath()
		{
			return Path.Combine(GetPatternInstance().Definition.DefinitionBasePath, "Templates");

		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return GetPatternInstance().Name;
		}
	}
}
