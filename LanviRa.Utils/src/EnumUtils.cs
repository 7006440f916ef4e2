/*
 * Reads public constants or enum names from a type through reflection, parses enum text ignoring
 * case, and groups database types as numeric, string or millisecond datetime; the static methods
 * share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanviRa.Utils
{
    public static class EnumUtils
    {
        public static IEnumerable<string> InStringClass(Type type)
        {
            // Only const fields pass IsLiteral, so static readonly strings are skipped; the
            // filtering and casting run lazily each time the result is enumerated.
            var list = type
              .GetFields(BindingFlags.Public | BindingFlags.Static)
              .Where(fi => fi.IsLiteral && fi.FieldType == typeof(string))
              .Select(x => (string)x.GetRawConstantValue());

            return list;
        }

        public static IEnumerable<T> InClass<T>(Type type)
        {
            // The field type must equal T exactly, so an int constant is skipped when T is long.
            var list = type
              .GetFields(BindingFlags.Public | BindingFlags.Static)
              .Where(fi => fi.IsLiteral && fi.FieldType == typeof(T))
              .Select(x => (T)x.GetRawConstantValue());

            return list;
        }

        public static IEnumerable<string> InEnum(Type type)
        {
            var list = Enum.GetNames(type);

            return list;
        }

        public static T ParseEnum<T>(string value)
        {
            // Matching ignores case, so "red" would match a member named Red; an unknown name
            // throws rather than returning a default.
            return (T)Enum.Parse(typeof(T), value, true);
        }

        public static bool IsNumericDataType(Artech.Genexus.Common.eDBType dataType)
        {
            return (dataType == Artech.Genexus.Common.eDBType.DECIMAL ||
                   dataType == Artech.Genexus.Common.eDBType.INTEGER ||
                   dataType == Artech.Genexus.Common.eDBType.NUMERIC ||
                   dataType == Artech.Genexus.Common.eDBType.FLOAT);
        }
        public static bool IsStringDataType(Artech.Genexus.Common.eDBType dataType)
        {
            return (dataType == Artech.Genexus.Common.eDBType.CHARACTER ||
                   dataType == Artech.Genexus.Common.eDBType.LONGVARCHAR ||
                   dataType == Artech.Genexus.Common.eDBType.VARCHAR);
        }

         public static bool IsDateTimeWithMilliseconds(Artech.Genexus.Common.ITypedObject type)
         {
            // Requires both DATETIME and exactly 12 decimals; any other precision gives false.
            return (type.Type == Artech.Genexus.Common.eDBType.DATETIME && type.Decimals == 12);
         }
    }
}
