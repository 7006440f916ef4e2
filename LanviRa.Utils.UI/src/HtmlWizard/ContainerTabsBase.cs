namespace LanviRa.Utils.UI.HtmlWizard
{
    /// <summary>
    /// Base class of the ContainerTabs template.
    /// </summary>
    public class ContainerTabsBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }
}
