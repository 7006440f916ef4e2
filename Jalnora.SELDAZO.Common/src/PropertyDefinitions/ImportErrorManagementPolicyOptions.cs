/*
 * Import error policy used by IImportAction; ContinueOnError is 0 and so the default.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public enum ImportErrorManagementPolicyOptions
    {
        ContinueOnError,
        StopOnError
    }
}
