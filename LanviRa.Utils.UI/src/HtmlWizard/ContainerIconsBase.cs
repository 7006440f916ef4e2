namespace LanviRa.Utils.UI.HtmlWizard
{
    /// <summary>
    /// Base class of the ContainerIcons template.
    /// </summary>
    public class ContainerIconsBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }
}
