namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    /// <summary>
    /// Layout shape: a list grid or a single detail.
    /// </summary>
    public enum DynamicLayoutTypeEnum
    {
        Grid,
        Detail,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        SmartDevices,
        StaticCode,
        WhereClause
    }
}
