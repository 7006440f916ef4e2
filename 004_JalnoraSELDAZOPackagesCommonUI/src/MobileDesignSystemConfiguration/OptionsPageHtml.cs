// Written for a gap: the template of the mobile wizard's OptionsPage, which no file held (no template text survived).
// Built as the other page templates are: the main program's name and description, whether an existing one is
// overwritten, and whether the security objects are imported, each handed to the page's script method.
using System.Net;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class OptionsPageHtml : global::LanviRa.Utils.Wizard.HtmlTransormation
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
			string ns = Page.JavascriptMethodsClass.JsNamespace;
			MobileDSCOptions options = Page.MobileDSCContainer.Result;
			Write("<!DOCTYPE html>\r\n<html" + Page.HtmlHeadClass + ">\r\n<head>" + Page.PageHeadHtml + "</head>\r\n<body>\r\n<div class=\"column1\">\r\n");
			Write("\t<h1>" + WebUtility.HtmlEncode(Page.Description) + "</h1>\r\n");
			Write("\t<label>Main program <input type=\"text\" id=\"mainProgramName\" value=\"" + WebUtility.HtmlEncode(options.MainObjectName ?? "")
				+ "\" onchange=\"" + ns + ".mainProgramNameChanged(this.value);\"></label><br>\r\n");
			Write("\t<label>Description <input type=\"text\" id=\"mainProgramDescription\" value=\"" + WebUtility.HtmlEncode(options.MainObjectDescription ?? "")
				+ "\" onchange=\"" + ns + ".mainProgramDescriptionChanged(this.value);\"></label><br>\r\n");
			Write("\t<label><input type=\"checkbox\" id=\"mainProgramOverwrite\"" + (options.OverwriteMainProgram ? " checked" : "")
				+ " onchange=\"" + ns + ".mainProgramOverwriteChecked(this.checked);\"> Overwrite the main program</label><br>\r\n");
			Write("\t<label><input type=\"checkbox\" id=\"importGAMObjects\"" + (options.ImportGAMObjects ? " checked" : "")
				+ " onchange=\"" + ns + ".importGAMObjectsChecked(this.checked);\"> Import the security objects</label>\r\n");
			Write("</div>\r\n</body>\r\n</html>\r\n");
			return GenerationEnvironment.ToString();
		}
	}
}
