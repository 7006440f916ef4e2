// Written for a gap: the template of the mobile wizard's ThemesPage, which no file held (no template text survived).
// Built as the other page templates are: the presets MobileDSCController offers, each selected through the page's
// script method SelectPreset, the chosen preset's description (presetDescription) and the preview frame.
using System.Linq;
using System.Net;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ThemesPageHtml : global::LanviRa.Utils.Wizard.HtmlTransormation
	{
		private readonly ThemesPage Page;

		public ThemesPageHtml(ThemesPage page)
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
			string selected = Page.MobileDSCContainer.Result.PresetName;
			Write("<!DOCTYPE html>\r\n<html" + Page.HtmlHeadClass + ">\r\n<head>" + Page.PageHeadHtml + "</head>\r\n<body>\r\n<div class=\"column1\">\r\n");
			Write("\t<h1>" + WebUtility.HtmlEncode(Page.Description) + "</h1>\r\n");
			foreach (Preset preset in MobileDSCController.GetAllPresetOptions())
			{
				Write("\t<label><input type=\"radio\" name=\"preset\" value=\"" + WebUtility.HtmlEncode(preset.Name) + "\"" + (preset.Name == selected ? " checked" : "")
					+ " onclick=\"" + ns + ".selectPreset(" + WebUtility.HtmlEncode(JavascriptHelpers.DelimitString(preset.Name)) + ");\">"
					+ WebUtility.HtmlEncode(preset.Name) + "</label><br>\r\n");
			}
			Write("\t<p id=\"presetDescription\"></p>\r\n</div>\r\n<iframe name=\"" + Page.PreviewFrameName + "\" id=\"" + Page.PreviewFrameName + "\"></iframe>\r\n</body>\r\n</html>\r\n");
			return GenerationEnvironment.ToString();
		}
	}
}
