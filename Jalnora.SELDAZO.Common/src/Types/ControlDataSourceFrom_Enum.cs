/*
 * Values jump from 2 to 400, so casting any int from 3 to 399 gives an unnamed value; Attributes
 * is 0 and the default.
 */
namespace Jalnora.SELDAZO.Common.Types
{
    public enum ControlDataSourceFrom_Enum
    {
        Attributes = 0,
        DataProvider = 1,
        Values = 2,
        Domain = 400,
        ControlInfoAttributes = 401,
        DefinedInForm = 402,
        DefinedInGeneratedCode = 403,
        StaticValues = 404,
        None = 405
    }
}
