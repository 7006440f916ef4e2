namespace LanviRa.Utils.UI.Controls
{
    /// <summary>
    /// Base class of the WebPageHeadHtml template.
    /// </summary>
    public class WebPageHeadHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }
}
