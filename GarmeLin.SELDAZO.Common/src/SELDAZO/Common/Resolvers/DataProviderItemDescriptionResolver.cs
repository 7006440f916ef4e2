/*
 * Adds nothing to DataProviderItemValueResolver, so it applies exactly the same visibility rule.
 */
namespace GarmeLin.SELDAZO.Common.Resolvers
{
    public class DataProviderItemDescriptionResolver : DataProviderItemValueResolver
    {
    }
}
