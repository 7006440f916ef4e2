namespace LanviRa.Utils.UI.HtmlWizard
{
    /// <summary>
    /// Base class of the ContainerHtml template.
    /// </summary>
    public class ContainerHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }
}
