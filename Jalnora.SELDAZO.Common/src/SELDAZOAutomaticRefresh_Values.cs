/*
 * String values for automatic refresh; Yes is stored as VARS_CHANGE.
 */
namespace Jalnora.SELDAZO.Common
{
    public static class SELDAZOAutomaticRefresh_Values
    {
        public const string No = "NO";
        public const string Yes = "VARS_CHANGE";
    }
}
