/*
 * Builds preview objects for pattern instances. It creates a web panel in the instance's model and
 * fills its variables and web form from the generated object for the selected element. The
 * instance also supplies the templates folder and the error-message reference.
 */
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Patterns;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Common.Preview
{
	public abstract partial class PatternPreviewProvider : BasePreviewProvider
	{
		public PatternPreviewProvider(KBModel model) : base(model)
		{
		}

		protected override KBObject GetObjectForElement()
		{
			WebPanel webPanel = new WebPanel(GetPatternInstance().Model);
			GeneratedObject generatedObject = new GeneratedObject((PatternInstanceElement)GetPatternInstanceElement());
			// Variables are added to the panel before its web form content is requested.
			generatedObject.AddVariablesToObject(webPanel);
			string webFormContent = (string)generatedObject.GetWebFormPartContent(webPanel);
			webPanel.WebForm.EditableContent = GetWebFormSource(webFormContent);
			return webPanel;
		}

		/// <summary>
		/// Parses the part XML and returns the text of the Source element under the Part root.
		/// LoadXml throws on malformed XML, and a missing node makes the selection null.
		/// </summary>
		protected string GetWebFormSource(string webForm)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(webForm);
			return xmlDocument.SelectSingleNode("/Part/Source").InnerText;
		}

		public virtual string GetTemplatesPath()
		{
			// Templates live in a "Templates" folder under the pattern definition's base path.
			return Path.Combine(GetPatternInstance().Definition.DefinitionBasePath, "Templates");
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return GetPatternInstance().Name;
		}
	}
}
