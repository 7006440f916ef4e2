/*
 * Four status values, from Inactive at 0 through Ok at 3.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public enum LanviRaStatus
    {
        Inactive,
        Active,
        UpdatingResources,
        Ok
    }
}
