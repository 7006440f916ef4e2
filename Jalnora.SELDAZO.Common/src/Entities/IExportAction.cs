/*
 * Adds a context-header flag to the action-base settings for exports.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
    public interface IExportAction:IActionBase
    {
        bool ShowContextHeader { get; }
    }
}
