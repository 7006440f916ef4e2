/*
 * Builds a web panel for previewing one pattern instance element. The panel is created in the
 * instance's model and given the element's variables. Its form is then set from the Source node of
 * the generated form part XML. Template lookup and load error messages are both keyed to the same
 * pattern instance.
 */
using System.IO;

using Artech.Common.Framework;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;

using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Definition;
using Artech.Udm.Framework;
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
            WebPanel webPanel = new WebPanel(this.GetPatternInstance().Model);

            GeneratedObject generatedObject = new GeneratedObject(this.GetPatternInstanceElement());
            //Adding variables to the object.
            generatedObject.AddVariablesToObject(webPanel);

            string webForm = generatedObject.GetWebFormPartContent(webPanel);
            // The panel receives only the inner text of the Source element, not the whole part
            // XML.
            webPanel.WebForm.EditableContent = GetWebFormSource(webForm);
			
			return webPanel;
		}

        protected string GetWebFormSource(string webForm)
        {
            XmlDocument xml = new XmlDocument();
            // Malformed XML throws here. If there is no /Part/Source node, the following InnerText
            // access throws a NullReferenceException.
            xml.LoadXml(webForm);

            //Getting the webform source.
            return xml.SelectSingleNode("/Part/Source").InnerText;
        }

        public virtual string GetTemplatesPath()
        {
            // For a definition base path Base, this returns Base\Templates.
            return Path.Combine(this.GetPatternInstance().Definition.DefinitionBasePath, "Templates");
        }


        /// <summary>
        /// Error messages name the pattern instance rather than the element.
        /// </summary>
        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            return this.GetPatternInstance().Name;
        }
    }
}
