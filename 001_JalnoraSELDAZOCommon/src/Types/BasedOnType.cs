namespace Jalnora.SELDAZO.Common.Types
{
    /// <summary>
    /// None comes first, so it is the default value 0.
    /// </summary>
    public enum BasedOnType
    {
        None,
        Domain,
        Attribute,
        SD,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        TableAttribute,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        TransactionAttribute
    }
}
