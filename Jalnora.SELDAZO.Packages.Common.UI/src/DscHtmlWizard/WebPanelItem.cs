/*
 * Defines an empty ObjectHeader subclass that adds no members.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class WebPanelItem : LanviRa.Utils.ObjectHeader
    {
    }
}
