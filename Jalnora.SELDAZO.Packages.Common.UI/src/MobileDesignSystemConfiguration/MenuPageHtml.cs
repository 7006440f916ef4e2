// The template of the mobile wizard's MenuPage, built as the other page templates are: the menu variants of the chosen
// theme (SelectMenu), the application icon's choice from a file or from the knowledge base (SelectImageFromFile,
// SelectImageFromKB) and the preview frame.
using System.Net;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class MenuPageHtml : DscHtmlWizard.DscPageHtmlBase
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
			MobileDSCOptions options = Page.MobileDSCContainer.Result;
			WriteStart(Page, string.Empty);
			foreach (MenuVariant menu in MobileDSCController.GetMenuVariantsForTheme(options.ThemeName))
			{
				Write("\t<label><input type=\"radio\" name=\"menu\" value=\"" + WebUtility.HtmlEncode(menu.ObjectName) + "\"" + (menu.ObjectName == options.MenuObjectName ? " checked" : "")
					+ " onclick=\"" + Call(Page, "selectMenu", WebUtility.HtmlEncode(JavascriptHelpers.DelimitString(menu.ObjectName))) + "\">"
					+ WebUtility.HtmlEncode(menu.Description) + "</label><br>\r\n");
			}
			Write("\t<p>Application icon</p>\r\n\t<button onclick=\"" + Call(Page, "selectImageFromFile", "") + "\">From file...</button>\r\n"
				+ "\t<button onclick=\"" + Call(Page, "selectImageFromKB", "") + "\">From knowledge base...</button>\r\n");
			WriteEnd();
			return GenerationEnvironment.ToString();
		}
	}
}
