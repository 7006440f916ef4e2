/*
 * Builds a preview object for a pattern instance element. A new web panel in the instance's model
 * is given the element's generated variables. Its web form is then set from the source text taken
 * from the generated part XML. The class also supplies a templates path under the definition base
 * path and uses the instance name as the reference in preview load errors.
 */
using System.IO;
using System.Resources;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Artech.Common;
using Artech.Common.IO;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.Common.Preview
{
	public abstract partial class PatternPreviewProvider : BasePreviewProvider
	{
		public PatternPreviewProvider(KBModel model)
			: base(model)
		{
		}

		protected override KBObject GetObjectForElement()
		{
			WebPanel genExObject = new WebPanel(GetPatternInstance().Model);
			GeneratedObject generatedObject = new GeneratedObject(GetPatternInstanceElement());
			// Variables are added to the panel first, and the same panel is then passed in to
			// produce the web form content.
			generatedObject.AddVariablesToObject(genExObject);
			string propertiesSectionSource = generatedObject.GetWebFormPartContent(genExObject);
			genExObject.WebForm.EditableContent = GetWebFormSource(propertiesSectionSource);
			return genExObject;
		}

		/// <summary>
		/// The input must be XML with a /Part/Source node; the method returns that node's inner
		/// text, not its markup.
		/// </summary>
		protected string GetWebFormSource(string webForm)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(webForm);
			return document.SelectSingleNode("/Part/Source").InnerText;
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
