/*
 * A predicate that decides whether a given string value passes a condition.
 */
namespace GarmeLin.SELDAZO.Common
{
    public interface IStringBuilderCondition
    {
        bool IsValid(string value);
    }
}
