// The template of the mobile wizard's ThemesPage, built as the other page templates are: the presets
// MobileDSCController offers, each selected through the page's script method SelectPreset, the chosen preset's
// description (presetDescription) and the preview frame.
using System.Linq;
using System.Net;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ThemesPageHtml : DscHtmlWizard.DscPageHtmlBase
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
			string selected = Page.MobileDSCContainer.Result.PresetName;
			WriteStart(Page, string.Empty);
			foreach (Preset preset in MobileDSCController.GetAllPresetOptions())
			{
				Write("\t<label><input type=\"radio\" name=\"preset\" value=\"" + WebUtility.HtmlEncode(preset.Name) + "\"" + (preset.Name == selected ? " checked" : "")
					+ " onclick=\"" + Call(Page, "selectPreset", WebUtility.HtmlEncode(JavascriptHelpers.DelimitString(preset.Name))) + "\">"
					+ WebUtility.HtmlEncode(preset.Name) + "</label><br>\r\n");
			}
			Write("\t<p id=\"presetDescription\"></p>\r\n");
			WriteEnd();
			return GenerationEnvironment.ToString();
		}
	}
}
