using System;
using System.IO;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using STask = System.Threading.Tasks.Task;
using System.Xml;

namespace Jalnora.SELDAZO.Common.Preview
{
    /// <summary>
    /// Pattern preview
    /// </summary>
    public abstract class PatternPreviewProvider : BasePreviewProvider
    {
        /**
         * <summary>
         * Gets the pattern instance element
         * </summary>
         * <returns>instance element</returns>
         */
        public abstract PatternInstanceElement GetPatternInstanceElement();

        /**
         * <summary>
         * Gets the pattern guid
         * </summary>
         * <returns>pattern guid</returns>
         */
        public abstract Guid GetPatternGuid();

        /**
         * <summary>
         * Gets the pattern instance
         * </summary>
         * <returns>pattern instance</returns>
         */
        public abstract PatternInstance GetPatternInstance();

        /**
         * <summary>
         * Gets the variables DKT
         * </summary>
         * <returns>variables DKT</returns>
         */
        public abstract String GetVariablesDKT();
        /**
         * <summary>
         * Gets the web form DKT
         * </summary>
         * <returns>Web form DKT</returns>
         */
        public abstract String GetWebFormDKT();
        

        /**
         * <summary>
         * Initializes a new instance of <see cref="PatternPreviewProvider"/> using the given model.
         * </summary>
         * <param name="model">The model</param>
         */
        public PatternPreviewProvider(KBModel model) : base(model)
        {
        }

        /**
         * <summary>
         * Creates a Web Panel object for previewing the pattern instance element.
         * </summary>
         * <returns>Web Panel object for previewing the pattern instance element.</returns>
         */
        protected override KBObject GetObjectForElement()
        {
            // The Web Panel is built in memory for rendering the preview and is created in the
            // pattern instance's own model.
            WebPanel webPanel = new WebPanel(GetPatternInstance().Model);
            GeneratedObject modelElement = new GeneratedObject(GetPatternInstanceElement());
            // Variables must be added before the web form content is generated, so the form can
            // refer to them.
            modelElement.AddVariablesToObject(webPanel);

            string webFormPart = modelElement.GetWebFormPartContent(webPanel);
            // The generated part is XML; only its Source text is placed into the panel's editable
            // web form.
            webPanel.WebForm.EditableContent = GetWebFormSource(webFormPart);

            return webPanel;
        }

        /**
         * <summary>
         * Extracts the web form source code from the web form xml of the generated pattern
         * instance
         * </summary>
         * <param name="webForm">web form xml content</param>
         * <returns>web form source code</returns>
         */
        protected string GetWebFormSource(string webForm)
        {
            XmlDocument webFormDocument = new XmlDocument();
            // LoadXml throws on malformed content, and SelectSingleNode returns null when there is
            // no /Part/Source node, so InnerText then throws; callers get an exception, never an
            // empty form.
            webFormDocument.LoadXml(webForm);
            return webFormDocument.SelectSingleNode("/Part/Source").InnerText;
        }

        /**
         * <summary>
         * Get templates directory for the pattern
         * </summary>
         * <returns>templates directory</returns>
         */
        public virtual String GetTemplatesPath()
        {
            // Templates are looked up in a "Templates" folder next to the pattern definition file,
            // for example a definition in "C:\P\Pattern.xpz" gives "C:\P\Templates".
            return Path.Combine(Path.GetDirectoryName(GetPatternInstance().Definition.DefinitionFile), "Templates");
        }

        /**
         * <summary>
         * Gets the error message to be used during the error handling in case the preview does not work.
         * </summary>
         * <returns>Could not load preview error message reference.</returns>
         */
        public override string GetCouldNotLoadPreviewErrorMessageReference()
        {
            // The instance name is what the error message names when the preview cannot be loaded.
            return GetPatternInstance().Name;
        }

    }
}
