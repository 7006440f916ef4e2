/*
 * Declares the Unique property, whose value lists attributes that must not repeat in query output.
 * Helpers turn it into a "unique" clause line, a grid custom-property entry or plain text, doing
 * nothing or giving an empty string when the value or its Data is null.
 */
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class UniqueProperty : Property<UniqueType>
    {
        protected UniqueProperty() : base("Unique", "Unique")
        {
            Description = "Sets attributes that must not have duplicated values in the output of the query.";
        }
    }

    public static class UniqueHelper
    {
        public static readonly string UNIQUE_GRID_PROPERTY = "ControlUnique";

        private static string GetUniqueString(UniqueType uniqueType) => $"unique {uniqueType.Data.ToString()}";

        public static void AppendUniqueClauseIfNecessary(StringBuilder sb, UniqueType uniqueType)
        {
            if (uniqueType?.Data != null)
            {
                sb.AppendLine(GetUniqueString(uniqueType));
            }
        }

        public static void AddUniquePropertyIfNeeded(UniqueType uniqueType, Dictionary<string, object> properties)
        {
            if (uniqueType?.Data != null)
            {
                // Dictionary.Add throws ArgumentException if the key already exists, so call this
                // at most once per dictionary.
                properties.Add(UNIQUE_GRID_PROPERTY, uniqueType.Data);
            }
        }

        public static string UniqueCustomPropertyValue(UniqueType uniqueType) => uniqueType?.Data == null ? string.Empty : uniqueType.Data.ToString();
    }
}
