/*
 * Declares WebPanelItem as an ObjectHeader subtype, adding no members of its own.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class WebPanelItem : ObjectHeader
    {
    }
}
