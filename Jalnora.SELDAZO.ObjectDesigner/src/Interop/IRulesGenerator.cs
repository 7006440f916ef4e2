/*
 * Contract whose single parameterless method returns the rules as a string.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IRulesGenerator
    {
        string GetRules();
    }
}
