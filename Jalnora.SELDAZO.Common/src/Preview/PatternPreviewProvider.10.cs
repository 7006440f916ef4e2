/*
 * Builds the object that a pattern preview renders. A new web panel in the instance's model
 * receives the generated object's variables and the form source taken from the generated part XML.
 * The file also supplies the templates folder and the instance name used in load-failure messages.
 */
using Artech.Common.IO;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Definition;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Services;
using Artech.Packages.Patterns.Objects;
using System.CodeDom.Compiler;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using System.IO;
using LanviRa.Utils;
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
			WebPanel webPanel = new WebPanel(GetPatternInstance().Model);
			GeneratedObject generated = new GeneratedObject(GetPatternInstanceElement());
			// Variables are placed on the panel before its web form content is generated from that
			// same panel.
			generated.AddVariablesToObject(webPanel);
			string webForm = generated.GetWebFormPartContent(webPanel);
			webPanel.WebForm.EditableContent = GetWebFormSource(webForm);

			return webPanel;
		}

		protected string GetWebFormSource(string webForm)
		{
			XmlDocument webformDocument = new XmlDocument();
			webformDocument.LoadXml(webForm);
			// Only the text of Source under the root Part element is kept. Malformed XML makes
			// LoadXml throw, and a missing node makes InnerText throw a NullReferenceException.
			return webformDocument.SelectSingleNode("/Part/Source").InnerText;
		}

		public virtual string GetTemplatesPath()
		{
			// For a definition base path D this yields D joined with Templates by the platform
			// separator.
			return Path.Combine(GetPatternInstance().Definition.DefinitionBasePath, "Templates");
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return GetPatternInstance().Name;
		}
	}
}
