using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Actions;
using System.Xml;
using Artech.Genexus.Common;
using System.IO;
using Artech.Genexus.Common.Parts;
namespace Jalnora.SELDAZO.Common.Preview
{
	/// <summary>
	/// Builds previews by rendering the pattern element's generated web form into an unsaved web
	/// panel.
	/// </summary>
	public abstract class PatternPreviewProvider : BasePreviewProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PatternPreviewProvider"/> class.
		/// </summary>
		/// <param name="model"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PatternPreviewProvider(KBModel model) : base(model)
		{
		}

		/// <summary>
		/// Gets the object for element.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override KBObject GetObjectForElement()
		{
			// Variables must be added before the form content is produced, since the form may
			// refer to them.
			WebPanel webPanel = new WebPanel(this.GetPatternInstance().Model);
			GeneratedObject generatedObject = new GeneratedObject(this.GetPatternInstanceElement());
			generatedObject.AddVariablesToObject(webPanel);
			string webPanelSource = generatedObject.GetWebFormPartContent(webPanel);
			webPanel.WebForm.EditableContent = this.GetWebFormSource(webPanelSource);
			return webPanel;
		}
		/// <summary>
		/// Gets the web form HTML source from the part configured on the web panel.
		/// </summary>
		/// <param name="webForm"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string GetWebFormSource(string webForm)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// Throws if the generated part content is not well-formed XML.
			xmlDocument.LoadXml(webForm);
			// Throws a NullReferenceException if the XML has no /Part/Source node.
			string innerText = xmlDocument.SelectSingleNode("/Part/Source").InnerText;
			return innerText;
		}
		/// <summary>
		/// Gets the templates path.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string GetTemplatesPath()
		{
			// Templates are expected in a "Templates" folder under the pattern definition's base
			// path.
			return Path.Combine(this.GetPatternInstance().Definition.DefinitionBasePath, "Templates");
		}
		/// <summary>
		/// Gets the could not load preview error message reference.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			// The instance name identifies which preview failed to load in the error message.
			return this.GetPatternInstance().Name;
		}
	}
}
