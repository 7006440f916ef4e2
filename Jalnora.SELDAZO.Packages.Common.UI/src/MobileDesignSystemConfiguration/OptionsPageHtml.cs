// The template of the mobile wizard's OptionsPage, built as the other page templates are: the main program's name and
// description, whether an existing one is overwritten, and whether the security objects are imported, each handed to
// the page's script method.
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class OptionsPageHtml : DscHtmlWizard.DscPageHtmlBase
	{
		private readonly OptionsPage Page;

		public OptionsPageHtml(OptionsPage page)
		{
			Page = page;
		}

		public string Html
		{
			get
			{
				GenerationEnvironment = null;
				return TransformText();
			}
		}

		public virtual string TransformText()
		{
			MobileDSCOptions options = Page.MobileDSCContainer.Result;
			WriteStart(Page, string.Empty);
			WriteText(Page, "mainProgramName", "Main program", options.MainObjectName, "mainProgramNameChanged");
			WriteText(Page, "mainProgramDescription", "Description", options.MainObjectDescription, "mainProgramDescriptionChanged");
			WriteCheck(Page, "mainProgramOverwrite", " Overwrite the main program", options.OverwriteMainProgram, "mainProgramOverwriteChecked");
			WriteCheck(Page, "importGAMObjects", " Import the security objects", options.ImportGAMObjects, "importGAMObjectsChecked");
			Write("</div>\r\n</body>\r\n</html>\r\n");
			return GenerationEnvironment.ToString();
		}
	}
}
