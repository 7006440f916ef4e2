/*
 * Anything that can emit its rules code as a string.
 */
namespace GarmeLin.SELDAZO.Common
{
    public interface IRulesCode
    {
        string RulesCode();
    }
}
