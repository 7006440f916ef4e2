/*
 * Names thirteen activity-log settings with explicit values 0 to 12, so default(ActivityLogValue)
 * is Disabled rather than NotSet.
 */
namespace LanviRa.Utils
{
    public enum ActivityLogValue
    {
        Disabled = 0,
        Enabled = 1,
        Element = 2,
        Never = 3,
        NotSet = 4,
        Queue = 5,
        ActivityLogOn = 6,
        Include = 7,
        None = 8,
        Yes = 9,
        FULL = 10,
        Generation = 11,
        UserAndClientInformation = 12
    }
}
