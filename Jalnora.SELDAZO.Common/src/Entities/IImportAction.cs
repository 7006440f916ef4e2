/*
 * Extends the action-base settings with name formats for the generated preview objects and a
 * choice between continuing or stopping on import errors.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.Entities
{
    public interface IImportAction:IActionBase
    {
        string GeneratedPreviewObjectNameFormat { get; }
        string GeneratedPreviewPanelObjectNameFormat { get; }
        ImportErrorManagementPolicyOptions ImportErrorManagementPolicy { get; }
    }
}
