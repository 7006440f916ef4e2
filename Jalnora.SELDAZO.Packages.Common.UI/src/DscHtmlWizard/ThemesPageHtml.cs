// The themes page's template (ThemesPage renders it as PageText): the themes offered, numbered from 1 as the page's
// script methods take them, the choice to show the deprecated ones, and the selected theme's sample images, which
// setDesignSystemPreviews shows.
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using System.Collections.Generic;
    using LanviRa.Utils.DesignSystemCfg;

    public class ThemesPageHtml : DscPageHtmlBase
    {
        public ThemesPage Page { get; }

        public ThemesPageHtml(ThemesPage themesPage)
        {
            Page = themesPage;
        }

        public string PageText
        {
            get
            {
                GenerationEnvironment = null;
                return TransformText();
            }
        }

        public List<DscTheme> Themes => Page.Themes;

        const string Script = @"function setDesignSystemPreviews(themeIndex, imageUrls) {
	var themes = document.getElementsByClassName('theme');
	for (var i = 0; i < themes.length; i++)
		themes[i].style.fontWeight = i == themeIndex ? 'bold' : 'normal';
	var previews = document.getElementById('previews');
	previews.innerHTML = '';
	for (var url of imageUrls) {
		var image = document.createElement('img');
		image.src = url;
		image.style.maxWidth = '100%';
		previews.appendChild(image);
	}
}";

        public virtual string TransformText()
        {
            WriteStart(Page, Script);
            for (int themeNo = 1; themeNo <= Themes.Count; themeNo++)
            {
                Write("<div class=\"theme\" style=\"cursor: pointer;\" onclick=\"" + Call(Page, "clickTheme", themeNo.ToString()) + "\">");
                WriteValue(Themes[themeNo - 1].Name);
                Write("<br/><small>");
                WriteValue(Themes[themeNo - 1].Description);
                Write("</small></div>\r\n");
            }
            WriteCheck(Page, "showDeprecatedStyles", "Show deprecated styles", Page.ShowDeprecatedStyles, "setShowDeprecatedStyles");
            Write("</div>\r\n<div class=\"column2\" id=\"previews\"></div>\r\n</body>\r\n</html>");
            return GenerationEnvironment.ToString();
        }
    }
}
