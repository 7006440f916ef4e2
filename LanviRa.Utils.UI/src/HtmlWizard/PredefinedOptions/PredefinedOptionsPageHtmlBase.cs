namespace LanviRa.Utils.UI.HtmlWizard.PredefinedOptions
{
    /// <summary>
    /// Base class of the PredefinedOptionsPageHtml template.
    /// </summary>
    public class PredefinedOptionsPageHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }
}
