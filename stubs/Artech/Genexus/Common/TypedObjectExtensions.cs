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

        /// <summary>Whether the object holds a date or a time (date, date-time or time types).</summary>
        public static bool IsTimeBasedTypedObject(this ITypedObject typedObject)
        {
            switch (typedObject?.Type)
            {
                case eDBType.DATE:
                case eDBType.DATETIME:
                case eDBType.DATE_TIME:
                case eDBType.GX_DATE_TIME:
                case eDBType.GX_TIME:
                case eDBType.DBTIME:
                case eDBType.STYPE_INTDATETIMEWITHMS:
                case eDBType.STYPE_INTDATETIMEWITHNOMS:
                    return true;
                default:
                    return false;
            }
        }
    }
}
