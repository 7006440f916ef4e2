// Written for gaps: the base classes of three text templates (PageHeadHtml, WizardHtml, SpacingPageHtml) that no
// file held, as every other template base of the project is written (020's ContainerHtmlBase, 004's
// MasterPagesPageHtmlBase): the shared text transformation.
namespace Jalnora.SELDAZO.Packages.Common.UI.HtmlWizard
{
    public class PageHeadHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }

    public class WizardHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }
}

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class SpacingPageHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }
}
