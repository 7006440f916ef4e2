// Written for gaps: the base class of the SpacingPageHtml text template, which no file held, as every other
// template base of the project is written (020's ContainerHtmlBase, 004's MasterPagesPageHtmlBase): the shared text
// transformation; and IPage, which MasterPagesPageHtml implements: the wizard page a template renders.
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class SpacingPageHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }

    public interface IPage
    {
        Page Page { get; }
    }
}
