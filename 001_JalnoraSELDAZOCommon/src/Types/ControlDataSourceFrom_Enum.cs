namespace Jalnora.SELDAZO.Common.Types
{
    /// <summary>
    /// Domain is 400, out of step with 0 to 2, so keep the numbers explicit.
    /// </summary>
    public enum ControlDataSourceFrom_Enum
    {
        Attributes = 0,
        DataProvider = 1,
        Values = 2,
        Domain = 400,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        ControlInfoAttributes = 401,
        DefinedInForm = 402,
        DefinedInGeneratedCode = 403,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        StaticValues = 404,
        // Added for part 012 (GarmeLin.ValriRex), whose code uses these values.
        None = 405
    }
}
