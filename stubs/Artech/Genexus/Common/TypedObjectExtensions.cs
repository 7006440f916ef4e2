// Stand-in for the host IDE SDK: questions asked of a typed object (is it based on an enumerated domain).
using Artech.Genexus.Common.Objects;

namespace Artech.Genexus.Common
{
    public static class TypedObjectExtensions
    {
        /// <summary>Whether the object is (or is based on) a domain with enumerated values; gives that domain.</summary>
        public static bool IsBasedOnEnumeratedDomain(this ITypedObject typedObject, out Domain domain)
        {
            domain = typedObject as Domain ?? (typedObject as IDomainTypedObject)?.DomainBasedOn;
            return domain != null && domain.IsEnumerated;
        }
    }
}
