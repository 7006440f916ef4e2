/*
 * Five dynamic layout kinds, numbered from 0 for Grid through 4 for WhereClause.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    public enum DynamicLayoutTypeEnum
    {
        Grid,
        Detail,
        SmartDevices,
        StaticCode,
        WhereClause
    }
}
