// Written for a gap: the template of the mobile wizard's ColorsPage, which no file held (no template text survived).
// Built as the other page templates are: the color schemes of the chosen theme (ColorSchemeClicked), each theme color
// with its value (ColorItemChanged), the handler of the page's colorSchemeChanged event and the preview frame.
using System.Linq;
using System.Net;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPageHtml : global::LanviRa.Utils.Wizard.HtmlTransormation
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
			string ns = Page.JavascriptMethodsClass.JsNamespace;
			Write("<!DOCTYPE html>\r\n<html" + Page.HtmlHeadClass + ">\r\n<head>" + Page.PageHeadHtml + "\r\n<script type=\"text/javascript\">\r\n"
				+ "\tfunction colorSchemeChanged(json) {\r\n\t\tvar scheme = JSON.parse(json);\r\n\t\tdocument.getElementById('scheme_' + scheme.id).checked = true;\r\n"
				+ "\t\tfor (var color of scheme.colors) {\r\n\t\t\tvar input = document.getElementById(color.id);\r\n\t\t\tinput.value = color.value;\r\n\t\t\tinput.disabled = !color.enabled;\r\n\t\t}\r\n\t}\r\n</script>\r\n</head>\r\n<body>\r\n<div class=\"column1\">\r\n");
			Write("\t<h1>" + WebUtility.HtmlEncode(Page.Description) + "</h1>\r\n");
			foreach (LanviRa.Utils.ColorScheme scheme in MobileDSCController.GetColorSchemes(Page.ThemeName))
			{
				Write("\t<label><input type=\"radio\" name=\"scheme\" id=\"scheme_" + WebUtility.HtmlEncode(scheme.Name) + "\"" + (scheme.Name == Page.Result.ColorSchemeName ? " checked" : "")
					+ " onclick=\"" + ns + ".colorSchemeClicked(" + WebUtility.HtmlEncode(JavascriptHelpers.DelimitString(scheme.Name)) + ");\">"
					+ WebUtility.HtmlEncode(scheme.Name) + "</label><br>\r\n");
			}
			foreach (var color in MobileDSCController.GetThemeColors(Page.ThemeName))
			{
				string value = Page.Result.SelectedColors?.FirstOrDefault(c => c.Name == color.Name)?.Value ?? "";
				Write("\t<label>" + WebUtility.HtmlEncode(color.Name) + " <input type=\"color\" id=\"" + WebUtility.HtmlEncode(color.Name) + "\" value=\"" + WebUtility.HtmlEncode(value)
					+ "\" onchange=\"" + ns + ".colorItemChanged(" + WebUtility.HtmlEncode(JavascriptHelpers.DelimitString(color.Name)) + ", this.value);\"></label><br>\r\n");
			}
			Write("</div>\r\n<iframe name=\"" + Page.PreviewFrameName + "\" id=\"" + Page.PreviewFrameName + "\"></iframe>\r\n</body>\r\n</html>\r\n");
			return GenerationEnvironment.ToString();
		}
	}
}
