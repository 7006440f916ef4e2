// Stand-in for the host IDE SDK: texts of the GeneXus type converters.
namespace Artech.Genexus.Common.Resources
{
    public static class Messages
    {
        public static string FormatECannotConvertExpressionToParseableString(string typeName) => string.Format("Cannot convert a value of type {0} to an expression.", typeName);
        public static string FormatECannotConvertTypeToType(string fromType, string toType) => string.Format("Cannot convert {0} to {1}.", fromType, toType);
    }
}
