// The options page's template (OptionsPage renders it): the master page the wizard writes (name, description,
// overwrite, set as default), the theme as default and the style's reset.
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class OptionsPageHtml : DscPageHtmlBase
    {
        public OptionsPage Page { get; }

        public OptionsPageHtml(OptionsPage optionsPage)
        {
            Page = optionsPage;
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
            WriteStart(Page, string.Empty);
            WriteText(Page, "masterpageName", "Master page name", Page.Result.OutMasterPageName, "masterpageNameChanged");
            WriteText(Page, "masterpageDescription", "Master page description", Page.Result.OutMasterPageDescription, "masterpageDescriptionChanged");
            WriteCheck(Page, "masterpageOverwrite", "Overwrite the master page", Page.Result.OverwriteMasterPage, "masterpageOverwriteChecked");
            WriteCheck(Page, "masterpageSetAsDefault", "Set as the default master page", Page.Result.SetDefaultMasterPage, "masterpageSetAsDefaultChecked");
            WriteCheck(Page, "themeSetAsDefault", "Set the style as the default theme", Page.Result.SetDefaultTheme, "themeSetAsDefaultChecked");
            WriteCheck(Page, "resetStyle", "Reset the style", Page.Result.ResetStyle, "resetStyleChecked");
            WriteEnd();
            return GenerationEnvironment.ToString();
        }
    }
}
