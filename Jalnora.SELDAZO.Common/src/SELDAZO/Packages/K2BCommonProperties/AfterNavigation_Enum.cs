/*
 * Behaviour after navigation; EntityManager is 0, the default.
 */
namespace SELDAZO.Packages.K2BCommonProperties
{
    public enum AfterNavigation_Enum
    {
        EntityManager,
        ReturnToCaller,
        None
    }
}
