using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Preview;
using Artech.Genexus.Common.Preview;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using System.IO;
using System.Xml;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects.Preview;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.Preview
{
	/// <summary>
	/// This abstract class is used to create a preview of a pattern instance.
	/// It creates a webpanel and populates the preview tab.
	/// </summary>
	public abstract class PatternPreviewProvider : BasePreviewProvider
	{
		#region Constructor

		public PatternPreviewProvider(KBModel model)
			: base(model)
		{
		}

		#endregion

		#region Abstract methods

		/// <summary>
		/// Builds a fake WebPanel holding the generated form.
		/// </summary>
		/// <returns></returns>
		protected override KBObject GetObjectForElement()
		{
			// The web panel is never saved; it only carries the generated form for the preview
			// tab.
			WebPanel result = null;

			//To get a faked WebPanel we need a model so we'll take them from the TableElement
			//as it is the parent of the SingleEntity or the StagedEntities
			result = new WebPanel(this.GetPatternInstance().Model);

			// Variables are added before the web form content is generated, since that content is
			// produced for this same object.
			GeneratedObject generator = new GeneratedObject(this.GetPatternInstanceElement());
			generator.AddVariablesToObject(result);
			
			//Fill fake object
			string webForm = (string)generator.GetWebFormPartContent(result);
			// Only the text of /Part/Source is kept, because the editable content takes bare form
			// source and not the part XML.
			result.WebForm.EditableContent = GetWebFormSource(webForm);

			return result;
		}

		/// <summary>
		/// Next function extracts the source code from the generated webform.
		/// </summary>
		/// <param name="webForm"></param>
		/// <returns></returns>
		protected string GetWebFormSource(string webForm)
		{
			XmlDocument doc = new XmlDocument();
			// LoadXml throws on malformed input, and a missing /Part/Source node ends in a null
			// reference.
			doc.LoadXml(webForm);
			return (string) doc.SelectSingleNode("/Part/Source").InnerText;
		}

		/// <summary>
		/// Gets the full path of "Templates" directory.
		/// </summary>
		/// <returns></returns>
		public virtual string GetTemplatesPath()
		{
			PatternDefinition definition = this.GetPatternInstance().Definition;
			string patternPhysicalPath = definition.DefinitionBasePath;
			// For example, a definition base path of C:\Pattern gives C:\Pattern\Templates.
			return Path.Combine(patternPhysicalPath, "Templates");
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			// The instance name is what identifies the preview that failed to load.
			string result = this.GetPatternInstance().Name;
			return result;
		}

		#endregion
	}
}
