// The template of the mobile wizard's ColorsPage, built as the other page templates are: the color schemes of the
// chosen theme (ColorSchemeClicked), each theme color with its value (ColorItemChanged), the handler of the page's
// colorSchemeChanged event and the preview frame.
using System.Linq;
using System.Net;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPageHtml : DscHtmlWizard.DscPageHtmlBase
	{
		private readonly ColorsPage Page;

		public ColorsPageHtml(ColorsPage page)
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
			WriteStart(Page, "\tfunction colorSchemeChanged(json) {\r\n\t\tvar scheme = JSON.parse(json);\r\n\t\tdocument.getElementById('scheme_' + scheme.id).checked = true;\r\n"
				+ "\t\tfor (var color of scheme.colors) {\r\n\t\t\tvar input = document.getElementById(color.id);\r\n\t\t\tinput.value = color.value;\r\n\t\t\tinput.disabled = !color.enabled;\r\n\t\t}\r\n\t}");
			foreach (LanviRa.Utils.ColorScheme scheme in MobileDSCController.GetColorSchemes(Page.ThemeName))
			{
				Write("\t<label><input type=\"radio\" name=\"scheme\" id=\"scheme_" + WebUtility.HtmlEncode(scheme.Name) + "\"" + (scheme.Name == Page.Result.ColorSchemeName ? " checked" : "")
					+ " onclick=\"" + Call(Page, "colorSchemeClicked", WebUtility.HtmlEncode(JavascriptHelpers.DelimitString(scheme.Name))) + "\">"
					+ WebUtility.HtmlEncode(scheme.Name) + "</label><br>\r\n");
			}
			foreach (var color in MobileDSCController.GetThemeColors(Page.ThemeName))
			{
				string value = Page.Result.SelectedColors?.FirstOrDefault(c => c.Name == color.Name)?.Value ?? "";
				Write("\t<label>" + WebUtility.HtmlEncode(color.Name) + " <input type=\"color\" id=\"" + WebUtility.HtmlEncode(color.Name) + "\" value=\"" + WebUtility.HtmlEncode(value)
					+ "\" onchange=\"" + Call(Page, "colorItemChanged", WebUtility.HtmlEncode(JavascriptHelpers.DelimitString(color.Name)) + ", this.value") + "\"></label><br>\r\n");
			}
			WriteEnd();
			return GenerationEnvironment.ToString();
		}
	}
}
