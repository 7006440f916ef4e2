/*
 * Previews a pattern instance element by building an unsaved web panel. The panel's variables come
 * from the generated object, and its form content comes from the Source text of the generated web
 * form part XML. The class also points to a Templates folder under the pattern definition and
 * names the pattern instance in load error messages.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Definition;
using Artech.Packages.Patterns.Objects;
using System.IO;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Preview
{
public abstract class PatternPreviewProvider : BasePreviewProvider
{
	public PatternPreviewProvider(KBModel model) : base(model)
	{
	}

	protected override KBObject GetObjectForElement()
	{
		WebPanel wpObject = new WebPanel(this.GetPatternInstance().Model);

		GeneratedObject generatedObject = new GeneratedObject(this.GetPatternInstanceElement());
		generatedObject.AddVariablesToObject(wpObject);
		string webFormSource = generatedObject.GetWebFormPartContent(wpObject);
		wpObject.WebForm.EditableContent = this.GetWebFormSource(webFormSource);

		return wpObject;
	}

	protected string GetWebFormSource(string webForm)
	{
		XmlDocument xmldoc = new XmlDocument();
		// With no resolver, the parser does not fetch external DTDs or entities.
		xmldoc.XmlResolver = null;
		xmldoc.LoadXml(webForm);
		// If the XML has no `/Part/Source` node, `SelectSingleNode` returns null and this line
		// throws.
		return xmldoc.SelectSingleNode("/Part/Source").InnerText;
	}

	public virtual string GetTemplatesPath()
	{
		return Path.Combine(this.GetPatternInstance().Definition.DefinitionBasePath, "Templates");
	}

	public override string GetCouldNotLoadPreviewErrorMessageReference()
	{
		return this.GetPatternInstance().Name;
	}
}
}
