// Written for a gap: the template of the mobile wizard's MenuPage, which no file held (no template text survived).
// Built as the other page templates are: the menu variants of the chosen theme (SelectMenu), the application icon's
// choice from a file or from the knowledge base (SelectImageFromFile, SelectImageFromKB) and the preview frame.
using System.Net;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class MenuPageHtml : global::LanviRa.Utils.Wizard.HtmlTransormation
	{
		private readonly MenuPage Page;

		public MenuPageHtml(MenuPage page)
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
			foreach (MenuVariant menu in MobileDSCController.GetMenuVariantsForTheme(options.ThemeName))
			{
				Write("\t<label><input type=\"radio\" name=\"menu\" value=\"" + WebUtility.HtmlEncode(menu.ObjectName) + "\"" + (menu.ObjectName == options.MenuObjectName ? " checked" : "")
					+ " onclick=\"" + ns + ".selectMenu(" + WebUtility.HtmlEncode(JavascriptHelpers.DelimitString(menu.ObjectName)) + ");\">"
					+ WebUtility.HtmlEncode(menu.Description) + "</label><br>\r\n");
			}
			Write("\t<p>Application icon</p>\r\n\t<button onclick=\"" + ns + ".selectImageFromFile();\">From file...</button>\r\n"
				+ "\t<button onclick=\"" + ns + ".selectImageFromKB();\">From knowledge base...</button>\r\n");
			Write("</div>\r\n<iframe name=\"" + Page.PreviewFrameName + "\" id=\"" + Page.PreviewFrameName + "\"></iframe>\r\n</body>\r\n</html>\r\n");
			return GenerationEnvironment.ToString();
		}
	}
}
