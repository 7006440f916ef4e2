// The colors page's template (ColorsPage renders it): the theme's color schemes, variants and base colors (and their
// defaults where the user may choose them), and each visible color of the theme with its reset; colorSchemeChanged and
// reset take what the page sends back.
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using System.Linq;

    public class ColorsPageHtml : DscPageHtmlBase
    {
        public ColorsPage Page { get; }

        public ColorsPageHtml(ColorsPage colorsPage)
        {
            Page = colorsPage;
        }

        public string Html
        {
            get
            {
                GenerationEnvironment = null;
                return TransformText();
            }
        }

        const string Script = @"function colorSchemeChanged(jsonColorScheme) {
	var scheme = JSON.parse(jsonColorScheme);
	document.getElementById('colorScheme').value = scheme.id;
	for (var color of scheme.colors) {
		var input = document.getElementById(color.id);
		if (input == null) continue;
		input.disabled = !color.enabled;
		input.value = color.value;
		input.dataset.default = color.default || '';
		document.getElementById(color.id + 'Reset').style.visibility = input.value.toLowerCase() == input.dataset.default.toLowerCase() ? 'hidden' : 'visible';
	}
}
function reset(colorName) {
	var input = document.getElementById(colorName);
	input.value = input.dataset.default;
	document.getElementById(colorName + 'Reset').style.visibility = 'hidden';
}";

        public virtual string TransformText()
        {
            var theme = Page.Result.DscTheme;
            WriteStart(Page, Script);
            WriteSelect(Page, "colorScheme", "Color scheme", theme.ActualColorSchemes.Select(x => x.Name), Page.Result.SelectedColorScheme, "colorSchemeClicked");
            WriteSelect(Page, "colorVariant", "Variant", theme.ColorVariants.Select(x => x.Name), Page.Result.SelectedColorVariant, "colorVariantClicked");
            if (Page.Result.EnableDarkModeSelection)
                WriteSelect(Page, "defaultColorVariant", "Default variant", theme.ColorVariants.Select(x => x.Name), Page.Result.DefaultColorVariant, "defaultColorVariantClicked");
            Write("<div>Base color");
            foreach (var baseColor in theme.BaseColors)
            {
                Write(" <span id=\"" + baseColor.Name + "\" title=\"");
                WriteValue(baseColor.Description);
                Write("\" style=\"display: inline-block; width: 18px; height: 18px; cursor: pointer; background-color: ");
                WriteValue(Page.GetBaseColorSampleColor(baseColor.Name));
                Write("\" onclick=\"" + Call(Page, "baseColorClicked", "'" + baseColor.Name + "'") + "\"></span>");
            }
            Write("</div>\r\n");
            if (Page.Result.EnableBaseColorSelection)
                WriteSelect(Page, "defaultBaseColor", "Default base color", theme.BaseColors.Select(x => x.Name), Page.Result.DefaultBaseColor, "defaultBaseColorClicked");
            foreach (var color in theme.ActualColors.Where(x => x.Visible))
            {
                Write("<div><label>");
                WriteValue(color.Description);
                Write(" <input type=\"text\" id=\"" + color.Name + "\" onchange=\"" + Call(Page, "colorItemChanged", "'" + color.Name + "', this.value") + "\"/></label>");
                Write(" <a id=\"" + color.Name + "Reset\" href=\"#\" onclick=\"" + Call(Page, "resetColorItem", "'" + color.Name + "'") + "\">Reset</a></div>\r\n");
            }
            WriteEnd();
            return GenerationEnvironment.ToString();
        }
    }
}
